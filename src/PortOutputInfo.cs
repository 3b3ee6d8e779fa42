/*
 * Binds one depth output's port, channel, telegram format and talker id to parameter proxies
 * stored under a per-output path, and exposes them as bindable properties for a serial output view
 * model. The constructor registers the four proxies in one set, hooks their change events, then
 * either polls current values from the data source or, when the parent reports a changed number,
 * writes defaults. User changes enable the parent's Apply, and handlers raise property
 * notifications for the view. AcceptChanges commits the set, and ReleaseServices unsubscribes and
 * terminates it, after which AcceptChanges does nothing. Setup_Click loads a port setup dialog at
 * runtime, chosen from the stored port name.
 */
namespace Lornevia.DataOutputManagement.Output
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows;

    using Lornevia.CommonAndInterfaces.ManagedInterfaces;
    using Lornevia.CommonAndInterfaces.Utility;
    using Lornevia.CommonAndInterfaces.Utility.Logging;
    using Lornevia.CommonAndInterfaces.Utility.Parameter.User;

    /// <summary>Port Output Info class for a serial output with 3 groups ports - Channels - telegrams.</summary>
    public class PortOutputInfo : INotifyPropertyChanged
    {
        /// <summary>Identification</summary>
        private string outputId;

        /// <summary>Service provider </summary>
        private IServiceProvider serviceProvider;

        /// <summary>Reference to the parent</summary>
        private SerialOutputForm3ViewModel parent;

        /// <summary>Parameter proxy set</summary>
        private ParameterProxySet paramSet = null;

        /// <summary>Delegate</summary>
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>Selected port</summary>
        private StringParameterProxy selectedPort = new StringParameterProxy();

        /// <summary>Selected channel</summary>
        private StringParameterProxy selectedChannel = new StringParameterProxy();

        /// <summary>Selected telegram</summary>
        private StringParameterProxy selectedTelegram = new StringParameterProxy();

        /// <summary>The NmeaTelegram talker id</summary>
        private StringParameterProxy talkerId = new StringParameterProxy();

        /// <summary>Constructor</summary>
        /// <param name="_parent">Parent</param>
        /// <param name="serv">Service provided</param>
        /// <param name="srv">Ser Broker service</param>
        /// <param name="id">Linked output id</param>
        /// <param name="dataSource">The data source.</param>
        internal PortOutputInfo(SerialOutputForm3ViewModel _parent, IServiceProvider serv, object srv, string id, string dataSource)
        {
            // The proxy set is created first because every Add below registers into it.
            this.paramSet = new ParameterProxySet(srv);
            this.serviceProvider = serv;

            this.outputId = id;

            this.parent = _parent;

            // For id "2" this gives keys such as "SounderOutputManager/DepthOutput/2/Port"; the
            // trailing slash is needed because the names are appended directly.
            string outputPath = "SounderOutputManager/DepthOutput/" + this.outputId + "/";
            this.paramSet.Add(this.selectedPort.Initialize(outputPath + "Port"));
            this.paramSet.Add(this.selectedChannel.Initialize(outputPath + "ChannelID"));
            this.paramSet.Add(this.selectedTelegram.Initialize(outputPath + "DepthTelegramFormat"));
            this.paramSet.Add(this.talkerId.Initialize(outputPath + "TalkerID"));

            // The handlers are attached before the poll or default assignment below, so any change
            // events those steps raise reach them.
            this.selectedPort.ValueChangeEvent += this.SelectedPort_ValueChangeEvent;
            this.selectedChannel.ValueChangeEvent += this.SelectedChannel_ValueChangeEvent;
            this.selectedTelegram.ValueChangeEvent += this.SelectedTelegram_ValueChangeEvent;
            this.talkerId.ValueChangeEvent += this.TalkerId_ValueChangeEvent;

            // if the linked output exists (i.e. no "number changed"), request the current settings
            // otherwise assign default settings
            if (!parent.NumberChanged)
            {
                // One poll requests the current values of all four registered proxies from the
                // given data source.
                this.paramSet.PollValues(dataSource);
            }
            else
            {
                // The port default comes from a localized resource while the other three use
                // literal strings. Each proxy also gets the data source that the poll branch would
                // otherwise pass to PollValues.
                this.selectedPort.SetValue(Properties.Resources.None);
                this.selectedPort.DataSource = dataSource;

                this.selectedTelegram.SetValue("None");
                this.selectedTelegram.DataSource = dataSource;

                this.talkerId.SetValue("SD");
                this.talkerId.DataSource = dataSource;

                this.selectedChannel.SetValue("None");
                this.selectedChannel.DataSource = dataSource;
            }
        }

        // Event handling for the parameter proxies
        #region event handling

        /// <summary>Event handling for changed Port parameter</summary>
        /// <param name="sender">source if change</param>
        /// <param name="args">parameter proxy argument</param>
        private void SelectedPort_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            // Only USER changes enable Apply, and only with a parent. The port raises its
            // notification here only for SUBSCRIPTION changes, unlike the other handlers, because
            // the SelectedPort setter notifies by itself.
            if (args.changeType == ParameterProxy.ChangeType.USER && this.parent != null)
            {
                this.parent.ApplyIsEnabled = true;
            }

            if (args.changeType == ParameterProxy.ChangeType.SUBSCRIPTION)
            {
                this.Notify("SelectedPort");
            }
        }

        /// <summary>Event handling for changed Channel parameter</summary>
        /// <param name="sender">source if change</param>
        /// <param name="args">parameter proxy argument</param>
        private void SelectedChannel_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.changeType == ParameterProxy.ChangeType.USER && this.parent != null)
            {
                this.parent.ApplyIsEnabled = true;
            }

            // The channel notifies for every change type, and its setter does not notify, so this
            // is the only source of SelectedChannel notifications.
            this.Notify("SelectedChannel");
        }

        /// <summary>Event handling for changed telegram parameter</summary>
        /// <param name="sender">source if change</param>
        /// <param name="args">parameter proxy argument</param>
        private void SelectedTelegram_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.changeType == ParameterProxy.ChangeType.USER && this.parent != null)
            {
                this.parent.ApplyIsEnabled = true;
            }

            this.Notify("SelectedTelegram");
            // NmeaTelegram is computed from SelectedTelegram, so a telegram change must refresh
            // both bindings.
            this.Notify("NmeaTelegram");
        }

        /// <summary>Event handling for changed talker id</summary>
        /// <param name="sender">source if change</param>
        /// <param name="args">parameter proxy argument</param>
        private void TalkerId_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.changeType == ParameterProxy.ChangeType.USER && this.parent != null)
            {
                this.parent.ApplyIsEnabled = true;
            }

            // TalkerId has no notification in its setter either, so bindings update only through
            // this handler.
            this.Notify("TalkerId");
        }

        // Setup button for a port
        /// <summary>Button callback when Setup Button is pressed</summary>
        /// <param name="sender">Setup button</param>
        /// <param name="e">Ancillary event-specific information.</param>
        internal void Setup_Click(object sender, RoutedEventArgs e)
        {
            // This is to dynamically load the right Edit port setup dialog.
            try
            {
                // Seriell port, stand-alone port dialog
                if (this.selectedPort.GetValue().Contains("Seri"))
                {
                    // The dialog is chosen by a case-sensitive substring test on the raw stored
                    // port value, not the translated one. The assembly is loaded from the
                    // application's bin folder on every click.
                    Assembly asm = Assembly.LoadFrom(ApplicationProperties.ApplicationRootPath + "\\bin\\SensorMMI.dll");
                    object form = asm.CreateInstance("Lornevia.SensorIoManagement.SensorMMI.SerialPortSetupForm");
                    // CreateInstance returns null when the type is not found, and "as" yields null
                    // if it does not implement IForm2; either way no dialog is shown.
                    IForm2 dialog = form as IForm2;

                    if (dialog != null)
                    {
                        // The serial dialog receives the raw port value first and the translated
                        // display name second.
                        object[] parameters = new object[2];
                        parameters[0] = this.selectedPort.GetValue();
                        parameters[1] = this.SelectedPort;
                        dialog.Initialize(this.serviceProvider, null, parameters);
                        // The parent's Parent is cast to Window. A failed cast throws, which the
                        // catch below turns into a log entry.
                        dialog.Show((Window)this.parent.Parent, false);
                    }
                }
                else if (this.selectedPort.GetValue().Contains("Lan"))
                {
                    Assembly asm = Assembly.LoadFrom(ApplicationProperties.ApplicationRootPath + "\\bin\\SensorMMI.dll");
                    object form = asm.CreateInstance("Lornevia.SensorIoManagement.SensorMMI.LanPortSetup");
                    IForm2 dialog = form as IForm2;

                    if (dialog != null)
                    {
                        // The LAN dialog takes five positional arguments: the raw port, two flags,
                        // the same parameter path prefix the constructor builds, and the
                        // translated port name.
                        object[] parameters = new object[5];
                        parameters[0] = this.selectedPort.GetValue();
                        parameters[1] = false;
                        parameters[2] = true;
                        parameters[3] = "SounderOutputManager/DepthOutput/" + this.OutputId + "/";
                        parameters[4] = this.SelectedPort;
                        dialog.Initialize(this.serviceProvider, null, parameters);
                        dialog.Show((Window)this.parent.Parent, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing assembly, is only logged at debug level, and
                // the user sees no dialog.
                MsgLog.LogDebugMessage("SerialOutputForm: Exception in Setup. " + ex.Message);
            }
        }

        #endregion event handling

        /// <summary>Accept changes of the parameter set</summary>
        internal void AcceptChanges()
        {
            // Once ReleaseServices has cleared the set, this call does nothing.
            if (this.paramSet != null)
            {
                this.paramSet.AcceptChanges();
            }
        }

        /// <summary>Release services from the parameter set</summary>
        internal void ReleaseServices()
        {
            // The release happens only when the set has a parameter list. Unsubscribe runs before
            // Terminate, and clearing the field makes later calls no-ops.
            if (this.paramSet != null && this.paramSet.Parameters != null)
            {
                this.paramSet.Unsubscribe();
                this.paramSet.Terminate();
                this.paramSet = null;
            }
        }

        #region Properties

        /// <summary>Gets output id</summary>
        public string OutputId
        {
            get
            {
                return this.outputId;
            }
        }

        /// <summary>Gets a reference to this instance</summary>
        public object Output
        {
            get
            {
                // Returns the instance itself so a binding can reach the whole item through a
                // property.
                return this;
            }
        }

        /// <summary>Gets or sets selected port</summary>
        public string SelectedPort
        {
            get
            {
                // The stored value is converted for display by the parent. The setter reverses
                // this with UntranslateIO, so the proxy keeps the untranslated form. Without a
                // parent, values pass through unchanged.
                string tmp = this.selectedPort.GetValue();

                if (this.parent != null)
                {
                    tmp = this.parent.TranslateIO(tmp);
                }

                return tmp;
            }

            set
            {
                string tmp = value;

                if (this.parent != null)
                {
                    tmp = this.parent.UntranslateIO(tmp);
                }

                this.selectedPort.SetValue(tmp);
                this.Notify("SelectedPort");
            }
        }

        /// <summary>Gets available ports</summary>
        public List<string> AvailablePorts
        {
            get
            {
                // The list is read from the parent each time, so every item of the same parent
                // sees its current port list.
                return this.parent.AvailablePorts;
            }
        }

        /// <summary>Gets or sets selected channel</summary>
        public string SelectedChannel
        {
            get
            {
                string tmp = this.selectedChannel.GetValue();

                if (this.parent != null)
                {
                    tmp = this.parent.TranslateIO(tmp);
                }

                return tmp;
            }

            set
            {
                string tmp = value;

                if (this.parent != null)
                {
                    tmp = this.parent.UntranslateIO(tmp);
                }

                // Unlike SelectedPort, this setter raises no notification;
                // SelectedChannel_ValueChangeEvent provides it.
                this.selectedChannel.SetValue(tmp);
            }
        }

        /// <summary>Gets available channels</summary>
        public List<string> AvailableChannels
        {
            get
            {
                // Like AvailablePorts, this is read from the parent on each access.
                return this.parent.AvailableChannels;
            }
        }

        /// <summary>Gets or sets selected telegram</summary>
        public string SelectedTelegram
        {
            get
            {
                string tmp = this.selectedTelegram.GetValue();

                if (this.parent != null)
                {
                    tmp = this.parent.TranslateIO(tmp);
                }

                return tmp;
            }

            set
            {
                string tmp = value;

                if (this.parent != null)
                {
                    tmp = this.parent.UntranslateIO(tmp);
                }

                this.selectedTelegram.SetValue(tmp);
                // The setter refreshes only NmeaTelegram. SelectedTelegram itself is notified
                // through SelectedTelegram_ValueChangeEvent.
                this.Notify("NmeaTelegram");
            }
        }

        /// <summary>Gets supported telegrams</summary>
        public List<string> SupportedTelegrams
        {
            get
            {
                // Supported telegram names come from the parent on each read.
                return this.parent.SupportedTelegrams;
            }
        }

        /// <summary>Gets or sets talker id</summary>
        public string TalkerId
        {
            get
            {
                // The talker id is not translated, unlike the other three values; "SD" is written
                // as its default when the number changed.
                return this.talkerId.GetValue();
            }

            set
            {
                this.talkerId.SetValue(value);
            }
        }

        /// <summary>Gets a value indicating whether visible Nmea Telegram</summary>
        public bool NmeaTelegram
        {
            get
            {
                // A telegram name of exactly 3 chars is of NMEA format
                if (this.SelectedTelegram != null && this.SelectedTelegram.Length == 3)
                {
                    // The test uses the translated name. Any three-character name, such as "XYZ",
                    // returns true, while a four-character one or null returns false.
                    return true;
                }

                return false;
            }
        }

        /// <summary>Gets or sets a value indicating whether output has a new line</summary>
        public bool NewLine { get; set; }

        #endregion Properties

        #region System.ComponentModel.INotifyPropertyChanged Members

        /// <summary>Property changed notification used for data binding</summary>
        /// <param name="propName">Property name</param>
        protected void Notify(string propName)
        {
            // With no subscribers the field is null and nothing is raised.
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>Delegate</summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Adding is lock-free. The handler is combined with a snapshot, and
                // CompareExchange publishes the result only if the field still holds that
                // snapshot. Otherwise the loop retries with the newer value, so concurrent
                // subscriptions are not lost.
                PropertyChangedEventHandler current = this.propertyChanged;
                PropertyChangedEventHandler expected;

                do
                {
                    expected = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, combined, expected);
                }
                while (current != expected);
            }

            remove
            {
                PropertyChangedEventHandler current = this.propertyChanged;
                PropertyChangedEventHandler expected;

                do
                {
                    expected = current;
                    // Delegate.Remove removes the last matching occurrence. If the handler is not
                    // present, the same delegate comes back, and the exchange succeeds without
                    // change.
                    PropertyChangedEventHandler remaining = (PropertyChangedEventHandler)Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, remaining, expected);
                }
                while (current != expected);
            }
        }

        #endregion
    }
}
