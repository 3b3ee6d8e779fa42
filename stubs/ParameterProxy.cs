// Stand-in for the framework's parameter proxies: a proxy holds one parameter's path (relative
// to the data source prefix) and value; a ParameterProxySet subscribes or polls its proxies in
// the parameter server, keeps local changes until AcceptChanges and reports what arrives.
using System;
using System.Collections;
using System.Windows.Forms;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;

namespace Lornevia.CommonAndInterfaces.Utility.Parameter.User
{
	public class ParameterProxy
	{
		public enum ChangeType { SUBSCRIPTION, LocalChange, remove }

		public class ValueChangeEventArgs : EventArgs
		{
			public object parameterValue;
			public ChangeType changeType;
		}

		public delegate void ValueChangeEventHandler(object sender, ValueChangeEventArgs args);

		/// <summary>Raised for each value that arrives from the server, not for SetValue.</summary>
		public event ValueChangeEventHandler ValueChangeEvent;

		public string DataSource { get; set; }

		internal string Path;
		internal object Value;
		internal object StoredValue;
		internal bool HasValue;
		internal int Cookie;
		internal ParameterProxySet Owner;

		internal string FullPath { get { return DataSource + "/" + Path; } }

		internal bool Changed { get { return !Equals(Value, StoredValue); } }

		public ParameterProxy Initialize(string path)
		{
			Path = path;
			return this;
		}

		/// <summary>Changes the value locally; AcceptChanges of the set writes it.</summary>
		protected void SetLocal(object value)
		{
			Value = value;
			if (Owner != null)
				Owner.OnStateChanged();
		}

		internal void Deliver(object value, ChangeType changeType)
		{
			Value = StoredValue = value;
			HasValue = true;
			if (changeType == ChangeType.SUBSCRIPTION && "".Equals(value))
				changeType = ChangeType.remove;
			if (ValueChangeEvent != null)
				ValueChangeEvent(this, new ValueChangeEventArgs { parameterValue = value, changeType = changeType });
		}
	}

	public class StringParameterProxy : ParameterProxy
	{
		public string GetValue()
		{
			return Value == null ? null : Value.ToString();
		}

		public void SetValue(string value)
		{
			SetLocal(value);
		}
	}

	public class IntParameterProxy : ParameterProxy
	{
		public void SetValue(int value)
		{
			SetLocal(value);
		}

		/// <summary>Sets the value and writes it to the server at once.</summary>
		public void Set(int value)
		{
			SetLocal(value);
			Owner.Write(this);
		}
	}

	/// <summary>An int parameter bound both ways to a NumericUpDown or a CheckBox (0 or 1).</summary>
	public class GUIIntParameter : IntParameterProxy
	{
		public void Attach(Control control)
		{
			NumericUpDown number = control as NumericUpDown;
			CheckBox check = control as CheckBox;
			if (number != null)
				number.ValueChanged += delegate { SetValue((int)number.Value); };
			if (check != null)
				check.CheckedChanged += delegate { SetValue(check.Checked ? 1 : 0); };
			ValueChangeEvent += delegate(object sender, ValueChangeEventArgs args)
			{
				int value = Convert.ToInt32(args.parameterValue);
				if (number != null)
					number.Value = value;
				if (check != null)
					check.Checked = value != 0;
			};
		}
	}

	/// <summary>A string parameter bound both ways to a control's Text.</summary>
	public class GUIStringParameter : StringParameterProxy
	{
		public void Attach(Control control)
		{
			control.TextChanged += delegate { SetValue(control.Text); };
			ValueChangeEvent += delegate(object sender, ValueChangeEventArgs args)
			{
				control.Text = Convert.ToString(args.parameterValue);
			};
		}
	}

	public class ParameterProxySet : IParameterSubscriber2
	{
		public class ParameterChangeEventArgs : EventArgs
		{
		}

		public delegate void StateChangeEventHandler(object sender, EventArgs e);
		public delegate void ParameterChangeEventHandler(object sender, ParameterChangeEventArgs args);

