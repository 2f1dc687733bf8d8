/*
 * Gives a shared all-ones Vector3 as Constants.V3.one.
 */
using UnityEngine;

namespace Tiger.Util
{
    public static class Constants
    {
        public static class V3
        {
            public static readonly Vector3 one = Vector3.one;
        }
    }
}
