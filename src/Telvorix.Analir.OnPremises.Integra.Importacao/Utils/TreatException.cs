/*
 * An exception that writes a log entry as soon as it is constructed. The parameterless form logs
 * an Error entry with message, stack and full text, while the message form logs a Warning.
 */
using System;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.Enums;


namespace Telvorix.Analir.OnPremises.Integra.Importacao.Utils
{
    public class TreatException : Exception
    {
        public TreatException()
        {
            LogException();
        }
        public TreatException(string message) : base(message)
        {
            Log(EnumTipoLog.Warning, message);
        }
        /// <summary>
        /// When a model is given, it is appended as JSON after the error details.
        /// </summary>
        public void LogException(dynamic model = null)
        {
            var message = new System.Text.StringBuilder();

            message.Append("\nLog Type: " + EnumTipoLog.Error.ToString());
            message.Append("\nMessage:" + base.Message);
            message.Append("\nStack: " + base.StackTrace);
            message.Append("\nError:" + this.ToString());

            if (model != null)
            {
                message.Append(string.Format("\nObjeto Recebido: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(model)));
            }

            // Qualified with Utils because this class's static Log method hides the Log class name
            // here.
            Utils.Log.Create(EnumTipoLog.Error, message);
        }

        public static void Log(EnumTipoLog tipoLog, string message)
        {
            var logTreatException = new System.Text.StringBuilder();

            logTreatException.Append("\nLog Type: " + tipoLog.ToString());
            logTreatException.AppendLine("\nMessage: " + message);

            Utils.Log.Create(tipoLog, logTreatException);
        }

    }
}
