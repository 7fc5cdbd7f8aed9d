/*
 * Multiplies a Tank target's Speed and Mobility stats by speedMultiplier on start and divides them
 * back on finish. Targets that are not tanks are left alone.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game.Objects.Affectors {
    public class AffectorSpeed : Affector {
        [SerializeField, Range(0.1f, 10)]
        private float speedMultiplier = 1;

        Tank targetUnit;

        private void Awake() {
            // Awake subscribes before Start raises OnStart.
            OnStart.AddListener(DoStart);
            OnFinish.AddListener(DoStop);
        }

        private void DoStart() {
            targetUnit = Target as Tank;

            if (targetUnit != null) {
                targetUnit.ParamsManager[Data.TankInfo.TankStat.StatType.Speed] *= speedMultiplier;
                targetUnit.ParamsManager[Data.TankInfo.TankStat.StatType.Mobility] *= speedMultiplier;
            }
        }

        private void DoStop() {
            if (targetUnit != null) {
                // For example, 10 × 0.5 = 5 and 5 / 0.5 = 10. The Range attribute keeps the
                // divisor at 0.1 or more.
                targetUnit.ParamsManager[Data.TankInfo.TankStat.StatType.Speed] /= speedMultiplier;
                targetUnit.ParamsManager[Data.TankInfo.TankStat.StatType.Mobility] /= speedMultiplier;
            }
        }
    }
}
