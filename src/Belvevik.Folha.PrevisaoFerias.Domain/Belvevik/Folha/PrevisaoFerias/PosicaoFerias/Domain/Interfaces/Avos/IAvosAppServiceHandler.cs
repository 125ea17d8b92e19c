/*
 * Contract for counting qualifying months between two dates; AvosAppServiceHandler implements it.
 */
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Avos
{
    public interface IAvosAppServiceHandler
    {
        int Calcular(DateTime inicio, DateTime fim);
    }
}
