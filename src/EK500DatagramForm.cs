/*
 * A modal settings dialog that shows and edits which datagram types the sounder output manager's
 * EthernetOutput writes, plus the echogram surface and bottom value counts and the echogram TVG
 * type. Initialize finds the parameter server, help manager and output manager through the
 * integrator and subscribes to every setting. NotifyValueChanged then copies each stored value
 * into its control by matching the callback cookie. OK and Apply write every control back through
 * SetParameters. The form is also a parameter provider: it is passed to the range dialog, and it
 * answers the "EchogramType" query itself while handing every other request to an inner provider.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text;
using Lornevia.CommonAndInterfaces.Interop.Object;
using Lornevia.CommonAndInterfaces.Interop.HelpManagement;
using Lornevia.CommonAndInterfaces.Interop.ComponentManagement;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.MmiManagement;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Lornevia.CommonAndInterfaces.Utility;
using Lornevia.CommonAndInterfaces.Utility.Parameter.Provider;
using Lornevia.CommonAndInterfaces.Utility.Logging;
using Lornevia.DataOutputManagement.SounderOutputMgr;


namespace Lornevia.DataOutputManagement.Output
{
	using IParameterProvider = Lornevia.CommonAndInterfaces.Interop.Parameter.IParameterProvider;
	using IParameterSubscriber = Lornevia.CommonAndInterfaces.Interop.Parameter.IParameterSubscriber;
	using IParameterSubscriber2 = Lornevia.CommonAndInterfaces.Interop.Parameter2.IParameterSubscriber2;
	using IParameterProviderDN = Lornevia.CommonAndInterfaces.Interop.Parameter2.IParameterProviderDN;

	[Guid("0FEB1CAA-31BF-4fcf-AC69-FF4FC2F6D62A")]
	[ProgId("Lornevia.Output.EK500DatagramForm")]
	[ComVisible(true)]
	public class EK500DatagramForm : System.Windows.Forms.Form, IFormControl, IParameterSubscriber, IParameterSubscriber2, IDataSourceObserver, IParameterProvider, IParameterProviderDN
	{
		private Button	Cancel;
		private Button	OK;
		private TabControl tabControlEK500Datagram;
		private TabPage tabPageDatagram;
		private TabPage tabPageEchogram;
		private TabPage tabPageRange;
		private CheckBox checkBoxEchogram;
		private CheckBox checkBoxParameter;
		private CheckBox checkBoxMotionSensor;
		private CheckBox checkBoxNavigation;
		private CheckBox checkBoxVesselLog;
		private CheckBox checkBoxEchoTrace;
		private CheckBox checkBoxSampleDataAngle;
		private CheckBox checkBoxSampleDataPower;
		private CheckBox checkBoxSampleDataSv;
		private CheckBox checkBoxSampleDataSp;
		private CheckBox checkBoxDepth;
		private NumericUpDown numericUpDownEchogramBottomValues;
		private NumericUpDown numericUpDownEchogramSurfaceValues;
		private Label labelNoOfBottomValues;
		private Label labelNoOfSurfaceValues;
		private Button buttonBottomRange;
		private Button buttonSurfaceRange;
		private GroupBox groupBoxSampleData;
		private GroupBox groupBoxTVGType;
		private RadioButton radioButtonTVGPr;
		private RadioButton radioButtonTVGSv;
		private RadioButton radioButtonTVGSp;
		private Button buttonEchoTraceSetup;
		private Button buttonHelp;
		private Button buttonApply;
		/// <summary>
		/// Required designer variable.
		/// </summary>

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Service references filled by Initialize. The button handlers and SetParameters read
		/// them, so Initialize must run before the dialog is shown.
		/// </summary>
		private SounderOutputManager sounderOutputManager;
		private IComponentIntegrator integrator;
		private IParameterServerDN parameterServer;
		private IHelpMgr helpManager;
		/// <summary>
		/// Server-application part of every parameter path. Initialize reads it once when it
		/// subscribes. SetParameters rebuilds the path on each call, so a later
		/// NotifyActiveSourceChanged affects only what gets written.
		/// </summary>
		private string serverApplicationPrefix = "Local";
		/// <summary>
		/// Inner provider that serves every IParameterProviderDN call except the "EchogramType"
		/// read handled in GetParameter_r.
		/// </summary>
		private ParameterProvider paramProv = new ParameterProvider();
		/// <summary>
		/// Subscription cookies, one per EthernetOutput parameter. Initialize sets them from
		/// Subscribe_r and SetParameter_r may update them by ref. NotifyValueChanged uses them to
		/// tell which parameter a callback is about.
		/// </summary>
		private int saveDepthDatagramCookie;
		private int saveEchogramDatagramCookie;
		private int saveEchoTraceDatagramCookie;
		private int saveMotionSensorDatagramCookie;
		private int saveNavigationDatagramCookie;
		private int saveParameterDatagramCookie;
		private int saveSampleDataAngleDatagramCookie;
		private int saveSampleDataPowerDatagramCookie;
		private int saveSampleDataSvDatagramCookie;
		private int saveSampleDataSpDatagramCookie;
		private int saveVesselLogDatagramCookie;
		/// <summary>
		/// Range cookies that NotifyValueChanged matches first and then ignores.
		/// </summary>
		private int echogramRangeSurfaceCookie;
		private int echogramRangeSurfaceStartCookie;
		private int echogramRangeBottomCookie;
		private int echogramRangeBottomStartCookie;
		private int echogramSurfaceCountCookie;
		private int echogramBottomCountCookie;
		private int echogramTVGCookie;
		/// <summary>
		/// Set to 0 by the surface range button and to 1 by the bottom range button just before the
		/// range dialog opens. GetParameter_r returns it for "EchogramType".
		/// </summary>
		private int rangeDialogType;
	
		/// <summary>
		/// Builds only the controls. No parameter traffic happens until Initialize is called.
		/// </summary>
		public EK500DatagramForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only managed components held in the designer container are released here. The
			// parameter subscriptions are not closed.
			if (disposing)
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EK500DatagramForm));
			this.Cancel = new System.Windows.Forms.Button();
			this.buttonApply = new System.Windows.Forms.Button();
			this.OK = new System.Windows.Forms.Button();
			this.tabPageDatagram = new System.Windows.Forms.TabPage();
			this.checkBoxMotionSensor = new System.Windows.Forms.CheckBox();
			this.checkBoxDepth = new System.Windows.Forms.CheckBox();
			this.buttonEchoTraceSetup = new System.Windows.Forms.Button();
			this.groupBoxSampleData = new System.Windows.Forms.GroupBox();
			this.checkBoxSampleDataPower = new System.Windows.Forms.CheckBox();
			this.checkBoxSampleDataSv = new System.Windows.Forms.CheckBox();
			this.checkBoxSampleDataSp = new System.Windows.Forms.CheckBox();
			this.checkBoxSampleDataAngle = new System.Windows.Forms.CheckBox();
			this.checkBoxEchogram = new System.Windows.Forms.CheckBox();
			this.checkBoxParameter = new System.Windows.Forms.CheckBox();
			this.checkBoxNavigation = new System.Windows.Forms.CheckBox();
			this.checkBoxVesselLog = new System.Windows.Forms.CheckBox();
			this.checkBoxEchoTrace = new System.Windows.Forms.CheckBox();
			this.tabPageEchogram = new System.Windows.Forms.TabPage();
			this.groupBoxTVGType = new System.Windows.Forms.GroupBox();
			this.radioButtonTVGSp = new System.Windows.Forms.RadioButton();
			this.radioButtonTVGSv = new System.Windows.Forms.RadioButton();
			this.radioButtonTVGPr = new System.Windows.Forms.RadioButton();
			this.numericUpDownEchogramBottomValues = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownEchogramSurfaceValues = new System.Windows.Forms.NumericUpDown();
			this.labelNoOfBottomValues = new System.Windows.Forms.Label();
			this.labelNoOfSurfaceValues = new System.Windows.Forms.Label();
			this.tabControlEK500Datagram = new System.Windows.Forms.TabControl();
			this.tabPageRange = new System.Windows.Forms.TabPage();
			this.buttonBottomRange = new System.Windows.Forms.Button();
			this.buttonSurfaceRange = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.tabPageDatagram.SuspendLayout();
			this.groupBoxSampleData.SuspendLayout();
			this.tabPageEchogram.SuspendLayout();
			this.groupBoxTVGType.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownEchogramBottomValues)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownEchogramSurfaceValues)).BeginInit();
			this.tabControlEK500Datagram.SuspendLayout();
			this.tabPageRange.SuspendLayout();
			this.SuspendLayout();
			// 
			// Cancel
			// 
			resources.ApplyResources(this.Cancel, "Cancel");
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Name = "Cancel";
			// 
			// buttonApply
			// 
			resources.ApplyResources(this.buttonApply, "buttonApply");
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// OK
			// 
			resources.ApplyResources(this.OK, "OK");
			this.OK.Name = "OK";
			this.OK.Click += new System.EventHandler(this.OK_Click);
			// 
			// tabPageDatagram
			// 
			this.tabPageDatagram.Controls.Add(this.checkBoxMotionSensor);
			this.tabPageDatagram.Controls.Add(this.checkBoxDepth);
			this.tabPageDatagram.Controls.Add(this.buttonEchoTraceSetup);
			this.tabPageDatagram.Controls.Add(this.groupBoxSampleData);
			this.tabPageDatagram.Controls.Add(this.checkBoxEchogram);
			this.tabPageDatagram.Controls.Add(this.checkBoxParameter);
			this.tabPageDatagram.Controls.Add(this.checkBoxNavigation);
			this.tabPageDatagram.Controls.Add(this.checkBoxVesselLog);
			this.tabPageDatagram.Controls.Add(this.checkBoxEchoTrace);
			this.tabPageDatagram.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.tabPageDatagram, "tabPageDatagram");
			this.tabPageDatagram.Name = "tabPageDatagram";
			// 
			// checkBoxMotionSensor
			// 
			resources.ApplyResources(this.checkBoxMotionSensor, "checkBoxMotionSensor");
			this.checkBoxMotionSensor.Name = "checkBoxMotionSensor";
			// 
			// checkBoxDepth
			// 
			resources.ApplyResources(this.checkBoxDepth, "checkBoxDepth");
			this.checkBoxDepth.Name = "checkBoxDepth";
			// 
			// buttonEchoTraceSetup
			// 
			resources.ApplyResources(this.buttonEchoTraceSetup, "buttonEchoTraceSetup");
			this.buttonEchoTraceSetup.Name = "buttonEchoTraceSetup";
			this.buttonEchoTraceSetup.Click += new System.EventHandler(this.buttonEchoTraceSetup_Click);
			// 
			// groupBoxSampleData
			// 
			this.groupBoxSampleData.Controls.Add(this.checkBoxSampleDataPower);
			this.groupBoxSampleData.Controls.Add(this.checkBoxSampleDataSv);
			this.groupBoxSampleData.Controls.Add(this.checkBoxSampleDataSp);
			this.groupBoxSampleData.Controls.Add(this.checkBoxSampleDataAngle);
			resources.ApplyResources(this.groupBoxSampleData, "groupBoxSampleData");
			this.groupBoxSampleData.Name = "groupBoxSampleData";
			this.groupBoxSampleData.TabStop = false;
			// 
			// checkBoxSampleDataPower
			// 
			resources.ApplyResources(this.checkBoxSampleDataPower, "checkBoxSampleDataPower");
			this.checkBoxSampleDataPower.Name = "checkBoxSampleDataPower";
			// 
			// checkBoxSampleDataSv
			// 
			resources.ApplyResources(this.checkBoxSampleDataSv, "checkBoxSampleDataSv");
			this.checkBoxSampleDataSv.Name = "checkBoxSampleDataSv";
			// 
			// checkBoxSampleDataSp
			// 
			resources.ApplyResources(this.checkBoxSampleDataSp, "checkBoxSampleDataSp");
			this.checkBoxSampleDataSp.Name = "checkBoxSampleDataSp";
			// 
			// checkBoxSampleDataAngle
			// 
			resources.ApplyResources(this.checkBoxSampleDataAngle, "checkBoxSampleDataAngle");
			this.checkBoxSampleDataAngle.Name = "checkBoxSampleDataAngle";
			// 
			// checkBoxEchogram
			// 
			resources.ApplyResources(this.checkBoxEchogram, "checkBoxEchogram");
			this.checkBoxEchogram.Name = "checkBoxEchogram";
			// 
			// checkBoxParameter
			// 
			resources.ApplyResources(this.checkBoxParameter, "checkBoxParameter");
			this.checkBoxParameter.Name = "checkBoxParameter";
			// 
			// checkBoxNavigation
			// 
			resources.ApplyResources(this.checkBoxNavigation, "checkBoxNavigation");
			this.checkBoxNavigation.Name = "checkBoxNavigation";
			// 
			// checkBoxVesselLog
			// 
			resources.ApplyResources(this.checkBoxVesselLog, "checkBoxVesselLog");
			this.checkBoxVesselLog.Name = "checkBoxVesselLog";
			// 
			// checkBoxEchoTrace
			// 
			resources.ApplyResources(this.checkBoxEchoTrace, "checkBoxEchoTrace");
			this.checkBoxEchoTrace.Name = "checkBoxEchoTrace";
			// 
			// tabPageEchogram
			// 
			this.tabPageEchogram.Controls.Add(this.groupBoxTVGType);
			this.tabPageEchogram.Controls.Add(this.numericUpDownEchogramBottomValues);
			this.tabPageEchogram.Controls.Add(this.numericUpDownEchogramSurfaceValues);
			this.tabPageEchogram.Controls.Add(this.labelNoOfBottomValues);
			this.tabPageEchogram.Controls.Add(this.labelNoOfSurfaceValues);
			this.tabPageEchogram.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.tabPageEchogram, "tabPageEchogram");
			this.tabPageEchogram.Name = "tabPageEchogram";
			// 
			// groupBoxTVGType
			// 
			this.groupBoxTVGType.Controls.Add(this.radioButtonTVGSp);
			this.groupBoxTVGType.Controls.Add(this.radioButtonTVGSv);
			this.groupBoxTVGType.Controls.Add(this.radioButtonTVGPr);
			resources.ApplyResources(this.groupBoxTVGType, "groupBoxTVGType");
			this.groupBoxTVGType.Name = "groupBoxTVGType";
			this.groupBoxTVGType.TabStop = false;
			// 
			// radioButtonTVGSp
			// 
			resources.ApplyResources(this.radioButtonTVGSp, "radioButtonTVGSp");
			this.radioButtonTVGSp.Name = "radioButtonTVGSp";
			// 
			// radioButtonTVGSv
			// 
			resources.ApplyResources(this.radioButtonTVGSv, "radioButtonTVGSv");
			this.radioButtonTVGSv.Name = "radioButtonTVGSv";
			// 
			// radioButtonTVGPr
			// 
			resources.ApplyResources(this.radioButtonTVGPr, "radioButtonTVGPr");
			this.radioButtonTVGPr.Name = "radioButtonTVGPr";
			// 
			// numericUpDownEchogramBottomValues
			// 
			resources.ApplyResources(this.numericUpDownEchogramBottomValues, "numericUpDownEchogramBottomValues");
			this.numericUpDownEchogramBottomValues.Maximum = new decimal(new int[] {
            200,
            0,
            0,
            0});
			this.numericUpDownEchogramBottomValues.Name = "numericUpDownEchogramBottomValues";
			// 
			// numericUpDownEchogramSurfaceValues
			// 
			resources.ApplyResources(this.numericUpDownEchogramSurfaceValues, "numericUpDownEchogramSurfaceValues");
			this.numericUpDownEchogramSurfaceValues.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.numericUpDownEchogramSurfaceValues.Name = "numericUpDownEchogramSurfaceValues";
			// 
			// labelNoOfBottomValues
			// 
			resources.ApplyResources(this.labelNoOfBottomValues, "labelNoOfBottomValues");
			this.labelNoOfBottomValues.Name = "labelNoOfBottomValues";
			// 
			// labelNoOfSurfaceValues
			// 
			resources.ApplyResources(this.labelNoOfSurfaceValues, "labelNoOfSurfaceValues");
			this.labelNoOfSurfaceValues.Name = "labelNoOfSurfaceValues";
			// 
			// tabControlEK500Datagram
			// 
			this.tabControlEK500Datagram.Controls.Add(this.tabPageDatagram);
			this.tabControlEK500Datagram.Controls.Add(this.tabPageRange);
			this.tabControlEK500Datagram.Controls.Add(this.tabPageEchogram);
			this.tabControlEK500Datagram.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.tabControlEK500Datagram, "tabControlEK500Datagram");
			this.tabControlEK500Datagram.Name = "tabControlEK500Datagram";
			this.tabControlEK500Datagram.SelectedIndex = 0;
			// 
			// tabPageRange
			// 
			this.tabPageRange.Controls.Add(this.buttonBottomRange);
			this.tabPageRange.Controls.Add(this.buttonSurfaceRange);
			resources.ApplyResources(this.tabPageRange, "tabPageRange");
			this.tabPageRange.Name = "tabPageRange";
			// 
			// buttonBottomRange
			// 
			resources.ApplyResources(this.buttonBottomRange, "buttonBottomRange");
			this.buttonBottomRange.Name = "buttonBottomRange";
			this.buttonBottomRange.Click += new System.EventHandler(this.buttonBottomRange_Click);
			// 
			// buttonSurfaceRange
			// 
			resources.ApplyResources(this.buttonSurfaceRange, "buttonSurfaceRange");
			this.buttonSurfaceRange.Name = "buttonSurfaceRange";
			this.buttonSurfaceRange.Click += new System.EventHandler(this.buttonSurfaceRange_Click);
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Tag = "xxx_ek500_datagram.html";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// EK500DatagramForm
			// 
			this.AcceptButton = this.OK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.Cancel;
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.tabControlEK500Datagram);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.buttonApply);
			this.Controls.Add(this.OK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EK500DatagramForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.tabPageDatagram.ResumeLayout(false);
			this.groupBoxSampleData.ResumeLayout(false);
			this.tabPageEchogram.ResumeLayout(false);
			this.groupBoxTVGType.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownEchogramBottomValues)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownEchogramSurfaceValues)).EndInit();
			this.tabControlEK500Datagram.ResumeLayout(false);
			this.tabPageRange.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#region IFormControl
		/// <summary>
		/// args[0] is the integrator. The services are looked up through it and every parameter
		/// that NotifyValueChanged routes is subscribed, so the dialog opens showing the stored
		/// values.
		/// </summary>
		public void Initialize(object[] args)
		{
			// The result codes of the subscriptions all go into this one variable and are
			// overwritten each time.
			int result;
			// Index 0 must hold an IComponentIntegrator or the cast throws. Every other element is
			// ignored.
			integrator = (IComponentIntegrator)args[0];
			parameterServer = ServiceLocator.LocateService<IParameterServerDN>(integrator);
			helpManager = ServiceLocator.LocateService<IHelpMgr>(integrator);
			sounderOutputManager = ServiceLocator.LocateService<SounderOutputManager>(integrator);
			// The trailing slash lets each parameter name be appended directly. For example, with
			// the default prefix the depth flag becomes
			// "Local/SounderOutputManager/EthernetOutput/SaveDepthDatagram".
			string parPath = serverApplicationPrefix + "/SounderOutputManager/EthernetOutput/";
			// Passing this as the subscriber routes later value changes to NotifyValueChanged,
			// where the cookie returned here selects the control to update.
			parameterServer.Subscribe_r(parPath + "SaveDepthDatagram", this, out saveDepthDatagramCookie, out result);
			parameterServer.Subscribe_r(parPath + "SaveEchogramDatagram", this, out saveEchogramDatagramCookie, out result);
			parameterServer.Subscribe_r(parPath + "EchogramSurfaceCount", this, out echogramSurfaceCountCookie, out result);
			parameterServer.Subscribe_r(parPath + "EchogramBottomCount", this, out echogramBottomCountCookie, out result);
			parameterServer.Subscribe_r(parPath + "SaveEchoTraceDatagram", this, out saveEchoTraceDatagramCookie, out result);
			parameterServer.Subscribe_r(parPath + "SaveMotionSensorDatagram", this, out saveMotionSensorDatagramCookie, out result);
			parameterServer.Subscribe_r(parPath + "SaveNavigationDatagram", this, out saveNavigationDatagramCookie, out result);
			parameterServer.Subscribe_r(parPath + "SaveParameterDatagram", this, out saveParameterDatagramCookie, out result);
			parameterServer.Subscribe_r(parPath + "SaveSampleDataAngleDatagram", this, out saveSampleDataAngleDatagramCookie, out result);
			parameterServer.Subscribe_r(parPath + "SaveSampleDataPowerDatagram", this, out saveSampleDataPowerDatagramCookie, out result);
			parameterServer.Subscribe_r(parPath + "SaveSampleDataSvDatagram", this, out saveSampleDataSvDatagramCookie, out result);
			parameterServer.Subscribe_r(parPath + "SaveSampleDataSpDatagram", this, out saveSampleDataSpDatagramCookie, out result);
			parameterServer.Subscribe_r(parPath + "SaveVesselLogDatagram", this, out saveVesselLogDatagramCookie, out result);
			parameterServer.Subscribe_r(parPath + "EchogramTVGType", this, out echogramTVGCookie, out result);
		}
		// used to create and show the dialog - methodresult is a Windows-error or 0 if OK
		public uint Activate(int lModeless)
		{
			// ShowDialog blocks until OK, Cancel or the close box ends the dialog.
			try
			{
				ShowDialog();
			}
			catch(Exception exc)
			{
				// Only the failure path logs. The full exception text is appended, not just its
				// message.
				StringBuilder msg = new StringBuilder("BI500Output form fails in Activate: ");
				msg.Append(exc);
				MsgLog.LogDebugMessage(msg.ToString());
				// The exception is turned into an HRESULT for the COM caller, and 0 is returned
				// when the dialog closed normally.
				return (uint)Marshal.GetHRForException(exc);
			}
			return 0;
		}
		#endregion
		#region IDataSourceObserver
		public void NotifyActiveSourceChanged(string bstrServerApplication)
		{
			// Only the stored prefix changes. Existing subscriptions and the controls' values stay
			// as they are.
			serverApplicationPrefix = bstrServerApplication;
		}
		#endregion
		#region IParameterSubscriber
		public void Update(string bstrParameterName, object vPar)
		{
			// Only writes a trace line. Values reach the controls through NotifyValueChanged
			// instead.
			Trace.WriteLine(this, "Update");
		}
		#endregion
		#region IParameterSubscriber2
		public void NotifyAttributeChanged(int lCookie, string bstrAttribName, object vAttribValue, object pIUnkParam)
		{
			Trace.WriteLine(this, "NotifyAttributeChanged");			
		}
		public void NotifyValueChanged(int lCookie, object vPar, ulong dwlTime, object pIUnkParam)
		{
			try
			{
				// All cookies start at 0 until Initialize or SetParameter_r fills them. Until then, a
				// notification whose cookie equals one of them stops at the first branch in this
				// chain that tests that value. Range cookies are matched here so they are not
				// logged as unknown.
				if ((lCookie == echogramRangeSurfaceCookie) || (lCookie == echogramRangeSurfaceStartCookie) || (lCookie == echogramRangeBottomCookie) ||
				   	(lCookie == echogramRangeBottomStartCookie))
				{

				}
				else if (lCookie == echogramSurfaceCountCookie)
				{
					// The count goes in as text, through the value's ToString form, and is not
					// assigned to Value directly.
					numericUpDownEchogramSurfaceValues.Text = vPar.ToString();
				}
				else if (lCookie == echogramBottomCountCookie)
				{
					numericUpDownEchogramBottomValues.Text = vPar.ToString();
				}
				else if (lCookie == echogramTVGCookie)
				{
					// The match is exact and case-sensitive. Any other string, such as "sv",
					// leaves all three radio buttons as they were.
					if (vPar.ToString() == "Sv")
					{
						radioButtonTVGSv.Checked = true;
						radioButtonTVGSp.Checked = false;
						radioButtonTVGPr.Checked = false;
					}
					else if (vPar.ToString() == "Sp")
					{
						radioButtonTVGSv.Checked = false;
						radioButtonTVGSp.Checked = true;
						radioButtonTVGPr.Checked = false;
					}
					else if (vPar.ToString() == "Pr")
					{
						radioButtonTVGSv.Checked = false;
						radioButtonTVGSp.Checked = false;
						radioButtonTVGPr.Checked = true;
					}
				}
				else if (lCookie == saveDepthDatagramCookie)
				{
					// Convert.ToBoolean turns null into false and parses "True" or "False"
					// strings. Any other string throws FormatException, which lands in the catch
					// below and leaves the box unchanged.
					checkBoxDepth.Checked = Convert.ToBoolean(vPar);
				}
				else if (lCookie == saveEchogramDatagramCookie)
				{
					checkBoxEchogram.Checked = Convert.ToBoolean(vPar);
				}
				else if (lCookie == saveEchoTraceDatagramCookie)
				{
					checkBoxEchoTrace.Checked = Convert.ToBoolean(vPar);
				}
				else if (lCookie == saveMotionSensorDatagramCookie)
				{
					checkBoxMotionSensor.Checked = Convert.ToBoolean(vPar);
				}
				else if (lCookie == saveNavigationDatagramCookie)
				{
					checkBoxNavigation.Checked = Convert.ToBoolean(vPar);
				}
				else if (lCookie == saveParameterDatagramCookie)
				{
					checkBoxParameter.Checked = Convert.ToBoolean(vPar);
				}
				else if (lCookie == saveSampleDataAngleDatagramCookie)
				{
					checkBoxSampleDataAngle.Checked = Convert.ToBoolean(vPar);
				}
				else if (lCookie == saveSampleDataPowerDatagramCookie)
				{
					checkBoxSampleDataPower.Checked = Convert.ToBoolean(vPar);
				}
				else if (lCookie == saveSampleDataSvDatagramCookie)
				{
					checkBoxSampleDataSv.Checked = Convert.ToBoolean(vPar);
				}
				else if (lCookie == saveSampleDataSpDatagramCookie)
				{
					checkBoxSampleDataSp.Checked = Convert.ToBoolean(vPar);
				}
				else if (lCookie == saveVesselLogDatagramCookie)
				{
					checkBoxVesselLog.Checked = Convert.ToBoolean(vPar);
				}
				else
				{
					// Reached for any cookie this form did not record, including one equal to no
					// stored value.
					MsgLog.LogDebugMessage("BI500OutputForm::NotifyValueChanged: Unknown cookie");
				}
			}
			catch(Exception exc)
			{
				// Errors are only logged, so a bad value leaves the control unchanged and the
				// dialog stays open.
				MsgLog.LogDebugMessage(exc.ToString());
			}
		}
		#endregion

		/// <summary>
		/// Shared by OK and Apply. It writes every control's state back to the parameter server in
		/// the same order Initialize subscribed them, with the TVG type last. Nothing happens when
		/// Initialize has not set parameterServer.
		/// </summary>
		private void SetParameters(object sender, System.EventArgs e)
		{
			string parPath;
			// One result variable is shared by every write and passed by ref to each.
			int result = 0;
			try
			{
				if (parameterServer != null)
				{
					parPath = serverApplicationPrefix + "/SounderOutputManager/EthernetOutput/";
					// Passing this wrapped in UnknownWrapper identifies the form as the writer.
					// The cookie is passed by ref so the server can update the stored value, which
					// NotifyValueChanged later compares against.
					parameterServer.SetParameter_r(parPath + "SaveDepthDatagram", checkBoxDepth.Checked, new UnknownWrapper(this), ref saveDepthDatagramCookie, ref result);
					parameterServer.SetParameter_r(parPath + "SaveEchogramDatagram", checkBoxEchogram.Checked, new UnknownWrapper(this), ref saveEchogramDatagramCookie, ref result);
					// The decimal Value is cast to int, so fractions are truncated. The designer
					// caps surface at 500 and bottom at 200.
					parameterServer.SetParameter_r(parPath + "EchogramSurfaceCount", (int)numericUpDownEchogramSurfaceValues.Value, new UnknownWrapper(this), ref echogramSurfaceCountCookie, ref result);
					parameterServer.SetParameter_r(parPath + "EchogramBottomCount", (int)numericUpDownEchogramBottomValues.Value, new UnknownWrapper(this), ref echogramBottomCountCookie, ref result);
					parameterServer.SetParameter_r(parPath + "SaveEchoTraceDatagram", checkBoxEchoTrace.Checked, new UnknownWrapper(this), ref saveEchoTraceDatagramCookie, ref result);
					parameterServer.SetParameter_r(parPath + "SaveMotionSensorDatagram", checkBoxMotionSensor.Checked, new UnknownWrapper(this), ref saveMotionSensorDatagramCookie, ref result);
					parameterServer.SetParameter_r(parPath + "SaveNavigationDatagram", checkBoxNavigation.Checked, new UnknownWrapper(this), ref saveNavigationDatagramCookie, ref result);
					parameterServer.SetParameter_r(parPath + "SaveParameterDatagram", checkBoxParameter.Checked, new UnknownWrapper(this), ref saveParameterDatagramCookie, ref result);
					parameterServer.SetParameter_r(parPath + "SaveSampleDataAngleDatagram", checkBoxSampleDataAngle.Checked, new UnknownWrapper(this), ref saveSampleDataAngleDatagramCookie, ref result); 
					parameterServer.SetParameter_r(parPath + "SaveSampleDataPowerDatagram", checkBoxSampleDataPower.Checked, new UnknownWrapper(this), ref saveSampleDataPowerDatagramCookie, ref result);
					parameterServer.SetParameter_r(parPath + "SaveSampleDataSvDatagram", checkBoxSampleDataSv.Checked, new UnknownWrapper(this), ref saveSampleDataSvDatagramCookie, ref result);
					parameterServer.SetParameter_r(parPath + "SaveSampleDataSpDatagram", checkBoxSampleDataSp.Checked, new UnknownWrapper(this), ref saveSampleDataSpDatagramCookie, ref result);
					parameterServer.SetParameter_r(parPath + "SaveVesselLogDatagram", checkBoxVesselLog.Checked, new UnknownWrapper(this), ref saveVesselLogDatagramCookie, ref result);
					// str keeps its initial value when no radio button is checked, and it is still
					// written.
					string str = "";
					if (radioButtonTVGSv.Checked)
						str = "Sv";
					else if (radioButtonTVGSp.Checked)
						str = "Sp";
					else if (radioButtonTVGPr.Checked)
						str = "Pr";
					parameterServer.SetParameter_r(parPath + "EchogramTVGType", str, new UnknownWrapper(this), ref echogramTVGCookie, ref result);
				}
			}
			catch(Exception exc)
			{
				// A failure part way stops the remaining writes, but the ones before it stay in
				// effect.
				MsgLog.LogDebugMessage(exc.ToString());
			}
		}

		/// <summary>
		/// OK has no DialogResult of its own in the designer, so it is set here after saving.
		/// Cancel carries DialogResult.Cancel and closes without writing.
		/// </summary>
		private void OK_Click(object sender, System.EventArgs e)
		{	
			SetParameters(sender, e);
			DialogResult = DialogResult.OK;
			Close();
		}
		/// <summary>
		/// Writes the settings but keeps the dialog open.
		/// </summary>
		private void buttonApply_Click(object sender, System.EventArgs e)
		{
			SetParameters(sender, e);
		}

		private void buttonSurfaceRange_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Must be set before the dialog is created, because the dialog receives this form
				// and GetParameter_r returns this value for "EchogramType".
				rangeDialogType = 0;
				object unk;
				sounderOutputManager.EnumSubObjects(out unk);
				// If the returned object is not an ArrayList, subs is null and the foreach throws.
				// That exception is caught and logged below.
				ArrayList subs = unk as ArrayList;
				foreach ( object obj in subs)
				{
					IObjectInfo info = obj as IObjectInfo;
					// A range dialog opens for each sub-object whose name is exactly
					// "EthernetOutput".
					if (info.Name == "EthernetOutput")
					{
						Type	type = System.Type.GetTypeFromProgID("Lornevia.SounderViewDialogs.RangeSurfaceDialog");
						IFormControl		rangeForm = System.Activator.CreateInstance(type) as IFormControl;
						// The dialog receives the integrator, this form as a parameter provider,
						// and the matching output object, in that order.
						object[]			aAttr = {integrator, this, obj};
						rangeForm.Initialize(aAttr); 
						rangeForm.Activate(1);
					}
				}
			}
			catch(Exception exc)
			{
				StringBuilder msg = new StringBuilder("EK500Datagram form fails: ");
				// Only the exception message is logged here, not the stack trace.
				msg.Append(exc.Message);
				MsgLog.LogDebugMessage(msg.ToString());
			}
		}

		/// <summary>
		/// The same flow as the surface button, using the same ProgID. Only rangeDialogType
		/// differs, set to 1 here.
		/// </summary>
		private void buttonBottomRange_Click(object sender, System.EventArgs e)
		{
			try
			{
				rangeDialogType = 1;
				object unk;
				sounderOutputManager.EnumSubObjects(out unk);
				ArrayList subs = unk as ArrayList;
				foreach ( object obj in subs)
				{
					IObjectInfo info = obj as IObjectInfo;
					if (info.Name == "EthernetOutput")
					{
						Type type = System.Type.GetTypeFromProgID("Lornevia.SounderViewDialogs.RangeSurfaceDialog");
						IFormControl rangeForm = System.Activator.CreateInstance(type) as IFormControl;
						object[] aAttr = {integrator, this, obj};
						rangeForm.Initialize(aAttr); 
						rangeForm.Activate(1);
					}
				}
			}
			catch(Exception exc)
			{
				StringBuilder msg = new StringBuilder("EK500Datagram form fails: ");
				msg.Append(exc.Message);
				MsgLog.LogDebugMessage(msg.ToString());
			}
		}

		/// <summary>
		/// Like the range buttons, but it opens the echo trace dialog and passes only the
		/// integrator and the output object, not this form.
		/// </summary>
		private void buttonEchoTraceSetup_Click(object sender, System.EventArgs e)
		{
			try
			{
				object unk;
				sounderOutputManager.EnumSubObjects(out unk);
				ArrayList subs = unk as ArrayList;
				foreach ( object obj in subs)
				{
					IObjectInfo info = obj as IObjectInfo;
					if (info.Name == "EthernetOutput")
					{
						Type type = System.Type.GetTypeFromProgID("Lornevia.SounderViewDialogs.EchoTraceDialog");
						IFormControl echoTraceForm = System.Activator.CreateInstance(type) as IFormControl;
						object[] aAttr = {integrator, obj};
						echoTraceForm.Initialize(aAttr); 
						echoTraceForm.Activate(1);
					}
				}
			}
			catch(Exception exc)
			{
				StringBuilder msg = new StringBuilder("EK500Datagram form fails: ");
				msg.Append(exc.Message);
				MsgLog.LogDebugMessage(msg.ToString());
			}
		}

		/// <summary>
		/// The help topic comes from the sender's Tag. Only buttonHelp is wired to this handler,
		/// and its Tag is set in the designer.
		/// </summary>
		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			if (helpManager != null)
				helpManager.ShowHelp(this, ((Button)sender).Tag.ToString());
		}
		#region IParameterProvider Members

		/// <summary>
		/// Goes through GetParameter_r, so "EchogramType" is answered from rangeDialogType here as
		/// well. The result code is dropped.
		/// </summary>
		public object GetParameter(string name)
		{
			int result;
			object tmp;
			GetParameter_r( name, out tmp, out result );
			return tmp;
		}

		/// <summary>
		/// Always forwarded to the inner provider, and the result code is dropped.
		/// </summary>
		public void SetParameter(string name, object val)
		{
			int result;
			SetParameter_r( name, val, out result );
		}

		#endregion
		
		#region IParameterProviderDN Members

		public void SetParameterAttribute_r(string parameterName, string attributeName, object attributeValue, out int result)
		{
			paramProv.SetParameterAttribute_r(parameterName, attributeName, attributeValue, out result);
		}

		public void SerializeParameterInfo_r(string parameterName, object storage, out int result)
		{
			paramProv.SerializeParameterInfo_r(parameterName, storage, out result);
		}

		public void GetParameter_r(string parameterName, out object parameterValue, out int result)
		{
			// The only name this form answers itself. The value is the int last set by a range
			// button, and 0 before either is clicked.
			if (parameterName == "EchogramType")
			{
				parameterValue = rangeDialogType;
				result = 0;
			}
			else
				paramProv.GetParameter_r(parameterName, out parameterValue, out result);
		}

		public void SubscribeEx1_r(string parameterName, object notificationCallback, out int cookie, out object parameterValue, out int result)
		{
			paramProv.SubscribeEx1_r(parameterName, notificationCallback, out cookie, out parameterValue, out result);
		}

		public void GetNextParameter_r(out string parameterName, out int result)
		{
			paramProv.GetNextParameter_r(out parameterName, out result);
		}

		public void SetParameterByTime_r(string parameterName, object parameterValue, ulong time, out int result)
		{
			paramProv.SetParameterByTime_r(parameterName, parameterValue, time, out result);
		}

		public void CloseSubscriptionEx_r(string parameterName, int cookie, out int result)
		{
			paramProv.CloseSubscriptionEx_r(parameterName, cookie, out result);
		}

		public void GetParameterAttribute_r(string parameterName, string attributeName, out object attribute, out int result)
		{
			paramProv.GetParameterAttribute_r(parameterName, attributeName, out attribute, out result);
		}

		public void GetParameterCount_r(out int count, out int result)
		{
			paramProv.GetParameterCount_r(out count, out result);
		}

		public void EnumParameters_r(out object enumerator, out int result)
		{
			paramProv.EnumParameters_r(out enumerator, out result);
		}

		public void GetParameterByTime_r(string parameterName, ulong time, out object parameterValue, out int result)
		{
			paramProv.GetParameterByTime_r(parameterName, time, out parameterValue, out result);
		}

		public void FindParameter_r(string parameterName, out object Parameter, out int result)
		{
			paramProv.FindParameter_r(parameterName, out Parameter, out result);
		}

		/// <summary>
		/// Writes go straight to the inner provider. Setting "EchogramType" here does not change
		/// rangeDialogType.
		/// </summary>
		public void SetParameter_r(string parameterName, object parameterValue, out int result)
		{
			paramProv.SetParameter_r(parameterName, parameterValue, out result);
		}	
	
		public void SubscribeEx_r(string parameterName, object notificationCallback, int cookie, out int result)
		{
			paramProv.SubscribeEx_r(parameterName, notificationCallback, cookie, out result);
		}	
	
		public void GetFirstParameter_r(out string parameterName, out int result)
		{
			paramProv.GetFirstParameter_r(out parameterName, out result);
		}

		/// <summary>
		/// Reports the inner provider's error text. The "EchogramType" branch above never sets any.
		/// </summary>
		public void GetErrorInformation(out string info)
		{
			paramProv.GetErrorInformation(out info);
		}
		#endregion
	}
}
