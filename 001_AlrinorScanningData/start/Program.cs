using System;
using System.Threading;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// Starts the back end: ScanStoreHost [dataFolder] [port] [rpcPort].
    /// IScanStore listens on port, IControlScanStore on port + 1, binary RPC on rpcPort.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var dataFolder = args.Length > 0 ? args[0] : "Data";
            var port = args.Length > 1 ? int.Parse(args[1]) : ScanStoreFactory.DefaultPort;
            var rpcPort = args.Length > 2 ? int.Parse(args[2]) : 50103;

            using (new ScanStoreServer(dataFolder, port, rpcPort))
            {
                Console.WriteLine("Data folder {0}", System.IO.Path.GetFullPath(dataFolder));
                Console.WriteLine("IScanStore        {0}", ScanStoreFactory.GetServiceUrl("localhost", port, ScanStoreFactory.GetNetTcpBinding()));
                Console.WriteLine("IControlScanStore {0}", ControlScanStoreFactory.GetServiceUrl("localhost", port + 1, ControlScanStoreFactory.GetNetTcpBinding()));
                Console.WriteLine("Binary RPC        tcp port {0}", rpcPort);
                Console.WriteLine("Press Enter to stop.");
                // Without a console (stdin closed) ReadLine returns null at once: serve until killed.
                if (Console.ReadLine() == null)
                {
                    Thread.Sleep(Timeout.Infinite);
                }
            }
        }
    }
}
