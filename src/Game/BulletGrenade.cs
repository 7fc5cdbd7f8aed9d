/*
 * Grenade version of BulletBase that moves by Rigidbody physics instead of the base stepped
 * movement. Launch sets the velocity and a random spin and schedules Explode after timeToExplode.
 * Collisions count bounces and trigger an early Explode when the bounce limit is passed or an
 * enemy Destroyable is touched. Explode either spawns a damage zone or damages each collider
 * within explosionRadius that a ray can reach. Either way it ends with Hit(null, position) for the
 * effect and area damage.
 */
using UnityEngine;

using Game.Objects;
using Game.Objects.Affectors;

namespace Game
{
[RequireComponent(typeof (Rigidbody))]
public class BulletGrenade : BulletBase
{
	[SerializeField][Range(0, 100)] int bouncesToExplode = 1;
	[SerializeField][Range(0, 30)] float timeToExplode = 5.0f;
    [SerializeField] [Range(1, 10)] float explosionRadius = 1.0f;
	[SerializeField] ZoneObject damageObject;
    [SerializeField] Affector affectorPrefab;

    private Rigidbody body;

    private int bouncesCount;

	public override void Launch(BulletParams bulletParams)
	{
		@params = bulletParams;
        body = GetComponent<Rigidbody>();

		bouncesCount = 0;
		CancelInvoke();
		IsActive = true;

        Invoke("Explode", timeToExplode);

		transform.position = @params.StartPosition;
        transform.rotation = Random.rotation;

        body.velocity = @params.Velocity;
        body.angularVelocity = new Vector3(Random.Range(-90, 90), Random.Range(-90, 90), Random.Range(-90, 90));

		trail.Clear();
		trail.transform.position = @params.StartPosition;
		trail.gameObject.SetActive(true);
		gameObject.SetActive(true);

		firstMove = true;
    }

	/// <summary>
	/// Replaces the base movement entirely: the Rigidbody moves the grenade, and this only keeps
	/// the trail on it.
	/// </summary>
	protected override void FixedUpdate() {
		trail.transform.position = transform.position;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!IsActive) {
            return;
        }

        var destroyable = collision.gameObject.GetComponent<Destroyable>();
        if (destroyable == null) {
            var destroyableCollider = collision.gameObject.GetComponent<DestroyableObjectCollider>();
            if (destroyableCollider) {
                destroyable = destroyableCollider.Object;
            }
        }

        // Touching the sender does not count as a bounce. The check below is strictly greater
        // than, so with bouncesToExplode 1 the grenade explodes on its second contact with
        // something other than the sender.
        if(destroyable == null || destroyable != @params.Sender) {
            bouncesCount++;
        }

        if (bouncesCount > bouncesToExplode || (destroyable && (@params.Team == -1 || @params.Team != destroyable.Team)))
        {
            Explode();
        }
    }

    protected virtual void Explode()
    {
		// Cancels the timed Explode, so an explosion triggered by a collision does not fire a
		// second time.
		CancelInvoke();

		if (damageObject) {
			var zone = Instantiate(damageObject, transform.position, Quaternion.identity);
			zone.Init(transform.position, Vector3.zero, @params.Weapon, @params.Sender);

			Hit(null, transform.position);

		} else {

			var overlaps = Physics.OverlapSphere(transform.position, explosionRadius, 1537);

			for (var i = 0; i < overlaps.Length; i++) {

				RaycastHit hitResult;
				Destroyable targetObj;
				// A collider counts only if a ray toward its closest point hits that same collider
				// first, so anything in between blocks the damage.
				if (Physics.Raycast(transform.position, overlaps[i].ClosestPoint(transform.position) - transform.position, out hitResult, explosionRadius, 1537) && hitResult.collider == overlaps[i]) {
					if (ColliderToTarget(overlaps[i], out targetObj)) {
						// Here the target's team is compared directly with the grenade's Team,
						// with no special case for -1.
						if (targetObj != null && targetObj.Team != @params.Team) {

							targetObj.Hit(@params.Damage, @params.Sender);
							if (affectorPrefab) {
								var affector = Instantiate(affectorPrefab, targetObj.transform);
								affector.Init(targetObj, @params.Weapon, @params.Sender);
							}
						}
					}
				}
			}

			// With a null target, Hit shows the explosion, hides the grenade when stopOnHit is
			// set, and applies area damage.
			Hit(null, transform.position);
		}
    }
}
}
