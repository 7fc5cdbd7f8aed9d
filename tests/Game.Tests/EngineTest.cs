using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reflection;
using com.dordevel.consent.gdpr;
using Default;
using Dordevel;
using Game.Objects;
using Game.UI;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // The engine stand-in is static: every test starts from a fresh engine with its own PlayerPrefs folder,
    // and the game's static state as a fresh launch of the app has it.
    public abstract class EngineTest
    {
        protected EngineTest()
        {
            Engine.Reset();
            PriceServer.Start(); // the boot scene's price fetch stays on this machine
            Relaunch();
        }

        // A returning player's game: the tutorial done, the boot leads to the menu, and play goes through LoadLevel.
        protected static Tank PlayGame()
        {
            SavePrefs.SetInt("Tutorial_State", 1);
            Scenes.Register();
            Engine.StartScene(0);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Menu", 5));
            LoadLevel.Show("Game");
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Game" && Time.timeScale == 1, 5));
            return GameInfo.Instance.PlayerTank;
        }

        // A returning player's game with the aim's auto-shoot on or off.
        protected static Tank Play(bool autoShoot = false)
        {
            var tank = PlayGame();
            UnityEngine.Object.FindObjectOfType<AimAutoShoot>().enabled = autoShoot;
            return tank;
        }

        // A first launch: the boot leads through the loading screen (the tutorial not done) into the Game scene.
        protected static Tank FirstRun()
        {
            Scenes.Register();
            Engine.StartScene(0);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Game" && UnityEngine.Object.FindObjectOfType<LoadLevel>() == null, 5));
            return GameInfo.Instance.PlayerTank;
        }

        // A box target (a car to the score), built inactive and woken by Init, as a scene wakes.
        protected static T Target<T>(Vector3 position, int team = -1, float health = 100) where T : Destroyable
        {
            var go = new GameObject("Target");
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
            var target = go.AddComponent<T>();
            if (target is Alive)
            {
                Scenes.Set(target, "maxHealth", health);
            }
            Scenes.Set(target, "type", Destroyable.ObjectType.Car);
            target.SetTeam(team);
            target.Init();
            return target;
        }

        // The boot scene with the consent dialog's answer, then an empty one in place of the game.
        protected static DordevelPlugin Boot(string answer = "1")
        {
            ContestDialog.Answer = answer;
            Engine.RegisterScene("Boot", Scenes.Boot);
            Engine.RegisterScene("Next", () => { });
            Engine.StartScene(0);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 1));
            return UnityEngine.Object.FindObjectOfType<DordevelPlugin>();
        }

        // Runs a test on a device whose culture is the given one (e.g. a comma as its decimal separator).
        protected static void InCulture(string name, Action test)
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(name);
            try { test(); } finally { CultureInfo.CurrentCulture = culture; }
        }

        static List<(FieldInfo field, object value, object[] items)> launchState;

        // Puts the game's statics back as a new process has them: their values (and collections' items) before
        // any game code ran.
        protected static void Relaunch()
        {
            if (launchState == null)
            {
                launchState = new List<(FieldInfo, object, object[])>();
                foreach (var type in typeof(Data.Constants).Assembly.GetTypes())
                {
                    if (type.ContainsGenericParameters) continue;
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (field.IsLiteral) continue;
                        var value = field.GetValue(null);
                        var items = value is IDictionary dictionary ? Entries(dictionary)
                            : value is ICollection collection ? collection.Cast<object>().ToArray() : null;
                        launchState.Add((field, value, items));
                    }
                }
            }
            foreach (var (field, value, items) in launchState)
            {
                if (!field.IsInitOnly) field.SetValue(null, value);
                if (items == null) continue;
                if (value is Array array)
                {
                    items.CopyTo(array, 0);
                }
                else if (value is IList list)
                {
                    list.Clear();
                    foreach (var item in items) list.Add(item);
                }
                else if (value is IDictionary dictionary)
                {
                    dictionary.Clear();
                    foreach (DictionaryEntry entry in items) dictionary.Add(entry.Key, entry.Value);
                }
            }
        }

        static object[] Entries(IDictionary dictionary)
        {
            var entries = new List<object>();
            for (var e = dictionary.GetEnumerator(); e.MoveNext();) entries.Add(e.Entry);
            return entries.ToArray();
        }
    }
}
