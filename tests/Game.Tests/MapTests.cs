/*
 * Tests GroundController laying rooms end to end along z ahead of the tank, dropping passed ones,
 * and drawing pool rooms by difficulty. Laid finds rooms by name prefix, sorted by z. AssertJoined
 * checks that the first room starts at `from`, that each starts where the previous one ends, and
 * that the last reaches past `to`.
 */
using System.Linq;
using Game.Map;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MapTests : EngineTest
    {
        static Room[] Laid(string name)
        {
            return Object.FindObjectsOfType<Room>().Where(r => r.name.StartsWith(name)).OrderBy(r => r.position.z).ToArray();
        }

        static void AssertJoined(Room[] rooms, float from, float to)
        {
            Assert.Equal(from, rooms[0].position.z, 3);
            for (var i = 1; i < rooms.Length; i++)
            {
                Assert.Equal(rooms[i - 1].position.z + rooms[i - 1].Length, rooms[i].position.z, 3);
            }
            Assert.True(rooms.Last().position.z + rooms.Last().Length > to);
        }

        [Fact]
        public void GroundLaysRoomsAheadOfTheTankAndDropsPassedOnes()
        {
            PlayGame();
            var tank = GameInfo.Instance.PlayerTank.transform;
            var rooms = Laid("");
            Assert.Equal("StartRoom", rooms[0].name);
            AssertJoined(rooms, -10, 150);

            // Once the tank passes z 21, the start room is dropped, and the first room left starts
            // at 10.
            Assert.True(Engine.RunUntil(() => tank.position.z > 21, 5));
            Engine.Step();
            rooms = Laid("");
            Assert.Equal("Room(Clone)", rooms[0].name);
            AssertJoined(rooms, 10, tank.position.z + 150);
        }

        /// <summary>
        /// Moves the room's Center child to centerZ, so placement follows that centre.
        /// </summary>
        static Room Room(GameObject go, float length, int difficulty, float centerZ)
        {
            var room = Scenes.Room(go, length, difficulty);
            go.transform.Find("Center").localPosition = new Vector3(0, 0, centerZ);
            return room;
        }

        [Fact]
        public void PoolRoomsComeByDifficultyPlacedByTheirCentre()
        {
            PlayGame();
            var go = new GameObject("Ground");
            go.SetActive(false);
            var ground = go.AddComponent<GroundController>();
            var start = Room(new GameObject("First"), 20, 0, 5);
            Scenes.Set(ground, "startRooms", new[] { start });
            Scenes.Set(ground, "roomsPull", new[] { Room(Engine.CreateAsset("Easy"), 7, 0, 0), Room(Engine.CreateAsset("Hard"), 9, 3, 0) });
            go.SetActive(true);
            // Traced: the start room's transform sits at −15, so its Center 5 ahead lies at −10,
            // where laying begins.
            Assert.Equal(-15, start.transform.position.z, 3);
            Engine.Run(0.5f);

            var rooms = Laid("First").Concat(Laid("Easy").Concat(Laid("Hard")).OrderBy(r => r.position.z)).ToArray();
            AssertJoined(rooms, -10, 150);
            // The three rooms after the start are all Easy, at difficulty 0. The Hard one, at
            // difficulty 3, still appears somewhere in the stretch.
            Assert.All(rooms.Skip(1).Take(3), r => Assert.Equal("Easy(Clone)", r.name));
            Assert.Contains(rooms, r => r.name == "Hard(Clone)");
        }
    }
}
