/*
 * Shows the end-of-run results window and runs its animations one after another. Show records
 * statistics, sends an analytics event, updates the stored high score and notes the experience and
 * level the player had. It then adds the run's score to experience, saves, and opens the window.
 * Counters for destroyed objects count up, the score pops in, and the rank bar fills; NextLevel
 * repeats for each level the new experience crosses. One Sequence field holds the running step,
 * and each sequence runs with SetUpdate(true) so it ignores the time scale. Restart and Menu stop
 * it and load a scene behind a mask.
 */
using Data;
using Data.PlayerInfo;
using DG.Tweening;
using static Game.Objects.Destroyable;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Dordevel;
using Dordevel.Helpers.Extensions;
using Dordevel.Helpers.Singletons;
using Object = UnityEngine.Object;

namespace Game.UI
{
    public class GameOver : SingletonBehaviour<GameOver>
    {
        [SerializeField] private Text buildings;
        [SerializeField] private Text tanks;
        [SerializeField] private Text cars;
        [SerializeField] private Text score;
        [SerializeField] private GameObject newHighScore;
        [SerializeField] private CanvasGroup scoreTransform;
        [SerializeField] private Slider rankSlider;
        [SerializeField] private Text leftRank;
        [SerializeField] private Text rightRank;
        [SerializeField] private Text shootingSpeed;
        [SerializeField] private Text levelScore;
        /// <summary>
        /// The one active tween chain. Each step kills it before building the next, so two steps
        /// never drive the same labels at once.
        /// </summary>
        private Sequence animation;
        private int buildingsCount => GameInfo.Instance.GetDestroyed(ObjectType.Building);
        private int tanksCount => GameInfo.Instance.GetDestroyed(ObjectType.Tank);
        /// <summary>
        /// Cars and trucks share one counter on screen.
        /// </summary>
        private int carsCount => GameInfo.Instance.GetDestroyed(ObjectType.Car) +
                                 GameInfo.Instance.GetDestroyed(ObjectType.Truck);

        protected override bool Destroyable => true;

        /// <summary>
        /// Experience before this run's score is added; ShowRankSlider starts the level label from
        /// this value.
        /// </summary>
        private int expOnStart;

        /// <summary>
        /// Level shown on the left rank label. NextLevel increments it for each threshold crossed,
        /// so after Show it follows the displayed level rather than the level at the start.
        /// </summary>
        private int levelOnStart;

        protected override void Awake()
        {
            base.Awake();

            // The window starts inactive and only Show activates it.
            gameObject.SetActive(false);
        }

        public void Show()
        {
            User.Current.UserInfo.Statistics.Add(UserInfo.StatisticsInfo.ParamType.GameOver, 1);

            AimAutoShoot aimAutoShoot = FindObjectOfType<AimAutoShoot>();
            // Reported as 0 when no AimAutoShoot exists in the scene.
            float dragDistance = aimAutoShoot != null ? aimAutoShoot.DragDistance : 0;

            DordevelLocator.getPlugin().SendEvent("game_over", new System.Collections.Generic.Dictionary<string, object>()
            {
                {"score", GameInfo.Instance.Score},
                {"distance", GameInfo.Instance.PlayerTank.transform.position.z},
                {"buildings", buildingsCount},
                {"tanks", tanksCount},
                {"cars", carsCount},
                {"drag_distance", dragDistance},
            });

            // Reset to 0 so ShowDestroyed counts up from zero each time.
            tanks.text = cars.text = buildings.text = "0";

            score.text = GameInfo.Instance.Score.ToString();
            // Only a strictly greater score replaces the stored value; a tie shows no badge.
            if (GameInfo.Instance.Score > SavePrefs.GetInt("HighScore", 0))
            {
                newHighScore.SetActive(true);
                SavePrefs.SetInt("HighScore", GameInfo.Instance.Score);
            }
            else
            {
                newHighScore.SetActive(false);
            }

            // Kept hidden until ShowScore scales it in.
            scoreTransform.gameObject.SetActive(false);

            expOnStart = User.Current.UserInfo.Wallet.Get(UserInfo.WalletInfo.MoneyType.Experience);
            levelOnStart = PlayerLevelsList.GetLevel(expOnStart);

            leftRank.text = levelOnStart.ToString();
            rightRank.text = (levelOnStart + 1).ToString();

            // Experience inside the current level, measured from the start of that level. For
            // example, if AllExpToLevel returns 300 and expOnStart is 350, this is 50; with
            // ExpToLevel returning 200 the bar shows 0.25 and the label reads "50/200".
            int currentLevelExp = expOnStart - PlayerLevelsList.AllExpToLevel(levelOnStart);
            int currentLevelMaxExp = PlayerLevelsList.ExpToLevel(levelOnStart + 1);

            rankSlider.value = (float) currentLevelExp / currentLevelMaxExp;

            levelScore.text = $"{currentLevelExp}/{currentLevelMaxExp}";

            // Shots per second as the inverse of the basic weapon's reload at this level: a 0.5 s
            // reload shows "2.0" followed by the localized unit.
            shootingSpeed.text = 
                $"{1 / GameInfo.Instance.PlayerTank.WeaponController.GetWeapon(Weapon.Purpose.Basic).GetReload(levelOnStart):F1}/{"sec".localized()}";

            // Experience is credited and saved before any animation plays, so leaving early keeps
            // it. The later steps read this new wallet total.
            User.Current.UserInfo.Wallet.Add(UserInfo.WalletInfo.MoneyType.Experience, GameInfo.Instance.Score);
            User.Save();

            ShowWindow();
        }

