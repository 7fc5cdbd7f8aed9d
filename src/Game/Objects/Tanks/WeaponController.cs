/*
 * Owns a tank's weapons, keyed by purpose, and drives them every frame. Init must run before
 * Update because Update reads the tank. Init sets up only the Basic weapon: it looks the weapon up
 * by name, mounts its WeaponObject on the Basic WeaponPlace and seeds an aim point. Update counts
 * down cooldowns, lets scatter decay while motion adds to it, and turns the head and gun toward
 * targetPoint. Shoot checks cooldown and ammo, hands scatter callbacks to the WeaponObject,
 * restarts the reload, and raises OnAmmoChange and OnWeaponShoot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Data;
using Default;
using Dordevel.Helpers;
using Dordevel.Helpers.Events;
using Dordevel.Helpers.Singletons;
using Random = UnityEngine.Random;
using UnityEngine;

namespace Game.Objects.Tanks
{
public class WeaponController : MonoBehaviour
{
    public UnityEventConcrete<Destroyable, Weapon> OnWeaponShoot
        = new UnityEventConcrete<Destroyable, Weapon>();

    public UnityEventConcrete<Weapon.Purpose, int> OnAmmoChange
        = new UnityEventConcrete<Weapon.Purpose, int>();

    [SerializeField] private WeaponObject defaultGun;
    [SerializeField] private WeaponPlace[] weaponPlaces;
    [SerializeField] private bool unlimitedAmmo;

    public bool UnlimitedAmmo
    {
        get { return unlimitedAmmo; }
        set { unlimitedAmmo = value; }
    }

    [HideInInspector] public bool SniperState; // Режим снайпера

    private Tank tank;
    private bool initialized;
    private Vector3 targetPoint;
    private Coroutine aimCoroutine;
    /// <summary>
    /// Level used to pick the reload time: the player tank's level comes from its experience, and
    /// every other tank uses 1.
    /// </summary>
    private int ownerLevel;

    public bool AutoRotateHead = true;
    public Dictionary<Weapon.Purpose, WeaponInfo> Weapons = new Dictionary<Weapon.Purpose, WeaponInfo>();

    public class WeaponInfo
    {
        public Weapon Weapon;
        public WeaponObject WeaponObject;
        public WeaponPlace Place;
        /// <summary>
        /// Seconds of reload left. Update keeps subtracting without a floor, so this goes negative
        /// once the weapon is ready.
        /// </summary>
        public float Cooldown;
        /// <summary>
        /// A 0 to 1 blend between the weapon's minimum and maximum scatter angles.
        /// </summary>
        public float Scatter;
        public int Ammo;
    }


    public Weapon GetWeapon(Weapon.Purpose purpose)
    {
        if (Weapons.TryGetValue(purpose, out var weaponInfo))
        {
            return weaponInfo.Weapon;
        }

        return null;
    }

    public WeaponObject GetWeaponObject(Weapon.Purpose purpose)
    {
        if (Weapons.TryGetValue(purpose, out var weaponInfo))
        {
            return weaponInfo.WeaponObject;
        }

        return null;
    }

    public void Init(Tank tank)
    {
        // Repeat calls keep the first tank and weapons and only reset SniperState.
        if (!initialized)
        {
            this.tank = tank;
            initialized = true;

            // Get level
            if (tank == SingletonBehaviour<GameInfo>.Instance.PlayerTank)
            {
                ownerLevel = PlayerLevelsList.GetLevel(Data.PlayerInfo.User.Current.UserInfo.Wallet.Get(
                    Data.PlayerInfo.UserInfo.WalletInfo.MoneyType.Experience));
            }
            else
            {
                ownerLevel = 1;
            }

            // Basic gun
            var weaponInfo = new WeaponInfo();
            {
                // Falls back to the tank's name plus "_weapon" when TankInfo names no weapon, so a
                // tank named T1 looks up T1_weapon.
                weaponInfo.Weapon =
                    WeaponList.GetWeapon(string.IsNullOrEmpty(tank.ParamsManager.TankInfo.Weapon)
                        ? tank.ParamsManager.TankInfo.Name + "_weapon"
                        : tank.ParamsManager.TankInfo.Weapon);

                // The first WeaponPlace marked Basic becomes the mount.
                for (var i = 0; i < weaponPlaces.Length; i++)
                {
                    if (weaponPlaces[i].Purpose == Weapon.Purpose.Basic)
                    {
                        weaponInfo.Place = weaponPlaces[i];
                        break;
                    }
                }

                // A defaultGun assigned in the inspector is reused; otherwise a new copy of the
                // weapon's prefab is created.
                if (defaultGun != null)
                {
                    weaponInfo.WeaponObject = defaultGun;
                }
                else
                {
                    weaponInfo.WeaponObject = Instantiate(weaponInfo.Weapon.Prefab);
                }

                weaponInfo.WeaponObject.transform.SetParent(weaponInfo.Place.transform);
                weaponInfo.WeaponObject.transform.localPosition = Vector3.zero;
                weaponInfo.WeaponObject.transform.localEulerAngles = Vector3.zero;

                weaponInfo.Cooldown = 0f;
                weaponInfo.Scatter = 0f;
                weaponInfo.Ammo = 10;

                Weapons.Add(Weapon.Purpose.Basic, weaponInfo);

                // The aim point starts 300 units straight ahead of the muzzle, so the head has a
                // target before any AimAndShoot.
                targetPoint = weaponInfo.WeaponObject.ShootPoint.position +
                              weaponInfo.WeaponObject.ShootPoint.forward * 300f;
            }
        }

        SniperState = false;
    }

    private void Update()
    {
        if (!tank.IsAlive)
            return;

        Vector3 velocity = tank.Rigidbody.velocity;
        Vector3 angularVelocity = tank.Rigidbody.angularVelocity;

        // Speeds are divided by the tank's maxima and squared, so at half speed movement adds a
        // quarter of SCATTER_GAIN_MOVE per second.
        float velocity01 = velocity.magnitude / tank.Physics.MaxSpeed;
        float angularVelocity01 = angularVelocity.magnitude / tank.Physics.MaxRotateSpeed;

        float linear = velocity01 * velocity01 * Constants.SCATTER_GAIN_MOVE;
        float angular = angularVelocity01 * angularVelocity01 * Constants.SCATTER_GAIN_ROTATE;

        float scatterModificator = (linear + angular) * Time.deltaTime;

        foreach (KeyValuePair<Weapon.Purpose, WeaponInfo> pair in Weapons)
        {
            pair.Value.Cooldown -= Time.deltaTime;
            // Each weapon recovers 1/ScatterSpeed per second, plus the motion term, and the result
            // is clamped to 0..1. For example, with ScatterSpeed 2 and a still tank, scatter falls
            // from 1 to 0 in 2 s.
            float scatter = pair.Value.Scatter - 1f / pair.Value.Weapon.ScatterSpeed * Time.deltaTime +
                            scatterModificator;
            pair.Value.Scatter = Mathf.Min(1f, Mathf.Max(0f, scatter));
        }

        // When the target is less than 4 units ahead along z, a new point is taken 300 ahead and 3
        // up, and any pending aimed shot is stopped.
        if (targetPoint.z < transform.position.z + 4f)
        {
            targetPoint = transform.position + transform.forward * 300f + transform.up * 3f;
            if (aimCoroutine != null)
            {
                StopCoroutine(aimCoroutine);
            }
        }

        if (AutoRotateHead)
        {
            HeadRotate();
        }
    }

    /// <summary>
    /// Replaces any aim in progress; the Basic weapon fires only once its muzzle faces the point.
    /// </summary>
    public void AimAndShoot(Vector3 point)
    {
        targetPoint = point;
        if (aimCoroutine != null)
        {
            StopCoroutine(aimCoroutine);
        }

        aimCoroutine = StartCoroutine(Aim());
    }

    private IEnumerator Aim()
    {
        // A dot product of 0.99995 between unit vectors means within about 0.57 degrees. The check
        // runs once per frame while the head and gun turn in Update.
        while (Vector3.Dot(Weapons[Weapon.Purpose.Basic].WeaponObject.ShootPoint.forward,
                   (targetPoint - Weapons[Weapon.Purpose.Basic].WeaponObject.ShootPoint.position).normalized) <
               0.99995f)
        {
            yield return WaitFor.EndOfFrame;
        }

        // Shoot still checks cooldown and ammo, so reaching the aim may fire nothing.
        Shoot(Weapon.Purpose.Basic);
    }

    public void Shoot(Weapon.Purpose purpose)
    {
        // This gate uses IsActive, while Update uses IsAlive.
        if (!tank.IsActive)
        {
            return;
        }

        if (Weapons.TryGetValue(purpose, out var weaponInfo))
        {
            if (weaponInfo.Cooldown <= 0f && (unlimitedAmmo || weaponInfo.Ammo > 0))
            {
                // Scatter is passed as callbacks so that the WeaponObject reads the angle, and
                // adds shot scatter, at the moment each shot of a burst fires.
                weaponInfo.WeaponObject.Shoot(tank, tank.Team, () => { return GetScatterAngle(purpose); },
                    () => { AddScatter(purpose); });
                // Reload time depends on the owner's level and is scaled by the tank's Reload
                // stat. For example, 2 s with a stat of 0.8 gives 1.6 s.
                weaponInfo.Cooldown = weaponInfo.Weapon.GetReload(ownerLevel) *
                                      tank.ParamsManager[TankInfo.TankStat.StatType.Reload];

                // With unlimited ammo the count is neither spent nor reported.
                if (!unlimitedAmmo)
                {
                    --weaponInfo.Ammo;
                    OnAmmoChange.Invoke(purpose, weaponInfo.Ammo);
                }

                OnWeaponShoot.Invoke(tank, weaponInfo.Weapon);

                CameraShaker.Instance.ShowShoot();
            }
        }
    }

    public void AddScatter(Weapon.Purpose purpose)
    {
        if (Weapons.TryGetValue(purpose, out var weaponInfo))
        {
            weaponInfo.Scatter = Mathf.Min(1f, weaponInfo.Scatter + weaponInfo.Weapon.ScatterByShot);
        }
    }

    public float GetCooldown(Weapon.Purpose purpose)
    {
        if (Weapons.TryGetValue(purpose, out var weaponInfo))
        {
            return weaponInfo.Cooldown;
        }

        return 0f;
    }

    public float GetCooldownAmount(Weapon.Purpose purpose)
    {
        if (Weapons.TryGetValue(purpose, out var weaponInfo))
        {
            // Fraction of reload left: 1 just after a shot, 0 when ready, and below 0 once Update
            // has carried Cooldown past zero.
            return weaponInfo.Cooldown / (weaponInfo.Weapon.GetReload(ownerLevel) *
                                          tank.ParamsManager[TankInfo.TankStat.StatType.Reload]);
        }

        return 0f;
    }

    public float GetScatter(Weapon.Purpose purpose)
    {
        if (Weapons.TryGetValue(purpose, out var weaponInfo))
        {
            return weaponInfo.Scatter;
        }

        return 0f;
    }

    public float GetScatterAngle(Weapon.Purpose purpose)
    {
        if (Weapons.TryGetValue(purpose, out var weaponInfo))
        {
            // A linear blend: with min 2, max 10 and scatter 0.25, the angle is 2 + 8 × 0.25 = 4
            // degrees.
            return weaponInfo.Weapon.MinScatterAngle +
                   (weaponInfo.Weapon.MaxScatterAngle - weaponInfo.Weapon.MinScatterAngle) * weaponInfo.Scatter;
        }

        return 0f;
    }

    public void ResetCooldown(Weapon.Purpose purpose)
    {
        if (Weapons.TryGetValue(purpose, out var weaponInfo))
        {
            weaponInfo.Cooldown = 0f;
        }
    }

    private void HeadRotate()
    {
        if (!Weapons.TryGetValue(Weapon.Purpose.Basic, out var weaponInfo))
        {
            return;
        }

        var head = tank.DeathManager.Head;

        // head horisontal turn
        var normalAngle = head.localEulerAngles.NormolizedAngle();
        // RotateTowards may turn up to three times RotateSpeed.x per frame, with no deltaTime
        // scaling. The lines below cut the local yaw change back to RotateSpeed.x and undo any
        // pitch or roll change. For example, with speed 2 and a 5-degree yaw change, localTurn is
        // 2.5 and turn.y becomes 3, leaving a net 2 degrees.
        head.rotation = Quaternion.RotateTowards(
            head.rotation,
            Quaternion.LookRotation(targetPoint - head.position, tank.Rigidbody.transform.up),
            weaponInfo.Place.RotateSpeed.x * 3f);
        var turn = (head.localEulerAngles.NormolizedAngle() - normalAngle).NormolizedAngle();
        var localTurn = Mathf.Abs(turn.y) / weaponInfo.Place.RotateSpeed.x;
        if (localTurn > 1f)
            turn.y -= turn.y / localTurn;
        else
            turn.y = 0f;
        head.localEulerAngles -= turn;

        var gun = weaponInfo.WeaponObject.transform;

        // gun vertical turn
        var gunNormalAngle = gun.localEulerAngles.NormolizedAngle();
        // The look direction is targetPoint minus the muzzle position, so a muzzle offset from the
        // pivot does not skew the aim. Pitch is then limited to RotateSpeed.y per frame, the same
        // way as the head's yaw.
        gun.rotation = Quaternion.RotateTowards(
            gun.rotation,
            Quaternion.LookRotation(
                targetPoint + (gun.position - weaponInfo.WeaponObject.ShootPoint.position) - gun.position,
                head.up),
            weaponInfo.Place.RotateSpeed.y * 3f);
        var gunTurn = gun.localEulerAngles.NormolizedAngle() - gunNormalAngle;
        localTurn = Mathf.Abs(gunTurn.x) / weaponInfo.Place.RotateSpeed.y;
        if (localTurn > 1f)
            gunTurn.x -= gunTurn.x / localTurn;
        else
            gunTurn.x = 0f;
        gun.localEulerAngles -= gunTurn;

        // Gun pitch (local x) is clamped between MinAngle.y and MaxAngle.y of the place.
        var angle = gun.localEulerAngles.NormolizedAngle();
        if (angle.x > weaponInfo.Place.MaxAngle.y)
            angle.x = weaponInfo.Place.MaxAngle.y;
        else if (angle.x < weaponInfo.Place.MinAngle.y)
            angle.x = weaponInfo.Place.MinAngle.y;
        gun.localEulerAngles = angle;
    }

    /// <summary>
    /// Raises OnAmmoChange even when ammo is unlimited; a negative count lowers the ammo.
    /// </summary>
    public void AddAmmo(Weapon.Purpose purpose, int count)
    {
        if (Weapons.TryGetValue(purpose, out var weaponInfo))
        {
            weaponInfo.Ammo += count;
            OnAmmoChange.Invoke(purpose, weaponInfo.Ammo);
        }
    }

    public int GetAmmo(Weapon.Purpose purpose)
    {
        if (Weapons.TryGetValue(purpose, out var weaponInfo))
        {
            return weaponInfo.Ammo;
        }

        return 0;
    }

    public Vector3 GetPoint(Weapon.Purpose purpose)
    {
        if (Weapons.TryGetValue(purpose, out var weaponInfo))
        {
            // Casts as far as Weapon.Range against the fixed layer mask; a miss returns the point
            // at full range.
            if (UnityEngine.Physics.Raycast(weaponInfo.WeaponObject.ShootPoint.position, weaponInfo.WeaponObject.ShootPoint.forward,
                    out var raycastInfo, weaponInfo.Weapon.Range, 1537))
            {
                return raycastInfo.point;
            }
            else
            {
                return weaponInfo.WeaponObject.ShootPoint.position +
                       weaponInfo.WeaponObject.ShootPoint.forward * weaponInfo.Weapon.Range;
            }
        }

        // An unknown purpose falls back to a point 100 units ahead of this object.
        return transform.position + transform.forward * 100f;
    }
}
}
