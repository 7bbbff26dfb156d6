// Stand-in for Unity's UnityEngine.Quaternion.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Rotation as a unit quaternion with public fields x, y, z, w. Euler angles are in degrees and follow Unity's
    /// order: a rotation of z degrees about the z axis, then x about the x axis, then y about the y axis
    /// (all about the fixed axes), i.e. Euler(x, y, z) == Euler(0, y, 0) * Euler(x, 0, 0) * Euler(0, 0, z).
    /// a * b rotates by b first, then by a (so parent.rotation * child.localRotation is the child's world rotation).
    /// </summary>
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        /// <summary>Rotation from Euler angles in degrees (z first, then x, then y, as Unity).</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Math.PI / 360.0, hy = y * Math.PI / 360.0, hz = z * Math.PI / 360.0;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            // qy * qx * qz written out.
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        /// <summary>
        /// The Euler angles in degrees, each in [0, 360), such that Euler(eulerAngles) is this rotation.
        /// Setting it replaces the rotation with Euler(value).
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                // Normalise first so a slightly drifted quaternion still gives sane angles.
                double n = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
                if (n < 1e-12) return Vector3.zero;
                double qx = x / n, qy = y / n, qz = z / n, qw = w / n;
                // Rotation matrix entries needed; for R = Ry * Rx * Rz:
                // m12 = -sin(ax), m10 = cos(ax) sin(az), m11 = cos(ax) cos(az),
                // m02 = sin(ay) cos(ax), m22 = cos(ay) cos(ax).
                double m12 = 2.0 * (qy * qz - qw * qx);
                double sinX = -m12;
                double ax, ay, az;
                if (Math.Abs(sinX) < 0.999999)
                {
                    double m10 = 2.0 * (qx * qy + qw * qz);
                    double m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
                    double m02 = 2.0 * (qx * qz + qw * qy);
                    double m22 = 1.0 - 2.0 * (qx * qx + qy * qy);
                    ax = Math.Asin(sinX);
                    ay = Math.Atan2(m02, m22);
                    az = Math.Atan2(m10, m11);
                }
                else
                {
                    // Gimbal lock (x = +-90): only y and z together are defined; put it all in y.
                    double m00 = 1.0 - 2.0 * (qy * qy + qz * qz);
                    double m20 = 2.0 * (qx * qz - qw * qy);
                    ax = sinX > 0 ? Math.PI / 2 : -Math.PI / 2;
                    ay = Math.Atan2(-m20, m00);
                    az = 0.0;
                }
                return new Vector3(WrapDegrees(ax), WrapDegrees(ay), WrapDegrees(az));
            }
            set { this = Euler(value); }
        }

        static float WrapDegrees(double radians)
        {
            float d = (float)(radians * (180.0 / Math.PI)) % 360f;
            if (d < 0f) d += 360f;
            else if (d == 0f) d = 0f; // turns -0 into 0
            if (d >= 360f) d -= 360f; // -1e-7 + 360 can round up to 360
            return d;
        }

        /// <summary>The opposite rotation: q * Inverse(q) == identity.</summary>
        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0f) return identity;
            float inv = 1f / n;
            return new Quaternion(-q.x * inv, -q.y * inv, -q.z * inv, q.w * inv);
        }

        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

        /// <summary>Combined rotation: rotates by rhs first, then by lhs.</summary>
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        /// <summary>Rotates the point by this rotation.</summary>
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // t = 2 (q.xyz x v); v' = v + w t + q.xyz x t
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }

        /// <summary>Approximate, as Unity: true when the two rotations are (nearly) the same.</summary>
        public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 1f - 1e-6f; }
        public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

        public bool Equals(Quaternion other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        public override bool Equals(object other) { return other is Quaternion && Equals((Quaternion)other); }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        /// <summary>"(x, y, z, w)" with one decimal.</summary>
        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(" + x.ToString("F1", c) + ", " + y.ToString("F1", c) + ", " + z.ToString("F1", c) + ", "
                + w.ToString("F1", c) + ")";
        }
    }
}
