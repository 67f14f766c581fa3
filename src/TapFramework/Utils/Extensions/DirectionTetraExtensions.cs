using TapFramework.Utils.Math;

namespace TapFramework.Utils.Extensions
{
    public static class DirectionTetraExtensions
    {
        /// <summary>
        /// A quarter turn anticlockwise, wrapping: N.Previous() is W.
        /// </summary>
        public static DirectionTetra Previous(this DirectionTetra direction)
        {
            int count = typeof(DirectionTetra).NumItems();
            return (DirectionTetra)(((int)direction + count - 1) % count);
        }
    }
}
