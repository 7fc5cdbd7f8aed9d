/*
 * Weapon mount data: purpose, aim angle limits and per-frame turn speeds.
 */
using Default;
using Data;
using UnityEngine;

namespace Game.Objects.Tanks
{
public class WeaponPlace : MonoBehaviour
{
    public Weapon.Purpose Purpose;
    public Vector2 MinAngle;
    public Vector2 MaxAngle;
    public Vector2 RotateSpeed;
}
}
