/*
 * Pools explosion effects by ExplosionType and applies area damage and physics pushes around a
 * point. Init finds the controller or loads it, builds one pool per configured container, and
 * hides every effect. Show does nothing before Init or for None; otherwise it shows the pool's
 * next inactive effect. ExplosionDamage queries a sphere around the point and damages each
 * distinct Destroyable, scaled by distance. It then pushes each distinct Rigidbody and shakes the
 * camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.Objects;
using Default;
using UnityEngine;
using Dordevel.Helpers.Extensions;
using Dordevel.Helpers.Singletons;

namespace Game
{
public class ExplosionController : MonoBehaviour
{
	[SerializeField]
	private ExplosionContainer[] explosions;

	static ExplosionController instance;

	public enum ExplosionType
	{
		None,
		Bullet,
		Tank,
		LandMine,
		PickHeal,
	}

	[Serializable]
	class ExplosionContainer
	{
		public ExplosionType type;
		public Transform container;
	}

	/// <summary>
	/// Static, so the pools outlive the controller. A later Init replaces each type's entry.
	/// </summary>
	private static Dictionary<ExplosionType, ListIteratorBehaivor<Explosion>> items = new Dictionary<ExplosionType, ListIteratorBehaivor<Explosion>>();

	public static void Init()
	{
		if (instance == null) {

			instance = FindObjectOfType<ExplosionController>();
			if (instance == null) {
				instance = Instantiate(Resources.Load<ExplosionController>("Game/ExplosionController"));
				DontDestroyOnLoad(instance.gameObject);
			}

			for (int i = 0; i < instance.explosions.Length; i++) {
				var explosion = instance.explosions[i];

				var ch = explosion.container.GetComponentsInChildren<Explosion>().ToList();
				instance.transform.GetChildOrClone(29, ref ch);

				var item = new ListIteratorBehaivor<Explosion>(ch);
				if (items.ContainsKey(explosion.type)) {
					items[explosion.type] = item;
				} else {
					items.Add(explosion.type, item);
				}
			}
		}

        // Runs on every Init, so each Init call hides all pooled effects.
        Hide();
	}

    public static void ExplosionDamage(float explosionForce, float damage, Vector3 point, Destroyable sender = null, Destroyable except = null)
    {
        // A force below 10 in magnitude does nothing, not even the camera shake.
        if(Math.Abs(explosionForce) < 10.0f) {
            return;
        }

        var radius = explosionForce * Data.Constants.EXPLOSION_FORCE_DAMPING;

        // A zero-length SphereCastAll queries the colliders touching a sphere of this radius
        // around the point, using layer mask 3585.
        var hitInfos =Physics.SphereCastAll(point, radius, Vector3.up, 0.0f, 3585);

        if(hitInfos != null) {
            var hasLodTouch = false;
            var targets = new List<Destroyable>();
            var dists = new List<float>();
            var ridBodies = new List<Rigidbody>();
            for (var i = 0; i < hitInfos.Length; i++) {
                var target = hitInfos[i].collider.GetComponent<Destroyable>();
                if (target == null) {
                    target = hitInfos[i].collider.GetComponent<DestroyableObjectCollider>()?.Object;
                }

                // Skips the sender, the excepted direct-hit target, and any Destroyable already
                // collected, since one object may own several colliders.
                if (target != null && target != sender && target != except && !targets.Contains(target)) {
                    var lodTouch = target as Game.Objects.Buildings.LOD;
                    if (lodTouch != null) {
                        lodTouch.Hit(damage, sender);
                        hasLodTouch = true;
                    }
                    targets.Add(target);
                    dists.Add(hitInfos[i].distance);
                }

                // Rigidbodies are also collected from colliders with no Destroyable, so those
                // objects are pushed even though they take no damage.
                var ridBody = target != null ? target.GetComponent<Rigidbody>() : hitInfos[i].collider.GetComponent<Rigidbody>();
                if (ridBody != null && !ridBodies.Contains(ridBody)) {
                    ridBodies.Add(ridBody);
                }
            }

            if (hasLodTouch) {
                // When any LOD target was hit, the whole query repeats instead of dealing the
                // normal damage. Only a pass that finds no LOD applies the distance damage and the
                // forces.
                ExplosionDamage(explosionForce, damage, point, sender, except);
                return;
            }

            for (var i = 0; i < targets.Count; i++) {
                float dmg;
                // Damage falls off linearly with distance. For example, damage 50 at distance 2
                // with radius 5 gives (1 - 0.4) * 50 = 30, and beyond the radius it is a flat 1.
                if (dists[i] > radius) {
                    dmg = 1;
                } else {
                    dmg = (1 - dists[i] / radius) * damage;
                }

                // Caps one explosion's damage to the player's tank at 20, so a computed 35 becomes
                // 20.
                if (targets[i] == GameInfo.Instance.PlayerTank && dmg > 20) {
                    targets[i].Hit(20, sender);
                } else {
                    targets[i].Hit(dmg, sender);
                }
            }

            for (var i = 0; i < ridBodies.Count; i++) {
                ridBodies[i].AddExplosionForce(explosionForce, point, radius);
            }
        }
        SingletonBehaviour<CameraShaker>.Instance.ShowExplosion(point, explosionForce);
    }

    public static void Hide()
	{
		foreach (var el in items.Values) {
			foreach (var explosion in el.list) {
				explosion.Hide();
			}
		}
	}

	public static void Show(ExplosionType type, Vector3 position)
	{
		if (instance == null || type == ExplosionType.None) {
			return;
		}

		// The type must have a configured container, because the Dictionary indexer throws
		// KeyNotFoundException otherwise.
		items[type].nextInactive.Show(position);
	}

	public static void Show(ExplosionType type, Transform target, bool follow = false)
	{
		if (instance == null || type == ExplosionType.None) {
			return;
		}

		items[type].nextInactive.Show(target, follow);
	}

	private void OnDestroy() {
		instance = null;
	}
}
}
