/*
 * A WeaponObject whose shot releases nothing, and which switches its own component off in Awake.
 */
using UnityEngine;

namespace Game.Objects.Tanks
{
public class ShieldObject : WeaponObject
{
    [SerializeField] private ShieldAnimator animator;

    private void Awake()
    {
        enabled = false;
    }

    protected override void DoShoot(ShootParams shootParams, int shotIndex)
    {
        // do nothing
    }
}
}
