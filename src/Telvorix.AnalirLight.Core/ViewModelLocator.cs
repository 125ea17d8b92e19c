/*
 * Holds the authentication flag with a static change event, and hands out the container's
 * ApplicationViewModel.
 */
using System.ComponentModel;
using Telvorix.AnalirLight.Core.Core;
using Telvorix.AnalirLight.Core.Infra;

namespace Telvorix.AnalirLight.Core
{
    /// <summary>
    /// The application-wide state the tray menu and the view models share.
    /// </summary>
    public static class ViewModelLocator
    {
        private static bool _isUserAuthenticated;

        public static event PropertyChangedEventHandler PropertyChanged;

        public static bool IsUserAuthenticated
        {
            get { return _isUserAuthenticated; }
            set
            {
                // The setter raises PropertyChanged with a null sender on every assignment, even
                // when the value is unchanged.
                _isUserAuthenticated = value;
                PropertyChanged?.Invoke(null, new PropertyChangedEventArgs(nameof(IsUserAuthenticated)));
            }
        }

        /// <summary>
        /// Resolved from the container on each read, so whether it is shared depends on how it is
        /// registered.
        /// </summary>
        public static ApplicationViewModel ApplicationViewModel => TelvorixDepedencyContainer.Get<ApplicationViewModel>();
    }
}
