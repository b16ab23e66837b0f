/*
 * Holds a rotation quaternion as its own copy of four doubles and derives one from a rotation
 * matrix. FromRotationMatrix branches on the trace and the largest diagonal term, so the square
 * root and the divisor s stay well away from zero, then makes w non-negative.
 */
using System;

namespace Alrinor.Scanning.Mathematics
{
    /// <summary>
    /// A rotation quaternion with elements [0..3] = w, x, y, z.
    /// </summary>
    public class Quaternion
    {
        private double[] _wxyz;

        public Quaternion(double[] wxyz)
        {
            // The array is cloned, so later writes to the caller's array leave this quaternion
            // unchanged.
            _wxyz = (double[])wxyz.Clone();
        }

        public double this[int index]
        {
            get { return _wxyz[index]; }
        }

        /// <summary>
        /// The unit quaternion of a rotation matrix (Shepperd's method, taking the largest
        /// diagonal term for accuracy), with w >= 0.
        /// </summary>
        public static Quaternion FromRotationMatrix(Matrix m)
        {
            double w, x, y, z;
            var trace = m[0, 0] + m[1, 1] + m[2, 2];
            if (trace > 0)
            {
                // Here s equals 4w; for the identity matrix the trace is 3, so s = 4, w = 1 and x
                // = y = z = 0.
                var s = 2 * Math.Sqrt(1 + trace);
                w = s / 4;
                x = (m[2, 1] - m[1, 2]) / s;
                y = (m[0, 2] - m[2, 0]) / s;
                z = (m[1, 0] - m[0, 1]) / s;
            }
            else if (m[0, 0] > m[1, 1] && m[0, 0] > m[2, 2])
            {
                var s = 2 * Math.Sqrt(1 + m[0, 0] - m[1, 1] - m[2, 2]);
                w = (m[2, 1] - m[1, 2]) / s;
                x = s / 4;
                y = (m[0, 1] + m[1, 0]) / s;
                z = (m[0, 2] + m[2, 0]) / s;
            }
            else if (m[1, 1] > m[2, 2])
            {
                var s = 2 * Math.Sqrt(1 + m[1, 1] - m[0, 0] - m[2, 2]);
                w = (m[0, 2] - m[2, 0]) / s;
                x = (m[0, 1] + m[1, 0]) / s;
                y = s / 4;
                z = (m[1, 2] + m[2, 1]) / s;
            }
            else
            {
                var s = 2 * Math.Sqrt(1 + m[2, 2] - m[0, 0] - m[1, 1]);
                w = (m[1, 0] - m[0, 1]) / s;
                x = (m[0, 2] + m[2, 0]) / s;
                y = (m[1, 2] + m[2, 1]) / s;
                z = s / 4;
            }

            // q and -q describe the same rotation, so flipping all four signs when w is negative
            // makes the result unique.
            var sign = w < 0 ? -1 : 1;
            return new Quaternion(new[] { sign * w, sign * x, sign * y, sign * z });
        }
    }
}
