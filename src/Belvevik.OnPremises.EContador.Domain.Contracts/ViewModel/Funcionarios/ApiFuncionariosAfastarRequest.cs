/*
 * Defines a request to place an employee on leave, with dates as strings, along with a
 * work-schedule shape. In Horarios, times default to empty strings and nested objects are created
 * upfront. Complementare derives its validity dates from the current clock, and Diasdasemana fixes
 * every weekday to true, so neither can be changed through properties.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Funcionarios
{
    /// <summary>
    /// EmpresaExternoId and ExternoId have no JsonProperty, so their JSON names follow the property
    /// names under the serializer's settings.
    /// </summary>
    public class ApiFuncionariosAfastarRequest
    {
        /// <summary>
        /// Gets or sets the empresa externo identifier.
        /// </summary>
        /// <value>
        /// The empresa externo identifier.
        /// </value>
        public string EmpresaExternoId { get; set; }

        /// <summary>
        /// Gets or sets the externo identifier.
        /// </summary>
        /// <value>
        /// The externo identifier.
        /// </value>
        public string ExternoId { get; set; }

        /// <summary>
        /// Gets or sets the afastamento.
        /// </summary>
        /// <value>
        /// The afastamento.
        /// </value>
        [JsonProperty("afastamento")]
        public string Afastamento { get; set; }

        /// <summary>
        /// Gets or sets the retorno.
        /// </summary>
        /// <value>
        /// The retorno.
        /// </value>
        [JsonProperty("retorno")]
        public string Retorno { get; set; }

        /// <summary>
        /// AfastamentoDescricao has no JsonProperty either and rides along under its own name.
        /// </summary>
        public string AfastamentoDescricao { get; set; }
    }

    /// <summary>
    /// Every time string starts as string.Empty instead of null, and DescansoSemanal is created
    /// upfront.
    /// </summary>
    public class Horarios
    {
        public bool Escala { get; set; }
        public string Entrada { get; set; } = string.Empty;
        public string InicioAlmoco { get; set; } = string.Empty;
        public string RetornoAlmoco { get; set; } = string.Empty;
        public string Saida { get; set; } = string.Empty;
        public string MinutosstringervaloLanche { get; set; } = string.Empty;
        public Descansosemanal DescansoSemanal { get; set; } = new Descansosemanal();

        /// <summary>
        /// Starts as an empty list, so callers add entries without creating the list.
        /// </summary>
        public IList<Complementare> Complementares { get; set; } = new List<Complementare>();

    }

    public class Complementare
    {
        public string InicioVigencia
        {
            // Shifts UTC back three hours and appends a literal "-03:00". If UtcNow is
            // 15:30:00.1234567, the text shows 12:30:00.1234567-03:00; before 03:00 UTC, the date
            // part falls on the previous day.
            get { return DateTime.UtcNow.AddHours(-3).ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'"); }
        }
        /// <summary>
        /// Uses the same expression as InicioVigencia, so the two differ only by the time that
        /// passes between reads.
        /// </summary>
        public string TerminoVigencia
        {
            get { return DateTime.UtcNow.AddHours(-3).ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'"); }
        }
        /// <summary>
        /// Entrada through Saida are get-only and always empty, so a schedule entry never carries
        /// its own times.
        /// </summary>
        public string Entrada
        {
            get { return string.Empty; }
        }
        public string InicioAlmoco
        {
            get { return string.Empty; }
        }

        public string RetornoAlmoco
        {
            get { return string.Empty; }
        }
        public string Saida
        {
            get { return string.Empty; }
        }
        public Diasdasemana DiasDaSemana { get; set; } = new Diasdasemana();
    }

    public class Diasdasemana
    {
        /// <summary>
        /// Each day is a get-only true, so every instance marks all seven days and deserialization
        /// cannot set any day false.
        /// </summary>
        public bool Segunda
        {
            get { return true; }
        }
        public bool Terca
        {
            get { return true; }
        }
        public bool Quarta
        {
            get { return true; }
        }
        public bool Quinta
        {
            get { return true; }
        }
        public bool Sexta
        {
            get { return true; }
        }
        public bool Sabado
        {
            get { return true; }
        }
        public bool Domingo
        {
            get { return true; }
        }
    }
}
