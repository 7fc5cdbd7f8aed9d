/*
 * Shows the tank's basic-weapon ammo count. Whenever the count rises, a "+N" label fades in, then
 * fades out while sliding onto the count text. Create instantiates the prefab from Resources. Init
 * must follow, because it records the gain label's start position and transparent start color and
 * subscribes Refresh to ammo changes. lastAmmo carries the previous count between Refresh calls.
 */
using System;
using Game.Objects;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Game.Objects.Tanks;

namespace Game.UI
{
    public class AmmoCounter : MonoBehaviour
    {
        [SerializeField] private Text count;
        [SerializeField] private Text gain;

        private Tank tank;

        private int lastAmmo;
        private Vector3 gainStartPosition;
        private Sequence gainAnimation;
        private Color gainStartColor;

        /// <summary>
        /// The type's full name with dots replaced, so Game.UI.AmmoCounter loads from
        /// Game/UI/AmmoCounter.
        /// </summary>
        public static string AssetPath => typeof(AmmoCounter).ToString().Replace('.', '/');

        public static AmmoCounter Create()
        {
            return Instantiate(Resources.Load<AmmoCounter>(AssetPath));
        }

        public void Init(Tank tank)
        {
            this.tank = tank;
            lastAmmo = tank.WeaponController.GetAmmo(Data.Weapon.Purpose.Basic);
            Refresh(Data.Weapon.Purpose.Basic, lastAmmo);
            tank.WeaponController.OnAmmoChange.AddListener(Refresh);
            gainStartPosition = gain.transform.position;
            gain.gameObject.SetActive(false);
            gainStartColor = gain.color;
            // Alpha is zeroed so each popup starts invisible and fades in.
            gainStartColor.a = 0;
        }

        private void Refresh(Data.Weapon.Purpose purpose, int ammo)
        {
            count.text = ammo.ToString();

            // Only increases animate. For example, going from 5 to 8 shows "+3", while a drop to 7
            // just updates the count.
            if (ammo > lastAmmo)
            {
                gain.text = $"+{ammo - lastAmmo}";
                gain.transform.position = gainStartPosition;
                gain.color = gainStartColor;
                gain.gameObject.SetActive(true);

                // Killing the running sequence lets a new gain restart from the start position
                // instead of two tweens driving the same label.
                if (gainAnimation != null)
                {
                    gainAnimation.Kill();
                }
                gainAnimation = DOTween.Sequence();
                gainAnimation.Append(gain.DOFade(1, 0.1f));
                gainAnimation.Append(gain.DOFade(0, 3f));
                // Join runs the 3-second move alongside the 3-second fade-out, so the label
                // reaches the count as it vanishes.
                gainAnimation.Join(gain.transform.DOMove(count.transform.position, 3));
            }

            lastAmmo = ammo;
        }
    }
}
