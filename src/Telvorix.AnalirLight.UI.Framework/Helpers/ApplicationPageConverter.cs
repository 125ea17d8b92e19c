/*
 * Binding converter from an ApplicationPage value to the page object MainWindow should show.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Telvorix.AnalirLight.Core.Core;
using Telvorix.AnalirLight.UI.Framework.Pages;

namespace Telvorix.AnalirLight.UI.Framework.Helpers
{
    /// <summary>
    /// The page MainWindow shows for ApplicationViewModel.CurrentPage: both login pages open the sign-in browser anew.
    /// </summary>
    public class ApplicationPageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed straight to ApplicationPage, so a value of another type throws
            // InvalidCastException.
            switch ((ApplicationPage)value)
            {
                case ApplicationPage.LoginPage:
                case ApplicationPage.LoginForm:
                    // A new LoginPage is built on every conversion, and its constructor navigates
                    // the browser to the sign-in address, so each change to either login page
                    // starts sign-in afresh.
                    return new LoginPage();
                default:
                    // Every other page converts to null, so nothing is shown.
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
