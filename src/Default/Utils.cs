/*
 * Static helpers: an in-place distance sort for raycast hits, angle wrapping, recursive layer
 * assignment, array resizing, and parsing slices of strings into ints or floats.
 */
using System;
using System.Globalization;
using Data;
using UnityEngine;

namespace Default
{
    public static class Utils
    {
        /// <summary>
        /// Bubble sort, ascending by distance, repeating passes until one makes no swap; for
        /// example, distances 5, 2, 9 become 2, 5, 9.
        /// </summary>
        public static void SortRaycastResult(RaycastHit[] raycastResult)
        {
            bool hadChanges;
            do
            {
                hadChanges = false;
                for (int i = 0; i < raycastResult.Length - 1; i++)
                {
                    if (raycastResult[i].distance > raycastResult[i + 1].distance)
                    {
                        RaycastHit buffer = raycastResult[i + 1];
                        raycastResult[i + 1] = raycastResult[i];
                        raycastResult[i] = buffer;
                        hadChanges = true;
                    }
                }
            } while (hadChanges);
        }

        /// <summary>
        /// Wraps each axis at most once, so values within -540..540 end up in -180..180. For
        /// example, 270 becomes -90, -200 becomes 160, and exactly 180 is kept.
        /// </summary>
        public static Vector3 NormolizedAngle(this Vector3 angle)
        {
            var newAngle = angle;
            if (newAngle.x < -180) newAngle.x += 360;
            else if (newAngle.x > 180) newAngle.x -= 360;

            if (newAngle.y < -180) newAngle.y += 360;
            else if (newAngle.y > 180) newAngle.y -= 360;

            if (newAngle.z < -180) newAngle.z += 360;
            else if (newAngle.z > 180) newAngle.z -= 360;

            return newAngle;
        }

        /// <summary>
        /// Recurses through every descendant, not just the direct children.
        /// </summary>
        public static void SetLayer(GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                SetLayer(gameObject.transform.GetChild(i).gameObject, layer);
            }
        }

        /// <summary>
        /// Copies the first size elements and pads the rest with default(T); a smaller size
        /// truncates and a null array gives all defaults. For example, {1,2} at size 3 becomes
        /// {1,2,0}.
        /// </summary>
        public static T[] CopyArray<T>(T[] oldArray, int size)
        {
            var newArray = new T[size];
            for (int i = 0; i < newArray.Length; i++)
            {
                if (oldArray != null && oldArray.Length > i)
                {
                    newArray[i] = oldArray[i];
                }
                else
                {
                    newArray[i] = default(T);
                }
            }

            return newArray;
        }

        /// <summary>
        /// Parses data[from..to), with to exclusive and -1 meaning the end. Null, empty or invalid
        /// ranges give an empty array. For example, {"1","2","3"} with from 1 gives {2,3}, and a
        /// non-numeric entry throws FormatException.
        /// </summary>
        public static int[] ParseInts(string[] data, int from = 0, int to = -1)
        {
            if (to == -1)
            {
                to = data == null ? 0 : data.Length;
            }

            if (data == null || data.Length == 0 || from >= to || to > data.Length)
            {
                return new int[0];
            }

            var result = new int[to - from];
            for (int i = from; i < to; i++)
            {
                result[i - from] = int.Parse(data[i]);
            }

            return result;
        }

        public static float[] Parse(string[] data, int from = 0, int to = -1)
        {
            if (to == -1)
            {
                to = data == null ? 0 : data.Length;
            }

            if (data == null || data.Length == 0 || from >= to || to > data.Length)
            {
                return new float[0];
            }

            var result = new float[to - from];
            for (int i = from; i < to; i++)
            {
                // Commas become dots and parsing uses the invariant culture, so "0,5" gives 0.5 on
                // any locale.
                result[i - from] = float.Parse(data[i].Replace(',', '.'), CultureInfo.InvariantCulture);
            }

            return result;
        }
    }
}
