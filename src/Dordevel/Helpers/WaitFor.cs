/*
 * One shared WaitForEndOfFrame that coroutines can yield without allocating a new one.
 */
using UnityEngine;

namespace Dordevel.Helpers
{
    public static class WaitFor
    {
        public static readonly WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();
    }
}
