/*
 * Runs a WPF app that lives in the system tray. At startup it fixes the culture, loads the shared
 * styles, fills the SimpleInjector container, warms the cache repository and scheduler, then
 * builds the tray icon and its reused windows and opens the login page. After startup, control
 * arrives through tray-menu clicks and through event-bus messages that map onto the same handlers.
 * Windows are created once, and their Closing handlers hide them instead of closing them until
 * `_isExit` is set. The menu items are enabled or disabled to follow the `ViewModelLocator`
 * authentication state.
 */
namespace Telvorix.AnalirLight.Publication
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Threading;
    using System.Windows;

    using log4net;
    using log4net.Config;

    using Telvorix.AnalirLight.Contracts;
    using Telvorix.AnalirLight.Contracts.Infra;
    using Telvorix.AnalirLight.Contracts.Messaging;
    using Telvorix.AnalirLight.Contracts.Persistence;
    using Telvorix.AnalirLight.Contracts.Security;
    using Telvorix.AnalirLight.Contracts.Services;
    using Telvorix.AnalirLight.Contracts.UI;
    using Telvorix.AnalirLight.Core;
    using Telvorix.AnalirLight.Core.Core;
    using Telvorix.AnalirLight.Core.Infra;
    using Telvorix.AnalirLight.Domain.AppServices;
    using Telvorix.AnalirLight.Messaging;
    using Telvorix.AnalirLight.Persistence;
    using Telvorix.AnalirLight.Persistence.Repositories;
    using Telvorix.AnalirLight.Resources.Properties;
    using Telvorix.AnalirLight.Security;
    using Telvorix.AnalirLight.UI.Framework;
    using Telvorix.AnalirLight.UI.Framework.Helpers;
    using Telvorix.AnalirLight.ViewModel;

    using Application = System.Windows.Application;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Fields

        /// <summary>
        /// Tray icon that owns the context menu and error balloons; ExitClick disposes it and sets
        /// it to null.
        /// </summary>
        private System.Windows.Forms.NotifyIcon _notifyIcon;
        
        /// <summary>
        /// The main window and the windows in the next fields are created once in
        /// SetupTrayApplication and reused for the app's lifetime.
        /// </summary>
        private TrayWindow _trayWindow;

        private AboutUs _aboutUsWindow;

        private AlertMessage _alertMessageWindow;

        private System.Windows.Forms.ToolStripItem _loginItem;

        private System.Windows.Forms.ToolStripItem _publicationQueueItem;

        private System.Windows.Forms.ToolStripItem _sairItem;

        private System.Windows.Forms.ToolStripItem _diconnectItem;

        /// <summary>
        /// Resolved in OnStartup only after SetupContainer has run, so it is null before then.
        /// </summary>
        public ILogger logger;

        private IEventBus bus;

        /// <summary>
        /// Set only by ExitClick; while false, every Closing handler here cancels the close and
        /// hides the window instead.
        /// </summary>
        private bool _isExit;

        #endregion

        #region Public Properties

        public bool ShowParameterPageOnStart { get; set; }

        #endregion

        #region Public Methods and Operators

        public void Activate()
        {
            // Restores a minimized main window first, because Activate alone does not bring it out
            // of the minimized state.
            if (this.MainWindow.WindowState == WindowState.Minimized)
            {
                this.MainWindow.WindowState = WindowState.Normal;
            }

            this.MainWindow.Activate();
        }

        public void ShowLoginPage()
        {
            // Resolved per call (LoginViewModel is registered without a singleton lifestyle), so
            // this acts on a fresh instance.
            TelvorixDepedencyContainer.Get<LoginViewModel>().CheckIfSessionExists();
        }

        #endregion

        #region Methods

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Reads the log4net settings from the application configuration before anything can
            // log.
            XmlConfigurator.Configure();
            
            // Brazilian Portuguese culture whose long-date pattern is changed to month then
            // four-digit year.
            var ci = System.Globalization.CultureInfo.CreateSpecificCulture("pt-BR");
            ci.DateTimeFormat.LongDatePattern = "MM/yyyy";

            // Default cultures cover threads created later; the two lines after them cover the
            // current UI thread, which already exists.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = ci;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = ci;

            System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;

            // Makes WPF elements use the same culture for bindings and formatting; this must run
            // before any FrameworkElement is created, and WPF allows it only once per type.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));

            // The handler touches menu items that CreateContextMenu only creates later in this
            // method.
            ViewModelLocator.PropertyChanged += ViewModelLocator_PropertyChanged;

            this.AddResourceDictionaries();
            // The container must be filled before the logger, repository, scheduler and windows
            // below are resolved or created.
            this.SetupContainer();

            this.logger = TelvorixDepedencyContainer.Get<Logger<App>>();
            this.InitializeRepository();
            this.InitializeScheduler();
            // Creates MainWindow, so ShowMainWindow and ShowLoginPage must come after it.
            this.SetupTrayApplication();
            this.ShowMainWindow();

            this.ShowLoginPage();

            // ORs TLS 1.2 into the existing flags, so protocols that are already enabled stay on.
            if (!ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12))
            {
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }
        }

        private void InitializeScheduler()
        {
            // Resolving the singleton makes the container build the scheduler service at startup.
            var schedulerService = TelvorixDepedencyContainer.Get<ISchedulerService>();
        }

        private void ViewModelLocator_PropertyChanged(
            object sender, 
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Login is offered only while signed out; disconnect and the queue only while signed
            // in.
            _loginItem.Enabled = !ViewModelLocator.IsUserAuthenticated;
            _diconnectItem.Enabled = ViewModelLocator.IsUserAuthenticated;
            _publicationQueueItem.Enabled = ViewModelLocator.IsUserAuthenticated;
        }

        private void InitializeRepository()
        {
            // Fills the repository from the local cache database; the container registrations from
            // SetupContainer must already exist.
            CacheInitializer.InitializeRepoFromCacheDb();
        }

        private void AddResourceDictionaries()
        {
            // Each dictionary is loaded by pack URI from the UI.Framework assembly and merged into
            // application scope, so every window can use these styles by key.
            Current.Resources.MergedDictionaries.Add(
                new ResourceDictionary
                    {
                        Source =
                            new Uri(
                            "pack://application:,,,/Telvorix.AnalirLight.UI.Framework;component/Styles/Colors.xaml")
                    });

            Current.Resources.MergedDictionaries.Add(
                new ResourceDictionary
                    {
                        Source =
                            new Uri(
                            "pack://application:,,,/Telvorix.AnalirLight.UI.Framework;component/Styles/Fonts.xaml")
                    });

            Current.Resources.MergedDictionaries.Add(
                new ResourceDictionary
                    {
                        Source =
                            new Uri(
                            "pack://application:,,,/Telvorix.AnalirLight.UI.Framework;component/Styles/Texts.xaml")
                    });

            Current.Resources.MergedDictionaries.Add(
                new ResourceDictionary
                    {
                        Source =
                            new Uri(
                            "pack://application:,,,/Telvorix.AnalirLight.UI.Framework;component/Styles/Buttons.xaml")
                    });

            Current.Resources.MergedDictionaries.Add(
                new ResourceDictionary
                    {
                        Source =
                            new Uri(
                            "pack://application:,,,/Telvorix.AnalirLight.UI.Framework;component/Styles/ComboBoxs.xaml")
                    });
            
            Current.Resources.MergedDictionaries.Add(
                new ResourceDictionary
                    {
                        Source =
                            new Uri(
                            "pack://application:,,,/Telvorix.AnalirLight.UI.Framework;component/Styles/DatePickers.xaml")
                    });
            
            Current.Resources.MergedDictionaries.Add(
                new ResourceDictionary
                    {
                        Source =
                            new Uri(
                            "pack://application:,,,/Telvorix.AnalirLight.UI.Framework;component/Styles/Controls.xaml")
                    });

            Current.Resources.MergedDictionaries.Add(
                new ResourceDictionary
                    {
                        Source =
                            new Uri(
                            "pack://application:,,,/Telvorix.AnalirLight.UI.Framework;component/Styles/DataGridStyles.xaml")
                    });
        }

        private void SetupContainer()
        {
            // One locator instance serves both the registration below and the database file name
            // in this method.
            var configLocator = new ConfigurationLocator();
            TelvorixDepedencyContainer.Container.RegisterSingleton<IConfigurationLocator>(configLocator);

            // Folder under the user's roaming AppData; it is created if missing, because the
            // database file is opened inside it.
            var dbPath = $@"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\Prosoft\Analir Sync\";

            if (!Directory.Exists(dbPath))
            {
                Directory.CreateDirectory(dbPath);
            }

            TelvorixDepedencyContainer.Container.RegisterSingleton(new ApplicationViewModel());
            // Singleton connection to the file named by the "Telvorix.Local.DataBase" config value
            // inside dbPath.
            TelvorixDepedencyContainer.Container.Register<IDbConnection>(() => new DbConnection(dbPath + configLocator.GetConfigValue("Telvorix.Local.DataBase")), SimpleInjector.Lifestyle.Singleton);

            TelvorixDepedencyContainer.Container.Register<IProvideCacheRepository, CacheRepository>(SimpleInjector.Lifestyle.Singleton);
            TelvorixDepedencyContainer.Container.Register<IDeclaracaoArquivoCacheRepository, DeclaracaoArquivoCacheRepository>(SimpleInjector.Lifestyle.Singleton);  
            TelvorixDepedencyContainer.Container.Register<IDeclaracaoArquivoSincronizarRepository, DeclaracaoArquivoSincronizarRepository>(SimpleInjector.Lifestyle.Singleton);
            TelvorixDepedencyContainer.Container.Register<IManageMemCacheDbSync, CacheSyncManager>(SimpleInjector.Lifestyle.Singleton);
            TelvorixDepedencyContainer.Container.Register<IRepository, InMemoryRepository>(SimpleInjector.Lifestyle.Singleton);
            
            // No lifestyle is given for these auth services, so SimpleInjector uses its default
            // (transient unless the container says otherwise).
            TelvorixDepedencyContainer.Container.Register<IRefreshTokenCacheService, RefreshTokenCacheService>();
            TelvorixDepedencyContainer.Container.Register<ILoginCacheService, LoginCacheService>();
            TelvorixDepedencyContainer.Container.Register<IAuthProvider, AuthProvider>();
            TelvorixDepedencyContainer.Container.Register<ITokenProvider, TokenProvider>();

            TelvorixDepedencyContainer.Container.Register<WindowViewModel>();
            TelvorixDepedencyContainer.Container.Register<MainWindow>();
            TelvorixDepedencyContainer.Container.Register<LoginViewModel>();
            // The queue view model is a singleton, so every consumer shares one queue state.
            TelvorixDepedencyContainer.Container.Register<DeclaracaoQueueViewModel>(SimpleInjector.Lifestyle.Singleton);

            // Batch-registers every closed IDataSyncService<T> implementation found in
            // DeclaracaoService's assembly.
            TelvorixDepedencyContainer.Container.Register(
                typeof(IDataSyncService<>), 
                new[] { typeof(DeclaracaoService).Assembly });

            // Each consumer of ILogger gets Logger<ConsumerType>, for example a class Foo receives
            // Logger<Foo>; the predicate accepts every consumer, and each closed logger type is a
            // singleton.
            TelvorixDepedencyContainer.Container.RegisterConditional(
                typeof(ILogger),
                c => typeof(Logger<>).MakeGenericType(c.Consumer.ImplementationType),
                 SimpleInjector.Lifestyle.Singleton,
                 c => true);

            TelvorixDepedencyContainer.Container.Register(typeof(IHttpServiceClient<>), typeof(HttpServiceClient<>));

            // Batch-registers the IAppService<T> implementations from the same assembly as
            // transients.
            TelvorixDepedencyContainer.Container.Register(typeof(IAppService<>),
                new[] { typeof(DeclaracaoService).Assembly },
                SimpleInjector.Lifestyle.Transient);

            TelvorixDepedencyContainer.Container.Register<ISchedulerService, FileResyncSchedulerService>(SimpleInjector.Lifestyle.Singleton);

            // The same bus instance is registered as IEventBus and handed to Notification, so
            // notifications and subscribers share one bus.
            var eventBus = new EventBus();
            TelvorixDepedencyContainer.Container.RegisterSingleton<IEventBus>(eventBus);
            TelvorixDepedencyContainer.Container.RegisterSingleton<INotification>(new Notification(eventBus));
        }

        private void SetupTrayApplication()
        {
            _notifyIcon = new System.Windows.Forms.NotifyIcon();

            // MainWindow is created directly, not through the container, and is assigned here
            // before any bus handler can reach it.
            this.MainWindow = new MainWindow();

            _trayWindow = new TrayWindow();
            _aboutUsWindow = new AboutUs();
            _alertMessageWindow = new AlertMessage();

            // Each Closing handler hides its window, so these windows can be shown again later.
            this.MainWindow.Closing += this.MainWindowClosing;
            _trayWindow.Closing += this.TrayWindow_Closing;
            _aboutUsWindow.Closing += _aboutUsWindow_Closing;
            _alertMessageWindow.Closing += _alertMessageWindow_Closing;

            _notifyIcon.Icon = ApplicationResources.Logo;
            // Double-clicking the icon opens the queue window in the same way as the first menu
            // item.
            _notifyIcon.DoubleClick += this.QueueClickEvent;
            _notifyIcon.Visible = true;
            _notifyIcon.BalloonTipClicked += this.BalloonTipClicked;

            this.CreateContextMenu();
            
            // Subscriptions map bus messages onto the same handlers that the menu and icon use, so
            // other components can drive the tray UI.
            bus = TelvorixDepedencyContainer.Get<IEventBus>();

            bus.Subscribe<TrayNotifyErrorEventMessage>(this.ShowTrayErrorNotification);
            bus.Subscribe<UnAuthorizedAccessEventMessage>(this.UnAuthorizedAccessEventHandler);

            // Passes hideView true, so this message minimizes the queue window to the tray.
            bus.Subscribe<NotifyOpenQueueWindowEvent>(param => this.QueueClick(null, null, true));
            bus.Subscribe<NotifyApplicationCloseEvent>(param => this.ExitClick(null, null));
            bus.Subscribe<NotifyDesconectarEvent>(param => this.LogoutClick(null, null));

            bus.Subscribe<TrayErrorStateChangedEventMessage>(this.ResetTrayIcon);
            bus.Subscribe<WindowResizeEvent>(MainWindowResize);
            // The cast relies on MainWindow having been assigned the MainWindow type above.
            bus.Subscribe<ToggleLoadingEvent>(((MainWindow)this.MainWindow).ToggleLoadingOverlay);

            bus.Subscribe<NotifyLoginNavigatedEvent>(this.NavigateToNextForm);

            bus.Subscribe<NotifyOpenAboutUsEvent>(this.ShowAboutUs);
            bus.Subscribe<NotifyOpenAlertMessageEvent>(this.ShowAlertMessage);
        }

        /// <summary>
        /// Applies the requested size and centres the window in the work area; for example, an
        /// 800x600 window in a 1920x1040 work area gets Top 220 and Left 560.
        /// </summary>
        private void MainWindowResize(WindowResizeEvent obj)
        {
            this.MainWindow.Height = obj.Height;
            this.MainWindow.Width = obj.Width;

            this.MainWindow.Top = (SystemParameters.WorkArea.Height - this.MainWindow.Height) / 2;
            this.MainWindow.Left = (SystemParameters.WorkArea.Width - this.MainWindow.Width) / 2;
        }

        /// <summary>
        /// Swaps between the error icon and the normal logo to match the reported error state.
        /// </summary>
        private void ResetTrayIcon(TrayErrorStateChangedEventMessage trayErrorStateChangedEventArgs)
        {
            if (trayErrorStateChangedEventArgs.HasError)
            {
                _notifyIcon.Icon = ApplicationResources.Erro;
            }
            else
            {
                _notifyIcon.Icon = ApplicationResources.Logo;
            }
        }

        private void UnAuthorizedAccessEventHandler(UnAuthorizedAccessEventMessage unAuthorizedAccessEventMessage)
        {
            this.LogoutClick(null, null);
        }

        private void ShowTrayErrorNotification(TrayNotifyErrorEventMessage trayNotifyErrorEventMessage)
        {
            // Switching to the error icon stays until a TrayErrorStateChangedEventMessage resets
            // it.
            _notifyIcon.Icon = ApplicationResources.Erro;
            // Balloon timeout of 1000 ms; Error-type notifications get the error icon, and every
            // other type gets the info icon.
            _notifyIcon.ShowBalloonTip(1000, trayNotifyErrorEventMessage.EventArgs.Title, trayNotifyErrorEventMessage.EventArgs.Message, trayNotifyErrorEventMessage.EventArgs.NotificationType == NotificationType.Error ? System.Windows.Forms.ToolTipIcon.Error : System.Windows.Forms.ToolTipIcon.Info);
        }

        private void BalloonTipClicked(object sender, EventArgs e)
        {
            // Clicking the balloon opens the queue window when the user is signed in, and
            // otherwise keeps it in the tray.
            this.QueueClick(null, null, false);
        }

        private void CreateContextMenu()
        {
            _notifyIcon.Text = ApplicationResources.TOOLTIP;
            _notifyIcon.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            _notifyIcon.ContextMenuStrip.BackColor = System.Drawing.Color.White;

            // The items are kept in fields so the authentication handler can toggle them later.
            _publicationQueueItem = _notifyIcon.ContextMenuStrip.Items.Add(ApplicationResources.OPEN_QUEUE, null, this.QueueClickEvent);
            _loginItem = _notifyIcon.ContextMenuStrip.Items.Add(ApplicationResources.LOGIN, null, this.LoginClick);
            _diconnectItem = _notifyIcon.ContextMenuStrip.Items.Add(ApplicationResources.DISCONNECT, null, this.LogoutClick);
            _sairItem = _notifyIcon.ContextMenuStrip.Items.Add(ApplicationResources.SAIR, null, this.ExitClick);

            // Stop the user from clicking it.
            _loginItem.Enabled = false;
            // _sairItem stays enabled, so exiting is possible in every state.
            _diconnectItem.Enabled = false; ;
            _publicationQueueItem.Enabled = false;
        }

        /// <summary>
        /// async void because it is an event handler. It also runs for
        /// UnAuthorizedAccessEventMessage and NotifyDesconectarEvent, so the confirmation prompt
        /// appears in those cases too.
        /// </summary>
        private async void LogoutClick(object sender, EventArgs e)
        {
            string warning = "Ao desconectar do Analir, será necessário efetuar o login novamente. Caso esteja em uso algumas funcionalidades poderão não funcionar corretamente até o novo login.\r\n\r\nDeseja realmente desconectar?";

            if (MessageBox.Show(warning, "Atenção!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == System.Windows.MessageBoxResult.Yes)
            {
                // Each call gets a LoginViewModel from the container, because it is registered
                // without a singleton lifestyle.
                var loginVM = TelvorixDepedencyContainer.Container.GetInstance<LoginViewModel>();

                // The items are disabled before awaiting SignOut, so they cannot be used while
                // sign-out is in progress.
                this._diconnectItem.Enabled = false;
                this._publicationQueueItem.Enabled = false;

                await loginVM.SignOut();
                this._trayWindow.WindowState = WindowState.Minimized;
                this._trayWindow.Hide();

                // After sign-out the main window is shown on the login page.
                this.LoginClick(null, null);
            }
            else
            {
                // Declining only sends the queue window back to the tray, and the session stays as
                // it is.
                this._trayWindow.MinimizeToTray();
            }
        }

        private void MainWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_isExit)
            {
                // Cancelling keeps the window object alive, so ShowMainWindow can show it again.
                e.Cancel = true;
                this.MainWindow.Hide();
            }
        }

        private void TrayWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_isExit)
            {
                e.Cancel = true;
                // The queue window goes back to the tray instead of being destroyed.
                _trayWindow.MinimizeToTray();
            }
        }

        public void LoginClick(object sender, EventArgs e)
        {
            this.ShowMainWindow();
            ViewModelLocator.ApplicationViewModel.GoToPage(ApplicationPage.LoginForm);
        }

        public void ShowMainWindow()
        {
            // A visible window is restored and focused. A hidden one is shown and re-centred in
            // the work area, using the same formula as MainWindowResize.
            if (this.MainWindow.IsVisible)
            {
                if (this.MainWindow.WindowState == WindowState.Minimized)
                {
                    this.MainWindow.WindowState = WindowState.Normal;
                }

                this.MainWindow.Activate();
            }
            else
            {
                this.MainWindow.Show();

                this.MainWindow.Top = (SystemParameters.WorkArea.Height - this.MainWindow.Height) / 2;
                this.MainWindow.Left = (SystemParameters.WorkArea.Width - this.MainWindow.Width) / 2;

                this.MainWindow.Activate();
            }
        }

        private void QueueClick(object sender, EventArgs e, bool hideView = false)
        {
            // hideView true always minimizes; otherwise the window is shown only when the user is
            // signed in and stays in the tray when signed out.
            if (ViewModelLocator.IsUserAuthenticated && !hideView)
            {
                _trayWindow.BringToForeground();
            }
            else
            {
                _trayWindow.MinimizeToTray();
            }
        }

        /// <summary>
        /// Signature compatible with EventHandler, for use by the tray icon's double-click and the
        /// queue menu item.
        /// </summary>
        public void QueueClickEvent(object sender, EventArgs e)
        {
            this.QueueClick(sender, e, false);
        }

        private void NavigateToNextForm(NotifyLoginNavigatedEvent message)
        {
            // After login the main window hides and the queue window opens, using hideView false.
            this.MainWindow.Hide();
            this.QueueClick(null, null);
        }

        private void _aboutUsWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Same hide-instead-of-close rule as the main window, so ShowAboutUs can reopen it.
            if (!_isExit)
            {
                e.Cancel = true;
                _aboutUsWindow.Hide();
            }
        }

        private void _alertMessageWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_isExit)
            {
                e.Cancel = true;
                _alertMessageWindow.Hide();
            }
        }

        private void ShowAboutUs(NotifyOpenAboutUsEvent message)
        {
            if (_aboutUsWindow != null)
            {
                // Close here goes through the Closing handler, which only hides the window, so
                // ShowDialog can then run on it modally.
                if (_aboutUsWindow.Visibility == Visibility.Visible)
                {
                    _aboutUsWindow.Close();
                }

                _aboutUsWindow.ShowDialog();
            }
        }

        private void ShowAlertMessage(NotifyOpenAlertMessageEvent message)
        {
            if (_alertMessageWindow != null)
            {
                if (_alertMessageWindow.Visibility == Visibility.Visible)
                {
                    _alertMessageWindow.Close();
                }

                // Atualiza conteúdo do balão
                _alertMessageWindow.SetConteudo(message.Titulo, message.Conteudo, message.Link);
                // ShowDialog blocks this handler until the user closes the window.
                _alertMessageWindow.ShowDialog();
            }
        }

        private void ExitClick(object sender, EventArgs e)
        {
            // The flag must be set before the Close calls, otherwise each Closing handler would
            // cancel them.
            _isExit = true;
            this.MainWindow.Close();
            _trayWindow.Close();
            _aboutUsWindow.Close();
            _alertMessageWindow.Close();
            // Disposing the icon removes it from the notification area; the field is then cleared.
            _notifyIcon.Dispose();
            _notifyIcon = null;
        }
        #endregion
    }
}
