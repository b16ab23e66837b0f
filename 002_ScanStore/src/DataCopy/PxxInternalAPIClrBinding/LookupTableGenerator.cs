/*
 * Wraps a native lookup-table generator from PxxInternalAPI.dll in a managed object, and defines
 * the event argument types it raises. The constructor gets a native instance handle and hands it
 * to PxxObject. Each instance method then passes that Handle to the matching native function and
 * follows the call with PxxObject.CheckLastError. A caller sets kinematic parameters, then calls
 * Generate, which returns a LookupTable built around the native table handle; Cancel and
 * GetProgress act on the same instance handle. Native notification and progress data reach
 * subscribers through the internal OnNotification and OnProgress methods, which copy the native
 * structures into the event argument classes here.
 */
using System;
using Alrinor.Scanning.Control;
using Alrinor.Scanning.Measurement;
using System.Runtime.InteropServices;

namespace DataCopy.PxxInternalAPIClrBinding
{
    /// <summary>
    /// Progress record copied field by field from the native progress structure in OnProgress; the
    /// setters are private, so the values are fixed once it is constructed.
    /// </summary>
    public class LookupTableGeneratorProgress : EventArgs
    {
        public LookupTableGeneratorProgress(UInt64 current, UInt64 final, double progress, UInt16 threadId)
        {
            Current = current;
            Final = final;
            Progress = progress;
            ThreadId = threadId;
        }

        public UInt64 Current { get; private set; }
        public UInt64 Final { get; private set; }
        public double Progress { get; private set; }
        public UInt16 ThreadId { get; private set; }
    }

    /// <summary>
    /// Carries a native notification's code, category and severity to NotificationEvent
    /// subscribers; it is built in OnNotification.
    /// </summary>
    public class NotificationEventArgs : EventArgs
    {
        #region Public Constructor
        public NotificationEventArgs(NotificationCode code, NotificationCategory category, NotificationSeverity severity)
        {
            Code = code;
            Category = category;
            Severity = severity;
        }
        #endregion
        #region Public Properties
        public NotificationCode Code { get; private set; }
        public NotificationCategory Category { get; private set; }
        public NotificationSeverity Severity { get; private set; }
        #endregion
    }

    public class LookupTableGenerator : PxxObject
    {
        #region Native Methods

