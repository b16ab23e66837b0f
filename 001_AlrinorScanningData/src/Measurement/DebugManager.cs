using System.Collections.Generic;

namespace Alrinor.Scanning.Measurement
{
    /// <summary>
    /// Debug switches of the back end, kept as text values by key. A key that was never set reads
    /// as null.
    /// </summary>
    public class DebugManager
    {
        public enum DebugProperties
        {
            FinalizeResult_ConvertP20toPts
        }

        public IDictionary<DebugProperties, string> Properties { get; } = new Dictionary<DebugProperties, string>();

        public string GetProperty(DebugProperties key)
        {
            string value;
            return Properties.TryGetValue(key, out value) ? value : null;
        }
    }
}
