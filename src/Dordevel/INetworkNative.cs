/*
 * Per-network native ad hooks; ShowNative fills the given Image and Text and returns an Action.
 */
using System;
using UnityEngine.UI;

namespace Dordevel
{
    public interface INetworkNative
    {
        void OnInitNative();
        bool IsSupported();
        void LoadNative();
        bool IsNativeLoaded();
        Action ShowNative(Image icon, Text label);
        void OnUpdateNative();
    }
}
