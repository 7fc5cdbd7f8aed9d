/*
 * Keeps the tank given to Init and shows a tank explosion at its transform; Init must come before
 * DieExplosion.
 */
using UnityEngine;

namespace Game.Objects.Tanks.DeathManagers
{
    public class DeathManager : MonoBehaviour
    {
        public Transform Head;

        private Tank tank;

        public void Init(Tank tank)
        {
            this.tank = tank;
        }

        public void DieExplosion()
        {
            ExplosionController.Show(ExplosionController.ExplosionType.Tank, tank.transform, true);
        }
    }
}
