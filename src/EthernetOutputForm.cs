/*
 * A COM-visible Windows Forms dialog that edits the Ethernet output settings held as parameters on
 * a parameter server: destination port and IP, local IP, communication mode and an enable flag. A
 * host calls NotifyActiveSourceChanged (optional), then Initialize, which locates the services
 * through the integrator, builds the parameter proxies and subscribes them under the active source
 * prefix, and then Activate, which restores the window position and shows the form. Edits land in
 * the proxies, and OK or Apply commits them and sets a reinitialize flag. The destination IP is
 * split across four numeric boxes and rebuilt into a dotted string on every user edit. Closing
 * saves the window bounds and drops all service references.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Lornevia.DataOutputManagement.Output {
#region EthernetOutputForm
    /// <summary>
    /// COM clients create the form by this ProgId and Guid, so both must stay stable for existing
    /// registrations.
    /// </summary>
    [ProgId("Lornevia.Output.EthernetOutputForm")]
    [Guid("A3F33292-03F9-46fa-B6EE-60A8A1FA904B")]
    [ComVisible(true)]
    public class EthernetOutputForm : System.Windows.Forms.Form, Lornevia.CommonAndInterfaces.Interop.MmiManagement.IFormControl, Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement.IDataSourceObserver {

        private System.ComponentModel.Container components;
        /// <summary>
        /// Passed to Subscribe in InitializeParameters and to the EK500 dialog; it stays "Local"
        /// unless NotifyActiveSourceChanged runs first.
        /// </summary>
        private String serverApplicationPrefix = "Local";

        /// <summary>
        /// The four service references are set in Initialize and cleared by ReleaseServices when
        /// the form closes.
        /// </summary>
        private Lornevia.CommonAndInterfaces.Interop.ComponentManagement.IComponentIntegrator integrator = null;
        private Lornevia.CommonAndInterfaces.Interop.Parameter2.IParameterServerDN parameterServer = null;
        /// <summary>
        /// LoadState and SaveState overwrite this with whatever context they receive, cast with as,
        /// so it becomes null if the context is not IStructuredParameterStorage2.
        /// </summary>
        private Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage.IStructuredParameterStorage2 stateStorage = null;
        private Lornevia.CommonAndInterfaces.Interop.HelpManagement.IHelpMgr helpManager = null;

        /// <summary>
        /// Groups every proxy so that HasChanges, AcceptChanges and Terminate act on all of them at
        /// once.
        /// </summary>
        private Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxySet paramSet = null;
        private Lornevia.CommonAndInterfaces.Utility.Parameter.User.StringParameterProxy availableIPs = new Lornevia.CommonAndInterfaces.Utility.Parameter.User.StringParameterProxy();
        private Lornevia.CommonAndInterfaces.Utility.Parameter.User.GUIIntParameter remotePort = new Lornevia.CommonAndInterfaces.Utility.Parameter.User.GUIIntParameter();
        /// <summary>
        /// Not bound to a control; it is kept in step with the four octet boxes by RemoteIPChanged
        /// and SetRemoteIPValue.
        /// </summary>
        private Lornevia.CommonAndInterfaces.Utility.Parameter.User.StringParameterProxy remoteIP = new Lornevia.CommonAndInterfaces.Utility.Parameter.User.StringParameterProxy();
        private Lornevia.CommonAndInterfaces.Utility.Parameter.User.GUIStringParameter localIP = new Lornevia.CommonAndInterfaces.Utility.Parameter.User.GUIStringParameter();
        private Lornevia.CommonAndInterfaces.Utility.Parameter.User.IntParameterProxy communicationMode = new Lornevia.CommonAndInterfaces.Utility.Parameter.User.IntParameterProxy();
        /// <summary>
        /// Written as 1 after changes are accepted.
        /// </summary>
        private Lornevia.CommonAndInterfaces.Utility.Parameter.User.IntParameterProxy reinitializeCommunication = new Lornevia.CommonAndInterfaces.Utility.Parameter.User.IntParameterProxy();
        private Lornevia.CommonAndInterfaces.Utility.Parameter.User.GUIIntParameter enableEK500EthernetOutput = new Lornevia.CommonAndInterfaces.Utility.Parameter.User.GUIIntParameter();

        private Button buttonApply;
        private Button buttonEK500Datagram;
        private CheckBox checkBoxEnableEK500;
        /// <summary>
        /// The four boxes hold the octets of the destination address, Mask1 being the first, each
        /// limited to 0..255.
        /// </summary>
        private NumericUpDown numericUpDownTargetMask4;
        private NumericUpDown numericUpDownTargetMask3;
        private NumericUpDown numericUpDownTargetMask2;
        private NumericUpDown numericUpDownTargetMask1;
        private Label label8;
        private NumericUpDown numericUpDownRemotePort;
        private Label label6;
        private ComboBox comboBoxCommunicationMode;
        private ComboBox comboBoxLocalIP;
        private Label label3;
        private Label label7;
        private GroupBox groupBox1;
        private Button buttonCancel;
        private Button buttonOK;
        private Button buttonHelp;



        /*--------------------------------------------
         * Constructors
         * -------------------------------------------*/
        public EthernetOutputForm() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // The ValueChanged handlers write only while their own box is focused, so leaving any
            // octet box also writes the assembled address.
            this.numericUpDownTargetMask4.LostFocus += new System.EventHandler(this.ipUpDownLostFocus);
            this.numericUpDownTargetMask3.LostFocus += new System.EventHandler(this.ipUpDownLostFocus);
            this.numericUpDownTargetMask2.LostFocus += new System.EventHandler(this.ipUpDownLostFocus);
            this.numericUpDownTargetMask1.LostFocus += new System.EventHandler(this.ipUpDownLostFocus);
         }

        /*--------------------------------------------
         * Dispose
         * -------------------------------------------*/
        protected override void Dispose( bool disposing ) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EthernetOutputForm));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonEK500Datagram = new System.Windows.Forms.Button();
            this.checkBoxEnableEK500 = new System.Windows.Forms.CheckBox();
            this.numericUpDownTargetMask4 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownTargetMask3 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownTargetMask2 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownTargetMask1 = new System.Windows.Forms.NumericUpDown();
            this.label8 = new System.Windows.Forms.Label();
            this.numericUpDownRemotePort = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBoxCommunicationMode = new System.Windows.Forms.ComboBox();
            this.comboBoxLocalIP = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonHelp = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetMask4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetMask3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetMask2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetMask1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRemotePort)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            // 
            // buttonApply
            // 
            resources.ApplyResources(this.buttonApply, "buttonApply");
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonEK500Datagram
            // 
            resources.ApplyResources(this.buttonEK500Datagram, "buttonEK500Datagram");
            this.buttonEK500Datagram.Name = "buttonEK500Datagram";
            this.buttonEK500Datagram.Click += new System.EventHandler(this.buttonEK500Datagram_Click);
            // 
            // checkBoxEnableEK500
            // 
            resources.ApplyResources(this.checkBoxEnableEK500, "checkBoxEnableEK500");
            this.checkBoxEnableEK500.Name = "checkBoxEnableEK500";
            // 
            // numericUpDownTargetMask4
            // 
            this.numericUpDownTargetMask4.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.numericUpDownTargetMask4, "numericUpDownTargetMask4");
            this.numericUpDownTargetMask4.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownTargetMask4.Name = "numericUpDownTargetMask4";
            this.numericUpDownTargetMask4.Value = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownTargetMask4.ValueChanged += new System.EventHandler(this.numericUpDownTargetMask4_ValueChanged);
            // 
            // numericUpDownTargetMask3
            // 
            this.numericUpDownTargetMask3.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.numericUpDownTargetMask3, "numericUpDownTargetMask3");
            this.numericUpDownTargetMask3.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownTargetMask3.Name = "numericUpDownTargetMask3";
            this.numericUpDownTargetMask3.Value = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownTargetMask3.ValueChanged += new System.EventHandler(this.numericUpDownTargetMask3_ValueChanged);
            // 
            // numericUpDownTargetMask2
            // 
            this.numericUpDownTargetMask2.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.numericUpDownTargetMask2, "numericUpDownTargetMask2");
            this.numericUpDownTargetMask2.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownTargetMask2.Name = "numericUpDownTargetMask2";
            this.numericUpDownTargetMask2.Value = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownTargetMask2.ValueChanged += new System.EventHandler(this.numericUpDownTargetMask2_ValueChanged);
            // 
            // numericUpDownTargetMask1
            // 
            this.numericUpDownTargetMask1.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.numericUpDownTargetMask1, "numericUpDownTargetMask1");
            this.numericUpDownTargetMask1.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownTargetMask1.Name = "numericUpDownTargetMask1";
            this.numericUpDownTargetMask1.Value = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownTargetMask1.ValueChanged += new System.EventHandler(this.numericUpDownTargetMask1_ValueChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // numericUpDownRemotePort
            // 
            resources.ApplyResources(this.numericUpDownRemotePort, "numericUpDownRemotePort");
            this.numericUpDownRemotePort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numericUpDownRemotePort.Name = "numericUpDownRemotePort";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // comboBoxCommunicationMode
            // 
            this.comboBoxCommunicationMode.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxCommunicationMode.Items.AddRange(new object[] {
            resources.GetString("comboBoxCommunicationMode.Items"),
            resources.GetString("comboBoxCommunicationMode.Items1")});
            resources.ApplyResources(this.comboBoxCommunicationMode, "comboBoxCommunicationMode");
            this.comboBoxCommunicationMode.Name = "comboBoxCommunicationMode";
            this.comboBoxCommunicationMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxCommunicationMode_SelectedIndexChanged);
            // 
            // comboBoxLocalIP
            // 
            resources.ApplyResources(this.comboBoxLocalIP, "comboBoxLocalIP");
            this.comboBoxLocalIP.Name = "comboBoxLocalIP";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.numericUpDownTargetMask3);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.numericUpDownTargetMask2);
            this.groupBox1.Controls.Add(this.numericUpDownTargetMask1);
            this.groupBox1.Controls.Add(this.comboBoxCommunicationMode);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.numericUpDownRemotePort);
            this.groupBox1.Controls.Add(this.numericUpDownTargetMask4);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.comboBoxLocalIP);
            this.groupBox1.Controls.Add(this.label3);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // EthernetOutputForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.checkBoxEnableEK500);
            this.Controls.Add(this.buttonEK500Datagram);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EthernetOutputForm";
            this.ShowInTaskbar = false;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.EthernetOutputForm_Closing);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetMask4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetMask3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetMask2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetMask1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRemotePort)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion


        #region IDataSourceObserver Members


        /*--------------------------------------------
         * IDataSourceObserver Members
         * -------------------------------------------*/
        public void NotifyActiveSourceChanged(String bstrServerApplication) {
            // Only stores the prefix; proxies already subscribed keep their old source, so it must
            // be called before Initialize to matter.
            serverApplicationPrefix = bstrServerApplication;
        }

        #endregion

        #region IFormControl Members

        /// <summary>
        /// args[0] is the integrator. The services, the state storage among them, are looked up
        /// through it and the parameters are subscribed.
        /// </summary>
        public void Initialize(object[] args) {
            // args must have at least one element, and it must be an IComponentIntegrator, or the
            // index or the cast throws.
            integrator = (Lornevia.CommonAndInterfaces.Interop.ComponentManagement.IComponentIntegrator)args[0];
            parameterServer = Lornevia.CommonAndInterfaces.Utility.ServiceLocator.LocateService<Lornevia.CommonAndInterfaces.Interop.Parameter2.IParameterServerDN>(integrator);
            stateStorage = Lornevia.CommonAndInterfaces.Utility.ServiceLocator.LocateService<Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage.IStructuredParameterStorage2>(integrator);
            helpManager = Lornevia.CommonAndInterfaces.Utility.ServiceLocator.LocateService<Lornevia.CommonAndInterfaces.Interop.HelpManagement.IHelpMgr>(integrator);
            // Subscribing here, before Activate, lets the proxies and their bound controls hold
            // current values when the dialog appears.
            InitializeParameters(parameterServer);
        }

        /// <summary>
        /// The dialog is always shown modally, whatever lModeless is. Parameters are terminated
        /// after it closes. An exception is returned as its HRESULT, and 0 means success.
        /// </summary>
        public uint Activate(int lModeless) {
            try {
                // Restores the saved window position before the form is shown.
                if (stateStorage != null)
                    LoadState(stateStorage, false, null);

                // Blocks until the form closes; by then the Closing handler has saved state and
                // released the services.
                ShowDialog();

                TerminateParameters();
            }
            catch (Exception e) {
                // Converts the exception to its HRESULT, and the cast to uint turns failure codes,
                // whose high bit is set, into large positive values.
                return (uint)Marshal.GetHRForException(e);
            }
            return 0;
        }

        public void LoadState(object pUnkStateContext, bool bPartialLoad, object pIUnkClientsEnum) {
            try {
                stateStorage = pUnkStateContext as Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage.IStructuredParameterStorage2;
                Lornevia.CommonAndInterfaces.Utility.ParamStg paramStg = new Lornevia.CommonAndInterfaces.Utility.ParamStg(pUnkStateContext);

                // Each key falls back to the current bounds, so a missing entry leaves that
                // coordinate unchanged; the form is moved to Left and Top and keeps its current
                // size. Any exception is swallowed.
                int top = paramStg.GetLongValue("Top", Bounds.Top);
                int left = paramStg.GetLongValue("Left", Bounds.Left);
                int height = paramStg.GetLongValue("Height", Bounds.Height);
                int width = paramStg.GetLongValue("Width", Bounds.Width);
                SetBounds(left, top, Bounds.Width, Bounds.Height);
            }
            catch (Exception) { }
        }

        public void SaveState(object pUnkStateContext, bool bPartialSave, object pIUnkClientsEnum) {
            try {
                // Writes all four bounds under the same keys LoadState reads; storage errors are
                // ignored.
                stateStorage = pUnkStateContext as Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage.IStructuredParameterStorage2;
                Lornevia.CommonAndInterfaces.Utility.ParamStg paramStg = new Lornevia.CommonAndInterfaces.Utility.ParamStg(pUnkStateContext);

                paramStg.SetLongValue("Top", Bounds.Top);
                paramStg.SetLongValue("Left", Bounds.Left);
                paramStg.SetLongValue("Height", Bounds.Height);
                paramStg.SetLongValue("Width", Bounds.Width);
            }
            catch (Exception) { }
        }
        #endregion

        /// <summary>
        /// Proxies are added to the set, controls bound and handlers hooked before Subscribe, so
        /// values delivered on subscription already reach the handlers.
        /// </summary>
        private void InitializeParameters(object srv) {
            this.paramSet = new Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxySet(srv);
            String path = "SounderOutputManager/EthernetOutput/";

            // This list comes from outside the EthernetOutput path and only feeds the local IP
            // combo.
            this.paramSet.Add(this.availableIPs.Initialize("RemoteCommandDispatcher/AvailableIPAddresses"));
            availableIPs.ValueChangeEvent += new Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxy.ValueChangeEventHandler(this.AvailableIPAddressesChanged);
            this.paramSet.Add(this.reinitializeCommunication.Initialize(path + "ReinitializeCommunication"));
            this.paramSet.Add(this.remotePort.Initialize(path + "DestPort"));
            this.paramSet.Add(this.remoteIP.Initialize(path + "DestIPAddress"));
            this.paramSet.Add(this.localIP.Initialize(path + "LocalIPAddress"));
            this.paramSet.Add(this.communicationMode.Initialize(path + "CommunicationMode"));
            this.paramSet.Add(this.enableEK500EthernetOutput.Initialize(path + "EnableEK500EthernetOutput"));

            // Port, local IP and the enable flag bind directly to their controls; mode and
            // destination IP need conversion, so they go through handlers instead.
            this.remotePort.Attach(numericUpDownRemotePort);
            this.localIP.Attach(comboBoxLocalIP);
            this.enableEK500EthernetOutput.Attach(checkBoxEnableEK500);
            this.communicationMode.ValueChangeEvent += new Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxy.ValueChangeEventHandler(this.CommunicationModeChanged);
            this.remoteIP.ValueChangeEvent += new Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxy.ValueChangeEventHandler(this.RemoteIPChanged);

            this.paramSet.StateChanged += new Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxySet.StateChangeEventHandler(this.ParameterSetStateChanged);
            paramSet.Subscribe(serverApplicationPrefix);

        }

        private void TerminateParameters() {
            // Unhooked before Terminate so ParameterSetStateChanged no longer runs on the Apply
            // button during teardown.
            this.paramSet.StateChanged -= new Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxySet.StateChangeEventHandler(this.ParameterSetStateChanged);
            paramSet.Terminate();
        }

        /// <summary>
        /// After this, Help does nothing and the EK500 dialog would get a null integrator; a later
        /// Activate skips LoadState because stateStorage is null.
        /// </summary>
        private void ReleaseServices() {
            this.integrator = null;
            this.parameterServer = null;
            this.stateStorage = null;
            this.helpManager = null;
        }

        private void SetRemoteIPValue() {
            String ipValue;
            ipValue = numericUpDownTargetMask1.Value.ToString();
            ipValue += ".";
            ipValue += numericUpDownTargetMask2.Value.ToString();
            ipValue += ".";
            ipValue += numericUpDownTargetMask3.Value.ToString();
            ipValue += ".";
            ipValue += numericUpDownTargetMask4.Value.ToString();

            remoteIP.SetValue(ipValue);
        }

        /*--------------------------------------------
         * Parameter event handlers
         * -------------------------------------------*/
        public void AvailableIPAddressesChanged(object sender, Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxy.ValueChangeEventArgs args) {
            // The value is a comma-separated list. The combo is refilled with each entry exactly as
            // split, without trimming.
            String[] ipAddresses = args.parameterValue.ToString().Split(',');
            comboBoxLocalIP.Items.Clear();
            foreach (String ip in ipAddresses) {
                comboBoxLocalIP.Items.Add(ip);
            }
        }

        private void ParameterSetStateChanged(object sender, EventArgs e) {
            // Apply stays enabled only while some proxy in the set holds uncommitted changes.
            this.buttonApply.Enabled = paramSet.HasChanges();
        }

        private void CommunicationModeChanged(object sender, Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxy.ValueChangeEventArgs e) {
            // The value must be a boxed int indexing the two-item combo; setting SelectedIndex
            // raises SelectedIndexChanged, which writes the same value back through SetValue.
            this.comboBoxCommunicationMode.SelectedIndex = (int) e.parameterValue;
        }

        private void RemoteIPChanged(object sender, Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxy.ValueChangeEventArgs e) {
           try{
               String ip = e.parameterValue.ToString();
               if(ip == String.Empty)
                   return;
            
               String[] mask = ip.Split('.');
            
               numericUpDownTargetMask1.Value = int.Parse(mask[0]);
               numericUpDownTargetMask2.Value = int.Parse(mask[1]);
               numericUpDownTargetMask3.Value = int.Parse(mask[2]);
               numericUpDownTargetMask4.Value = int.Parse(mask[3]);
           }
            catch (Exception){}
        }

        /*--------------------------------------------
         * button handlers
         * -------------------------------------------*/
        private void ApplyChanges() {
            // Commits and requests reinitialization only when something changed, so OK with no
            // edits writes nothing.
            if (paramSet.HasChanges()) {
                paramSet.AcceptChanges();
                reinitializeCommunication.Set( 1);
            }
        }
        private void buttonOK_Click(object sender, System.EventArgs e) {
            ApplyChanges();
            // OK applies before closing; Cancel closes through its DialogResult without calling
            // ApplyChanges.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e) {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void buttonApply_Click(object sender, System.EventArgs e) {
            ApplyChanges();
            // Rechecked after accepting, which normally leaves Apply disabled.
            buttonApply.Enabled = paramSet.HasChanges();
        }

        private void buttonHelp_Click(object sender, System.EventArgs e) {
            
            if (this.helpManager != null) {
                // Without a located help service the button does nothing.
                this.helpManager.ShowHelp(this, "xxx_ethernet_output.html");
            }
        }

        private void comboBoxCommunicationMode_SelectedIndexChanged(object sender, System.EventArgs e) {
            // Writes the selected index as the mode, which is -1 when nothing is selected.
            communicationMode.SetValue( this.comboBoxCommunicationMode.SelectedIndex);
        }

        private void numericUpDownTargetMask1_ValueChanged(object sender, System.EventArgs e) {
            // The Focused check keeps programmatic updates from RemoteIPChanged from echoing back
            // into remoteIP; only edits in the active box are written.
            if (this.numericUpDownTargetMask1.Focused)
                SetRemoteIPValue();
        }

        private void numericUpDownTargetMask2_ValueChanged(object sender, System.EventArgs e) {
            if (this.numericUpDownTargetMask2.Focused)
                SetRemoteIPValue();
        }

        private void numericUpDownTargetMask3_ValueChanged(object sender, System.EventArgs e) {
            if (this.numericUpDownTargetMask3.Focused)
                SetRemoteIPValue();
        }

        private void numericUpDownTargetMask4_ValueChanged(object sender, System.EventArgs e) {
            if (this.numericUpDownTargetMask4.Focused)
                SetRemoteIPValue();
        }

        private void ipUpDownLostFocus(object sender, System.EventArgs e) {
            SetRemoteIPValue();
        }

        /// <summary>
        /// The child dialog shares this form's integrator and source prefix, getting the prefix
        /// before Initialize, the same order this form needs.
        /// </summary>
        private void buttonEK500Datagram_Click(object sender, System.EventArgs e) {
            Object[] args = new Object[1];
            args[0] = integrator;
            EK500DatagramForm ek500DatagramForm = new EK500DatagramForm();
            ek500DatagramForm.NotifyActiveSourceChanged(serverApplicationPrefix);
            ek500DatagramForm.Initialize(args);
            ek500DatagramForm.ShowDialog();
            // ShowDialog does not dispose the form when it closes, so it is disposed here.
            ek500DatagramForm.Dispose();
        }

        private void EthernetOutputForm_Closing( object sender, System.ComponentModel.CancelEventArgs e) {
            // Must run before ReleaseServices, which nulls stateStorage and would otherwise
            // prevent saving the window bounds.
            if (stateStorage != null)
                SaveState(stateStorage, false, null);

            ReleaseServices();
        }
    }
    #endregion
}
