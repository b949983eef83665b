// Stand-in for Unity's Quaternion, used so the game builds and runs without the engine.
using System;

namespace UnityEngine
{
    public struct Quaternion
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

        public static Quaternion identity
        {
            get { return new Quaternion(0, 0, 0, 1); }
        }

        // Degrees, applied as Unity does: z first, then x, then y (q = qy * qx * qz).
        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Math.PI / 360, hy = y * Math.PI / 360, hz = z * Math.PI / 360;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            return Make(
                cy * sx * cz + sy * cx * sz,
                sy * cx * cz - cy * sx * sz,
                cy * cx * sz - sy * sx * cz,
                cy * cx * cz + sy * sx * sz);
        }

        // Turns the z axis to forward and the y axis as close to upwards as it can go.
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            double fx = forward.x, fy = forward.y, fz = forward.z;
            double fl = Math.Sqrt(fx * fx + fy * fy + fz * fz);
            if (fl < 1e-9)
                return identity;
            fx /= fl; fy /= fl; fz /= fl;
            double ux = upwards.x, uy = upwards.y, uz = upwards.z;
            // right = upwards x forward
            double rx = uy * fz - uz * fy, ry = uz * fx - ux * fz, rz = ux * fy - uy * fx;
            double rl = Math.Sqrt(rx * rx + ry * ry + rz * rz);
            double ul = Math.Sqrt(ux * ux + uy * uy + uz * uz);
            if (rl < 1e-6 * Math.Max(ul, 1e-30))
                return FromForward(fx, fy, fz);
            rx /= rl; ry /= rl; rz /= rl;
            // up = forward x right
            ux = fy * rz - fz * ry; uy = fz * rx - fx * rz; uz = fx * ry - fy * rx;
            return FromMatrix(rx, ux, fx, ry, uy, fy, rz, uz, fz);
        }

        // The shortest turn from the z axis to f (used when upwards is parallel to forward).
        static Quaternion FromForward(double fx, double fy, double fz)
        {
            if (fz > 1 - 1e-12)
                return identity;
            if (fz < -1 + 1e-12)
                return new Quaternion(0, 1, 0, 0);
            double ax = -fy, ay = fx, aw = 1 + fz;
            double l = Math.Sqrt(ax * ax + ay * ay + aw * aw);
            return Make(ax / l, ay / l, 0, aw / l);
        }

        static Quaternion FromMatrix(double m00, double m01, double m02, double m10, double m11, double m12,
            double m20, double m21, double m22)
        {
            double trace = m00 + m11 + m22;
            if (trace > 0)
            {
                double s = Math.Sqrt(trace + 1) * 2;
                return Make((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25 * s);
            }
            if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1 + m00 - m11 - m22) * 2;
                return Make(0.25 * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            if (m11 > m22)
            {
                double s = Math.Sqrt(1 + m11 - m00 - m22) * 2;
                return Make((m01 + m10) / s, 0.25 * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            double t = Math.Sqrt(1 + m22 - m00 - m11) * 2;
            return Make((m02 + m20) / t, (m12 + m21) / t, 0.25 * t, (m10 - m01) / t);
        }

        // Values within rounding noise of zero become exactly zero.
        static Quaternion Make(double x, double y, double z, double w)
        {
            return new Quaternion(Clean(x), Clean(y), Clean(z), Clean(w));
        }

        static float Clean(double v)
        {
            return Math.Abs(v) < 1e-12 ? 0f : (float)v;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // This multiplies through the rotation matrix in double precision, while Unity's own
            // operator works in float, so the last digits of a result can differ from Unity's.
            double[] m = q.Matrix();
            return new Vector3(
                (float)(m[0] * v.x + m[1] * v.y + m[2] * v.z),
                (float)(m[3] * v.x + m[4] * v.y + m[5] * v.z),
                (float)(m[6] * v.x + m[7] * v.y + m[8] * v.z));
        }

        // The rotation matrix, row by row.
        internal double[] Matrix()
        {
            double qx = x, qy = y, qz = z, qw = w;
            double xx = qx * qx * 2, yy = qy * qy * 2, zz = qz * qz * 2;
            double xy = qx * qy * 2, xz = qx * qz * 2, yz = qy * qz * 2;
            double wx = qw * qx * 2, wy = qw * qy * 2, wz = qw * qz * 2;
            return new double[]
            {
                1 - (yy + zz), xy - wz, xz + wy,
                xy + wz, 1 - (xx + zz), yz - wx,
                xz - wy, yz + wx, 1 - (xx + yy),
            };
        }

        public static Quaternion Inverse(Quaternion q)
        {
            double n = (double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w;
            if (n == 0)
                return q;
            return new Quaternion((float)(-q.x / n), (float)(-q.y / n), (float)(-q.z / n), (float)(q.w / n));
        }

        // Degrees in [0, 360), for the z, x, y order of Euler.
        public Vector3 eulerAngles
        {
            // This stub has only a getter, while Unity's eulerAngles can also be set.
            get
            {
                double qx = x, qy = y, qz = z, qw = w;
                double sinX = Math.Max(-1, Math.Min(1, 2 * (qw * qx - qy * qz)));
                double ex = Math.Asin(sinX);
                double ey = Math.Atan2(2 * (qw * qy + qx * qz), 1 - 2 * (qx * qx + qy * qy));
                double ez = Math.Atan2(2 * (qw * qz + qx * qy), 1 - 2 * (qx * qx + qz * qz));
                return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
            }
        }

        static float Degrees(double radians)
        {
            double d = radians * 180 / Math.PI % 360;
            if (d < 0)
                d += 360;
            float f = (float)d;
            return f >= 360f ? 0f : f;
        }
    }
}
