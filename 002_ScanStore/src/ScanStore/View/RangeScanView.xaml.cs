/*
 * Code-behind for the range scan view, which only loads its XAML-defined content.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace ScanStore.View
{
	public partial class RangeScanView : UserControl
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RangeScanView()
		{
			this.InitializeComponent();
		}
	}
}
