// Stand-in for the scanner's network discovery (Alrinor.Scanning.Remote.UDPDiscovery), which is outside code.
// It does not broadcast: it probes the hosts named in the ALRINOR_SCANNER_HOSTS environment variable (comma
// separated, default localhost) with a TCP connect on the IScanStore port and returns each host that answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Alrinor.Scanning.Control;
using Alrinor.Scanning.Data;

namespace Alrinor.Scanning.Remote
{
    public static class UDPDiscovery
    {
        private const int ConnectTimeoutMs = 1000;

        public static Dictionary<SystemInfo, IPEndPoint> GetDevices()
        {
            var devices = new Dictionary<SystemInfo, IPEndPoint>();
            var hosts = Environment.GetEnvironmentVariable("ALRINOR_SCANNER_HOSTS") ?? "localhost";
            foreach (var host in hosts.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim()))
            {
                var endPoint = Probe(host);
                if (endPoint != null)
                    devices.Add(new SystemInfo(host), endPoint);
            }
            return devices;
        }

        /// <summary>
        /// The first of the host's addresses (IPv4 first: the tool puts it into a net.tcp URL) that
        /// accepts a connection on the IScanStore port, or null.
        /// </summary>
        private static IPEndPoint Probe(string host)
        {
            IPAddress[] addresses;
            try
            {
                addresses = Dns.GetHostAddresses(host);
            }
            catch (SocketException)
            {
                return null;
            }
            foreach (var address in addresses.OrderBy(e => e.AddressFamily != AddressFamily.InterNetwork))
            {
                try
                {
                    using (var client = new TcpClient(address.AddressFamily))
                    {
                        if (client.ConnectAsync(address, ScanStoreFactory.DefaultPort).Wait(ConnectTimeoutMs))
                            return new IPEndPoint(address, ScanStoreFactory.DefaultPort);
                    }
                }
                catch (AggregateException)
                {
                    // refused or unreachable
                }
                catch (SocketException)
                {
                    // address family not supported here
                }
            }
            return null;
        }
    }
}
