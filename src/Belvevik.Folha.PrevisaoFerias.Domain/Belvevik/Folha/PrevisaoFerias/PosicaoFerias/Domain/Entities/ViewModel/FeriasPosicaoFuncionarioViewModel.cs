/*
 * Employee data feeding the vacation position: name, HR division, employment condition, CPF,
 * admission date and monthly base hours. The hour-based absence converter in this codebase divides
 * by such a monthly base and substitutes 220 when it is zero.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Base;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Enums;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel
{
    public class FeriasPosicaoFuncionarioViewModel : FuncionarioBaseViewModel
    {
        public string FuncionarioNome { get; set; } = string.Empty;
        public string DivisaoRH { get; set; } = string.Empty;
        public Condicao Condicao { get; set; }
        public string CpfNumero { get; set; } = string.Empty;
        public DateTime AdmissaoData { get; set; }
        public decimal HorasBaseMes { get; set; }
    }
}
