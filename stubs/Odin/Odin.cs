// Stand-in for Odin Inspector (Sirenix): its serialized behaviour base class and the list helper the scripts call.
using System.Collections.Generic;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : UnityEngine.MonoBehaviour { }
}

namespace Sirenix.Utilities
{
    public static class ListExtensions
    {
        public static bool IsNullOrEmpty<T>(this IList<T> list) => list == null || list.Count == 0;
    }
}
