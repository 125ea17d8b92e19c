/*
 * Decides whether the vacation-forecast automation should run now. It returns true once per
 * configured hour each day and tracks this with a per-hour marker file in the log directory.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Validations.Interfaces;
using System;
using System.IO;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Validations
{
    public class ValidatorAutomacao : IValidatorAutomacao
    {
        readonly IConfigBuilder _configBuilder;
        readonly ILogging _logging;

        private string _fileName = "AutomacaoPrevisaoDeFerias.cfg";

        public ValidatorAutomacao(IConfigBuilder configBuilder, ILogging logging)
        {
            _configBuilder = configBuilder;
            _logging = logging;
        }

        public bool IsValid()
        {
            var horas = _configBuilder.GetByName(@"AutomacaoPrevisaoDeFeriasHoras");

            var dir = _configBuilder.GetLogPath();

            string path =  $"{dir}\\{DateTime.Now.Hour}-{_fileName}";

            // With no hours configured it runs at 10 and 20; entries are separated by semicolons.
            if (string.IsNullOrEmpty(horas))
                horas = "10;20";

            var listHoras = horas.Split(';');

            bool validar = false;

            foreach (var hora in listHoras)
            {
                var executar = _configBuilder.TryParse(hora, 18);
                if (DateTime.Now.Hour == executar)
                    validar = true;
            }

            if (!validar)
                return false;

            // Example with "10;20" at 10:15: the first call writes
            // "10-AutomacaoPrevisaoDeFerias.cfg" and returns true. A later call that day sees
            // today's access date and returns false. On the next day the stale file is replaced.
            var fileInfo = new FileInfo(path);

            if (fileInfo.Exists && fileInfo.LastAccessTime.Date == DateTime.Now.Date)
                return false;

            if (fileInfo.Exists)
                File.Delete(path);

            File.WriteAllText(path, DateTime.Now.ToString());

            return true;
        }
    }
}
