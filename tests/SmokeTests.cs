using Lornevia.DataOutputManagement.Output;
using Xunit;

namespace DataOutputManagement.Tests
{
	public class SmokeTests : Dialogs
	{
		[Fact]
		public void Opens()
		{
			var form = Open<HACDatagramForm>();
			Click(form, "buttonHelp");
			Assert.Contains("help: xxx_HAC_datagram.html", Output());
		}
	}
}
