/*
 * Fans analytics calls out to the wrappers for the networks configured in SettingsSDK. SetValues
 * must run first: it asks AnalyticsFactory for each queued network's shared wrapper, initialises
 * it if needed, tags it with the network and keeps it in a list that every other method reads.
 * Each send then walks that list and forwards only to wrappers whose tag matches the target
 * network, Amplitude by default, while the params overloads repeat the single-network send for
 * each listed network. The SendEventIfAppLegal family puts a SettingsSDK.isLegalVersion gate in
 * front of the same sends, and the remaining helpers build fixed event names for Amplitude.
 */
namespace Dordevel
{
using System.Collections.Generic;
using Dordevel;
using System;
using UnityEngine;
public class AnalyticsManager:MonoBehaviour, IAnalyticsManager
{
    /// <summary>
    /// Starts empty, so until SetValues fills it every send does nothing; its entries are the
    /// factory's shared instances, each held once.
    /// </summary>
    private readonly List<AbstractAnalytics> analyticsNetworksWrappers = new List<AbstractAnalytics>();

    public void SetValues()
    {
        // Networks are resolved in queue order, and because the factory caches wrappers, a network
        // listed twice yields the same object that Contains then skips; a queue of Amplitude,
        // Dordevel, Amplitude leaves two entries.
        foreach (var netw in SettingsSDK.GetAnalyticsNetworksQueue())
        {
            var analyticsWrapper = AnalyticsFactory.GetWrapperFor(netw);
            if (!analyticsNetworksWrappers.Contains(analyticsWrapper))
            {
                // The wrapper is shared with any other caller of the factory, so Init is skipped
                // when it already succeeded elsewhere; a wrapper whose Init failed is still
                // tagged, added and sent to.
                if(!analyticsWrapper.isInited)
                {
                    analyticsWrapper.Init();
                }
                // This tag is the only thing the send methods match on, so it has to be set before
                // any event is sent.
                analyticsWrapper.type = netw;
                analyticsNetworksWrappers.Add(analyticsWrapper);
            }
        }
    }

    public void GetStatus()
    {
    }

    /// <summary>
    /// Sends Session_Start with dict to wrappers tagged Amplitude or Kochava; wrappers for other
    /// networks get nothing, and the wrappers' own SessionStart overrides are not used.
    /// </summary>
    public void SessionStart(Dictionary<string, object> dict)
    {
        foreach(var analytics in analyticsNetworksWrappers)
        {
            if(analytics.type == AnalyticsNetwork.Amplitude)
            {
                analytics.SendEvent("Session_Start", dict);
            }
            else if(analytics.type == AnalyticsNetwork.Kochava)
            {
                analytics.SendEvent("Session_Start", dict);
            }
        }
    }

    /// <summary>
    /// User properties go only to Amplitude-tagged wrappers.
    /// </summary>
    public void setUserProperties(Dictionary<string, object> dict)
    {
        foreach (var analytics in analyticsNetworksWrappers)
        {
            if (analytics.type == AnalyticsNetwork.Amplitude)
            {
                analytics.SetUserProperties(dict);
            }
        }
    }

