namespace Alrinor.Scanning.Measurement
{
    public static class LinePosTransform
    {
        /// <summary>
        /// A double-scan target holds both faces side by side in one window. A single face never
        /// spans more than a full turn, so a window wider than 2π can only be such a pair.
        /// </summary>
        public static bool IsTargetAllDoubleScan(double deltaAz)
        {
            return deltaAz > 2 * System.Math.PI;
        }
    }
}
