/*
 * A timed area that tracks which Destroyables are inside its trigger and announces each newcomer
 * through onNewTarget. The four-argument Init places the zone, gives it the sender's team and uses
 * the weapon's PlaceTime as its lifetime. Update counts that time down, kills the zone when it
 * expires and scrolls the textures of its child renderers. Targets are filtered by team and leave
 * the set on exit or death, and the zone destroys its GameObject when it dies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Objects
{
    public class ZoneObject : Destroyable
    {
        [SerializeField] private Vector2[] uvOffsetAnimations;

        [SerializeField] private Color friend;
        [SerializeField] private Color enemy;

        /// <summary>
        /// Holds each tracked target once; entries are removed on trigger exit or one frame after
        /// the target dies.
        /// </summary>
        protected readonly HashSet<Destroyable> targets = new HashSet<Destroyable>();

        protected readonly UnityEvent<Destroyable> onNewTarget = new UnityEventDestroyableObject();
        protected Material[] AnimatedMaterials { get; private set; }
        protected Data.Weapon Weapon { get; private set; }
        protected virtual bool FriendlyTarget => false;
        protected virtual bool EnemyTarget => false;
        private float time;
        protected Destroyable sender;


        public override void Init()
        {
            base.Init();

            // Reading .material gives each renderer its own material instance, so scrolling one
            // zone does not move others that share the asset.
            var rend = GetComponentsInChildren<Renderer>();
            // AnimatedMaterials is filled only here, so Init must run before Update when
            // uvOffsetAnimations is non-empty.
            AnimatedMaterials = new Material[rend.Length];
            for (var i = 0; i < AnimatedMaterials.Length; i++)
            {
                AnimatedMaterials[i] = rend[i].material;
            }

            targets.Clear();
        }

        public virtual void Init(Vector3 position, Vector3 angle, Data.Weapon weapon, Destroyable sender)
        {
            Init();

            SetTeam(sender.Team);

            Weapon = weapon;
            time = weapon.PlaceTime;

            this.sender = sender;
            transform.position = position;
            transform.eulerAngles = angle;
        }
        
        protected virtual void Update()
        {
            time -= Time.deltaTime;
            if (IsActive && time < 0)
                Die(null);

            for (var i = 0; i < uvOffsetAnimations.Length; i++)
            {
                // Offset i scrolls the material of the i-th renderer found. Near-zero offsets and
                // indices beyond the renderer count are skipped, and unscaled time keeps the
                // textures scrolling while the game is paused.
                if (uvOffsetAnimations[i].sqrMagnitude > 0.00001f && i < AnimatedMaterials.Length)
                    AnimatedMaterials[i].mainTextureOffset +=
                        uvOffsetAnimations[i] * UnityEngine.Time.unscaledDeltaTime;
            }
        }


        public override void Die(Destroyable from)
        {
            base.Die(from);
            // Listeners are removed so dead targets do not call back into a destroyed zone.
            foreach (var target in targets)
            {
                target.OnDie.RemoveListener(OnTargetDie);
            }
            Destroy(gameObject);
        }

        private void OnTriggerEnter(Collider other)
        {
            var destroyable = other.GetComponent<Destroyable>();
            if (destroyable == null)
            {
                // Falls back to a proxy collider that stands for a Destroyable elsewhere in the
                // hierarchy.
                var destroyableCollider = other.GetComponent<DestroyableObjectCollider>();
                if (destroyableCollider)
                {
                    destroyable = destroyableCollider.Object;
                }
            }

            if (destroyable)
            {
                var sameTarget = destroyable.Team == Team;
                // A zone with no team (negative) accepts everyone; otherwise a same-team target
                // needs FriendlyTarget and any other target needs EnemyTarget.
                if (Team < 0 || (FriendlyTarget & sameTarget) || (EnemyTarget && !sameTarget))
                {
                    destroyable.OnDie.AddListener(OnTargetDie);
                    targets.Add(destroyable);
                    onNewTarget.Invoke(destroyable);
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            var destroyable = other.GetComponent<Destroyable>();
            if (destroyable == null)
            {
                var destroyableCollider = other.GetComponent<DestroyableObjectCollider>();
                if (destroyableCollider)
                {
                    destroyable = destroyableCollider.Object;
                }
            }

            if (destroyable)
            {
                var sameTarget = destroyable.Team == Team;
                if (Team < 0 || (FriendlyTarget & sameTarget) || (EnemyTarget && !sameTarget))
                {
                    destroyable.OnDie.RemoveListener(OnTargetDie);
                    targets.Remove(destroyable);
                }
            }
        }

        private void OnTargetDie(Destroyable victim, Destroyable killer)
        {
            // Removal is deferred one frame so the set is not changed during the victim's OnDie
            // invocation.
            StartCoroutine(RemoveTargetAsync(victim));
        }

        private IEnumerator RemoveTargetAsync(Destroyable target)
        {
            yield return null;
            targets.Remove(target);
        }

        private class UnityEventDestroyableObject : UnityEvent<Destroyable>
        {
        }
    }
}
