/*
 * Shows rewarded video ads from several networks in a fixed priority order and passes their
 * completion and close callbacks to the game through a queue. The constructor makes one
 * NetworkSingleton per distinct network and registers reward and close handlers; Load asks each to
 * load, and Show tries the networks in list order until one is ready. Handlers only enqueue
 * actions under a lock and clear IsShowing. OnUpdate, which must be polled, runs the queued
 * actions and clears IsShowing 10 unscaled seconds after a show began.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dordevel
{
    public class DordevelRewardedWrapper
    {
        private Action onComplete;
        private Action onClose;
        private readonly AdNetwork[] networksQueue;
        private bool isShowing;
        private float lastTimeVideoStarted;
        /// <summary>
        /// Setting it to true stamps the unscaled start time from which OnUpdate's 10-second
        /// timeout is measured.
        /// </summary>
        public bool IsShowing
        {
            get => isShowing;
            private set
            {
                isShowing = value;
                if (value)
                {
                    lastTimeVideoStarted = Time.unscaledTime;
                }
            }
        }

        /// <summary>
        /// True as soon as any network reports a ready rewarded ad; false when there are no
        /// networks.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                bool loaded = false;
                foreach (var pair in networkWrappers)
                {
                    loaded |= pair.Value.GetRewarded().IsRewardedReady();
                    if(loaded)
                        return true;
                }

                return loaded;
            }
        }
        
        private readonly Dictionary<AdNetwork, NetworkSingleton> networkWrappers = new Dictionary<AdNetwork, NetworkSingleton>();
        private readonly Queue<Action> callbacks = new Queue<Action>();

        public DordevelRewardedWrapper(List<AdNetwork> networksQueue)
        {
            foreach (var adNetwork in networksQueue)
            {
                if (!networkWrappers.ContainsKey(adNetwork))
                {
                    var wrapper = NetworksFactory.GetWrapperFor(adNetwork);
                    wrapper.GetRewarded().OnInitRewarded(TryEnqueueCallback, OnClose);
                    networkWrappers.Add(adNetwork, wrapper);
                }
            }

            // The array keeps any duplicates in the list, though only one wrapper exists per
            // network, so a repeated network is just tried again in Show.
            this.networksQueue = networksQueue.ToArray();
        }

        public void Load()
        {
            foreach (var pair in networkWrappers)
            {
                pair.Value.GetRewarded().OnBeginLoadRewarded();
            }
        }

        public void Show(Action onComplete, Action onClose)
        {
            if (IsShowing)
            {
                Debug.Log("Already showing!");
                return;
            }
            
            // Stored before any network is tried; if none is ready, nothing shows and IsShowing
            // stays false.
            this.onComplete = onComplete;
            this.onClose = onClose;
            
            // Example: with queue [A, B] and only B ready, A returns false, B is shown and
            // IsShowing becomes true.
            for (int i = 0; i < networksQueue.Length; i++)
            {
                if (TryShowNetwork(networksQueue[i]))
                {
                    IsShowing = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns false for a network that has no wrapper or is not ready.
        /// </summary>
        private bool TryShowNetwork(AdNetwork network)
        {
            foreach (var pair in networkWrappers)
            {
                if (pair.Key == network)
                {
                    if (pair.Value.GetRewarded().IsRewardedReady())
                    {
                        pair.Value.GetRewarded().ShowRewarded();
                        return true;
                    }

                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// With a null onClose nothing is queued, so IsShowing stays set until the OnUpdate
        /// timeout.
        /// </summary>
        private void OnClose()
        {
            if(onClose!=null)
                TryEnqueueCallback(onClose);
        }

        private void TryEnqueueCallback()
        {
            if (onComplete != null)
                TryEnqueueCallback(onComplete);
        }

        private void TryEnqueueCallback(Action action)
        {
            bool enqueued = false;
            while (!enqueued)
            {
                try
                {
                    // The lock lets handlers firing on another thread hand work to OnUpdate;
                    // clearing IsShowing here lets the next Show start.
                    lock (callbacks)
                    {
                        if(action != null)
                            callbacks.Enqueue(action);
                        
                        enqueued = true;
                        IsShowing = false;
                    }
                }
                catch (Exception e)
                {

                }
            }
        }

        public void OnUpdate()
        {
            // Example: a show that started at 100 s unscaled counts as over once unscaled time
            // passes 110 s, even if no callback came.
            if (IsShowing && Time.unscaledTime > lastTimeVideoStarted + 10f)
            {
                IsShowing = false;
            }

            try
            {
                lock (callbacks)
                {
                    if (callbacks.Count > 0)
                    {
                        while (callbacks.Count > 0)
                        {
                            Action action = callbacks.Dequeue();

                            if (action != null)
                            {
                                // A throwing callback is swallowed so the rest of the queue still
                                // runs. Because C# locks are reentrant, an action that one
                                // callback queues on this thread runs in the same drain.
                                try
                                {
                                    action();
                                }
                                catch (Exception e)
                                {

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            
        }
    }

}
