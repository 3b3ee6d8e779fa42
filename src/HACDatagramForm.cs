/*
 * A modal dialog that lets the user choose which HAC datagrams are saved: six check boxes mirror
 * boolean parameters under "<prefix>/SounderOutputManager/HACOutput/". Initialize finds the
 * parameter server, help manager and sounder output manager through the integrator, then
 * subscribes to those six flags and to SaveHAC. Server callbacks arrive in NotifyValueChanged,
 * which uses the cookies to pick a check box, or to enable or disable controls for SaveHAC. OK and
 * Apply write the check boxes back through SetParameters. The range and echo-trace buttons open
 * further dialogs, created by ProgID, on the "HACOutput" sub-object. Initialize is expected to run
 * before the buttons are used, since their handlers rely on the services it finds.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;

using Lornevia.CommonAndInterfaces.Interop.MmiManagement;
using Lornevia.CommonAndInterfaces.Interop.Parameter;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Lornevia.CommonAndInterfaces.Interop.ComponentManagement;
using Lornevia.CommonAndInterfaces.Interop.Object;
using Lornevia.CommonAndInterfaces.Interop.HelpManagement;

using Lornevia.CommonAndInterfaces.Utility;
using Lornevia.CommonAndInterfaces.Utility.Logging;
using Lornevia.DataOutputManagement.SounderOutputMgr;

namespace Lornevia.DataOutputManagement.Output
{
	/// <summary>
	/// Summary description for HACDatagramForm.
	/// </summary>
    [ComVisible(true), Guid("2FA2C58C-0081-4187-8475-8F223793EC58"), ProgId("Lornevia.Output.HACDatagramForm")]
	public class HACDatagramForm : System.Windows.Forms.Form, IFormControl,
                                    IParameterSubscriber, IParameterSubscriber2, IDataSourceObserver, IParameterProvider
	{
        // Our references to the system
        private SounderOutputManager sounderOutputManager;
        /// <summary>
        /// Passed as the first argument to every child dialog this form opens.
        /// </summary>
        private IComponentIntegrator integrator;
        private IParameterServerDN parameterServer;
        private IHelpMgr helpManager;

        // Our cookies
        private int saveEchoTraceDatagramCookie;
        /// <summary>
        /// Each cookie is filled by Subscribe_r in Initialize, passed by ref to SetParameter_r, and
        /// compared against the incoming cookie in NotifyValueChanged.
        /// </summary>
        private int savePositionTupleCookie;
		private int saveSampleDataAngleDatagramCookie;
		private int saveSampleDataPowerDatagramCookie;
		private int saveSampleDataSvDatagramCookie;
        private int saveSampleDataSpDatagramCookie;
        /// <summary>
        /// SaveHAC is only subscribed and read here, never written by SetParameters.
        /// </summary>
        private int saveHACCookie;

        // System complaint
        private System.ComponentModel.Container components = null;

        // Controls
        private Button Cancel;
		private Button OK;
        private Button buttonHelp;
        private Button buttonEchoTraceSetup;
        private Button buttonRange;
        private GroupBox groupBoxSampleData;
        private CheckBox checkBoxSampleDataPower;
        private CheckBox checkBoxSampleDataSv;
        private CheckBox checkBoxSampleDataSp;
        private CheckBox checkBoxSampleDataAngle;
        private CheckBox checkBoxPosition;
        private CheckBox checkBoxEchoTrace;
        private GroupBox groupBox1;
        private Button buttonApply;
        /// <summary>
        /// Reset to 0 before a range dialog opens and reported through
        /// GetParameter("EchogramType").
        /// </summary>
        private int rangeDialogType = 0;
        /// <summary>
        /// Prepended to every parameter path, e.g. "Local" gives
        /// "Local/SounderOutputManager/HACOutput/SavePositionTuple".
        /// </summary>
        private string serverApplicationPrefix = "Local";

        public HACDatagramForm()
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
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HACDatagramForm));
            this.Cancel = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonEchoTraceSetup = new System.Windows.Forms.Button();
            this.groupBoxSampleData = new System.Windows.Forms.GroupBox();
            this.checkBoxSampleDataPower = new System.Windows.Forms.CheckBox();
            this.checkBoxSampleDataSv = new System.Windows.Forms.CheckBox();
            this.checkBoxSampleDataSp = new System.Windows.Forms.CheckBox();
            this.checkBoxSampleDataAngle = new System.Windows.Forms.CheckBox();
            this.buttonRange = new System.Windows.Forms.Button();
            this.checkBoxPosition = new System.Windows.Forms.CheckBox();
            this.checkBoxEchoTrace = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBoxSampleData.SuspendLayout();
            this.groupBox1.SuspendLayout();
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
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Tag = "xxx_HAC_datagram.html";
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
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
            // buttonRange
            // 
            resources.ApplyResources(this.buttonRange, "buttonRange");
            this.buttonRange.Name = "buttonRange";
            this.buttonRange.Click += new System.EventHandler(this.buttonRange_Click);
            // 
            // checkBoxPosition
            // 
            resources.ApplyResources(this.checkBoxPosition, "checkBoxPosition");
            this.checkBoxPosition.Name = "checkBoxPosition";
            // 
            // checkBoxEchoTrace
            // 
            resources.ApplyResources(this.checkBoxEchoTrace, "checkBoxEchoTrace");
            this.checkBoxEchoTrace.Name = "checkBoxEchoTrace";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBoxEchoTrace);
            this.groupBox1.Controls.Add(this.buttonEchoTraceSetup);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // HACDatagramForm
            // 
            this.AcceptButton = this.OK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.groupBoxSampleData);
            this.Controls.Add(this.checkBoxPosition);
            this.Controls.Add(this.buttonRange);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HACDatagramForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.groupBoxSampleData.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

		/// <summary>
		/// args[0] is the integrator. The services are looked up through it and the six flags and
		/// SaveHAC are subscribed, so the dialog opens showing the stored values.
		/// </summary>
		public void Initialize(object[] args)
		{
			int result;
			// A null or non-integrator args[0] throws here, and nothing in Initialize catches it.
			integrator = (IComponentIntegrator)args[0];
			parameterServer = ServiceLocator.LocateService<IParameterServerDN>(integrator);
			helpManager = ServiceLocator.LocateService<IHelpMgr>(integrator);
			sounderOutputManager = ServiceLocator.LocateService<SounderOutputManager>(integrator);
			// The path is built once from the prefix current at this call; later prefix changes do
			// not move these subscriptions.
			string basePath = this.serverApplicationPrefix + "/SounderOutputManager/HACOutput/";
			parameterServer.Subscribe_r(basePath + "SaveEchoTraceDatagram", this, out saveEchoTraceDatagramCookie, out result);
			parameterServer.Subscribe_r(basePath + "SavePositionTuple", this, out savePositionTupleCookie, out result);
			parameterServer.Subscribe_r(basePath + "SaveSampleDataAngleDatagram", this, out saveSampleDataAngleDatagramCookie, out result);
			parameterServer.Subscribe_r(basePath + "SaveSampleDataPowerDatagram", this, out saveSampleDataPowerDatagramCookie, out result);
			parameterServer.Subscribe_r(basePath + "SaveSampleDataSvDatagram", this, out saveSampleDataSvDatagramCookie, out result);
			parameterServer.Subscribe_r(basePath + "SaveSampleDataSpDatagram", this, out saveSampleDataSpDatagramCookie, out result);
			// SaveHAC sits under SounderStorageManager, not HACOutput; its value decides whether
			// the HAC controls are editable.
			parameterServer.Subscribe_r(this.serverApplicationPrefix + "/SounderStorageManager/SaveHAC", this, out saveHACCookie, out result);
		}

		/// <summary>
		/// Activate the form..
		/// </summary>
		public uint Activate(int lModeless)
		{
			try
			{
                // Always modal, whatever lModeless holds. An exception is logged and returned as
                // its HRESULT.
                this.ShowDialog();
			}
			catch(Exception e)
			{
                StringBuilder msg = new StringBuilder("HAC Datagram form fails in Activate: ");
                msg.Append(e);
                MsgLog.LogDebugMessage(msg.ToString());
                // The exception's HRESULT is returned as uint, so any failure gives a nonzero
                // value and 0 means the dialog ran.
                return (uint)Marshal.GetHRForException(e);
			}

		    return(0);
		}

        /// <summary>
        /// Change the prefix on the active file.
        /// </summary>
        /// <param name="bstrServerApplication"></param>
        public void NotifyActiveSourceChanged(string bstrServerApplication)
        {
            // Only paths built after this call use the new prefix, which here means those built by
            // SetParameters.
            this.serverApplicationPrefix = bstrServerApplication;
        }

		//IParameterSubscriber Members
		public void Update(string bstrParameterName, object vPar)
		{
			// Only writes a trace line; values reach the form through NotifyValueChanged instead.
			Trace.WriteLine(this, "Update");
		}

		// END IParameterSubscriber Members

		// IParameterSubscriber2 Members

		public void NotifyAttributeChanged(int lCookie, string bstrAttribName, object vAttribValue, object pIUnkParam)
		{
			Trace.WriteLine(this, "NotifyAttributeChanged");
		}

		/// <summary>
		/// Cookies hold 0 until Initialize or SetParameters has run, so a callback with cookie 0 matches the
		/// first test, the echo-trace one. The tests run in order and only the first match is
		/// applied.
		/// </summary>
		public void NotifyValueChanged(int lCookie, object vPar, ulong dwlTime, object pIUnkParam)
		{
			// here we are going to take the values we recieve and update the screen.
			try
			{
                // Convert.ToBoolean turns null into false and parses strings like "True"; a value
                // it cannot convert throws and is logged by the catch below.
                if(lCookie == saveEchoTraceDatagramCookie)
                    checkBoxEchoTrace.Checked = Convert.ToBoolean(vPar);
                else
                if(lCookie == savePositionTupleCookie)
					checkBoxPosition.Checked = Convert.ToBoolean(vPar);
				else
                if(lCookie == saveSampleDataAngleDatagramCookie)
					checkBoxSampleDataAngle.Checked = Convert.ToBoolean(vPar);
			    else
                if(lCookie == saveSampleDataPowerDatagramCookie)
					checkBoxSampleDataPower.Checked = Convert.ToBoolean(vPar);
		        else
                if(lCookie == saveSampleDataSvDatagramCookie)
					checkBoxSampleDataSv.Checked = Convert.ToBoolean(vPar);
                else
                if(lCookie == saveSampleDataSpDatagramCookie)
					checkBoxSampleDataSp.Checked = Convert.ToBoolean(vPar);
                else
                if (lCookie == saveHACCookie)
                {
                    // While SaveHAC is true the range, echo-trace and sample-data controls are
                    // locked; checkBoxPosition and the OK and Apply buttons are not in either
                    // list, so they stay usable.
                    if (Convert.ToBoolean(vPar))
                    {
                        // Disable all the controls
                        this.buttonRange.Enabled = false;
                        this.buttonEchoTraceSetup.Enabled = false;
                        this.checkBoxSampleDataPower.Enabled = false;
                        this.checkBoxSampleDataSv.Enabled = false;
                        this.checkBoxSampleDataSp.Enabled = false;
                        this.checkBoxSampleDataAngle.Enabled = false;
                        this.checkBoxEchoTrace.Enabled = false;
                    }
                    else
                    {
                        // Enable all the controls
                        this.buttonRange.Enabled = true;
                        this.buttonEchoTraceSetup.Enabled = true;
                        this.checkBoxSampleDataPower.Enabled = true;
                        this.checkBoxSampleDataSv.Enabled = true;
                        this.checkBoxSampleDataSp.Enabled = true;
                        this.checkBoxSampleDataAngle.Enabled = true;
                        this.checkBoxEchoTrace.Enabled = true;
                    }
                }
				else
				{
					// A cookie matching none of the seven leaves the screen unchanged.
					MsgLog.LogDebugMessage("HACOutputForm::NotifyValueChanged: Unknown cookie");
				}
			}
			catch(Exception e)
			{
                // Any conversion or control error is logged and the callback returns normally.
                MsgLog.LogDebugMessage(e.ToString());
			}
		}
		// END IParameterSubscriber2 Members

        #region Message Handlers
        private void SetParameters(Object sender, EventArgs e)
        {
            try
            {
                // Before Initialize the server is null, so Apply does nothing and OK just closes.
                if (this.parameterServer != null)
                {
                    int dummy = 0;
                    string basePath = this.serverApplicationPrefix + "/SounderOutputManager/HACOutput/";
                    // Each call hands its cookie by ref; a cookie that Initialize has not set is set
                    // here. The calls share one dummy whose
                    // value is ignored.
                    this.parameterServer.SetParameter_r((basePath + "SaveEchoTraceDatagram"), this.checkBoxEchoTrace.Checked, new UnknownWrapper(this),
                        ref saveEchoTraceDatagramCookie, ref dummy);
                    // All six flags are written on each Apply or OK, including ones whose check
                    // boxes are disabled.
                    this.parameterServer.SetParameter_r((basePath + "SavePositionTuple"), this.checkBoxPosition.Checked, new UnknownWrapper(this),
                        ref savePositionTupleCookie, ref dummy);
                    this.parameterServer.SetParameter_r((basePath + "SaveSampleDataAngleDatagram"), this.checkBoxSampleDataAngle.Checked, new UnknownWrapper(this),
                        ref saveSampleDataAngleDatagramCookie, ref dummy);
                    this.parameterServer.SetParameter_r((basePath + "SaveSampleDataPowerDatagram"), this.checkBoxSampleDataPower.Checked, new UnknownWrapper(this),
                        ref saveSampleDataPowerDatagramCookie, ref dummy);
                    this.parameterServer.SetParameter_r((basePath + "SaveSampleDataSvDatagram"), this.checkBoxSampleDataSv.Checked, new UnknownWrapper(this),
                        ref saveSampleDataSvDatagramCookie, ref dummy);
                    this.parameterServer.SetParameter_r((basePath + "SaveSampleDataSpDatagram"), this.checkBoxSampleDataSp.Checked, new UnknownWrapper(this),
                        ref saveSampleDataSpDatagramCookie, ref dummy);
                }
            }
            catch (Exception err)
            {
                // A failure part-way leaves the earlier flags written and the later ones not.
                MsgLog.LogDebugMessage(err.ToString());
            }
        }
        #endregion

        // IParameterProvider implementation.
        public System.Object GetParameter([System.Runtime.InteropServices.InAttribute()] string bstrParameterName)
        {
            // Exact, case-sensitive match; any other name, including null, gives null.
            if (bstrParameterName == "EchogramType")
            {
                return this.rangeDialogType;
            }

            return null;
        }

        /// <summary>
        /// Writes are ignored, so a dialog cannot change rangeDialogType through this provider.
        /// </summary>
        public void SetParameter([System.Runtime.InteropServices.InAttribute()] string bstrParameterName, [System.Runtime.InteropServices.InAttribute()] object vPar)
        {
            // Do nothing here
        }

        private void OK_Click(object sender, System.EventArgs e)
        {
            // Parameters are written before closing; if writing fails it is only logged and the
            // dialog still closes with OK.
            SetParameters(sender, e);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonApply_Click(object sender, System.EventArgs e)
        {
            // Same write as OK but the dialog stays open.
            SetParameters(sender, e);
        }

        /// <summary>
        /// Runs the same steps as buttonRange_Click: resets rangeDialogType, finds the "HACOutput"
        /// sub-object and opens RangeSurfaceDialog on it.
        /// </summary>
        private void buttonSurfaceRange_Click(object sender, System.EventArgs e)
        {
            object unk;
            ArrayList subs;

            try
            {
                rangeDialogType = 0;

                this.sounderOutputManager.EnumSubObjects(out unk);

                subs = unk as ArrayList;

                foreach (object obj in subs)
                {
                    IObjectInfo info = obj as IObjectInfo;

                    // A sub-object that is not IObjectInfo makes info null, and the property
                    // access throws into the catch.
                    if (info.Name == "HACOutput") // Only one HAC output
                    {
                        Type type;
                        IFormControl rangeDialog;
                        object[] param;

                        type = Type.GetTypeFromProgID("Lornevia.SounderViewDialogs.RangeSurfaceDialog");
                        // If the ProgID is not registered GetTypeFromProgID returns null,
                        // CreateInstance then throws, and the catch logs the message.
                        rangeDialog = Activator.CreateInstance(type) as IFormControl;

                        param = new object[3];
                        param[0] = integrator;
                        param[1] = this;
                        param[2] = obj;
                        rangeDialog.Initialize(param);
                        // The loop goes on after the dialog returns, so each sub-object named
                        // "HACOutput" opens its own dialog.
                        rangeDialog.Activate(1);
                    }
                }
            }
            catch (Exception ex)
            {
                StringBuilder msg = new StringBuilder("HAC Datagram form fails: ");
                msg.Append(ex.Message);
                MsgLog.LogDebugMessage(msg.ToString());
            }
        }

        private void buttonEchoTraceSetup_Click(object sender, System.EventArgs e)
        {
            object unk;
            ArrayList subs;

            try
            {
                this.sounderOutputManager.EnumSubObjects(out unk);

                subs = unk as ArrayList;

                foreach (object obj in subs)
                {
                    IObjectInfo info = obj as IObjectInfo;

                    if (info.Name == "HACOutput") // Only one HAC output
                    {
                        Type type;
                        IFormControl echoTraceDialog;
                        object[] param;

                        type = Type.GetTypeFromProgID("Lornevia.SounderViewDialogs.EchoTraceDialog");
                        echoTraceDialog = Activator.CreateInstance(type) as IFormControl;

                        // Unlike the range dialog, this one gets only the integrator and the
                        // sub-object, not this form.
                        param = new object[2];
                        param[0] = integrator;
                        param[1] = obj;
                        echoTraceDialog.Initialize(param);
                        echoTraceDialog.Activate(1);
                    }
                }
            }
            catch (Exception ex)
            {
                StringBuilder msg = new StringBuilder("HAC Datagram form fails: ");
                msg.Append(ex.Message);
                MsgLog.LogDebugMessage(msg.ToString());
            }
        }

        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            if (this.helpManager != null)
            {
                // Tag holds the help page name set in InitializeComponent; with no help manager
                // the click does nothing.
                this.helpManager.ShowHelp(this, ((Button)sender).Tag.ToString());
            }
        }

        private void buttonRange_Click(object sender, System.EventArgs e)
        {
            object unk;
            ArrayList subs;
            
            try
            {
                // Reset so the range dialog, asking this form for "EchogramType", always reads 0.
                rangeDialogType = 0;

                this.sounderOutputManager.EnumSubObjects(out unk);

                // If the result is not an ArrayList, subs is null and the foreach throws. The catch
                // below logs it.
                subs = unk as ArrayList;

                // A null list throws on enumeration and the catch logs only the exception message.
                foreach(object obj in subs)
                {
                    IObjectInfo info = obj as IObjectInfo;
                    
                    if (info.Name == "HACOutput") // Only one HAC output
                    {
                        Type type;
                        IFormControl rangeDialog;
                        object[] param;

                        type = Type.GetTypeFromProgID("Lornevia.SounderViewDialogs.RangeSurfaceDialog");
                        rangeDialog = Activator.CreateInstance(type) as IFormControl;

                        // Argument order for RangeSurfaceDialog: integrator, this form as
                        // parameter provider, then the HACOutput sub-object.
                        param = new object[3];
                        param[0] = integrator;
                        param[1] = this;
                        param[2] = obj;
                        rangeDialog.Initialize(param);
                        // Argument 1 is passed as lModeless; what the dialog does with it is up to
                        // its own Activate.
                        rangeDialog.Activate(1);
                    }
                }
            }
            catch (Exception ex)
            {
                StringBuilder msg = new StringBuilder("HAC Datagram form fails: ");
                msg.Append(ex.Message);
                MsgLog.LogDebugMessage(msg.ToString());
            }

        }
    }
}
