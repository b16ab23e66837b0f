using System;

namespace Alrinor.Scanning.Mathematics
{
    /// <summary>
    /// An angle stored in radians.
    /// </summary>
    public struct Angle
    {
        private readonly double _radian;

        private Angle(double radian)
        {
            _radian = radian;
        }

        public static Angle FromRadian(double radian)
        {
            return new Angle(radian);
        }

        /// <summary>The same direction on the unsigned circle [0, 2π).</summary>
        public Angle UnsignedCircle
        {
            get
            {
                var r = _radian % (2 * Math.PI);
                if (r < 0)
                {
                    r += 2 * Math.PI;
                }

                // A tiny negative value wraps to exactly 2π in double arithmetic.
                return new Angle(r >= 2 * Math.PI ? 0 : r);
            }
        }

        public double Degree
        {
            get { return AngleFunctions.Rad2Deg(_radian); }
        }
    }

    public static class AngleFunctions
    {
        public static double Rad2Deg(double radian)
        {
            return radian * 180.0 / Math.PI;
        }
    }
}
