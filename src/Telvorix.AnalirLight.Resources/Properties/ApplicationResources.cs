/*
 * Serves the tray texts as constant strings and loads the icons from embedded .ico resources.
 */
using System.Drawing;

namespace Telvorix.AnalirLight.Resources.Properties
{
    /// <summary>
    /// Texts and icons of the tray icon and its menu.
    /// </summary>
    public static class ApplicationResources
    {
        public static string TOOLTIP => "Analir Sync";
        public static string OPEN_QUEUE => "Abrir fila";
        public static string LOGIN => "Login";
        public static string DISCONNECT => "Desconectar";
        public static string SAIR => "Sair";
        public static string ERROR_CAPTION => "Analir Sync - Erro";
        public static string ERROR_EXCEPTION => "Ocorreu um erro inesperado. O Analir Sync será encerrado.";

        /// <summary>
        /// Each read of Logo or Erro builds a new Icon from the assembly rather than returning a
        /// cached one.
        /// </summary>
        public static Icon Logo => LoadIcon("Logo");
        public static Icon Erro => LoadIcon("Erro");

        private static Icon LoadIcon(string name)
        {
            // The manifest name must match the embedded file exactly; a missing resource gives a
            // null stream, and the Icon constructor then throws.
            using (var stream = typeof(ApplicationResources).Assembly.GetManifestResourceStream($"Telvorix.AnalirLight.Resources.Properties.{name}.ico"))
                return new Icon(stream);
        }
    }
}
