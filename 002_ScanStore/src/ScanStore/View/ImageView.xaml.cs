/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined layout through
 * InitializeComponent.
 */
namespace ScanStore.View {
    
    
    /// <summary>
    /// ImageView
    /// </summary>
    public partial class ImageView : System.Windows.Controls.UserControl {
        
        public ImageView() {
            InitializeComponent();
        }
    }
}
