using System;
using System.Globalization;
using com.dordevel.consent.gdpr;
using Data;
using Data.PlayerInfo;
using Dordevel;
using Game;
using Game.Objects;
using Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    // Plays Unity's part: scenes in build order, the frame loop and the player's input, then a summary.
    public static class Program
    {
        const int DragMoves = 10;
        const float GameOverShownSeconds = 8f;

        public static int Main(string[] args)
        {
            float seconds = 90;
            string consent = "yes", then = null, data = null;
            Vector2? drag = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                var value = args[i + 1];
                switch (args[i])
                {
                    case "--seconds": seconds = float.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--consent": consent = value; break;
                    case "--data": data = value; break;
                    case "--then": then = value; break;
                    case "--drag":
                        var xy = value.Split(',');
                        drag = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                        break;
                    default:
                        Console.Error.WriteLine("usage: host [--seconds N] [--consent yes|no] [--drag DX,DY] [--data DIR] [--then restart|menu]");
                        return 2;
                }
            }

            PriceServer.Start();
            Engine.Reset(data);
            ContestDialog.Answer = consent == "yes" ? "1" : "0";
            Scenes.Register();
            Engine.StartScene(0);

            float gameAt = -1, overAt = -1;
            int built = 0, dragFrame = 0, score = 0, buildings = 0, tanks = 0, cars = 0;
            var pointer = new PointerEventData();
            while (Time.unscaledTime < seconds)
            {
                if (Scenes.Built != built)
                {
                    built = Scenes.Built;
                    var scene = SceneManager.GetActiveScene().name;
                    Console.WriteLine($"[host] {Time.unscaledTime:F2}s: scene {scene}");
                    gameAt = scene == "Game" ? Time.unscaledTime : -1;
                    overAt = -1;
                }

                var aim = Object.FindObjectOfType<AimAutoShoot>();
                if (drag.HasValue && gameAt >= 0 && Time.unscaledTime >= gameAt + 1 && dragFrame <= DragMoves + 1 && aim != null)
                {
                    Drag(aim.gameObject, pointer, drag.Value, dragFrame++);
                }

                var info = Object.FindObjectOfType<GameInfo>();
                if (info != null)
                {
                    score = info.Score;
                    buildings = info.GetDestroyed(Destroyable.ObjectType.Building);
                    tanks = info.GetDestroyed(Destroyable.ObjectType.Tank);
                    cars = info.GetDestroyed(Destroyable.ObjectType.Car) + info.GetDestroyed(Destroyable.ObjectType.Truck);
                }

                var gameOver = Object.FindObjectOfType<GameOver>();
                if (gameOver != null && overAt < 0)
                {
                    overAt = Time.unscaledTime;
                    Console.WriteLine($"[host] {overAt:F2}s: game-over screen");
                }
                if (then != null && gameOver != null && Time.unscaledTime >= overAt + GameOverShownSeconds)
                {
                    Console.WriteLine($"[host] {Time.unscaledTime:F2}s: press {then}");
                    if (then == "menu")
                    {
                        gameOver.Menu();
                    }
                    else
                    {
                        gameOver.Restart();
                    }
                    then = null;
                }

                Engine.Step();
            }

            var exp = User.Current?.UserInfo.Wallet.Get(UserInfo.WalletInfo.MoneyType.Experience) ?? 0;
            Console.WriteLine("[host] summary");
            Console.WriteLine($"  scene: {SceneManager.GetActiveScene().name}");
            Console.WriteLine($"  score: {score}, high score: {SavePrefs.GetInt("HighScore", 0)}");
            Console.WriteLine($"  destroyed: buildings {buildings}, tanks {tanks}, cars {cars}");
            Console.WriteLine($"  experience: {exp}, level: {(User.Current != null ? PlayerLevelsList.GetLevel(exp) : 0)}");
            Console.WriteLine($"  sessions: {User.Current?.UserInfo.Statistics.Get(UserInfo.StatisticsInfo.ParamType.Session) ?? 0}" +
                              $", tutorial done: {SavePrefs.GetInt("Tutorial_State", 0) == 1}");
            var kept = PlayerPrefs.HasKey("CanShowPersonalizedAds") ? PlayerPrefs.GetInt("CanShowPersonalizedAds", 0) == 1 ? "yes" : "no" : "none";
            Console.WriteLine($"  consent kept: {kept}, dialogs shown this run: {ContestDialog.TimesShown}");
            Console.WriteLine($"  errors: {Engine.Errors.Count}");
            PriceServer.Stop();
            return 0;
        }

        // One frame of the drag gesture as Unity's EventSystem delivers it to the aim control's handlers:
        // pointer down, the moves, pointer up, with the touch held meanwhile.
        static void Drag(GameObject target, PointerEventData pointer, Vector2 total, int frame)
        {
            if (frame == 0)
            {
                Engine.TouchCount = 1;
                pointer.position = pointer.pressPosition = new Vector2(Screen.width / 2f, Screen.height / 3f);
                Console.WriteLine($"[host] {Time.unscaledTime:F2}s: drag {total.x},{total.y}");
                foreach (var h in target.GetComponents<IPointerDownHandler>())
                {
                    h.OnPointerDown(pointer);
                }
            }
            else if (frame <= DragMoves)
            {
                pointer.delta = total / DragMoves;
                pointer.position += pointer.delta;
                foreach (var h in target.GetComponents<IDragHandler>())
                {
                    h.OnDrag(pointer);
                }
            }
            else
            {
                foreach (var h in target.GetComponents<IPointerUpHandler>())
                {
                    h.OnPointerUp(pointer);
                }
                Engine.TouchCount = 0;
            }
        }
    }
}
