using System;
using System.IO;
using System.Net;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// The back end as the start program runs it: the store over a data folder, the IScanStore and
    /// IControlScanStore services over net.tcp (the control service on port + 1) and the control
    /// service on the binary RPC port. Without an address they listen on every interface.
    /// </summary>
    public class ScanStoreServer : IDisposable
    {
        private ScanStoreServiceHost _serviceHost;
        private BinaryRpcServiceHost _binaryRpcHost;

        public ScanStoreServer(string dataFolder, int port, int rpcPort, IPAddress address = null)
        {
            var path = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(path);

            Store = new ScanStoreImplThreadSafe(new ScanStoreImpl(new FileSystemManager()));
            Store.InitDataPath(StorageLocation.Internal, path);
            Store.LoadProjectInfos(); // attaches the folder and indexes its projects

            var controlScanStore = new ControlScanStoreService(Store);
            _serviceHost = new ScanStoreServiceHost(new ScanStoreService(Store), port, controlScanStore, address == null ? "localhost" : address.ToString());
            _binaryRpcHost = new BinaryRpcServiceHost();
            _binaryRpcHost.AddService(controlScanStore);
            _binaryRpcHost.Start(rpcPort, address);
        }

        public IScanStoreImpl Store { get; private set; }

        public void Dispose()
        {
            _binaryRpcHost.Dispose();
            _serviceHost.Dispose();
        }
    }
}
