/*
 * Runs a TCP server that accepts clients on a dedicated loop and hands each framed binary request
 * to a dispatcher chosen by a 16-bit service id. Services are registered through AddService into a
 * shared concurrent map that every connection task reads. Start opens the listener and starts the
 * accept loop. Cleanup, reached from Dispose or from a faulted loop, stops the listener and clears
 * the field, which makes the loop's blocked accept throw and the loop return. Each frame is a
 * magic value, a service id and an operation id, then the dispatcher's own payload, then the magic
 * value again.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Alrinor.Scanning.Data
{
    public class BinaryRpcServiceHost : IDisposable
    {
        /// <summary>
        /// Connection and crash events go to the trace source named BINARYRPC, so listeners
        /// configured under that name receive them.
        /// </summary>
        private readonly TraceSource _trace = new TraceSource("BINARYRPC");
        /// <summary>
        /// Concurrent because AddService may run while connection tasks are looking ids up.
        /// </summary>
        private readonly ConcurrentDictionary<ushort, IBinrayRpcDispatcher> _registeredServices = new ConcurrentDictionary<ushort, IBinrayRpcDispatcher>();
        /// <summary>
        /// Read and cleared under lock(this) by ServerLoop and Cleanup; null tells the accept loop
        /// to stop.
        /// </summary>
        private TcpListener _listener;
        /// <summary>
        /// Set under the lock, so a second Dispose returns before reaching Cleanup.
        /// </summary>
        private bool disposed;

        public void AddService(IBinrayRpcDispatcher service)
        {
            // TryAdd keeps the first dispatcher for an id, so a later service with the same
            // BinaryRpcServiceId is dropped without error.
            _registeredServices.TryAdd(service.BinaryRpcServiceId, service);
        }

        public void Start(int port, IPAddress address = null)
        {
            // A second Start while a listener exists is ignored, even with a different port; after
            // Cleanup the field is null, so Start can run again.
            if (_listener != null)
            {
                return;
            }

            // A null address binds every local interface.
            _listener = new TcpListener(address ?? IPAddress.Any, port);
            _listener.Start();
            _trace.TraceEvent(TraceEventType.Information, 0, "Binary RPC Server started at port {0}", port);
            // LongRunning gives the blocking accept loop its own thread instead of occupying a
            // pool thread.
            var serverLoopTask = new Task(ServerLoop, TaskCreationOptions.LongRunning);
            serverLoopTask.Start();
            // If the loop faults, the exception is traced and the listener is stopped and cleared.
            serverLoopTask.ContinueWith(task =>
                {
                    if (task.Exception != null)
                    {
                        _trace.TraceEvent(TraceEventType.Error, 0, "Binary RPC Server crashed {0}", task.Exception);
                    }

                    Cleanup();
                }, TaskContinuationOptions.OnlyOnFaulted);
            serverLoopTask.ContinueWith(task => _trace.TraceEvent(TraceEventType.Information, 0, "Binary RPC Server terminated."), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        private void ServerLoop()
        {
            Thread.CurrentThread.Name = "ServerLoop";
            while (true)
            {
                TcpListener listener;
                // The lock means a concurrent Cleanup either runs first, so the loop exits here,
                // or runs later, so the accept below throws.
                lock (this)
                {
                    if (_listener == null)
                    {
                        return;
                    }

                    listener = _listener;
                }

                TcpClient client;
                try
                {
                    // Blocks until a client connects; once Cleanup stops the listener this throws
                    // and the loop ends quietly.
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }

                client.NoDelay = false;
                // Receive buffer of 1024 * 1024 = 1,048,576 bytes.
                client.ReceiveBufferSize = 1024 * 1024;
                var stream = client.GetStream();
                var reader = new BinaryReader(stream);
                // Reader and writer share one network stream, so a dispatcher reads its request
                // and writes its reply on the same connection.
                var writer = new BinaryWriter(stream);
                _trace.TraceEvent(TraceEventType.Information, 0, "New tcp connection");
                // Each connection gets its own long-running task, so a slow client blocks neither
                // the accept loop nor other clients.
                var connectionTask = new Task(() =>
                    {
                        try
                        {
                            while (true)
                            {
                                var magic = reader.ReadUInt64();
                                if (magic != 4822678189205111)
                                {
                                    throw new Exception("BinaryRPC Server header magic mismatch");
                                }

                                var serviceId = reader.ReadUInt16();
                                var operationId = reader.ReadUInt16();
                                IBinrayRpcDispatcher dispatcher;
                                if (!_registeredServices.TryGetValue(serviceId, out dispatcher))
                                {
                                    throw new Exception("BinaryRPC Server encountered an unregistered service");
                                }

                                // The host does not know the payload length, so the footer check
                                // below only lines up if the dispatcher consumes exactly its own
                                // arguments.
                                dispatcher.BinaryRpcDispatch(operationId, reader, writer);
                                // If the socket is no longer connected after dispatch, the loop
                                // ends without reading the footer.
                                if (!client.Connected)
                                {
                                    break;
                                }

                                magic = reader.ReadUInt64();
                                if (magic != 4822678189205111)
                                {
                                    throw new Exception("BinaryRPC Server footer magic mismatch");
                                }
                            }
                        }
                        catch (SocketException)
                        {
                            _trace.TraceEvent(TraceEventType.Warning, 0, "Tcp connection forcibly closed by remote host");
                        }
                        catch (Exception exception)
                        {
                            // Magic mismatches, unknown service ids and end-of-stream errors all
                            // land here, so the task still completes normally.
                            _trace.TraceEvent(TraceEventType.Warning, 0, "Tcp connection closed - {0}", exception.Message);
                        }
                        finally
                        {
                            try
                            {
                                // Closing the BinaryReader also closes the network stream beneath
                                // it; errors while closing are swallowed.
                                reader.Close();
                            }
                            catch
                            {
                            }
                        }
                    }, TaskCreationOptions.LongRunning);
                // Captured before the task starts, so both continuations can log the address after
                // the socket has been closed.
                var address = ((IPEndPoint)client.Client.RemoteEndPoint).Address;
                connectionTask.ContinueWith(
                    task =>
                        {
                            if (task.Exception != null)
                            {
                                _trace.TraceEvent(TraceEventType.Error, 0, "Connection from {0} crashed with {1}", address, task.Exception);
                            }
                        },
                    TaskContinuationOptions.OnlyOnFaulted);
                connectionTask.ContinueWith(
                    task => _trace.TraceEvent(TraceEventType.Information, 0, "Connection from {0} terminated.", address),
                    TaskContinuationOptions.OnlyOnRanToCompletion);
                connectionTask.Start();
            }
        }

        /// <summary>
        /// The null check under the lock makes repeated calls, from Dispose and from the fault
        /// continuation, harmless.
        /// </summary>
        private void Cleanup()
        {
            lock (this)
            {
                if (_listener != null)
                {
                    _listener.Stop();
                    _listener = null;
                }
            }
        }

        public void Dispose()
        {
            lock (this)
            {
                if (disposed)
                {
                    return;
                }

                disposed = true;
            }

            Cleanup();
        }
    }
}
