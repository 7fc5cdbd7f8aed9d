using System.Collections.Generic;
using Data;

namespace Game.Objects.Tanks
{
    // The tank's entry and the multipliers applied to its stats (1 until an affector or a coefficient changes them).
    // The data says nothing of what technologies do, so they change nothing yet.
    public class ParamsManager
    {
        private readonly Dictionary<TankInfo.TankStat.StatType, float> multipliers =
            new Dictionary<TankInfo.TankStat.StatType, float>();

        public TankInfo TankInfo { get; }

        public ParamsManager(int tankId, int[] technologies)
        {
            TankInfo = TanksList.GetTank(tankId);
        }

        public float this[TankInfo.TankStat.StatType type]
        {
            get { return multipliers.TryGetValue(type, out var value) ? value : 1f; }
            set { multipliers[type] = value; }
        }
    }
}
