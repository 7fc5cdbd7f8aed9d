/*
 * Base class for a tank-mounted weapon that fires in timed bursts, stepped on FixedUpdate. Shoot
 * ignores calls while a burst is running. Otherwise it packs the sender, weapon data, team and
 * scatter callbacks into ShootParams and starts ShootRoutine. The routine waits BurstDelay, then
 * for each of BurstVolume shots waits AimDelay, calls the overridable DoShoot and DoShootEffect,
 * adds scatter, and holds until ShotDuration has passed since that shot began. Subclasses change
 * only what a shot releases.
 */
using System;
using System.Collections;
using Data;
using UnityEngine;
using UnityEngine.Events;
using Dordevel;
using Random = UnityEngine.Random;

namespace Game.Objects.Tanks
{
public class WeaponObject : MonoBehaviour
{
    public readonly UnityEvent OnPrepare = new UnityEvent();
    public readonly UnityEvent OnBurstStart = new UnityEvent();
    public readonly UnityEvent OnShootStart = new UnityEvent();
    public readonly UnityEvent OnShootFinish = new UnityEvent();

    [SerializeField] private string name;
    public Transform ShootPoint;

    [SerializeField] protected BulletController.BulletsType bulletsType;
    [SerializeField] protected Explosion shootEffect;
    [SerializeField] protected AudioClip sound;

    public string Name => name;

    protected readonly YieldInstruction waitForFixedUpdate = new WaitForFixedUpdate();

    private Weapon weapon;
    private Coroutine shootRoutine;

    protected virtual void Start()
    {
        shootEffect.Hide();
    }

    public Weapon Weapon
    {
        get
        {
            // The weapon is looked up by its serialized name on first access and cached after
            // that.
            if (weapon == null)
            {
                weapon = WeaponList.GetWeapon(name);
            }

            return weapon;
        }
    }

    public void Shoot(Destroyable sender, int team, Func<float> scatter, Action addScatter)
    {
        if (shootRoutine != null)
        {
            return;
        }

        var shootParams = new ShootParams(sender, Weapon, team, scatter, addScatter);
        shootRoutine = StartCoroutine(ShootRoutine(shootParams));
    }

    private IEnumerator ShootRoutine(ShootParams shootParams)
    {
        // Time.fixedTime is polled once per WaitForFixedUpdate, so each delay lasts a whole number
        // of physics steps.
        var burstTime = Time.fixedTime + Weapon.BurstDelay;
        while (Time.fixedTime < burstTime)
            yield return waitForFixedUpdate;

        var shotIndex = 0;
        while (shotIndex < Weapon.BurstVolume)
        {
            OnShootStart.Invoke();

            // Both deadlines start from the same moment, so ShotDuration includes AimDelay. For
            // example, an aim delay of 0.1 and a duration of 0.3 leave 0.2 after the shot.
            var shotTime = Time.fixedTime + Weapon.AimDelay;
            var shotFinishTime = Time.fixedTime + Weapon.ShotDuration;

            while (Time.fixedTime < shotTime)
                yield return waitForFixedUpdate;

            DoShoot(shootParams, shotIndex);
            DoShootEffect(shootParams);

            // Scatter is added after each shot, so later shots in the burst read a wider angle
            // from the scatter callback.
            shootParams.addScatter?.Invoke();
            while (Time.fixedTime < shotFinishTime)
            {
                yield return waitForFixedUpdate;
            }

            OnShootFinish.Invoke();
            ++shotIndex;
        }

        shootRoutine = null;
    }

    protected virtual void DoShoot(ShootParams shootParams, int shotIndex)
    {
        var scatterAngle = 0f;
        if (shootParams.scatter != null)
        {
            scatterAngle = shootParams.scatter() * 0.5f;
        }

        var scatterRight = Random.Range(-scatterAngle, scatterAngle);
        // Offsets below 35% of the half-angle, including every leftward one, are multiplied by 1
        // to 2. With a half-angle of 4, -3 can become -6, while rightward offsets stay within 4.
        if (scatterRight < scatterAngle * 0.35f)
        {
            scatterRight *= Random.Range(1f, 2f);
        }

        var scatterUp = Random.Range(-scatterAngle, scatterAngle) * 0.5f;

        BulletController.Launch(
            bulletsType,
            new BulletBase.BulletParams(
                ShootPoint.position,
                ScatterDirection(ShootPoint.forward, scatterRight, scatterUp),
                shootParams.weapon.BulletSpeed,
                shootParams.team,
                shootParams.weapon.Range,
                shootParams.weapon.Damage *
                (shootParams.paramsManager?[TankInfo.TankStat.StatType.Damage] ?? 1f),
                shootParams.weapon.ExplosionForce,
                shootParams.sender,
                shootParams.weapon));
    }

    protected virtual void DoShootEffect(ShootParams shootParams)
    {
        if (sound)
        {
            SoundManager.Play(sound, ShootPoint.position);
        }

        if (shootEffect)
        {
            shootEffect.Show(ShootPoint.transform, true);
        }
    }

    protected static Vector3 ScatterDirection(Vector3 direction, float angleY, float angleX)
    {
        // Applies the pitch and yaw, in degrees, to the world-space direction.
        return Quaternion.Euler(angleX, angleY, 0f) * direction;
    }

    protected class ShootParams
    {
        public readonly Destroyable sender;
        public readonly Weapon weapon;
        public readonly int team;
        public readonly ParamsManager paramsManager;
        public readonly Func<float> scatter;
        public readonly Action addScatter;

        public ShootParams(Destroyable sender, Weapon weapon, int team, Func<float> scatter, Action addScatter)
        {
            this.sender = sender;
            this.weapon = weapon;
            this.team = team;
            this.scatter = scatter;
            this.addScatter = addScatter;

            paramsManager = null;
            // paramsManager is set only when the sender is a Tank; otherwise damage uses a
            // multiplier of 1.
            if (sender != null)
            {
                if (sender is Tank tank)
                {
                    paramsManager = tank.ParamsManager;
                }
            }
        }
    }
}
}
