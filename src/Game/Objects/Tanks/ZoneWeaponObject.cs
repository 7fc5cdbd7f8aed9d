/*
 * Fires by spawning a new damage zone at the muzzle's position and rotation, passing the weapon
 * and the sender.
 */
using Data;
using UnityEngine;

namespace Game.Objects.Tanks
{
public class ZoneWeaponObject : WeaponObject
{
    [SerializeField] private ZoneObject damageObject;

    protected override void DoShoot(ShootParams shootParams, int shotIndex)
    {
        var zone = Instantiate(damageObject);
        zone.Init(ShootPoint.position, ShootPoint.eulerAngles, Weapon, shootParams.sender);
    }
}
}
