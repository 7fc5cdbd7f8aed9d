/*
 * Animates an object in and out by sliding it past a screen edge, scaling it to zero or fading a
 * CanvasGroup, with separate styles for showing and hiding. On first use DetectIfScreenOnCanvas
 * picks the transform to animate, and InitAnimations records its shown position, scale and alpha
 * and derives the off-screen positions. Show and Hide stop any running animation, then run
 * coroutines that interpolate from the current value in unscaled time and finish through
 * InstantShow or InstantHide before raising OnShow or OnHide. When the two styles differ and are
 * not both moves, showing also restores the property that only the hide style changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ElementAnimator : MonoBehaviour, IElementAnimator
{
    /// <summary>
    /// Raised synchronously near the start of Show or Hide, after running coroutines are stopped
    /// and before the new animation starts.
    /// </summary>
    public System.Action OnStartShow;
    public System.Action OnStartHide;

    /// <summary>
    /// Raised only once the animation has finished and the final state has been set, or straight
    /// away when the style is None.
    /// </summary>
    public System.Action OnShow { get; set; }
    public System.Action OnHide { get; set; }

    public HideSideType ShowType = HideSideType.MoveTop;
    /// <summary>
    /// Durations in seconds of unscaled time, so the animation still plays while Time.timeScale is
    /// zero.
    /// </summary>
    public float ShowTime = 0.5f;
    public HideSideType HideType = HideSideType.MoveTop;
    public float HideTime = 0.5f;
    /// <summary>
    /// When true, a finished move-hide swaps _startPosition and _hidePosition, so the next show
    /// enters from the side the object left by.
    /// </summary>
    public bool ShowFromHide = false;
    /// <summary>
    /// When false, the coroutines use t itself and there is no easing.
    /// </summary>
    public bool Elastic = true;

    /// <summary>
    /// Only show animations of the move and scale styles use this value, as the jump argument of
    /// EaseOut; hide animations call EaseIn with jump 0. Example with 4: EaseOut(0.5) = 6·0.5 −
    /// 9·0.25 + 4·0.125 = 1.25, a 25% overshoot past the target.
    /// </summary>
    [Tooltip("-2 is EaseInOut, 0 is EaseIn/EaseOut, 4 is BackIn/BackOut with extremum at t/2.")] [Range(-2, 10)]
    public float ElasticJump = 2f;


    /// <summary>
    /// Kept so that any later Show, Hide or Instant call can stop them; Show may store a restoring
    /// animation in _hideCoroutine.
    /// </summary>
    protected Coroutine _showCoroutine;
    protected Coroutine _hideCoroutine;

    /// <summary>
    /// All three positions are anchoredPosition values when the animated transform has a
    /// RectTransform, and world positions otherwise. _hidePosition is where a move-hide ends, and
    /// _startPosition is where a move-show begins and where InstantHide parks the object.
    /// </summary>
    protected Vector3 _showPosition;
    protected Vector3 _hidePosition;
    protected Vector3 _startPosition;
    protected Vector3 _showSize;
    /// <summary>
    /// Captured at init only when one of the styles is Alpha.
    /// </summary>
    protected float _startAlpha;

    /// <summary>
    /// Set only when ShowType or HideType is Alpha, and the Alpha branches rely on it.
    /// </summary>
    protected CanvasGroup _canvasGroup;

    protected bool _active = false;

    /// <summary>
    /// Every public entry point checks this flag, so initialization happens lazily and only once.
    /// </summary>
    protected bool _initialized = false;


    /// <summary>
    /// When true, the Hide callback waits for the hide to finish; when false, it runs as soon as
    /// the hide has started.
    /// </summary>
    private bool _showNextAfterAnimation = false;
    /// <summary>
    /// The transform that is actually animated: either this object or the wrapper created for a
    /// Canvas.
    /// </summary>
    private Transform _screenMovingTransfrom;
    /// <summary>
    /// Null for non-UI objects; it decides whether anchored or world coordinates are used.
    /// </summary>
    private RectTransform _screenMovingRectTransfrom;

    /// <summary>
    /// Initializing here also activates the GameObject, through DetectIfScreenOnCanvas.
    /// </summary>
    public void Init(bool showNextAfterAnim)
    {
        _showNextAfterAnimation = showNextAfterAnim;
        DetectIfScreenOnCanvas();
    }

    public enum HideSideType
    {
        /// <summary>
        /// None means no animation: the state is set instantly.
        /// </summary>
        None,
        MoveTop,
        MoveBottom,
        MoveLeft,
        MoveRight,

        Scale,

        Alpha
    }

    public virtual void Show()
    {
        if (gameObject == null) return;
        // Lazy initialization, which activates the object and captures the current layout as the
        // shown state.
        if (!_initialized) DetectIfScreenOnCanvas();
        gameObject.SetActive(true);
        _active = true;

        // Stopping both coroutines keeps an opposite animation from fighting the new one. The new
        // animation captures the current value, so an interrupted hide reverses smoothly from
        // where it stopped.
        if (_showCoroutine != null) StopCoroutine(_showCoroutine);
        if (_hideCoroutine != null) StopCoroutine(_hideCoroutine);

        OnStartShow?.Invoke();

        // Example: ShowType MoveTop and HideType Alpha. The previous hide faded alpha to 0, so
        // alpha is animated back to _startAlpha while the move plays. Two move styles share one
        // position, so they need no extra animation.
        if (ShowType != HideType && (IsMoveType(ShowType) == false || IsMoveType(HideType) == false))
        {
            switch (HideType)
            {
                case HideSideType.Alpha:
                    _hideCoroutine = StartCoroutine(AlphaCoroutine(_startAlpha, true));
                    break;
                case HideSideType.Scale:
                    _hideCoroutine = StartCoroutine(ScaleCoroutine(_showSize, true));
                    break;
                case HideSideType.MoveBottom:
                case HideSideType.MoveLeft:
                case HideSideType.MoveRight:
                case HideSideType.MoveTop:
                    _hideCoroutine = StartCoroutine(MoveCoroutine(_showPosition, true));
                    break;
            }
        }

        // None and any other value fall to the default, which shows instantly.
        switch (ShowType)
        {
            case HideSideType.Alpha:
                _showCoroutine = StartCoroutine(AlphaCoroutine(_startAlpha, true, () =>
                {
                    InstantShow();
                    OnShow?.Invoke();
                }));
                break;
            case HideSideType.Scale:
                _showCoroutine = StartCoroutine(ScaleCoroutine(_showSize, true, () =>
                {
                    InstantShow();
                    OnShow?.Invoke();
                }));
                break;
            case HideSideType.MoveBottom:
            case HideSideType.MoveLeft:
            case HideSideType.MoveRight:
            case HideSideType.MoveTop:
                _showCoroutine = StartCoroutine(MoveCoroutine(_showPosition, true, () =>
                {
                    InstantShow();
                    OnShow?.Invoke();
                }));
                break;
            default:
                InstantShow();
                OnShow?.Invoke();
                break;
        }
    }

    public virtual void Hide()
    {
        Hide(null);
    }

    public virtual void Hide(System.Action onHideCallback)
    {
        // The callback still runs when the GameObject is missing, so callers waiting on it are not
        // left hanging.
        if (gameObject == null)
        {
            onHideCallback?.Invoke();
            return;
        }

        if (!_initialized) DetectIfScreenOnCanvas();
        _active = false;

        if (_showCoroutine != null) StopCoroutine(_showCoroutine);
        if (_hideCoroutine != null) StopCoroutine(_hideCoroutine);

        OnStartHide?.Invoke();

        // Coroutines cannot run on an inactive object, so an inactive object takes the instant
        // None path.
        switch (gameObject.activeInHierarchy ? HideType : HideSideType.None)
        {
            case HideSideType.Alpha:
                _hideCoroutine = StartCoroutine(AlphaCoroutine(0, false, () =>
                {
                    InstantHide();
                    OnHide?.Invoke();
                    if (_showNextAfterAnimation) onHideCallback?.Invoke();
                }));
                break;
            case HideSideType.Scale:
                _hideCoroutine = StartCoroutine(ScaleCoroutine(Vector3.zero, false, () =>
                {
                    InstantHide();
                    OnHide?.Invoke();
                    if (_showNextAfterAnimation) onHideCallback?.Invoke();
                }));
                break;
            case HideSideType.MoveBottom:
            case HideSideType.MoveLeft:
            case HideSideType.MoveRight:
            case HideSideType.MoveTop:
                _hideCoroutine = StartCoroutine(MoveCoroutine(_hidePosition, false, () =>
                {
                    // Runs only after the swap in MoveCoroutine has been skipped.
                    if (!ShowFromHide) _screenMovingTransfrom.position = _startPosition;
                    InstantHide();
                    OnHide?.Invoke();
                    if (_showNextAfterAnimation) onHideCallback?.Invoke();
                }));
                break;
            default:
                InstantHide();
                OnHide?.Invoke();
                if (_showNextAfterAnimation) onHideCallback?.Invoke();
                break;
        }

        // When the callback is not meant to wait, it runs here, in the same call, while the hide
        // animation is still in progress.
        if (!_showNextAfterAnimation) onHideCallback?.Invoke();
    }

    private void DetectIfScreenOnCanvas()
    {
        if (_initialized) return;
        // Activated first so the layout and components below can be read.
        gameObject.SetActive(true);

        //Wrap this object in other object to use anchoring by Canvas
        if (GetComponent<Canvas>() != null)
        {
            // Children are collected before any reparenting, because moving them while enumerating
            // transform would change the child list being iterated.
            List<Transform> currentChildren = new List<Transform>();

            foreach (Transform child in transform)
            {
                currentChildren.Add(child);
            }

            GameObject gmObj = new GameObject("MovingObject");
            RectTransform rect = gmObj.AddComponent<RectTransform>();

            rect.SetParent(transform);

            // Anchors 0..1 with zero offsets make the wrapper fill this object's rect, centred and
            // at unit scale, so it can be moved without moving the Canvas itself.
            rect.anchorMax = Vector2.one;
            rect.anchorMin = Vector2.zero;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            rect.sizeDelta = Vector2.zero;
            rect.pivot = Vector2.one / 2;
            rect.anchoredPosition = Vector2.zero;
            rect.localScale = Vector3.one;

            for (int i = 0; i < currentChildren.Count; i++)
            {
                // worldPositionStays false keeps each child's local layout; because the wrapper
                // matches the parent rect, the children look unchanged.
                currentChildren[i].SetParent(rect, false);
            }

            // Forces a layout pass, so the wrapper's rect size is current before InitAnimations
            // reads it.
            Canvas.ForceUpdateCanvases();

            _screenMovingTransfrom = rect;
        }
        else
        {
            _screenMovingTransfrom = transform;
        }

        InitAnimations();

        _initialized = true;
    }

    private void InitAnimations()
    {
        _screenMovingRectTransfrom = _screenMovingTransfrom.GetComponent<RectTransform>();
        // GetComponentInParent also searches this transform itself; the scaler's RectTransform
        // supplies the canvas size used for the edge positions.
        var scaler = _screenMovingTransfrom.GetComponentInParent<CanvasScaler>();

        if (_screenMovingRectTransfrom != null)
        {
            _showPosition = _screenMovingRectTransfrom.anchoredPosition;
        }
        else
        {
            _showPosition = _screenMovingTransfrom.position;
        }

        // Both positions start as copies of the shown position, so the axis a move does not touch
        // keeps its shown value.
        _hidePosition = _showPosition;
        _startPosition = _showPosition;
        _showSize = _screenMovingTransfrom.localScale;

        RectTransform canvsRectTransfrom = null;
        if (scaler != null)
        {
            canvsRectTransfrom = scaler.GetComponent<RectTransform>();
        }

        // The hide target comes from HideType and the show start from ShowType. Example: ShowType
        // MoveLeft with a rect 400 wide gives a start x of −400, with y unchanged.
        _hidePosition = PositionByHideSide(canvsRectTransfrom, _screenMovingRectTransfrom, _hidePosition, HideType);
        _startPosition = PositionByHideSide(canvsRectTransfrom, _screenMovingRectTransfrom, _startPosition, ShowType);
    }

    private Vector3 PositionByHideSide(RectTransform canvasRectTransform, RectTransform myTransform, Vector3 showPosition, HideSideType type)
    {
        Vector3 startPosition = showPosition;

        switch (type)
        {
            case HideSideType.MoveTop:
                // Without a canvas rect or an own rect, the object is pushed 1.2 screen heights
                // away in camera pixels, e.g. 1080 → 1296.
                if (canvasRectTransform == null || myTransform == null)
                {
                    startPosition.y = Camera.main.pixelHeight * 1.2f;
                }
                else
                {
                    // Example: canvas sizeDelta.y 1920 and element height 300 give y = 2220.
                    startPosition.y = canvasRectTransform.sizeDelta.y + myTransform.rect.height;
                }
                break;
            case HideSideType.MoveBottom:
                if (canvasRectTransform == null || myTransform == null)
                {
                    startPosition.y = -Camera.main.pixelHeight * 1.2f;
                }
                else
                {
                    // Only the element's own height is used, e.g. 300 → −300.
                    startPosition.y = -myTransform.rect.height;
                }
                break;
            case HideSideType.MoveLeft:
                if (canvasRectTransform == null || myTransform == null)
                {
                    startPosition.x = -Camera.main.pixelWidth * 1.2f;
                }
                else
                {
                    startPosition.x = -myTransform.rect.width;
                }
                break;
            case HideSideType.MoveRight:
                if (canvasRectTransform == null || myTransform == null)
                {
                    startPosition.x = Camera.main.pixelWidth * 1.2f;
                }
                else
                {
                    startPosition.x = canvasRectTransform.sizeDelta.x + myTransform.rect.width;
                }
                break;
            case HideSideType.Alpha:
                // A side effect for the Alpha style: an existing CanvasGroup is reused or one is
                // added, and its current alpha becomes the shown alpha.
                _canvasGroup = GetComponent<CanvasGroup>();
                if (_canvasGroup == null) _canvasGroup = gameObject.AddComponent<CanvasGroup>();
                _startAlpha = _canvasGroup.alpha;
                break;
        }

        return startPosition;
    }

    private bool IsMoveType(HideSideType type)
    {
        return type == HideSideType.MoveBottom ||
               type == HideSideType.MoveLeft ||
               type == HideSideType.MoveRight ||
               type == HideSideType.MoveTop;
    }

    public void InstantShow()
    {
        if (gameObject == null) return;
        if (!_initialized) DetectIfScreenOnCanvas();
        gameObject.SetActive(true);
        _active = true;

        if (_showCoroutine != null) StopCoroutine(_showCoroutine);
        if (_hideCoroutine != null) StopCoroutine(_hideCoroutine);

        // The default branch covers None and all move styles, placing the object at the shown
        // position.
        switch (ShowType)
        {
            case HideSideType.Scale:
                _screenMovingTransfrom.localScale = _showSize;
                break;
            case HideSideType.Alpha:
                _canvasGroup.alpha = _startAlpha;
                break;
            default:
                if (_screenMovingRectTransfrom != null)
                    _screenMovingRectTransfrom.anchoredPosition = _showPosition;
                else
                    _screenMovingTransfrom.position = _showPosition;
                break;
        }

        // Same rule as in Show: restore the property that only the hide style changes.
        if (ShowType != HideType && (IsMoveType(ShowType) == false || IsMoveType(HideType) == false))
        {
            switch (HideType)
            {
                case HideSideType.Scale:
                    _screenMovingTransfrom.localScale = _showSize;
                    break;
                case HideSideType.Alpha:
                    _canvasGroup.alpha = _startAlpha;
                    break;
                default:
                    if (_screenMovingRectTransfrom != null)
                        _screenMovingRectTransfrom.anchoredPosition = _showPosition;
                    else
                        _screenMovingTransfrom.position = _showPosition;
                    break;
            }
        }
    }

    public void InstantHide()
    {
        if (gameObject == null) return;
        if (!_initialized) DetectIfScreenOnCanvas();
        _active = false;

        if (_showCoroutine != null) StopCoroutine(_showCoroutine);
        if (_hideCoroutine != null) StopCoroutine(_hideCoroutine);

        // The show style's property is put into its hidden state, so a later Show animates from
        // there, e.g. Scale starts from zero.
        switch (ShowType)
        {
            case HideSideType.Scale:
                _screenMovingTransfrom.localScale = Vector3.zero;
                break;
            case HideSideType.Alpha:
                _canvasGroup.alpha = 0;
                break;
            default:
                if (_screenMovingRectTransfrom != null)
                    _screenMovingRectTransfrom.anchoredPosition = _startPosition;
                else
                    _screenMovingTransfrom.position = _startPosition;
                break;
        }

        // The hide style's property is reset to its shown value, so only the show style's property
        // is left in the hidden state.
        if (ShowType != HideType && (IsMoveType(ShowType) == false || IsMoveType(HideType) == false))
        {
            switch (HideType)
            {
                case HideSideType.Scale:
                    _screenMovingTransfrom.localScale = _showSize;
                    break;
                case HideSideType.Alpha:
                    _canvasGroup.alpha = _startAlpha;
                    break;
                default:
                    if (_screenMovingRectTransfrom != null)
                        _screenMovingRectTransfrom.anchoredPosition = _showPosition;
                    else
                        _screenMovingTransfrom.position = _showPosition;
                    break;
            }
        }

        // Deactivating also ends any coroutines on this object.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Values must be in the same space as _showPosition. This overload makes the show start where
    /// the hide ends. A call made before initialization is overwritten, because InitAnimations
    /// recomputes all three positions.
    /// </summary>
    public void SetShowHidePosition(Vector3 showPosition, Vector3 hidePosition)
    {
        _showPosition = showPosition;
        _hidePosition = hidePosition;
        _startPosition = hidePosition;
    }

    public void SetShowHidePosition(Vector3 showPosition, Vector3 startPosition, Vector3 hidePosition)
    {
        _showPosition = showPosition;
        _hidePosition = hidePosition;
        _startPosition = startPosition;
    }

    /// <summary>
    /// Returns 0 at t=0 and 1 at t=1 for any jump; jump 0 gives t².
    /// </summary>
    private static float EaseIn(float t, float jump = 0)
    {
        var t2 = t * t;
        var t3 = t2 * t;

        return (1f - jump) * t2 + jump * t3;
    }

    /// <summary>
    /// Also runs from 0 to 1. Jump 0 gives 2t − t², −2 gives the smoothstep 3t² − 2t³, and 4 gives
    /// 6t − 9t² + 4t³, whose slope is zero at t=0.5.
    /// </summary>
    private static float EaseOut(float t, float jump = 0)
    {
        var t2 = t * t;
        var t3 = t2 * t;

        return (2f + jump) * t - (1f + 2f * jump) * t2 + jump * t3;
    }

    private IEnumerator MoveCoroutine(Vector3 position, bool show, System.Action onEnd = null)
    {
        // The animation starts from the current position, so an interrupted animation continues
        // without a jump.
        Vector3 initialPosition = _screenMovingRectTransfrom
            ? (Vector3) _screenMovingRectTransfrom.anchoredPosition
            : _screenMovingTransfrom.position;

        float undilatedDeltaTime = 1f;
        float animTime = show ? ShowTime : HideTime;
        // t advances each frame by unscaledDeltaTime / animTime. Example: HideTime 0.5 at 60 fps
        // gives about 0.033 per frame, roughly 30 frames.
        var deltaTimeRatio = undilatedDeltaTime / animTime;

        for (var t = 0f; t < 1f; t += Time.unscaledDeltaTime * deltaTimeRatio)
        {
            var multiplierT = Elastic ? show ? EaseOut(t, ElasticJump) : EaseIn(t) : t;


            if (_screenMovingRectTransfrom)
            {
                // LerpUnclamped lets eased values above 1 overshoot the target.
                _screenMovingRectTransfrom.anchoredPosition =
                    Vector3.LerpUnclamped(initialPosition, position, multiplierT);
            }
            else
            {
                _screenMovingTransfrom.position = Vector3.LerpUnclamped(initialPosition, position, multiplierT);
            }

            yield return null;
        }

        // The loop exits once t ≥ 1 without drawing that frame, so the position snaps exactly to
        // the target.
        if (_screenMovingRectTransfrom)
        {
            _screenMovingRectTransfrom.anchoredPosition = position;
        }
        else
        {
            _screenMovingTransfrom.position = position;
        }

        if (!show && ShowFromHide)
        {
            var startPosition = _startPosition;
            _startPosition = _hidePosition;
            _hidePosition = startPosition;
        }

        onEnd?.Invoke();
    }

    private IEnumerator AlphaCoroutine(float alpha, bool show, System.Action onEnd = null)
    {
        // Fades linearly in unscaled time. Example: 1 → 0 with HideTime 0.5 gives a speed of −2
        // per second, about 0.033 per frame at 60 fps. When alpha is already at the target,
        // distance is 0 and onEnd runs before StartCoroutine returns.
        float distance = Mathf.Abs(alpha - _canvasGroup.alpha);
        float speed = (alpha - _canvasGroup.alpha) / (show ? ShowTime : HideTime);

        while (distance > 0)
        {
            float deltaVal = speed * Time.unscaledDeltaTime;
            distance -= Mathf.Abs(deltaVal);

            // The step that would reach or pass the target sets the exact value instead.
            if (distance > 0)
            {
                _canvasGroup.alpha += deltaVal;
            }
            else
            {
                _canvasGroup.alpha = alpha;
            }

            yield return null;
        }

        onEnd?.Invoke();
    }

    private IEnumerator ScaleCoroutine(Vector3 scale, bool show, System.Action onEnd = null)
    {
        // Uses the same timing and easing as MoveCoroutine; hiding scales to Vector3.zero and the
        // end snaps to the exact scale.
        var initialScale = _screenMovingTransfrom.localScale;

        float undilatedDeltaTime = 1f;
        float animTime = show ? ShowTime : HideTime;
        var deltaTimeRatio = undilatedDeltaTime / animTime;

        for (var t = 0f; t < 1f; t += Time.unscaledDeltaTime * deltaTimeRatio)
        {
            var multiplierT = Elastic ? show ? EaseOut(t, ElasticJump) : EaseIn(t) : t;
            _screenMovingTransfrom.localScale = Vector3.LerpUnclamped(initialScale, scale, multiplierT);
            yield return null;
        }

        _screenMovingTransfrom.localScale = scale;

        onEnd?.Invoke();
    }
}
