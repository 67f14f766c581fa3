/*
 * Integer sign: Sign(-7) gives -1, Sign(0) gives 0, Sign(5) gives 1.
 */
namespace TapFramework.Utils.Math
{
    public static class MathInt
    {
        /// <summary>
        /// -1, 0 or 1.
        /// </summary>
        public static int Sign(int value)
        {
            return value > 0 ? 1 : value < 0 ? -1 : 0;
        }
    }
}
