// Stand-in for the Amplitude Unity SDK (Amplitude): keeps and logs what the game sends it.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class Amplitude
{
    static Amplitude instance;

    public bool logging;
    public string ApiKey;
    public bool OptOut;
    public readonly Dictionary<string, object> UserProperties = new Dictionary<string, object>();
    public readonly List<(string Name, IDictionary<string, object> Properties)> Events =
        new List<(string Name, IDictionary<string, object> Properties)>();

    static Amplitude()
    {
        Engine.Resetting += () => instance = null;
    }

    public static Amplitude Instance => instance ?? (instance = new Amplitude());

    public void init(string apiKey)
    {
        ApiKey = apiKey;
    }

    public void setOptOut(bool enabled)
    {
        OptOut = enabled;
    }

    public void setUserProperties(IDictionary<string, object> properties)
    {
        foreach (KeyValuePair<string, object> pair in properties)
            UserProperties[pair.Key] = pair.Value;
    }

    public void logEvent(string eventType)
    {
        logEvent(eventType, null);
    }

    /// <summary>
    /// Records and logs events locally, even with OptOut set, unlike the Amplitude SDK, which
    /// uploads them and stops tracking when opted out.
    /// </summary>
    public void logEvent(string eventType, IDictionary<string, object> eventProperties)
    {
        IDictionary<string, object> copy = eventProperties == null ? null : new Dictionary<string, object>(eventProperties);
        Events.Add((eventType, copy));
        Debug.Log("Amplitude event: " + eventType + (copy == null ? "" : " " + JsonConvert.SerializeObject(copy)));
    }
}
