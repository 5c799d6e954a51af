using System;
using System.Drawing;
using System.Windows.Forms;
using Ixvarel.UltraSlim;
using Meebey.SmartIrc4net;
using Xunit;

namespace UltraSlim.Tests
{
	public class JobTests
	{
		[Fact]
		public void Job01_StartShowsWindowWithSettingsAndWritesLineByLine()
		{
			using(App app = new App())
			{
				Assert.Equal("UltraSlim IRC", app.On(() => app.Form.Text));
				Assert.Equal(16, app.On(() => app.Form.Icon.Width));
				Assert.Equal(2, app.Form.settings.channelcollection.Count);
				Assert.Equal("#ultraslim", app.Form.settings.currentchannel.ChannelName);
				app.On(() => { app.Form.WriteToDisplay("first", ReceiveType.Notice, null); app.Form.WriteToDisplay("second", ReceiveType.Notice, null); });
				string[] lines = app.On(() => app.Field<RichTextBox>("DisplayBox").Lines);
				Assert.Contains("first", lines);
				Assert.Contains("second", lines);
			}
		}

		[Fact]
		public void Job14_ClosingTheWindowEndsTheProgram()
		{
			App app = new App();
			app.On(() => app.Form.Close());
			App.Wait(() => app.Closed);
		}
	}
}
