/*
 * Code-behind for a WPF user control; its constructor only calls InitializeComponent to build its
 * XAML-defined content.
 */
namespace ScanStore.View {
    
    
    /// <summary>
    /// TargetScanView
    /// </summary>
    public partial class TargetScanView : System.Windows.Controls.UserControl {
        
        public TargetScanView() {
            InitializeComponent();
        }
    }
}
