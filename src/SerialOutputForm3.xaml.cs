/*
 * Drives a form for configuring line (serial or LAN) outputs. The window builds a
 * SerialOutputForm3ViewModel, shows it in formBottomLine and sends the add and remove clicks to
 * it. The view model registers four parameter proxies, subscribes to their change events and polls
 * them. Each handler refills a bound list of ports, channels or telegrams and notifies the UI.
 * Adding or removing an output only edits the semicolon-separated lineOutputs value, and the
 * lineOutputs change handler rebuilds CurrentOutputs on the UI thread, reusing existing
 * PortOutputInfo items by id. Port labels are translated for display and mapped back through
 * portDictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility;
using Lornevia.CommonAndInterfaces.Utility.Logging;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using Lornevia.CommonAndInterfaces.WindowManager;
using Lornevia.CommonAndInterfaces.WindowManager.FormMgrItems;
using Lornevia.CommonAndInterfaces.WindowManager.FormMgrItems.FormControls;
using Lornevia.CommonAndInterfaces.WindowManager.UI;
using Lornevia.CommonAndInterfaces.WindowManager.UI.Messages;
using Lornevia.DataOutputManagement.Properties;
using Lornevia.ScreenManagement.WindowManager.FormBase;
using Lornevia.ScreenManagement.WindowManager.FormBase.Wpf;
using ToolBarButton = System.Windows.Forms.ToolBarButton;

namespace Lornevia.DataOutputManagement.Output
{
    /// <summary>
    /// Interaction logic for SerialOutputForm.xaml.
    /// </summary>
    public partial class SerialOutputForm3 : FormBase2
    {

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialOutputForm3"/> class.
        /// </summary>
        public SerialOutputForm3()
        {
            // InitializeComponent must run first, because formBottomLine, add and remove are the
            // XAML-named controls it creates and they are null until then.
            InitializeComponent();

            // Parent must be set before any lineOutputs change arrives, because that handler posts
            // its refresh through Parent.Dispatcher.
            ViewModel = new SerialOutputForm3ViewModel();
            this.formBottomLine.Content = ViewModel;
            ((SerialOutputForm3ViewModel)ViewModel).Parent = this;

            // The add and remove buttons do not touch CurrentOutputs directly; the view model
            // edits the lineOutputs parameter instead.
            this.add.Click += ((SerialOutputForm3ViewModel)ViewModel).add_Click;
            this.remove.Click += ((SerialOutputForm3ViewModel)ViewModel).remove_Click;
        }

        #endregion Constructors and Destructors

        #region Methods

        /// <summary>
        /// Each Setup button carries its row's item in CommandParameter. The click is forwarded
        /// only when that item is a PortOutputInfo and is ignored otherwise.
        /// </summary>
        private void Setup_Click(object sender, RoutedEventArgs e)
        {
            if(((Button)sender).CommandParameter is PortOutputInfo)
                ((PortOutputInfo)((Button)sender).CommandParameter).Setup_Click(sender, e);
        }

        /// <summary>
        /// Holds the on-screen keyboard process so OnClosed can close it. Each OSK click overwrites
        /// it, so only the last launched process is tracked.
        /// </summary>
        private Process oskProcess = null;

        private void OSK_Click(object sender, RoutedEventArgs e)
        {
            // Starts osk.exe from the Windows system directory with no arguments and a normal
            // window.
            oskProcess = ProcessUtilities.RunApplication(System.Environment.SystemDirectory + @"\osk.exe", "", ProcessWindowStyle.Normal, false);
        }

        protected override void OnClosed(System.EventArgs e)
        {
            // Only a keyboard that was started and is still running is closed. CloseMainWindow
            // asks its window to close rather than killing the process.
            if(oskProcess != null && oskProcess.HasExited == false)
                oskProcess.CloseMainWindow();

            base.OnClosed(e);
        }
        #endregion Methods
    }

    /// <summary>
    /// Holds the form's bindable state: the None-prefixed choice lists, the collection of
    /// configured outputs and the parameter proxies that feed them.
    /// </summary>
    public class SerialOutputForm3ViewModel : FormBaseViewModel,
        IIOForm
    {
        #region Fields

        /// <summary>
        /// Plain lists raise no change events, so each handler clears and refills them in place and
        /// then calls Notify with the matching property name.
        /// </summary>
        private List<string> availablePortList = new List<string>();
        private List<string> telegramList = new List<string>();
        private List<string> availableChannels = new List<string>();
        private ObservableCollection<PortOutputInfo> currentOutputs = new ObservableCollection<PortOutputInfo>();
        private PortOutputInfo selectedLvItem;

        /// <summary>
        /// Formats as parsed below: availablePorts is comma-separated, lineOutputs and
        /// supportedTelegrams are semicolon-separated, and channels arrives as a string array.
        /// </summary>
        StringParameterProxy availablePorts = new StringParameterProxy();
        ParameterProxy channels = new ParameterProxy();
        StringParameterProxy lineOutputs = new StringParameterProxy();
        StringParameterProxy supportedTelegrams = new StringParameterProxy();
        ILanguageManager languageManager;
        /// <summary>
        /// Maps a displayed port label to its raw port name. It is filled by
        /// availablePorts_ValueChangeEvent, read by UntranslateIO, and its entries are never
        /// removed.
        /// </summary>
        Dictionary<string, string> portDictionary = new Dictionary<string, string>();
        #endregion Fields

        #region Constructors and Destructors

        public SerialOutputForm3ViewModel()
        {
            // Starts false; add_Click and remove_Click set it to true.
            NumberChanged = false;
            HelpId = "wes_depth_output.html";

            FormWidth = 700;
        }

        #endregion Constructors and Destructors

        #region Methods

        /// <summary>
        /// Runs base.AcceptChanges before each output's own AcceptChanges and returns false
        /// whatever the base returned.
        /// </summary>
        protected override bool AcceptChanges()
        {
            base.AcceptChanges();

            foreach(PortOutputInfo item in CurrentOutputs)
            {
                item.AcceptChanges();
            }

            return false;
        }

        /// <summary>
        /// Every output item is released before the base releases the form's own services.
        /// </summary>
        protected override void ReleaseServices()
        {
            foreach(PortOutputInfo item in CurrentOutputs)
            {
                item.ReleaseServices();
            }

            base.ReleaseServices();
        }

        /// <summary>
        /// The change handlers are attached before PollValues, so any change events raised by the
        /// poll already reach them. An exception is logged at debug level and swallowed, which
        /// skips the remaining steps, including base.InitializeParameters.
        /// </summary>
        protected override void InitializeParameters()
        {
            try
            {
                ParameterSet.Add(supportedTelegrams.Initialize("SounderOutputManager/DepthOutput/SupportedTelegrams"));
                ParameterSet.Add(channels.Initialize("TransceiverMgr/Channels"));
                ParameterSet.Add(availablePorts.Initialize("SensorIOControl/HWPortManager/AvailablePorts"));
                ParameterSet.Add(lineOutputs.Initialize("SounderOutputManager/DepthOutput/LineOutputs"));

                #region update datrivatives

                availablePorts.ValueChangeEvent += availablePorts_ValueChangeEvent;
                channels.ValueChangeEvent += channels_ValueChangeEvent;
                lineOutputs.ValueChangeEvent += lineOutputs_ValueChangeEvent;
                supportedTelegrams.ValueChangeEvent += supportedTelegrams_ValueChangeEvent;

                #endregion update datrivatives

                ParameterSet.PollValues(ServerApplicationPrefix);
                base.InitializeParameters();
            }
            catch(Exception e)
            {
                MsgLog.LogDebugMessage("SerialOutputForm: Exception in InitializeParameters. " + e.Message);
            }
        }

        #region IIOForm Members

        /// <summary>
        /// Changes no state and always returns an empty string.
        /// </summary>
        public string AddIO(string port)
        {
            //Nothing to do
            return "";
        }

        /// <summary>
        /// Builds "Depth&lt;index&gt;;" for each output whose SelectedPort equals IO. The index is
        /// the position in CurrentOutputs, not the OutputId. For example, outputs at positions 0
        /// and 2 on the same port give "Depth0;Depth2;". No match gives "".
        /// </summary>
        public string GetPort(string IO)
        {
            string port = "";
            int i = 0;

            foreach(PortOutputInfo info in CurrentOutputs)
            {
                if(IO == info.SelectedPort)
                {
                    port += "Depth" + i + ";";
                }
                i++;
            }

            return port;
        }

        #endregion IIOForm Members

        /// <summary>
        /// Appends a fresh id to lineOutputs. For an empty value, "" + ";" + "L00" gives ";L00",
        /// and TrimStart leaves "L00". For "L00" the result is "L00;L01". CurrentOutputs is rebuilt
        /// later, in lineOutputs_ValueChangeEvent.
        /// </summary>
        internal void add_Click(object sender, RoutedEventArgs e)
        {
            NumberChanged = true;

            string id = newId();
            string currentLineOutputList = lineOutputs.GetValue() + ";" + id;
            currentLineOutputList = currentLineOutputList.TrimStart(new char[] { ';' });
            lineOutputs.SetValue(currentLineOutputList);
            this.ApplyIsEnabled = true;
        }

        /// <summary>
        /// Tries L00, L01 and so on and returns the first id that no item in CurrentOutputs uses.
        /// For example, with L00 and L02 present it returns L01. "D02" pads to at least two digits,
        /// so L99 is followed by L100.
        /// </summary>
        private string newId()
        {
            bool idInUse = true;

            int i = 0;
            while(idInUse)
            {
                string id = "L" + i.ToString("D02");
                idInUse = false;

                foreach(PortOutputInfo item in CurrentOutputs)
                {
                    if(id == item.OutputId)
                    {
                        idInUse = true; //already in use, try again
                    }
                }

                if(idInUse == false)
                {
                    return id;
                }
                i++;
            }

            return "newId";
        }

        /// <summary>
        /// NumberChanged is set before the selection check, so it becomes true even when nothing is
        /// removed.
        /// </summary>
        internal void remove_Click(object sender, RoutedEventArgs e)
        {
            NumberChanged = true;

            if(SelectedLvItem == null) return;

            // Rebuilds the list without the selected id. For example, removing L01 from
            // "L00;L01;L02" collects "L00;L02;", and TrimEnd turns that into "L00;L02".
            string idtoBeRemoved = SelectedLvItem.OutputId;

            var currentLineOutputList = "";
            var items = lineOutputs.GetValue().Split(new char[] { ';' });

            foreach(var id in items)
            {
                if(id != idtoBeRemoved)
                {
                    currentLineOutputList += id + ";";
                }
            }
            currentLineOutputList = currentLineOutputList.TrimEnd(new char[] { ';' });

            lineOutputs.SetValue(currentLineOutputList);
            this.ApplyIsEnabled = true;
        }

        #region ValueChangeRoutines

        /// <summary>
        /// Tempered changes are ignored. The language manager is located once and cached, and
        /// channels_ValueChangeEvent relies on that cached instance as well.
        /// </summary>
        private void availablePorts_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            try
            {
                if(args.changeType == ParameterProxy.ChangeType.Tempered)
                    return;

                string[] ports = null;
                if(args.parameterValue != null)
                {
                    ports = args.parameterValue.ToString().Split(new char[] { ',' });
                }

                if(languageManager == null)
                {
                    languageManager = ServiceLocator.LocateService<ILanguageManager>(ParameterServer);
                }
                availablePortList.Clear();
                string showNone = "None";
                if(languageManager != null)
                {
                    showNone = languageManager.GetString("IO", "None");
                }
                // The displayed "None" label maps back to the raw value "None", so UntranslateIO
                // returns the untranslated word.
                portDictionary[showNone] = "None";
                availablePortList.Add(showNone);

                foreach(string port in ports)
                {
                    var nPort = TranslateIO(port);
                    // When two raw ports translate to the same label, only the first is listed and
                    // mapped.
                    if(!availablePortList.Contains(nPort))
                    {
                        portDictionary[nPort] = port;
                        availablePortList.Add(nPort);
                    }
                }

                Notify("AvailablePorts");
            }
            catch(Exception e)
            {
                MsgLog.LogDebugMessage("Exception in availablePorts_ValueChangeEvent. " + e.Message);
            }
        }
        /// <summary>
        /// Translates com port labels to translated values
        /// </summary>
        /// <param name="s"></param>
        /// <returns>Returns translated value, input param is returned if no
        /// translation is available</returns>
        internal string TranslateIO(string s)
        {
            string str = s;
            if (languageManager != null && s != null)
            {
                if (s.StartsWith("Serial") || s.StartsWith("Lan"))
                {
                    int i = s.LastIndexOf(' ');
                    // The last space has to come after the prefix, "Lan" being the shorter one. When
                    // there is no space, the label is returned untranslated.
                    if ( i > 2 )
                    {
                        string tmp = s.Substring(i);
                        if( s.StartsWith("Serial") )
                        {
                            str = languageManager.GetString("IO", "Serial") + tmp;
                        }
                        else
                        {
                            str = languageManager.GetString("IO", "Lan") + tmp;
                        }
                    }
                }
                else
                {
                    str = languageManager.GetString("IO", s);
                }
            }
            return str;
        }

        /// <summary>
        /// Convert back the translated com port label to original  
        /// Used when storing values
        /// </summary>
        /// <param name="translatedVal"></param>
        /// <returns></returns>
        internal string UntranslateIO(string translatedVal)
        {
            string returnvalue = translatedVal;
            if(portDictionary.Keys.Contains(translatedVal))
            {
                returnvalue = portDictionary[translatedVal];
            }

            return returnvalue;
        }

        /// <summary>
        /// Unlike the other handlers, this one casts the value straight to string[] instead of
        /// splitting text. It does not locate the language manager itself, so "None" stays
        /// untranslated until another handler has found one.
        /// </summary>
        private void channels_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            try
            {
                if(args.changeType == ParameterProxy.ChangeType.Tempered)
                    return;

                string[] channels = null;
                if(args.parameterValue != null)
                {
                    channels = (string[])args.parameterValue;
                }

                availableChannels.Clear();
                string showNone = "None";
                if(languageManager != null)
                {
                    showNone = languageManager.GetString("IO", "None");
                }

                availableChannels.Add(showNone);
                foreach(string channel in channels)
                {
                    availableChannels.Add(channel);
                }

                Notify("AvailableChannels");
            }
            catch(Exception e)
            {
                MsgLog.LogDebugMessage("Exception in channels_ValueChangeEvent. " + e.Message);
            }
        }

        private void lineOutputs_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            // There is no Tempered check here, so every kind of change rebuilds the outputs.
            // RemoveEmptyEntries drops the empty ids left by stray separators.
            if(args.parameterValue == null) return;
            string[] availableLineOutputs = args.parameterValue.ToString().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            // The refresh is queued on the window's dispatcher at Input priority, because
            // CurrentOutputs is bound to the UI and its items are created there. The split array
            // is captured for that later call.
            Parent.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Input,
                new System.Windows.Threading.DispatcherOperationCallback(
                    delegate(object state)
                    {
                        this.RefreshLineOutputs(availableLineOutputs);
                        return null;
                    }), null
            );

        }

        private void RefreshLineOutputs(string[] availableLineOutputs)
        {
            // The split drops empty ids, so an empty value arrives as an empty list.
            if(availableLineOutputs != null && availableLineOutputs.Length > 0)
            {
                var newList = new ObservableCollection<PortOutputInfo>();
                PortOutputInfo newItem;

                // Each listed id reuses its existing item, which is removed from the old
                // collection, or gets a new PortOutputInfo. This way the old collection ends up
                // holding only the dropped items. For example, with L00 and L01 current and
                // "L01;L02" arriving, L01 is reused, L02 is created and L00 is released. A
                // duplicated id gets a new item for its second occurrence, because the first match
                // has already been removed.
                foreach(string item in availableLineOutputs)
                {
                    newItem = null;
                    if(currentOutputs != null)
                    {
                        foreach(PortOutputInfo curItem in currentOutputs)
                        {
                            if(curItem.OutputId == item)
                            {
                                newItem = curItem;
                                break;
                            }
                        }
                        if(newItem != null)
                        {
                            currentOutputs.Remove(newItem);
                        }
                    }

                    if(newItem == null)
                    {
                        newItem = new PortOutputInfo(this, ServiceProvider, ParameterServer, item, ServerApplicationPrefix);
                    }

                    newList.Add(newItem);
                }

                if(currentOutputs != null)
                {
                    // Release services of remaining items in list 
                    foreach(PortOutputInfo curitem in currentOutputs)
                    {
                        curitem.ReleaseServices();
                    }

                    currentOutputs.Clear();
                }

                // The collection object is replaced rather than edited, so Notify is needed for
                // bindings to pick up the new instance.
                currentOutputs = newList;
                Notify("CurrentOutputs");
            }
            else
            {
                // Here the existing collection is cleared in place, and its own change events
                // update the bindings without Notify.
                if(currentOutputs != null)
                {
                    // Release services of remaining items in list 
                    foreach(PortOutputInfo curitem in currentOutputs)
                    {
                        curitem.ReleaseServices();
                    }
                    currentOutputs.Clear();
                }
            }
        }

        /// <summary>
        /// Same pattern as the ports handler: Tempered changes are ignored, and a None entry comes
        /// first, followed by the semicolon-separated telegrams in their given order.
        /// </summary>
        private void supportedTelegrams_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            try
            {
                if(args.changeType == ParameterProxy.ChangeType.Tempered)
                    return;

                string[] telegrams = null;
                if(args.parameterValue != null)
                {
                    telegrams = args.parameterValue.ToString().Split(new char[] { ';' });
                }

                if(languageManager == null)
                {
                    languageManager = ServiceLocator.LocateService<ILanguageManager>(ParameterServer);
                }
                telegramList.Clear();
                string showNone = "None";
                if(languageManager != null)
                {
                    showNone = languageManager.GetString("IO", "None");
                }
                telegramList.Add(showNone);

                foreach(string t in telegrams)
                {
                    telegramList.Add(t);
                }

                Notify("SupportedTelegrams");
            }
            catch(Exception e)
            {
                MsgLog.LogDebugMessage("Exception in supportedTelegrams_ValueChangeEvent. " + e.Message);
            }

        }

        #endregion ValueChangeRoutines

        #endregion Methods

        #region Properties

        /// <summary>
        /// Each of these list properties returns the live list that its handler refills, so a
        /// binding sees new contents only after the matching Notify.
        /// </summary>
        public List<string> AvailablePorts
        {
            get
            {
                return availablePortList;
            }
        }

        public List<string> SupportedTelegrams
        {
            get
            {
                return telegramList;
            }
        }

        public List<string> AvailableChannels
        {
            get
            {
                return availableChannels;
            }
        }

        /// <summary>
        /// CurrentOutputs is replaced wholesale by RefreshLineOutputs, so bindings must read
        /// through this property instead of holding the old instance.
        /// </summary>
        public ObservableCollection<PortOutputInfo> CurrentOutputs
        {
            get
            {
                return currentOutputs;
            }
        }

        /// <summary>
        /// remove_Click reads this to find the id to remove. Setting it raises no change
        /// notification.
        /// </summary>
        public PortOutputInfo SelectedLvItem
        {
            get
            {
                return selectedLvItem;
            }
            set
            {
                selectedLvItem = value;
            }
        }

        /// <summary>
        /// The hosting form, set by SerialOutputForm3's constructor. Its Dispatcher is used to run
        /// RefreshLineOutputs.
        /// </summary>
        public FormBase2 Parent { get; set; }
        #endregion Properties

        /// <summary>
        /// Set false in the constructor and true by add_Click and remove_Click; nothing shown here
        /// reads it.
        /// </summary>
        public bool NumberChanged { get; set; }

    }

    /// <summary>
    /// Returns false when value or parameter is null, when the value equals the parameter text, or
    /// when it equals the resource string named by the parameter; otherwise it returns true. For
    /// example, with parameter "None", both "None" and its resource text give false.
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(string), typeof(bool))]
    //Converts any of the current selected ComPorts to CanDelete=false
    public class PortConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(
            Object value,
            Type targetType,
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            if(value == null || parameter == null) return false;
            string s = value.ToString();
            string param = parameter.ToString();

            if(s == param) return false;

            // A resource name that is not found yields null, which never equals the non-null
            // value, so the result falls through to true.
            if(s == Resources.ResourceManager.GetString(param))
                return false;

            return true;
        }

        public Object ConvertBack(
            Object value,
            Type targetType,
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way only; any attempt to write back from the target throws.
            throw new Exception("Cant convert back");
        }

        #endregion
    }
}
