/*
 * Runs a one-time tutorial that keeps time frozen except while the player presses. Pointer down
 * tweens timeScale to 1 over one second, and pointer up tweens it back to 0. Dragging the aim
 * farther than tutorDistance ends the tutorial. Hide saves Tutorial_State as 1, so a later Start
 * calls Hide at once instead of freezing time. The static IsActive is true only while the tutorial
 * is running.
 */
using DG.Tweening;
using Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Dordevel;

namespace Game.Tutorial
{
    public class TutorialController : MonoBehaviour {
        [SerializeField] [Range(0, 100)] private float tutorDistance;

        private Tween timeTween;

        private AimAutoShoot aimAutoShoot;

        public static bool IsActive = false;

        private void Start() {
            if (SavePrefs.GetInt("Tutorial_State") == 1) {
                Hide();
                return;
            }

            Time.timeScale = 0;
            aimAutoShoot = FindObjectOfType<AimAutoShoot>();
            aimAutoShoot.OnDragEvent.AddListener(OnDrag);
            aimAutoShoot.OnPointerDownEvent.AddListener(OnPointerDown);
            aimAutoShoot.OnPointerUpEvent.AddListener(OnPointerUp);
            IsActive = true;
        }

        public void OnPointerDown(PointerEventData eventData) {
            timeTween?.Kill();
            // SetUpdate(true) runs the tween on unscaled time, so it can progress while timeScale
            // is 0.
            timeTween = DOVirtual.Float(Time.timeScale, 1, 1, value => {
                Time.timeScale = value;
            }).SetUpdate(true);
        }

        public void OnPointerUp(PointerEventData eventData) {
            timeTween?.Kill();
            timeTween = DOVirtual.Float(Time.timeScale, 0, 1, value => {
                Time.timeScale = value;
            }).SetUpdate(true);
        }

        public void OnDrag(PointerEventData eventData) {
            if(IsActive && aimAutoShoot.DragDistance > tutorDistance) {
                Hide();
            }
        }

        private void Update() {
            // Kill does not clear timeTween, so it stays non-null after the first press. This
            // refreeze therefore applies only before any press.
            if(Input.touchCount == 0 && timeTween == null && Time.timeScale != 0) {
                Time.timeScale = 0;
            }
        }

        public void Hide() {
            SavePrefs.SetInt("Tutorial_State", 1);
            if(aimAutoShoot != null) {
                aimAutoShoot.OnDragEvent.RemoveListener(OnDrag);
                aimAutoShoot.OnPointerDownEvent.RemoveListener(OnPointerDown);
                aimAutoShoot.OnPointerUpEvent.RemoveListener(OnPointerUp);
            }
            // Destroy takes effect at the end of the frame, so the line below still runs and
            // clears IsActive.
            Destroy(gameObject);
            IsActive = false;
        }
    }
}
