namespace Dordevel
{
using System;
using System.Collections.Generic;
using UnityEngine;
using Dordevel.IDChecker;

public class AmplitudeAnalytics : AbstractAnalytics
{
    public AnalyticsNetwork type;

    public override void Init()
    {
        if(!string.IsNullOrEmpty(DordevelIDChecker.GetTokenByType(TokenType.Amplitude)))
        {
            try
            {
                Amplitude.Instance.setOptOut(!DordevelLocator.getPlugin().CanShowPersonalizedAds);
                Amplitude.Instance.logging = false;
                Amplitude.Instance.init(DordevelIDChecker.GetTokenByType(TokenType.Amplitude));
                isInited = true;
            }
            catch (Exception e)
            {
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

    public override void SendEvent(string p1)
    {
        Amplitude.Instance.logEvent(p1);
    }

    public override void SendEvent(string p1, Dictionary<string, object> properties)
    {
        Amplitude.Instance.logEvent(p1, properties);
    }

    public override void SendEvent(string p1, string p2)
    {
        Amplitude.Instance.logEvent(p1, new Dictionary<string, object>()
        {
            {"parameter 1", p2},
        });
    }

    public override void SendEvent(string p1, string p2, string p3)
    {
        Amplitude.Instance.logEvent(p1, new Dictionary<string, object>()
        {
            {"parameter 1", p2},
            {"parameter 2", p3}
        });
    }

    public override void SendEvent(string p1, string p2, string p3, string p4)
    {
        Amplitude.Instance.logEvent(p1, new Dictionary<string, object>()
        {
            {"parameter 1", p2},
            {"parameter 2", p3},
            {"parameter 3", p4}
        });
    }

    public override void SendEvent(string p1, string p2, string p3, string p4, string p5)
    {
        Amplitude.Instance.logEvent(p1, new Dictionary<string, object>()
        {
            {"parameter 1", p2},
            {"parameter 2", p3},
            {"parameter 3", p4},
            {"parameter 4", p5},
        });
    }
}
}
