/*
 * Turns pointer drags on this UI element into turret head yaw and gun pitch for the tank passed to
 * Show, and fires the basic weapon every frame while that tank is alive. Pointer down, drag and up
 * are first re-broadcast through the public events, so listeners get them even before Show has set
 * a tank. DragDistance adds up screen-normalized drag movement since the last Show.
 */
using Game.Objects;
using Game.Objects.Tanks;
using Game.Objects.Tanks.DeathManagers;
using UnityEngine;
using UnityEngine.EventSystems;
using Dordevel.Helpers.Events;

namespace Game.UI
{
    public class AimAutoShoot : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        public float DragDistance { get; private set; }

        public readonly UnityEventConcrete<PointerEventData> OnDragEvent = new UnityEventConcrete<PointerEventData>();
        public readonly UnityEventConcrete<PointerEventData> OnPointerDownEvent = new UnityEventConcrete<PointerEventData>();
        public readonly UnityEventConcrete<PointerEventData> OnPointerUpEvent = new UnityEventConcrete<PointerEventData>();

        [SerializeField] private float dragCoef = 1f;
        [SerializeField] private float maxHeadAngle = 35;

        private Tank tank;
        private WeaponController.WeaponInfo weapon;

        /// <summary>
        /// Show must run before dragging or Update does anything, since both check tank. It also
        /// switches the controller's AutoRotateHead off before OnDrag starts writing the head angle
        /// itself.
        /// </summary>
        public void Show(Tank tank, Data.Weapon.Purpose weaponPurpose)
        {
            this.tank = tank;
            tank.WeaponController.AutoRotateHead = false;
            this.weapon = tank.WeaponController.Weapons[weaponPurpose];
            DragDistance = 0;
        }

        public void OnDrag(PointerEventData eventData)
        {
            OnDragEvent.Invoke(eventData);
            
            if (tank != null && tank.IsAlive)
            {
                var delta = eventData.delta;
                // Dividing by screen size makes the delta independent of resolution. For example,
                // a 192-pixel horizontal move on a 1920-wide screen becomes 0.1, which turns the
                // head by 0.1 degree when dragCoef is 1.
                delta.x /= Screen.width;
                delta.y /= Screen.height;
                DragDistance += Mathf.Abs(delta.x) + Mathf.Abs(delta.y);

                // Head yaw is clamped to plus or minus maxHeadAngle, and only its y component is
                // kept. For example, 34 plus a step of 3 gives 37, which is clamped to 35.
                var newHeadAngle = Mathf.Min(Mathf.Max(Default.Utils.NormolizedAngle(tank.DeathManager.Head.localEulerAngles).y + delta.x * dragCoef, -maxHeadAngle), maxHeadAngle);
                tank.DeathManager.Head.localEulerAngles = new Vector3(0, newHeadAngle, 0);
                
                // The y delta is subtracted, so dragging up lowers the x Euler angle. The result
                // is clamped between the y components of the weapon place's MinAngle and MaxAngle.
                var newGunAngle = Mathf.Min(Mathf.Max(Default.Utils.NormolizedAngle(weapon.WeaponObject.transform.localEulerAngles).x - delta.y * dragCoef, weapon.Place.MinAngle.y), weapon.Place.MaxAngle.y);
                weapon.WeaponObject.transform.localEulerAngles = new Vector3(newGunAngle, 0, 0);
            }
        }

        private void Update()
        {
            if (tank != null && tank.IsAlive)
            {
                // Shoot is called once per frame while the tank is alive, whether or not the
                // pointer is down.
                tank.WeaponController.Shoot(Data.Weapon.Purpose.Basic);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            OnPointerDownEvent.Invoke(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            OnPointerUpEvent.Invoke(eventData);
        }
    }
}
