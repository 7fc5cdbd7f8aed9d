/*
 * Keeps static pools of bullets keyed by BulletsType, each built from the BulletBase children of a
 * configured container. Init finds the controller or loads it, builds the pools, then initializes
 * and hides every pooled bullet. Launch takes the pool's nextInactive bullet and launches it,
 * returning null for a type with no pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dordevel.Helpers.Extensions;

namespace Game
{
public class BulletController : MonoBehaviour
{
	[SerializeField]
	private Transform particlesContainer;

	[SerializeField]
	private Bullet[] bullets;

	public static void Hide() {
		if(items == null) {
			return;
		}

		foreach (var el in items.Values) {
			foreach (var bullet in el.list) {
				bullet.Hide();
			}
		}
	}

	public enum BulletsType
	{
		Bullet,
	}

	[System.Serializable]
	class Bullet
	{
		public BulletsType type;
		public Transform container;
	}


	static BulletController instance;

	/// <summary>
	/// Static, so the pools outlive a destroyed controller. OnDestroy only clears instance, and the
	/// next Init replaces each type's entry.
	/// </summary>
	private static readonly Dictionary<BulletsType, ListIteratorBehaivor<BulletBase>> items = new Dictionary<BulletsType, ListIteratorBehaivor<BulletBase>>();

	public static void Init()
	{
		if (instance == null) {

			instance = FindObjectOfType<BulletController>();
			if (instance == null) {
				instance = Instantiate(Resources.Load<BulletController>("Game/BulletController"));
				DontDestroyOnLoad(instance.gameObject);
			}

			for (int i = 0; i < instance.bullets.Length; i++) {
				var bullet = instance.bullets[i];

				var ch = bullet.container.GetComponentsInChildren<BulletBase>().ToList();
				instance.transform.GetChildOrClone(29, ref ch);

				var item = new ListIteratorBehaivor<BulletBase>(ch);
				if (items.ContainsKey(bullet.type)) {
					items[bullet.type] = item;
				} else {
					items.Add(bullet.type, item);
				}
			}

		}

		// Runs on every Init call, not only the first, so calling Init again re-initializes and
		// hides all pooled bullets.
		foreach (var el in items.Values) {
			foreach (var bullet in el.list) {

				bullet.Init(instance, instance.particlesContainer);

				bullet.Hide();
			}
		}
	}

	public static BulletBase Launch(BulletsType type, BulletBase.BulletParams bulletParams)
	{
		if (items == null || !items.ContainsKey(type)) {
			return null;
		}

		var item = items[type].nextInactive;
		// Launch resets the chosen bullet's timers and IsActive before placing it.
		item.Launch(bulletParams);

		return item;
	}

	private void OnDestroy() {
		instance = null;
	}
}
}
