// Stand-in for the framework's BaseForm: a dialog with OK, Apply, Cancel and Help buttons (laid out
// by the subclass's resources) that acquires its services on Initialize, accepts its changes on
// OK and Apply and releases its services when it closes.
using System;
using System.Windows.Forms;
using Lornevia.CommonAndInterfaces.Interop.ComponentManagement;
using Lornevia.CommonAndInterfaces.Interop.HelpManagement;
using Lornevia.CommonAndInterfaces.Interop.MmiManagement;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;

namespace Lornevia.CommonAndInterfaces.Utility
{
	public class BaseForm : Form, IFormControl
	{
		private readonly Button buttonOk = new Button();
		private readonly Button buttonApply = new Button();
		private readonly Button buttonCancel = new Button();
		private readonly Button buttonHelp = new Button();

		public BaseForm()
		{
			buttonOk.Name = "ButtonOk";
			buttonApply.Name = "ButtonApply";
			buttonCancel.Name = "ButtonCancel";
			buttonHelp.Name = "ButtonHelp";
			Controls.AddRange(new Control[] { buttonOk, buttonApply, buttonCancel, buttonHelp });
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
			buttonOk.Click += delegate { AcceptChanges(); DialogResult = DialogResult.OK; Close(); };
			buttonApply.Click += delegate { AcceptChanges(); };
			buttonHelp.Click += delegate
			{
				IHelpMgr help = ServiceLocator.LocateService<IHelpMgr>(Integrator);
				if (help != null)
					help.ShowHelp(this, HelpId);
			};
			FormClosed += delegate { ReleaseServices(); };
		}

		protected Button ButtonOk { get { return buttonOk; } }
		protected Button ButtonApply { get { return buttonApply; } }
		protected Button ButtonCancel { get { return buttonCancel; } }
		protected Button ButtonHelp { get { return buttonHelp; } }

		protected IComponentIntegrator Integrator { get; private set; }
		protected IParameterServerDN ParameterServer { get; private set; }
		protected string HelpId { get; set; }

		/// <summary>args[0] is the integrator.</summary>
		public void Initialize(object[] args)
		{
			Integrator = (IComponentIntegrator)args[0];
			ParameterServer = ServiceLocator.LocateService<IParameterServerDN>(Integrator);
			AcquireServices(new ServiceLocator(), args);
		}

		public uint Activate(int lModeless)
		{
			ShowDialog();
			return 0;
		}

		protected virtual void AcquireServices(ServiceLocator loc, object[] parameters)
		{
		}

		protected virtual void ReleaseServices()
		{
		}

		/// <summary>Stores the dialog's changes.</summary>
		protected virtual bool AcceptChanges()
		{
			return true;
		}
	}
}
