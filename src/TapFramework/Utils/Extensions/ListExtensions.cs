using System.Collections.Generic;

namespace TapFramework.Utils.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// A new list holding a deep clone of each item; a null item stays null.
        /// </summary>
        public static List<T> DeepClone<T>(this List<T> list) where T : class, IDeepCloneable<T>
        {
            var clone = new List<T>(list.Count);
            foreach (var item in list)
            {
                clone.Add(item == null ? null : item.DeepClone());
            }
            return clone;
        }
    }
}
