/*
 * Adapts the abstract analytics interface to the Amplitude SDK singleton. Init configures and
 * starts the SDK only when an Amplitude token exists. Every event overload forwards to
 * Amplitude.Instance.logEvent, packing loose string parameters into a dictionary keyed "parameter
 * 1" to "parameter 4".
 */
namespace Dordevel
{
using System;
using System.Collections.Generic;
using UnityEngine;
using Dordevel.IDChecker;

public class AmplitudeAnalytics : AbstractAnalytics
{
    /// <summary>
    /// Hides the inherited type member. AnalyticsManager reads and writes type through an
    /// AbstractAnalytics reference, so it reaches the inherited member and not this field.
    /// </summary>
    public AnalyticsNetwork type;

    public override void Init()
    {
        // Without a token the SDK is left untouched and isInited is not changed.
        if(!string.IsNullOrEmpty(DordevelIDChecker.GetTokenByType(TokenType.Amplitude)))
        {
            try
            {
                // Opts out of tracking whenever the plugin reports that personalized ads may not
                // be shown, and this is set before init is called.
                Amplitude.Instance.setOptOut(!DordevelLocator.getPlugin().CanShowPersonalizedAds);
                Amplitude.Instance.logging = false;
                Amplitude.Instance.init(DordevelIDChecker.GetTokenByType(TokenType.Amplitude));
                isInited = true;
            }
            catch (Exception e)
            {
                // Any SDK exception is logged and leaves the wrapper marked uninitialised instead
                // of propagating to the caller.
                Debug.LogException(e);
                isInited = false;
            }
        }
    }

    public override void GetStatus() {}

    public override void SetUserProperties(Dictionary<string, object> dict)
    {
        Amplitude.Instance.setUserProperties(dict);
    }
    public override void SessionStart(Dictionary<string, object> dict)
    {
        SendEvent("Session_Start", dict);
    }

    public override void SendEvent(string name)
    {
        Amplitude.Instance.logEvent(name);
    }

    public override void SendEvent(string name, Dictionary<string, object> properties)
    {
        Amplitude.Instance.logEvent(name, properties);
    }

    /// <summary>
    /// Loose string parameters become dictionary entries, e.g. SendEvent("Win", "5") logs Win with
    /// {"parameter 1": "5"}.
    /// </summary>
    public override void SendEvent(string name, string parameter1)
    {
        Amplitude.Instance.logEvent(name, new Dictionary<string, object>()
        {
            {"parameter 1", parameter1},
        });
    }

    public override void SendEvent(string name, string parameter1, string parameter2)
    {
        Amplitude.Instance.logEvent(name, new Dictionary<string, object>()
        {
            {"parameter 1", parameter1},
            {"parameter 2", parameter2}
        });
    }

    public override void SendEvent(string name, string parameter1, string parameter2, string parameter3)
    {
        Amplitude.Instance.logEvent(name, new Dictionary<string, object>()
        {
            {"parameter 1", parameter1},
            {"parameter 2", parameter2},
            {"parameter 3", parameter3}
        });
    }

    public override void SendEvent(string name, string parameter1, string parameter2, string parameter3, string parameter4)
    {
        Amplitude.Instance.logEvent(name, new Dictionary<string, object>()
        {
            {"parameter 1", parameter1},
            {"parameter 2", parameter2},
            {"parameter 3", parameter3},
            {"parameter 4", parameter4},
        });
    }
}
}
