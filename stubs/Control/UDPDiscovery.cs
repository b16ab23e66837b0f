// Stand-in for the scanner's network discovery (Alrinor.Scanning.Remote.UDPDiscovery), which is outside code.
// No scanner can be reached here, so discovery finds none.
using System.Collections.Generic;
using System.Net;
using Alrinor.Scanning.Control;

namespace Alrinor.Scanning.Remote
{
    public static class UDPDiscovery
    {
        public static Dictionary<SystemInfo, IPEndPoint> GetDevices()
        {
            return new Dictionary<SystemInfo, IPEndPoint>();
        }
    }
}
