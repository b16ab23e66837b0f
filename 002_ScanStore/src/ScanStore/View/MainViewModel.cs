using System.Collections;
using System.ComponentModel;

namespace ScanStore.View
{
    /// <summary>
    /// Drives the main window. Bare minimum that MainWindow needs to compile; the data source,
    /// tree, jobs and cancel come with the main window (issue 13). The constructor runs before
    /// ViewEnvironment.Init, so it must not create any BaseViewModel.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The tree roots; none until a data source is chosen.
        /// </summary>
        public IEnumerable Items { get; private set; }

        public BaseViewModel SelectedItem { get; set; }

        /// <summary>
        /// True while a background job runs.
        /// </summary>
        public bool ShowCancelButton { get; private set; }

        public bool OnCanCancel()
        {
            return ShowCancelButton;
        }

        public void OnCancel()
        {
        }
    }
}
