namespace Telvorix.Core.Gap.Initiate
{
    /// <summary>
    /// What the GAP (Gerenciador de Aplicativos) hands to the program it starts: GapSettingsBuilder sets each field of its
    /// comma-separated argument into the property of the same name (GapCommandLine), then the three connection strings.
    /// </summary>
    public class GapSetting
    {
        public string ProgramName { get; set; }
        public string Executavel { get; set; }
        public string PosicaoSistema { get; set; }
        public string UsuarioGap { get; set; }
        public string ProgramNumber { get; set; }
        public string ProEmp { get; set; }
        public string ProgramaCodigo { get; set; }
        public string Servidor { get; set; }
        public string Command { get; set; }
        public string ConnectionString { get; set; }
        public string ProEmpConnectionString { get; set; }
        public string ProEmpFolhaConnectionString { get; set; }
        public string DirP { get; set; }
        public string DirG { get; set; }

        // the Pervasive database on the GAP's server, in the form the EContador infra (045 RepositoryExtensions) uses
        public string CreateConnectionString(string database) =>
            "Driver={Pervasive ODBC Client Interface};ServerName=" + Servidor + ";dbq=" + database + ";";
    }
}
