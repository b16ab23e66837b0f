using System;

namespace Alrinor.Scanning.Measurement
{
    /// <summary>
    /// Which of the blended surfaces a mixed pixel (a point on an edge) is kept for.
    /// </summary>
    public enum MixedPixelFilterSetting
    {
        Filter_Front
    }

    /// <summary>
    /// Point filter for reading scan lines (IScanStore.GetLines). It travels as the serialisable
    /// tuple (IsFlat, IgnoreIsFlat, MixedPixelFilter).
    /// </summary>
    public class FilterConfiguration
    {
        /// <summary>Filter for a target scan: a flat target drops points off its plane.</summary>
        public FilterConfiguration(bool isFlat)
            : this(isFlat, false, MixedPixelFilterSetting.Filter_Front)
        {
        }

        /// <summary>
        /// With ignoreIsFlat set, points projected onto the back or middle wall are kept even
        /// for a flat surface.
        /// </summary>
        public FilterConfiguration(bool isFlat, bool ignoreIsFlat, MixedPixelFilterSetting mixedPixelFilter)
        {
            IsFlat = isFlat;
            IgnoreIsFlat = ignoreIsFlat;
            MixedPixelFilter = mixedPixelFilter;
        }

        public bool IsFlat { get; private set; }

        public bool IgnoreIsFlat { get; private set; }

        public MixedPixelFilterSetting MixedPixelFilter { get; private set; }

        public Tuple<bool, bool, MixedPixelFilterSetting> GetTuple()
        {
            return Tuple.Create(IsFlat, IgnoreIsFlat, MixedPixelFilter);
        }
    }
}
