/*
 * Fluent setup contract: each Add method returns IGapInitiate so calls chain, collecting
 * arguments, callbacks and a form factory. Start, RunInTest and RunComponent then launch, with
 * overloads that take fake arguments and a form name.
 */
using System;
using System.Windows.Forms;

namespace Telvorix.Core.Gap.Initiate.Interfaces
{
    public interface IGapInitiate : IDisposable
    {
        IGapInitiate AddArgs(params string[] args);
        IGapInitiate AddRegister(Action register);
        IGapInitiate AddLoadLocator(Action locator);
        IGapInitiate AddLogError(Action<Exception> logError);
        IGapInitiate AddFormInit(Func<Form> getForm);
        IGapInitiate AddGapSetting(Action<GapSetting> setting);
        void Start();
        void Start(string fakeArgs, string fakeFormName);
        void RunInTest();
        void RunInTest(string fakeArgs, string fakeFormName);
        void RunComponent(string fakeArgs, string fakeFormName);
        void RunComponent(string formName);
    }
}