        private void ShowWindow()
        {
            gameObject.SetActive(true);

            // Without an animator the counters start at once. With one, InstantHide resets it
            // before Show, and the counters wait for its OnShow callback.
            IElementAnimator anim = GetComponentInChildren<IElementAnimator>();
            if (anim != null)
            {
                anim.Init(false);
                anim.InstantHide();
                anim.OnShow = ShowDestroyed;
                anim.Show();
            }
            else
            {
                ShowDestroyed();
            }
        }

        private void ShowDestroyed()
        {
            animation?.Kill();

            animation = DOTween.Sequence();

            // Duration grows with the count, 0.5 + 2.5 × count / 20 seconds, capped at 3. For
            // example, 8 buildings take 1.5 s and 20 or more take 3 s. The three counters run
            // together through Join, so the step lasts as long as the slowest one.
            animation
                .Append(DOVirtual.Float(0, buildingsCount,
                    Mathf.Min(0.5f + 2.5f * (buildingsCount / 20f), 3f),
                    value => buildings.text = value.ToString("F0")));
            animation
                .Join(DOVirtual.Float(0, tanksCount,
                    Mathf.Min(0.5f + 2.5f * (tanksCount / 20f), 3f),
                    value => tanks.text = value.ToString("F0")));
            animation
                .Join(DOVirtual.Float(0, carsCount,
                    Mathf.Min(0.5f + 2.5f * (carsCount / 20f), 3f),
                    value => cars.text = value.ToString("F0")));

            // When all counters finish, the chain moves on to the score.
            animation.onComplete = ShowScore;

            animation.SetUpdate(true);
        }

        private void ShowScore()
        {
            animation?.Kill(true);

            // Writes the exact integers, because the tween callbacks format a float and may stop
            // short of the final value.
            buildings.text = buildingsCount.ToString();
            tanks.text = tanksCount.ToString();
            cars.text = carsCount.ToString();

            // The score starts five times larger and fully transparent. It shrinks to normal over
            // 0.3 s while fading in over 0.1 s, then holds 0.3 s before the rank bar.
            scoreTransform.transform.localScale = Vector3.one * 5;
            scoreTransform.alpha = 0;
            scoreTransform.gameObject.SetActive(true);

            animation = DOTween.Sequence();

            animation.Append(scoreTransform.transform.DOScale(1, 0.3f));
            animation.Join(scoreTransform.DOFade(1, 0.1f));
            animation.AppendInterval(0.3f);

            animation.onComplete = ShowRankSlider;

            animation.SetUpdate(true);
        }

