/*
 * Turns a zone into a trap. Each qualifying Destroyable that enters the trigger gets its own copy
 * of the affector prefab, parented to it and initialized with the zone's weapon and sender. When
 * affectOnce is set, the zone then dies at once. On death, an explosion spawns at the zone's
 * position with a random yaw if explosionPrefab is assigned.
 */
using Game.Objects.Affectors;
using UnityEngine;

namespace Game.Objects
{
    public class AffectorZoneObject : ZoneObject
    {
        [SerializeField] private bool affectOnce = true;

        [SerializeField] private bool friendlyTarget = true;
        [SerializeField] private bool enemyTarget = true;

        [SerializeField] private Affector affector;

        [SerializeField] private GameObject explosionPrefab;

        protected override bool FriendlyTarget
        {
            get { return friendlyTarget; }
        }

        protected override bool EnemyTarget
        {
            get { return enemyTarget; }
        }

        private void Awake()
        {
            // Listeners are added in Awake, so they are in place before any trigger entry or death
            // can fire.
            onNewTarget.AddListener(OnNewTarget);
            OnDie.AddListener(OnDieExplosion);
        }

        private void OnNewTarget(Destroyable target)
        {
            Instantiate(affector, target.transform).Init(target, Weapon, sender);
            if (affectOnce)
            {
                Die(target);
            }
        }

        private void OnDieExplosion(Destroyable victim, Destroyable killer)
        {
            if (explosionPrefab)
            {
                // This uses the integer Random.Range, so the yaw is a whole degree from -180 to
                // 179.
                Instantiate(
                    explosionPrefab,
                    transform.position,
                    Quaternion.Euler(0, Random.Range(-180, 180), 0));
            }
        }
    }
}
