/*
 * A track segment with a serialized length and difficulty. It is positioned through its center
 * child: reading gives the center's world position, and setting moves the root so the center lands
 * on the value.
 */
using UnityEngine;

namespace Game.Map {
    public class Room : MonoBehaviour {

        [SerializeField]
        private float length;
        [SerializeField]
        private int difficulty;

        [SerializeField]
        private Transform center;

        public float Length {
            get {
                return length;
            }
        }

        public int Difficulty {
            get {
                return difficulty;
            }
        }

        public Vector3 position {
            get {
                return center.position;
            }
            set {
                // Subtracting the local offset places the center exactly only while the root has
                // no rotation, scale or transformed parent.
                transform.position = value  - center.localPosition;
            }
        }
    }
}
