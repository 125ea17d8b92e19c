/*
 * Row types for the record files the tests write through Gps.Gravar. Every property is a string
 * and becomes a field of the same name. Initializers give fixed values to the fields a scenario
 * doesn't set, so each test names only what it varies.
 */
namespace Belvevik.Folha.Tests
{
    // Registros dos arquivos da folha como o sistema os grava (datas yyyyMMdd em texto); o cliente lê pelo nome do campo.

    internal class Func05 // GPSFUNC05: férias gozadas
    {
        public string EmpresaCodigo { get; set; }
        public string FuncionarioCodigo { get; set; }
        /// <summary>
        /// The month as yyyyMM, as in 202104 and 202301.
        /// </summary>
        public string Competencia { get; set; }
        public string PeriodoAquisitivoInicio { get; set; }
        public string PeriodoAquisitivoFim { get; set; }
        /// <summary>
        /// In the position test, 20 here shows up as descanso 20 for the first period.
        /// </summary>
        public string FeriasDiasDescontadasFaltas { get; set; }
        public string AbonoDiasDescontadosFaltas { get; set; } = "0";
        public string DiasAbonoDobro { get; set; } = "0";
        /// <summary>
        /// In the position test, 10 here shows up as saldo 10 for the first period.
        /// </summary>
        public string SaldoDias { get; set; }
        public string TipoFerias { get; set; } = "0";
        public string IdentificadorFerias { get; set; } = "1";
    }

    /// <summary>
    /// Stored per year in GPSVMyyyy files keyed by company, employee and item; the tests set one of
    /// the twelve value columns.
    /// </summary>
    internal class ValorMensal // GPSVMyyyy: item 014 faltas em dias, 015 em horas
    {
        public string EmpresaCodigo { get; set; }
        public string FuncionarioCodigo { get; set; }
        public string Item { get; set; }
        /// <summary>
        /// All twelve columns default to 0, so only the column a test sets carries a value.
        /// </summary>
        public string ItemValores01 { get; set; } = "0";
        public string ItemValores02 { get; set; } = "0";
        public string ItemValores03 { get; set; } = "0";
        public string ItemValores04 { get; set; } = "0";
        public string ItemValores05 { get; set; } = "0";
        public string ItemValores06 { get; set; } = "0";
        public string ItemValores07 { get; set; } = "0";
        public string ItemValores08 { get; set; } = "0";
        public string ItemValores09 { get; set; } = "0";
        public string ItemValores10 { get; set; } = "0";
        public string ItemValores11 { get; set; } = "0";
        public string ItemValores12 { get; set; } = "0";
    }

    internal class Parametro // GPSPARAM
    {
        public string ProgramaNumero { get; set; } = "GPS020600";
        public string UsuarioCodigo { get; set; }
        /// <summary>
        /// The tests vary the length of this string: 00000001 for OPER and 0000 for CURTO.
        /// </summary>
        public string ProgramasParametros { get; set; }
    }

    internal class ProOcorrencias // GPSPROCORRENCIAS: códigos das ocorrências oficiais
    {
        public string RegistroUnicoCodigo { get; set; } = "00001";
        /// <summary>
        /// These codes match the occurrence codes the tests use: 15 for the leave and 36 for the
        /// suspension.
        /// </summary>
        public string OcorrenciaCodigo06 { get; set; } = "15";
        public string OcorrenciaCodigo07 { get; set; } = "16";
        public string OcorrenciaCodigo13 { get; set; } = "36";
    }

    internal class TabOco // GPSTABOCO
    {
        public string OcorrenciaCodigo { get; set; }
        public string GfipCodigoOficial { get; set; }
        /// <summary>
        /// The suspension tests set this to 1 or 0 to switch the suspension handling on or off;
        /// Empresa leaves it empty.
        /// </summary>
        public string DesconsidarPeriodoSuspensoContrato { get; set; }
    }

    internal class Func04 // GPSFUNC04: ocorrências (afastamentos, suspensões)
    {
        public string NumeroIdentificacao { get; set; }
        public string EmpresaCodigo { get; set; }
        public string FuncionarioCodigo { get; set; }
        public string OcorrenciaCodigo { get; set; }
        public string OcorrenciaInicio { get; set; }
        public string OcorrenciaFim { get; set; }
        public string TotalDias { get; set; }
    }

    internal class Func04Compl // GPSFUNC04COMPL
    {
        /// <summary>
        /// In the leave scenario it is written with the same value as the Func04 row, together with
        /// the same company and employee.
        /// </summary>
        public string NumeroIdentificacao { get; set; }
        public string EmpresaCodigo { get; set; }
        public string FuncionarioCodigo { get; set; }
        public string OcorrenciaAnterior { get; set; } = "";
        public string InssBeneficioConcedido { get; set; } = "1";
    }

    internal class Funcionario // GPSFUNCIONARIO
    {
        public string EmpresaCodigo { get; set; }
        public string FuncionarioCodigo { get; set; }
        /// <summary>
        /// Written as yyyyMMdd, matching the admission date 2019-03-10 passed to the position
        /// query.
        /// </summary>
        public string AdmissaoData { get; set; }
        public string DemissaoData { get; set; } = "";
        public string TipoSalario { get; set; } = "0";
    }

    internal class Empresa // PRGEMPRESA
    {
        public string CodigoEmpresa { get; set; }
        public string EnderecoUf { get; set; } = "SP";
    }

    internal class Dias // GPSDIAS
    {
        public string CalculoProporcionalMensalistas { get; set; } = "0";
        public string EventoBasePatronal { get; set; } = "501";
        public string EventoAtestadoMedico { get; set; } = "502";
    }
}

namespace Belvevik.Folha.Tests
{
    /// <summary>
    /// Written with no rows for 2023 into TRI, under two file names and two dictionaries.
    /// </summary>
    internal class Calendario // TRI\CALEyyyy: feriados nacionais
    {
        public string TipoCalendario { get; set; } = "";
        public string CodigoAcesso { get; set; } = "";
        public string Mes { get; set; }
        public string DiaMes { get; set; }
        public string Feriado { get; set; } = "S";
    }
}
