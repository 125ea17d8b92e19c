using Telvorix.AnalirLight.Core;
using Telvorix.AnalirLight.Core.Core;

namespace Telvorix.AnalirLight.UI.Framework
{
    /// <summary>
    /// DataContext of MainWindow: the page the application is on.
    /// </summary>
    public class WindowViewModel : TelvorixViewModel
    {
        public WindowViewModel(ApplicationViewModel applicationViewModel)
        {
            Application = applicationViewModel;
        }

        public ApplicationViewModel Application { get; }
    }
}
