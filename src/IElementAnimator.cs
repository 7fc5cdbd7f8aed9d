/*
 * UI element animator contract: Init, Show, InstantHide and a settable OnShow callback.
 */
using System;

public interface IElementAnimator
{
    Action OnShow { get; set; }

    void Init(bool showNextAfterAnim);

    void Show();

    void InstantHide();
}
