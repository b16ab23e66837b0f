/*
 * Groups a project's traverses under one tree node with the fixed label Traverses, building a
 * TraverseViewModel for each traverse when the node is created.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Alrinor.Scanning.Common.Logging;
using Alrinor.Scanning.Control;
using Alrinor.Scanning.Data;
using Alrinor.Scanning.Data.Schema;

namespace ScanStore.View
{
    public class TraverseFolderViewModel : BaseViewModel
    {
        /// <summary>
        /// The project is fetched by id only once, and ToArray fixes the children, so traverses
        /// added later do not appear under this node.
        /// </summary>
        public TraverseFolderViewModel(ProjectInfo projectInfo, IScanStore scanStore)
            : base(scanStore)
        {
            // One child per traverse of the project, in the project's order.
            _items = scanStore.GetProject(projectInfo.Id).Traverses.Select(traverse => new TraverseViewModel(traverse, scanStore)).ToArray();
        }

        public string FolderName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "Traverses";
            }
        }
    }
}
