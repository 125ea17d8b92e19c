namespace Telvorix.Core.Data.BtrieveClient.Config
{
    /// <summary>
    /// Arquivo de dados (FileName em Path) e dicionário que o descreve (Template em PathConfig).
    /// </summary>
    public class BtrOptions
    {
        public string FileName { get; set; }

        public string Path { get; set; }

        public string PathConfig { get; set; }

        public string Template { get; set; }
    }
}
