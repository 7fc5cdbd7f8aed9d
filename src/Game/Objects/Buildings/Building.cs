/*
 * Treats a building as destroyed once fewer than half of its Alive children are still alive, by
 * listening to each child's OnDie. The first time this happens it awards bonusScore (if positive)
 * and records one destroyed building. After that, further deaths are ignored.
 */
using Dordevel.Helpers.Singletons;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Objects.Buildings
{
public class Building : MonoBehaviour
{
    [SerializeField] private int bonusScore;
    
    private bool isAlive;
    private Alive[] parts;


    private void Awake()
    {
        parts = GetComponentsInChildren<Alive>();

        if (parts == null || parts.Length == 0)
        {
            isAlive = false;
        }
        else
        {
            foreach (var part in parts)
            {
                part.OnDie.AddListener(Check);
            }

            isAlive = true;
        }
    }

    private void Check(Destroyable who, Destroyable from)
    {
        if (!isAlive)
            return;

        var aliveCount = 0;
        foreach (var part in parts)
        {
            if (part.IsAlive)
            {
                ++aliveCount;
            }
        }

        // With 5 parts the threshold is 2.5, so the building falls when the third part dies and 2
        // remain.
        if (aliveCount < parts.Length * 0.5f)
        {
            Die();
        }
    }

    private void Die()
    {
        if (!isAlive)
            return;

        if (bonusScore > 0)
            GameInfo.Instance.AddScore(bonusScore, transform.position);

        GameInfo.Instance.AddDestroyed(Destroyable.ObjectType.Building, 1);

        isAlive = false;
    }
}
}
