namespace Telvorix.AnalirLight.Core.Core
{
    public enum ApplicationPage
    {
        LoginPage,
        LoginForm
    }

    /// <summary>
    /// The page the main window shows; the window binds its frame to CurrentPage.
    /// </summary>
    public class ApplicationViewModel : TelvorixViewModel
    {
        private ApplicationPage _currentPage;

        public ApplicationPage CurrentPage
        {
            get { return _currentPage; }
            set { SetField(ref _currentPage, value, nameof(CurrentPage)); }
        }

        public void GoToPage(ApplicationPage page)
        {
            CurrentPage = page;
            OnPropertyChanged(nameof(CurrentPage));
        }
    }
}
