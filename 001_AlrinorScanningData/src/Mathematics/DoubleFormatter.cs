using System;
using System.Globalization;

namespace Alrinor.Scanning.Mathematics
{
    /// <summary>
    /// Format provider for reports: a double without its own format string is written with a
    /// fixed number of decimals, NaN as "---". Other arguments are formatted as usual.
    /// </summary>
    public class DoubleFormatter : IFormatProvider, ICustomFormatter
    {
        private readonly int _decimals;

        public DoubleFormatter(int decimals)
        {
            _decimals = decimals;
        }

        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg is double)
            {
                var value = (double)arg;
                if (double.IsNaN(value))
                {
                    return "---";
                }

                return value.ToString(string.IsNullOrEmpty(format) ? "F" + _decimals : format, CultureInfo.CurrentCulture);
            }

            var formattable = arg as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(format, CultureInfo.CurrentCulture);
            }

            return arg == null ? string.Empty : arg.ToString();
        }
    }
}
