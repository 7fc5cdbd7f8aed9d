/*
 * Sends events through each overload of the plugin and compares what Amplitude and TelsaTor
 * recorded. It then checks that SendEventIfAppLegal sends nothing while the plugin reports the app
 * as cracked.
 */
using System.Collections.Generic;
using System.Linq;
using com.dordevel.sdk;
using Dordevel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AnalyticsTests : EngineTest
    {
        const AnalyticsNetwork A = AnalyticsNetwork.Amplitude, D = AnalyticsNetwork.Dordevel;

        [Fact]
        public void EventsReachTheirTargetNetworks()
        {
            var plugin = Boot();
            var dict = new Dictionary<string, object> { { "a", 1 }, { "b", null } };
            plugin.SendEvent("e0", dict);
            plugin.SendEvent("e1", dict, A, D);
            plugin.SendEvent("e2");
            plugin.SendEvent("e3", A, D);
            plugin.SendEvent("e4", "1", D);
            plugin.SendEvent("e5", "1", A, D);
            plugin.SendEvent("e6", "1", "2");
            plugin.SendEvent("e7", "1", "2", A, D);
            plugin.SendEvent("e8", "1", "2", "3", D);
            plugin.SendEvent("e9", "1", "2", "3", A, D);
            plugin.SendEvent("e10", "1", "2", "3", "4");
            plugin.SendEvent("e11", "1", "2", "3", "4", A, D);
            plugin.SendSessionStart(dict);
            plugin.setUserProperties(new Dictionary<string, object> { { "Session", 3 } });
            plugin.SendEventLevelReached(4);
            plugin.SendEventRewardRequested("coins");
            plugin.SendEventRewardReceived("coins");
            plugin.SendEventNewCreatureWasOpened("tank");

            const string oneParameter = "parameter 1=1", twoParameters = oneParameter + ",parameter 2=2", threeParameters = twoParameters + ",parameter 3=3";
            // Events naming no network go to Amplitude only (e0, e2, e6, e10 and the session,
            // level, reward and creature helpers), and naming only D sends to TelsaTor only (e4,
            // e8). Amplitude gets strings as parameter N=value, while TelsaTor gets them joined
            // after the name, with a dictionary as key: value; pairs and null as empty.
            Assert.Equal(new[]
            {
                "e0 a=1,b=", "e1 a=1,b=", "e2", "e3", "e5 " + oneParameter, "e6 " + twoParameters, "e7 " + twoParameters, "e9 " + threeParameters,
                "e10 " + threeParameters + ",parameter 4=4", "e11 " + threeParameters + ",parameter 4=4", "Session_Start a=1,b=",
                "ReachLevel_4", "RequestReward_coins", "ReceiveReward_coins", "Open creature_tank"
            }, Amplitude.Instance.Events.Select(e => e.Name + (e.Properties == null ? "" :
                " " + string.Join(",", e.Properties.Select(p => p.Key + "=" + p.Value)))));
            // setUserProperties lands in Amplitude's user properties with its value unchanged.
            Assert.Equal(3, Amplitude.Instance.UserProperties["Session"]);
            Assert.Equal(new[]
            {
                "e1|a: 1; b: ; ", "e3", "e4|1", "e5|1", "e7|1|2", "e8|1|2|3", "e9|1|2|3", "e11|1|2|3|4"
            }, TelsaTor.Events.Select(e => string.Join("|", e)));
        }

        // Installed from the store, so the licence verdict alone holds them back.
        [Fact]
        public void IfAppLegalEventsStayBehindTheLegalCheck()
        {
            Application.installerName = "com.android.vending";
            var plugin = Boot();
            // Both flags read true, and then no overload, not even one naming both networks,
            // reaches either network.
            Assert.Equal((true, true), (plugin.installSource, plugin.isCracked));
            plugin.SendEventIfAppLegal("a", new Dictionary<string, object>());
            plugin.SendEventIfAppLegal("b");
            plugin.SendEventIfAppLegal("c", A, D);
            plugin.SendEventIfAppLegal("d", "1");
            plugin.SendEventIfAppLegal("e", "1", A, D);
            plugin.SendEventIfAppLegal("f", "1", "2", D);
            plugin.SendEventIfAppLegal("g", "1", "2", "3", "4");
            Assert.Empty(Amplitude.Instance.Events);
            Assert.Empty(TelsaTor.Events);
        }
    }
}
