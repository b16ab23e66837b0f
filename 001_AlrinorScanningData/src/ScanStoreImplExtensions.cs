/*
 * Extension methods over IScanStoreImpl that build plain-text setup, target-scan and traverse
 * reports, carry instrument and target height edits through a traverse, rename a point together
 * with its target scans, and load a user intensity map. The report builders load the project and
 * setup from the store, write a shared header through AppendReportHeader, then append
 * tab-separated tables whose sections depend on the setup method or on which faces were measured.
 * The two traverse edits walk TraverseSetups in stored order, apply the edit, recompute every
 * later station from its own stored heights, then rerun the traverse calculator and commit once
 * through SubmitChanges. GetTraverseStations sorts each station's completed target scans into
 * backsights, foresight and sideshots and links them to project points by name, so ChangePointName
 * renames the scans and the point together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alrinor.Scanning.Library.DataSet;
using Alrinor.Scanning.Mathematics;

namespace Alrinor.Scanning.Data
{
    public static class ScanStoreImplExtensions
    {
        /// <summary>
        /// Maps a setup method to the label printed in the setup report's method banner; any value
        /// not listed in the switch prints "none".
        /// </summary>
        private static string GetSetupMethodName ( SetupMethod setupMethod )
        {
            string result = "";

            switch (setupMethod) {
                case SetupMethod.Standard:         result = "Standard";                      break;
                case SetupMethod.QuickOrientation: result = "Quick Orientation";             break;
                case SetupMethod.SetAzimuth:       result = "Set Azimuth";                   break;
                case SetupMethod.CheckBacksight:   result = "Check Backsight";               break;
                case SetupMethod.Resection4:       result = "Resection (4 param.)";              break;
                case SetupMethod.KnownBacksight:   result = "Known Backsight";               break;
                case SetupMethod.Resection6:       result = "Resection (6 param.)";              break;
                default:                           result = "none";                          break;
            }

            return result;
        }

        /// <summary>
        /// Loads the project, setup and its backsights, then appends sections chosen by
        /// setup.Method. Traced per method: Standard and QuickOrientation get only header, method
        /// banner and the plain results table; SetAzimuth gets observations and the plain results;
        /// CheckBacksight adds residuals; KnownBacksight adds position and height thresholds before
        /// them; Resection4 and Resection6 get thresholds with orientation, observations, residuals
        /// and the resection results table.
        /// </summary>
        public static string GetSetupReport ( this IScanStoreImpl scanStoreImpl, Guid projectId, Guid setupId )
        {
            Project    project   = scanStoreImpl.LoadProject ( projectId );
            Setup      setup     = scanStoreImpl.LoadSetup   ( projectId, setupId );
            Backsight[] backsights = scanStoreImpl.GetBacksights ( projectId, setupId );

            StringBuilder reportBuilder = new StringBuilder (1024);
            AppendReportHeader ( reportBuilder, "Setup Report", project, setup );
            // The GPS block appears only when a last GPS position was stored for the setup; its
            // date and time use the current culture's short date and long time formats.
            if ( setup.LastGpsPosition != null ) {
                reportBuilder.Append       ( "----------------------------------------------------\n" );
                reportBuilder.Append       ( "GPS Position \n" );
                reportBuilder.AppendFormat ( "Latitude:             \t {0}\n", setup.LastGpsPosition.Latitude );
                reportBuilder.AppendFormat ( "Longitude:            \t {0}\n", setup.LastGpsPosition.Longitude );
                reportBuilder.AppendFormat ( "Source:               \t {0}\n", setup.LastGpsPosition.Source );
                reportBuilder.AppendFormat ( "Date: {0}, Time: {1}\n", setup.LastGpsPosition.ReceivedTime.ToShortDateString(), setup.LastGpsPosition.ReceivedTime.ToLongTimeString() );
            }
            reportBuilder.AppendFormat  ( "\n");
            reportBuilder.AppendFormat  ( "----------------------------------------------------\n" );
            reportBuilder.AppendFormat  ( "Setup Method \"{0}\"\n", GetSetupMethodName(setup.Method) );
            reportBuilder.AppendFormat  ( "----------------------------------------------------\n" );
            reportBuilder.AppendFormat  ( "\n");
            
            // A threshold of zero or less counts as not set and prints "---"; a set value prints
            // with four decimals, so 0.005 becomes "0.0050".
            if ( setup.Method == SetupMethod.KnownBacksight ) {
                reportBuilder.AppendFormat  ( "Thresholds\n" );
                reportBuilder.AppendFormat  ( "------------\n" );
                reportBuilder.AppendFormat  ( "Position:            \t {0} m\n", setup.ThresholdPosition > 0 ? setup.ThresholdPosition.ToString("F4") : "---");
                reportBuilder.AppendFormat  ( "Height:              \t {0} m\n", setup.ThresholdHeight   > 0 ? setup.ThresholdHeight.ToString("F4") : "---" );
                reportBuilder.AppendFormat  ( "\n");
            }

            // Same position and height lines as for a known backsight, plus the orientation
            // threshold, which is stored in radians and printed in degrees with up to four
            // decimals.
            if ( setup.Method == SetupMethod.Resection4 || setup.Method == SetupMethod.Resection6 ) {
                reportBuilder.AppendFormat  ( "Thresholds\n" );
                reportBuilder.AppendFormat  ( "------------\n" );
                reportBuilder.AppendFormat  ( "Position:            \t {0} m\n",     setup.ThresholdPosition > 0 ? setup.ThresholdPosition.ToString("F4") : "---");
                reportBuilder.AppendFormat  ( "Height:              \t {0} m\n",     setup.ThresholdHeight   > 0 ? setup.ThresholdHeight.ToString("F4") : "---" );
                if (setup.ThresholdOrientation > 0) {
                    reportBuilder.AppendFormat  ( "Orientation Std Dev: \t {0:0.####} deg\n", Angle.FromRadian(setup.ThresholdOrientation).UnsignedCircle.Degree );
                } else {
                    reportBuilder.AppendFormat  ( "Orientation Std Dev: \t --- deg\n" );
                }
                reportBuilder.AppendFormat  ( "\n");
            }

            // Every method except Standard and QuickOrientation lists observations, including
            // SetAzimuth and any value the label switch maps to "none".
            if ( setup.Method != SetupMethod.Standard && setup.Method != SetupMethod.QuickOrientation ) {
                reportBuilder.AppendFormat  ( "Observations\n" );
                reportBuilder.AppendFormat  ( "------------\n" );
                reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11} \t {5}\n", "Target ID", "Easting", "Northing", "Height", "Target Ht", "Target Type" );
                reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11} \t {5}\n",  "  ",        "[m]",     "[m]",      "[m]",    "[m]",        " " );

                // A backsight without a measured centre gets no observation row, so this table may
                // list fewer targets than the residuals table.
                foreach ( var backsight in backsights ) {
                    if ( backsight.MeasuredCenter != null ) {
                        reportBuilder.AppendFormat ( new DoubleFormatter(3), "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11} \t {5}\n", backsight.Target.Id, backsight.MeasuredCenter.Easting, backsight.MeasuredCenter.Northing, backsight.MeasuredCenter.Height, backsight.Target.TotalHeight, backsight.Target.TypeName );     
                    }
                }
                reportBuilder.AppendFormat  ( "\n");
            }

            // Residuals are listed only for the four methods that compare measured backsights
            // against known coordinates.
            if (setup.Method == SetupMethod.KnownBacksight ||
                setup.Method == SetupMethod.CheckBacksight ||
                setup.Method == SetupMethod.Resection4 ||
                setup.Method == SetupMethod.Resection6) {
                reportBuilder.AppendFormat  ( "Residuals\n" );
                reportBuilder.AppendFormat  ( "---------\n" );
                reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11} \t {5}\n", "Target ID",  "dEasting", "dNorthing", "dHeight", "dHz Dist", "Passed / Failed" );
                reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11} \t {5}\n",  "  ",        "[m]",      "[m]",       "[m]",     "[m]",       " " );
                
                // Backsights excluded from the calculation print "not used"; used backsights whose
                // Delta is null print no row at all.
                foreach ( var backsight in backsights ) {
                    if ( !backsight.UsedForCalculation ) {
                        reportBuilder.AppendFormat  ( new DoubleFormatter(3), "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11} \t {5}\n", backsight.Target.Id, "not used",  "  ", "  ", "  ", "" );    
                    } else if ( backsight.Delta != null ) {
                        // Each check applies only when its threshold is above zero. Example:
                        // ThresholdPosition 0.010 and a horizontal delta of -0.012 gives |−0.012|
                        // > 0.010, so the row reads "Failed" even if the height passes.
                        bool failedHor    = setup.ThresholdPosition > 0 ? Math.Abs(backsight.Delta.HorizontalDistance) > setup.ThresholdPosition : false;
                        bool failedHeight = setup.ThresholdHeight   > 0 ? Math.Abs(backsight.Delta.Height                 ) > setup.ThresholdHeight   : false;
                        reportBuilder.AppendFormat  ( new DoubleFormatter(3), "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11} \t {5}\n", backsight.Target.Id, backsight.Delta.Easting, backsight.Delta.Northing, backsight.Delta.Height, backsight.DeltaHorizontalDistance, (failedHor || failedHeight) ? "Failed" : "Passed" );     
                    }
                }
                reportBuilder.AppendFormat  ( "\n");
            }

            // Resection results: station coordinates and instrument height at three decimals, then
            // the station's coordinate standard deviations at four.
            if ( setup.Method == SetupMethod.Resection4 || setup.Method == SetupMethod.Resection6 ) {
                reportBuilder.AppendFormat  ( "Results\n" );
                reportBuilder.AppendFormat  ( "-------\n" );
                reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11}\n",     "Station ID",        "Easting",                               "Northing",                                "Height",                                     "Instr Ht" );
                reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11}\n",    "  ",                "[m]",                                   "[m]",                                     "[m]",                                        "[m]" );
                reportBuilder.AppendFormat  ( new DoubleFormatter(3),  "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11}\n", setup.StationPoint.Name, setup.StationPoint.Easting,         setup.StationPoint.Northing,         setup.StationPoint.Height,             setup.HeightOverPoint );
                reportBuilder.AppendFormat  ( new DoubleFormatter(4),  "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11}\t \n",       "Std Dev",           setup.StationPoint.CurrentCoordinate.Sigma.Easting,                             setup.StationPoint.CurrentCoordinate.Sigma.Northing,                      setup.StationPoint.CurrentCoordinate.Sigma.Height );
                reportBuilder.AppendFormat  ( "\n");
                reportBuilder.AppendFormat  ( "\n");

                // The 4-parameter resection solves only the orientation kappa, so a single angle
                // and its standard deviation are shown, both converted from radians to degrees.
                if ( setup.Method == SetupMethod.Resection4 ) {
                    reportBuilder.AppendFormat  ( "          \t Orientation\n"                                                      );
                    reportBuilder.AppendFormat  ( "          \t [deg]\n"                                                            );
                    reportBuilder.AppendFormat  ( new DoubleFormatter(3), "{0,-11} \t {1,-13}\n", "", AngleFunctions.Rad2Deg ( setup.Kappa )             );
                    reportBuilder.AppendFormat  ( new DoubleFormatter(4), "{0,-11} \t {1,-13}\n", "Std Dev", AngleFunctions.Rad2Deg ( setup.StationPoint.CurrentCoordinate.Sigma.Kappa ) );
                    // Both sides of the comparison are in radians; with no orientation threshold
                    // set the result is always "Passed".
                    bool failed = setup.ThresholdOrientation > 0 ? setup.StationPoint.CurrentCoordinate.Sigma.Kappa > setup.ThresholdOrientation : false;
                    reportBuilder.AppendFormat  ( new DoubleFormatter(6), "{0,-11} \t {1,-13}\n", "", failed ? "Failed" : "Passed" );
                }

                // For the 6-parameter resection all three rotations are printed, but the pass or
                // fail verdict looks only at the kappa standard deviation, as in the 4-parameter
                // case.
                if ( setup.Method == SetupMethod.Resection6 ) {
                    reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11}\n",  " ",  "RotX",    "RotY",    "RotZ"    );
                    reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11}\n",  " ",  "[deg]",   "[deg]",   "[deg]"   );
                    reportBuilder.AppendFormat  ( new DoubleFormatter(3),  "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11}\n", "", AngleFunctions.Rad2Deg ( setup.Omega ), AngleFunctions.Rad2Deg ( setup.Phi ), AngleFunctions.Rad2Deg ( setup.Kappa ) );
                    reportBuilder.AppendFormat  ( new DoubleFormatter(4),  "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11}\n", "Std Dev", AngleFunctions.Rad2Deg ( setup.StationPoint.CurrentCoordinate.Sigma.Omega ), AngleFunctions.Rad2Deg ( setup.StationPoint.CurrentCoordinate.Sigma.Phi ), AngleFunctions.Rad2Deg ( setup.StationPoint.CurrentCoordinate.Sigma.Kappa ) );
                    bool failed = setup.ThresholdOrientation > 0 ? setup.StationPoint.CurrentCoordinate.Sigma.Kappa > setup.ThresholdOrientation : false;
                    reportBuilder.AppendFormat  ( new DoubleFormatter(6),  "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11}\n", "", "", "", failed ? "Failed" : "Passed" );
                }

            } else {
                // Every method other than the resections ends with one row of station coordinates,
                // instrument height and orientation, the orientation turned from radians into
                // degrees on the unsigned circle.
                reportBuilder.AppendFormat  ( "Results\n" );
                reportBuilder.AppendFormat  ( "-------\n" );
                reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11} \t {5,-11}\n",      "Station ID",      "Easting",                               "Northing",                                "Height",                                     "Instr Ht",   "Orientation" );
                reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11} \t {5,-11}\n",      " ",               "[m]",                                   "[m]",                                     "[m]",                                        "[m]",        "[deg]" );
                reportBuilder.AppendFormat  ( new DoubleFormatter(3),  "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11} \t {5,-11}\n", setup.StationPoint.Name, setup.StationPoint.Easting,         setup.StationPoint.Northing,         setup.StationPoint.Height,             setup.HeightOverPoint,       Angle.FromRadian(setup.Orientation).UnsignedCircle.Degree );
            }

            reportBuilder.AppendFormat  ( "\n");
            return reportBuilder.ToString();
        }

        /// <summary>
        /// Builds the plain-text target scan report in the form of the setup report: the values
        /// the target scan view shows (distances per face, face I minus face II). A missing face
        /// prints "---".
        /// </summary>
        public static string GetResultReport ( this IScanStoreImpl scanStoreImpl, Guid projectId, Guid setupId, Guid resultId )
        {
            // Project and setup come first so the header can be written; a result that is missing
            // or not a target scan leaves target null and raises the ArgumentException below.
            Project project = scanStoreImpl.LoadProject ( projectId );
            Setup   setup   = scanStoreImpl.LoadSetup   ( projectId, setupId );
            var     target  = scanStoreImpl.LoadResult  ( projectId, resultId ) as TargetScanResult;
            if ( target == null ) {
                throw new ArgumentException ( string.Format ( "Result {0} is no target scan", resultId ) );
            }

            StringBuilder reportBuilder = new StringBuilder (1024);
            AppendReportHeader ( reportBuilder, "Target Report", project, setup );
            reportBuilder.AppendFormat  ( "\n");
            reportBuilder.AppendFormat  ( "----------------------------------------------------\n" );
            reportBuilder.AppendFormat  ( "Target \"{0}\"\n", target.Name );
            reportBuilder.AppendFormat  ( "----------------------------------------------------\n" );
            reportBuilder.AppendFormat  ( "\n");
            reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3}\n", "Target ID", "Target Ht", "Target Type", "Faces" );
            reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3}\n", "  ",        "[m]",       " ",           " " );
            // Target ID, total target height, type name and the faces measured, in one row with
            // three decimals for the height.
            reportBuilder.AppendFormat  ( new DoubleFormatter(3), "{0,-11} \t {1,-11} \t {2,-11} \t {3}\n", target.Target.Id, target.Target.TotalHeight, target.Target.TypeName, target.Face );
            reportBuilder.AppendFormat  ( "\n");

            // Each distance is NaN when its centre is null, and NaN propagates through the
            // subtraction, so dDistance is NaN whenever either face is missing.
            double distance       = TargetDistance ( target, setup, target.MeasuredCenter );
            double distanceFaceI  = TargetDistance ( target, setup, target.MeasuredCenterFaceI );
            double distanceFaceII = TargetDistance ( target, setup, target.MeasuredCenterFaceII );
            reportBuilder.AppendFormat  ( "Distances\n" );
            reportBuilder.AppendFormat  ( "---------\n" );
            reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11}\n", "Distance", "Face I", "Face II", "dDistance" );
            reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11}\n", "[m]",      "[m]",    "[m]",     "[m]" );
            reportBuilder.AppendFormat  ( new DoubleFormatter(3), "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11}\n", distance, distanceFaceI, distanceFaceII, distanceFaceI - distanceFaceII );
            reportBuilder.AppendFormat  ( "\n");

            // Face I minus face II, as the view shows it; without both centres it is "---".
            double dEasting = double.NaN, dNorthing = double.NaN, dHeight = double.NaN;
            // Uses CenterFaceI and CenterFaceII, not the measured centres used for the distances
            // above, so the two tables can differ in which faces they treat as present.
            if ( target.CenterFaceI != null && target.CenterFaceII != null ) {
                var delta = target.CenterFaceI - target.CenterFaceII;
                dEasting  = delta.Easting;
                dNorthing = delta.Northing;
                dHeight   = delta.Height;
            }
            reportBuilder.AppendFormat  ( "Face I - Face II\n" );
            reportBuilder.AppendFormat  ( "----------------\n" );
            reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11}\n", "dEasting", "dNorthing", "dHeight" );
            reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11}\n", "[m]",      "[m]",       "[m]" );
            reportBuilder.AppendFormat  ( new DoubleFormatter(3), "{0,-11} \t {1,-11} \t {2,-11}\n", dEasting, dNorthing, dHeight );

            reportBuilder.AppendFormat  ( "\n");
            return reportBuilder.ToString();
        }

        /// <summary>
        /// Builds the plain-text traverse report in the form of the setup report: name, number of
        /// stations, date and state, then one row per station with its coordinates, foresight and
        /// number of sideshots.
        /// </summary>
        public static string GetTraverseReport ( this IScanStoreImpl scanStoreImpl, Guid projectId, Guid traverseId )
        {
            // The header uses the setup of the traverse's first station; with no stations, or when
            // no project setup has that id, setup is null and the header names only the project.
            Project  project  = scanStoreImpl.LoadProject  ( projectId );
            Traverse traverse = scanStoreImpl.LoadTraverse ( projectId, traverseId );
            var      firstSetupId = traverse.TraverseSetups.Select ( x=>x.SetupId ).FirstOrDefault ();
            Setup    setup    = project.Setups.FirstOrDefault ( x=>x.Id == firstSetupId );

            StringBuilder reportBuilder = new StringBuilder (1024);
            AppendReportHeader ( reportBuilder, "Traverse Report", project, setup );
            reportBuilder.AppendFormat  ( "\n");
            reportBuilder.AppendFormat  ( "----------------------------------------------------\n" );
            reportBuilder.AppendFormat  ( "Traverse \"{0}\"\n", traverse.Name );
            reportBuilder.AppendFormat  ( "----------------------------------------------------\n" );
            // Station count, date and state come straight from the stored traverse; the date uses
            // the current culture's formats.
            reportBuilder.AppendFormat  ( "No. of Stations:       \t {0}\n", traverse.NoOfStations );
            reportBuilder.AppendFormat  ( "Date: {0}, Time: {1}\n", traverse.Date.ToShortDateString(), traverse.Date.ToLongTimeString() );
            reportBuilder.AppendFormat  ( "State:                 \t {0}\n", traverse.State );
            reportBuilder.AppendFormat  ( "\n");

            reportBuilder.AppendFormat  ( "Stations\n" );
            reportBuilder.AppendFormat  ( "--------\n" );
            reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11} \t {5}\n", "Station ID", "Easting", "Northing", "Height", "Foresight", "Sideshots" );
            reportBuilder.AppendFormat  ( "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11} \t {5}\n", "  ",         "[m]",     "[m]",      "[m]",    " ",         " " );
            // Rows come from GetTraverseStations, which reloads project and traverse and
            // classifies each station's scans; the foresight column prints "---" when no foresight
            // point was found, and the last column counts sideshots that matched a project point
            // by name.
            foreach ( var station in scanStoreImpl.GetTraverseStations ( projectId, traverseId ) ) {
                reportBuilder.AppendFormat ( new DoubleFormatter(3), "{0,-11} \t {1,-11} \t {2,-11} \t {3,-11} \t {4,-11} \t {5}\n", station.StationPoint.Name, station.StationPoint.Easting, station.StationPoint.Northing, station.StationPoint.Height, station.Foresight != null ? station.Foresight.Name : "---", station.Sideshots.Count() );
            }

            reportBuilder.AppendFormat  ( "\n");
            return reportBuilder.ToString();
        }

        /// <summary>
        /// The head lines every report starts with; without a setup only the project is named.
        /// </summary>
        private static void AppendReportHeader ( StringBuilder reportBuilder, string title, Project project, Setup setup )
        {
            // The title line is prefixed with the instrument type; without a setup the prefix is
            // empty, leaving a leading space before the title.
            reportBuilder.AppendFormat  ( "----------------------------------------------------\n" );
            reportBuilder.AppendFormat  ( "{0} {1}\n", setup != null ? setup.InstrumentType : "", title );
            reportBuilder.AppendFormat  ( "----------------------------------------------------\n" );
            if ( setup != null ) {
                reportBuilder.AppendFormat  ( "Instrument Type:       \t {0}\n", setup.InstrumentType );
                reportBuilder.AppendFormat  ( "Instrument Serial No.: \t {0}\n", setup.InstrumentSerialNr );
                System.Version ver;
                // The firmware line is written only when the firmware text parses as
                // System.Version; for example "1.2.3" is printed, while null or a non-numeric
                // string drops the line.
                if ( System.Version.TryParse ( setup.InstrumentFirmware, out ver )) {
                    reportBuilder.AppendFormat ( "Instrument Firmware:   \t {0}\n", setup.InstrumentFirmware );
                }
            }
            // Project must not be null, because its name is printed unconditionally.
            reportBuilder.AppendFormat  ( "Project:               \t {0}\n", project.Name );
            if ( setup != null ) {
                // Station, ScanWorld name and time stamp are setup fields, so they appear only
                // when a setup was found.
                reportBuilder.AppendFormat  ( "Station ID:            \t {0}\n", setup.StationPoint.Name );
                reportBuilder.AppendFormat  ( "ScanWorld:             \t {0}\n", setup.Name );
                reportBuilder.AppendFormat  ( "Date: {0}, Time: {1}\n", setup.TimeStamp.ToShortDateString(), setup.TimeStamp.ToLongTimeString() );
            }
        }

        /// <summary>
        /// Distance to the target ground as the target scan view computes it; NaN without a centre.
        /// </summary>
        private static double TargetDistance ( TargetScanResult target, Setup setup, SensorVector center )
        {
            // Returning NaN lets the callers print "---" for a face that was never measured
            // instead of calling into the target with a null centre.
            if ( center == null ) return double.NaN;
            return target.GetVectorToTargetGround ( setup, center, true, false ).Distance;
        }

        /// <summary>
        /// NaN becomes "---"; anything else uses fixed-point with the given decimals in the current
        /// culture, so N(1.23456, 3) yields "1.235".
        /// </summary>
        private static string N ( double v, int decimals )
        {
            if ( double.IsNaN(v) ) return "---";
            return v.ToString ( string.Format("F{0}", decimals) );
        }

        /// <summary>
        /// Returns false when the setup belongs to no traverse, otherwise true after committing.
        /// Stations are walked in traverse order: those before the edited setup are untouched, the
        /// edited one gets the new height, and every later one is recomputed from its own stored
        /// height, because the recalcTraverse flag stays set once reached. Example: stations A, B,
        /// C with B edited leaves A alone, changes B, recomputes C.
        /// </summary>
        public static bool ChangeTraverseInstrumentHeight ( this IScanStoreImpl scanStoreImpl, Guid projectId, Guid setupId, double newHeightOverPoint )
        {
            Traverse traverse = scanStoreImpl.LoadTraverseFromSetup ( projectId, setupId );
            if ( traverse == null ) return false;

            // The calculator is created from the traverse before any station is changed and only
            // run after the loop, once all stations carry updated results.
            BackendTraverseCalculator calculator = new BackendTraverseCalculator ( scanStoreImpl, traverse );
            bool recalcTraverse = false;
            foreach ( var traverseSetup in traverse.TraverseSetups ) {
                if ( setupId == traverseSetup.SetupId || recalcTraverse ) {
                    // Last() requires at least one CalculateSetupResult for each processed setup
                    // and takes the last one listed as the current calculation; it is reloaded in
                    // full because the header list was loaded with false.
                    var allResults           = scanStoreImpl.LoadResults ( projectId, traverseSetup.SetupId, false );
                    var calculateResultHeader = allResults.OfType<CalculateSetupResult>().Last();
                    var calculateResult       = scanStoreImpl.LoadResult ( calculateResultHeader.ProjectId, calculateResultHeader.Id, true ) as CalculateSetupResult;
                    if ( setupId == traverseSetup.SetupId ) {
                        System.Console.WriteLine ("ChangeInstrumentHeight {0}: HeightOverPoint {1} => {2}", calculateResult.Setup.StationPoint.Name, calculateResult.Setup.HeightOverPoint, newHeightOverPoint );
                        calculateResult.ChangeInstrumentHeight ( newHeightOverPoint );
                    } else {
                        System.Console.WriteLine ("ChangeInstrumentHeight {0}: HeightOverPoint {1}", calculateResult.Setup.StationPoint.Name, calculateResult.Setup.HeightOverPoint );
                        // Reapplying the unchanged height makes a later station recompute against
                        // the coordinates its predecessors now hold.
                        calculateResult.ChangeInstrumentHeight ( calculateResult.Setup.HeightOverPoint );
                    }
                    scanStoreImpl.InsertOrUpdate ( calculateResult );
                    recalcTraverse = true;

                    // Non-backsight target scans are recomputed with their own unchanged target
                    // height so they follow the updated setup; backsights are skipped because they
                    // belong to the calculation that was just redone.
                    var targetScanResults = allResults.OfType<TargetScanResult>();
                    foreach ( var targetScanResultHeader in targetScanResults ) {
                        bool isBacksight = calculateResult.Backsights.Any ( x => x.Scan.Id == targetScanResultHeader.Id );
                        if ( !isBacksight ) {
                            var targetScanResult = scanStoreImpl.LoadResult ( targetScanResultHeader.ProjectId, targetScanResultHeader.Id, true ) as TargetScanResult;
                            System.Console.WriteLine ("ChangeTargetHeight {0}: Instrument Height {1} TargetHeight {2}", targetScanResultHeader.Target.Id, calculateResult.Setup.HeightOverPoint, targetScanResult.Target.Height );
                            targetScanResult.ChangeTargetHeight ( calculateResult.Setup, targetScanResult.Target.Height );
                            scanStoreImpl.InsertOrUpdate ( targetScanResult );
                        }
                    }
                }
            }
            
            // The traverse itself is written back only when the calculator reports true; the
            // single SubmitChanges then commits every update queued above.
            bool isTargetInTraverse = calculator.RecalculateTraverseResults ();
            if ( isTargetInTraverse ) {
                scanStoreImpl.InsertOrUpdate ( traverse );
            }
            scanStoreImpl.SubmitChanges ();
            return true;
        }

        /// <summary>
        /// Finds the traverse through the scan's setup and returns false if there is none. Stations
        /// whose current calculation uses the scan as a backsight, or whose foresight is the scan,
        /// get the new target height; once such a station was seen, each later station that does
        /// not use the scan is recomputed as in ChangeTraverseInstrumentHeight. Example: a
        /// foresight of station 0 changes the scan at station 0, then recomputes stations 1 onward.
        /// </summary>
        public static bool ChangeTraverseTargetHeight ( this IScanStoreImpl scanStoreImpl, Guid projectId, Guid targetScanResultId, double newTargetHeight )
        {
            Traverse traverse = scanStoreImpl.LoadTraverseFromResult ( projectId, targetScanResultId );
            if ( traverse == null ) return false;

            BackendTraverseCalculator calculator = new BackendTraverseCalculator ( scanStoreImpl, traverse );
            bool recalcTraverse = false;
            foreach ( var traverseSetup in traverse.TraverseSetups ) {
                var allResults           = scanStoreImpl.LoadResults ( projectId, traverseSetup.SetupId, false );
                var calculateResultHeader = allResults.OfType<CalculateSetupResult>().Last();
                // The backsight test reads the header's Backsights, so it relies on the result
                // list loaded with false carrying them.
                if ( calculateResultHeader.Backsights.Any(x=>x.Scan.Id == targetScanResultId) || traverseSetup.ForesightResultId == targetScanResultId ) {
                    // The scan is recomputed against the setup it was measured from, not
                    // necessarily the traverse setup being walked, so a scan matching several
                    // stations is rewritten each time with the same new height.
                    var scanResult = scanStoreImpl.LoadResult ( projectId, targetScanResultId, true ) as TargetScanResult;
                    var setup = scanStoreImpl.LoadSetup ( scanResult.ProjectId, scanResult.SetupId );
                    System.Console.WriteLine ("ChangeTargetHeight {0}: Instrument Height {1} TargetHeight {2} => {3}", scanResult.Target.Id, setup.HeightOverPoint, scanResult.Target.Height, newTargetHeight );
                    scanResult.ChangeTargetHeight ( setup, newTargetHeight );
                    scanStoreImpl.InsertOrUpdate ( scanResult );
                    recalcTraverse = true;
                } else if ( recalcTraverse ) {
                    var calculateResult = scanStoreImpl.LoadResult    ( calculateResultHeader.ProjectId, calculateResultHeader.Id, true ) as CalculateSetupResult;
                    System.Console.WriteLine ("ChangeInstrumentHeight {0}: HeightOverPoint {1}", calculateResult.Setup.StationPoint.Name, calculateResult.Setup.HeightOverPoint );
                    calculateResult.ChangeInstrumentHeight ( calculateResult.Setup.HeightOverPoint );
                    scanStoreImpl.InsertOrUpdate ( calculateResult );

                    var targetScanResults = allResults.OfType<TargetScanResult>();
                    foreach ( var targetScanResultHeader in targetScanResults ) {
                        bool isBacksight = calculateResult.Backsights.Any(x=>x.Scan.Id == targetScanResultHeader.Id );
                        if ( !isBacksight ) {
                            var targetScanResult = scanStoreImpl.LoadResult ( targetScanResultHeader.ProjectId, targetScanResultHeader.Id, true ) as TargetScanResult;
                            System.Console.WriteLine ("ChangeTargetHeight {0}: Instrument Height {1} TargetHeight {2}", targetScanResultHeader.Target.Id, calculateResult.Setup.HeightOverPoint, targetScanResult.Target.Height );
                            targetScanResult.ChangeTargetHeight ( calculateResult.Setup, targetScanResult.Target.Height );
                            scanStoreImpl.InsertOrUpdate ( targetScanResult );
                        }
                    }
                }
            }

            // As in the instrument-height edit, the traverse is saved only when the calculator
            // returns true, and one SubmitChanges commits all changes.
            bool isTargetInTraverse = calculator.RecalculateTraverseResults ();
            if ( isTargetInTraverse ) {
                scanStoreImpl.InsertOrUpdate ( traverse );
            }
            scanStoreImpl.SubmitChanges ();
            return true;
        }

        /// <summary>
        /// Pairs each traverse with each of its stations and returns the first traverse, in project
        /// order, that contains the setup, or null when none does.
        /// </summary>
        private static Traverse LoadTraverseFromSetup ( this IScanStoreImpl scanStoreImpl, Guid projectId, Guid setupId )
        {
            var project = scanStoreImpl.LoadProject ( projectId );
            return project.Traverses
                          .SelectMany ( traverse=>traverse.TraverseSetups, (traverse, traverseSetup) => new { traverse, traverseSetup } )
                          .Where      ( x=>setupId == x.traverseSetup.SetupId )
                          .Select     ( x=>x.traverse )
                          .FirstOrDefault ();
        }

        private static Traverse LoadTraverseFromResult ( this IScanStoreImpl scanStoreImpl, Guid projectId, Guid targetScanResultId )
        {
            // The result is loaded with false, which is enough here because only its SetupId is
            // needed; a missing result yields null, which the caller treats as no traverse.
            Result result = scanStoreImpl.LoadResult ( projectId, targetScanResultId, false );
            if ( result == null ) return null;
            return scanStoreImpl.LoadTraverseFromSetup ( projectId, result.SetupId );
        }

        /// <summary>
        /// Builds one station per traverse setup, in stored order, with its index, flags and
        /// classified scans. First() requires every traverse setup to exist among the project's
        /// setups.
        /// </summary>
        public static List<ITraverseStation> GetTraverseStations ( this IScanStoreImpl scanStoreImpl, Guid projectId, Guid traverseId )
        {
            List<ITraverseStation> traverseStations = new List<ITraverseStation> ();
            Project  project  = scanStoreImpl.LoadProject   ( projectId );
            Traverse traverse = scanStoreImpl.LoadTraverse  ( projectId, traverseId );
            var traverseSetups = traverse.TraverseSetups.ToArray ();
            for ( int i = 0; i < traverseSetups.Length; i++ ) {
                var traverseSetup = traverseSetups[i];
                var setup         = project.Setups.First ( x=>x.Id == traverseSetup.SetupId );
                
                // allowOpen is true for the first station and, for the last station, only when the
                // previous station can close. Example: three stations with LastStationIdx 2 give
                // station 0 true, station 1 false, station 2 the CanClose of station 1; the i-1
                // lookup is reached only when i is not 0.
                bool lastSetup    = i == traverse.LastStationIdx;
                bool allowOpen    = i == 0 || (lastSetup && traverseSetups[i-1].CanClose);
                TraverseStation traverseStation = new TraverseStation ( i, setup, lastSetup, allowOpen );

                var backsights     = scanStoreImpl.GetBacksights ( setup.ProjectId, setup.Id ).ToList ();
                // Only completed target scans are classified; scans in any other state are left
                // out of every list.
                var completedScans = scanStoreImpl.LoadResults   ( setup.ProjectId, setup.Id, false )
                                                  .OfType<TargetScanResult>()
                                                  .Where ( x=>x.TargetScanResultState == TargetScanResultState.Complete )
                                                  .ToList ();
                // All project points are paged in again for each station, since matching below is
                // by point name.
                var pointArr       = scanStoreImpl.GetAllPoints   ( setup.ProjectId );

                var allBacksights   = new List<Point> ();
                Point foresight     = null;
                var allSideshots    = new List<Point> ();
                var sideshotScans   = new List<TargetScanResult> ();

                // A scan that is a backsight is never taken as foresight because the backsight
                // test runs first; everything else not matching the foresight id counts as a
                // sideshot.
                foreach ( var result in completedScans ) {
                    if ( backsights.Any ( b=>b.Scan.Id == result.Id ) ) {
                        // Points are matched to scans by name and the first match wins; a
                        // backsight or sideshot without a matching point is left out of the point
                        // lists.
                        var backsight = pointArr.FirstOrDefault ( p=>p.Name == result.Name );
                        if ( backsight != null ) {
                            allBacksights.Add ( backsight );
                        }
                    } else if ( result.Id == traverseSetup.ForesightResultId ) {
                        // The foresight point may be null if no point has the scan's name, while
                        // ForesightScan is still set.
                        foresight = pointArr.FirstOrDefault ( p=>p.Name == result.Name );
                        traverseStation.ForesightScan = result;
                    } else {
                        var sideshot = pointArr.FirstOrDefault ( p=>p.Name == result.Name );
                        if ( sideshot != null ) {
                            allSideshots.Add ( sideshot );
                        }
                        // Every sideshot scan is kept, even when no point matched it, so
                        // SideshotScans can be longer than Sideshots.
                        sideshotScans.Add ( result );
                    }
                }

                traverseStation.Backsights      = allBacksights;
                traverseStation.Foresight       = foresight;
                traverseStation.Sideshots       = allSideshots;
                traverseStation.BacksightResults = backsights;
                traverseStation.SideshotScans   = sideshotScans;

                traverseStations.Add ( traverseStation );
            }

            return traverseStations;
        }

        /// <summary>
        /// Pages through LoadPoints in chunks of 200 until a page comes back short. Example: 450
        /// points load as 200, 200 and 50, then stop; exactly 400 points need a third call that
        /// returns an empty page.
        /// </summary>
        private static Point[] GetAllPoints ( this IScanStoreImpl scanStoreImpl, Guid projectId )
        {
            List<Point> points = new List<Point> ( 50 );
            int offset    = 0;
            int chunk     = 200;
            int loadedNum = 0;
            do {
                var chunkOfPoints = scanStoreImpl.LoadPoints ( projectId, offset, chunk ).ToArray ();
                points.AddRange ( chunkOfPoints );
                loadedNum = chunkOfPoints.Length;
                // The offset grows by the requested chunk size, which matches the rows read for
                // every full page; a short page ends the loop.
                offset   += chunk;
            } while ( loadedNum == chunk );
            return points.ToArray ();
        }

        /// <summary>
        /// Renames the point and every target scan in every project setup that bears the old name,
        /// keeping the name link GetTraverseStations relies on; all updates are committed by one
        /// SubmitChanges.
        /// </summary>
        public static bool ChangePointName ( this IScanStoreImpl scanStoreImpl, Guid projectId, Guid pointId, string newPointName )
        {
            var point       = scanStoreImpl.LoadPoint ( projectId, pointId );
            // The old name is read before any change, since it is the key for finding the scans to
            // rename.
            var oldPointName= point.Name;

            var project = scanStoreImpl.LoadProject  ( projectId );
            foreach ( var setup in project.Setups ) {
                var scanResults = scanStoreImpl.LoadResults ( projectId, setup.Id, true );
                // Scan results are loaded with true so the full objects are at hand; the list is
                // materialised before the scans are changed.
                var targetScanResults = scanResults.OfType<TargetScanResult>().Where(x=>x.Name == oldPointName).ToList();
                foreach ( var targetScanResult in targetScanResults ) {
                    targetScanResult.Name      = newPointName;
                    // The target id is set to the new name as well, so the reports, which print
                    // Target.Id, show the new name.
                    targetScanResult.Target.Id = newPointName;
                    scanStoreImpl.InsertOrUpdate ( targetScanResult );
                }
            }

            point.Name = newPointName;
            scanStoreImpl.InsertOrUpdate(point);
            scanStoreImpl.SubmitChanges ();
            return true;
        }

        public static UserIntensityMap LoadUserIntensityMapOrDefault ( this IScanStoreImpl scanStoreImpl, ScanResult scanResult )
        {
            // Returns null when the DataSetScanning version is below 3.31. Versions compare part
            // by part, so 3.4 is below 3.31 because 4 < 31, while 3.31 and later load the maps.
            var dataSetScanningVersion = DataSetScanning.Version;
            var expectedVersion        = new Version ( 3, 31 );
            if ( dataSetScanningVersion < expectedVersion ) {
                return null;
            }

            // Loads every user intensity map of the project and returns the one whose id equals
            // the scan result's id, or null when none does.
            return scanStoreImpl
                .LoadUserIntensityMaps ( scanResult.ProjectId )
                .FirstOrDefault        ( x => x.Id == scanResult.Id );
        }
    }
}
