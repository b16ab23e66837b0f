using System;
using System.Runtime.Serialization;

namespace Alrinor.Scanning.Mathematics
{
    /// <summary>
    /// A 3x3 rotation matrix (row-major). It acts on column vectors: v' = M · v.
    /// </summary>
    [DataContract]
    public class Matrix
    {
        [DataMember]
        private double[] _values = new double[9];

        public double this[int row, int column]
        {
            get { return _values[row * 3 + column]; }
            set { _values[row * 3 + column] = value; }
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            var m = new Matrix();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    m[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j];
                }
            }

            return m;
        }

        /// <summary>
        /// Angles (x, y, z) in radians about the fixed axes, applied x first, then y, then z:
        /// R = Rz(z) · Ry(y) · Rx(x).
        /// </summary>
        public static Matrix RotationMatrixFromEulerAngles(Vector angles)
        {
            double cx = Math.Cos(angles[0]), sx = Math.Sin(angles[0]);
            double cy = Math.Cos(angles[1]), sy = Math.Sin(angles[1]);
            double cz = Math.Cos(angles[2]), sz = Math.Sin(angles[2]);
            var rx = FromRows(1, 0, 0, 0, cx, -sx, 0, sx, cx);
            var ry = FromRows(cy, 0, sy, 0, 1, 0, -sy, 0, cy);
            var rz = FromRows(cz, -sz, 0, sz, cz, 0, 0, 0, 1);
            return rz * ry * rx;
        }

        /// <summary>The rotation of a quaternion (w, x, y, z); it is normalised first.</summary>
        public static Matrix RotationMatrixFromQuaternion(Quaternion q)
        {
            var n = Math.Sqrt(q[0] * q[0] + q[1] * q[1] + q[2] * q[2] + q[3] * q[3]);
            double w = q[0] / n, x = q[1] / n, y = q[2] / n, z = q[3] / n;
            return FromRows(
                1 - 2 * (y * y + z * z), 2 * (x * y - w * z), 2 * (x * z + w * y),
                2 * (x * y + w * z), 1 - 2 * (x * x + z * z), 2 * (y * z - w * x),
                2 * (x * z - w * y), 2 * (y * z + w * x), 1 - 2 * (x * x + y * y));
        }

        private static Matrix FromRows(params double[] values)
        {
            var m = new Matrix();
            Array.Copy(values, m._values, 9);
            return m;
        }
    }
}
