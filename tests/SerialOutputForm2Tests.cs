/*
 * Drives the depth output dialog, which lists one GlacialList row per line output id under
 * DepthOutput. Column 0 holds the port combo, column 1 the port setup button, column 2 the
 * telegram format combo, column 3 the talker id and column 4 a further combo. The tests change
 * cells, add and remove rows, and feed new lists in through the form's change handlers as if they
 * came from the parameter server. They then check what OK and Apply store, including the
 * LineOutputs list of ids, and which dialog the setup button opens for each port name.
 */
using System.Reflection;
using System.Windows.Forms;
using GlacialComponents.Controls;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using Lornevia.DataOutputManagement.Output;
using Lornevia.SensorIoManagement.PortSetup;
using Xunit;

namespace DataOutputManagement.Tests
{
	public class SerialOutputForm2Tests : Dialogs
	{
		private const string Depth = "Local/SounderOutputManager/DepthOutput/";

		/// <summary>
		/// Rows come straight from the list's items, in the order the form added them.
		/// </summary>
		private static GLItem Row(Form form, int index)
		{
			return Field<GlacialList>(form, "glacialList1").Items[index];
		}

		/// <summary>
		/// Returns the control in that cell, or null if the form put none there.
		/// </summary>
		private static Control Cell(Form form, int row, int column)
		{
			return Row(form, row).SubItems[column].Control;
		}

		/// <summary>
		/// Builds the event args the change handlers take, with only parameterValue set.
		/// </summary>
		private static ParameterProxy.ValueChangeEventArgs Arrived(string value)
		{
			return new ParameterProxy.ValueChangeEventArgs { parameterValue = value };
		}

		[Fact]
		public void ShowsARowPerOutputAndOkStoresTheChanges()
		{
			SerialOutputForm2 form = Open<SerialOutputForm2>();
			Assert.Equal(2, Field<GlacialList>(form, "glacialList1").Items.Count);
			Assert.Equal("Serial1", ((ComboBox)Cell(form, 0, 0)).SelectedItem);
			Assert.Equal("DBT", ((ComboBox)Cell(form, 0, 2)).SelectedItem);
			Assert.Equal("SD", Cell(form, 0, 3).Text);
			Assert.Equal("GPT 38 kHz 0090720346b5 1 ES38B", ((ComboBox)Cell(form, 0, 4)).SelectedItem);
			Assert.Equal("Lan1", ((ComboBox)Cell(form, 1, 0)).SelectedItem);
			// Row 1, on Lan1, has its talker id box disabled, while row 0 on Serial1 shows SD.
			Assert.False(Cell(form, 1, 3).Enabled);
			Button apply = Field<Button>(form, "ButtonApply");
			Assert.False(apply.Enabled);
			// Opening the form writes nothing.
			Assert.Equal("", Output());

			((ComboBox)Cell(form, 1, 0)).SelectedItem = "Serial2";
			((ComboBox)Cell(form, 1, 2)).SelectedItem = "DBS";
			Assert.True(apply.Enabled);
			Click(form, "ButtonHelp");
			Click(form, "ButtonOk");

			Assert.Equal("Serial2", Value(Depth + "01/Port"));
			Assert.Equal("DBS", Value(Depth + "01/DepthTelegramFormat"));
			string[] lines = Output().Trim().Split('\n');
			Assert.Equal("help: xxx_depth_output.html", lines[0].Trim());
			// The expected 3 lines are 1 help line plus row 1's new Port and DepthTelegramFormat,
			// so the unchanged row writes nothing.
			Assert.Equal(3, lines.Length);
			Assert.False(form.Visible);
		}

		[Fact]
		public void AddTakesTheLowestFreeIdAndRemoveDropsTheSelectedRow()
		{
			Set(Depth + "LineOutputs", "00;02");
			SerialOutputForm2 form = Open<SerialOutputForm2>();
			// No row is selected yet, so Remove leaves both rows in place.
			Click(form, "buttonRemove");
			Assert.Equal(2, Field<GlacialList>(form, "glacialList1").Items.Count);

			// With ids 00 and 02 taken, Add picks 01, the lowest free id. It appends 01 as the
			// third row and writes 00;02;01 to LineOutputs at once, before Apply.
			Click(form, "buttonAdd");
			Assert.Equal("01", Row(form, 2).Text);
			Assert.Equal("00;02;01", Value(Depth + "LineOutputs"));
			Click(form, "ButtonApply");
			// Apply stores the new row's defaults: talker id SD and port None.
			Assert.Equal("SD", Value(Depth + "01/TalkerID"));
			Assert.Equal("None", Value(Depth + "01/Port"));

			// Once the row for 02 is selected, Remove drops it, and the remaining rows keep their
			// order 00, 01.
			Row(form, 1).Selected = true;
			Click(form, "buttonRemove");
			Assert.Equal(new[] { "00", "01" }, new[] { Row(form, 0).Text, Row(form, 1).Text });
			Click(form, "ButtonOk");
			Assert.Equal("00;01", Value(Depth + "LineOutputs"));
		}

