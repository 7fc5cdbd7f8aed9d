/*
 * Shows and hides a popup by driving the main window's CanvasGroup alpha from Timer callbacks, and
 * plays named Animator states when an animator is set. Init must run before the other methods,
 * because it finds or adds the CanvasGroup they all write to and then hides the popup at once. The
 * single showTimer field holds whichever show or hide timer is pending, and each Show, Hide or
 * OnDestroy stops it first, so the latest call wins. callCallbackAfterAnimation decides whether
 * the callback passed to Hide runs before the fade or after OnHide.
 */
using System;
using UnityEngine;

namespace Default {
    public class BasePopup : MonoBehaviour, IElementAnimator {
        [SerializeField]
        private string showAnimationName = "PopupShow";
        [SerializeField]
        private string hideAnimationName = "PopupHide";
        [SerializeField]
        private string defaultState = "default";

        [SerializeField]
        private GameObject mainWindow;
        [SerializeField]
        private Animator mainShowAnimator;
        private CanvasGroup mainWindowCanvasGroup;

        [SerializeField]
        private float showTime = 0.4f;
        [SerializeField]
        private float hideTime = 0.4f;

        public Action OnShow { get; set; }
        public Action OnHide { get; set; }

        private Timer showTimer;

        private bool callCallbackAfterAnimation;

        /// <summary>
        /// Sets the callback mode, prepares the CanvasGroup and animator, then calls InstantHide,
        /// so the popup starts inactive with alpha 0.
        /// </summary>
        public virtual void Init(bool callCallbackAfterAnimation) {
            this.callCallbackAfterAnimation = callCallbackAfterAnimation;

            if (mainWindowCanvasGroup == null) {
                mainWindowCanvasGroup = mainWindow.GetComponent<CanvasGroup>();
                if (mainWindowCanvasGroup == null) {
                    mainWindowCanvasGroup = mainWindow.AddComponent<CanvasGroup>();
                }
            }

            if (mainShowAnimator != null) {
                // With unscaled time, the show and hide animations still run while Time.timeScale
                // is 0.
                mainShowAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
            }

            InstantHide();
        }

        public virtual void Show() {
            if (showTimer != null) {
                showTimer.Stop();
            }
            gameObject.SetActive(true);
            if (mainShowAnimator != null) {
                mainShowAnimator.Play(showAnimationName);
                // StopAnimation switches the animator back to defaultState one frame after the
                // show state starts playing.
                StartCoroutine(StopAnimation());
            }
            // When showTime ends, alpha is forced to 1. If there is an animator, the show state is
            // played again and a second timer lasting the clip's length ends in ShowEnd; otherwise
            // ShowEnd runs at once.
            showTimer = Timer.StartTimer(showTime,
                () => {
                    mainWindowCanvasGroup.alpha = 1;
                    if (mainShowAnimator != null) {
                        mainShowAnimator.Play(showAnimationName);

                        float time = 0;
                        AnimatorClipInfo[] infos = mainShowAnimator.GetCurrentAnimatorClipInfo(0);
                        for (int i = 0; i < infos.Length; ++i) {
                            if (infos[i].clip.name == showAnimationName) {
                                // time stays 0 when no clip on layer 0 has the show name, so
                                // ShowEnd follows through a zero-length timer.
                                time = infos[i].clip.length;
                                break;
                            }
                        }

                        showTimer = Timer.StartTimer(time, ShowEnd, true);
                    }
                    else {
                        ShowEnd();
                    }
                },
                true, (float time) => {
                    // Alpha is 1 - time/showTime. For example, time 0.1 with showTime 0.4 gives
                    // 0.75.
                    mainWindowCanvasGroup.alpha = 1 - (time / showTime);
                }
                );
        }

        private void ShowEnd() {
            if (mainShowAnimator != null) {
                mainShowAnimator.transform.localScale = Vector3.one;
            }
            if (OnShow != null) {
                OnShow();
            }
        }

        public virtual void Hide(Action onHideCallback) {
            if (showTimer != null) {
                showTimer.Stop();
            }
            // In immediate mode the caller's callback fires before any fading starts.
            if (!callCallbackAfterAnimation && onHideCallback != null) {
                onHideCallback();
            }

            float newHideTime = hideTime;
            if (mainShowAnimator != null && !string.IsNullOrEmpty(hideAnimationName)) {
                mainShowAnimator.Play(hideAnimationName);

                float time = 0;
                AnimatorClipInfo[] infos = mainShowAnimator.GetCurrentAnimatorClipInfo(0);
                for (int i = 0; i < infos.Length; ++i) {
                    if (infos[i].clip.name == hideAnimationName) {
                        time = infos[i].clip.length;
                        break;
                    }
                }
                // The hide lasts the longer of hideTime and the hide clip's length. For example,
                // hideTime 0.4 and a 0.6 clip give 0.6.
                if (time > newHideTime) {
                    newHideTime = time;
                }
            }

            showTimer = Timer.StartTimer(newHideTime,
                () => {
                    // The fade ends with alpha 0 and the object inactive before HideEnd raises
                    // OnHide.
                    mainWindowCanvasGroup.alpha = 0;
                    gameObject.SetActive(false);
                    HideEnd(onHideCallback);
                },
                true, (float time) => {
                    // Alpha is time/newHideTime. For example, time 0.3 of 0.6 gives 0.5.
                    mainWindowCanvasGroup.alpha = time / newHideTime;
                }
                );
        }

        private void HideEnd(Action onHideCallback) {
            if (OnHide != null) {
                OnHide();
            }
            if (callCallbackAfterAnimation && onHideCallback != null) {
                onHideCallback();
            }
        }

        public virtual void InstantShow() {
            // Skips the timers: the popup is fully opaque and active in the same frame.
            mainWindowCanvasGroup.alpha = 1;
            if (mainShowAnimator != null) {
                mainShowAnimator.Play(showAnimationName);
            }
            gameObject.SetActive(true);
        }

        public virtual void InstantHide() {
            mainWindowCanvasGroup.alpha = 0;
            gameObject.SetActive(false);
        }

        public void SetShowHidePosition(Vector3 showPosition, Vector3 hidePosition) {

        }

        private System.Collections.IEnumerator StopAnimation() {
            yield return null;
            mainShowAnimator.Play(defaultState);
        }

        private void OnDestroy() {
            // Stopping the pending timer keeps its callbacks from touching this object after it is
            // destroyed.
            if (showTimer != null) {
                showTimer.Stop();
            }
        }
    }
}
