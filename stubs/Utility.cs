// Stand-in for the sounder framework's utility classes that the dialogs use: the debug log, the
// state storage reader (ParamStg) and the service locator.
using System;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;

namespace Lornevia.CommonAndInterfaces.Utility.Logging
{
	public static class MsgLog
	{
		/// <summary>Writes the message to standard error.</summary>
		public static void LogDebugMessage(string message)
		{
			Console.Error.WriteLine("debug: " + message);
		}
	}
}

namespace Lornevia.CommonAndInterfaces.Utility
{
	/// <summary>Reads and writes whole numbers in a component's state storage.</summary>
	public class ParamStg
	{
		private readonly IStructuredParameterStorage2 storage;

		public ParamStg(object stateContext)
		{
			storage = (IStructuredParameterStorage2)stateContext;
		}

		public int GetLongValue(string name, int defaultValue)
		{
			object value = storage.GetValue(name);
			return value is int ? (int)value : defaultValue;
		}

		public void SetLongValue(string name, int value)
		{
			storage.SetValue(name, value);
		}
	}

	/// <summary>Finds the services that the component integrator holds.</summary>
	public class ServiceLocator
	{
		/// <summary>The service of type T that the provider holds, or null.</summary>
		public static T LocateService<T>(object provider) where T : class
		{
			IServiceProvider services = provider as IServiceProvider;
			return services != null ? services.GetService(typeof(T)) as T : null;
		}
	}
}
