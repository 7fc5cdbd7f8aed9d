/*
 * Holds a text field and an array of FPS samples. It deactivates its own GameObject on Start, and
 * AvgFPS returns the mean of the samples.
 */
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Default {
    public class FPSDebug : MonoBehaviour {

        [SerializeField]
        private Text fpsText;

        private int counter = 0;
        private float[] FPS;

        private float lastFpsCheck = 0;

        private StringBuilder builder;


        void Start() {
            gameObject.SetActive(false);
        }



        public float AvgFPS {
            get {
                return FPS.Average();
            }
        }
    }
}
