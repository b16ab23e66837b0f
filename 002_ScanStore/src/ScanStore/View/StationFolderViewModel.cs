using Alrinor.Scanning.Data;

namespace ScanStore.View
{
    public class StationFolderViewModel : BaseViewModel
    {
        /// <summary>
        /// Fixed label; the folder node carries no data of its own.
        /// </summary>
        public string FolderName { get { return "Stations"; } }
    }
}
