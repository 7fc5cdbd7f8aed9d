/*
 * Per-network rewarded ad hooks; the completion and close callbacks are handed over in
 * OnInitRewarded.
 */
using System;

namespace Dordevel
{
    public interface INetworkRewarded
    {
        void OnInitRewarded(Action onComplete, Action onClose);
        void OnBeginLoadRewarded();
        bool IsRewardedReady();
        void ShowRewarded();
        bool IsRewardedEnabled();
    }
}
