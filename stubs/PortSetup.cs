// Stand-in for the sensor I/O component's port setup dialogs: a plain dialog that shows which
// port, and which output, it was opened for.
using System.Windows.Forms;
using Lornevia.CommonAndInterfaces.Interop.ComponentManagement;

namespace Lornevia.SensorIoManagement.PortSetup
{
	public class SerialPortSetupForm : Form
	{
		public SerialPortSetupForm(string port, string serverApplication, IComponentIntegrator integrator)
		{
			Text = "Serial port setup: " + port;
			Controls.Add(new Label { Text = serverApplication + ": " + port, AutoSize = true, Left = 12, Top = 12 });
		}
	}

	public class LanPortSetupForm : Form
	{
		public LanPortSetupForm(string port, string serverApplication, IComponentIntegrator integrator, bool input, bool output, string outputPath)
		{
			Text = "LAN port setup: " + port;
			Controls.Add(new Label { Text = serverApplication + ": " + port + ", " + outputPath, AutoSize = true, Left = 12, Top = 12 });
		}
	}
}
