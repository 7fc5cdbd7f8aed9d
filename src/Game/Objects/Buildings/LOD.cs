/*
 * A Destroyable that keeps baseObject hidden until the player tank comes within lodRange, checked
 * once a second. It then dies through the normal Die path, which shows baseObject and unregisters
 * the check.
 */
using Default;
using Dordevel.Helpers.Singletons;
using UnityEngine;

namespace Game.Objects.Buildings
{
public class LOD : Destroyable
{
    [SerializeField] private GameObject baseObject;
    [SerializeField] private float lodRange = 100f;

    private bool lodActive;
    private float lodRangeSqr;
    private Tank tank;

    private void Awake()
    {
        Init();

        baseObject.gameObject.SetActive(false);
        lodActive = true;

        // The check compares squared distances, which avoids a square root. The default of 100
        // gives 10000, so it triggers under 100 units in 3D, not only along z.
        lodRangeSqr = lodRange * lodRange;
        tank = SingletonBehaviour<GameInfo>.Instance.PlayerTank;

        GlobalUpdater.AddListener(GlobalUpdater.UpdaterType.Seconds1000msRealtime, CheckDistance);
    }

    public override void Die(Destroyable from)
    {
        base.Die(from);

        Hide();
    }

    private void Hide()
    {
        baseObject.gameObject.SetActive(true);
        lodActive = false;

        GlobalUpdater.RemoveListener(GlobalUpdater.UpdaterType.Seconds1000msRealtime, CheckDistance);
    }

    private void CheckDistance()
    {
        if (isActive && lodActive)
        {
            if ((transform.position - tank.transform.position).sqrMagnitude < lodRangeSqr)
            {
                Die(null);
            }
        }
    }

    private void OnDestroy()
    {
        if (isActive)
        {
            GlobalUpdater.RemoveListener(GlobalUpdater.UpdaterType.Seconds1000msRealtime, CheckDistance);
        }
    }
}
}
