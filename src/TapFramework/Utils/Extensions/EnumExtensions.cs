using System;

namespace TapFramework.Utils.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The number of members of an enum type.
        /// </summary>
        public static int NumItems(this Type enumType)
        {
            return Enum.GetNames(enumType).Length;
        }
    }
}
