/*
 * Shows license text in a dialog that scrolls itself. The constructor binds the window to itself
 * so LicenseText can be bound, and starts a 100 ms timer whose ticks move the view down one step.
 * The timer is disposed when the window closes, and OK closes the dialog with DialogResult true.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace DataCopy.View
{
    /// <summary>
    /// Interaction logic for Licenses.xaml
    /// </summary>
    public partial class Licenses : Window
    {
        public Licenses()
        {
            this.InitializeComponent();
            this.DataContext = this;
            var scrollTimer = new Timer(100);
            scrollTimer.Elapsed += scrollTimer_Elapsed;
            scrollTimer.Start();
            this.Closed += (sender, e) => scrollTimer.Dispose();
        }

        private void scrollTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the scroll step is
            // marshalled onto the window's dispatcher thread before any UI element is touched.
            this.Dispatcher.Invoke(new Action(ScrollDown));
        }

        public string LicenseText { get; set; }

        private void buttonOk_Click(object e, RoutedEventArgs a)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void ScrollDown()
        {
            Tb.ScrollToVerticalOffset(Tb.VerticalOffset + 1);
        }
    }
}
