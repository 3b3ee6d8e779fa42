/*
 * Edits a list of numbered depth line outputs. Each row holds a port combo, a Setup button, a
 * telegram combo, a two-letter talker ID box and a channel combo. AcquireServices subscribes to
 * four server parameters: the port, channel and telegram lists fill every row's combos, and the
 * ';'-separated LineOutputs value rebuilds the rows and creates four per-row parameters in a
 * second set. Changes in that set are sent to every row, and each row keeps only those whose
 * OutputNo matches its own text. User edits write straight back to those parameters and enable
 * Apply, and AcceptChanges commits both sets.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Lornevia.CommonAndInterfaces.Utility;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using Lornevia.CommonAndInterfaces.Utility.Logging;
using Lornevia.SensorIoManagement.PortSetup;
using GlacialComponents.Controls;

namespace Lornevia.DataOutputManagement.Output
{
	/// <summary>
	/// A COM-visible settings form. paramSet holds the shared lists and the LineOutputs value,
	/// while paramSetLineOutputData holds the Port, ChannelID, DepthTelegramFormat and TalkerID
	/// parameters of every row.
	/// </summary>
	[ProgId("Lornevia.Output.SerialOutputForm")]
	[Guid("B73130A0-03B4-4ee8-8CFD-3ACBA566F73A")]
	[ComVisible(true)]
	public class SerialOutputForm2 : Lornevia.CommonAndInterfaces.Utility.BaseForm
	{
		private const string AvailablePortsString = "AvailablePorts";
		private const string ProtocolString = "Protocol";

 
		private StringParameterProxy availablePorts = new StringParameterProxy();
		private ParameterProxy channels = new ParameterProxy();
		private StringParameterProxy lineOutputs = new StringParameterProxy();
		private StringParameterProxy supportedTelegrams = new StringParameterProxy();
		private Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxySet paramSet;
		private Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxySet paramSetLineOutputData;
		private GlacialComponents.Controls.GlacialList glacialList1;
		/// <summary>
		/// These lists stay null until their parameter first arrives; rows created before then keep
		/// only "None" in their combos until it arrives.
		/// </summary>
		private string[] availablePortsList	= null;
		private string[] availableChannelList = null;
		private string[] supportedTelegramList = null;
		/// <summary>
		/// Holds one OutputSetupInfo per list row, in the order the rows were created. Every
		/// broadcast of ports, channels, telegrams or line output values walks this list.
		/// </summary>
		private ArrayList   transmitObjects     = new ArrayList();
		/// <summary>
		/// Data source name passed to PollValues, set as DataSource on new row parameters, and
		/// handed to the port setup dialogs.
		/// </summary>
		private string serverApplicationPrefix = "Local";
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonRemove;
		private System.ComponentModel.Container components;

		/// <summary>
		/// A string parameter tagged with the row text it belongs to and which of the four row
		/// fields it holds, so a change can be routed to the right row and control.
		/// </summary>
		private class LineOutputParameter : StringParameterProxy
		{
			public string OutputNo;
			public string parameterName;
		}

		/// <summary>
		/// Owns the controls of one list row and links them to that row's parameters. The sel*
		/// fields stay null until LineOutputParameterChanged hands over a parameter whose OutputNo
		/// equals item.Text. Until then, edits only enable Apply and are not stored.
		/// </summary>
		private class OutputSetupInfo
		{
			GLItem								item;
			System.Windows.Forms.ComboBox		comboBoxPortSelection;
			System.Windows.Forms.ComboBox		comboBoxChannel;
			System.Windows.Forms.ComboBox		comboBoxTelegram;
			System.Windows.Forms.Button			buttonSetup;
			System.Windows.Forms.TextBox		textBoxTalkerId;
			SerialOutputForm2					owner = null;
			string[]							channelList = null;
			string[]							availablePortsList = null;

			LineOutputParameter					selPort = null;
			LineOutputParameter					selChannel = null;
			LineOutputParameter					selTelegram = null;
			LineOutputParameter					selTalkerId = null;

			/// <summary>
			/// Places the controls in fixed sub-item slots: 0 port, 1 Setup, 2 telegram, 3 talker
			/// ID, 4 channel. LineOutputParameterChanged reads the port and channel combos back
			/// through slots 0 and 4, so the order must not change. Each combo starts with "None"
			/// at index 0.
			/// </summary>
			public OutputSetupInfo(GLItem listItem, SerialOutputForm2 form, int speciesPurpose)
			{
				item            = listItem;
				owner           = form;

				comboBoxPortSelection = new System.Windows.Forms.ComboBox();
				comboBoxPortSelection.Items.AddRange(new object[] {"None"});
				comboBoxPortSelection.Tag = this;
				comboBoxPortSelection.SelectedIndexChanged +=new EventHandler(this.comboBoxDepthPort_SelectedIndexChanged);
				comboBoxPortSelection.Click +=new EventHandler(this.comboBoxDepthPort_Click);
				item.SubItems[0].Control = comboBoxPortSelection;
				item.SubItems[0].BackColor = System.Drawing.Color.LightGray;


				this.buttonSetup					= new System.Windows.Forms.Button();
				this.buttonSetup.Text				= "Setup";
				this.buttonSetup.Click +=new EventHandler(this.buttonSetup_Click);
				item.SubItems[1].Control			= this.buttonSetup;
				this.buttonSetup.BackColor			= System.Drawing.Color.LightGray;
				item.SubItems[1].BackColor			= System.Drawing.Color.Gray;

				comboBoxTelegram = new System.Windows.Forms.ComboBox();
				comboBoxTelegram.Items.AddRange(new object[]{"None"});
				comboBoxTelegram.Tag = this;
				comboBoxTelegram.SelectedIndexChanged +=new EventHandler(this.comboBoxTelegram_SelectedIndexChanged);
				comboBoxTelegram.Click +=new EventHandler(this.comboBoxTelegram_Click);
				item.SubItems[2].Control = comboBoxTelegram;
				item.SubItems[2].BackColor = System.Drawing.Color.LightGray;

				this.textBoxTalkerId				= new System.Windows.Forms.TextBox();
				this.textBoxTalkerId.Tag			= this;
				this.textBoxTalkerId.Click +=new EventHandler(this.textBoxTalkerId_Click);
				this.textBoxTalkerId.TextChanged 	+=new EventHandler(this.textBoxTalkerId_TextChanged);
				this.textBoxTalkerId.LostFocus 	+=new EventHandler(this.textBoxTalkerId_LostFocus);
				item.SubItems[3].Control			= this.textBoxTalkerId;
				item.SubItems[3].BackColor			= System.Drawing.Color.LightGray;

				comboBoxChannel = new System.Windows.Forms.ComboBox();
				comboBoxChannel.Items.AddRange(new object[] {"None"});
				comboBoxChannel.Tag = this;
				comboBoxChannel.SelectedIndexChanged +=new EventHandler(this.comboBoxChannel_SelectedIndexChanged);
				comboBoxChannel.Click +=new EventHandler(this.comboBoxChannel_Click);
				item.SubItems[4].Control = comboBoxChannel;
				item.SubItems[4].BackColor = System.Drawing.Color.LightGray;

				item.ChangedEvent += new GLItem.ChangedEventHandler(item_ChangedEvent);
				// Lets buttonRemove_Click find this object from the selected list item, so it can
				// be taken out of transmitObjects.
				item.UserObject = this;
			}

			/// <summary>
			/// Index 0 is "None", which disables the rest of the row. The talker ID box is enabled
			/// only when a telegram is selected and its text is exactly three characters, for
			/// example a three-letter telegram name. The chosen port text is then written to the
			/// Port parameter.
			/// </summary>
			private void comboBoxDepthPort_SelectedIndexChanged(object sender, EventArgs e)
			{
				comboBoxChannel.Enabled = (comboBoxPortSelection.SelectedIndex != 0);
				comboBoxTelegram.Enabled  = (comboBoxPortSelection.SelectedIndex != 0);
				textBoxTalkerId.Enabled = (comboBoxPortSelection.SelectedIndex != 0);
				if (textBoxTalkerId.Enabled && comboBoxTelegram.SelectedIndex == -1)
				{
					textBoxTalkerId.Enabled = false;
				}
				else if (textBoxTalkerId.Enabled && comboBoxTelegram.SelectedItem.ToString().Length != 3)
				{
					textBoxTalkerId.Enabled = false;
				}
				buttonSetup.Enabled  = (comboBoxPortSelection.SelectedIndex != 0);
				if( selPort != null )
				{
					selPort.SetValue((string)comboBoxPortSelection.SelectedItem);
				}
				this.owner.NotifyConfigurationChanged(this);
			}

			/// <summary>
			/// Clicks that open the drop-down are ignored. Other clicks make this row the single
			/// selected row.
			/// </summary>
			private void comboBoxDepthPort_Click(object sender, EventArgs e)
			{
				if (comboBoxPortSelection.DroppedDown)
					return;
				ActivateInfo();
			}

			private void comboBoxTelegram_Click(object sender, EventArgs e)
			{
				if (comboBoxTelegram.DroppedDown)
					return;
				ActivateInfo();
			}

			private void textBoxTalkerId_Click(object sender, EventArgs e)
			{
				ActivateInfo();
			}

			private void comboBoxChannel_Click(object sender, EventArgs e)
			{
				if (comboBoxChannel.DroppedDown)
					return;
				ActivateInfo();
			}

			/// <summary>
			/// Clears the selection on every row before selecting this one. That keeps one
			/// highlighted row, which buttonRemove_Click takes as the row to delete.
			/// </summary>
			public void ActivateInfo()
			{
				if( item.Parent.Items.Count > 0)
				{
					foreach (GLItem itm in item.Parent.Items)
					{
						itm.Selected = false;
					}
				}
				item.Selected = true;
				item.Parent.Refresh();
			}
			/// <summary>
			/// Turns the row's editors white-on-dark-blue when selected and back to black-on-white
			/// otherwise. This matches the list's SelectionColor and SelectedTextColor.
			/// </summary>
			public void SetFocus(bool focus)
			{
				if (focus)
				{
					comboBoxTelegram.ForeColor = System.Drawing.Color.White;
					comboBoxTelegram.BackColor = System.Drawing.Color.DarkBlue;

					comboBoxChannel.ForeColor = System.Drawing.Color.White;
					comboBoxChannel.BackColor = System.Drawing.Color.DarkBlue;

					comboBoxPortSelection.ForeColor = System.Drawing.Color.White;
					comboBoxPortSelection.BackColor = System.Drawing.Color.DarkBlue;

					textBoxTalkerId.ForeColor = System.Drawing.Color.White;
					textBoxTalkerId.BackColor = System.Drawing.Color.DarkBlue;
				}
				else
				{
					comboBoxTelegram.ForeColor = System.Drawing.Color.Black;
					comboBoxTelegram.BackColor = System.Drawing.Color.White;

					comboBoxChannel.ForeColor = System.Drawing.Color.Black;
					comboBoxChannel.BackColor = System.Drawing.Color.White;

					comboBoxPortSelection.ForeColor = System.Drawing.Color.Black;
					comboBoxPortSelection.BackColor = System.Drawing.Color.White;

					textBoxTalkerId.ForeColor = System.Drawing.Color.Black;
					textBoxTalkerId.BackColor = System.Drawing.Color.White;
				}
			}

			/// <summary>
			/// Raised by the list item when its state changes. This keeps the editor colours in
			/// step with item.Selected.
			/// </summary>
			private void item_ChangedEvent(object source, ChangedEventArgs e)
			{
				SetFocus(item.Selected);
			}

			private void buttonSetup_Click(object sender, System.EventArgs e)
			{
				ActivateInfo();
				string output = "SounderOutputManager/DepthOutput/" + item.Text + "/";
				// selPort is set only when the "Port" parameter for this row is routed in through
				// LineOutputParameterChanged. A row without it, or without a stored port, has no
				// port and passes "None".
				owner.PortSetupForm(selPort != null && selPort.GetValue() != null ? selPort.GetValue() : "None", output);
			}

			/// <summary>
			/// Writes the chosen telegram name back and allows a talker ID only for three-character
			/// names.
			/// </summary>
			private void comboBoxTelegram_SelectedIndexChanged(object sender, System.EventArgs e)
			{
				if( selTelegram != null )
				{
					selTelegram.SetValue((string)comboBoxTelegram.SelectedItem);
					textBoxTalkerId.Enabled = (selTelegram.GetValue().Length == 3);
				}
				this.owner.NotifyConfigurationChanged(this);
			}

			/// <summary>
			/// Only complete two-character IDs are stored and enable Apply. Shorter or longer
			/// intermediate text is left unstored.
			/// </summary>
			private void textBoxTalkerId_TextChanged(object sender, System.EventArgs e)
			{
				if(textBoxTalkerId.Text.Length == 2)
				{
					if( selTalkerId != null )
					{
						selTalkerId.SetValue(textBoxTalkerId.Text);
					}
					this.owner.NotifyConfigurationChanged(this);
				}
			}

			/// <summary>
			/// On leaving the box with anything but two characters, e.g. "S", the stored value is
			/// shown again, so the box never keeps text that was not saved.
			/// </summary>
			private void textBoxTalkerId_LostFocus(object sender, System.EventArgs e)
			{
				if( textBoxTalkerId.Text.Length != 2 &&  selTalkerId != null)
				{
					textBoxTalkerId.Text = selTalkerId.GetValue();
				}
			}

			/// <summary>
			/// Rebuilds the channel list with "None" first. A null list leaves the combo as it is.
			/// The stored channel is selected again only when it is longer than five characters.
			/// FindString matches by prefix and returns -1 when nothing matches, which clears the
			/// selection.
			/// </summary>
			public void ChannelsChanged(string[] newChannelList)
			{
				try
				{
					this.channelList = newChannelList;
					if( this.channelList != null)
					{
						comboBoxChannel.Items.Clear();
						comboBoxChannel.Items.Add("None");
						foreach (string st1 in this.channelList)
							comboBoxChannel.Items.Add(st1);
					}
					if( this.selChannel != null)
					{
						string selectedChannel = this.selChannel.GetValue();
						if (selectedChannel != null && selectedChannel.Length > 5)
						{
							comboBoxChannel.SelectedIndex = comboBoxChannel.FindString(selectedChannel);
						}
					}
				}
				catch(System.Exception e)
				{
				    MsgLog.LogDebugMessage("SounderSerialOutput failed to read channel. " + e.Message);
				}
			}

			/// <summary>
			/// The port list replaces the combo contents only when it is non-null, so a row made
			/// before ports arrive keeps just "None".
			/// </summary>
			public void AvailablePortsChanged(string[] newPortList)
			{
				this.availablePortsList = newPortList;
				if (this.availablePortsList != null)
				{
					comboBoxPortSelection.Items.Clear();
					comboBoxPortSelection.Items.Add("None");
					foreach (string st1 in this.availablePortsList)
						comboBoxPortSelection.Items.Add(st1);
					// The rebuild clears the selection, so the stored port is selected again.
					if (selPort != null)
						LineOutputParameterChanged(selPort);
				}
			}

			/// <summary>
			/// Same rebuild as the port list, with "None" first, for the telegram combo.
			/// </summary>
			public void SupportedTelegrams(string[] telegramList)
			{
				if (telegramList != null)
				{
					comboBoxTelegram.Items.Clear();
					comboBoxTelegram.Items.Add("None");
					foreach (string st1 in telegramList)
						comboBoxTelegram.Items.Add(st1);
					// The rebuild clears the selection, so the stored telegram is selected again.
					if (selTelegram != null)
						LineOutputParameterChanged(selTelegram);
				}
			}

			/// <summary>
			/// Ignores parameters of other rows. For the three combos it remembers the parameter
			/// and selects its value. An unknown value falls back to index 0, "None". When the list
			/// holds only "None", the combo is left alone. A changed selection raises
			/// SelectedIndexChanged, which writes the value back and enables Apply.
			/// </summary>
			public void LineOutputParameterChanged(LineOutputParameter lop)
			{
				try
				{
					if( lop.OutputNo != item.Text)
						return;
					if( lop.parameterName == "Port")
					{
						selPort = lop;
						ComboBox cb = (ComboBox)(item.SubItems[0].Control);

						int pos = cb.FindString(lop.GetValue());
						if (cb.Items.Count > 1)   // Default index must be kept
						{
							if( pos == -1) 
								pos = 0;
							cb.SelectedIndex = pos;
						}
						return;
					}
					if( lop.parameterName == "ChannelID")
					{
						selChannel = lop;
						ComboBox cb = (ComboBox)(item.SubItems[4].Control);
						int pos = cb.FindString(lop.GetValue());
						if (cb.Items.Count > 1)   // Default index must be kept
						{
							if( pos == -1) 
								pos = 0;
							cb.SelectedIndex = pos;
						}
						return;
					}
					if( lop.parameterName == "DepthTelegramFormat")
					{
						selTelegram = lop;
						int pos = comboBoxTelegram.FindString(lop.GetValue());
						if (comboBoxTelegram.Items.Count > 1)   // Default index must be kept
						{
							if( pos == -1) 
								pos = 0;
							comboBoxTelegram.SelectedIndex = pos;
						}
						return;
					}
					if( lop.parameterName == "TalkerID")
					{
						// Setting Text raises TextChanged, so a stored two-character ID is written
						// back and enables Apply.
						selTalkerId = lop;
						textBoxTalkerId.Text = selTalkerId.GetValue();
						return;
					}
				}
				catch(System.Exception e)
				{
					MsgLog.LogDebugMessage("SounderSerialOutput failed to update current data. " + e.Message);
				}
			}

			/// <summary>
			/// Stores the chosen channel text, including "None", in the ChannelID parameter.
			/// </summary>
			private void comboBoxChannel_SelectedIndexChanged(object sender, System.EventArgs e)
			{
				if( selChannel != null )
				{
					selChannel.SetValue((string)comboBoxChannel.SelectedItem);
				}
				this.owner.NotifyConfigurationChanged(this);
			}
		}
		public SerialOutputForm2()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Help page shown by the base form's help button.
			HelpId = "xxx_depth_output.html";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources;
			GLColumn glColumn1;
			GLColumn glColumn2;
			GLColumn glColumn3;
			GLColumn glColumn4;
			GLColumn glColumn5;
			resources = new System.ComponentModel.ComponentResourceManager(typeof(SerialOutputForm2));
			glColumn1 = new GlacialComponents.Controls.GLColumn();
			glColumn2 = new GlacialComponents.Controls.GLColumn();
			glColumn3 = new GlacialComponents.Controls.GLColumn();
			glColumn4 = new GlacialComponents.Controls.GLColumn();
			glColumn5 = new GlacialComponents.Controls.GLColumn();
			this.glacialList1 = new GlacialComponents.Controls.GlacialList();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ButtonHelp
			// 
			resources.ApplyResources(this.ButtonHelp, "ButtonHelp");
			// 
			// ButtonCancel
			// 
			resources.ApplyResources(this.ButtonCancel, "ButtonCancel");
			// 
			// ButtonApply
			// 
			resources.ApplyResources(this.ButtonApply, "ButtonApply");
			// 
			// ButtonOk
			// 
			resources.ApplyResources(this.ButtonOk, "ButtonOk");
			// 
			// glacialList1
			// 
			this.glacialList1.AllowColumnResize = true;
			this.glacialList1.AllowMultiselect = false;
			this.glacialList1.AlternateBackground = System.Drawing.Color.DarkGreen;
			this.glacialList1.AlternatingColors = false;
			resources.ApplyResources(this.glacialList1, "glacialList1");
			this.glacialList1.AutoHeight = false;
			this.glacialList1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			glColumn1.ActiveControlItems = ((System.Collections.ArrayList)(resources.GetObject("glColumn1.ActiveControlItems")));
			glColumn1.CheckBoxes = false;
			glColumn1.ImageIndex = -1;
			glColumn1.LastSortState = GlacialComponents.Controls.ColumnSortState.SortedDown;
			glColumn1.Name = "Column1";
			glColumn1.Parent = this.glacialList1;
			glColumn1.Text = "Port";
			glColumn1.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
			glColumn1.Width = 100;
			glColumn2.ActiveControlItems = ((System.Collections.ArrayList)(resources.GetObject("glColumn2.ActiveControlItems")));
			glColumn2.CheckBoxes = false;
			glColumn2.ImageIndex = -1;
			glColumn2.LastSortState = GlacialComponents.Controls.ColumnSortState.SortedDown;
			glColumn2.Name = "Column1x";
			glColumn2.Parent = this.glacialList1;
			glColumn2.Text = "";
			glColumn2.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
			glColumn2.Width = 50;
			glColumn3.ActiveControlItems = ((System.Collections.ArrayList)(resources.GetObject("glColumn3.ActiveControlItems")));
			glColumn3.CheckBoxes = false;
			glColumn3.ImageIndex = -1;
			glColumn3.LastSortState = GlacialComponents.Controls.ColumnSortState.SortedDown;
			glColumn3.Name = "Column2";
			glColumn3.Parent = this.glacialList1;
			glColumn3.Text = "Telegram";
			glColumn3.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
			glColumn3.Width = 120;
			glColumn4.ActiveControlItems = ((System.Collections.ArrayList)(resources.GetObject("glColumn4.ActiveControlItems")));
			glColumn4.CheckBoxes = false;
			glColumn4.ImageIndex = -1;
			glColumn4.LastSortState = GlacialComponents.Controls.ColumnSortState.SortedDown;
			glColumn4.Name = "Column3";
			glColumn4.Parent = this.glacialList1;
			glColumn4.Text = "Talker ID";
			glColumn4.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
			glColumn4.Width = 60;
			glColumn5.ActiveControlItems = ((System.Collections.ArrayList)(resources.GetObject("glColumn5.ActiveControlItems")));
			glColumn5.CheckBoxes = false;
			glColumn5.ImageIndex = -1;
			glColumn5.LastSortState = GlacialComponents.Controls.ColumnSortState.SortedDown;
			glColumn5.Name = "Column4";
			glColumn5.Parent = this.glacialList1;
			glColumn5.Text = "Channel";
			glColumn5.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
			glColumn5.Width = 160;
			this.glacialList1.Columns.AddRange(new GlacialComponents.Controls.GLColumn[] {
            glColumn1,
            glColumn2,
            glColumn3,
            glColumn4,
            glColumn5});
			this.glacialList1.FocusedItem = null;
			this.glacialList1.FullRowSelect = true;
			this.glacialList1.GridColor = System.Drawing.Color.Gray;
			this.glacialList1.GridLines = GlacialComponents.Controls.GLGridLines.gridBoth;
			this.glacialList1.GridLineStyle = GlacialComponents.Controls.GLGridLineStyles.gridSolid;
			this.glacialList1.GridTypes = GlacialComponents.Controls.GLGridTypes.gridNormal;
			this.glacialList1.HeaderHeight = 22;
			this.glacialList1.HeaderStyle = GlacialComponents.Controls.GLHeaderStyles.hsStandard;
			this.glacialList1.HeaderVisible = true;
			this.glacialList1.HeaderWordWrap = false;
			this.glacialList1.HotColumnIndex = -1;
			this.glacialList1.HotColumnTracking = false;
			this.glacialList1.HotItemIndex = -1;
			this.glacialList1.HotItemTracking = false;
			this.glacialList1.HotTrackingColor = System.Drawing.Color.LightGray;
			this.glacialList1.ImageList = null;
			this.glacialList1.ItemHeight = 22;
			this.glacialList1.ItemWordWrap = false;
			this.glacialList1.MaxHeight = 17;
			this.glacialList1.Name = "glacialList1";
			this.glacialList1.Selectable = true;
			this.glacialList1.SelectedTextColor = System.Drawing.Color.White;
			this.glacialList1.SelectionColor = System.Drawing.Color.DarkBlue;
			this.glacialList1.ShowBorder = true;
			this.glacialList1.ShowFocusRect = false;
			this.glacialList1.SortIndex = 0;
			this.glacialList1.Sorting = false;
			this.glacialList1.SuperFlatHeaderColor = System.Drawing.Color.White;
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonRemove
			// 
			resources.ApplyResources(this.buttonRemove, "buttonRemove");
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.glacialList1);
			this.Name = "SerialOutputForm2";
			this.Controls.SetChildIndex(this.ButtonHelp, 0);
			this.Controls.SetChildIndex(this.ButtonCancel, 0);
			this.Controls.SetChildIndex(this.ButtonApply, 0);
			this.Controls.SetChildIndex(this.ButtonOk, 0);
			this.Controls.SetChildIndex(this.glacialList1, 0);
			this.Controls.SetChildIndex(this.buttonAdd, 0);
			this.Controls.SetChildIndex(this.buttonRemove, 0);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The four shared parameters go into paramSet, and their change events feed the lists
		/// every row draws from. Apply is disabled after the first poll so that the form opens with
		/// nothing to apply.
		/// </summary>
		protected override void AcquireServices(ServiceLocator loc, object[] parameters)
		{
			try
			{
				// The line output set exists before LineOutputs arrives, so Add, OK and Apply have a
				// set to use when the list is empty or never arrives.
				paramSetLineOutputData = new Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxySet(ParameterServer);
				// The failure handler only logs, so if setup fails partway, later handlers can
				// find paramSet null.
				paramSet = new Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxySet(ParameterServer);
				paramSet.Add(supportedTelegrams.Initialize("SounderOutputManager/DepthOutput/SupportedTelegrams"));
				paramSet.Add(channels.Initialize("TransceiverMgr/Channels"));
				paramSet.Add(availablePorts.Initialize("SensorIOControl/HWPortManager/AvailablePorts"));
				paramSet.Add(lineOutputs.Initialize("SounderOutputManager/DepthOutput/LineOutputs"));

				paramSet.StateChanged += new ParameterProxySet.StateChangeEventHandler(this.ParameterSetStateChanged);
				availablePorts.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(this.AvailablePortsChanged);
				channels.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(this.ChannelsChanged);
				lineOutputs.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(this.AvailableLineOutputs);
				supportedTelegrams.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(this.SupportedTelegramsReceived);
				paramSet.PollValues(serverApplicationPrefix);
				ButtonApply.Enabled = false;
			}
			catch (System.Exception e)
			{
				MsgLog.LogDebugMessage("SounderSerialOutput failed to get current data. " + e.Message);
			}
		}
		/// <summary>
		/// Stops both parameter sets. The line output set may have been replaced several times, and
		/// only the current one is stopped here.
		/// </summary>
		protected override void ReleaseServices()
		{
			paramSet.Terminate();
			paramSetLineOutputData.Terminate();
		}

		/// <summary>
		/// Commits the shared parameters, including LineOutputs, and then every row parameter. The
		/// result is always false.
		/// </summary>
		protected override bool AcceptChanges()
		{
			paramSet.AcceptChanges();
			paramSetLineOutputData.AcceptChanges();
			return false;
		}

		/// <summary>
		/// The channel value arrives as a string array and is not split. A value of another type
		/// throws in the cast and is only logged.
		/// </summary>
		public void ChannelsChanged(object sender, ParameterProxy.ValueChangeEventArgs args)
		{
			try
			{
				this.availableChannelList = (string[])args.parameterValue;

				foreach (OutputSetupInfo os in transmitObjects)
				{
					os.ChannelsChanged(this.availableChannelList);
				}
			}
			catch(System.Exception e)
			{
				MsgLog.LogDebugMessage("SounderSerialOutput failed to read channels. " + e.Message);
			}
		}

		/// <summary>
		/// Rebuilds every row from the ';'-separated LineOutputs value, e.g. "00;01" gives rows 00
		/// and 01. Each row gets four parameters named
		/// SounderOutputManager/DepthOutput/&lt;row&gt;/&lt;field&gt;. Null, removed or empty
		/// values leave the current rows alone.
		/// </summary>
		public void AvailableLineOutputs(object sender, ParameterProxy.ValueChangeEventArgs args)
		{
			if (args.parameterValue == null)
			{
				return;
			}
			if (args.changeType == ParameterProxy.ChangeType.remove)
			{
				// The set made in AcquireServices is kept, so buttonAdd has a set to add to.
				if( paramSetLineOutputData == null)
				{
					paramSetLineOutputData = new Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxySet(ParameterServer);
				}
				return;
			}
			if(args.parameterValue.ToString().Length == 0)
			{
				return;
			}			
			string[] list = args.parameterValue.ToString().Split(';');
			if ((list != null) && (list.Length > 0))
			{
				if( paramSetLineOutputData == null)
				{
					paramSetLineOutputData = new Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxySet(ParameterServer);					
				}
				else
				{
					// The previous set is terminated before it is replaced, and its rows are
					// dropped. Only the new set receives parameter changes.
					paramSetLineOutputData.Terminate();
					paramSetLineOutputData = null;
					paramSetLineOutputData = new Lornevia.CommonAndInterfaces.Utility.Parameter.User.ParameterProxySet(ParameterServer);
					glacialList1.Items.Clear();
					transmitObjects.Clear();
				}
				foreach (string st in list)
				{
					GLItem item = glacialList1.Items.Add(st);
					// The new row is first filled with whatever lists are already cached, since
					// those lists may have arrived before LineOutputs.
					OutputSetupInfo os = new OutputSetupInfo(item, this, 1);
					this.transmitObjects.Add(os);
					os.SupportedTelegrams(this.supportedTelegramList);
					os.ChannelsChanged(this.availableChannelList);
					os.AvailablePortsChanged(this.availablePortsList);

					LineOutputParameter paramLop = new LineOutputParameter();
					paramLop.OutputNo = st;
					paramLop.parameterName = "Port";
					paramSetLineOutputData.Add(paramLop.Initialize("SounderOutputManager/DepthOutput/" + st + "/Port"));
						
					paramLop = new LineOutputParameter();
					paramLop.OutputNo = st;
					paramLop.parameterName = "ChannelID";
					paramSetLineOutputData.Add(paramLop.Initialize("SounderOutputManager/DepthOutput/" + st + "/ChannelID"));
						
					paramLop = new LineOutputParameter();
					paramLop.OutputNo = st;
					paramLop.parameterName = "DepthTelegramFormat";
					paramSetLineOutputData.Add(paramLop.Initialize("SounderOutputManager/DepthOutput/" + st + "/DepthTelegramFormat"));

					paramLop = new LineOutputParameter();
					paramLop.OutputNo = st;
					paramLop.parameterName = "TalkerID";
					paramSetLineOutputData.Add(paramLop.Initialize("SounderOutputManager/DepthOutput/" + st + "/" + paramLop.parameterName));
				}

				// The handler is hooked and polling starts only after all rows' parameters are
				// added, so the first values reach rows that already exist.
				paramSetLineOutputData.ParameterChanged += new ParameterProxySet.ParameterChangeEventHandler(this.LineOutputParameterChanged);
				paramSetLineOutputData.PollValues(serverApplicationPrefix);
			}
		}
		
		public void SupportedTelegramsReceived(object sender, ParameterProxy.ValueChangeEventArgs args)
		{
			if (args.parameterValue == null)
				return;
			// Telegrams are ';'-separated, unlike ports, which are ','-separated.
			this.supportedTelegramList = args.parameterValue.ToString().Split(';');
			foreach (OutputSetupInfo os in transmitObjects)
			{
				os.SupportedTelegrams(this.supportedTelegramList);
			}
		}

		/// <summary>
		/// Ports arrive as one comma-separated string, e.g. "Serial1,Lan1" gives two entries after
		/// "None".
		/// </summary>
		public void AvailablePortsChanged(object sender, ParameterProxy.ValueChangeEventArgs args)
		{
			if (args.parameterValue == null)
				return;
			this.availablePortsList = args.parameterValue.ToString().Split(',');
			foreach (OutputSetupInfo os in transmitObjects)
			{
				os.AvailablePortsChanged(this.availablePortsList);
			}
		}

		/// <summary>
		/// Apply follows only the state of paramSet. Row parameter edits turn it on through
		/// NotifyConfigurationChanged instead.
		/// </summary>
		private void ParameterSetStateChanged(object sender, System.EventArgs e)
		{
			this.ButtonApply.Enabled = this.paramSet.HasChanges();
		}

		/// <summary>
		/// Runs whenever any parameter in the set changes. Until the whole set is valid, nothing is
		/// shown. After that, every parameter is offered to every row, and each row keeps only its
		/// own.
		/// </summary>
		public void LineOutputParameterChanged(object sender, ParameterProxySet.ParameterChangeEventArgs args)
		{
			if (paramSetLineOutputData.IsValid())
			{
				foreach (LineOutputParameter lop in paramSetLineOutputData.Parameters)
				{
					foreach (OutputSetupInfo os in transmitObjects)
					{
						os.LineOutputParameterChanged(lop);
					}
				}
			}
		}

		private void NotifyConfigurationChanged(OutputSetupInfo setup)
		{
			this.ButtonApply.Enabled = true;
		}
		
		/// <summary>
		/// Chooses the dialog by the port name's prefix: "Serial..." opens serial setup, "Lan..."
		/// opens LAN setup with the row's output path. Anything else, including "None", only shows
		/// a message.
		/// </summary>
		private void PortSetupForm(string sPort, string output)
		{
			if (sPort.StartsWith("Serial"))
			{
				SerialPortSetupForm portSetup = new SerialPortSetupForm(sPort, serverApplicationPrefix, Integrator);

				portSetup.ShowDialog();
			}
			else if (sPort.StartsWith("Lan"))
			{
				LanPortSetupForm portSetup = new LanPortSetupForm(sPort, serverApplicationPrefix, Integrator, false, true, output);

				portSetup.ShowDialog();
			}
			else
			{
				MessageBox.Show("Invalid Port", sPort);
			}
		}

		/// <summary>
		/// Returns the lowest two-digit number not yet used as a row text. For example, with rows
		/// "00", "01" and "03" the loop tries 00 and 01 and returns "02".
		/// </summary>
		private string newId()
		{
			bool dubletId = true;
			int i;
			i = 0;
			while (dubletId)
			{
				string id = i.ToString("D02");
				dubletId = false;
				foreach (GLItem item in glacialList1.Items)
				{
					if (id == item.Text)
					{
						dubletId = true;
					}
				}
				if (!dubletId)
				{
					return id;
				}
				i++;
			}
			return "newId";
		}
		/// <summary>
		/// Adds a row with a fresh id and appends the id to LineOutputs. Each of the four new
		/// parameters is handed to the row before Initialize, so the row binds to it at once. The
		/// talker ID defaults to "SD".
		/// </summary>
		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			GLItem item;
			string id = newId();
			item            = glacialList1.Items.Add(id);
			OutputSetupInfo os = new OutputSetupInfo(item, this, 1);
			this.transmitObjects.Add(os);
			os.SupportedTelegrams(this.supportedTelegramList);
			os.ChannelsChanged(this.availableChannelList);
			os.AvailablePortsChanged(this.availablePortsList);

			// The leading separator is trimmed for the first row: an empty list gives ";00", which
			// becomes "00".
			string st = lineOutputs.GetValue();
			st = st + ";" + id;
			st = st.TrimStart(';');
			lineOutputs.SetValue(st);

			LineOutputParameter paramLop = new LineOutputParameter();
			paramLop.OutputNo = id;
			paramLop.parameterName = "Port";
			paramLop.DataSource = serverApplicationPrefix;
			os.LineOutputParameterChanged(paramLop);
			paramSetLineOutputData.Add(paramLop.Initialize("SounderOutputManager/DepthOutput/" + id + "/Port"));
						
			paramLop = new LineOutputParameter();
			paramLop.OutputNo = id;
			paramLop.parameterName = "ChannelID";
			paramLop.DataSource = serverApplicationPrefix;
			os.LineOutputParameterChanged(paramLop);
			paramSetLineOutputData.Add(paramLop.Initialize("SounderOutputManager/DepthOutput/" + id + "/ChannelID"));
						
			paramLop = new LineOutputParameter();
			paramLop.OutputNo = id;
			paramLop.parameterName = "DepthTelegramFormat";
			paramLop.DataSource = serverApplicationPrefix;
			os.LineOutputParameterChanged(paramLop);
			paramSetLineOutputData.Add(paramLop.Initialize("SounderOutputManager/DepthOutput/" + id + "/DepthTelegramFormat"));

			paramLop = new LineOutputParameter();
			paramLop.OutputNo = id;
			paramLop.parameterName = "TalkerID";
			paramLop.DataSource = serverApplicationPrefix;
			paramLop.SetValue("SD");
			os.LineOutputParameterChanged(paramLop);
			paramSetLineOutputData.Add(paramLop.Initialize("SounderOutputManager/DepthOutput/" + id + "/" + paramLop.parameterName));

			// Commits paramSet at once, so the grown LineOutputs value is sent without waiting for
			// OK or Apply.
			this.paramSet.AcceptChanges();
		}

		/// <summary>
		/// Removes the first selected row. Its parameters are gathered first and removed
		/// afterwards, because removing them while looping over Parameters would change the
		/// collection during the loop. The row id is then cut out of LineOutputs.
		/// </summary>
		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			try
			{
				int selectedCount = this.glacialList1.Items.SelectedItems.Count;
				if (selectedCount < 1)
				{
					return;
				}
				GLItem item = (GLItem)this.glacialList1.Items.SelectedItems[0];
				this.transmitObjects.Remove(item.UserObject);
				string nr = item.Text;

				ArrayList alLop = new ArrayList();
				foreach (LineOutputParameter lop in paramSetLineOutputData.Parameters)
				{
					if (lop.OutputNo == nr)
					{
						alLop.Add(lop);
					}
				}
				foreach (LineOutputParameter lop in alLop)
				{
					paramSetLineOutputData.Parameters.Remove(lop);
				}
				alLop.Clear();
				alLop = null;
				string st = "";
				// For example, removing "01" from "00;01;02" builds "00;02;", and the trailing
				// separator is trimmed to give "00;02".
				string[] list = lineOutputs.GetValue().Split(';');
				foreach (string ss in list)
				{
					if (ss != nr)
					{
						st = st + ss + ";";
					}
				}
				st = st.TrimEnd(';');
				lineOutputs.SetValue(st);
				this.glacialList1.Items.Remove(item);
			}
			catch(System.Exception ex)
			{
				MsgLog.LogDebugMessage("SounderSerialOutput failed to remove channels. " + ex.Message);
			}
		}
	}
}
