using System.Linq;
using Alrinor.Scanning.Data;

namespace ScanStore.View
{
    public class StationFolderViewModel : BaseViewModel
    {
        public StationFolderViewModel(ProjectInfo projectInfo, IScanStore scanStore)
            : base(scanStore)
        {
            // One child per station of the project, in the project's order.
            _items = scanStore.GetProject(projectInfo.Id).Stations.Select(station => new StationViewModel(station, scanStore)).ToArray();
        }

        /// <summary>
        /// Fixed label; the folder node carries no data of its own.
        /// </summary>
        public string FolderName { get { return "Stations"; } }
    }
}
