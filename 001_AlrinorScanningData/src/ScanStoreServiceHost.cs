/*
 * Publishes a scan store and its control interface as WCF services, each on its own ServiceHost,
 * with bindings and addresses supplied by ScanStoreFactory and ControlScanStoreFactory. One
 * constructor uses the factories' localhost addresses and adds a named-pipe endpoint, plus an HTTP
 * endpoint when EnvironmentHelper.RunsOnScanner is true. The other puts both hosts on TCP at a
 * given host and port. Both constructors open the main host before the control host, so a
 * constructed instance has both open. Dispose shuts them down in that same order.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Alrinor.Scanning;

namespace Alrinor.Scanning.Data
{
    public class ScanStoreServiceHost : IDisposable
    {
        /// <summary>
        /// Events go to the trace source named SCANSTORE.
        /// </summary>
        private readonly TraceSource _trace = new TraceSource("SCANSTORE");
        private ServiceHost _serviceHost;
        private ServiceHost _controlServiceHost;

        public ScanStoreServiceHost(IScanStore scanStore, IControlScanStore controlScanStore)
        {
            if (scanStore == null)
            {
                throw new ArgumentNullException("scanStore");
            }

            if (_serviceHost != null || _controlServiceHost != null)
            {
                throw new InvalidOperationException();
            }

            // ServiceHost(object) hosts the given instance itself, so every call on every endpoint
            // of this host reaches this one scanStore object.
            _serviceHost = new ServiceHost(scanStore);
            // A fault is only traced; the host is not restarted, and Dispose later aborts it.
            _serviceHost.Faulted += (c, e) => _trace.TraceEvent(TraceEventType.Warning, 0, "ScanStore WCF Service faulted");

            Binding binding;
            string tcpEndpointUrl;

            // GetServiceUrl takes the binding, so each endpoint gets the address the factory
            // returns for that binding type; binding is reused for each endpoint.
            binding = ScanStoreFactory.GetNetTcpBinding();
            tcpEndpointUrl = ScanStoreFactory.GetServiceUrl("localhost", binding);
            _serviceHost.AddServiceEndpoint(typeof(IScanStore), binding, tcpEndpointUrl);
            // Each Opened handler captures its own URL, so opening the host logs one line per
            // endpoint.
            _serviceHost.Opened += (c, e) => _trace.TraceInformation("ScanStore WCF Service is listening at " + tcpEndpointUrl);

            binding = ScanStoreFactory.GetNamedPipeBinding();
            var namedUrl = ScanStoreFactory.GetServiceUrl("localhost", binding);
            _serviceHost.AddServiceEndpoint(typeof(IScanStore), binding, namedUrl);
            _serviceHost.Opened += (c, e) => _trace.TraceInformation("ScanStore WCF Service is listening at " + namedUrl);

            bool runsOnScanner = EnvironmentHelper.RunsOnScanner;
            if (runsOnScanner)
            {
                // HTTP is added only on the scanner, and it serves the IScanStoreHttp contract
                // instead of IScanStore.
                binding = ScanStoreFactory.GetHttpBinding();
                var httpUrl = ScanStoreFactory.GetServiceUrl("localhost", binding);
                var endpoint = _serviceHost.AddServiceEndpoint(typeof(IScanStoreHttp), binding, httpUrl);
                // WebHttpBehavior makes this endpoint answer plain web HTTP requests rather than
                // SOAP messages.
                endpoint.Behaviors.Add(new WebHttpBehavior());
                _serviceHost.Opened += (c, e) => _trace.TraceInformation("ScanStore WCF Service is listening at " + httpUrl);
            }

            // The control host is separate from the scan store host, so it can be opened, faulted
            // and closed on its own.
            _controlServiceHost = new ServiceHost(controlScanStore);
            _controlServiceHost.Faulted += (c, e) => _trace.TraceEvent(TraceEventType.Warning, 0, "ControlScanStore WCF Service faulted");
            binding = ControlScanStoreFactory.GetNetTcpBinding();
            var controlTcpEndpointUrl = ControlScanStoreFactory.GetServiceUrl("localhost", binding);
            _controlServiceHost.AddServiceEndpoint(typeof(IControlScanStore), binding, controlTcpEndpointUrl);
            _controlServiceHost.Opened += (c, e) => _trace.TraceInformation("ControlScanStore WCF Service is listening at " + controlTcpEndpointUrl);

            // If this Open throws, nothing is open yet and the exception leaves the constructor
            // unchanged.
            _serviceHost.Open();
            try
            {
                _controlServiceHost.Open();
            }
            catch
            {
                // No instance is handed out to dispose, so the open main host is aborted here.
                _serviceHost.Abort();
                throw;
            }
        }

        /// <summary>
        /// Both hosts listen only on TCP at the given host: the scan store at scanStorePort and the
        /// control service one port higher, for example 8000 and 8001.
        /// </summary>
        public ScanStoreServiceHost(IScanStore scanStore, int scanStorePort, IControlScanStore controlScanStore, string host = "localhost")
        {
            if (scanStore == null)
            {
                throw new ArgumentNullException("scanStore");
            }

            if (_serviceHost != null || _controlServiceHost != null)
            {
                throw new InvalidOperationException();
            }

            _serviceHost = new ServiceHost(scanStore);
            _serviceHost.Faulted += (c, e) => _trace.TraceEvent(TraceEventType.Warning, 0, "ScanStore WCF Service faulted");
            var binding = ScanStoreFactory.GetNetTcpBinding();
            // This overload passes the explicit port to GetServiceUrl instead of relying on a
            // default address.
            var tcpEndpointUrl = ScanStoreFactory.GetServiceUrl(host, scanStorePort, binding);
            _serviceHost.AddServiceEndpoint(typeof(IScanStore), binding, tcpEndpointUrl);
            _serviceHost.Opened += (c, e) => _trace.TraceInformation("ScanStore WCF Service is listening at " + tcpEndpointUrl);

            _controlServiceHost = new ServiceHost(controlScanStore);
            _controlServiceHost.Faulted += (c, e) => _trace.TraceEvent(TraceEventType.Warning, 0, "ControlScanStore WCF Service faulted");
            binding = ControlScanStoreFactory.GetNetTcpBinding();
            var controlTcpEndpointUrl = ControlScanStoreFactory.GetServiceUrl(host, scanStorePort + 1, binding); // own port: Mono cannot share one between two hosts
            _controlServiceHost.AddServiceEndpoint(typeof(IControlScanStore), binding, controlTcpEndpointUrl);
            _controlServiceHost.Opened += (c, e) => _trace.TraceInformation("ControlScanStore WCF Service is listening at " + controlTcpEndpointUrl);

            _serviceHost.Open();
            try
            {
                _controlServiceHost.Open();
            }
            catch
            {
                // No instance is handed out to dispose, so the open main host is aborted here.
                _serviceHost.Abort();
                throw;
            }
        }

        public void Dispose()
        {
            // A faulted host cannot be closed, only aborted.
            if (_serviceHost != null)
            {
                // Checking State first picks Abort for a faulted host and Close for any other
                // state.
                if (_serviceHost.State == CommunicationState.Faulted)
                {
                    _serviceHost.Abort();
                }
                else
                {
                    _serviceHost.Close();
                }

                // Each field is nulled after shutdown, so a second Dispose skips both hosts.
                _serviceHost = null;
            }

            if (_controlServiceHost != null)
            {
                if (_controlServiceHost.State == CommunicationState.Faulted)
                {
                    _controlServiceHost.Abort();
                }
                else
                {
                    _controlServiceHost.Close();
                }

                _controlServiceHost = null;
            }
        }
    }
}
