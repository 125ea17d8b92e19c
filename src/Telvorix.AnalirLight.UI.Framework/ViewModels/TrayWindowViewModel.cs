/*
 * View model of the tray window, holding only the window it was created for.
 */
using System.Windows;
using Telvorix.AnalirLight.Core;

namespace Telvorix.AnalirLight.UI.Framework.ViewModels
{
    /// <summary>
    /// DataContext of the tray window.
    /// </summary>
    public class TrayWindowViewModel : TelvorixViewModel
    {
        public TrayWindowViewModel(Window window)
        {
            Window = window;
        }

        public Window Window { get; }
    }
}
