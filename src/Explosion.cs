/*
 * Moves the effect to a point, plays its sounds through SoundManager, shows it and schedules Hide
 * after hideDelay seconds with a DOTween delayed call. The Transform overload can also keep it on
 * a moving target each FixedUpdate.
 */
using UnityEngine;
using DG.Tweening;
using Dordevel;

public class Explosion : MonoBehaviour
{
    [SerializeField] float hideDelay = 2f;
    [SerializeField] AudioClip[] sounds;
    Transform followTarget;

    public virtual void Show(Vector3 position)
    {
        transform.position = position;
        // Clears any target left from an earlier Show; the Transform overload sets it again after
        // this call returns.
        followTarget = null;
        SoundManager.Play(sounds, position, false);
        gameObject.SetActive(true);

        DOVirtual.DelayedCall(hideDelay, Hide);
    }

    public virtual void Show(Transform target, bool follow)
    {
        Show(target.position);
        if (follow) followTarget = target;
    }

    public virtual void Hide()
    {
        // The delayed call can fire after the object is destroyed, and Unity's overloaded null
        // check skips deactivation then.
        if (this != null)
            gameObject.SetActive(false);
    }

    private void FixedUpdate()
    {
        if (followTarget != null)
        {
            transform.position = followTarget.position;
        }
    }
}
