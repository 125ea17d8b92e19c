/*
 * Displays a message window with a title, body text and an optional link, which SetConteudo fills
 * in after construction; the link opens externally and a button closes the window.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Navigation;

namespace Telvorix.AnalirLight.Publication
{    
    public partial class AlertMessage : Window
    {
        public AlertMessage()
        {
            this.ShowInTaskbar = false;
            InitializeComponent();
        }

        public void SetConteudo(string titulo, string conteudo, string link = "")
        {
            this.lblTitulo.Content = titulo;
            this.txtConteudo.Text = conteudo;

            // A null or empty link hides the link line; otherwise new Uri throws on a string that
            // is not an absolute URI.
            if (!string.IsNullOrEmpty(link))
            {
                this.txtLink.Visibility = Visibility.Visible;
                this.website.NavigateUri = new Uri(link);
            }
            else
            {
                // Hidden still reserves the link's space in the layout, unlike Collapsed.
                this.txtLink.Visibility = Visibility.Hidden;
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            website.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#551A8B"));
            e.Handled = true;
        }

        private void OnClickExitButton(object sender, RoutedEventArgs e)
        {
            this.Close();
        }        
    }
}
