namespace Alrinor.Scanning.View.Model
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml;

    /// <summary>
    /// This class is a model of the data copy including all its preview structure 
    /// </summary>
    [DataContract]
    public class DataCopyConfiguration : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Lock for the static instance construction ...
        /// </summary>
        private static readonly object LockStaticConstruction = new object();

        /// <summary>
        /// Trace source
        /// </summary>
        private static readonly TraceSource Tracer = new TraceSource("VIEW");

        /// <summary>
        /// Static Serializer
        /// </summary>
        public static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(DataCopyConfiguration));

        /// <summary>
        /// Instance of singleton
        /// </summary>
        private static DataCopyConfiguration mInstance;

        /// <summary>
        /// File name of configuration 
        /// </summary>
        private static string mfileNameConfiguration;

        /// <summary>
        /// Raised when instance is replaced...
        /// </summary>
        public event EventHandler ReplaceInstanceEvt;

        /// <summary>
        /// Standard property changed event
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public static DataCopyConfiguration Instance
        {
            get
            {
                if (mInstance == null)
                {
                    // Double-checked lock: the outer check skips locking once loaded, the inner
                    // one keeps two threads from both reading the file.
                    lock (LockStaticConstruction)
                    {
                        if (mInstance == null)
                        {
                            mInstance = ReadConfiguration();
                        }
                    }
                }
                return mInstance;
            }
        }
        /// <summary>
        /// Replaces current instance by the new value passed here as input parameter, raises ReplaceInstanceEvt(event)
        /// </summary>
        /// <param name="value"></param>
        public static void ReplaceInstance(DataCopyConfiguration value)
        {
            if ((mInstance != null) && (mInstance.ReplaceInstanceEvt != null))
            {
                // Handlers receive the new configuration as sender, so subscribers can rebind to
                // it; the handlers attached to the old instance are not moved to the new one.
                mInstance.ReplaceInstanceEvt(value, null);
            }

            // This assignment is done outside the lock used by Instance.
            mInstance = value;
        }

        /// <summary>
        /// make default constructor private ...
        /// </summary>
        private DataCopyConfiguration()
        {
        }

        /// <summary>
        /// used to enable/disable monochrome preview
        /// </summary>
        [DataMember]
        public bool MonochromePreview { get; set; }

        /// <summary>
        /// used to enable/disable 3d preview
        /// </summary>
        [DataMember]
        public bool Preview3D { get; set; }

        /// <summary>
        /// Read configuration from file
        /// </summary>
        /// <returns></returns>
        private static DataCopyConfiguration ReadConfiguration()
        {
            if (ViewEnvironment.Instance != null)
            {
                // Without a ViewEnvironment the name stays whatever it was before, null on first
                // load, which leads to the default configuration below.
                mfileNameConfiguration = Path.Combine(ViewEnvironment.Instance.UserConfigFolder, "DataCopy.config");
            }
           
            DataCopyConfiguration c;
            if ((mfileNameConfiguration == null) || !File.Exists(mfileNameConfiguration))
            {
                Tracer.TraceEvent(TraceEventType.Warning, 1, "Configuration File {0} not found, using Default Configuration", mfileNameConfiguration);
                c = new DataCopyConfiguration();
            }
            else
            {
                try
                {
                    using (var sr = XmlReader.Create(mfileNameConfiguration))
                    {
                        // DataContractSerializer does not run constructors, so the deserialized
                        // object gets both flags from the file; a flag missing from the file stays
                        // false.
                        c = (DataCopyConfiguration)Serializer.ReadObject(sr, false);
                    }
                }
                catch (Exception ex)
                {
                    Tracer.TraceEvent(TraceEventType.Warning, 1, "Error reading of configuration file {0}:\n {1}", mfileNameConfiguration, ex.Message);
                    Tracer.TraceEvent(TraceEventType.Warning, 1, "Stack Trace: {0}", ex.StackTrace);
                    // Any read or parse failure falls back to defaults (both previews off) rather
                    // than failing the caller.
                    c = new DataCopyConfiguration();
                }
            }

            return c;
        }

        /// <summary>
        /// Save configuration to file...
        /// </summary>
        public void Save()
        {
            // The file name is only set once ReadConfiguration has run with a ViewEnvironment
            // present; until then Save does nothing.
            if (mfileNameConfiguration == null)
            {
                return;
            }

            // Serializing into memory first means a serializer error throws before the file is
            // touched, so the old file is left as it was; any exception, including a write
            // failure, is swallowed.
            try
            {
                // serialize into memory first...
                var ms = new MemoryStream();
                // This writes the current singleton, not necessarily this object; calling Save on
                // a clone or on a replaced instance still stores what Instance holds now.
                Serializer.WriteObject(ms, Instance);

                // ..write serialized Instance of configuration to disk, creating its folder on first save
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(mfileNameConfiguration)));
                File.WriteAllBytes(Path.GetFullPath(mfileNameConfiguration), ms.ToArray());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Standard way to raise data binding
        /// </summary>
        /// <param name="propName"></param>
        protected virtual void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Internal Clone Function
        /// </summary>
        /// <param name="cloneRef">enabled for internal member copies</param>
        /// <returns></returns>
        internal DataCopyConfiguration Clone(bool cloneRef = true)
        {
            // Both members are bool, so a field copy is complete whatever cloneRef says; event
            // subscribers are not carried over.
            return new DataCopyConfiguration()
            {
                MonochromePreview = MonochromePreview,
                Preview3D = Preview3D
            };
        }

        /// <summary>
        /// Cloneable interface
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            return Clone(true);
        }
    }
}
