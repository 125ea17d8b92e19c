using System;
using System.Windows.Controls;
using Telvorix.AnalirLight.Core.Infra;
using Telvorix.AnalirLight.ViewModel;

namespace Telvorix.AnalirLight.UI.Framework.Pages
{
    /// <summary>
    /// The sign-in page of the OpenID server in the embedded browser; LoginViewModel follows its navigation.
    /// </summary>
    public partial class LoginPage : Page
    {
        public LoginPage()
        {
            InitializeComponent();
            var loginViewModel = TelvorixDepedencyContainer.Get<LoginViewModel>();
            DataContext = loginViewModel;
            Browser.Navigated += loginViewModel.WebBrowserNavigated;
            Browser.Navigate(new Uri(loginViewModel.AuthenticationURL));
        }
    }
}
