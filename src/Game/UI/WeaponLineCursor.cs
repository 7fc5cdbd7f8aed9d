/*
 * Draws the aim line for one weapon of a tank. Show picks the weapon by purpose. Each frame
 * Refresh runs a line from the weapon's shoot point to the controller's aim point, puts the end
 * marker there and extends a white line beyond it.
 */
using Data;
using Game.Objects;
using Game.Objects.Tanks;
using UnityEngine;
using Dordevel.Helpers.Singletons;

namespace Game.UI
{
    public class WeaponLineCursor : SingletonBehaviour<WeaponLineCursor>
    {
        [SerializeField] private LineRenderer line;
        [SerializeField] private LineRenderer whiteLine;
        [SerializeField] private Transform lineEnd;
        private WeaponController weaponController;
        private WeaponController.WeaponInfo weapon;
        private Weapon.Purpose weaponPurpose;
        private Vector3[] linePositions;
        private Vector3[] whitePositions;

        protected override bool Destroyable
        {
            get { return true; }
        }

        public void Show(Tank tank, Weapon.Purpose weaponPurpose)
        {
            weaponController = tank.WeaponController;
            this.weaponPurpose = weaponPurpose;
            weapon = weaponController.Weapons[weaponPurpose];
            linePositions = new[]
            {
                Vector3.zero,
                Vector3.zero
            };
            whitePositions = new[]
            {
                Vector3.zero,
                Vector3.zero
            };

            // Refreshing at once keeps the line from showing stale positions until the next
            // Update.
            Refresh();
        }

        private void Refresh()
        {
            linePositions[0] = weapon.WeaponObject.ShootPoint.position;
            linePositions[1] = weaponController.GetPoint(weaponPurpose);
            line.SetPositions(linePositions);
            lineEnd.position = linePositions[1];

            whitePositions[0] = linePositions[1];
            // The white segment continues 100 units past the aim point: a shoot point at the
            // origin and an aim point at (0,0,10) give (0,0,110).
            whitePositions[1] = linePositions[1] + 100 * (linePositions[1] - linePositions[0]).normalized;
            whiteLine.SetPositions(whitePositions);
        }

        /// <summary>
        /// Show must run before the first Update, since the position arrays and weapon are set
        /// there.
        /// </summary>
        private void Update()
        {
            Refresh();
        }
    }
}
