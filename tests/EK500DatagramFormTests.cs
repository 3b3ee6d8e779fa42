/*
 * Drives the EK500 datagram dialog through the Dialogs base class. Each test opens the form on the
 * Local source or on a named one, reads or changes its controls by field name, sets stored
 * parameters and checks what the dialog writes back. Stored values reach the controls while the
 * form is open. OK and Apply both write to the EthernetOutput parameters, but Apply leaves the
 * form shown, and Cancel writes nothing. The last test covers the range and echo trace buttons,
 * and checks that an unknown parameter name gives a non-zero result.
 */
using System.Windows.Forms;
using Lornevia.DataOutputManagement.Output;
using Xunit;

namespace DataOutputManagement.Tests
{
	public class EK500DatagramFormTests : Dialogs
	{
		private const string Ethernet = "Local/SounderOutputManager/EthernetOutput/";

		[Fact]
		public void ShowsTheStoredValuesAndOkStoresAllFourteen()
		{
			EK500DatagramForm form = Open<EK500DatagramForm>();
			Assert.True(Field<CheckBox>(form, "checkBoxDepth").Checked);
			Assert.False(Field<CheckBox>(form, "checkBoxParameter").Checked);
			Assert.True(Field<CheckBox>(form, "checkBoxSampleDataSv").Checked);
			Assert.Equal(300m, Field<NumericUpDown>(form, "numericUpDownEchogramSurfaceValues").Value);
			Assert.Equal(100m, Field<NumericUpDown>(form, "numericUpDownEchogramBottomValues").Value);
			Assert.True(Field<RadioButton>(form, "radioButtonTVGSv").Checked);

			// Setting the stored flag while the form is open must tick the box at once, so the
			// form follows later changes and not only the values it read when it opened.
			Set(Ethernet + "SaveParameterDatagram", true);
			Assert.True(Field<CheckBox>(form, "checkBoxParameter").Checked);
			Field<CheckBox>(form, "checkBoxDepth").Checked = false;
			// The result of this Output() call is dropped. The line count below holds only if this
			// call emptied what came before.
			Output();
			Click(form, "buttonHelp");
			Click(form, "OK");

			// Trim drops the final newline, so Split makes no empty last part. The expected 15
			// lines are 1 help line plus the 14 stored values.
			string[] lines = Output().Trim().Split('\n');
			Assert.Equal("help: xxx_ek500_datagram.html", lines[0].Trim());
			Assert.Equal(15, lines.Length);
			Assert.Equal(false, Value(Ethernet + "SaveDepthDatagram"));
			Assert.Equal(true, Value(Ethernet + "SaveParameterDatagram"));
			Assert.Equal(300, Value(Ethernet + "EchogramSurfaceCount"));
			Assert.Equal("Sv", Value(Ethernet + "EchogramTVGType"));
			Assert.False(form.Visible);
		}

		[Fact]
		public void TvgTypeGoesBothWaysAndAnUnknownOneLeavesTheSelection()
		{
			EK500DatagramForm form = Open<EK500DatagramForm>();
			Set(Ethernet + "EchogramTVGType", "Sp");
			Assert.True(Field<RadioButton>(form, "radioButtonTVGSp").Checked);
			// An unknown TVG name leaves the radio buttons as they were, so Sp stays checked.
			Set(Ethernet + "EchogramTVGType", "20logR");
			Assert.True(Field<RadioButton>(form, "radioButtonTVGSp").Checked);

			Field<RadioButton>(form, "radioButtonTVGPr").Checked = true;
			Click(form, "buttonApply");
			Assert.Equal("Pr", Value(Ethernet + "EchogramTVGType"));
			// Unlike OK, Apply leaves the form shown.
			Assert.True(form.Visible);
		}

		[Fact]
		public void AnotherSourceAndCancel()
		{
			Set("Other/SounderOutputManager/EthernetOutput/EchogramBottomCount", 42);
			// The form is built by hand so that NotifyActiveSourceChanged runs before Initialize
			// and Show. The bottom count it shows is then the 42 stored under the Other prefix.
			EK500DatagramForm form = new EK500DatagramForm();
			form.NotifyActiveSourceChanged("Other");
			form.Initialize(new object[] { Integrator });
			form.Show();
			Assert.Equal(42m, Field<NumericUpDown>(form, "numericUpDownEchogramBottomValues").Value);
			Click(form, "buttonApply");
			Assert.Contains("Other/SounderOutputManager/EthernetOutput/EchogramBottomCount = 42", Output());
			// Output was emptied by the read above, and Cancel adds nothing, so the text read next
			// is empty.
			Click(form, "Cancel");
			Assert.Equal("", Output());
		}

		[Fact]
		public void RangeButtonsAnswerTheEchogramTypeAndOtherNamesGoToTheProvider()
		{
			EK500DatagramForm form = Open<EK500DatagramForm>();
			// Tab page 1 is shown before the range buttons are clicked, and page 0 before the echo
			// trace button, so each button is on the shown page when it is clicked.
			Field<TabControl>(form, "tabControlEK500Datagram").SelectedIndex = 1;
			Click(form, "buttonBottomRange");
			Assert.Equal(1, form.GetParameter("EchogramType"));
			Click(form, "buttonSurfaceRange");
			Assert.Equal(0, form.GetParameter("EchogramType"));
			Field<TabControl>(form, "tabControlEK500Datagram").SelectedIndex = 0;
			Click(form, "buttonEchoTraceSetup");
			// Each of the three clicks adds one newline-ended error line. Three lines split into
			// four parts, so Length - 1 gives 3.
			Assert.Equal(3, Errors().Split('\n').Length - 1);
			Assert.Contains("EK500Datagram form fails: Unmanaged activation is not supported", Errors());

			object value;
			int result;
			// Names other than EchogramType are looked up in the form's parameter store, where an
			// unknown name gives a non-zero result.
			form.GetParameter_r("Unknown", out value, out result);
			Assert.NotEqual(0, result);
		}
	}
}
