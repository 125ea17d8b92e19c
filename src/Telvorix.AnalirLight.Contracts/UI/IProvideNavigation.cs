using System.Windows.Controls;

namespace Telvorix.AnalirLight.Contracts.UI
{
    /// <summary>
    /// This is an interface rather then implementation because of the hybrid features defined 
    /// by out application. They should be part of the concretion.
    /// Defines the Navigation container that will be housed in the shell.
    /// If this method gets replaced with Microsoft Prism then just resolve routes to XAML elements and 
    /// frame that houses all the routes.
    /// </summary>
    public interface IProvideNavigation
    {
        /// <summary>
        /// A page is addressed by its string name. ContainerFrame is settable, so the housing Frame
        /// can be supplied after construction.
        /// </summary>
        bool Navigate(string page);

        //ioc to house the frame as the root navigation container.
        Frame ContainerFrame { get; set; }
    }
}
