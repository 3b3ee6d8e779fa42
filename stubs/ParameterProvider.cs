// Stand-in for the framework's ParameterProvider: an in-memory store of named values with
// attributes and subscriptions. A name it does not hold gives a non-zero result. The stand-in
// parameter server in Host.cs builds on it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;

namespace Lornevia.CommonAndInterfaces.Utility.Parameter.Provider
{
	public class ParameterProvider : IParameterProviderDN
	{
		public const int NotFound = 1;

		private class Subscription
		{
			public string Name;
			public int Cookie;
			public IParameterSubscriber2 Subscriber;
		}

		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
		private readonly Dictionary<string, Dictionary<string, object>> attributes = new Dictionary<string, Dictionary<string, object>>();
		private readonly List<Subscription> subscriptions = new List<Subscription>();
		private readonly List<string> names = new List<string>();
		private int nextCookie = 1;
		private int enumPosition;
		private string errorInformation = "";

		private int Fail(string parameterName)
		{
			errorInformation = "Unknown parameter: " + parameterName;
			return NotFound;
		}

		protected static IParameterSubscriber2 Unwrap(object subscriber)
		{
			UnknownWrapper wrapper = subscriber as UnknownWrapper;
			return (wrapper != null ? wrapper.WrappedObject : subscriber) as IParameterSubscriber2;
		}

		protected int AddSubscription(string parameterName, object subscriber)
		{
			int cookie = nextCookie++;
			subscriptions.Add(new Subscription { Name = parameterName, Cookie = cookie, Subscriber = Unwrap(subscriber) });
			return cookie;
		}

		public void SetParameterAttribute_r(string parameterName, string attributeName, object attributeValue, out int result)
		{
			if (!values.ContainsKey(parameterName)) { result = Fail(parameterName); return; }
			if (!attributes.ContainsKey(parameterName))
				attributes[parameterName] = new Dictionary<string, object>();
			attributes[parameterName][attributeName] = attributeValue;
			result = 0;
		}

		public void SerializeParameterInfo_r(string parameterName, object storage, out int result)
		{
			IStructuredParameterStorage2 target = storage as IStructuredParameterStorage2;
			if (!values.ContainsKey(parameterName) || target == null) { result = Fail(parameterName); return; }
			target.SetValue(parameterName, values[parameterName]);
			result = 0;
		}

		public void GetParameter_r(string parameterName, out object parameterValue, out int result)
		{
			result = values.TryGetValue(parameterName, out parameterValue) ? 0 : Fail(parameterName);
		}

		public void SubscribeEx1_r(string parameterName, object notificationCallback, out int cookie, out object parameterValue, out int result)
		{
			GetParameter_r(parameterName, out parameterValue, out result);
			cookie = result == 0 ? AddSubscription(parameterName, notificationCallback) : 0;
		}

		public void SubscribeEx_r(string parameterName, object notificationCallback, int cookie, out int result)
		{
			if (!values.ContainsKey(parameterName)) { result = Fail(parameterName); return; }
			subscriptions.Add(new Subscription { Name = parameterName, Cookie = cookie, Subscriber = Unwrap(notificationCallback) });
			result = 0;
		}

		public void CloseSubscriptionEx_r(string parameterName, int cookie, out int result)
		{
			int removed = subscriptions.RemoveAll(s => s.Name == parameterName && s.Cookie == cookie);
			result = removed > 0 ? 0 : Fail(parameterName);
		}

		public void SetParameter_r(string parameterName, object parameterValue, out int result)
		{
			if (!values.ContainsKey(parameterName))
				names.Add(parameterName);
			values[parameterName] = parameterValue;
			result = 0;
			foreach (Subscription s in subscriptions.FindAll(s => s.Name == parameterName))
			{
				if (s.Subscriber != null)
					s.Subscriber.NotifyValueChanged(s.Cookie, parameterValue, (ulong)DateTime.UtcNow.Ticks, null);
			}
		}

		public void SetParameterByTime_r(string parameterName, object parameterValue, ulong time, out int result)
		{
			SetParameter_r(parameterName, parameterValue, out result);
		}

		public void GetParameterByTime_r(string parameterName, ulong time, out object parameterValue, out int result)
		{
			GetParameter_r(parameterName, out parameterValue, out result);
		}

		public void GetParameterAttribute_r(string parameterName, string attributeName, out object attribute, out int result)
		{
			attribute = null;
			Dictionary<string, object> attrs;
			result = attributes.TryGetValue(parameterName, out attrs) && attrs.TryGetValue(attributeName, out attribute) ? 0 : Fail(parameterName);
		}

		public void GetParameterCount_r(out int count, out int result)
		{
			count = names.Count;
			result = 0;
		}

		public void EnumParameters_r(out object enumerator, out int result)
		{
			enumerator = new List<string>(names).GetEnumerator();
			result = 0;
		}

		public void FindParameter_r(string parameterName, out object Parameter, out int result)
		{
			GetParameter_r(parameterName, out Parameter, out result);
		}

		public void GetFirstParameter_r(out string parameterName, out int result)
		{
			enumPosition = 0;
			GetNextParameter_r(out parameterName, out result);
		}

		public void GetNextParameter_r(out string parameterName, out int result)
		{
			parameterName = enumPosition < names.Count ? names[enumPosition++] : null;
			result = parameterName != null ? 0 : Fail("(end of list)");
		}

		public void GetErrorInformation(out string info)
		{
			info = errorInformation;
		}
	}
}
