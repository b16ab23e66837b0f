/*
 * Writes and reads the project header and project rows in the version 19 layout. SaveProjectInfo
 * writes the first project's id, name, control-point count and scanner type, then SeparatorMagic.
 * LoadProjectInfo reads those four values, moves on with SeekTillNextMagic and builds ProjectInfo
 * from them. Project rows carry id, name, creator, description, timestamp and scanner type.
 * LoadProject fills in defaults for the columns this layout does not store.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
    public class DataSetScanningSerializerV19 : DataSetScanningSerializerV18
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV19(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
            : base(dataset,
                   streamReader,
                   streamWriter)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadProjectInfo()
        {
            Guid projectId                  = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            string projectName              = StreamReader.ReadString();
            int numOfCtrlPoints             = StreamReader.ReadInt32();
            int scannerType                 = StreamReader.ReadInt32();
            // Pairs with the SeparatorMagic that SaveProjectInfo writes after the scanner type.
            SeekTillNextMagic();
            ProjectInfo = new ProjectInfo(projectId, projectName, (ScannerType)scannerType)
            {
                NumberOfControlPoints = numOfCtrlPoints
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void SaveProjectInfo()
        {
            // Only the first project row is written, so the dataset must hold at least one project
            // row or the index throws.
            StreamWriter.Write(Dataset.Project[0].ProjectId.ToByteArray());
            StreamWriter.Write(Dataset.Project[0].Name);
            // The count comes from Point rows flagged as control points: 5 points of which 2 are
            // flagged give 2.
            StreamWriter.Write(Dataset.Point.Where(d => d.IsControlPoint).Count());
            StreamWriter.Write(Dataset.Project[0].ScannerType);
            StreamWriter.Write(SeparatorMagic);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadProject()
        {
            Guid projectId                      = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            String name                         = StreamReader.ReadString();
            String creator                      = StreamReader.ReadString();
            String description                  = StreamReader.ReadString();
            DateTime timestamp                  = DateTime.FromBinary(StreamReader.ReadInt64());
            int scannerType                     = StreamReader.ReadInt32();
            // The modification index, station id template and thumbnail id are not in the stream,
            // so fixed defaults fill them: 0, an empty string and an empty guid.
            uint modificationIndex              = 0;
            string stationIdTemplate            = string.Empty;
            Guid thumbnailId                    = Guid.Empty;
            DataSetScanning.ProjectRow row      = Dataset.Project.AddProjectRow(projectId, name, creator, description,
                                      timestamp, scannerType, modificationIndex, stationIdTemplate, thumbnailId);
            DataRows.Add(projectId, row);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Save(DataSetScanning.ProjectRow row)
        {
            StreamWriter.Write((byte)ItemType.PROJECT);
            StreamWriter.Write(row.ProjectId.ToByteArray());
            StreamWriter.Write(row.Name);
            StreamWriter.Write(row.Creator);
            StreamWriter.Write(row.Description);
            StreamWriter.Write(row.Timestamp.ToBinary());
            StreamWriter.Write(row.ScannerType);
        }
    }
}
