/*
 * Shows a loading overlay while a scene loads asynchronously. Show or RestartLevel activates it,
 * kills all tweens, sets Time.timeScale to 0 and starts the load, and a coroutine drives the
 * progress bar. The overlay stays up and time stays frozen until something calls LoadComplete,
 * which plays the mask transition, hides the overlay and restores timeScale to 1.
 */
using System;
using DG.Tweening;
using Hangar;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Default
{
    public class LoadLevel : MonoBehaviour
    {
        [SerializeField] Slider loadingBar;
        [SerializeField] Text noteText;
        static LoadLevel instance;
        AsyncOperation loading = null;
        DateTime loadStarted;

        static void Init()
        {
            if (instance != null)
            {
                return;
            }

            // Reuses an overlay already in the scene; only a copy instantiated from the Resources
            // prefab is marked DontDestroyOnLoad.
            instance = FindObjectOfType<LoadLevel>();
            if (instance == null)
            {
                instance = Instantiate(Resources.Load<LoadLevel>("LoadLevel"));
                DontDestroyOnLoad(instance);
            }
        }

        public static void Show(string sceneName, string note = "")
        {
            Init();
            instance.LoadScene(sceneName, note);
        }

        public static void RestartLevel()
        {
            Init();
            instance.RestartScene();
        }

        /// <summary>
        /// Unlike LoadScene, this leaves the note text as the last load set it.
        /// </summary>
        void RestartScene()
        {
            loadStarted = DateTime.Now;
            gameObject.SetActive(true);
            DOTween.KillAll(false);
            Time.timeScale = 0;
            StartCoroutine(LoadCoroutine(SceneManager.GetActiveScene().name));
        }

        void LoadScene(string sceneName, string note = "")
        {
            if (string.IsNullOrEmpty(note))
            {
                noteText.gameObject.SetActive(false);
            }
            else
            {
                noteText.gameObject.SetActive(true);
                noteText.text = note;
            }

            loadStarted = DateTime.Now;
            gameObject.SetActive(true);
            DOTween.KillAll(false);
            Time.timeScale = 0;
            StartCoroutine(LoadCoroutine(sceneName));
        }

        IEnumerator LoadCoroutine(string sceneName)
        {
            loading = SceneManager.LoadSceneAsync(sceneName);
            yield return ProgressCoroutine();
        }

        IEnumerator ProgressCoroutine()
        {
            while (!loading.isDone)
            {
                float progress;
                // Progress of 0.9 or more is rescaled so that 0.9 shows a full bar. Values below
                // 0.9 are shown as they are, so 0.45 shows 0.45.
                if (loading.progress >= 0.9f)
                {
                    progress = loading.progress / 0.9f;
                }
                else
                {
                    progress = loading.progress;
                }

                loadingBar.value = progress;

                yield return null;
            }

            yield return loading;
        }

        void OnLevelLoaded()
        {
        }

        public void SceneLoaded()
        {
            ShowFromMask.Show(delegate
            {
                OnLevelLoaded();
                gameObject.SetActive(false);
                Time.timeScale = 1;
                ShowFromMask.Hide();
            });
        }

        /// <summary>
        /// Does nothing if no overlay has been created yet.
        /// </summary>
        public static void LoadComplete()
        {
            if (instance == null)
            {
                return;
            }

            instance.SceneLoaded();
        }
    }
}
