/*
 * Main window, bound to the WindowViewModel from the container, which can show or hide its loading
 * overlay.
 */
using System.Windows;
using Telvorix.AnalirLight.Core;
using Telvorix.AnalirLight.Core.Infra;

namespace Telvorix.AnalirLight.UI.Framework
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = TelvorixDepedencyContainer.Get<WindowViewModel>();
        }

        public void ToggleLoadingOverlay(ToggleLoadingEvent loadingEvent)
        {
            // Dispatcher.Invoke runs the change on the window's UI thread, as WPF requires, so the
            // event may arrive from any thread; the call waits until the change is done.
            Dispatcher.Invoke(() => LoadingOverlay.Visibility = loadingEvent.Show ? Visibility.Visible : Visibility.Collapsed);
        }
    }
}
