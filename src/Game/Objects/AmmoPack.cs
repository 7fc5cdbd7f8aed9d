/*
 * Explodes like any Explosive, then gives the player's tank ammoCount Basic ammo, whoever caused
 * the death.
 */
using Dordevel.Helpers.Singletons;

namespace Game.Objects
{
    public class AmmoPack : Explosive
    {
        [UnityEngine.SerializeField] private int ammoCount = 5;

        public override void Die(Destroyable from)
        {
            base.Die(from);
            SingletonBehaviour<GameInfo>.Instance.PlayerTank.WeaponController.AddAmmo(Data.Weapon.Purpose.Basic, 
                ammoCount);
        }
    }
}
