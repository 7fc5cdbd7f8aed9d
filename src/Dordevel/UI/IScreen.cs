/*
 * Defines a UI screen's contract: setup, showing with arguments, hiding with an optional callback,
 * instant transitions, back-press handling and whether it is a popup or panel.
 */
using System;

namespace Dordevel.UI
{
    public interface IScreen
    {
        void Init();
        void Show(object[] args);
        void Return();
        void Hide(Action onHideCallback);
        void Hide();
        void OnBackPressed();
        void InstantShow();
        void InstantHide();
        string GetSceneName();
        bool IsPopup();
        bool IsPanel();
    }
}
