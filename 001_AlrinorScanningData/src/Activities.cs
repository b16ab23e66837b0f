/*
 * Data contracts for the tasks a scanner runs. Activity carries only an Id, and its four
 * subclasses add the settings of each kind of scan. The KnownType attributes on Activity let the
 * DataContractSerializer send any of those subclasses where an Activity is declared, such as
 * ActivityGroup.Activities, and rebuild the right subclass at the other end. A new subclass needs
 * its own KnownType entry. ActivityGroup names a set of activities and gives the set its own Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// A task the scanner carries out for a setup; its outcome is a Result.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RangeScan))]
    [KnownType(typeof(TargetScan))]
    [KnownType(typeof(ImageScan))]
    [KnownType(typeof(ImageScanExtCam))]
    public class Activity
    {
        [DataMember]
        public Guid Id { get; set; }
    }

    /// <summary>
    /// Resolutions are metres at Distance.
    /// </summary>
    [DataContract]
    public class RangeScan : Activity
    {
        [DataMember]
        public int NumAz { get; set; }

        [DataMember]
        public int NumEl { get; set; }

        [DataMember]
        public FieldOfViewType FieldOfViewType { get; set; }

        [DataMember]
        public RangeScanMode RangeScanMode { get; set; }

        [DataMember]
        public double AzResolution { get; set; }

        [DataMember]
        public double ElResolution { get; set; }

        [DataMember]
        public double Distance { get; set; }
    }

    [DataContract]
    public class TargetScan : Activity
    {
    }

    [DataContract]
    public class ImageScan : Activity
    {
        [DataMember]
        public SensorWindow Window { get; set; }

        [DataMember]
        public int PictureWidth { get; set; }

        [DataMember]
        public int PictureHeight { get; set; }

        [DataMember]
        public bool CompressImage { get; set; }

        [DataMember]
        public WhiteBalance WhiteBalance { get; set; }

        [DataMember]
        public bool AutoExposure { get; set; }

        [DataMember]
        public TimeSpan ExposureTime { get; set; }
    }

    [DataContract]
    public class ImageScanExtCam : Activity
    {
        /// <summary>
        /// Zero means automatic.
        /// </summary>
        [DataMember]
        public TimeSpan IntegrationTime { get; set; }
    }

    /// <summary>
    /// Activities planned together for a setup.
    /// </summary>
    [DataContract]
    public class ActivityGroup
    {
        /// <summary>
        /// Each construction draws a new Id, so two groups built from the same activities still
        /// differ. A deserialized group keeps the Id it was sent with, because the
        /// DataContractSerializer does not run this constructor.
        /// </summary>
        public ActivityGroup(string name, IEnumerable<Activity> activities)
        {
            Id = Guid.NewGuid();
            Name = name;
            // ToArray runs a deferred query once and keeps a snapshot, so later changes to the
            // source do not reach the group; a null sequence throws ArgumentNullException here.
            Activities = activities.ToArray();
        }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public Activity[] Activities { get; set; }
    }
}
