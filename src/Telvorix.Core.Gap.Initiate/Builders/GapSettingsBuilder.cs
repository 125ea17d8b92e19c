/*
 * Turns the launch arguments into a GapSetting, reading only the first argument, which is split on
 * commas into positional fields. AddArgs or the AddFake methods must run before Builder, because
 * Builder throws ArgumentException when args is empty. Builder then derives three connection
 * strings from ProEmp.
 */
using Telvorix.Core.Gap.Initiate.Enums;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Telvorix.Core.Gap.Initiate.Builders
{
    internal sealed class GapSettingsBuilder
    {
        private string[] args;
        private string programName;

        private GapSettingsBuilder()
        {
            args = new string[0];
            programName = AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName;
        }

        public static GapSettingsBuilder Create() => new GapSettingsBuilder();
        internal void AddArgs(string[] args) => this.args = args;
        internal void AddFakeProgramName(string programName) => this.programName = programName;
        internal void AddFakeArgs(string fakeArgs) => args = new string[] { fakeArgs };

        internal GapSetting Builder()
        {
            var setting = new GapSetting { ProgramName = Path.GetFileName(programName), Executavel = programName };
            var type = typeof(GapSetting);

            // Field index i is cast to GapCommandLine and its name picks the property to set.
            // Index 4 and any index above 7 have no enum name, so ToString yields a digit string
            // such as "4", GetProperty returns null, and that field is dropped.
            GetAllArgs()
                .Select((value, i) => new { Value = value, Property = type.GetProperty(((GapCommandLine)i).ToString()) })
                .Where(o => o.Property != null)
                .ToList()
                .ForEach(item => item.Property.SetValue(setting, item.Value));

            // With fewer than eight fields, Command gets the whole unsplit first argument.
            setting.Command = setting.Command ?? args[0];

            // A null ProEmp concatenates as empty, giving just the suffix, e.g. "BNL".
            setting.ConnectionString = setting.CreateConnectionString(setting.ProEmp + "BNL");
            setting.ProEmpConnectionString = setting.CreateConnectionString(setting.ProEmp ?? "");
            setting.ProEmpFolhaConnectionString = setting.CreateConnectionString(setting.ProEmp + "FOLHA");

            return setting;
        }

        private string[] GetAllArgs()
        {
            if (args.Length == 0)
            {
                throw new ArgumentException("Este programa somente poderá ser carregado pelo Gerenciador de Aplicativos Lumensys.");
            }

            return args[0].Split(',');
        }
    }
}