    /// <summary>
    /// Matching is by tag equality, so if no wrapper carries targetNetwork, for example because it
    /// was not in the queue, the event is dropped silently.
    /// </summary>
    public void SendEvent(string name, Dictionary<string, object> dict, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
    {
        foreach (var analytics in analyticsNetworksWrappers)
        {
            if(analytics.type == targetNetwork)
            {
                analytics.SendEvent(name, dict);
            }
        }
    }

    /// <summary>
    /// Repeats the single-network send once per listed network; an empty list sends nothing and a
    /// network listed twice receives the event twice.
    /// </summary>
    public void SendEvent(string name, Dictionary<string, object> dict, params AnalyticsNetwork[] targetNetworks)
    {
        foreach (var netw in targetNetworks)
        {
            SendEvent(name, dict, netw);
        }
    }

    public void SendEvent(string name, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
    {
        foreach (var analytics in analyticsNetworksWrappers)
        {
            if (analytics.type == targetNetwork)
            {
                analytics.SendEvent(name);
            }
        }
    }

    public void SendEvent(string name, params AnalyticsNetwork[] targetNetworks)
    {
        foreach (var netw in targetNetworks)
        {
            SendEvent(name, netw);
        }
    }

    /// <summary>
    /// The string parameters pass through unchanged and each wrapper encodes them itself, e.g.
    /// Amplitude turns them into "parameter 1"-style keys.
    /// </summary>
    public void SendEvent(string name, string parameter1, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
    {
        foreach (var analytics in analyticsNetworksWrappers)
        {
            if (analytics.type == targetNetwork)
            {
                analytics.SendEvent(name, parameter1);
            }
        }
    }

    public void SendEvent(string name, string parameter1, params AnalyticsNetwork[] targetNetworks)
    {
        foreach (var netw in targetNetworks)
        {
            SendEvent(name, parameter1, netw);
        }
    }

    public void SendEvent(string name, string parameter1, string parameter2, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
    {
        foreach (var analytics in analyticsNetworksWrappers)
        {
            if (analytics.type == targetNetwork)
            {
                analytics.SendEvent(name, parameter1, parameter2);
            }
        }
    }

    public void SendEvent(string name, string parameter1, string parameter2, params AnalyticsNetwork[] targetNetworks)
    {
        foreach (var netw in targetNetworks)
        {
            SendEvent(name, parameter1, parameter2, netw);
        }
    }

    public void SendEvent(string name, string parameter1, string parameter2, string parameter3, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
    {
        foreach (var analytics in analyticsNetworksWrappers)
        {
            if (analytics.type == targetNetwork)
            {
                analytics.SendEvent(name, parameter1, parameter2, parameter3);
            }
        }
    }

    public void SendEvent(string name, string parameter1, string parameter2, string parameter3, params AnalyticsNetwork[] targetNetworks)
    {
        foreach (var netw in targetNetworks)
        {
            SendEvent(name, parameter1, parameter2, parameter3, netw);
        }
    }

    public void SendEvent(string name, string parameter1, string parameter2, string parameter3, string parameter4, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
    {
        foreach (var analytics in analyticsNetworksWrappers)
        {
            if (analytics.type == targetNetwork) {
                analytics.SendEvent(name, parameter1, parameter2, parameter3, parameter4);
            }
        }
    }

    public void SendEvent(string name, string parameter1, string parameter2, string parameter3, string parameter4, params AnalyticsNetwork[] targetNetworks)
    {
        foreach (var netw in targetNetworks)
        {
            SendEvent(name, parameter1, parameter2, parameter3, parameter4, netw);
        }
    }

    
    public void SendEventIfAppLegal(string name, string value)
    {
    }

    /// <summary>
    /// Unlike the other gated overloads this one has no network argument and always targets
    /// Amplitude-tagged wrappers.
    /// </summary>
    public void SendEventIfAppLegal(string name, Dictionary<string, object> dict)
    {
        if(SettingsSDK.isLegalVersion)
        {
            foreach (var analytics in analyticsNetworksWrappers)
            {
                if(analytics.type == AnalyticsNetwork.Amplitude)
                {
                    analytics.SendEvent(name, dict);
                }
            }
        }
    }

    /// <summary>
    /// The first argument is the event name and any later strings are its parameters; while
    /// isLegalVersion is false the call is dropped with no fallback.
    /// </summary>
    public void SendEventIfAppLegal(string p1, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
    {
        if (SettingsSDK.isLegalVersion)
        {
            SendEvent(p1, targetNetwork);
        }
    }

    /// <summary>
    /// The legal flag is checked here and again in each per-network call, so the event goes out
    /// only while it is true.
    /// </summary>
    public void SendEventIfAppLegal(string p1, params AnalyticsNetwork[] targetNetworks)
    {
        if (SettingsSDK.isLegalVersion)
        {
            foreach (var netw in targetNetworks)
            {
                SendEventIfAppLegal(p1, netw);
            }
        }
    }

    public void SendEventIfAppLegal(string p1, string p2, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
    {
        if (SettingsSDK.isLegalVersion)
        {
            SendEvent(p1, p2, targetNetwork);
        }
    }

    public void SendEventIfAppLegal(string p1, string p2, params AnalyticsNetwork[] targetNetworks)
    {
        if (SettingsSDK.isLegalVersion)
        {
            foreach (var netw in targetNetworks)
            {
                SendEventIfAppLegal(p1, p2, netw);
            }
        }
    }

    public void SendEventIfAppLegal(string p1, string p2, string p3, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
    {
        if (SettingsSDK.isLegalVersion)
        {
            SendEvent(p1, p2, p3, targetNetwork);
        }
    }

    public void SendEventIfAppLegal(string p1, string p2, string p3, params AnalyticsNetwork[] targetNetworks)
    {
        if (SettingsSDK.isLegalVersion)
        {
            foreach (var netw in targetNetworks)
            {
                SendEventIfAppLegal(p1, p2, p3, netw);
            }
        }
    }

    public void SendEventIfAppLegal(string p1, string p2, string p3, string p4, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
    {
        if (SettingsSDK.isLegalVersion)
        {
            SendEvent(p1, p2, p3, p4, targetNetwork);
        }
    }

    public void SendEventIfAppLegal(string p1, string p2, string p3, string p4, params AnalyticsNetwork[] targetNetworks)
    {
        if (SettingsSDK.isLegalVersion)
        {
            foreach (var netw in targetNetworks)
            {
                SendEventIfAppLegal(p1, p2, p3, p4, netw);
            }
        }
    }

    /// <summary>
    /// p1 is the event name and p2 to p5 become the four parameters of the matching SendEvent
    /// overload.
    /// </summary>
    public void SendEventIfAppLegal(string p1, string p2, string p3, string p4, string p5, AnalyticsNetwork targetNetwork = AnalyticsNetwork.Amplitude)
    {
        if (SettingsSDK.isLegalVersion)
        {
            SendEvent(p1, p2, p3, p4, p5, targetNetwork);
        }
    }

    public void SendEventIfAppLegal(string p1, string p2, string p3, string p4, string p5, params AnalyticsNetwork[] targetNetworks)
    {
        if (SettingsSDK.isLegalVersion)
        {
            foreach (var netw in targetNetworks)
            {
                SendEventIfAppLegal(p1, p2, p3, p4, p5, netw);
            }
        }
    }
    /// <summary>
    /// The index is appended to a fixed prefix, so level 7 is logged as the event ReachLevel_7,
    /// sent only to Amplitude-tagged wrappers.
    /// </summary>
    public void LevelReached(int levelIndex)
    {
        foreach (var analytics in analyticsNetworksWrappers)
        {
            if(analytics.type == AnalyticsNetwork.Amplitude)
            {
                analytics.SendEvent("ReachLevel_" + levelIndex);
            }
        }
    }

    /// <summary>
    /// Builds the name from the reward type, e.g. "coins" gives RequestReward_coins; RewardReceived
    /// does the same with the ReceiveReward_ prefix.
    /// </summary>
    public void RewardRequested(string rewardType)
    {
        foreach (var analytics in analyticsNetworksWrappers)
        {
            if(analytics.type == AnalyticsNetwork.Amplitude)
            {
                analytics.SendEvent("RequestReward_" + rewardType);
            }
        }
    }

    public void RewardReceived(string rewardType)
    {
        foreach (var analytics in analyticsNetworksWrappers)
        {
            if(analytics.type == AnalyticsNetwork.Amplitude)
            {
                analytics.SendEvent("ReceiveReward_" + rewardType);
            }
        }
    }

    /// <summary>
    /// The creature info is appended after "Open creature_", space included, and the result is the
    /// whole event name.
    /// </summary>
    public void NewCreatureWasOpened(string creatureInfo)
    {
        foreach (var analytics in analyticsNetworksWrappers)
        {
            if (analytics.type == AnalyticsNetwork.Amplitude)
            {
                analytics.SendEvent("Open creature_" + creatureInfo);
            }
        }
    }
}
}
