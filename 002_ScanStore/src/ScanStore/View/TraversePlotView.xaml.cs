using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace ScanStore.View
{
	public partial class TraversePlotView : UserControl
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TraversePlotView()
		{
			// Loads the XAML content before the control is used.
			this.InitializeComponent();
		}
	}
}
