/*
 * Adds a low-detail Destroyable to AutoHider. Awake initializes and shows lodObject and hides
 * baseObject before the base Awake runs. The swap to the full object is one-way: it happens when
 * the low-detail object dies, or when CheckDistance finds the tank within lodRange while the hider
 * is active.
 */
using UnityEngine;

namespace Game.Objects.Buildings {
    public class LODAutoHider : AutoHider {

        [SerializeField]
        private Destroyable lodObject;
        [SerializeField]
        private GameObject baseObject;

        [SerializeField]
        private float lodRange = 100;

        protected bool lodActive;

        private float lodRangeSqr;

        protected override void Awake() {
            lodObject.Init();
            lodObject.gameObject.SetActive(true);
            baseObject.gameObject.SetActive(false);
            
            lodObject.OnDie.AddListener(OnLodDestroy);

            lodActive = true;

            // The squared range is compared with sqrMagnitude, so no square root is needed. For
            // example, 100 gives 10000.
            lodRangeSqr = lodRange * lodRange;

            base.Awake();
        }

        private void OnLodDestroy(Destroyable who, Destroyable from) {
            HideLOD();
        }

        private void HideLOD() {
            lodObject.gameObject.SetActive(false);
            baseObject.gameObject.SetActive(true);

            lodActive = false;
        }

        protected override void CheckDistance() {

            base.CheckDistance();

            // The swap is tested only after the base check has updated isActive, and only while
            // the low-detail object is still shown.
            if (isActive && lodActive) {
                if ((transform.position - GameInfo.Instance.TankPosition).sqrMagnitude < lodRangeSqr)
                    HideLOD();
            }
        }
    }
}
