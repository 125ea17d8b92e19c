/*
 * Code-behind of the queue page: it binds the page to its view model from the dependency container
 * and turns its menu clicks into events on the IEventBus.
 */
using System.Windows;
using System.Windows.Controls;
using Telvorix.AnalirLight.Contracts;
using Telvorix.AnalirLight.Core;
using Telvorix.AnalirLight.Core.Infra;
using Telvorix.AnalirLight.ViewModel;

namespace Telvorix.AnalirLight.UI.Framework
{
    /// <summary>
    /// The queue shown in the tray window: the DeclaracaoQueueViewModel singleton, and the tray app's commands.
    /// </summary>
    public partial class DeclaracaoQueue : Page
    {
        public DeclaracaoQueue()
        {
            InitializeComponent();
            DataContext = TelvorixDepedencyContainer.Get<DeclaracaoQueueViewModel>();
        }

        /// <summary>
        /// These handlers only publish events; whatever subscribes to the bus opens About,
        /// disconnects or closes the application.
        /// </summary>
        private void OnAboutUs(object sender, RoutedEventArgs e) => TelvorixDepedencyContainer.Get<IEventBus>().Publish(new NotifyOpenAboutUsEvent());

        private void OnDesconectar(object sender, RoutedEventArgs e) => TelvorixDepedencyContainer.Get<IEventBus>().Publish(new NotifyDesconectarEvent());

        private void OnSair(object sender, RoutedEventArgs e) => TelvorixDepedencyContainer.Get<IEventBus>().Publish(new NotifyApplicationCloseEvent());
    }
}
