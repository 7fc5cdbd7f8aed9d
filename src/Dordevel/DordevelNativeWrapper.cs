/*
 * Rotates native ads between a fixed pair of networks and keeps only those whose native wrapper
 * reports support. Show is rate limited: within NativeMinimalShowRate seconds of the last
 * successful show, it returns the previous click action instead of showing a new ad. OnUpdate
 * forwards the owner's update calls to every kept wrapper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dordevel
{
    public class DordevelNativeWrapper
    {
        /// <summary>
        /// Counts up without wrapping; the modulo in Show maps it onto the queue and so rotates
        /// which network is tried first.
        /// </summary>
        private int _currentNetwork;

        private readonly AdNetwork[] _networksQueue;

        private readonly Dictionary<AdNetwork, NetworkSingleton> _networkWrappers =
            new Dictionary<AdNetwork, NetworkSingleton>();

        private Action _lastReturnedAction;
        /// <summary>
        /// Starts at the float minimum so the first Show is never throttled.
        /// </summary>
        private float _lastTimeShown = Single.MinValue;
        
        /// <summary>
        /// Measured in seconds; the constructor argument replaces the default of 15.
        /// </summary>
        private readonly int NativeMinimalShowRate = 15;

        public DordevelNativeWrapper(int nativeMinimalRefreshRate)
        {
            NativeMinimalShowRate = nativeMinimalRefreshRate;
            AdNetwork[] networksList = new AdNetwork[]
            {
                AdNetwork.DordevelAds,
                AdNetwork.Admob
            };

            for (int i = 0; i < networksList.Length; i++)
            {
                if (!_networkWrappers.ContainsKey(networksList[i]))
                {
                    var networkWrapper = NetworksFactory.GetWrapperFor(networksList[i]);
                    networkWrapper.GetNative().OnInitNative();

                    if (networkWrapper.GetNative().IsSupported())
                    {
                        _networkWrappers.Add(networksList[i], networkWrapper);
                    }
                }
            }
            
            // The queue keeps both networks even if one was dropped as unsupported; Show skips
            // such a network because it has no dictionary entry.
            _networksQueue = networksList;

            _currentNetwork = 0;

            Load();
        }

        private void Load()
        {
            foreach (var networkWrapper in _networkWrappers)
            {
                if (networkWrapper.Value.GetNative().IsSupported())
                {
                    networkWrapper.Value.GetNative().LoadNative();
                }
            }
        }

        public Action Show(Image icon, Text label)
        {
            // Example: with a rate of 15 and a show at time 100, every call before time 115
            // returns the same action.
            if (Time.time < _lastTimeShown + NativeMinimalShowRate)
            {
                return _lastReturnedAction;
            }

            for (int tries = 0; tries < _networksQueue.Length; tries++)
            {
                // Example: with _currentNetwork at 3 and two networks, index 1 is tried; a
                // successful show moves the counter to 4, so the other network leads next time.
                AdNetwork network = _networksQueue[_currentNetwork % _networksQueue.Length];

                foreach (var networkWrapper in _networkWrappers)
                {
                    if (network == networkWrapper.Key)
                    {
                        if (networkWrapper.Value.GetNative().IsSupported() &&
                            networkWrapper.Value.GetNative().IsNativeLoaded())
                        {
                            _currentNetwork += 1;
                            _lastTimeShown = Time.time;
                            _lastReturnedAction = networkWrapper.Value.GetNative().ShowNative(icon, label);
                            return _lastReturnedAction;
                        }
                    }
                }

                // An unavailable network still advances the counter, so a full failed pass grows
                // it by the queue length and Show returns null.
                _currentNetwork += 1;
            }

            return null;
        }

        public void OnUpdate()
        {
            foreach (var networkWrapper in _networkWrappers)
            {
                networkWrapper.Value.GetNative().OnUpdateNative();
            }
        }
    }
}
