using System;
using System.Windows.Forms;

namespace Telvorix.Core.Gap.Initiate.Example
{
    // The README's example: a WinForms program started as the GAP starts one, with its one comma-separated argument.
    // A second argument closes the form once it is shown.
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            GapSetting setting = null;
            using (var gap = GapInitiate.Create())
                gap.AddArgs(args)
                   .AddLogError(ex => { Console.Error.WriteLine(ex.Message); Environment.ExitCode = 1; })
                   .AddGapSetting(s => setting = s)
                   .AddFormInit(() =>
                   {
                       var texto = $"{setting.ProgramName}: usuário {setting.UsuarioGap}, empresa {setting.ProEmp}\n{setting.ConnectionString}";
                       var form = new Form { Text = setting.ProgramName, Width = 600 };
                       form.Controls.Add(new Label { Text = texto, Dock = DockStyle.Fill });
                       form.Shown += (s, e) => { Console.WriteLine(texto); if (args.Length > 1) form.Close(); };
                       return form;
                   })
                   .Start();
        }
    }
}
