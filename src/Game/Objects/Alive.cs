/*
 * Adds health to Destroyable. Init refills health to maxHealth, Hit subtracts damage, clamps at
 * zero and fires OnHit before Die, and Heal adds health, capped unless overHealth is asked for.
 * Death means health at or below a tiny threshold rather than exact zero. IsActive folds that in,
 * so a dead object reads as inactive even though Die here does not deactivate the GameObject.
 */
using UnityEngine;
using Dordevel.Helpers.Events;
using Dordevel.Helpers.Singletons;

namespace Game.Objects
{
    public class Alive : Destroyable
    {
        public UnityEventConcrete<Destroyable, Destroyable, float> OnHeal =
            new UnityEventConcrete<Destroyable, Destroyable, float>();

        [SerializeField] protected float maxHealth = 1;
        protected float health = 1;

        protected string name = "";

        private const float healthMin = 0.000001f;

        public float Health
        {
            get { return health; }
        }

        public float HealthAmount
        {
            get { return health / maxHealth; }
        }

        public string Name
        {
            get { return name; }
        }

        public string HealthString
        {
            get { return $"{health:F0}/{maxHealth:F0}"; }
        }

        public bool IsAlive
        {
            get { return Health > healthMin; }
        }

        public override int Score
        {
            get
            {
                // An unset (negative) score falls back to max health, truncated: maxHealth 150.7
                // gives 150.
                if (score < 0) return (int) maxHealth;
                return score;
            }
        }

        public void SetMaxHealth(float maxHealth)
        {
            // Non-positive values are ignored, and current health is left as it is until the next
            // Init.
            if (maxHealth > 0)
                this.maxHealth = maxHealth;
        }

        public override bool IsActive
        {
            get { return isActive && IsAlive; }
            set { isActive = value; }
        }


        public override void Init()
        {
            health = maxHealth;
            base.Init();
        }

        public override void Hit(float damage, Destroyable from)
        {
            if (!IsAlive) return;

            // Example: health 3 and damage 5 give -2, which is clamped to 0; OnHit still reports
            // 5, and Die follows.
            health -= damage;
            if (!IsAlive) health = 0;

            OnHit.Invoke(this, from, damage);
            if (!IsAlive) Die(from);
        }

        public override void Die(Destroyable from)
        {
            OnDie.Invoke(this, from);
            if (Score >= 1 && this != SingletonBehaviour<GameInfo>.Instance.PlayerTank)
                SingletonBehaviour<GameInfo>.Instance.AddScore(Score, Center);
            SingletonBehaviour<GameInfo>.Instance.AddDestroyed(type, 1);
            Default.Utils.SetLayer(this.gameObject, layerAfterDestroy);
        }

        public virtual void Heal(float heal, Destroyable from, bool overHealth = false)
        {
            // IsActive is false once health is gone, so a dead object cannot be healed.
            if (!IsActive) return;

            health += heal;
            if (!overHealth && health > maxHealth) health = maxHealth;

            OnHeal.Invoke(this, from, heal);
        }

        public virtual bool IsVisible()
        {
            return true;
        }

        private void OnCollisionEnter(Collision collision)
        {
            var destroyable = collision.gameObject.GetComponent<Destroyable>();
            if (destroyable != null && destroyable != SingletonBehaviour<GameInfo>.Instance.PlayerTank)
            {
                // Impact damage equals the relative speed of the collision, and the player tank is
                // never damaged this way.
                var damage = collision.relativeVelocity.magnitude;
                destroyable.Hit(damage, this);
            }
        }
    }
}
