// Stand-in for Unity's UnityEngine.Rect.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Axis-aligned rectangle: public fields x, y (the minimum corner), width, height.
    /// </summary>
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect(Vector2 position, Vector2 size)
        {
            x = position.x;
            y = position.y;
            width = size.x;
            height = size.y;
        }

        /// <summary>The minimum corner (x, y).</summary>
        public Vector2 position
        {
            get { return new Vector2(x, y); }
            set { x = value.x; y = value.y; }
        }

        /// <summary>(width, height).</summary>
        public Vector2 size
        {
            get { return new Vector2(width, height); }
            set { width = value.x; height = value.y; }
        }

        /// <summary>
        /// In this stub == goes through Equals, so two NaN fields count as equal; Unity's Rect ==
        /// compares fields with float ==, where NaN never equals NaN.
        /// </summary>
        public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
        public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }

        public bool Equals(Rect other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height);
        }

        public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
        }

        /// <summary>"(x:0.00, y:0.00, width:50.00, height:20.00)", like Unity.</summary>
        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(x:" + x.ToString("F2", c) + ", y:" + y.ToString("F2", c) + ", width:" + width.ToString("F2", c)
                + ", height:" + height.ToString("F2", c) + ")";
        }
    }
}
