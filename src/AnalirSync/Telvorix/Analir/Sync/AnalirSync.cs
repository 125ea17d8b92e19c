/*
 * Parses a test-mode flag and exercise year from the first two arguments, then runs Processo.
 */
using System;
using Telvorix.Analir.Sync.Class;

namespace Telvorix.Analir.Sync
{
    class AnalirSync
    {
        static void Main(string[] args)
        {
            bool modoTestes = Convert.ToBoolean(args[0]);

            string anoExercicio = Convert.ToString(args[1]);

            new Processo(modoTestes, anoExercicio);
        }
    }
}
