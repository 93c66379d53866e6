/*
 * Runs the app as a single instance: a second launch does not open a new window but brings the
 * existing main form forward, and the process ends when that form closes.
 */
using Microsoft.VisualBasic.ApplicationServices;
using System.Windows.Forms;
using HostScanner;

namespace HostScanner
{
    public sealed class SingleInstanceApplication : WindowsFormsApplicationBase
    {
        public SingleInstanceApplication()
        {
            IsSingleInstance = true;
            ShutdownStyle = Microsoft.VisualBasic.ApplicationServices.ShutdownMode.AfterMainFormCloses;
        }

        protected override void OnCreateMainForm()
        {
            MainForm = new MainForm2();
        }
        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs e)
        {
            base.OnStartupNextInstance(e);
            MainForm.Activate();
        }
    }
}
