using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Alrinor.Interop.RpsState;
using Alrinor.Interop.RpsState.Plugin;
using Alrinor.Scanning.ControlScanStoreBinaryRpc;
using Alrinor.Xml;
using Mathematics;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// default implementation of IControlScanStore
    /// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ControlScanStoreService : IControlScanStore, IBinrayRpcDispatcher
    {
        private readonly IScanStoreImpl scanStoreImpl;
        private readonly System.Diagnostics.TraceSource traceSource = new System.Diagnostics.TraceSource("SCANSTORE");
        private readonly Measurement.DebugManager debugManager;

        #region CTOR

        /// <summary>
        /// CTOR of ScanStoreService.
        /// </summary>
        /// <param name="scanStoreImpl">The feature implementation to be used for the back-end of this implementation.</param>
        /// <param name="debugManager"></param>
        public ControlScanStoreService(IScanStoreImpl scanStoreImpl, Measurement.DebugManager debugManager = null)
        {
            this.scanStoreImpl = scanStoreImpl;
            // Without a supplied manager a default one is created with the P20 conversion
            // disabled.
            if(debugManager != null)
            {
                this.debugManager = debugManager;
            }
            else
            {
                this.debugManager = new Measurement.DebugManager();
                this.debugManager.Properties[Measurement.DebugManager.DebugProperties.FinalizeResult_ConvertP20toPts] = "false";
            }
        }

        #endregion

        #region IBinrayRpcDispatcher

        /// <summary>
        /// Serice ID, normally defined in SCS_BINARY_RPC Project (ControlScanStoreBinaryRpc.h/ctrlScanStoreService.cs)
        /// </summary>
        public ushort BinaryRpcServiceId
        {
            get { return 0; }
        }

        /// <summary>
        /// Data write-in- interface.
        /// MethodTypes is defined in ControlScanStoreBinaryRpc ProtocolCodeGenerator Template. 
        /// </summary>
        /// <param name="commandCode"></param>
        /// <param name="dataStreamReader"></param>
        /// <param name="dataStreamWriter"></param>
        public void BinaryRpcDispatch(ushort commandCode, BinaryReader dataStreamReader, BinaryWriter dataStreamWriter)
        {
            switch ((MethodType)commandCode)
            {
                case MethodType.WriteBinaryData:
                    {
                        // Fields are read in a fixed order and width: 16-byte Guid, three Int32
                        // values, two Int64 timestamps, then the Int32 size. The sender must write
                        // them in the same order.
                        var blob = new BinaryData
                        {
                            ResultId = new Guid(dataStreamReader.ReadBytes(Const.LengthGuid)),
                            BinaryType = (BinaryType)dataStreamReader.ReadInt32(),
                            Session = dataStreamReader.ReadInt32(),
                            LineNumber = dataStreamReader.ReadInt32(),
                            TimeStampBegin = dataStreamReader.ReadInt64(),
                            TimeStampEnd = dataStreamReader.ReadInt64(),
                            Size = dataStreamReader.ReadInt32()
                        };
                        // Size comes straight from the wire as a signed Int32; a negative value
                        // would make the buffer allocation and the remaining count meaningless, so
                        // it is rejected first.
                        if (blob.Size < 0)
                        {
                            throw new InvalidDataException("WriteBinaryData: Negative binary data size.");
                        }
                        var data = new MemoryStream();
                        // The buffer is capped at 81920 bytes so a large declared Size does not
                        // allocate one huge array; a Size of zero gives an empty buffer and the
                        // loop below never runs.
                        var buffer = new byte[Math.Min(blob.Size, 81920)];
                        var remaining = blob.Size;
                        while (remaining > 0)
                        {
                            // Read may return fewer bytes than requested, so the loop keeps
                            // reading until exactly Size bytes are copied; e.g. Size 200000 takes
                            // at least three reads of up to 81920 bytes.
                            var bytesRead = dataStreamReader.Read(buffer, 0, Math.Min(buffer.Length, remaining));
                            // A zero return means the stream ended early; failing here stops a
                            // truncated blob from being stored as if complete.
                            if (bytesRead <= 0)
                            {
                                throw new EndOfStreamException("WriteBinaryData: Stream ended before all binary data was received.");
                            }
                            data.Write(buffer, 0, bytesRead);
                            remaining -= bytesRead;
                        }
                        
                        blob.Data = data;
                        // SetLength trims or pads the stream to the declared size and Position is
                        // reset so the store reads the blob from its start.
                        blob.Data.SetLength(blob.Size);
                        blob.Data.Position = 0;

                        this.WriteBinaryData(blob);
                    }
                    break;
                case MethodType.FinalizeResult:
                    { 
                        this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "FinalizeResult: Binary data stored.");
                        // FinalizeResult over the binary channel only acknowledges by writing
                        // RpcCode back; it does not call the FinalizeResult method of this class.
                        dataStreamWriter.Write(RpcCode);
                    }
                    break;
                // Unknown command codes are ignored and nothing is written to the response stream.
                default:
                    return;
            }
        }

        #endregion

        #region IScanStore

        /// <summary>
        /// Inserts or upates the given data object
        /// </summary>
        /// <param name="setup">The Setup to insert or update</param>
        /// <param name="activityGroup">The ActivityGroup to insert or update</param>
        /// <param name="createSetupThumbnail">indicating if thumbnail should be created.</param>
        /// <returns>if process was successful.</returns>
        public bool InsertOrUpdate(Setup setup, ActivityGroup activityGroup, bool createSetupThumbnail)
        {
            // The activity group is written before the setup, and both are committed together
            // after the optional thumbnail.
            this.scanStoreImpl.InsertOrUpdate(setup.ProjectId, activityGroup);
            this.scanStoreImpl.InsertOrUpdate(setup);
            if (createSetupThumbnail == true)
            {
                SetupThumbnail.CreateSetupThumbnail(this.scanStoreImpl, setup);
            }
            this.scanStoreImpl.Commit();
            return true;
        }

        /// <summary>
        /// Checks whether there is sufficient disk space for the given activities
        /// </summary>
        /// <param name="projectId">The id of the project</param>
        /// <param name="activities">The activities to be stored</param>
        /// <returns>true if the disk space is sufficient</returns>
        public bool HasSufficientDiskSpace(Guid projectId, Activity[] activities)
        {
            return this.scanStoreImpl.HasSufficientDiskSpace(projectId, activities);
        }

        /// <summary>
        /// Gets the Project Info for the given id
        /// </summary>
        /// <param name="projectId">The id of the project</param>
        /// <returns>The Project info of the given id</returns>
        public ProjectInfo GetProjectInfo(Guid projectId)
        {
            return this.scanStoreImpl.GetProjectInfo(projectId);
        }

        /// <summary>
        /// Stores the result of a number of blob elements for scanned data
        /// </summary>
        /// <param name="result">The Result to be stored</param>
        /// <param name="binaryTypes">Binary types that will be expected - dependent on activity of scan.</param>
        /// <returns>The path to upload the binary data to</returns>
        public string PrepareTaskResult(Result result, BinaryType[] binaryTypes)
        {
            try
            {
                return this.scanStoreImpl.PrepareTaskResult(result, binaryTypes);
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Critical, 0, ex.Message);
                // Both message and stack trace are traced at Critical level before rethrowing, so
                // the caller still receives the original exception.
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Critical, 0, ex.StackTrace.ToString());
                throw;
            }
        }

        /// <summary>
        /// Writes a binary blob to scanstore
        /// </summary>
        /// <param name="blob">The resident binary data</param>
        public void WriteBinaryData(BinaryData blob)
        {
            try
            {

                this.scanStoreImpl.WriteBinaryData(blob);
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Critical, 0, ex.Message);
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Critical, 0, ex.StackTrace.ToString());
                throw;
            }
        }

        private const ulong RpcCode = 4822678189205111UL;
        private static readonly char[] UnsafeShellCharacters = { '"', '%', '&', '|', '<', '>', '^' };
        private static int fileCount = 0;

        /// <summary>
        /// Finalizes the given result and commits it to the store.
        /// </summary>
        /// <param name="result">The result to finalize</param>
        public void FinalizeResult(Result result)
        {
            // Finalize Scan Result
            this.scanStoreImpl.FinalizeResult(result);
            // The result is committed before the optional conversion, so a failure or skip in the
            // conversion never undoes the stored result.
            this.scanStoreImpl.Commit();

            // IF debug-property is set, convert P20 to ptx
            var debugProperty = this.debugManager.GetProperty(Measurement.DebugManager.DebugProperties.FinalizeResult_ConvertP20toPts);
            // A missing property is treated as "false"; any other value must parse as a boolean or
            // bool.Parse throws after the result has already been committed.
            if (debugProperty == null) debugProperty = false.ToString();
            var doConvertP20ToPtx = bool.Parse(debugProperty);
            if (doConvertP20ToPtx)
            {
                // Hard coded local root path
                var info = this.scanStoreImpl.GetProjectInfo(result.ProjectId);
                var projectDirectory = P20ProjectFormat.GetProjectPath(@"F:\Data", info.Name);

                var r = this.scanStoreImpl.LoadResult(result.ProjectId, result.Id, false);
                // Only TargetScanResult results are converted; other result types finish after the
                // commit.
                if (r is TargetScanResult)
                {
                    // executes the conversation using the ScanLineTool directly on the output file
                    var trgtScanResult = (TargetScanResult) r;

                    // The path is embedded in a cmd.exe command line, so paths containing quote,
                    // percent, ampersand, pipe, redirection or caret characters would alter the
                    // command; such results are skipped with a warning.
                    if (Path.Combine(projectDirectory, trgtScanResult.ScanSlices[0].BlobSliceData.Path).IndexOfAny(UnsafeShellCharacters) >= 0)
                    {
                        this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "FinalizeResult: Result path contains characters not allowed on the command line, conversion skipped.");
                        return;
                    }
                    
                    var args = string.Format(@"-f ""{0}""", Path.Combine(projectDirectory, trgtScanResult.ScanSlices[0].BlobSliceData.Path));
                    // The tool and output file are resolved against the current working directory,
                    // not the assembly location.
                    var dir = Path.GetFullPath(@".\");
                    var filePath = Path.Combine(dir, @"ScanLineTool.exe");
                    // fileCount is static and shared by all callers, so each conversion writes a
                    // distinct scan_N.ptx file in the working directory. The increment is atomic,
                    // so concurrent calls get distinct numbers too.
                    var outputFile = Path.Combine(dir, @"scan_" + (System.Threading.Interlocked.Increment(ref fileCount) - 1) + ".ptx");
                    // The three tool stages are chained through cmd pipes: decode, filter, then
                    // encode, with the final output redirected to the ptx file. Tool and output
                    // paths are quoted, as the working directory may contain spaces.
                    var scriptCmdLine = string.Format(@"""{0}"" decode p20bsl {1} | ""{0}"" convrt rrfilt | ""{0}"" encode ptxenc > ""{2}""", filePath, args, outputFile);

                    using (var proc = new System.Diagnostics.Process
                                   {
                                       StartInfo =
                                           {
                                               FileName = @"cmd",
                                               Arguments = string.Format(@"/C ""{0}""", scriptCmdLine)
                                           }
                                   })
                    {
                        // The process is started and not awaited, so FinalizeResult returns before
                        // the conversion finishes and its exit code is not checked. Disposing
                        // releases only the handle; the conversion runs on.
                        proc.Start();
                    }
                }
            }
        }

        #endregion

        public string[] GetUri()
        {
            // Only IPv4 addresses of the local host are returned; if none exist an exception is
            // thrown rather than an empty array.
            var host = Dns.GetHostEntry(Dns.GetHostName());
            var addresses = new List<string>();
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    addresses.Add(ip.ToString());
                }
            }
            if (addresses.Any())
            {
                return addresses.ToArray();
            }
            else
            {
                throw new Exception("Local IP Address Not Found!");
            }
        }
    }
}
