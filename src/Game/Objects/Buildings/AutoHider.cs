/*
 * Turns its GameObject off and on by its z offset from the camera, checked once a second through a
 * GlobalUpdater listener. The listener is added in Awake and removed only in OnDestroy, so it
 * stays registered while the object is hidden.
 */
using Default;
using Dordevel.Helpers.Singletons;
using UnityEngine;

namespace Game.Objects.Buildings
{
public class AutoHider : MonoBehaviour
{
    [SerializeField] protected float hideRange = 15f;
    [SerializeField] protected float showRange = 150f;
    protected bool isActive;

    protected virtual void Awake()
    {
        GlobalUpdater.AddListener(GlobalUpdater.UpdaterType.Seconds1000msRealtime, CheckDistance);
        isActive = true;
    }

    protected virtual void CheckDistance()
    {
        var distance = transform.position.z - GameInfo.Instance.CameraPositionZ;
        if (isActive)
        {
            // With the defaults 15 and 150, an offset of 160 ahead or -20 behind hides the object.
            // Both tests use strict bounds, so an offset of exactly 150 neither hides nor shows.
            if (distance > showRange || distance < -hideRange)
            {
                Hide();
            }
        }
        else
        {
            if (distance < showRange && distance > -hideRange)
            {
                Show();
            }
        }
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
        isActive = true;
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
        isActive = false;
    }

    protected virtual void OnDestroy()
    {
        GlobalUpdater.RemoveListener(GlobalUpdater.UpdaterType.Seconds1000msRealtime, CheckDistance);
    }
}
}
