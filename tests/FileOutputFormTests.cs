/*
 * Drives the file output dialog. The tests read the raw file prefix, size and HAC limit it shows,
 * change them, and check what OK and Apply write under SounderStorageManager and under the
 * HACOutput parameter of the active source. Sizes are shown in megabytes and stored in bytes, at
 * 1048576 bytes to the megabyte. The dialog follows the recording and HAC flags, later changes to
 * the raw file size and a change of active source. Its datagram buttons open their dialogs with
 * the same source and integrator.
 */
using System.Windows.Forms;
using Lornevia.DataOutputManagement.Output;
using Xunit;

namespace DataOutputManagement.Tests
{
	public class FileOutputFormTests : Dialogs
	{
		private const string Storage = "Local/SounderStorageManager/";
		private const string HacMaxFileSize = "SounderOutputManager/HACOutput/MaxFileSize";

		[Fact]
		public void ShowsTheSettingsAndOkStoresThem()
		{
			FileOutputForm form = Open<FileOutputForm>();
			Assert.Equal("Survey", Field<TextBox>(form, "textBoxFileNamePrefix").Text);
			Assert.Equal("1048576", Field<TextBox>(form, "textBoxFileSize").Text);
			Assert.Equal(50m, Field<NumericUpDown>(form, "numericUpDownHACMaxFileSize").Value);

			Field<NumericUpDown>(form, "numericUpDownRawFileMaxSize").Value = 20;
			Field<NumericUpDown>(form, "numericUpDownHACMaxFileSize").Value = 100;
			Field<CheckBox>(form, "checkBoxSaveRawData").Checked = true;
			Click(form, "buttonHelp");
			Click(form, "OK");

			// The 20 MB shown is stored as 20 * 1048576 = 20971520 bytes, the number the output
			// line also shows.
			Assert.Equal(20 * 1048576, Value(Storage + "RawFileMaxSize"));
			Assert.Equal(12.5, Value(Storage + "RawFileMaxVesselDistance"));
			Assert.Equal(1, Value(Storage + "SaveRawData"));
			// The HAC limit goes under the Local prefix: 100 MB becomes 104857600 bytes.
			Assert.Equal(100 * 1048576, Value("Local/" + HacMaxFileSize));
			string output = Output();
			Assert.Contains("help: xxx_file_output.html", output);
			Assert.Contains(Storage + "RawFileMaxSize = 20971520", output);
			Assert.False(form.Visible);
		}

		[Fact]
		public void ApplyStoresWholeMegabytesAndCancelStoresNothing()
		{
			FileOutputForm form = Open<FileOutputForm>();
			// The stored raw limit shows as 3, and Apply writes it back as 3 * 1048576 = 3145728
			// bytes.
			Assert.Equal(3m, Field<NumericUpDown>(form, "numericUpDownRawFileMaxSize").Value);
			Click(form, "buttonApply");
			Assert.Equal(3 * 1048576, Value(Storage + "RawFileMaxSize"));
			Output();

			Field<TextBox>(form, "textBoxFileNamePrefix").Text = "Other";
			// Cancel after a text change writes nothing: the output is empty and the stored prefix
			// is still Survey.
			Click(form, "Cancel");
			Assert.Equal("", Output());
			Assert.Equal("Survey", Value(Storage + "RawFileNamePrefix"));
		}

		[Fact]
		public void RecordingLocksThePathAndEnableHacZeroHidesHac()
		{
			// Raw recording on (SaveRawData 1) must disable the prefix box and the browse button,
			// and EnableHAC 0 hides the whole HAC group.
			Set(Storage + "SaveRawData", 1);
			Set(Storage + "EnableHAC", 0);
			FileOutputForm form = Open<FileOutputForm>();
			Assert.False(Field<TextBox>(form, "textBoxFileNamePrefix").Enabled);
			Assert.False(Field<Button>(form, "buttonBrowseDirectory").Enabled);
			Assert.False(Field<GroupBox>(form, "groupBoxHAC").Visible);
		}

		[Fact]
		public void FollowsTheRawFileSizeAndTheActiveSource()
		{
			Set("Other/" + HacMaxFileSize, 10 * 1048576);
			FileOutputForm form = Open<FileOutputForm>();
			// A raw file size stored while the form is open shows in its text box at once.
			Set(Storage + "RawFileSize", 2000);
			Assert.Equal("2000", Field<TextBox>(form, "textBoxFileSize").Text);

			// Switching to Other reloads the HAC limit from that source, so 10 * 1048576 bytes
			// shows as 10.
			form.NotifyActiveSourceChanged("Other");
			Assert.Equal(10m, Field<NumericUpDown>(form, "numericUpDownHACMaxFileSize").Value);
			Field<NumericUpDown>(form, "numericUpDownHACMaxFileSize").Value = 30;
			Click(form, "OK");
			Assert.Equal(30 * 1048576, Value("Other/" + HacMaxFileSize));
			// OK writes 30 MB only under Other. Local keeps its 52428800 bytes, the 50 MB the
			// first test sees.
			Assert.Equal(52428800, Value("Local/" + HacMaxFileSize));
		}

		[Fact]
		public void DatagramButtonsOpenTheirDialogsOnTheSameSource()
		{
			Set("Other/" + HacMaxFileSize, 1048576);
			FileOutputForm form = Open<FileOutputForm>();
			form.NotifyActiveSourceChanged("Other");
			// Tab page 2 is shown first, so both datagram buttons are on the shown page when they
			// are clicked.
			Field<TabControl>(form, "tabControl1").SelectedIndex = 2;
			foreach (string button in new[] { "buttonEK500Datagram", "buttonHACDatagram" })
			{
				Form dialog = WhileModal(() => Click(form, button), opened => opened);
				Assert.IsType(button == "buttonEK500Datagram" ? typeof(EK500DatagramForm) : typeof(HACDatagramForm), dialog);
				Assert.Equal("Other", Field<string>(dialog, "serverApplicationPrefix"));
				// Assert.Same checks that the dialog got the very same integrator object, not just
				// an equal one.
				Assert.Same(Integrator, Field<object>(dialog, "integrator"));
			}
		}
	}
}
