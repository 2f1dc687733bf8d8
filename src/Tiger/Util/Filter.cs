using UnityEngine;

namespace Tiger.Util
{
    /// <summary>
    /// One-step smoothing filters: each keeps factor of the current value and moves the rest toward the target.
    /// </summary>
    public static class Filter
    {
        public static float FIR(float current, float target, float factor)
        {
            return current * factor + target * (1f - factor);
        }

        public static Quaternion FIRSQ(Quaternion current, Quaternion target, float factor)
        {
            return Quaternion.Slerp(target, current, factor);
        }
    }
}
