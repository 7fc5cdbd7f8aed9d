/*
 * An Alive whose death plays one of three explosion styles chosen by explosionSource, lights the
 * optional fire, turns on gravity for the root body and flings the explosionParts off as loose
 * rigidbodies. Init runs from Awake and again on reuse. On its first call it records each part's
 * original local position and rotation, then it calls ResetDie. ResetDie puts the parts back,
 * strips their rigidbodies and hides the explosion and fire, so the dictionary must exist before
 * ResetDie is called on its own.
 */
using System.Collections.Generic;
using Default;
using UnityEngine;
using Dordevel.Helpers.Attributes;

namespace Game.Objects
{
    public class ExplosiveEnemy : Alive
    {
        [SerializeField] private GameObject fire;

        [SerializeField] private ExplosionSource explosionSource;

        /// <summary>
        /// The ReadOnly attribute hides this field in the inspector unless explosionSource selects
        /// the matching option; the two fields below follow the same rule.
        /// </summary>
        [ReadOnly(conditionIntField = "explosionSource", conditionIntValue = (int) ExplosionSource.Controller, hide = true)] [SerializeField]
        private ExplosionController.ExplosionType explosionType;

        [ReadOnly(conditionIntField = "explosionSource", conditionIntValue = (int) ExplosionSource.Object, hide = true)] [SerializeField]
        private GameObject explosion;

        [ReadOnly(conditionIntField = "explosionSource", conditionIntValue = (int) ExplosionSource.Prefab, hide = true)] [SerializeField]
        private GameObject explosionPrefab;

        [SerializeField] private GameObject[] explosionParts;
        [SerializeField] [Range(0, 1)] private float partsDropChance = 1;
        [SerializeField] [Range(0, 1000000)] private float explosionForce;

        private Dictionary<GameObject, KeyValuePair<Vector3, Vector3>> baseValues;


        public void ResetDie()
        {
            if (explosion != null) explosion.SetActive(false);
            if (fire != null) fire.SetActive(false);

            // Destroy removes the Rigidbody at the end of the frame, so the velocities are zeroed
            // first to stop motion in the meantime.
            for (var i = 0; i < explosionParts.Length; i++)
            {
                var partRigid = explosionParts[i].GetComponent<Rigidbody>();
                if (partRigid != null)
                {
                    partRigid.velocity = Vector3.zero;
                    partRigid.angularVelocity = Vector3.zero;
                    Destroy(partRigid);
                }

                explosionParts[i].transform.localPosition = baseValues[explosionParts[i]].Key;
                explosionParts[i].transform.localEulerAngles = baseValues[explosionParts[i]].Value;
            }
        }

        public override void Init()
        {
            base.Init();

            // Base poses are captured only once, from the first Init, so later Inits restore the
            // original layout rather than a displaced one; a part listed twice makes Add throw.
            if (baseValues == null)
            {
                baseValues = new Dictionary<GameObject, KeyValuePair<Vector3, Vector3>>();
                for (var i = 0; i < explosionParts.Length; i++)
                {
                    baseValues.Add(explosionParts[i],
                        new KeyValuePair<Vector3, Vector3>(explosionParts[i].transform.localPosition,
                            explosionParts[i].transform.localEulerAngles));
                }
            }

            ResetDie();
        }

        public override void Die(Destroyable from)
        {
            base.Die(from);
            switch (explosionSource)
            {
                case ExplosionSource.Controller:
                    ExplosionController.Show(explosionType, Center);
                    break;

                case ExplosionSource.Object:
                    if (explosion != null) explosion.SetActive(true);
                    break;

                // A prefab is instantiated only on the first death and stored in explosion, so
                // later deaths reactivate that instance, which ResetDie hides again.
                case ExplosionSource.Prefab:
                    if (explosion != null) explosion.SetActive(true);

                    else if (explosionPrefab != null)
                    {
                        explosion = Instantiate(explosionPrefab, transform);
                        explosion.transform.position = Center;
                        explosion.SetActive(true);
                    }

                    break;
            }

            if (fire != null) fire.SetActive(true);

            var rootRigid = GetComponent<Rigidbody>();
            if (rootRigid != null) rootRigid.useGravity = true;

            for (var i = 0; i < explosionParts.Length; i++)
            {
                // Each part drops with chance partsDropChance: at 0.3, rolls above 0.3 skip the
                // part, so roughly three in ten fly off.
                if (Random.value > partsDropChance) continue;
                var partRigid = explosionParts[i].GetComponent<Rigidbody>();
                // A part without a body gets one with mass 50 and starts with the root's velocity.
                // It then takes the blast from the enemy's position, with a radius of force times
                // EXPLOSION_FORCE_DAMPING.
                if (partRigid == null)
                {
                    partRigid = explosionParts[i].AddComponent<Rigidbody>();
                    partRigid.mass = 50;
                }

                if (rootRigid != null) partRigid.velocity = rootRigid.velocity;
                partRigid.useGravity = true;
                partRigid.AddExplosionForce(explosionForce, transform.position, explosionForce * Data.Constants.EXPLOSION_FORCE_DAMPING);
            }
        }

        private void Awake()
        {
            Init();
        }

        public enum ExplosionSource
        {
            Controller = 0,
            Prefab = 1,
            Object = 2
        }
    }
}
