/*
 * COM dual interface with one method that starts a run for a given year and reports success.
 */
using System.Runtime.InteropServices;


namespace AnalirSync.Class
{
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]

	[Guid("80F0DCA7-421C-483F-85D7-628AD730BA78")]
    public interface IProcesso
    {
        bool Iniciar(bool tipoProcesso,string ano);
    }
}
