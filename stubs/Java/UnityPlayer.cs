// Stand-in for the Unity Android player's Java side (com.unity3d.player.UnityPlayer, android.app.Activity).
using UnityEngine;

namespace android.app
{
    public class Activity
    {
    }
}

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static readonly android.app.Activity currentActivity = new android.app.Activity();

        // Like the player's UnitySendMessage: delivered on a later frame to the named object's SendMessage.
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            Engine.Post(() =>
            {
                GameObject target = GameObject.Find(objectName);
                if (target == null)
                    Debug.LogWarning("UnitySendMessage: object " + objectName + " not found");
                else
                    target.SendMessage(methodName, message);
            });
        }
    }
}
