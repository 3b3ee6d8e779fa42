using System;
using Lornevia.CommonAndInterfaces.Interop.MmiManagement;
using StandInHost;

namespace OutputDialogsExample
{
	/// <summary>
	/// Does the sounder program's part: builds the stand-in host from a parameter file, creates the
	/// dialog named, initializes it with the integrator and activates it.
	/// Usage: OutputDialogsExample.exe &lt;Dialog&gt; [parameter file]
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			Type dialog = args.Length > 0 ? typeof(Lornevia.DataOutputManagement.Output.FileOutputForm).Assembly.GetType("Lornevia.DataOutputManagement.Output." + args[0]) : null;
			if (dialog == null || !typeof(IFormControl).IsAssignableFrom(dialog))
			{
				Console.Error.WriteLine("usage: OutputDialogsExample.exe FileOutputForm|EthernetOutputForm|EK500DatagramForm|HACDatagramForm|SerialOutputForm2 [parameter file]");
				return 2;
			}
			ParameterServer server = new ParameterServer();
			server.Load(args.Length > 1 ? args[1] : "example/parameters.txt");
			IFormControl form = (IFormControl)Activator.CreateInstance(dialog);
			form.Initialize(new object[] { Host.Create(server) });
			form.Activate(0);
			return 0;
		}
	}
}