        //----------------------------------------------------------------------
        // LookupTableGenerator
        //----------------------------------------------------------------------
        [DllImport("PxxInternalAPI.dll", CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 Pxx_LookupTableGenerator_New();

        [DllImport("PxxInternalAPI.dll", CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void Pxx_LookupTableGenerator_Release(UInt64 instance);

        [DllImport("PxxInternalAPI.dll", CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void Pxx_LookupTableGenerator_SetKinematicParameters(UInt64 instance,
            Pxx_KinematicsParametersRaw kinematicParameters);

        [DllImport("PxxInternalAPI.dll", CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 Pxx_LookupTableGenerator_Generate(UInt64 instance,
            UInt64 serialNumber, int resolution, int temperature, UInt16 threadId);

        [DllImport("PxxInternalAPI.dll", CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void Pxx_LookupTableGenerator_Cancel(UInt64 instance);

        [DllImport("PxxInternalAPI.dll", CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern double Pxx_LookupTableGenerator_GetProgress(UInt64 instance);

        [DllImport("PxxInternalAPI.dll", CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 Pxx_LookupTableGenerator_OnNotification(UInt64 instance, UInt64 queue);

        [DllImport("PxxInternalAPI.dll", CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 Pxx_LookupTableGenerator_OnProgress(UInt64 instance, UInt64 queue);

        #endregion // Native Methods
        #region Public Constructors

        /// <summary>
        /// The native instance is created as the argument to the base constructor, so the base
        /// object holds the handle; the error check runs only after that base constructor has
        /// returned.
        /// </summary>
        public LookupTableGenerator()
            : base(Pxx_LookupTableGenerator_New())
        {
            PxxObject.CheckLastError();
        }

        #endregion // Constructors

        #region Public Methods

        public void SetKinematicParameters(KinematicParameters kinParams)
        {
            // The managed KinematicParameters are converted into the interop wrapper, and its Raw
            // value is what gets passed to native code.
            var kinematicParameters = new Pxx_KinematicsParameters(kinParams);

            Pxx_LookupTableGenerator_SetKinematicParameters(this.Handle, kinematicParameters.Raw);
            PxxObject.CheckLastError();
        }

        #endregion

        #region Public Methods
        public LookupTable Generate(string serialNumber, ScanResolution resolution,
                LookupTableTemperature temperature, UInt16 threadId)
        {
            UInt64 tableHandle;
            // Temperature is mapped first, so an unknown value throws ArgumentOutOfRangeException
            // before any native call or string buffer is made.
            var temp = ToNativeTemperature(temperature);
            // The serial number is marshalled as a null-terminated ANSI buffer whose handle lives
            // only inside this using block, so the native Generate call and its error check must
            // stay inside it.
            using (var serial = new NullTerminatedAnsiStringRaw(serialNumber))
            {
                // Resolution is cast straight to int, while temperature goes through the explicit
                // mapping; threadId is passed on unchanged.
                tableHandle = Pxx_LookupTableGenerator_Generate(Handle, serial.Handle, (int)resolution, (int)temp, threadId);
                PxxObject.CheckLastError();
            }
            // The returned LookupTable keeps the managed resolution and temperature values
            // alongside the native table handle.
            return new LookupTable(tableHandle, resolution, temperature);
        }

        /// <summary>
        /// Translates the managed temperature enum to the native one case by case rather than by a
        /// numeric cast, so the two enums need not share values.
        /// </summary>
        private LookupTable_Temperature ToNativeTemperature(LookupTableTemperature value)
        {
            switch (value)
            {
                case LookupTableTemperature.Low: return LookupTable_Temperature.Low;
                case LookupTableTemperature.Calibration: return LookupTable_Temperature.Calibration;
                case LookupTableTemperature.High: return LookupTable_Temperature.High;
                default: throw new ArgumentOutOfRangeException("temperature", value, null);
            }
        }

        public void Cancel()
        {
            Pxx_LookupTableGenerator_Cancel(this.Handle);
            PxxObject.CheckLastError();
        }

        public double GetProgress()
        {
            double progress = Pxx_LookupTableGenerator_GetProgress(Handle);
            PxxObject.CheckLastError();

            return progress;
        }

        #endregion

        #region Public Events
        public event EventHandler<NotificationEventArgs> NotificationEvent;
        public event EventHandler<LookupTableGeneratorProgress> ProgressEvent;
        #endregion

        #region Protected Methods
        /// <summary>
        /// Frees the native instance created in the constructor, through the PxxObject disposal
        /// path.
        /// </summary>
        protected override void DisposeHandle()
        {
            Pxx_LookupTableGenerator_Release(Handle);
            PxxObject.CheckLastError();
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe on another thread between the
        /// null check and the call cannot cause a NullReferenceException.
        /// </summary>
        internal void OnNotification(Notification_Event Event)
        {
            var handler = NotificationEvent;
            if (handler != null)
            {
                var eventArgs = new NotificationEventArgs(Event.Code, Event.Category, Event.Severity);
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Uses the same local-copy pattern as OnNotification; each call copies the native progress
        /// fields into a new LookupTableGeneratorProgress.
        /// </summary>
        internal void OnProgress(LookupTableGenerator_Progress progress)
        {
            var handler = ProgressEvent;

            if (handler != null)
            {
                var eventArgs = new LookupTableGeneratorProgress(progress.Current, progress.Final, progress.Progress, progress.ThreadId);
                handler(this, eventArgs);
            }
        }
        #endregion
    }
}
