/*
 * Shows interstitials from a priority-ordered list of ad networks. The constructor creates and
 * initializes one wrapper per distinct network, Load asks each of them to start loading, and Show
 * tries the networks in list order until one is ready. IsLoaded, which Show checks first, reads
 * the global interstitial queue from SettingsSDK rather than this instance's list, so the two can
 * differ.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dordevel
{
    public class DordevelInterstitialWrapper
    {

        /// <summary>
        /// Returns true as soon as any network in the SettingsSDK interstitial queue is ready; an
        /// empty queue gives false.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                bool isLoaded = false;
                
                foreach (var networkToShowAd in SettingsSDK.GetAdsNetworksQueue(SettingsSDK.AdTypes.Interstitial))
                {
                    isLoaded |= NetworksFactory.GetWrapperFor(networkToShowAd).GetInterstitial().IsInterstitialReady();

                    if (isLoaded)
                    {
                        return true;
                    }
                }

                return isLoaded;
            }
        }

        private readonly AdNetwork[] networksQueue;

        private readonly Dictionary<AdNetwork, NetworkSingleton> networkWrappers = new Dictionary<AdNetwork, NetworkSingleton>();


        /// <summary>
        /// A duplicate network is initialized only once, but networksQueue keeps every entry, so
        /// Show tries a repeated network again.
        /// </summary>
        public DordevelInterstitialWrapper(List<AdNetwork> networksQueue)
        {
            foreach (var network in networksQueue)
            {
                if (!networkWrappers.ContainsKey(network))
                {
                    var networkWrapper = NetworksFactory.GetWrapperFor(network);
                    networkWrapper.GetInterstitial().OnInitInterstitial();
                    networkWrappers.Add(network, networkWrapper);
                }
            }

            this.networksQueue = networksQueue.ToArray();
        }

        public void Load()
        {
            foreach (var networkWrapper in networkWrappers)
            {
                networkWrapper.Value.GetInterstitial().OnBeginLoadInterstitial();
            }
        }


        public void Show()
        {
            if (!IsLoaded)
            {
                return;
            }

            // Example: for a queue of [A, B] where only B is ready, TryShowNetwork(A) returns
            // false and B is shown.
            for (int tries = 0; tries < networksQueue.Length; tries++)
            {
                AdNetwork network = networksQueue[tries];
                bool isNetworkAdShown = TryShowNetwork(network);
                if (isNetworkAdShown)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Searches the dictionary linearly for the matching key; a network that was never added in
        /// the constructor yields false.
        /// </summary>
        private bool TryShowNetwork(AdNetwork network)
        {
            foreach (var networkWrapper in networkWrappers)
            {
                if (networkWrapper.Key == network)
                {
                    if (networkWrapper.Value.GetInterstitial().IsInterstitialReady())
                    {
                        Debug.Log("Show " + network + " interstitial");
                        networkWrapper.Value.GetInterstitial().ShowInterstitial();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return false;
        }
    }
    
    
}
