namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// Sizes used when reading the project file.
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// Bytes of a Guid on disk (Guid.ToByteArray).
        /// </summary>
        public const int LengthGuid = 16;
    }
}
