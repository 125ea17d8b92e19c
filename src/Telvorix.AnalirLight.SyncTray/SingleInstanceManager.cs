using System;
using System.Threading;
using Microsoft.VisualBasic.ApplicationServices;
using Telvorix.AnalirLight.Core.Infra;
using System.Windows;
using Telvorix.AnalirLight.Resources.Properties;

namespace Telvorix.AnalirLight.Publication 
{
    // Using VB bits to detect single instances and process accordingly: 
    //  * OnStartup is fired when the first instance loads 
    //  * OnStartupNextInstance is fired when the application is re-run again  
    // NOTE: it is redirected to this instance thanks to IsSingleInstance 
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        private App application;
        private AppDomain appDomain = AppDomain.CurrentDomain;
        static System.Windows.Forms.Timer s_timeout = new System.Windows.Forms.Timer();

        public SingleInstanceManager()
        {
            IsSingleInstance = true;
            // Registered before App exists, so the handler must cope with application being null.
            appDomain.UnhandledException += new System.UnhandledExceptionEventHandler(AppDomain_UnhandledException);

            // Runs once per process, before the first App is created.
            Telvorix.AnalirLight.ViewModel.AutoMapperConfiguration.Configure();
        }

        private void AppDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            var error = e.ExceptionObject as Exception;

            // The logged, localized message needs an App with a logger; any other failure falls
            // back to the raw exception text.
            if (this.application?.logger != null && error != null)
            {
                application?.logger?.Error(ApplicationResources.ERROR_CAPTION, error);

                MessageBox.Show(ApplicationResources.ERROR_EXCEPTION,
                   ApplicationResources.ERROR_CAPTION,
                   MessageBoxButton.OK,
                   MessageBoxImage.Error);
            }
            else
            {
                application?.MainWindow?.Hide();
                MessageBox.Show(Convert.ToString(e.ExceptionObject));
            }

            // Always ends the process with -1 after reporting, whichever branch ran.
            Environment.Exit(-1);
        }

        /// <summary>
        /// This is called only when the program is launched un-initialized
        /// </summary>
        /// <param name="eventArgs">Event args</param>
        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs)
        {
            application = new App();
            // Run blocks until the WPF app exits; returning false then tells the base class not to
            // start its own main form.
            application.Run();
            return false;
        }

        /// <summary>
        /// This is called when the program is launched when an instance is already running
        /// </summary>
        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);

            eventArgs.BringToForeground = true;
            // application is set in OnStartup, which is still blocked in Run when later launches
            // arrive.
            application.QueueClickEvent(this, eventArgs);
        }
    }
}
