// Stand-in for the sounder framework's interop interfaces that the dialogs use. Only the members
// the dialogs call or implement are declared; the stand-in host in Host.cs implements them.
namespace Lornevia.CommonAndInterfaces.Interop.MmiManagement
{
	public interface IFormControl
	{
		void Initialize(object[] args);
		uint Activate(int lModeless);
	}
}

namespace Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement
{
	public interface IDataSourceObserver
	{
		void NotifyActiveSourceChanged(string bstrServerApplication);
	}
}

namespace Lornevia.CommonAndInterfaces.Interop.ComponentManagement
{
	/// <summary>The program's component integrator; services are found through ServiceLocator.</summary>
	public interface IComponentIntegrator
	{
	}
}

namespace Lornevia.CommonAndInterfaces.Interop.SounderStorageManagement
{
	/// <summary>The storage manager; the dialogs read and write it as an IParameterProvider.</summary>
	public interface ISounderStorageManager
	{
	}
}

namespace Lornevia.CommonAndInterfaces.Interop.TransceiverManagement
{
	public interface ITransceiverManager
	{
	}
}

namespace Lornevia.CommonAndInterfaces.Interop.HelpManagement
{
	public interface IHelpMgr
	{
		void ShowHelp(object owner, string page);
	}
}

namespace Lornevia.CommonAndInterfaces.Interop.Object
{
	public interface IObjectInfo
	{
		string Name { get; }
	}
}

namespace Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage
{
	/// <summary>Named values kept for a component between sessions (read through ParamStg).</summary>
	public interface IStructuredParameterStorage2
	{
		object GetValue(string name);
		void SetValue(string name, object value);
	}
}

namespace Lornevia.CommonAndInterfaces.Interop.Parameter
{
	public interface IParameterSubscriber
	{
		void Update(string bstrParameterName, object vPar);
	}

	public interface IParameterProvider
	{
		object GetParameter(string bstrParameterName);
		void SetParameter(string bstrParameterName, object vPar);
	}
}

namespace Lornevia.CommonAndInterfaces.Interop.Parameter2
{
	public interface IParameterSubscriber2
	{
		void NotifyAttributeChanged(int lCookie, string bstrAttribName, object vAttribValue, object pIUnkParam);
		void NotifyValueChanged(int lCookie, object vPar, ulong dwlTime, object pIUnkParam);
	}

	public interface IParameterServerDN
	{
		void Subscribe_r(string parameterName, object subscriber, out int cookie, out int result);
		void CloseSubscriptionNC_r(string parameterName, int cookie, out int result);
		void SetParameter_r(string parameterName, object parameterValue, object subscriber, ref int cookie, ref int result);
	}

	public interface IParameterProviderDN
	{
		void SetParameterAttribute_r(string parameterName, string attributeName, object attributeValue, out int result);
		void SerializeParameterInfo_r(string parameterName, object storage, out int result);
		void GetParameter_r(string parameterName, out object parameterValue, out int result);
		void SubscribeEx1_r(string parameterName, object notificationCallback, out int cookie, out object parameterValue, out int result);
		void GetNextParameter_r(out string parameterName, out int result);
		void SetParameterByTime_r(string parameterName, object parameterValue, ulong time, out int result);
		void CloseSubscriptionEx_r(string parameterName, int cookie, out int result);
		void GetParameterAttribute_r(string parameterName, string attributeName, out object attribute, out int result);
		void GetParameterCount_r(out int count, out int result);
		void EnumParameters_r(out object enumerator, out int result);
		void GetParameterByTime_r(string parameterName, ulong time, out object parameterValue, out int result);
		void FindParameter_r(string parameterName, out object Parameter, out int result);
		void SetParameter_r(string parameterName, object parameterValue, out int result);
		void SubscribeEx_r(string parameterName, object notificationCallback, int cookie, out int result);
		void GetFirstParameter_r(out string parameterName, out int result);
		void GetErrorInformation(out string info);
	}
}
