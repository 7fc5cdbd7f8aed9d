/*
 * Starts a game scene. Awake sets up prefs, player data, and the weapon and tank lists. Start runs
 * as a coroutine: it builds the explosion and bullet pools, records game-start statistics, and
 * sends a game_started event. It then connects the player tank to a TankMover and a new FightUI,
 * waits two frames, and reports loading complete. OnDestroy saves prefs and kills all DOTween
 * tweens.
 */
using System.Collections;
using Data;
using Data.PlayerInfo;
using Default;
using Game.Objects;
using Game.UI;
using UnityEngine;
using Dordevel;
using Dordevel.Helpers.Singletons;

namespace Game
{
    public class Initializer : MonoBehaviour {
        private void Awake() {
            SavePrefs.Init();
            Data.PlayerInfo.Initializer.Init("123");
            WeaponList.Init();
            TanksList.Init();
        }

        IEnumerator Start() {
            ExplosionController.Init();
            BulletController.Init();

            User.Current.UserInfo.Statistics.Add(UserInfo.StatisticsInfo.ParamType.GameStart, 1);
            User.Current.UserInfo.Statistics.SetAnaliticsProperties();
            
            DordevelLocator.getPlugin().SendEvent("game_started");

            // Reading PlayerTank also seeds GameInfo's cached tank position and registers the
            // death handler.
            var tank = GameInfo.Instance.PlayerTank;
            if(tank == null) {
                Debug.LogError("NO TANKS");
                throw new System.Exception("NO TANKS");
            }

            var mover = FindObjectOfType<TankMover>();
            // mover.GetMove is passed as a delegate, so the tank asks the mover for its movement
            // input rather than being given a fixed value.
            mover.Init(tank);
            tank.Init(new PlayerParams {
                Name = "player",
                Clan = "",
                Region = "en",
                TankId = 0,
                Technologies=new int[5],
            }, mover.GetMove, 1f, 1f);

            new GameObject("FightUI").AddComponent<FightUI>().Init(tank);

            // Two frames pass before LoadComplete, so objects created above, such as FightUI, get
            // their Start calls first.
            yield return null;
            yield return null;

            LoadLevel.LoadComplete();
        }

        private void OnDestroy() {
            SavePrefs.Save();
            // Kills every DOTween tween, including GameInfo's delayed game-over call, so none of
            // them run after this object is gone.
            DG.Tweening.DOTween.KillAll();
        }
    }

    public class PlayerParams
    {
        public string Name;
        public string Clan;
        public string Region;
        public int TankId;
        public int[] Technologies;
    }
}
