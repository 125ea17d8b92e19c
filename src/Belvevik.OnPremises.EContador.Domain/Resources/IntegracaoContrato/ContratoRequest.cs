/*
 * Uses AutoMapper to turn a sequence of IntegracaoContratos into a list of Contrato and wraps it
 * in an ApiContratosRequest. It returns null instead of an empty request when the input is null or
 * empty, or when the mapping yields no items.
 */
using AutoMapper;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Contratos;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoContrato;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Contratos;
using System.Collections.Generic;
using System.Linq;

namespace Belvevik.OnPremises.EContador.Domain.Resources.IntegracaoContrato
{
    public class ContratoRequest : IContratoRequest
    {
        private readonly IMapper _mapper;

        public ContratoRequest(IMapper mapper)
        {
            _mapper = mapper;
        }

        public ApiContratosRequest RetornarContratosRequest(IEnumerable<IntegracaoContratos> contratos)
        {
            // Any() enumerates the input once before mapping, so a deferred sequence is enumerated
            // again by the mapper.
            if (contratos == null || !contratos.Any())
            {
                return null;
            }

            // The fallback to an empty list sends a null mapping result to the return-null branch
            // below rather than into the request.
            var retornoModel = _mapper.Map<IList<Contrato>>(contratos) ?? new List<Contrato>();
            if (retornoModel == null || !retornoModel.Any())
            {
                return null;
            }

            return new ApiContratosRequest
            {
                Contratos = retornoModel
            };
        }
    }
}
