/*
 * Base class for timed effects attached to a Destroyable. Init must run before Start; it parents
 * the effect under the target, stores the target, sender and weapon, and listens for the target's
 * death. The Start coroutine raises OnStart, calls Apply every fixed step until the end time,
 * raises OnFinish, waits for the particles to clear and then destroys the effect. If the target
 * dies first, Stop cuts this short and destroys the effect at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Assertions;

namespace Game.Objects.Affectors {
    public abstract class Affector : MonoBehaviour {
        [SerializeField]
        private UnityEvent onStart = new UnityEvent();
        [SerializeField]
        private UnityEvent onFinish = new UnityEvent();

        [SerializeField]
        private ParticleSystem particles;

        private float endTime;
        private UnityAction<Destroyable, Destroyable> onTargetDie;

        protected Destroyable Target {
            get;
            private set;
        }
        protected Destroyable Sender {
            get;
            private set;
        }
        protected Data.Weapon Weapon {
            get;
            private set;
        }

        public UnityEvent OnStart {
            get {
                return onStart;
            }
        }
        public UnityEvent OnFinish {
            get {
                return onFinish;
            }
        }

        protected virtual bool ReadyToDestroy {
            get {
                return particles == null || particles.particleCount == 0;
            }
        }

        public void Init(Destroyable target, Data.Weapon weapon, Destroyable sender) {
            Target = target;
            Sender = sender;
            Weapon = weapon;

            if (transform.parent != target.transform) {
                transform.SetParent(target.transform, false);
            }

            // Keeping the lambda in a field lets Start remove that same delegate later.
            target.OnDie.AddListener(onTargetDie = (_, __) => {
                Stop();
            });

            // For example, fixedTime 12 and AffectTime 3 make Apply run until fixedTime reaches
            // 15.
            endTime = Time.fixedTime + weapon.AffectTime;

            if (particles) {
                // Stopping emission on all child systems lets the existing particles die out,
                // which ReadyToDestroy waits for.
                OnFinish.AddListener(() => {
                    foreach (var p in particles.GetComponentsInChildren<ParticleSystem>()) {
                        var e = p.emission;
                        e.enabled = false;
                    }
                });
            }
        }

        private IEnumerator Start() {
            var timer = new WaitForFixedUpdate();

            OnStart.Invoke();

            while (Time.fixedTime < endTime) {
                Apply();
                yield return timer;
            }

            OnFinish.Invoke();
            Target.OnDie.RemoveListener(onTargetDie);

            yield return new WaitUntil(() => ReadyToDestroy);

            Destroy(gameObject);
        }

        private void Stop() {
            StopAllCoroutines();

            OnFinish.Invoke();
            Destroy(gameObject);
        }

        /// <summary>
        /// Does nothing by default. Subclasses override it, and it runs once per fixed step.
        /// </summary>
        protected virtual void Apply() { }
    }
}
