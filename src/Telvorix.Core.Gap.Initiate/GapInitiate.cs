using System;
using System.Windows.Forms;
using Telvorix.Core.Gap.Initiate.Builders;
using Telvorix.Core.Gap.Initiate.Interfaces;

namespace Telvorix.Core.Gap.Initiate
{
    /// <summary>
    /// Starts a WinForms program launched by the GAP: builds the GapSetting from the GAP's argument, hands it to the program,
    /// runs its registration and locator callbacks, then its form. Errors go to the AddLogError callback (thrown when none).
    /// </summary>
    public sealed class GapInitiate : IGapInitiate
    {
        private readonly GapSettingsBuilder builder = GapSettingsBuilder.Create();
        private Action register;
        private Action locator;
        private Action<Exception> logError;
        private Func<Form> getForm;
        private Action<GapSetting> setting;

        private GapInitiate() { }

        public static IGapInitiate Create() => new GapInitiate();

        public IGapInitiate AddArgs(params string[] args) { builder.AddArgs(args); return this; }
        public IGapInitiate AddRegister(Action register) { this.register = register; return this; }
        public IGapInitiate AddLoadLocator(Action locator) { this.locator = locator; return this; }
        public IGapInitiate AddLogError(Action<Exception> logError) { this.logError = logError; return this; }
        public IGapInitiate AddFormInit(Func<Form> getForm) { this.getForm = getForm; return this; }
        public IGapInitiate AddGapSetting(Action<GapSetting> setting) { this.setting = setting; return this; }

        public void Start() => Run(() =>
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (logError != null) Application.ThreadException += (s, e) => logError(e.Exception);
            Application.Run(getForm());
        });

        public void Start(string fakeArgs, string fakeFormName) { Fake(fakeArgs, fakeFormName); Start(); }

        // everything but the form: the setting and the program's registrations, for tests
        public void RunInTest() => Run(() => { });

        public void RunInTest(string fakeArgs, string fakeFormName) { Fake(fakeArgs, fakeFormName); RunInTest(); }

        public void RunComponent(string fakeArgs, string fakeFormName) { builder.AddFakeArgs(fakeArgs); RunComponent(fakeFormName); }

        // shown modally inside a host program that already runs the message loop
        public void RunComponent(string formName)
        {
            builder.AddFakeProgramName(formName);
            Run(() => { using (var form = getForm()) form.ShowDialog(); });
        }

        public void Dispose() => GapHelper.Close();

        private void Fake(string fakeArgs, string fakeFormName)
        {
            builder.AddFakeArgs(fakeArgs);
            builder.AddFakeProgramName(fakeFormName);
        }

        private void Run(Action show)
        {
            try
            {
                var gapSetting = builder.Builder();
                GapHelper.Setting = gapSetting;
                setting?.Invoke(gapSetting);
                register?.Invoke();
                locator?.Invoke();
                show();
            }
            catch (Exception ex)
            {
                if (logError == null) throw;
                logError(ex);
            }
        }
    }
}
