/*
 * Touch area for firing. Init turns on automatic turret rotation, and each release raycasts under
 * the pointer and tells the tank to aim and shoot at the point found.
 */
using Data.PlayerInfo;
using Game.Objects;
using UnityEngine;
using UnityEngine.EventSystems;
using Dordevel.Helpers.Extensions;

namespace Game.UI
{
    public class ShootControll : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private bool pressed;

        private Tank tank;

        public void Init(Tank tank)
        {
            this.tank = tank;
            tank.WeaponController.AutoRotateHead = true;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            pressed = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Vector3 targetPoint;

            Ray ray = Camera.main.ScreenPointToRay(eventData.position);
            // Casts up to 1000 units against layer mask 1, which is layer 0 only.
            if (Physics.Raycast(ray, out var hit, 1000, 1))
            {
                targetPoint = hit.point;
            }
            else
            {
                // On a miss the tank still fires, at the point 1000 units along the ray.
                targetPoint = ray.origin + ray.direction * 1000;
            }

            tank.WeaponController.AimAndShoot(targetPoint);

            pressed = false;
        }
    }
}
