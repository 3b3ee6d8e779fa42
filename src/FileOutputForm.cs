/*
 * Builds a modal Windows Forms dialog for file output settings: the output directory, the raw data
 * name prefix, sample range, size and vessel-distance limits, and the EK500 and HAC save flags.
 * Initialize takes the integrator from args[0], locates the services, creates the parameter proxy
 * set for the HAC maximum file size, subscribes to the raw file size node, and fills the controls
 * from the sounder storage manager's parameter provider. OK and Apply write the controls back
 * through SetParameters, and OK and Cancel close the raw file size subscription. The server prefix
 * in serverApplicationPrefix is the root of every node path, and NotifyActiveSourceChanged
 * replaces it. Sizes are stored in bytes and shown in whole megabytes.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Lornevia.CommonAndInterfaces.Utility;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using Lornevia.CommonAndInterfaces.Interop.ComponentManagement;
using Lornevia.CommonAndInterfaces.Interop.MmiManagement;
using Lornevia.CommonAndInterfaces.Utility.Logging;
using Lornevia.CommonAndInterfaces.Interop.Parameter;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.SounderStorageManagement;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Lornevia.CommonAndInterfaces.Interop.TransceiverManagement;
using Lornevia.CommonAndInterfaces.Interop.HelpManagement;

namespace Lornevia.DataOutputManagement.Output
{
	/// <summary>
    /// Output manager form, file output settings
	/// </summary>
	[
        ComVisible(true),
        Guid("8D70238C-B6E1-47a9-AED0-0BAC31C09172"),
        ProgId("Lornevia.Output.FileOutputForm")
	]
    public class FileOutputForm : System.Windows.Forms.Form, IParameterSubscriber2, Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement.IDataSourceObserver, IFormControl
	{
        /// <summary>
        /// Converts between the byte counts held by the parameters and the megabytes shown in the
        /// spin boxes. The spin box maximum of 1000 gives at most 1048576000 bytes, which is below
        /// int.MaxValue, so the int casts used when writing the size back stay in range.
        /// </summary>
        private const long MegaByte = 1024 * 1024;
        /// <summary>
        /// This is relative to the server prefix; InitializeParameterSet adds it to the proxy set,
        /// which is subscribed with serverApplicationPrefix.
        /// </summary>
        private const string HacMaxFileSizePath = "SounderOutputManager/HACOutput/MaxFileSize";

		/// <summary>
		/// Required designer variable.
		/// </summary>
        
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// The services below stay null until Initialize sets them. Only helpManager is
        /// null-checked before use, so the other services need Initialize to have run.
        /// </summary>
        private IComponentIntegrator integrator = null;
        private ISounderStorageManager sounderStorageManager = null;
        private ITransceiverManager transceiverManager = null;
        private IParameterServerDN parameterServer = null;
        private IHelpMgr helpManager = null;

		/// <summary>
		/// The constructor only builds the controls. Services, subscriptions and control values are
		/// set by Initialize.
		/// </summary>
		public FileOutputForm()
		{
			InitializeComponent();
			Trace.WriteLine(this, "FileOutputForm constructor");

		}
        //===========================================================================
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		//===========================================================================
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileOutputForm));
            this.Cancel = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageDirectory = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxDirectory = new System.Windows.Forms.TextBox();
            this.buttonBrowseDirectory = new System.Windows.Forms.Button();
            this.tabPageRawDataOutput = new System.Windows.Forms.TabPage();
            this.groupBoxAutomaticStart = new System.Windows.Forms.GroupBox();
            this.numericUpDownRawFileStartVesselDistance = new System.Windows.Forms.NumericUpDown();
            this.labelStartAtDistance = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxSaveRawData = new System.Windows.Forms.CheckBox();
            this.labelFileNamePrefix = new System.Windows.Forms.Label();
            this.textBoxFileNamePrefix = new System.Windows.Forms.TextBox();
            this.labelRange = new System.Windows.Forms.Label();
            this.numericUpDownSampleRange = new System.Windows.Forms.NumericUpDown();
            this.groupBoxFileSize = new System.Windows.Forms.GroupBox();
            this.numericUpDownRawFileMaxVesselDistance = new System.Windows.Forms.NumericUpDown();
            this.labelMaxVesselDistance = new System.Windows.Forms.Label();
            this.labelMaxFileSize = new System.Windows.Forms.Label();
            this.numericUpDownRawFileMaxSize = new System.Windows.Forms.NumericUpDown();
            this.textBoxFileSize = new System.Windows.Forms.TextBox();
            this.labelFileSize = new System.Windows.Forms.Label();
            this.tabPageProcessedData = new System.Windows.Forms.TabPage();
            this.groupBoxHAC = new System.Windows.Forms.GroupBox();
            this.numericUpDownHACMaxFileSize = new System.Windows.Forms.NumericUpDown();
            this.labelHACMaxFileSize = new System.Windows.Forms.Label();
            this.buttonHACDatagram = new System.Windows.Forms.Button();
            this.checkBoxSaveHAC = new System.Windows.Forms.CheckBox();
            this.groupBoxEK500 = new System.Windows.Forms.GroupBox();
            this.buttonEK500Datagram = new System.Windows.Forms.Button();
            this.checkBoxSaveEK500 = new System.Windows.Forms.CheckBox();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.numericUpDownStartAtVesselDistance = new System.Windows.Forms.NumericUpDown();
            this.tabControl1.SuspendLayout();
            this.tabPageDirectory.SuspendLayout();
            this.tabPageRawDataOutput.SuspendLayout();
            this.groupBoxAutomaticStart.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRawFileStartVesselDistance)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSampleRange)).BeginInit();
            this.groupBoxFileSize.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRawFileMaxVesselDistance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRawFileMaxSize)).BeginInit();
            this.tabPageProcessedData.SuspendLayout();
            this.groupBoxHAC.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHACMaxFileSize)).BeginInit();
            this.groupBoxEK500.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownStartAtVesselDistance)).BeginInit();
            this.SuspendLayout();
            // 
            // Cancel
            // 
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Name = "Cancel";
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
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
            this.OK.Click += new System.EventHandler(this.OnClickedOK);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageDirectory);
            this.tabControl1.Controls.Add(this.tabPageRawDataOutput);
            this.tabControl1.Controls.Add(this.tabPageProcessedData);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.OnTabChanged);
            // 
            // tabPageDirectory
            // 
            this.tabPageDirectory.Controls.Add(this.label1);
            this.tabPageDirectory.Controls.Add(this.textBoxDirectory);
            this.tabPageDirectory.Controls.Add(this.buttonBrowseDirectory);
            resources.ApplyResources(this.tabPageDirectory, "tabPageDirectory");
            this.tabPageDirectory.Name = "tabPageDirectory";
            this.tabPageDirectory.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxDirectory
            // 
            this.textBoxDirectory.ForeColor = System.Drawing.SystemColors.WindowText;
            resources.ApplyResources(this.textBoxDirectory, "textBoxDirectory");
            this.textBoxDirectory.Name = "textBoxDirectory";
            this.textBoxDirectory.ReadOnly = true;
            // 
            // buttonBrowseDirectory
            // 
            resources.ApplyResources(this.buttonBrowseDirectory, "buttonBrowseDirectory");
            this.buttonBrowseDirectory.Name = "buttonBrowseDirectory";
            this.buttonBrowseDirectory.Click += new System.EventHandler(this.buttonBrowseDirectory_Click);
            // 
            // tabPageRawDataOutput
            // 
            this.tabPageRawDataOutput.Controls.Add(this.groupBoxAutomaticStart);
            this.tabPageRawDataOutput.Controls.Add(this.groupBox1);
            this.tabPageRawDataOutput.Controls.Add(this.groupBoxFileSize);
            resources.ApplyResources(this.tabPageRawDataOutput, "tabPageRawDataOutput");
            this.tabPageRawDataOutput.Name = "tabPageRawDataOutput";
            this.tabPageRawDataOutput.UseVisualStyleBackColor = true;
            // 
            // groupBoxAutomaticStart
            // 
            this.groupBoxAutomaticStart.Controls.Add(this.numericUpDownRawFileStartVesselDistance);
            this.groupBoxAutomaticStart.Controls.Add(this.labelStartAtDistance);
            resources.ApplyResources(this.groupBoxAutomaticStart, "groupBoxAutomaticStart");
            this.groupBoxAutomaticStart.Name = "groupBoxAutomaticStart";
            this.groupBoxAutomaticStart.TabStop = false;
            // 
            // numericUpDownRawFileStartVesselDistance
            // 
            this.numericUpDownRawFileStartVesselDistance.DecimalPlaces = 1;
            this.numericUpDownRawFileStartVesselDistance.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this.numericUpDownRawFileStartVesselDistance, "numericUpDownRawFileStartVesselDistance");
            this.numericUpDownRawFileStartVesselDistance.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numericUpDownRawFileStartVesselDistance.Name = "numericUpDownRawFileStartVesselDistance";
            // 
            // labelStartAtDistance
            // 
            resources.ApplyResources(this.labelStartAtDistance, "labelStartAtDistance");
            this.labelStartAtDistance.Name = "labelStartAtDistance";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBoxSaveRawData);
            this.groupBox1.Controls.Add(this.labelFileNamePrefix);
            this.groupBox1.Controls.Add(this.textBoxFileNamePrefix);
            this.groupBox1.Controls.Add(this.labelRange);
            this.groupBox1.Controls.Add(this.numericUpDownSampleRange);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // checkBoxSaveRawData
            // 
            resources.ApplyResources(this.checkBoxSaveRawData, "checkBoxSaveRawData");
            this.checkBoxSaveRawData.Name = "checkBoxSaveRawData";
            // 
            // labelFileNamePrefix
            // 
            resources.ApplyResources(this.labelFileNamePrefix, "labelFileNamePrefix");
            this.labelFileNamePrefix.Name = "labelFileNamePrefix";
            // 
            // textBoxFileNamePrefix
            // 
            resources.ApplyResources(this.textBoxFileNamePrefix, "textBoxFileNamePrefix");
            this.textBoxFileNamePrefix.Name = "textBoxFileNamePrefix";
            // 
            // labelRange
            // 
            resources.ApplyResources(this.labelRange, "labelRange");
            this.labelRange.Name = "labelRange";
            // 
            // numericUpDownSampleRange
            // 
            resources.ApplyResources(this.numericUpDownSampleRange, "numericUpDownSampleRange");
            this.numericUpDownSampleRange.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownSampleRange.Name = "numericUpDownSampleRange";
            this.numericUpDownSampleRange.Tag = "";
            // 
            // groupBoxFileSize
            // 
            this.groupBoxFileSize.Controls.Add(this.numericUpDownRawFileMaxVesselDistance);
            this.groupBoxFileSize.Controls.Add(this.labelMaxVesselDistance);
            this.groupBoxFileSize.Controls.Add(this.labelMaxFileSize);
            this.groupBoxFileSize.Controls.Add(this.numericUpDownRawFileMaxSize);
            this.groupBoxFileSize.Controls.Add(this.textBoxFileSize);
            this.groupBoxFileSize.Controls.Add(this.labelFileSize);
            resources.ApplyResources(this.groupBoxFileSize, "groupBoxFileSize");
            this.groupBoxFileSize.Name = "groupBoxFileSize";
            this.groupBoxFileSize.TabStop = false;
            // 
            // numericUpDownRawFileMaxVesselDistance
            // 
            this.numericUpDownRawFileMaxVesselDistance.DecimalPlaces = 1;
            this.numericUpDownRawFileMaxVesselDistance.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this.numericUpDownRawFileMaxVesselDistance, "numericUpDownRawFileMaxVesselDistance");
            this.numericUpDownRawFileMaxVesselDistance.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numericUpDownRawFileMaxVesselDistance.Name = "numericUpDownRawFileMaxVesselDistance";
            // 
            // labelMaxVesselDistance
            // 
            resources.ApplyResources(this.labelMaxVesselDistance, "labelMaxVesselDistance");
            this.labelMaxVesselDistance.Name = "labelMaxVesselDistance";
            // 
            // labelMaxFileSize
            // 
            resources.ApplyResources(this.labelMaxFileSize, "labelMaxFileSize");
            this.labelMaxFileSize.Name = "labelMaxFileSize";
            // 
            // numericUpDownRawFileMaxSize
            // 
            resources.ApplyResources(this.numericUpDownRawFileMaxSize, "numericUpDownRawFileMaxSize");
            this.numericUpDownRawFileMaxSize.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownRawFileMaxSize.Name = "numericUpDownRawFileMaxSize";
            // 
            // textBoxFileSize
            // 
            resources.ApplyResources(this.textBoxFileSize, "textBoxFileSize");
            this.textBoxFileSize.Name = "textBoxFileSize";
            this.textBoxFileSize.ReadOnly = true;
            this.textBoxFileSize.TabStop = false;
            // 
            // labelFileSize
            // 
            resources.ApplyResources(this.labelFileSize, "labelFileSize");
            this.labelFileSize.Name = "labelFileSize";
            // 
            // tabPageProcessedData
            // 
            this.tabPageProcessedData.Controls.Add(this.groupBoxHAC);
            this.tabPageProcessedData.Controls.Add(this.groupBoxEK500);
            resources.ApplyResources(this.tabPageProcessedData, "tabPageProcessedData");
            this.tabPageProcessedData.Name = "tabPageProcessedData";
            this.tabPageProcessedData.UseVisualStyleBackColor = true;
            // 
            // groupBoxHAC
            // 
            this.groupBoxHAC.Controls.Add(this.numericUpDownHACMaxFileSize);
            this.groupBoxHAC.Controls.Add(this.labelHACMaxFileSize);
            this.groupBoxHAC.Controls.Add(this.buttonHACDatagram);
            this.groupBoxHAC.Controls.Add(this.checkBoxSaveHAC);
            resources.ApplyResources(this.groupBoxHAC, "groupBoxHAC");
            this.groupBoxHAC.Name = "groupBoxHAC";
            this.groupBoxHAC.TabStop = false;
            // 
            // numericUpDownHACMaxFileSize
            // 
            resources.ApplyResources(this.numericUpDownHACMaxFileSize, "numericUpDownHACMaxFileSize");
            this.numericUpDownHACMaxFileSize.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownHACMaxFileSize.Name = "numericUpDownHACMaxFileSize";
            this.numericUpDownHACMaxFileSize.ValueChanged += new System.EventHandler(this.NumericUpDownHacMaxFileSizeValueChanged);
            // 
            // labelHACMaxFileSize
            // 
            resources.ApplyResources(this.labelHACMaxFileSize, "labelHACMaxFileSize");
            this.labelHACMaxFileSize.Name = "labelHACMaxFileSize";
            // 
            // buttonHACDatagram
            // 
            resources.ApplyResources(this.buttonHACDatagram, "buttonHACDatagram");
            this.buttonHACDatagram.Name = "buttonHACDatagram";
            this.buttonHACDatagram.Click += new System.EventHandler(this.buttonHACDatagram_Click);
            // 
            // checkBoxSaveHAC
            // 
            resources.ApplyResources(this.checkBoxSaveHAC, "checkBoxSaveHAC");
            this.checkBoxSaveHAC.Name = "checkBoxSaveHAC";
            // 
            // groupBoxEK500
            // 
            this.groupBoxEK500.Controls.Add(this.buttonEK500Datagram);
            this.groupBoxEK500.Controls.Add(this.checkBoxSaveEK500);
            resources.ApplyResources(this.groupBoxEK500, "groupBoxEK500");
            this.groupBoxEK500.Name = "groupBoxEK500";
            this.groupBoxEK500.TabStop = false;
            // 
            // buttonEK500Datagram
            // 
            resources.ApplyResources(this.buttonEK500Datagram, "buttonEK500Datagram");
            this.buttonEK500Datagram.Name = "buttonEK500Datagram";
            this.buttonEK500Datagram.Click += new System.EventHandler(this.buttonEK500Datagram_Click);
            // 
            // checkBoxSaveEK500
            // 
            resources.ApplyResources(this.checkBoxSaveEK500, "checkBoxSaveEK500");
            this.checkBoxSaveEK500.Name = "checkBoxSaveEK500";
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Tag = "xxx_file_output.html";
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // numericUpDownStartAtVesselDistance
            // 
            resources.ApplyResources(this.numericUpDownStartAtVesselDistance, "numericUpDownStartAtVesselDistance");
            this.numericUpDownStartAtVesselDistance.Name = "numericUpDownStartAtVesselDistance";
            // 
            // FileOutputForm
            // 
            this.AcceptButton = this.OK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FileOutputForm";
            this.ShowInTaskbar = false;
            this.tabControl1.ResumeLayout(false);
            this.tabPageDirectory.ResumeLayout(false);
            this.tabPageDirectory.PerformLayout();
            this.tabPageRawDataOutput.ResumeLayout(false);
            this.groupBoxAutomaticStart.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRawFileStartVesselDistance)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSampleRange)).EndInit();
            this.groupBoxFileSize.ResumeLayout(false);
            this.groupBoxFileSize.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRawFileMaxVesselDistance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRawFileMaxSize)).EndInit();
            this.tabPageProcessedData.ResumeLayout(false);
            this.groupBoxHAC.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHACMaxFileSize)).EndInit();
            this.groupBoxEK500.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownStartAtVesselDistance)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		#region IFormControl Members

        //===========================================================================
        public void NotifyAttributeChanged(int lCookie, string bstrAttribName, object vAttribValue, object pIUnkParam)
        {
            // Attribute notifications are only traced and change no state.
            Trace.WriteLine(this, "NotifyAttributeChanged");
        }
        //===========================================================================
        /// <summary>
        /// Receive a value changed notification
        /// </summary>
        /// <param name="lCookie">Object identifier, as received upon subscription</param>
        /// <param name="vPar">Parameter value</param>
        /// <param name="dwlTime">Time of notification</param>
        /// <param name="pIUnkParam">Optional argument</param>
        public void NotifyValueChanged(int lCookie, object vPar, ulong dwlTime, object pIUnkParam)
        {
            // Exceptions are logged and not rethrown, so a failure while handling a notification
            // does not reach the parameter server.
            try
            {
                // rawFileSizeCookie comes from OpenSubscriptions, and the raw file size is the
                // only node handled here. Its value is shown as received, with no megabyte
                // conversion.
                if (lCookie == rawFileSizeCookie)
                {
                    textBoxFileSize.Text = vPar.ToString();
                }
                else
                {
                    MsgLog.LogDebugMessage("NotifyValueChanged: Unknown cookie");
                }
            }
            catch (Exception ex)
            {
                MsgLog.LogDebugMessage(ex.ToString());
            }
        }
        //===========================================================================
        /// <summary>
		/// Set the server application prefix
		/// </summary>
        /// <param name="bstrServerApplication">Server prefix string</param>
        public void NotifyActiveSourceChanged(string bstrServerApplication)
        {
            // The proxy set and the raw file size are resubscribed only when the source actually
            // changes, so repeated notifications with the same prefix cost nothing.
            if (serverApplicationPrefix != bstrServerApplication)
            {
                // Order matters: CloseSubscriptions builds its node path from the old prefix, so
                // it runs before the prefix is replaced, and both subscriptions are then reopened
                // under the new prefix. With a new prefix this uses parameterServer and
                // _parameterProxySet, so Initialize must have run; an unchanged prefix does
                // nothing.
                CloseSubscriptions();
                serverApplicationPrefix = bstrServerApplication;
                _parameterProxySet.Unsubscribe();
                _parameterProxySet.Subscribe(serverApplicationPrefix);
                OpenSubscriptions();
            }
        }

		#endregion
        //===========================================================================
        #region private functions
        private void InitializeParameterSet()
        {
            // The handler is attached before Subscribe, so any value delivered while subscribing
            // reaches the form.
            _parameterProxySet = new ParameterProxySet(parameterServer);
            _parameterProxySet.Add(_parameterMaxHACFileSize.Initialize(HacMaxFileSizePath));
            _parameterMaxHACFileSize.ValueChangeEvent += ParameterMaxHacFileSizeValueChangeEvent;
            _parameterProxySet.Subscribe(serverApplicationPrefix);
        }

        private void ParameterMaxHacFileSizeValueChangeEvent(object sender,
            ParameterProxy.ValueChangeEventArgs args)
        {
            // Local changes come from SetValue in the spin box handler, and ignoring them keeps
            // the form's own writes from being applied to the control a second time.
            if (args.changeType == ParameterProxy.ChangeType.LocalChange)
            {
                return;
            }

            if (args.parameterValue != null)
            {
                // The unboxing cast needs a boxed int. Any other type throws InvalidCastException
                // here.
                // Integer division truncates to whole megabytes, so 52428800 bytes shows as 50 and
                // 52953088 bytes (50.5 MB) also shows as 50. Setting Value raises ValueChanged,
                // which writes the shown value back to the proxy in bytes.
                numericUpDownHACMaxFileSize.Value = (int)args.parameterValue / MegaByte;
            }
            // The control is enabled even when no value arrived, and it then keeps its previous
            // value.
            numericUpDownHACMaxFileSize.Enabled = true;
        }

		/// <summary>
		/// args[0] is the integrator. The services are looked up through it, then the proxy set and
		/// the raw file size subscription are opened and the dialog is filled.
		/// </summary>
		public void Initialize(object[] args)
		{
			// args[0] must be an IComponentIntegrator, or the cast throws. Services are located
			// before InitializeParameterSet because it needs parameterServer, and subscriptions
			// are opened before the dialog is filled.
			integrator = (IComponentIntegrator)args[0];
			sounderStorageManager = ServiceLocator.LocateService<ISounderStorageManager>(integrator);
			transceiverManager = ServiceLocator.LocateService<ITransceiverManager>(integrator);
			parameterServer = ServiceLocator.LocateService<IParameterServerDN>(integrator);
			helpManager = ServiceLocator.LocateService<IHelpMgr>(integrator);
			InitializeParameterSet();
			OpenSubscriptions();
			UpdateDialog();
		}

		/// <summary>
		/// The form is always shown modally, whatever lModeless is. An exception is returned as its
		/// HRESULT, and 0 means success.
		/// </summary>
		public uint Activate( int lModeless )
		{
			try
			{
				// ShowDialog blocks until the form closes.
				this.ShowDialog();
			}
			catch( System.Exception exc )
			{
				// The exception becomes an HRESULT for the COM caller instead of propagating.
				return (uint)Marshal.GetHRForException(exc);
			}
			return 0;
		}
		
		private void UpdateDialog()
		{
			try
			{
                // The storage manager is read as a parameter provider, and a failed cast is caught
                // below. Fields are read in order, so an exception midway leaves the earlier
                // controls filled and the later ones unchanged.
                IParameterProvider paramProvider = (IParameterProvider)sounderStorageManager;
                object val = null;

                // While raw data saving is on, the prefix box and the browse button are disabled,
                // so the output location cannot be edited. If SaveRawData is missing or not an
                // int, they stay enabled.
                bool RawFilePathEnabled = true;
                val = paramProvider.GetParameter("SaveRawData");
                // Each parameter is applied only when it has the expected type. Otherwise the
                // control keeps its current state.
                if (val is int)
                {
                    if ((int)val == 0)
                    {
                        this.checkBoxSaveRawData.Checked = false;
                        RawFilePathEnabled = true;
                    }
                    else
                    {
                        this.checkBoxSaveRawData.Checked = true;
                        RawFilePathEnabled = false;
                    }
                }
                val = paramProvider.GetParameter("SampleRange");
                if (val is int)
                {
                    // NumericUpDown throws ArgumentOutOfRangeException for values outside 0 to
                    // 10000. The catch below then skips every later field.
                    this.numericUpDownSampleRange.Value = (int)val;
                    this.numericUpDownSampleRange.Enabled = true;
                }

                val = paramProvider.GetParameter("FilePath");
				if(val is string) 
				{
                    this.textBoxDirectory.Text = val.ToString();
				}

                val = paramProvider.GetParameter("RawFileNamePrefix");
                if (val is string)
				{
                    this.textBoxFileNamePrefix.Text = val.ToString();
                    this.textBoxFileNamePrefix.Enabled = RawFilePathEnabled;
				}

                val = paramProvider.GetParameter("RawFileMaxSize");
                if (val is int)
				{
				    // Integer division truncates to whole megabytes: 15728640 bytes gives 15, and
				    // 1572864 bytes (1.5 MB) gives 1. A value above 1000 MB is outside the spin
				    // box range and throws.
				    long bytes = (int)val;
				    numericUpDownRawFileMaxSize.Value = bytes/MegaByte;
				    numericUpDownRawFileMaxSize.Enabled = true;
				}

                val = paramProvider.GetParameter("RawFileMaxVesselDistance");
                if (val is double)
                {
                    // The double is written as text in the current culture's format rather than
                    // through Value.
                    numericUpDownRawFileMaxVesselDistance.Text = val.ToString();
                    numericUpDownRawFileMaxVesselDistance.Enabled = true;
                }

                val = paramProvider.GetParameter("RawFileStartVesselDistance");
                if (val is double)
                {
                    numericUpDownRawFileStartVesselDistance.Text = val.ToString();
                    numericUpDownRawFileStartVesselDistance.Enabled = true;
                }

                val = paramProvider.GetParameter("SaveEK500");
                if (val is int)
                {
                    if ((int)val == 0)
                    {
                        this.checkBoxSaveEK500.Checked = false;
                    }
                    else
                    {
                        this.checkBoxSaveEK500.Checked = true;
                    }
                }

                val = paramProvider.GetParameter("SaveHAC");
                if (val is int)
                {
                    if ((int)val == 0)
                    {
                        this.checkBoxSaveHAC.Checked = false;
                    }
                    else
                    {
                        this.checkBoxSaveHAC.Checked = true;
                    }
                }

                // EnableHAC only shows or hides the HAC group. SetParameters still writes the HAC
                // checkbox either way.
                val = paramProvider.GetParameter("EnableHAC");
                if (val is int)
                {
                    if ((int)val == 0)
                    {
                        this.groupBoxHAC.Visible = false;
                    }
                    else
                    {
                        this.groupBoxHAC.Visible = true;
                    }
                }

                // This is applied last so that it follows SaveRawData. It is skipped if an earlier
                // step threw.
                this.buttonBrowseDirectory.Enabled = RawFilePathEnabled;
			}
            catch (Exception ex)
			{
                MsgLog.LogDebugMessage(ex.ToString());
            }
		}

		private void SetParameters(object sender, System.EventArgs e)
		{
			try
            {
                // This comes before the provider writes and does not depend on
                // sounderStorageManager, so it runs even when those writes are skipped.
                _parameterProxySet.AcceptChanges();

                if (sounderStorageManager != null)
                {
                    IParameterProvider paramProvider = (IParameterProvider)sounderStorageManager;
                    if (paramProvider != null)
                    {
                        paramProvider.SetParameter("SampleRange", (int)numericUpDownSampleRange.Value);
                        paramProvider.SetParameter("FilePath", textBoxDirectory.Text);
                        paramProvider.SetParameter("RawFileNamePrefix", textBoxFileNamePrefix.Text);
                        // The count is widened to long before multiplying, so 50 MB gives 52428800
                        // and the maximum 1000 MB gives 1048576000, which fits the int cast.
                        long bytes = (int)numericUpDownRawFileMaxSize.Value * MegaByte;
                        paramProvider.SetParameter("RawFileMaxSize", (int)bytes);
                        // Math.Round on decimal rounds half to even, so 12.34 becomes 12.3 and
                        // 12.25 becomes 12.2. The rounded value is put back into the control so it
                        // shows what is stored.
                        numericUpDownRawFileMaxVesselDistance.Value = Math.Round(numericUpDownRawFileMaxVesselDistance.Value, numericUpDownRawFileMaxVesselDistance.DecimalPlaces);
                        paramProvider.SetParameter("RawFileMaxVesselDistance", Convert.ToDouble(numericUpDownRawFileMaxVesselDistance.Value));
                        paramProvider.SetParameter("RawFileStartVesselDistance", Convert.ToDouble(numericUpDownRawFileStartVesselDistance.Value));
                        // Flags are written as 1 or 0, matching UpdateDialog, which reads 0 as
                        // unchecked and any other int as checked.
                        if (checkBoxSaveRawData.Checked)
                        {
                            paramProvider.SetParameter("SaveRawData", 1);
                        }
                        else
                        {
                            paramProvider.SetParameter("SaveRawData", 0);
                        }
                        if (checkBoxSaveEK500.Checked)
                        {
                            paramProvider.SetParameter("SaveEK500", 1);
                        }
                        else
                        {
                            paramProvider.SetParameter("SaveEK500", 0);
                        }
                        if (checkBoxSaveHAC.Checked)
                        {
                            paramProvider.SetParameter("SaveHAC", 1);
                        }
                        else
                        {
                            paramProvider.SetParameter("SaveHAC", 0);
                        }
                    }
                }
			}
            catch (Exception ex)
            {
                // Writes before a failing one stay applied, and the ones after it are skipped.
                MsgLog.LogDebugMessage(ex.ToString());
            }
		}
		//===========================================================================
		private void OpenSubscriptions()
		{
			string stprNode;
			int dummyCookie;

			try
			{
				// File size
				stprNode = serverApplicationPrefix + "/SounderStorageManager/RawFileSize";
				// The first cookie is kept so that NotifyValueChanged can match notifications and
				// CloseSubscriptions can close this subscription. The second is discarded. On
				// failure the old cookie value remains.
				parameterServer.Subscribe_r(stprNode, this, out rawFileSizeCookie, out dummyCookie);
			}
			catch( System.Exception ex)
			{
				MsgLog.LogDebugMessage(ex.ToString());
			}
		}
		//===========================================================================
		private void CloseSubscriptions()
		{
			int		iCookie;
			string	stprNode;
			
			// The path must match the one used in OpenSubscriptions, so it uses the same prefix.
			// There is no catch here, so exceptions reach the caller.
			stprNode = serverApplicationPrefix + "/SounderStorageManager/RawFileSize";
			parameterServer.CloseSubscriptionNC_r(stprNode, rawFileSizeCookie, out iCookie);
		}
        //===========================================================================
        private void OnClickedOK(object sender, System.EventArgs e)
        {
            // The settings are written before the subscription is closed. The OK button has no
            // DialogResult of its own, so setting it here ends ShowDialog with OK.
            SetParameters(sender, e);
            CloseSubscriptions();
            this.DialogResult = DialogResult.OK;
            Close();
        }
        //===========================================================================
        /// <summary>
        /// Tab changed
        /// </summary>
        private void OnTabChanged(object sender, System.EventArgs e)
        {
        }
        //===========================================================================
        private void buttonBrowseDirectory_Click(object sender, System.EventArgs e)
        {
            // The browser opens at the current directory. The text box is read-only, so this
            // dialog is the only way the form changes the directory, and only when the browser
            // returns OK.
            FolderBrowserDialog rawdataPathBrows = new FolderBrowserDialog();
            rawdataPathBrows.SelectedPath = this.textBoxDirectory.Text;
            if (rawdataPathBrows.ShowDialog() == DialogResult.OK)
            {
                this.textBoxDirectory.Text = rawdataPathBrows.SelectedPath;
            
            }
            rawdataPathBrows.Dispose();
            
        }

        private void buttonApply_Click(object sender, System.EventArgs e)
        {
            // Rereading after the write shows values as stored, for example megabytes truncated by
            // the byte conversion. The form and its subscriptions stay open.
            SetParameters(sender, e);
            this.UpdateDialog();
            this.Refresh();
        }
        //===========================================================================
		private void Cancel_Click(object sender, System.EventArgs e)
		{
			// Nothing is written through the provider. The button's DialogResult.Cancel closes the
			// modal form after this handler runs.
			CloseSubscriptions();
		}
		//===========================================================================
        private void buttonEK500Datagram_Click(object sender, System.EventArgs e)
        {
            // Each child form gets the same integrator and the current prefix, with the prefix set
            // before Initialize. It is shown modally and disposed once it closes.
            object[] args = new object[] { integrator };
            EK500DatagramForm ek500DatagramForm = new EK500DatagramForm();
            ek500DatagramForm.NotifyActiveSourceChanged(serverApplicationPrefix);
            ek500DatagramForm.Initialize(args);
            ek500DatagramForm.ShowDialog();
            ek500DatagramForm.Dispose();
        }
        //===========================================================================
        private void buttonHACDatagram_Click(object sender, System.EventArgs e)
        {
            // This follows the same sequence as the EK500 form: set the prefix, initialize with
            // the integrator, show modally, then dispose.
            object[] args = new object[] { integrator};
            HACDatagramForm hacDatagramForm = new HACDatagramForm();
            hacDatagramForm.NotifyActiveSourceChanged(serverApplicationPrefix);
            hacDatagramForm.Initialize(args);
            hacDatagramForm.ShowDialog();
            hacDatagramForm.Dispose();
        }
        //===========================================================================
        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            if (helpManager != null)
            {
                // The help topic name is taken from the button's Tag, which is set in
                // InitializeComponent.
                helpManager.ShowHelp(this, ((Button)sender).Tag.ToString());
            }
        }
        private void NumericUpDownHacMaxFileSizeValueChanged(object sender, System.EventArgs e)
        {
            // Megabytes are converted to bytes, so 20 becomes 20971520. This also runs when the
            // proxy handler sets Value, which passes the shown value back to the proxy.
            this._parameterMaxHACFileSize.SetValue(Convert.ToInt32(numericUpDownHACMaxFileSize.Value * MegaByte));
        }
        #endregion

        #region variables
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.Button buttonBrowseDirectory;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Button buttonEK500Datagram;
        private System.Windows.Forms.Button buttonHACDatagram;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageDirectory;
        private System.Windows.Forms.TabPage tabPageRawDataOutput;
        private System.Windows.Forms.TabPage tabPageProcessedData;
        
        private System.Windows.Forms.CheckBox checkBoxSaveRawData;
        private System.Windows.Forms.CheckBox checkBoxSaveEK500;
        private System.Windows.Forms.CheckBox checkBoxSaveHAC;
        private System.Windows.Forms.GroupBox groupBoxFileSize;
        private System.Windows.Forms.GroupBox groupBoxEK500;
        private System.Windows.Forms.GroupBox groupBoxHAC;
        private System.Windows.Forms.GroupBox groupBoxAutomaticStart;
        private System.Windows.Forms.Label labelRange;
        private System.Windows.Forms.Label labelFileSize;
        private System.Windows.Forms.Label labelMaxFileSize;
        private System.Windows.Forms.Label labelMaxVesselDistance;
        private System.Windows.Forms.Label labelFileNamePrefix;
        private System.Windows.Forms.Label labelStartAtDistance;
        private System.Windows.Forms.NumericUpDown numericUpDownSampleRange;
        private System.Windows.Forms.NumericUpDown numericUpDownRawFileMaxSize;
        private System.Windows.Forms.NumericUpDown numericUpDownRawFileMaxVesselDistance;
        private System.Windows.Forms.TextBox textBoxFileSize;
        private System.Windows.Forms.TextBox textBoxDirectory;
        private System.Windows.Forms.NumericUpDown numericUpDownRawFileStartVesselDistance;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.NumericUpDown numericUpDownStartAtVesselDistance;
        private System.Windows.Forms.NumericUpDown numericUpDownHACMaxFileSize;
        private System.Windows.Forms.Label labelHACMaxFileSize;
        private System.Windows.Forms.TextBox textBoxFileNamePrefix;

        /// <summary>
        /// The proxy is created once with the form. InitializeParameterSet binds it to its path and
        /// adds it to the proxy set.
        /// </summary>
        private readonly IntParameterProxy _parameterMaxHACFileSize = new IntParameterProxy();

        /// <summary>
        /// Every node path is built from this prefix, and NotifyActiveSourceChanged replaces it.
        /// </summary>
        private string serverApplicationPrefix = "Local";
        /// <summary>
        /// This is 0 until OpenSubscriptions succeeds, and it is replaced on each successful
        /// resubscription.
        /// </summary>
        private int rawFileSizeCookie;
        /// <summary>
        /// This is null until InitializeParameterSet runs from Initialize.
        /// </summary>
        private ParameterProxySet _parameterProxySet;
        #endregion
    }
}
