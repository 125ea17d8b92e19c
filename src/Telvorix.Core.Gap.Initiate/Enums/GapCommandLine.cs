/*
 * Names each comma-separated launch field by position; position 4 has no name.
 */
namespace Telvorix.Core.Gap.Initiate.Enums
{
    internal enum GapCommandLine
    {
        PosicaoSistema = 0,
        UsuarioGap = 1,
        ProgramNumber = 2,
        ProEmp = 3,
        ProgramaCodigo = 5,
        Servidor = 6,
        Command = 7
    }
}
