/*
 * Builds the track of rooms along z ahead of the player tank and removes rooms behind it. The
 * start rooms are used in order, then random copies from roomsPull whose Difficulty is below the
 * count of rooms placed so far. currentLength is the z where the next room's center is placed. At
 * most one room is added and one removed per frame.
 */
using Game.Objects;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dordevel.Helpers.Singletons;

namespace Game.Map {
    public class GroundController : MonoBehaviour {

        [SerializeField]
        private float startOffset = -10;
        [SerializeField]
        private float showRange = 150;

        [SerializeField]
        private Room[] startRooms;
        [SerializeField]
        private Room[] roomsPull;

        private Tank tank;

        private List<Room> rooms;
        private int roomsCount = 0;
        private float currentLength;

        public void Awake() {
            tank = SingletonBehaviour<GameInfo>.Instance.PlayerTank;
            rooms = new List<Room>();

            foreach (var room in startRooms) {
                room.gameObject.SetActive(false);
            }

            // The first room's center sits at startOffset. For example, length 50 and offset -10
            // give currentLength 40.
            startRooms[0].position = new Vector3(0, 0, startOffset);
            currentLength = startRooms[0].Length + startOffset;
            rooms.Add(startRooms[0]);
            startRooms[0].gameObject.SetActive(true);

            roomsCount++;
        }

        private void Update() {
            if (tank == null)
                return;

            // A new room is added once the tank comes within showRange of currentLength.
            if (tank.transform.position.z > currentLength - showRange) {
                GetNextRoom();
            }

            // Only the oldest room is checked. It is removed once the tank is more than
            // -startOffset units past its center z plus Length, which is 10 units with the default
            // offset.
            if (rooms[0].position.z + rooms[0].Length - startOffset < tank.transform.position.z) {
                RemoveFirstRoom();
            }
        }

        private void GetNextRoom() {
            Room room;

            if (roomsCount < startRooms.Length) {
                room = startRooms[roomsCount];
            } else {
                // For example, with 5 rooms placed, pool rooms of Difficulty 0 to 4 qualify.
                var appropriateRooms = roomsPull.Where(x => x.Difficulty < roomsCount).ToList();
                room = Instantiate(appropriateRooms[Random.Range(0, appropriateRooms.Count)]);
            }

            room.position = new Vector3(0, 0, currentLength);
            currentLength += room.Length;
            
            room.gameObject.SetActive(true);

            rooms.Add(room);
            roomsCount++;
        }

        private void RemoveFirstRoom() {
            var room = rooms[0];
            rooms.RemoveAt(0);
            // Start rooms are destroyed the same way as pool copies.
            Destroy(room.gameObject);
        }
    }
}
