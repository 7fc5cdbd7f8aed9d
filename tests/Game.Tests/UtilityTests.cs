/*
 * Covers the shared helpers: timers, per-frame listeners, list iteration, Utils parsing and
 * copying, main-thread dispatch, a thread-safe queue, encryption and a singleton kept across scene
 * loads. Tests fix the frame length or timeScale, run the engine for a set time and count calls.
 * LoadScene reloads scene 0 and steps once so the effects of a scene change can be seen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Default;
using Dordevel;
using SoltaVel;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class UtilityTests : EngineTest
    {
        [Fact]
        public void TimerReportsItsStepsAndEnds()
        {
            // With 1/8 s frames and a 0.25 s step, the step callback sees the remaining time 1,
            // 0.75, 0.5, 0.25 and 0. The end callback runs once, and the timer then reports itself
            // inactive.
            Engine.FrameTime = 0.125f;
            var steps = new List<float>();
            var ended = 0;
            var timer = Timer.StartTimer(1, () => ended++, false, steps.Add, 0.25f);
            Engine.Run(1.5f);
            Assert.Equal(new[] { 1, 0.75f, 0.5f, 0.25f, 0 }, steps);
            Assert.Equal(1, ended);
            Assert.False(timer.isActive);
        }

        [Fact]
        public void TimersRunOnScaledOrUnscaledTimeUntilStopped()
        {
            // At timeScale 0 only the timer started without the false flag ends. The one passed
            // false waits on game time, and StopAll cancels it, so restoring timeScale 1 ends
            // nothing more.
            Time.timeScale = 0;
            var ended = new List<string>();
            Timer.StartTimer(0.5f, () => ended.Add("unscaled"));
            Timer.StartTimer(0.5f, () => ended.Add("scaled"), false);
            Timer.StartTimer(0.5f, () => ended.Add("stopped")).Stop();
            Engine.Run(1);
            Assert.Equal(new[] { "unscaled" }, ended);
            Timer.StopAll();
            Time.timeScale = 1;
            Engine.Run(1);
            Assert.Equal(new[] { "unscaled" }, ended);
        }

        [Theory]
        [InlineData(GlobalUpdater.UpdaterType.Update, 62)]
        [InlineData(GlobalUpdater.UpdaterType.FixedUpdate, 26)]
        [InlineData(GlobalUpdater.UpdaterType.Seconds100ms, 6)]
        [InlineData(GlobalUpdater.UpdaterType.Seconds100msRealtime, 11)]
        public void GlobalUpdaterCallsListenersAtTheirRate(GlobalUpdater.UpdaterType type, int calls)
        {
            // At timeScale 0.5, 1.01 s of frames is about 0.5 s of game time. Seconds100ms runs 6
            // times on that, while its realtime version counts the full 1.01 s and runs 11.
            Time.timeScale = 0.5f;
            var count = 0;
            GlobalUpdater.AddListener(type, () => count++);
            Engine.Run(1.01f);
            Assert.Equal(calls, count);
        }

        [Fact]
        public void GlobalUpdaterDropsRemovedAndThrowingListeners()
        {
            int kept = 0, removed = 0, dropped = 0;
            GlobalUpdater.UpdateAction remove = () => removed++;
            // Each throwing listener runs once and is then dropped, so dropped is 2. Only the
            // ordinary exception is logged; ActionDisableExeption leaves without a log.
            GlobalUpdater.AddUpdateListener(() => { dropped++; throw new InvalidOperationException(); });
            GlobalUpdater.AddUpdateListener(() => { dropped++; throw new GlobalUpdater.ActionDisableExeption(); });
            GlobalUpdater.AddUpdateListener(remove);
            GlobalUpdater.AddUpdateListener(() => kept++);
            GlobalUpdater.RemoveListener(remove);
            Engine.Run(0.1f);
            // The removed listener never runs, and kept runs on each of the 6 frames in 0.1 s.
            Assert.Equal((2, 0, 6), (dropped, removed, kept));
            Assert.Single(Engine.Logs, l => l.Contains("InvalidOperationException"));
        }

        [Fact]
        public void ListIteratorsWrapAndFindInactiveItems()
        {
            var items = new[] { true, false, true }.Select(active =>
            {
                var go = new GameObject("Item");
                go.SetActive(active);
                return go.AddComponent<Canvas>();
            }).ToList();
            var it = new ListIteratorBehaivor<Canvas>(items);
            // next wraps from the last item back to the first, and prev wraps from the first back
            // to the last. The expected indices fix the walk order for the Inactive variants.
            var order = new[] { it.next, it.next, it.next, it.prev, it.nextInactive, it.nextInactive, it.prevInactive, it.prevInactive };
            Assert.Equal(new[] { 1, 2, 0, 2, 1, 2, 1, 0 }, order.Select(i => items.IndexOf(i)));
        }

        [Fact]
        public void UtilsSortNormaliseSetLayersCopyAndParse()
        {
            var hits = new[] { 3f, 1f, 2f }.Select(d => new RaycastHit { distance = d }).ToArray();
            Utils.SortRaycastResult(hits);
            Assert.Equal(new[] { 1f, 2f, 3f }, hits.Select(h => h.distance));
            // Each angle is brought into -180..180, so 270 becomes -90 and -190 becomes 170.
            Assert.Equal(new Vector3(-90, 170, 30), new Vector3(270, -190, 30).NormolizedAngle());
            var root = new GameObject("Root");
            var leaf = new GameObject("Leaf");
            var child = new GameObject("Child");
            child.transform.SetParent(root.transform);
            leaf.transform.SetParent(child.transform);
            Utils.SetLayer(root, 9);
            Assert.Equal(9, leaf.layer);
            // CopyArray pads with default values or cuts to the given length, and from null it
            // gives a zero-filled array of that length.
            Assert.Equal(new[] { 1, 2, 0 }, Utils.CopyArray(new[] { 1, 2 }, 3));
            Assert.Equal(new[] { 1 }, Utils.CopyArray(new[] { 1, 2 }, 1));
            Assert.Equal(new int[2], Utils.CopyArray<int>(null, 2));
            Assert.Equal(new[] { 2, 3 }, Utils.ParseInts(new[] { "1", "2", "3" }, 1));
            Assert.Empty(Utils.ParseInts(new[] { "1" }, 0, 2));
            Assert.Empty(Utils.Parse(null));
            // "1,5" reads as 1.5, so a comma is accepted as the decimal point.
            Assert.Equal(new[] { 1.5f, 2f }, Utils.Parse(new[] { "0", "1,5", "2" }, 1));
        }

        [Theory]
        [InlineData("de-DE")]
        [InlineData("ru-RU")]
        public void UtilsParseAlikeInAnyCulture(string culture) => InCulture(culture, UtilsSortNormaliseSetLayersCopyAndParse);

        [Fact]
        public void MainThreadDispatcherRunsQueuedWorkOnTheNextUpdate()
        {
            Engine.RegisterScene("Next", () => { });
            var dispatcher = UnityMainThreadDispatcher.Instance();
            var ran = new List<string>();
            var main = Environment.CurrentManagedThreadId;
            // Wait() makes sure both items are queued from a pool thread before the asserts.
            // Nothing has run yet because the dispatcher only works in its Update.
            Task.Run(() =>
            {
                dispatcher.Enqueue(() => ran.Add("action on main " + (Environment.CurrentManagedThreadId == main)));
                dispatcher.Enqueue(Coroutine(ran));
            }).Wait();
            Assert.Empty(ran);
            LoadScene();
            // After the load step the action has run on the main thread and the coroutine has
            // reached its first yield. Its second half runs one frame later, and the instance
            // survives the scene load.
            Assert.Equal(new[] { "action on main True", "coroutine 1" }, ran);
            Engine.Step();
            Assert.Equal("coroutine 2", ran.Last());
            Assert.Same(dispatcher, UnityMainThreadDispatcher.Instance());
        }

        static IEnumerator Coroutine(List<string> ran)
        {
            ran.Add("coroutine 1");
            yield return null;
            ran.Add("coroutine 2");
        }

        [Fact]
        public void ConcurrentQueueKeepsEveryItemInOrderAcrossThreads()
        {
            var queue = new SoltaVel.ConcurrentQueue<int>();
            // Four threads each enqueue 1000 numbers, the thread's thousand plus the count. Every
            // number must come out once, each thread's numbers in their own order, and then the
            // queue is empty.
            Parallel.For(0, 4, t =>
            {
                for (var i = 0; i < 1000; i++) queue.Enqueue(t * 1000 + i);
            });
            var items = new List<int>();
            while (queue.TryDequeue(out var item)) items.Add(item);
            for (var t = 0; t < 4; t++)
            {
                Assert.Equal(Enumerable.Range(t * 1000, 1000), items.Where(i => i / 1000 == t));
            }
            Assert.Equal(4000, items.Count);
            Assert.False(queue.TryDequeue(out var none));
        }

        [Fact]
        public void CryptGivesNullWithoutAKeyOrValue()
        {
            // Crypt gives null for an empty key, a null key or an empty value.
            Assert.Null(Crypt.Encrypt("Тигр 1", ""));
            Assert.Null(Crypt.Decrypt("VGlncg==", null));
            Assert.Null(Crypt.Decrypt("", "key"));
        }

        [Fact]
        public void TestSuiteIsFoundOrCreatedAndKeptAcrossScenes()
        {
            Engine.RegisterScene("Next", () => { });
            // An instance placed in the scene is used until a scene load destroys it. Instance
            // then gives a new one, which later loads keep.
            var placed = new GameObject("TestSuite").AddComponent<DordevelTestSuite>();
            Assert.Same(placed, DordevelTestSuite.Instance);
            LoadScene();
            var created = DordevelTestSuite.Instance;
            Assert.True(placed == null && created != null);
            LoadScene();
            Assert.True(created != null);
            Assert.Same(created, DordevelTestSuite.Instance);
        }

        static void LoadScene()
        {
            // Loading completes on the next frame, so the step lets the old scene's objects go and
            // the new scene start.
            SceneManager.LoadScene(0);
            Engine.Step();
        }
    }
}
