// Stand-in for the sounder program that hosts the dialogs: an in-memory parameter server loaded
// from a plain text file, the component integrator that hands out the services, the storage
// manager, the help manager and the state storage.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Lornevia.CommonAndInterfaces.Interop.ComponentManagement;
using Lornevia.CommonAndInterfaces.Interop.HelpManagement;
using Lornevia.CommonAndInterfaces.Interop.Parameter;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.SounderStorageManagement;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;
using Lornevia.CommonAndInterfaces.Utility.Parameter.Provider;
using Lornevia.DataOutputManagement.SounderOutputMgr;

namespace StandInHost
{
	/// <summary>
	/// Values by full path "&lt;prefix&gt;/&lt;path&gt;". Every value a dialog stores is printed as
	/// "path = value".
	/// </summary>
	public class ParameterServer : ParameterProvider, IParameterServerDN
	{
		public void Subscribe_r(string parameterName, object subscriber, out int cookie, out int result)
		{
			object value;
			SubscribeEx1_r(parameterName, subscriber, out cookie, out value, out result);
			IParameterSubscriber2 target = Unwrap(subscriber);
			if (result == 0 && target != null)
				target.NotifyValueChanged(cookie, value, (ulong)DateTime.UtcNow.Ticks, null);
		}

		public void CloseSubscriptionNC_r(string parameterName, int cookie, out int result)
		{
			CloseSubscriptionEx_r(parameterName, cookie, out result);
		}

		public void SetParameter_r(string parameterName, object parameterValue, object subscriber, ref int cookie, ref int result)
		{
			if (cookie == 0 && subscriber != null)
				cookie = AddSubscription(parameterName, subscriber);
			Store(parameterName, parameterValue, out result);
		}

		/// <summary>Stores a value written by a dialog and shows it on standard output.</summary>
		public void Store(string parameterName, object parameterValue, out int result)
		{
			string[] list = parameterValue as string[];
			Console.WriteLine(parameterName + " = " + (list != null ? "[" + string.Join("|", list) + "]" : parameterValue));
			SetParameter_r(parameterName, parameterValue, out result);
		}

		/// <summary>
		/// Reads lines "path = value". A value in double quotes is a string, [a|b] a list of
		/// strings, true or false a bool, a whole number an int, a number with a decimal point a
		/// double, and anything else a string. Empty lines and lines starting with # are skipped.
		/// </summary>
		public void Load(string file)
		{
			int result;
			foreach (string line in File.ReadAllLines(file))
			{
				string text = line.Trim();
				int split = text.IndexOf('=');
				if (text.Length == 0 || text.StartsWith("#") || split < 0)
					continue;
				SetParameter_r(text.Substring(0, split).Trim(), ParseValue(text.Substring(split + 1).Trim()), out result);
			}
		}

		private static object ParseValue(string text)
		{
			int whole;
			double real;
			bool boolean;
			if (text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\""))
				return text.Substring(1, text.Length - 2);
			if (text.StartsWith("[") && text.EndsWith("]"))
				return text.Substring(1, text.Length - 2).Split('|');
			if (bool.TryParse(text, out boolean))
				return boolean;
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
				return whole;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
				return real;
			return text;
		}
	}

	/// <summary>Hands out the services it holds to ServiceLocator.</summary>
	public class ComponentIntegrator : IComponentIntegrator, IServiceProvider
	{
		private readonly List<object> services = new List<object>();

		public void Add(object service)
		{
			services.Add(service);
		}

		public object GetService(Type serviceType)
		{
			return services.Find(serviceType.IsInstanceOfType);
		}
	}

	/// <summary>The storage manager's values, kept in the server under Local/SounderStorageManager/.</summary>
	public class SounderStorageManager : ISounderStorageManager, IParameterProvider
	{
		private const string Path = "Local/SounderStorageManager/";
		private readonly ParameterServer server;

		public SounderStorageManager(ParameterServer server)
		{
			this.server = server;
		}

		public object GetParameter(string bstrParameterName)
		{
			object value;
			int result;
			server.GetParameter_r(Path + bstrParameterName, out value, out result);
			return value;
		}

		public void SetParameter(string bstrParameterName, object vPar)
		{
			int result;
			server.Store(Path + bstrParameterName, vPar, out result);
		}
	}

	/// <summary>Shows a help page by printing "help: page".</summary>
	public class HelpManager : IHelpMgr
	{
		public void ShowHelp(object owner, string page)
		{
			Console.WriteLine("help: " + page);
		}
	}

	/// <summary>Remembers the values written to it, such as a window position.</summary>
	public class StateStorage : IStructuredParameterStorage2
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public object GetValue(string name)
		{
			object value;
			return values.TryGetValue(name, out value) ? value : null;
		}

		public void SetValue(string name, object value)
		{
			values[name] = value;
		}
	}

	/// <summary>Builds the host's services from a parameter file, as the sounder program does at start.</summary>
	public static class Host
	{
		public static ComponentIntegrator Create(ParameterServer server)
		{
			ComponentIntegrator integrator = new ComponentIntegrator();
			integrator.Add(server);
			integrator.Add(new SounderStorageManager(server));
			integrator.Add(new SounderOutputManager(server));
			integrator.Add(new HelpManager());
			integrator.Add(new StateStorage());
			return integrator;
		}
	}
}
