/*
 * Hosts a tray-resident window whose Tray frame shows a DeclaracaoQueue page, with a
 * TrayWindowViewModel bound to the window itself. The constructor resolves a logger, event bus and
 * repository from the dependency container. Minimizing hides the window instead of leaving it in
 * the taskbar. BringToForeground restores it near the bottom-right of the work area and builds a
 * file watcher view model from those three services.
 */
namespace Telvorix.AnalirLight.Publication
{
    using System.IO;
    using System.Windows;
    using AnalirLight.Contracts.Persistence;
    using Telvorix.AnalirLight.UI.Framework.ViewModels;
    using Telvorix.AnalirLight.Contracts;
    using Telvorix.AnalirLight.Contracts.Infra;
    using Telvorix.AnalirLight.Core;
    using Telvorix.AnalirLight.Core.Infra;
    using Telvorix.AnalirLight.UI.Framework;
    using Telvorix.AnalirLight.ViewModel;

    /// <summary>
    /// Interaction logic for TrayWindow.xaml
    /// </summary>
    public partial class TrayWindow : Window
    {
        #region Constructors and Destructors

        public ILogger _logger;
        private readonly IEventBus _eventBus;
        private readonly IRepository _repository;

        public TrayWindow()
        {
            this.InitializeComponent();
            Tray.Navigate(new DeclaracaoQueue());
            this.ShowInTaskbar = false;
            this._isExit = false;
            this.DataContext = new TrayWindowViewModel(this);

            this._logger = TelvorixDepedencyContainer.Get<Logger<App>>();
            this._eventBus = TelvorixDepedencyContainer.Get<IEventBus>();
            this._repository = TelvorixDepedencyContainer.Get<IRepository>();
        }

        #endregion

        #region Public Properties
        public bool _isExit { get; set; }

        public FileWatcherViewModel fileWatcher { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Catches minimizing from the title bar or system menu and routes it through
        /// MinimizeToTray, so the window disappears rather than staying as a taskbar entry.
        /// </summary>
        protected override void OnStateChanged(System.EventArgs e)
        {
            if (this.WindowState == System.Windows.WindowState.Minimized)
            {
                this.MinimizeToTray();
            }
            
            base.OnStateChanged(e);
        }

        #endregion

        internal void MinimizeToTray()
        {
            this.WindowState = System.Windows.WindowState.Minimized;
            this.ShowInTaskbar = false;
            this.Hide();
        }

        internal void BringToForeground()
        {
            var vigenciaAno = Utils.GetInstallationPath(TelvorixDepedencyContainer.Get<IConfigurationLocator>().GetConfigValue("Telvorix.AnalirAnoBase"));

            if (this.WindowState == System.Windows.WindowState.Minimized || this.Visibility == System.Windows.Visibility.Hidden || this.Visibility == System.Windows.Visibility.Collapsed)
            {
                this.Show();
                this.WindowState = System.Windows.WindowState.Normal;
            }

            this.Activate();
            // Setting Topmost on and then off raises the window above others without leaving it
            // pinned there.
            this.Topmost = true;
            this.Topmost = false;
            this.Focus();
            // Example: with a work area height of 1040 and a window height of 300, Top becomes
            // 750, so the bottom edge lands 10 pixels past the work area height.
            this.Top = SystemParameters.WorkArea.Height + 10 - this.Height;
            this.Left = SystemParameters.WorkArea.Width + 10 - this.Width;


            // Each call replaces fileWatcher with a new instance. The watcher fields are passed by
            // ref so the method can assign them.
            fileWatcher = new FileWatcherViewModel(_eventBus, _logger, _repository);
            fileWatcher.AddFileWatcherOnDirectory(ref watcher, ref watcherFolder);
        }

        private FileSystemWatcher watcher;
        private FileSystemWatcher watcherFolder;
    }
}
