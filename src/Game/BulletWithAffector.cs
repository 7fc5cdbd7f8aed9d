/*
 * After a successful base hit, creates an affector under the struck target and initializes it with
 * the weapon and sender.
 */
using UnityEngine;
using Game.Objects;
using Game.Objects.Affectors;

namespace Game
{
public class BulletWithAffector: BulletBase
{
	[SerializeField] Affector affectorPrefab;

	protected override bool Hit(Destroyable target, Vector3 point)
    {
        bool hit = base.Hit(target, point);

        // base.Hit returns true only with a non-null target, so target is never null here.
        if (hit) {
            Instantiate(affectorPrefab, target.transform).Init(target, @params.Weapon, @params.Sender);
		}

        return hit;
    }
}
}
