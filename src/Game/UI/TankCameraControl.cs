/*
 * Follows the tank with a three-level transform rig. CameraTransform tracks the tank's rotate
 * point in position and rotation, CameraRotation beneath it gets its pitch rewritten every frame,
 * and CurrentCamera beneath that holds the tank's camera offset and carries Camera.main. Init
 * builds the rig and must run before Update does anything. Each frame Update picks the follow
 * point, eases toward it, slerps the rig's rotation with an up vector that flips when the tank is
 * upside down, and then sets the pitch. Drag handlers only record a drag vector and usage flags,
 * while ZoomAction tweens the field of view and reparents the camera between rig levels.
 */
using Game.Objects;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.UI
{
    public class TankCameraControl : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        private const float _AUTOFOLLOWSPEED = 30.000002f;
        private const float _RETURN_DELAY = 1.5f;
        private const int _DRAGMASSCOUNT = 5; //количество хранящихся перетягиваний для усреднения при перетягивании пальцем

        /// <summary>
        /// Scales drags into the drag vector. For example, a 10-pixel move on a 1000-wide screen
        /// becomes 3.
        /// </summary>
        public float SensetiveInputKoef = 300f;
        public AnimationCurve SensetiveCurva;
        public bool AutoTargetDisable = false;
        private float DragIncrementKoef = 0;
        /// <summary>
        /// The pitch ClampCameraRotate writes when the camera is not looking downward.
        /// </summary>
        public float MAX_X = 25;
        public float MIN_X = -30;
        public float AUTO_TARGET_ANGLE = 10;
        public float MAX_DRAG_SPEED = 20;
        private const float _CAMERABASEZOOM = 60f; //угол обзора камеры в обычном режиме
        /// <summary>
        /// Maps CameraZoom to a fraction of the 60-degree base field of view.
        /// </summary>
        public AnimationCurve ZoomCurva;
        public AnimationCurve TestCurve;

        private bool zoomIsActive;
        private bool _lockReturn = false; //блокировка возвращения камеры в нормальное положение после того, как ее отвели от изначального положения(используется для прицеливания)

        private Transform _cameraTransform;
        private Transform _cameraRotation;
        private Transform _currentCamera;
        private Camera _camera;
        private Tank _tank;
        private Transform _followTarget;//объект, за которым следит камера

        private Vector3 _followSpeed;//суммарная скорость следования за целью (требуется для устранения тряски)
        private Vector3 _cameraBasePosition; //дефолтное положение камеры, используется для проверок столкновений
        private float _cameraDistance; //расстояние до игрока в обычном режиме
        private Vector3 _lastDragSpeed; //скорость двигания при перетягивании  
        private int _dragMassIter = 0;  //индекс в массиве перетягиваний
        private float _dragMassSumm = 0;    //сумма треугиваний пальцем
        private float[] _dragMass = new float[_DRAGMASSCOUNT];//массив хранящий храние треугивания для усреднения
        private Vector3 _currentDragVector;//текущее перетягивание
        private float _dragKoef;//коэффициент скорости перетягивания
        private bool _dragged;   //перетягивание пальцем
        private Vector2 _pointerPosition;//позиция тача

        private Touch _currentTouch;
        private Vector3 _followPosition;    //позиция целевого объекта
        private float _freezAngle;
        private float _cameraZoom;//множитель зума
        private float _returnTimer;//таймиер отвода камеры
        private bool _lockAutoTarget; //вывод автоприцеливания из игры

        #region Properties

        public float CameraZoom
        {
            get
            {
                return _cameraZoom;
            }
            set
            {
                _cameraZoom = value;
                // The setter touches _camera, so it only works after Init. For example, a curve
                // value of 0.5 gives a 30-degree field of view.
                _camera.fieldOfView = ZoomCurva.Evaluate(_cameraZoom) * _CAMERABASEZOOM;
            }
        }

        public bool ZoomIsActive
        {
            get
            {
                return zoomIsActive;
            }
            private set
            {
                zoomIsActive = value;
                // onZoomChange may be null, since FightUI passes null.
                onZoomChange?.Invoke(value);
            }
        }

        public Transform CameraTransform
        {
            get
            {
                return _currentCamera;
            }
        }

        public Transform CameraRotate
        {
            get
            {
                return _cameraRotation;
            }
        }

        public Vector3 forward
        {
            get
            {
                return _currentCamera.forward;
            }
        }

        /// <summary>
        /// Raycasts along the camera's forward against layer mask 1 (the Default layer) up to
        /// CAMERA_TARGET_DISTANCE. It returns the hit point, or the far point when nothing is hit.
        /// </summary>
        public Vector3 targetPoint
        {
            get
            {
                RaycastHit hit;
                float distance = Data.Constants.CAMERA_TARGET_DISTANCE;
                if (Physics.Raycast(_currentCamera.position, _currentCamera.forward, out hit, distance, 1))
                    distance = hit.distance;
                return _currentCamera.position + _currentCamera.forward * distance;
            }
        }

        public bool LockReturn
        {
            get
            {
                return _lockReturn;
            }

            set
            {
                _lockReturn = value;
                if (_lockReturn)
                {
                    // Setting true restarts the timer at 1.5 seconds; setting false leaves it
                    // unchanged.
                    _returnTimer = _RETURN_DELAY;
                }
            }
        }

        public Camera Camera
        {
            get
            {
                return _camera;
            }
        }

        /// <summary>
        /// True between OnBeginDrag and OnEndDrag.
        /// </summary>
        public bool isUse { get; private set; }

        /// <summary>
        /// Set by CorrectCameraByShootingButton and cleared by Init.
        /// </summary>
        public bool OneFrameUse { get; private set; } = false;

        #endregion

        #region Public Method
        private Vector3 _targetUp;
        private bool _initialized;
        private Sequence _zoomSequence;
        private Action<bool> onZoomChange;
        private float _targetMiss;
        private bool _targetIsUp;

        public void Init(Tank tank, Action<bool> onZoomChange)
        {
            this.onZoomChange = onZoomChange;

            this._tank = tank;
            _followTarget = _tank.CameraRotatePoint;
            // The rig is built as CameraTransform, then CameraRotation, then CurrentCamera, each
            // parented to the one before.
            _cameraTransform = new GameObject("CameraTransform").transform;
            _cameraRotation = new GameObject("CameraRotation").transform;
            _cameraRotation.SetParent(_cameraTransform);
            _cameraRotation.localEulerAngles = Vector3.zero;
            _cameraRotation.localPosition = Vector3.zero;


            _currentCamera = new GameObject("CurrentCamera").transform;
            _currentCamera.SetParent(_cameraRotation);
            _camera = Camera.main;

            // Zeroing the local pose makes the main camera sit exactly on CurrentCamera.
            _camera.transform.SetParent(_currentCamera);
            _camera.transform.localPosition = Vector3.zero;
            _camera.transform.localEulerAngles = Vector3.zero;
            _followSpeed = Vector3.zero;
            _cameraTransform.position = _followTarget.position;
            _cameraTransform.eulerAngles = _followTarget.eulerAngles;
            // CurrentCamera is placed at the tank's CameraPosition in world space. Its resulting
            // local position becomes the base offset, and the offset's length becomes the normal
            // distance.
            _currentCamera.position = _tank.CameraPosition.transform.position;
            _currentCamera.eulerAngles = _tank.CameraPosition.transform.eulerAngles;
            _cameraBasePosition = _currentCamera.transform.localPosition;
            _cameraDistance = _cameraBasePosition.magnitude;
            _returnTimer = 0;
            _targetMiss = 0;
            isUse = false;
            OneFrameUse = false;
            _freezAngle = MAX_X;
            _camera.farClipPlane = 900;
            if (_zoomSequence != null)
            {
                _zoomSequence.Kill();
            }
            ZoomIsActive = false;
            DragIncrementKoef = 0;
            _lockAutoTarget = true;
            // Clears the auto-target lock one second after Init.
            DOVirtual.DelayedCall(1f, () => { _lockAutoTarget = false; });
            // Assumes the tank starts upright; FollowRotation flips this flag with hysteresis.
            _targetIsUp = true;

            _initialized = true;
        }

        private void Update()
        {
            if (!_initialized)
                return;
            _followPosition = _followTarget.position;

            // When the rotate point's up axis points below the horizon, the follow point moves
            // twice its local height against that axis. For example, a local y of 1.5 shifts it 3
            // units back upward in the world.
            if (Vector3.Dot(_followTarget.up, Vector3.up) < 0)
            {
                _followPosition -= _followTarget.up * _followTarget.localPosition.y * 2f;
            }

            FollowPosition();
            FollowRotation();
            ClampCameraRotate();

        }

        private void FollowPosition()
        {
            // A damped step, counted per frame: speed is the mean of the previous speed and the
            // remaining gap. From rest with a 4-unit gap, the steps are 2, 2, then 1, overshooting
            // by 1 before settling.
            _followSpeed = _followSpeed / 2 + (_followPosition - _cameraTransform.position) / 2;
            _cameraTransform.position = _cameraTransform.position + _followSpeed;
        }

        private void FollowRotation()
        {
            Vector3 targetForward = _cameraRotation.forward;
            Vector3 targetUp = _followTarget.up;
            float up = Vector3.Dot(_followTarget.up, Vector3.up);
            // Hysteresis means the flag only flips below -0.1 or above 0.1, so a tank lying near
            // sideways does not flip the camera every frame.
            if (_targetIsUp)
            {
                if (up < -0.1f)
                    _targetIsUp = false;
            }
            else
            {
                if (up > 0.1f)
                    _targetIsUp = true;
            }

            if (!_targetIsUp)
            {
                targetUp = targetUp * -1;
            }

            // The slerp factor is 10 (20 when zoomed) times 1.5 times unscaled frame time, so 0.25
            // or 0.5 at 60 fps, unaffected by time scale.
            _cameraTransform.rotation = Quaternion.Slerp(_cameraTransform.rotation, Quaternion.LookRotation(_followTarget.forward, targetUp), (ZoomIsActive ? 20f : 10f) * _RETURN_DELAY * Time.unscaledDeltaTime);
            if (ZoomIsActive)
            {
                // While zoomed, the camera itself turns toward the tank's BinocularsTransform
                // forward.
                _camera.transform.rotation = Quaternion.Slerp(_camera.transform.rotation, Quaternion.LookRotation(_tank.BinocularsTransform.forward, targetUp), 15f * Time.unscaledDeltaTime);
            }
        }

        /// <summary>
        /// Snaps the rig back onto the rotate point and restores zoom 1 with the camera back under
        /// CurrentCamera.
        /// </summary>
        public void Reset()
        {
            if (_zoomSequence != null)
            {
                _zoomSequence.Kill();
            }
            _followSpeed = Vector3.zero;
            _cameraTransform.position = _followTarget.position;
            _cameraTransform.rotation = Quaternion.LookRotation(_followTarget.forward, _followTarget.up);
            CameraZoom = 1;
            _camera.transform.parent = _currentCamera;
            _camera.transform.localPosition = Vector3.zero;
            _camera.transform.localEulerAngles = Vector3.zero;
            ZoomIsActive = false;
            // Uses the CameraTransform up vector set a few lines above.
            _cameraRotation.rotation = Quaternion.LookRotation(_followTarget.forward, _cameraTransform.up);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            isUse = true;
            LockReturn = true;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            isUse = false;
            LockReturn = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Vertical drag goes to x with its sign inverted, and horizontal drag goes to y. Both
            // are divided by screen width so the axes share one scale. For example, a delta of
            // (10, 20) on a 1000-wide screen gives (-6, 3, 0).
            _currentDragVector = new Vector3(-eventData.delta.y, eventData.delta.x, 0) / Screen.width * SensetiveInputKoef;
            _dragged = true;
        }

        public Vector3 CameraDragVector => _currentDragVector;

        private void CollisionCheck()
        {
            RaycastHit hit;
            if (Physics.SphereCast(_followPosition, 0.1f, _currentCamera.position - _followPosition, out hit, _cameraDistance, 1))
            {
                _currentCamera.localPosition = _cameraBasePosition * (hit.distance / _cameraDistance);
            }
            else
            {
                _currentCamera.localPosition = _cameraBasePosition;
            }
        }

        /// <summary>
        /// Overrides any pitch every frame. When the camera looks downward, the pitch drops by half
        /// the downward angle, so with MAX_X 25 a camera 10 degrees below the horizon gets 20.
        /// </summary>
        private void ClampCameraRotate()
        {
            Vector3 angl = _cameraRotation.localEulerAngles;
            Vector3 target = _currentCamera.forward;
            if (target.y < 0)
            {
                target.y = 0;
                float freezDistance = Vector3.Angle(_currentCamera.forward, target);
                _freezAngle = MAX_X - freezDistance / 2;
            }
            else
            {
                _freezAngle = MAX_X;
            }
            angl.x = _freezAngle;
            _cameraRotation.localEulerAngles = angl;
        }

        /// <summary>
        /// The same raycast as targetPoint, but for any transform.
        /// </summary>
        public static Vector3 GetTargetPoint(Transform targetingTransform)
        {
            RaycastHit hit;
            float distance = Data.Constants.CAMERA_TARGET_DISTANCE;
            if (Physics.Raycast(targetingTransform.position, targetingTransform.forward, out hit, distance, 1))
                distance = hit.distance;
            return targetingTransform.position + targetingTransform.forward * distance;
        }

        #endregion Public Method

        /// <summary>
        /// Uses the same mapping as OnDrag and also flags OneFrameUse.
        /// </summary>
        public void CorrectCameraByShootingButton(Vector2 correction)
        {
            _currentDragVector = new Vector3(-correction.y, correction.x, 0) / Screen.width * SensetiveInputKoef;
            _dragged = true;
            OneFrameUse = true;
        }

        public void ZoomAction()
        {
            // Killing the previous sequence keeps two tweens from driving CameraZoom at once.
            if (_zoomSequence != null)
            {
                _zoomSequence.Kill();
            }

            if (ZoomIsActive)
            {
                // The duration is half the remaining zoom distance, so zooming out from 2 takes
                // 0.5 seconds.
                float zoomTime = (CameraZoom - 1) / 2;
                _zoomSequence = DOTween.Sequence();
                _zoomSequence.Append(DOTween.To(() => CameraZoom, x => CameraZoom = x, 1, zoomTime));
                // Setting parent keeps the world pose, so the camera eases from its current offset
                // back to CurrentCamera's origin.
                _camera.transform.parent = _currentCamera;
                _zoomSequence.Join(_camera.transform.DOLocalMove(Vector3.zero, zoomTime));
                _zoomSequence.Join(_camera.transform.DOLocalRotate(Vector3.zero, zoomTime));
            }
            else
            {
                float zoomTime = (Data.Constants.MAX_CAMERA_ZOOM - CameraZoom) / 2;
                _zoomSequence = DOTween.Sequence();
                _zoomSequence.Append(DOTween.To(() => CameraZoom, x => CameraZoom = x, Data.Constants.MAX_CAMERA_ZOOM, zoomTime));
                // When zooming in, the camera moves to the CameraRotation pivot. No rotation tween
                // is needed because FollowRotation steers it toward the binoculars while zoomed.
                _camera.transform.parent = _cameraRotation;
                _zoomSequence.Join(_camera.transform.DOLocalMove(Vector3.zero, zoomTime));
            }
            // The flag flips as the tween starts, so FollowRotation uses the zoomed behaviour
            // during the tween, and onZoomChange is notified.
            ZoomIsActive = !ZoomIsActive;
        }
    }
}
