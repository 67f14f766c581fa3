using System;

namespace TapFramework.Utils.Math
{
    /// <summary>
    /// A cell position or a step on the grid; y grows northwards. Compared by value.
    /// </summary>
    [Serializable]
    public class Point2D
    {
        public int x;
        public int y;

        public Point2D()
        {
        }

        public Point2D(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        // Each read gives a new instance, so no caller can change the shared value.
        public static Point2D zero { get { return new Point2D(0, 0); } }
        public static Point2D minusOne { get { return new Point2D(-1, -1); } }
        public static Point2D N { get { return new Point2D(0, 1); } }
        public static Point2D E { get { return new Point2D(1, 0); } }
        public static Point2D S { get { return new Point2D(0, -1); } }
        public static Point2D W { get { return new Point2D(-1, 0); } }

        public static Point2D operator +(Point2D a, Point2D b)
        {
            return new Point2D(a.x + b.x, a.y + b.y);
        }

        public static Point2D operator -(Point2D a, Point2D b)
        {
            return new Point2D(a.x - b.x, a.y - b.y);
        }

        public static bool operator ==(Point2D a, Point2D b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Point2D a, Point2D b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as Point2D;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }

        public Point2D Opposite()
        {
            return new Point2D(-x, -y);
        }

        /// <summary>
        /// Throws ArgumentException for anything but one of the four unit steps.
        /// </summary>
        public DirectionTetra ToDirection()
        {
            if (x == 0 && y == 1)
            {
                return DirectionTetra.N;
            }
            if (x == 1 && y == 0)
            {
                return DirectionTetra.E;
            }
            if (x == 0 && y == -1)
            {
                return DirectionTetra.S;
            }
            if (x == -1 && y == 0)
            {
                return DirectionTetra.W;
            }
            throw new ArgumentException(this + " is not a direction");
        }

        /// <summary>
        /// The member of T named like this step's DirectionTetra; throws when there is none.
        /// </summary>
        public T ToDirection<T>() where T : struct, Enum
        {
            return Enum.Parse<T>(ToDirection().ToString());
        }

        public static Point2D FromDirection(DirectionTetra direction)
        {
            switch (direction)
            {
                case DirectionTetra.N:
                    return N;
                case DirectionTetra.E:
                    return E;
                case DirectionTetra.S:
                    return S;
                case DirectionTetra.W:
                    return W;
                default:
                    throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
            }
        }

        /// <summary>
        /// Rotation about z that turns N onto this direction: N 0, E -90, S 180, W 90.
        /// </summary>
        public float ToDegrees()
        {
            switch (ToDirection())
            {
                case DirectionTetra.E:
                    return -90f;
                case DirectionTetra.S:
                    return 180f;
                case DirectionTetra.W:
                    return 90f;
                default:
                    return 0f;
            }
        }
    }
}
