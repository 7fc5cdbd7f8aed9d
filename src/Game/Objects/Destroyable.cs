/*
 * Base for anything that can be hit and destroyed. It tracks team, active state and its colliders,
 * and broadcasts init, hit and death through events. Init can run repeatedly to revive an object,
 * restoring the layer seen on the first Init. Die deactivates the object, reports score and a
 * destroyed count to GameInfo, and moves it to layerAfterDestroy; subclasses override Hit and Die
 * and call down to these.
 */
using System.Collections.Generic;
using UnityEngine;
using Dordevel.Helpers.Events;
using Dordevel.Helpers.Singletons;

namespace Game.Objects
{
    public class Destroyable : MonoBehaviour
    {
        [SerializeField] protected ObjectType type = ObjectType.None;

        public UnityEventConcrete<Destroyable, Destroyable, float> OnHit =
            new UnityEventConcrete<Destroyable, Destroyable, float>();

        public UnityEventConcrete<Destroyable, Destroyable> OnDie =
            new UnityEventConcrete<Destroyable, Destroyable>();

        public UnityEventConcrete<Destroyable> OnInit =
            new UnityEventConcrete<Destroyable>();

        /// <summary>
        /// Negative means unset; Score then reads 0 here, while Alive substitutes max health.
        /// </summary>
        [SerializeField] protected int score = -1;
        [SerializeField] protected int layerAfterDestroy = 9;

        /// <summary>
        /// Stays -1 until SetTeam is called.
        /// </summary>
        protected int team = -1;
        protected List<Collider> colliders = new List<Collider>();

        protected bool isActive;

        protected bool collidersInitialized = false;
        protected int layerAtInit;

        public ObjectType Type
        {
            get { return type; }
        }

        public virtual bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
            }
        }

        public int Team
        {
            get { return team; }
        }

        public virtual Vector3 Center
        {
            get { return transform.position; }
        }

        public virtual int Score
        {
            get
            {
                if (score < 0) return 0;
                return score;
            }
        }


        public virtual void SetTeam(int teamIndex)
        {
            team = teamIndex;
        }


        public virtual void Init()
        {
            // Colliders and the starting layer are captured only on the first call, so a later
            // Init after Die restores the original layer instead of layerAfterDestroy.
            if (!collidersInitialized)
            {
                var colls = GetComponents<Collider>();
                if (colls != null && colls.Length > 0)
                {
                    for (var i = 0; i < colls.Length; i++)
                    {
                        AddCollider(colls[i]);
                    }
                }

                collidersInitialized = true;
                layerAtInit = gameObject.layer;
            }

            Default.Utils.SetLayer(gameObject, layerAtInit);
            gameObject.SetActive(true);
            IsActive = true;
            OnInit.Invoke(this);
        }

        public virtual void Hit(float damage, Destroyable from)
        {
            // A plain Destroyable has no health, so any hit while it is active destroys it.
            if (!IsActive) return;
            OnHit.Invoke(this, from, damage);
            Die(from);
        }

        public virtual void Die(Destroyable from)
        {
            gameObject.SetActive(false);
            IsActive = false;
            OnDie.Invoke(this, from);
            // Destroying the player tank earns no score, and scores below 1 are not reported.
            if (Score >= 1 && this != SingletonBehaviour<GameInfo>.Instance.PlayerTank)
                SingletonBehaviour<GameInfo>.Instance.AddScore(Score, Center);
            SingletonBehaviour<GameInfo>.Instance.AddDestroyed(type, 1);
            Default.Utils.SetLayer(gameObject, layerAfterDestroy);
        }

        public void AddCollider(Collider collider)
        {
            // Duplicates are skipped, so Init and manual registration can overlap.
            if (!colliders.Contains(collider))
            {
                colliders.Add(collider);
            }
        }

        public bool HasCollider(Collider collider)
        {
            return colliders.Contains(collider);
        }

        protected virtual void OnTriggerEnter(Collider collider)
        {
        }

        /// <summary>
        /// Each death reports its type to GameInfo.AddDestroyed with a count of one.
        /// </summary>
        public enum ObjectType
        {
            None = 0,
            Building = 1,
            Fence = 2,
            Car = 3,
            Truck = 4,
            Plane = 5,
            Tank = 6,
            Explosive = 7
        }
    }
}
