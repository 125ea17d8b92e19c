/*
 * Shows the About window, kept off the taskbar, with the entry assembly's version in its label;
 * clicking its hyperlink opens the link and recolors it.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Navigation;

namespace Telvorix.AnalirLight.Publication 
{    
    public partial class AboutUs : Window
    {
        public AboutUs()
        {
            InitializeComponent();
            this.ShowInTaskbar = false;
            this.lblVersaoVal.Content = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            website.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#551A8B"));
            // Marking the event handled stops the window from navigating itself after the URI has
            // been launched.
            e.Handled = true;
        }       
    }
}
