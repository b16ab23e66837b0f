/*
 * Builds the child list for one project folder from the projects in a scan store. The constructor
 * stores the folder name and the scan control, then runs BuildItems once and keeps the result as
 * an array. Later changes in the store do not reach that list; only a new instance picks them up.
 * Whether a scan control was passed decides which projects BuildItems leaves out.
 */
namespace ScanStore.View
{
    using System.Linq;
    
    using System.Collections.Generic;
    using System;
    using System.Windows;
    using Alrinor.Scanning;
    using Alrinor.Scanning.Control;
    using Alrinor.Scanning.Data;

    public class ProjectFolderViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Must be assigned before BuildItems runs, because its filter reads this field.
        /// </summary>
        public IScanControl ScanControl;
        private readonly string folderName_;

        #endregion Fields

        #region Constructors

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ProjectFolderViewModel(string folderName, IScanStore scanStore, IScanControl scanControl)
            : base(scanStore)
        {
            this.folderName_ = folderName;
            this.ScanControl = scanControl;
            // ToArray runs the lazy iterator once, here, so the filter sees the scan control as it
            // was at construction.
            this._items = BuildItems().ToArray();
        }

        #endregion Constructors

        #region Properties

        public string FolderName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return folderName_; }
        }

        public int NumberOfProjects
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Queries the store on every read and counts every project, including
                // display-folder projects that BuildItems skips, so this count can be higher than
                // the number of items.
                return this.ScanStore.GetProjects().Count();
            }
        }

        #endregion Properties

        #region Methods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IEnumerable<BaseViewModel> BuildItems()
        {
            // ToArray takes a snapshot of the project list before any view models are created.
            foreach (var projectInfo in this.ScanStore.GetProjects().ToArray())
            {
                // When a scan control is present, projects in the display folder are not listed;
                // without one, every project is listed.
                if (this.ScanControl != null && projectInfo.Location == StorageLocation.DisplayFolder)
                {
                    continue;
                }

                yield return new ProjectViewModel(projectInfo, this.ScanStore);
            }
        }

        #endregion Methods
    }
}
