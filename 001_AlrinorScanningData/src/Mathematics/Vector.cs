/*
 * A read-only vector of doubles indexed from zero; FromValues copies the input array, so changes
 * to the caller's array do not reach it.
 */
namespace Alrinor.Scanning.Mathematics
{
    public class Vector
    {
        private readonly double[] _values;

        private Vector(double[] values)
        {
            _values = values;
        }

        public static Vector FromValues(double[] values)
        {
            return new Vector((double[])values.Clone());
        }

        public double this[int index]
        {
            get { return _values[index]; }
        }
    }
}
