using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using StandInHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataOutputManagement.Tests
{
	/// <summary>
	/// Builds the stand-in host from example/parameters.txt, as the example program does, and
	/// captures what the dialogs store (printed on standard output).
	/// </summary>
	public abstract class Dialogs : IDisposable
	{
		protected readonly ParameterServer Server = new ParameterServer();
		protected readonly ComponentIntegrator Integrator;
		private readonly StringWriter output = new StringWriter();
		private readonly StringWriter errors = new StringWriter();
		private readonly TextWriter console = Console.Out;
		private readonly TextWriter consoleErrors = Console.Error;

		protected Dialogs()
		{
			Server.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "parameters.txt"));
			Integrator = Host.Create(Server);
			Console.SetOut(output);
			Console.SetError(errors);
		}

		public void Dispose()
		{
			Console.SetOut(console);
			Console.SetError(consoleErrors);
			foreach (Form form in new ArrayList(Application.OpenForms))
				form.Dispose();
		}

		/// <summary>What the dialogs printed so far; reading it starts a new record.</summary>
		protected string Output()
		{
			string text = output.ToString();
			output.GetStringBuilder().Clear();
			return text;
		}

		/// <summary>What the dialogs logged so far.</summary>
		protected string Errors()
		{
			return errors.ToString();
		}

		protected object Value(string path)
		{
			object value;
			int result;
			Server.GetParameter_r(path, out value, out result);
			return value;
		}

		protected void Set(string path, object value)
		{
			int result;
			Server.SetParameter_r(path, value, out result);
		}

		/// <summary>A private field of the dialog, or else its control of that name.</summary>
		protected static T Field<T>(object owner, string name)
		{
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (field != null)
					return (T)field.GetValue(owner);
			}
			return (T)(object)((Control)owner).Controls.Find(name, true)[0];
		}

		protected static void Click(object form, string button)
		{
			Field<Button>(form, button).PerformClick();
		}

		/// <summary>Creates the dialog, initializes it with the integrator and shows it.</summary>
		protected T Open<T>() where T : Form, new()
		{
			T form = new T();
			((Lornevia.CommonAndInterfaces.Interop.MmiManagement.IFormControl)form).Initialize(new object[] { Integrator });
			form.Show();
			return form;
		}

		/// <summary>
		/// Runs the action, which opens a modal dialog; the dialog is read by <paramref name="seen"/>
		/// and closed as soon as it shows.
		/// </summary>
		protected static T WhileModal<T>(Action open, Func<Form, T> seen) where T : class
		{
			T result = null;
			Timer timer = new Timer { Interval = 50 };
			ArrayList before = new ArrayList(Application.OpenForms);
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (!before.Contains(form) && form.Visible)
					{
						timer.Stop();
						result = seen(form);
						form.Close();
						return;
					}
				}
			};
			timer.Start();
			open();
			timer.Stop();
			return result;
		}
	}
}
