using System.Collections.Generic;
using UnityEngine;

namespace Dordevel.Helpers.Extensions
{
    public static class TransformExtensions
    {
        // Fills the pool up to count: first with the parent's own children (inactive ones too), then with clones of the first item beside it.
        public static void GetChildOrClone<T>(this Transform parent, int count, ref List<T> list) where T : Component
        {
            for (var i = 0; i < parent.childCount && list.Count < count; i++)
            {
                var item = parent.GetChild(i).GetComponent<T>();
                if (item != null && !list.Contains(item))
                {
                    list.Add(item);
                }
            }

            if (list.Count == 0)
            {
                return;
            }

            var original = list[0];
            while (list.Count < count)
            {
                list.Add(Object.Instantiate(original, original.transform.parent));
            }
        }
    }
}
