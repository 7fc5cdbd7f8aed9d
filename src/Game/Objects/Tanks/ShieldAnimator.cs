/*
 * Moves a shield Transform between its rest pose under its parent and a display pose set relative
 * to the hierarchy root. Setting IsShowing starts one coroutine if none is running. Later sets
 * only flip the flag, which the loop reads every frame, so hiding part-way reverses from the
 * current progress. Colliders under this object are toggled to match the flag once, when the
 * coroutine starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Objects.Tanks
{
public class ShieldAnimator : MonoBehaviour
{
    [SerializeField, Range(0.01f, 10f)] private float showSpeed = 1f;
    [SerializeField] private Transform shield;

    [SerializeField] private Vector3 showPosition;
    [SerializeField] private Vector3 showRotation;
    [SerializeField] private Vector3 showScale;

    private Transform root;
    private Transform parent;
    private Vector3 initialPosition;
    private Quaternion initialRotation;
    private Vector3 initialScale;
    private bool show;

    private Coroutine showRoutine;

    void Awake()
    {
        root = shield.root;
        parent = shield.parent;
        initialPosition = shield.localPosition;
        initialRotation = shield.localRotation;
        initialScale = shield.localScale;

        shield.gameObject.SetActive(false);
    }

    public bool IsShowing
    {
        get { return show; }
        set
        {
            show = value;
            if (showRoutine == null)
            {
                showRoutine = StartCoroutine(ShowRoutine());
            }
        }
    }

    private IEnumerator ShowRoutine()
    {
        shield.gameObject.SetActive(show);

        foreach (var collider in GetComponentsInChildren<Collider>())
        {
            collider.enabled = show;
        }

        var t = 0f;
        do
        {
            if (show)
            {
                // Progress rises at showSpeed per second and is capped at 1; a showSpeed of 2
                // gives a full show in 0.5 s. While the shield is shown, t stays at 1 and the loop
                // keeps running. Once hiding takes t to 0 or below, the loop ends, deactivates the
                // shield and clears the handle.
                t = Mathf.Min(1f, t + Time.deltaTime * showSpeed);
            }
            else
            {
                t -= Time.deltaTime * showSpeed;
            }

            var localT = Mathf.SmoothStep(0f, 1f, t);

            // Both endpoints are recomputed in world space every frame, so the pose follows the
            // moving tank.
            shield.position =
                Vector3.Lerp(parent.TransformPoint(initialPosition), root.TransformPoint(showPosition), localT);
            shield.rotation = Quaternion.Lerp(parent.rotation * initialRotation,
                root.rotation * Quaternion.Euler(showRotation), localT);
            shield.localScale = Vector3.Lerp(initialScale, showScale, localT);

            yield return null;
        } while (t > 0f);

        shield.gameObject.SetActive(false);

        showRoutine = null;
    }
}
}