		[Fact]
		public void AddWorksOnAnEmptyList()
		{
			// An empty LineOutputs string gives no rows, and Add then starts at 00.
			Set(Depth + "LineOutputs", "");
			SerialOutputForm2 form = Open<SerialOutputForm2>();
			Click(form, "buttonAdd");
			Assert.Equal("00", Value(Depth + "LineOutputs"));
			Click(form, "ButtonOk");
			Assert.Equal("SD", Value(Depth + "00/TalkerID"));
		}

		[Fact]
		public void ListsThatArriveAgainOrAfterTheRowsReachTheRows()
		{
			// SupportedTelegrams is null at open, so the format combos must be filled when the
			// list arrives later through the handler.
			Set(Depth + "SupportedTelegrams", null);
			SerialOutputForm2 form = Open<SerialOutputForm2>();
			form.SupportedTelegramsReceived(null, Arrived("DBS;DBT;EK500"));
			// Three names arrive but the combo holds four items, and the row keeps its DBT choice.
			Assert.Equal(4, ((ComboBox)Cell(form, 0, 2)).Items.Count);
			Assert.Equal("DBT", ((ComboBox)Cell(form, 0, 2)).SelectedItem);
			// Ports arrive comma-separated, while telegrams and ids use semicolons. Row 0 keeps
			// Serial1.
			form.AvailablePortsChanged(null, Arrived("Serial1,Serial2,Lan1"));
			Assert.Equal("Serial1", ((ComboBox)Cell(form, 0, 0)).SelectedItem);

			// A new id list adds the row for 01, which picks up its stored port Lan1.
			form.AvailableLineOutputs(null, Arrived("00;01"));
			Assert.Equal(2, Field<GlacialList>(form, "glacialList1").Items.Count);
			Assert.Equal("Lan1", ((ComboBox)Cell(form, 1, 0)).SelectedItem);
			Click(form, "ButtonOk");
			Assert.Equal("DBT", Value(Depth + "00/DepthTelegramFormat"));
			Assert.Equal("Lan1", Value(Depth + "01/Port"));
		}

		[Fact]
		public void AddSetupAndOkWorkWithoutLineOutputsAndPorts()
		{
			// With both lists null, Add still gives id 00. The setup button answers with an
			// Invalid Port message, and OK still stores the default talker id.
			Set(Depth + "LineOutputs", null);
			Set("Local/SensorIOControl/HWPortManager/AvailablePorts", null);
			SerialOutputForm2 form = Open<SerialOutputForm2>();
			Click(form, "buttonAdd");
			Assert.Equal("00", Value(Depth + "LineOutputs"));
			Assert.Contains("Invalid Port", WhileModal(() => ((Button)Cell(form, 0, 1)).PerformClick(), shown => MessageText(shown)));
			Click(form, "ButtonOk");
			Assert.Equal("SD", Value(Depth + "00/TalkerID"));
			Assert.False(form.Visible);
		}

		[Fact]
		public void AStoredPortThatIsNotAvailableFallsBackToNone()
		{
			// Serial9 is not an available port, so the row shows None and its setup button is
			// disabled. OK then stores None over Serial9.
			Set(Depth + "00/Port", "Serial9");
			SerialOutputForm2 form = Open<SerialOutputForm2>();
			Assert.Equal("None", ((ComboBox)Cell(form, 0, 0)).SelectedItem);
			Assert.False(Cell(form, 0, 1).Enabled);
			Click(form, "ButtonOk");
			Assert.Equal("None", Value(Depth + "00/Port"));
		}

		[Fact]
		public void SetupOpensThePortsSetupDialog()
		{
			// Serial1 opens the serial setup dialog and Lan1 the LAN one, whose title holds the
			// port name. Com3, though available, gets the Invalid Port message.
			Set("Local/SensorIOControl/HWPortManager/AvailablePorts", "Serial1,Lan1,Com3");
			SerialOutputForm2 form = Open<SerialOutputForm2>();
			Assert.IsType<SerialPortSetupForm>(WhileModal(() => ((Button)Cell(form, 0, 1)).PerformClick(), shown => shown));
			Form lan = WhileModal(() => ((Button)Cell(form, 1, 1)).PerformClick(), shown => shown);
			Assert.IsType<LanPortSetupForm>(lan);
			Assert.Contains("Lan1", lan.Text);
			((ComboBox)Cell(form, 1, 0)).SelectedItem = "Com3";
			Assert.Contains("Invalid Port", WhileModal(() => ((Button)Cell(form, 1, 1)).PerformClick(), shown => MessageText(shown)));
		}

		/// <summary>The texts a message box holds (Mono draws them itself, without a Label).</summary>
		private static string MessageText(Form box)
		{
			string text = box.Text;
			// GetFields returns no private fields declared on base types, so only the box type's
			// own private strings and any inherited protected or internal ones are read. A null
			// field adds just a space. Field order does not matter because the callers only test
			// Contains.
			foreach (FieldInfo field in box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				if (field.FieldType == typeof(string))
					text += " " + field.GetValue(box);
			}
			return text;
		}
	}
}
