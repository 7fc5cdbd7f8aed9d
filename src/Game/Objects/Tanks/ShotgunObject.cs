/*
 * Fires one bullet per shot within the current scatter cone. The horizontal offset spans plus or
 * minus half the scatter angle, and the vertical offset is halved again. Unlike the base weapon,
 * it does not widen small horizontal offsets. Damage is scaled by the sender tank's Damage stat,
 * or by 1 if there is none.
 */
using Data;
using Default;
using UnityEngine;

namespace Game.Objects.Tanks
{
public class ShotgunObject : WeaponObject
{
    protected override void DoShoot(ShootParams shootParams, int shotIndex)
    {
        var scatterAngle = 0f;
        if (shootParams.scatter != null)
        {
            scatterAngle = shootParams.scatter() * 0.5f;
        }

        var scatterRight = Random.Range(-scatterAngle, scatterAngle);
        var scatterUp = Random.Range(-scatterAngle, scatterAngle) * 0.5f;

        BulletController.Launch(
            bulletsType,
            new BulletBase.BulletParams(
                ShootPoint.position,
                ScatterDirection(ShootPoint.forward, scatterRight, scatterUp),
                shootParams.weapon.BulletSpeed,
                shootParams.team,
                shootParams.weapon.Range,
                shootParams.weapon.Damage * (shootParams.paramsManager?[TankInfo.TankStat.StatType.Damage] ?? 1f),
                shootParams.weapon.ExplosionForce,
                shootParams.sender,
                shootParams.weapon));
    }
}
}
