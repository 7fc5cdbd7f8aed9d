/*
 * Runs registered callbacks on shared schedules from one hidden, persistent GameObject. Each
 * schedule type owns a list of actions and at most one coroutine. Adding the first action starts
 * that coroutine, which invokes every action in order, waits on the schedule's yield instruction,
 * and repeats. Once the list is empty it clears its coroutine, so the next add starts a new one.
 * An action that throws is removed from its list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Default
{
    public class GlobalUpdater : MonoBehaviour
    {
        public enum UpdaterType
        {
            Update,
            FixedUpdate,
            Seconds100ms,
            Seconds100msRealtime,
            Seconds1000msRealtime
        }

        public delegate void UpdateAction();

        /// <summary>
        /// An action throws this to unsubscribe itself; it is removed without logging, unlike other
        /// exceptions.
        /// </summary>
        public class ActionDisableExeption : Exception
        {
        }

        /// <summary>
        /// Wraps either kind of yield object so one coroutine can wait on both.
        /// WaitForSecondsRealtime is a CustomYieldInstruction, while the other schedules use
        /// YieldInstruction subclasses.
        /// </summary>
        public class YieldOrCustomYieldInstruction
        {
            object _instruction;
            bool _isCustom;

            public bool IsCustom
            {
                get { return _isCustom; }
            }

            public YieldOrCustomYieldInstruction(YieldInstruction instruction)
            {
                _instruction = instruction;
                _isCustom = false;
            }

            public YieldOrCustomYieldInstruction(CustomYieldInstruction instruction)
            {
                _instruction = instruction;
                _isCustom = true;
            }

            public YieldInstruction GetYieldInstruction()
            {
                return _instruction as YieldInstruction;
            }

            public CustomYieldInstruction GetCustomYieldInstruction()
            {
                return _instruction as CustomYieldInstruction;
            }
        }

        /// <summary>
        /// One schedule's state: the coroutine running it (null when stopped) and its actions in
        /// call order.
        /// </summary>
        private class PairCoroutineList
        {
            public Coroutine Coroutine = null;
            public List<UpdateAction> Actions = new List<UpdateAction>();
        }

        private static GlobalUpdater _instance;

        private Dictionary<UpdaterType, PairCoroutineList> _items;

        public static void Init()
        {
            if (_instance == null)
            {
                var obj = new GameObject("GlobalUpdater");
                DontDestroyOnLoad(obj);
                _instance = obj.AddComponent<GlobalUpdater>();
                // Keys are made by casting 0..count-1, which assumes the enum values are the
                // contiguous defaults 0 to 4.
                var updaterTypeCount = Enum.GetValues(typeof(UpdaterType)).Length;
                _instance._items = new Dictionary<UpdaterType, PairCoroutineList>();
                for (int i = 0; i < updaterTypeCount; i++)
                {
                    _instance._items.Add((UpdaterType) i, new PairCoroutineList());
                }
            }
        }

        public static void AddUpdateListener(UpdateAction action)
        {
            AddListener(UpdaterType.Update, action);
        }

        public static void AddFixedUpdateListener(UpdateAction action)
        {
            AddListener(UpdaterType.FixedUpdate, action);
        }

        /// <summary>
        /// The same action can be added more than once and is then invoked once per entry.
        /// StartCoroutine runs the coroutine up to its first yield immediately. So when this call
        /// starts the coroutine, every listed action, including the new one, runs before
        /// AddListener returns.
        /// </summary>
        public static void AddListener(UpdaterType updateType, UpdateAction action)
        {
            Init();

            _instance._items[updateType].Actions.Add(action);
            if (_instance._items[updateType].Coroutine == null)
            {
                YieldOrCustomYieldInstruction next;
                switch (updateType)
                {
                    case UpdaterType.Update:
                        // Update callbacks run at the end of each frame, after rendering, not
                        // during MonoBehaviour.Update.
                        next = new YieldOrCustomYieldInstruction(new WaitForEndOfFrame());
                        break;
                    case UpdaterType.FixedUpdate:
                        next = new YieldOrCustomYieldInstruction(new WaitForFixedUpdate());
                        break;
                    case UpdaterType.Seconds100ms:
                        // Uses scaled time, so this schedule stalls while Time.timeScale is 0,
                        // unlike the realtime variants.
                        next = new YieldOrCustomYieldInstruction(new WaitForSeconds(0.1f));
                        break;
                    //Custom yield instructions
                    case UpdaterType.Seconds100msRealtime:
                        next = new YieldOrCustomYieldInstruction(new WaitForSecondsRealtime(0.1f));
                        break;
                    case UpdaterType.Seconds1000msRealtime:
                        next = new YieldOrCustomYieldInstruction(new WaitForSecondsRealtime(1f));
                        break;
                    default:
                        _instance._items[updateType].Actions.RemoveAt(_instance._items[updateType].Actions.Count - 1);
                        return;
                }

                _instance._items[updateType].Coroutine =
                    _instance.StartCoroutine(_instance.UpdateCoroutine(next, _instance._items[updateType]));
            }
        }

        /// <summary>
        /// Searches schedules in enum order and removes only the first occurrence found. An action
        /// added to two schedules, or added twice, needs one call per entry.
        /// </summary>
        public static void RemoveListener(UpdateAction action)
        {
            if (_instance == null) return;
            for (int i = 0; i < _instance._items.Count; i++)
            {
                if (RemoveListener(_instance._items[(UpdaterType) i], action))
                {
                    break;
                }
            }
        }

        public static void RemoveListener(UpdaterType updateType, UpdateAction action)
        {
            if (_instance == null) return;
            RemoveListener(_instance._items[updateType], action);
        }

        private static bool RemoveListener(PairCoroutineList item, UpdateAction action)
        {
            if (item.Actions.Contains(action))
            {
                item.Actions.Remove(action);
                return true;
            }

            return false;
        }

        private IEnumerator UpdateCoroutine(YieldOrCustomYieldInstruction delay, PairCoroutineList item)
        {
            // The same yield instruction object is reused on every pass.
            while (item.Actions.Count > 0)
            {
                // When an action is removed inside the loop, i is decremented so the following
                // action, which shifted into slot i, is not skipped.
                for (int i = 0; i < item.Actions.Count; i++)
                {
                    try
                    {
                        item.Actions[i].Invoke();
                    }
                    catch (ActionDisableExeption)
                    {
                        item.Actions.RemoveAt(i);
                        i--;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.ToString());
                        item.Actions.RemoveAt(i);
                        i--;
                    }
                }

                if (delay.IsCustom)
                {
                    yield return delay.GetCustomYieldInstruction();
                }
                else
                {
                    yield return delay.GetYieldInstruction();
                }
            }

            item.Coroutine = null;
        }
    }
}
