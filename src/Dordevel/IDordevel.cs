/*
 * Calls the game makes on the SDK: a personalized-ads flag, delayed actions, session start, user
 * properties, events sent to Amplitude unless another network is given, level reached and
 * interstitials.
 */
using System;
using System.Collections.Generic;

namespace Dordevel
{
    public interface IDordevel
    {
        bool CanShowPersonalizedAds { get; }
        void ExecuteWithDelay(float seconds, Action action);
        void SendSessionStart(Dictionary<string, object> dict);
        void setUserProperties(Dictionary<string, object> dict);
        void SendEvent(string name, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude);
        void SendEvent(string name, Dictionary<string, object> dict, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude);
        void SendEventLevelReached(int levelIndex);
        void ShowInterstitial();
    }
}
