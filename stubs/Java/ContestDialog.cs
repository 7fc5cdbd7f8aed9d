// Stand-in for the SDK's Java consent dialog (com.dordevel.consent.gdpr.ContestDialog): answers with the person's set answer.
using com.unity3d.player;
using UnityEngine;

namespace com.dordevel.consent.gdpr
{
    public class ContestDialog
    {
        // The person's answer: "1" gives consent, anything else refuses.
        public static string Answer = "1";
        public static int TimesShown;
        public static string PolicyUrl;

        static ContestDialog()
        {
            Engine.Resetting += () =>
            {
                Answer = "1";
                TimesShown = 0;
                PolicyUrl = null;
            };
        }

        public static void showDialog(android.app.Activity activity, bool forceAsk, bool hideUntilResponse, string policyUrl,
            string objectName, string methodName)
        {
            TimesShown++;
            PolicyUrl = policyUrl;
            UnityPlayer.UnitySendMessage(objectName, methodName, Answer);
        }
    }
}