        private void ShowRankSlider()
        {
            animation?.Kill(true);

            // Forces the end state in case the score tween was cut short.
            scoreTransform.transform.localScale = Vector3.one;
            scoreTransform.alpha = 1;

            animation = DOTween.Sequence();

            // Uses the wallet after the run's score was added, measured from the same level base
            // as Show. The bar therefore moves from the earlier value by exactly the run's gain.
            int currentLevelExp =
                User.Current.UserInfo.Wallet.Get(UserInfo.WalletInfo.MoneyType.Experience) -
                PlayerLevelsList.AllExpToLevel(levelOnStart);
            int currentLevelMaxExp = PlayerLevelsList.ExpToLevel(levelOnStart + 1);
            // The bar is capped at full when the gain crosses the level. Continuing the example,
            // 50/200 plus a score of 300 gives 350 ≥ 200, so the bar and label reach 200/200 over
            // 2 s and then NextLevel runs.
            animation.Append(rankSlider.DOValue(currentLevelExp >= currentLevelMaxExp
                ? 1
                : ((float) currentLevelExp / currentLevelMaxExp), 2));

            animation.Join(DOVirtual.Float(
                expOnStart - PlayerLevelsList.AllExpToLevel(levelOnStart),
                currentLevelExp >= currentLevelMaxExp
                    ? currentLevelMaxExp
                    : currentLevelExp,
                2, value => { levelScore.text = $"{value:F0}/{currentLevelMaxExp}"; }));

            // The chain continues only when a level is crossed; otherwise it ends here.
            if (currentLevelExp >= currentLevelMaxExp)
            {
                animation.onComplete = NextLevel;
            }

            animation.SetUpdate(true);
        }

        private void NextLevel()
        {
            animation?.Kill(true);
            
            // Incremented first so the labels, the event and the experience below all use the new
            // level.
            levelOnStart++;

            // One event is sent per level crossed, so a large gain sends several.
            DordevelLocator.getPlugin().SendEventLevelReached(levelOnStart);

            animation = DOTween.Sequence();

            // Both rank labels grow to 1.8× over 0.5 s. At the peak their numbers change, the bar
            // resets to 0 and shooting speed is recalculated for the new level; then both shrink
            // back over 0.5 s.
            animation.Append(leftRank.transform
                .DOScale(1.8f, 0.5f)
                .OnComplete(() =>
                {
                    leftRank.text = levelOnStart.ToString();
                    rankSlider.value = 0;

                    shootingSpeed.text =
                        $"{1 / GameInfo.Instance.PlayerTank.WeaponController.GetWeapon(Weapon.Purpose.Basic).GetReload(levelOnStart):F1}/{"sec".localized()}";
                }));
            animation.Join(rightRank.transform
                .DOScale(1.8f, 0.5f)
                .OnComplete(() => { rightRank.text = (levelOnStart + 1).ToString(); }));
            animation.Append(leftRank.transform.DOScale(1, 0.5f));
            animation.Join(rightRank.transform.DOScale(1, 0.5f));

            int currentLevelExp =
                User.Current.UserInfo.Wallet.Get(UserInfo.WalletInfo.MoneyType.Experience) -
                PlayerLevelsList.AllExpToLevel(levelOnStart);
            int currentLevelMaxExp = PlayerLevelsList.ExpToLevel(levelOnStart + 1);
            animation.Append(rankSlider.DOValue(currentLevelExp >= currentLevelMaxExp
                ? 1
                : ((float) currentLevelExp / currentLevelMaxExp), 2));

            // The label counts from 0 because the new level starts empty.
            animation.Join(DOVirtual.Float(0,
                currentLevelExp >= currentLevelMaxExp
                    ? currentLevelMaxExp
                    : currentLevelExp,
                2, value => { levelScore.text = $"{value:F0}/{currentLevelMaxExp}"; }));

            // Runs again for every further level the experience still covers.
            if (currentLevelExp >= currentLevelMaxExp)
            {
                animation.onComplete = NextLevel;
            }

            animation.SetUpdate(true);
        }

        public void Restart()
        {
            LoadScene(SceneManager.GetActiveScene().name);
        }

        public void Menu()
        {
            LoadScene("Menu");
        }

        private void LoadScene(string sceneName)
        {
            // Stops the active chain so its callbacks no longer change the window while the scene
            // changes.
            animation?.Kill();

            DordevelLocator.getPlugin().ShowInterstitial();

            // The scene load is requested inside the mask's callback, and the mask is hidden right
            // after.
            Hangar.ShowFromMask.Show(() =>
            {
                Default.LoadLevel.Show(sceneName);
                Hangar.ShowFromMask.Hide();
            });
        }
    }
}
