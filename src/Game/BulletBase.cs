/*
 * Drives a pooled projectile that moves itself in FixedUpdate, one step per physics tick, at
 * velocity times the fixed delta. Before each step, CheckStepHit raycasts along the step so a fast
 * bullet cannot pass through a collider between ticks. Launch places and shows the bullet, or
 * resolves an immediate hit when the start point already overlaps a target. Hit shows an
 * explosion, damages the target if its team differs, applies area damage, and hides the bullet
 * when stopOnHit is set. Hide deactivates the object at once, but IsActive stays true until
 * HideTrail runs twice the trail's time later.
 */
using DG.Tweening;
using DG.Tweening.Core;
using Game.Objects;
using UnityEngine;

namespace Game
{
public class BulletBase : MonoBehaviour
{
    [SerializeField] protected bool stopOnHit = true;
    [SerializeField] protected AudioClip sound;
    [SerializeField] protected ExplosionController.ExplosionType explosionType;
    [SerializeField] protected TrailRenderer trail;

    /// <summary>
    /// Assigned by Launch and read by FixedUpdate and Hit, so movement and hits depend on Launch
    /// having run first.
    /// </summary>
    protected BulletParams @params;

    /// <summary>
    /// Set by Launch so that the first FixedUpdate only snaps the trail to the bullet and skips
    /// moving, so the trail starts at the spawn point.
    /// </summary>
    protected bool firstMove;

	public bool IsActive { get; protected set; }

	/// <summary>
	/// Reparents the trail under the shared particles container, so the trail is a separate object
	/// that Hide can leave fading after the bullet itself is deactivated.
	/// </summary>
	public virtual void Init(BulletController bulletController, Transform particlesContainer)
    {
	    trail.gameObject.SetActive(false);
	    trail.transform.parent = particlesContainer;
    }

	protected virtual void FixedUpdate() {
		if(firstMove){
			firstMove = false;
			trail.transform.position = transform.position;
			return;
		}

		// Homing: each step re-aims the velocity at the target while keeping the speed. For
		// example, a speed of 20 with a fixed delta of 0.02 gives a 0.4-unit step.
		if (@params.TargetFollow) {
			@params.Velocity = (@params.Target.transform.position - transform.position).normalized * @params.Speed;
		}

		var moveDistance = @params.Velocity * Time.fixedDeltaTime;
		var hit = CheckStepHit(moveDistance);

		// With stopOnHit off, the bullet keeps moving through whatever it hit. With it on, a hit
		// step leaves the position unchanged because Hit has already hidden the bullet.
		if(!stopOnHit || !hit) {
			transform.position += moveDistance;
			trail.transform.position = transform.position;

			// Range is the straight-line distance from the launch point, not the path length
			// travelled.
			if((transform.position - @params.StartPosition).magnitude > @params.Range) {
				Hide();
			}
		}
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
		Invoke("HideTrail", trail.time * 2.0f);
	}

	private void HideTrail() {
		if (trail != null) {
	        trail.gameObject.SetActive (false);
		}
        IsActive = false;
	}

	public virtual void Launch(BulletParams bulletParams)
	{
		@params = bulletParams;

		// Cancels any pending Hide or HideTrail left over from a previous use of this instance, so
		// an old timer cannot end the new shot.
		CancelInvoke();
		IsActive = true;

		const int targetLayouts = 1537;

		// The step raycast starts at the bullet, so it would miss a target the start point is
		// already inside. This tiny sphere catches that case and hits the first Destroyable that
		// is not the sender, returning before the bullet is ever shown.
		var overlaps = Physics.OverlapSphere(@params.StartPosition, 0.05f, targetLayouts);
		if (overlaps != null && overlaps.Length > 0) {
			for (var i = 0; i < overlaps.Length; i++) {

				var targetObj = overlaps[i].GetComponent<Destroyable>();
				if (targetObj == null) {
					var destroyableCollider = overlaps[i].GetComponent<DestroyableObjectCollider>();
					if (destroyableCollider) {
						targetObj = destroyableCollider.Object;
					}
				}
				if (targetObj == null || targetObj == @params.Sender) {
					continue;
				}

				Hit(targetObj, @params.StartPosition);

				return;
			}
		}

		// Hides the bullet after 5 seconds even if it never exceeds Range.
		Invoke("Hide", 5.0f);

		transform.position = @params.StartPosition;
		transform.forward = @params.Velocity;

		trail.Clear();
		trail.transform.position = @params.StartPosition;
		trail.gameObject.SetActive(true);
		gameObject.SetActive(true);

		firstMove = true;
	}

