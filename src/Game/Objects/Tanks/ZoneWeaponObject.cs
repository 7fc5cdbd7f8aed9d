using Data;
using UnityEngine;

namespace Game.Objects.Tanks
{
public class ZoneWeaponObject : WeaponObject
{
    [SerializeField] private ZoneObject damageObject;

    protected override void DoShoot(ShootParams shootParams, int shotIndex)
    {
        var obj = Instantiate(damageObject);
        obj.Init(ShootPoint.position, ShootPoint.eulerAngles, Weapon, shootParams.sender);
    }
}
}
