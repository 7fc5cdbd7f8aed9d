/*
 * A scene singleton that holds per-game state: the player's tank, the cached positions of the tank
 * and the main camera, the score and its change event, and counts of destroyed objects by type.
 * PlayerTank finds the tank on first access and hooks its death to show GameOver three seconds
 * later. Update reads the cached playerTank field, not the property, so it relies on PlayerTank
 * having been read first, which Initializer.Start does.
 */
using System.Collections.Generic;
using DG.Tweening;
using Game.Objects;
using Game.UI;
using UnityEngine;
using UnityEngine.Events;
using Dordevel.Helpers.Events;
using Dordevel.Helpers.Singletons;
using Object = UnityEngine.Object;

namespace Game
{
    public class GameInfo : SingletonBehaviour<GameInfo> {
        protected override bool Destroyable => true;

        private Tank playerTank;

        public Tank PlayerTank {
            get { 
                if(playerTank == null) {
                    playerTank = FindObjectOfType<Tank>();
                    // Seeds the cached positions at lookup, so they are valid before the first
                    // Update refreshes them.
                    TankPosition = playerTank.transform.position;
                    TankPositionZ = TankPosition.z;
                    playerTank.OnDie.AddListener(delegate(Destroyable who, Destroyable from) {
                        DOVirtual.DelayedCall(3, GameOver.Instance.Show);
                    });
                }
                return playerTank;
            }
        }

        private int score = 0;
        /// <summary>
        /// Every assignment raises OnScoreChanged, even when the value is unchanged.
        /// </summary>
        public int Score { get { return score; } set {
            score = value;
            OnScoreChanged.Invoke(score);
        }  }

        public UnityEventConcrete<int> OnScoreChanged = new UnityEventConcrete<int>();

        /// <summary>
        /// Adds to the score through the Score setter, so listeners are notified, and shows the
        /// gained amount at the given world point.
        /// </summary>
        public void AddScore(int score, Vector3 point) {
            Score += score;
            ScoreGain.Instance.Show(score, point);
        }

        public float TankPositionZ { get; private set; }
        public float CameraPositionZ { get; private set; }

        public Vector3 TankPosition { get; private set; }
        public Vector3 CameraPosition { get; private set; }

        private void Update() {
            TankPosition = playerTank.transform.position;
            TankPositionZ = TankPosition.z;
            CameraPosition = Camera.main.transform.position;
            CameraPositionZ = CameraPosition.z;
        }

        #region in game stats

        private Dictionary<Destroyable.ObjectType, int> destroyed = new Dictionary<Destroyable.ObjectType, int>();

		/// <summary>
		/// Keeps this game's count per type and also passes the same amount to the current user's
		/// statistics.
		/// </summary>
		public void AddDestroyed(Destroyable.ObjectType type, int value = 1) {
			if (destroyed.ContainsKey(type)) {
				destroyed[type] += value;
			} else {
				destroyed.Add(type, value);
			}

			Data.PlayerInfo.User.Current.UserInfo.Statistics.AddDestroyed(type, value);
		}

		/// <summary>
		/// A type never destroyed returns 0 instead of throwing.
		/// </summary>
		public int GetDestroyed(Destroyable.ObjectType type) {
			if (destroyed.TryGetValue(type, out var value)) {
				return value;
			}

			return 0;
		}



        #endregion


    }
}