	/// <summary>
	/// Does nothing once IsActive is false. Returns true only when damage went to a target whose
	/// team differs, or when the bullet's Team is -1. BulletWithAffector relies on that result.
	/// Both paths call ExplosionDamage with the direct target passed as the exception.
	/// </summary>
	protected virtual bool Hit(Destroyable target, Vector3 point)
    {
        if (!IsActive) {
            return false;
        }
        ExplosionController.Show(explosionType, point);

		trail.transform.position = point;

        if (stopOnHit) {
            Hide();
        }
        if (target) {
            if(@params.Team == -1 || @params.Team != target.Team) {

                target.Hit(@params.Damage, @params.Sender);
				ExplosionController.ExplosionDamage(@params.ExplosionForce, @params.Damage, point, @params.Sender, target);

                return true;
            }
        }

		ExplosionController.ExplosionDamage(@params.ExplosionForce, @params.Damage, point, @params.Sender, target);

		return false;
    }

	protected bool CheckStepHit(Vector3 moveVector)
	{
		const int targetLayouts = 1537;

		// The first cast that ColliderToTarget accepts ends the check and triggers Hit at that
		// cast's point.
		var casts = Physics.RaycastAll(transform.position, moveVector, moveVector.magnitude, targetLayouts, QueryTriggerInteraction.Ignore);
		if (casts != null && casts.Length > 0) {
			Default.Utils.SortRaycastResult(casts);
			for (var i = 0; i < casts.Length; i++) {
				var collider = casts[i].collider;
				Destroyable targetObj;
				if(ColliderToTarget(collider, out targetObj)) {
					Hit(targetObj, casts[i].point);

					return true;
				}
			}
		}

		return false;
	}

    /// <summary>
    /// Resolves a collider to a Destroyable, either directly or through DestroyableObjectCollider.
    /// Returns false only when the result equals the sender. For example, with a sender set, a
    /// collider with no Destroyable yields a null target and true, so it still stops the bullet
    /// through Hit(null, point).
    /// </summary>
    protected bool ColliderToTarget(Collider collider, out Destroyable target) {
        target = collider.GetComponent<Destroyable>();
        if (target == null) {
            var destroyableCollider = collider.GetComponent<DestroyableObjectCollider>();
            if (destroyableCollider) {
                target = destroyableCollider.Object;
            }
        }

		return target != @params.Sender;
    }

	/// <summary>
	/// The first constructor multiplies the direction by speed as given, so a direction of length 2
	/// doubles the real speed. The second aims at target.Center and turns on TargetFollow, so
	/// FixedUpdate keeps re-aiming.
	/// </summary>
	public class BulletParams
	{

		public Vector3 StartPosition;
		public Vector3 Velocity;
		public int Team;
		public Destroyable Target;
		public bool TargetFollow;
		public float Speed;
		public float Range;
		public float Damage;
		public Destroyable Sender;
        public Data.Weapon Weapon;
		public float ExplosionForce;

		public BulletParams(Vector3 startPosition, Vector3 direction, float speed, int team, float range, float damage, float explosionForce, Destroyable sender = null, Data.Weapon weapon = null) {
            StartPosition = startPosition;
            Velocity = direction * speed;
			Speed = speed;
			Team = team;
			Target = null;
			TargetFollow = false;
			Range = range;
			Damage = damage;
			Sender = sender;
            Weapon = weapon;
			ExplosionForce = explosionForce;
		}

		public BulletParams(Vector3 startPosition, Destroyable target, float speed, int team, float range, float damage, float explosionForce, Destroyable sender = null, Data.Weapon weapon = null) {
			StartPosition = startPosition;
			Velocity = (target.Center - startPosition).normalized * speed;
			Speed = speed;
			Team = team;
			Target = target;
			TargetFollow = true;
			Range = range;
			Damage = damage;
			Sender = sender;
            Weapon = weapon;
			ExplosionForce = explosionForce;
		}
	}
}
}
