/*
 * Drives the Ethernet output dialog. The tests check the local IP choices, the destination address
 * split over four numeric boxes, the Apply button's enabled state, and what OK and Apply store
 * under EthernetOutput. An applied change is followed by a ReinitializeCommunication request,
 * while OK with nothing changed stores nothing. The window position is read from, and written back
 * to, the structured parameter storage the integrator hands out. The EK500 button opens the
 * datagram dialog on the same source.
 */
using System.Drawing;
using System.Windows.Forms;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;
using Lornevia.DataOutputManagement.Output;
using Xunit;

namespace DataOutputManagement.Tests
{
	public class EthernetOutputFormTests : Dialogs
	{
		private const string Ethernet = "Local/SounderOutputManager/EthernetOutput/";

		[Fact]
		public void ShowsTheSettingsAndApplyStoresThenReinitializes()
		{
			EthernetOutputForm form = Open<EthernetOutputForm>();
			ComboBox localIP = Field<ComboBox>(form, "comboBoxLocalIP");
			// The combo lists both local addresses in that order and starts on the stored one.
			Assert.Equal(new object[] { "127.0.0.1", "127.0.0.2" }, new System.Collections.ArrayList(localIP.Items).ToArray());
			Assert.Equal("127.0.0.1", localIP.SelectedItem);
			Assert.Equal(2m, Field<NumericUpDown>(form, "numericUpDownTargetMask4").Value);
			Assert.Equal(2000m, Field<NumericUpDown>(form, "numericUpDownRemotePort").Value);
			Assert.True(Field<CheckBox>(form, "checkBoxEnableEK500").Checked);
			Button apply = Field<Button>(form, "buttonApply");
			// Apply starts disabled because nothing has changed yet. It turns on after the edits
			// and off again once they are stored.
			Assert.False(apply.Enabled);

			localIP.SelectedIndex = 1;
			Field<ComboBox>(form, "comboBoxCommunicationMode").SelectedIndex = 1;
			NumericUpDown box = Field<NumericUpDown>(form, "numericUpDownTargetMask3");
			box.Focus();
			// Setting the third destination box to 9, with the other boxes at 127, 0 and 2, makes
			// the stored destination 127.0.9.2.
			box.Value = 9;
			Assert.True(apply.Enabled);
			Click(form, "buttonApply");

			Assert.False(apply.Enabled);
			Assert.Equal("127.0.0.2", Value(Ethernet + "LocalIPAddress"));
			Assert.Equal(1, Value(Ethernet + "CommunicationMode"));
			Assert.Equal("127.0.9.2", Value(Ethernet + "DestIPAddress"));
			string output = Output();
			// The reinitialize request is the last line written, after the changed values.
			Assert.EndsWith(Ethernet + "ReinitializeCommunication = 1", output.Trim());
			Click(form, "buttonHelp");
			Assert.Equal("help: xxx_ethernet_output.html", Output().Trim());
		}

		[Fact]
		public void NoChangeStoresNothingAndABadRemoteIPIsIgnored()
		{
			EthernetOutputForm form = Open<EthernetOutputForm>();
			// '127.x.0.3' cannot be read as four numbers, so the boxes keep their earlier 127 and
			// 2.
			Set(Ethernet + "DestIPAddress", "127.x.0.3");
			Assert.Equal(127m, Field<NumericUpDown>(form, "numericUpDownTargetMask1").Value);
			Assert.Equal(2m, Field<NumericUpDown>(form, "numericUpDownTargetMask4").Value);
			Output();
			// Output was emptied just before, so the empty text shows that OK stored nothing.
			// ReinitializeCommunication also stays 0 when nothing changed.
			Click(form, "buttonOK");
			Assert.Equal("", Output());
			Assert.Equal(0, Value(Ethernet + "ReinitializeCommunication"));
		}

		[Fact]
		public void RestoresAndSavesTheWindowPosition()
		{
			// The position is seeded in the storage service before the form is built, so the form
			// opens at 40, 60.
			IStructuredParameterStorage2 state = (IStructuredParameterStorage2)Integrator.GetService(typeof(IStructuredParameterStorage2));
			state.SetValue("Left", 40);
			state.SetValue("Top", 60);
			EthernetOutputForm form = new EthernetOutputForm();
			form.Initialize(new object[] { Integrator });
			// Activate(0) shows the form modally. The callback runs while the form is shown: it
			// records where the form opened and moves it to 90, 70. The form has written that
			// position back by the time the call returns.
			object shownAt = WhileModal(() => form.Activate(0), shown =>
			{
				object location = shown.Location;
				shown.Location = new Point(90, 70);
				return location;
			});
			Assert.Equal(new Point(40, 60), shownAt);
			Assert.Equal(90, state.GetValue("Left"));
			Assert.Equal(70, state.GetValue("Top"));
		}

		[Fact]
		public void Ek500ButtonOpensTheDatagramDialogOnTheSameSource()
		{
			EthernetOutputForm form = new EthernetOutputForm();
			// Naming the Other source before Initialize lets the test check that the dialog the
			// button opens carries the same prefix.
			form.NotifyActiveSourceChanged("Other");
			form.Initialize(new object[] { Integrator });
			form.Show();
			Form dialog = WhileModal(() => Click(form, "buttonEK500Datagram"), opened => opened);
			Assert.IsType<EK500DatagramForm>(dialog);
			Assert.Equal("Other", Field<string>(dialog, "serverApplicationPrefix"));
		}
	}
}
