/*
 * Repository contract for sync-state rows: save, lookup by fiscal year and CPF, and list all.
 */
using System.Collections.Generic;
using Telvorix.AnalirLight.Contracts.Core;

namespace Telvorix.AnalirLight.Contracts.Persistence
{
    public interface IDeclaracaoArquivoSincronizarRepository
    {
        int Save(DeclaracaoArquivoSincronizarDetail obj);
        DeclaracaoArquivoSincronizarDetail Get(int anoExercicio, string declaranteCPF);
        List<DeclaracaoArquivoSincronizarDetail> GetAll();
    }
}
