using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using Alrinor.Scanning.Measurement;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// The scan store as a WCF service: read projects, results and their binary data.
    /// </summary>
    [ServiceContract]
    public interface IScanStore
    {
        [OperationContract]
        IEnumerable<ProjectInfo> GetProjects();

        [OperationContract]
        ProjectInfo GetProjectInfo(Guid projectId);

        [OperationContract]
        Project GetProject(Guid projectId);

        [OperationContract]
        Setup GetSetup(Guid projectId, Guid setupId);

        [OperationContract]
        Result[] GetResults(Guid projectId, Guid setupId);

        [OperationContract]
        Activity GetActivity(Guid projectId, Guid activityId);

        [OperationContract]
        Thumbnail GetThumbnail(Guid projectId, Guid thumbnailId);

        [OperationContract]
        IEnumerable<UserIntensityMap> GetUserIntensityMaps(Guid projectId);

        [OperationContract]
        BlobSliceData[] GetBlobSlices(Guid projectId);

        /// <summary>
        /// Guid.Empty gives the project file itself. A missing blob is a ScanStoreFault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ScanStoreFault))]
        Stream GetBlobSliceStream(Guid projectId, Guid blobSliceId);

        /// <summary>
        /// A file by its path relative to the internal data root. A missing file is a ScanStoreFault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ScanStoreFault))]
        Stream GetFileStream(string relativePath);

        /// <summary>
        /// A fresh challenge; GetLines wants the lowercase hex SHA1 of the private key plus it.
        /// </summary>
        [OperationContract]
        string GetChallengeForAuthentication();

        /// <summary>
        /// The decoded lines of a scan (dataIndex: face of a target, -1 for all slices), filtered
        /// by configuration (FilterConfiguration.GetTuple()).
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ScanStoreFault))]
        IEnumerable<ScanLine> GetLines(ScanResult result, int dataIndex = -1, Tuple<bool, bool, MixedPixelFilterSetting> configuration = null, string challenge = null);

        [OperationContract]
        [FaultContract(typeof(ScanStoreFault))]
        Preview GetPreview(PreviewRequest request);

        [OperationContract]
        string GetSetupReport(Guid projectId, Guid setupId);

        [OperationContract]
        string GetResultReport(Guid projectId, Guid setupId, Guid resultId);

        [OperationContract]
        string GetTraverseReport(Guid projectId, Guid traverseId);

        [OperationContract]
        [ServiceKnownType(typeof(TraverseStation))]
        IEnumerable<ITraverseStation> GetTraverseStations(Traverse traverse);

        /// <summary>
        /// Stores a changed result.
        /// </summary>
        [OperationContract]
        void Update(Result result);
    }

    /// <summary>
    /// The scan store over plain HTTP (on the scanner), served by the same object as IScanStore.
    /// </summary>
    [ServiceContract]
    public interface IScanStoreHttp
    {
        [OperationContract]
        [WebGet(UriTemplate = "projects")]
        IEnumerable<ProjectInfo> GetProjects();
    }

    /// <summary>
    /// The scanner's control software storing setups, results and scan data.
    /// </summary>
    [ServiceContract]
    public interface IControlScanStore
    {
        [OperationContract]
        bool InsertOrUpdate(Setup setup, ActivityGroup activityGroup, bool createSetupThumbnail);

        [OperationContract]
        bool HasSufficientDiskSpace(Guid projectId, Activity[] activities);

        [OperationContract]
        ProjectInfo GetProjectInfo(Guid projectId);

        [OperationContract]
        string PrepareTaskResult(Result result, BinaryType[] binaryTypes);

        [OperationContract]
        void WriteBinaryData(BinaryData blob);

        [OperationContract]
        void FinalizeResult(Result result);
    }

    public static class ScanStoreExtensions
    {
        public static Result[] GetResults(this IScanStore scanStore, Setup setup)
        {
            return scanStore.GetResults(setup.ProjectId, setup.Id);
        }
    }

    /// <summary>
    /// Detail of a FaultException from the scan store.
    /// </summary>
    [DataContract]
    public class ScanStoreFault
    {
        [DataMember]
        public ScanStoreFaultType Type { get; set; }
    }

    /// <summary>
    /// Bindings and addresses of the IScanStore service.
    /// </summary>
    public static class ScanStoreFactory
    {
        public const int DefaultPort = 50100;
        public const int DefaultHttpPort = 50102;
        private const string Path = "ScanStore";

        public static Binding GetNetTcpBinding()
        {
            return Bindings.NetTcp();
        }

        public static Binding GetNamedPipeBinding()
        {
            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
            binding.MaxReceivedMessageSize = Bindings.MaxMessageSize;
            binding.MaxBufferSize = Bindings.MaxMessageSize;
            binding.ReaderQuotas = Bindings.Quotas();
            Bindings.SetTimeouts(binding);
            return binding;
        }

        public static Binding GetHttpBinding()
        {
            var binding = new WebHttpBinding(WebHttpSecurityMode.None);
            binding.MaxReceivedMessageSize = Bindings.MaxMessageSize;
            binding.MaxBufferSize = Bindings.MaxMessageSize;
            binding.ReaderQuotas = Bindings.Quotas();
            Bindings.SetTimeouts(binding);
            return binding;
        }

        public static string GetServiceUrl(string host, Binding binding)
        {
            return GetServiceUrl(host, binding.Scheme == Uri.UriSchemeHttp ? DefaultHttpPort : DefaultPort, binding);
        }

        /// <summary>
        /// net.tcp://host:port/ScanStore, http://host:port/ScanStore or net.pipe://host/ScanStore
        /// (a pipe has no port).
        /// </summary>
        public static string GetServiceUrl(string host, int port, Binding binding)
        {
            return Bindings.Url(host, port, binding, Path);
        }
    }

    /// <summary>
    /// Bindings and addresses of the IControlScanStore service. Its default port differs from
    /// the scan store's, because two service hosts cannot share a TCP port under Mono.
    /// </summary>
    public static class ControlScanStoreFactory
    {
        public const int DefaultPort = 50101;
        private const string Path = "ControlScanStore";

        public static Binding GetNetTcpBinding()
        {
            return Bindings.NetTcp();
        }

        public static string GetServiceUrl(string host, Binding binding)
        {
            return GetServiceUrl(host, DefaultPort, binding);
        }

        public static string GetServiceUrl(string host, int port, Binding binding)
        {
            return Bindings.Url(host, port, binding, Path);
        }
    }

    /// <summary>
    /// Shared binding settings: no security, messages up to 2 GiB, long timeouts. Transfer is
    /// buffered (a Stream reply is read whole into the message): Mono's net.tcp transport fails
    /// every call after the first on a channel in streamed mode ("Preamble Ack Record is
    /// expected"), and both ends must use the same mode.
    /// </summary>
    internal static class Bindings
    {
        internal const int MaxMessageSize = int.MaxValue;

        internal static Binding NetTcp()
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = MaxMessageSize;
            binding.MaxBufferSize = MaxMessageSize;
            binding.ReaderQuotas = Quotas();
            SetTimeouts(binding);
            return binding;
        }

        internal static System.Xml.XmlDictionaryReaderQuotas Quotas()
        {
            return new System.Xml.XmlDictionaryReaderQuotas
            {
                MaxArrayLength = int.MaxValue,
                MaxBytesPerRead = int.MaxValue,
                MaxDepth = 64,
                MaxNameTableCharCount = int.MaxValue,
                MaxStringContentLength = int.MaxValue,
            };
        }

        internal static void SetTimeouts(Binding binding)
        {
            binding.OpenTimeout = TimeSpan.FromMinutes(1);
            binding.SendTimeout = TimeSpan.FromMinutes(10);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(10);
        }

        internal static string Url(string host, int port, Binding binding, string path)
        {
            if (binding.Scheme == Uri.UriSchemeNetPipe)
            {
                return string.Format("{0}://{1}/{2}", binding.Scheme, host, path);
            }

            return string.Format("{0}://{1}:{2}/{3}", binding.Scheme, host, port, path);
        }
    }

    /// <summary>
    /// Whether this process runs on the scanner itself. The scanner's start-up sets the
    /// environment variable ALRINOR_RUNS_ON_SCANNER=1; anywhere else it is false.
    /// </summary>
    public static class EnvironmentHelper
    {
        public static bool RunsOnScanner
        {
            get { return Environment.GetEnvironmentVariable("ALRINOR_RUNS_ON_SCANNER") == "1"; }
        }
    }
}
