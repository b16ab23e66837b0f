// Stand-in for View.Infrastructure's unit converters (outside code): number formatting with a
// per-quantity number of decimals and SI transforms, usable as XAML value converters.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Alrinor.Scanning.View.Infrastructure
{
    public static class Converters
    {
        public static readonly UnitConverter NoUnit = new UnitConverter();
        public static readonly UnitConverter Temperature = new UnitConverter();
        public static readonly UnitConverter Pressure = new UnitConverter();
        public static readonly UnitConverter Distance = new UnitConverter();
    }

    /// <summary>
    /// Shows an SI value in display units with Decimals decimals, and turns typed text back into SI.
    /// </summary>
    public class UnitConverter : IValueConverter
    {
        public int Decimals { get; set; } = 3;
        public Func<double, double> TransfromFromSI { get; set; } = v => v;
        public Func<double, double> TransfromToSI { get; set; } = v => v;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;
            var si = System.Convert.ToDouble(value, culture);
            return TransfromFromSI(si).ToString("F" + Decimals, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return TransfromToSI(double.Parse((string)value, culture));
        }
    }
}
