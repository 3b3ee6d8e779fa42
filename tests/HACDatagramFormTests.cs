/*
 * Drives the HAC datagram dialog, which shows six stored flags under HACOutput and writes them on
 * OK. It locks its setup controls while the storage manager's SaveHAC flag is 1. A flag value that
 * cannot be read leaves its box unchanged, Cancel writes nothing, and the range and echo trace
 * buttons each end in an error report.
 */
using System.Windows.Forms;
using Lornevia.DataOutputManagement.Output;
using Xunit;

namespace DataOutputManagement.Tests
{
	public class HACDatagramFormTests : Dialogs
	{
		private const string Hac = "Local/SounderOutputManager/HACOutput/";
		/// <summary>
		/// These are the seven controls that SaveHAC 1 disables. checkBoxPosition is not among them
		/// and stays enabled.
		/// </summary>
		private static readonly string[] Locked = { "buttonRange", "buttonEchoTraceSetup", "checkBoxSampleDataPower", "checkBoxSampleDataSv", "checkBoxSampleDataSp", "checkBoxSampleDataAngle", "checkBoxEchoTrace" };

		[Fact]
		public void ShowsTheStoredFlagsAndOkStoresTheSix()
		{
			HACDatagramForm form = Open<HACDatagramForm>();
			Assert.True(Field<CheckBox>(form, "checkBoxEchoTrace").Checked);
			Assert.True(Field<CheckBox>(form, "checkBoxPosition").Checked);
			Assert.False(Field<CheckBox>(form, "checkBoxSampleDataAngle").Checked);
			Assert.True(Field<CheckBox>(form, "checkBoxSampleDataSv").Checked);

			Field<CheckBox>(form, "checkBoxSampleDataAngle").Checked = true;
			Click(form, "buttonHelp");
			Click(form, "OK");

			string[] lines = Output().Trim().Split('\n');
			Assert.Equal("help: xxx_HAC_datagram.html", lines[0].Trim());
			// The expected 7 lines are 1 help line plus the six stored flags.
			Assert.Equal(7, lines.Length);
			Assert.Equal(true, Value(Hac + "SaveSampleDataAngleDatagram"));
			Assert.Equal(false, Value(Hac + "SaveSampleDataSpDatagram"));
			Assert.False(form.Visible);
			// After OK, the form still answers 0 for EchogramType.
			Assert.Equal(0, form.GetParameter("EchogramType"));
		}

		[Fact]
		public void SaveHacLocksTheSetupAndAnUnreadableFlagChangesNothing()
		{
			HACDatagramForm form = Open<HACDatagramForm>();
			Assert.All(Locked, name => Assert.True(Field<Control>(form, name).Enabled));
			Set("Local/SounderStorageManager/SaveHAC", 1);
			Assert.All(Locked, name => Assert.False(Field<Control>(form, name).Enabled));
			Assert.True(Field<CheckBox>(form, "checkBoxPosition").Enabled);
			Set("Local/SounderStorageManager/SaveHAC", 0);
			Assert.All(Locked, name => Assert.True(Field<Control>(form, name).Enabled));

			// 'maybe' is not a flag value, so the Position box stays checked as before.
			Set(Hac + "SavePositionTuple", "maybe");
			Assert.True(Field<CheckBox>(form, "checkBoxPosition").Checked);
			Click(form, "Cancel");
			Assert.Equal("", Output());
		}

		[Fact]
		public void SetupButtonsFindTheHacOutput()
		{
			HACDatagramForm form = Open<HACDatagramForm>();
			Click(form, "buttonRange");
			Click(form, "buttonEchoTraceSetup");
			// Two clicks give two newline-ended error lines, so Split gives three parts and Length
			// - 1 gives 2.
			Assert.Equal(2, Errors().Split('\n').Length - 1);
			Assert.Contains("HAC Datagram form fails: Unmanaged activation is not supported", Errors());
		}
	}
}
