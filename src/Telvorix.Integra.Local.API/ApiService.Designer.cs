using System.ComponentModel;

namespace Telvorix.Integra.Local.API
{
    partial class ApiService
    {
        private IContainer components;

        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "Service1";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }
    }
}