		/// <summary>Raised when a value arrives or changes locally.</summary>
		public event StateChangeEventHandler StateChanged;
		/// <summary>Raised for each value that arrives from the server.</summary>
		public event ParameterChangeEventHandler ParameterChanged;

		private readonly IParameterServerDN server;
		private readonly ArrayList parameters = new ArrayList();
		private bool subscribed;
		private bool accepting;

		public ParameterProxySet(object server)
		{
			this.server = (IParameterServerDN)server;
		}

		public ArrayList Parameters { get { return parameters; } }

		public void Add(ParameterProxy proxy)
		{
			proxy.Owner = this;
			parameters.Add(proxy);
		}

		/// <summary>Subscribes every proxy under the data source; the current values arrive at once.</summary>
		public void Subscribe(string dataSource)
		{
			Connect(dataSource, true);
		}

		/// <summary>Delivers every proxy's current value once, without a subscription.</summary>
		public void PollValues(string dataSource)
		{
			Connect(dataSource, false);
		}

		private void Connect(string dataSource, bool keep)
		{
			subscribed = keep;
			foreach (ParameterProxy proxy in new ArrayList(parameters))
			{
				int result;
				proxy.DataSource = dataSource;
				server.Subscribe_r(proxy.FullPath, this, out proxy.Cookie, out result);
				if (!keep && proxy.Cookie != 0)
				{
					server.CloseSubscriptionNC_r(proxy.FullPath, proxy.Cookie, out result);
					proxy.Cookie = 0;
				}
			}
		}

		public void Unsubscribe()
		{
			foreach (ParameterProxy proxy in parameters)
			{
				int result;
				if (proxy.Cookie != 0)
					server.CloseSubscriptionNC_r(proxy.FullPath, proxy.Cookie, out result);
				proxy.Cookie = 0;
			}
			subscribed = false;
		}

		public void Terminate()
		{
			Unsubscribe();
			parameters.Clear();
		}

		public bool HasChanges()
		{
			foreach (ParameterProxy proxy in parameters)
			{
				if (proxy.Changed)
					return true;
			}
			return false;
		}

		/// <summary>True when every proxy has received a value.</summary>
		public bool IsValid()
		{
			foreach (ParameterProxy proxy in parameters)
			{
				if (!proxy.HasValue)
					return false;
			}
			return true;
		}

		/// <summary>Writes every changed proxy to "&lt;DataSource&gt;/&lt;path&gt;".</summary>
		public void AcceptChanges()
		{
			foreach (ParameterProxy proxy in new ArrayList(parameters))
			{
				if (proxy.Changed)
					Write(proxy);
			}
		}

		internal void Write(ParameterProxy proxy)
		{
			int result = 0;
			accepting = true;
			try
			{
				server.SetParameter_r(proxy.FullPath, proxy.Value, subscribed ? this : null, ref proxy.Cookie, ref result);
			}
			finally
			{
				accepting = false;
			}
			proxy.StoredValue = proxy.Value;
		}

		internal void OnStateChanged()
		{
			if (StateChanged != null)
				StateChanged(this, EventArgs.Empty);
		}

		public void NotifyValueChanged(int lCookie, object vPar, ulong dwlTime, object pIUnkParam)
		{
			ParameterProxy proxy = null;
			foreach (ParameterProxy candidate in parameters)
			{
				if (lCookie != 0 && candidate.Cookie == lCookie)
					proxy = candidate;
			}
			if (proxy == null)
				return;
			proxy.Deliver(vPar, accepting ? ParameterProxy.ChangeType.LocalChange : ParameterProxy.ChangeType.SUBSCRIPTION);
			if (ParameterChanged != null)
				ParameterChanged(this, new ParameterChangeEventArgs());
			OnStateChanged();
		}

		public void NotifyAttributeChanged(int lCookie, string bstrAttribName, object vAttribValue, object pIUnkParam)
		{
		}
	}
}

