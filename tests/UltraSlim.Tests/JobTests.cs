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
			[Fact]
		public void Job04_ConnectLogsInAndJoinsAutoConnectChannels()
		{
			using(Peer bob = new Peer(Peer.IrcPort))
			using(App app = new App())
			{
				bob.Send("JOIN #ultraslim");
				bob.WaitFor("JOIN :#ultraslim");
				app.Menu("Connect");
				bob.WaitFor(":" + app.Nick + "!~" + app.Nick + "@127.0.0.1 JOIN :#ultraslim");
				App.Wait(() => app.Status.Contains("[connected]"));
			}
		}

		[Fact]
		public void Job04_ConnectToUnreachableServerShowsError()
		{
			using(App app = new App(true, c => c.Replace("Port=\"6667\" />", "Port=\"1\" />")))
			{
				app.Menu("Connect");
				app.WaitDisplay("ERROR: ");
				Assert.False(ConnectionThreads.irc.IsConnected);
			}
		}

		[Fact]
		public void Job05_IncomingLinesShowInTheirFormAndColour()
		{
			using(Peer bob = new Peer(Peer.IrcPort))
			using(App app = new App(true, c => c.Replace("ReceiveType=\"Join\" Colour=\"#808080\" Visible=\"true\"", "ReceiveType=\"Join\" Colour=\"#808080\" Visible=\"false\"")))
			{
				app.Menu("Connect");
				App.Wait(() => app.Status.Contains("[connected]"));
				bob.Send("JOIN #ultraslim");
				bob.Send("PRIVMSG #ultraslim :hi there");
				bob.Send("PART #ultraslim");
				app.WaitDisplay("(#ultraslim)SIGN OFF: " + bob.Nick);
				Assert.Contains("(#ultraslim)" + bob.Nick + " says: hi there", app.Display);
				Assert.DoesNotContain("SIGN ON: " + bob.Nick, app.Display);
				Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), app.ColourOf(bob.Nick + " says: hi there").ToArgb());
				Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), app.ColourOf("SIGN OFF: " + bob.Nick).ToArgb());
			}
		}

		[Fact]
		public void Job06_TelnetTalkerIsReadAndWrittenWhileCurrent()
		{
			using(App app = new App())
			using(Peer talker = new Peer(Peer.TalkerPort))
			{
				app.Menu("Connect");
				App.Wait(() => ConnectionThreads.tc.IsConnected);
				talker.Send("hello from the talker");
				app.WaitDisplay("hello from the talker");
				app.Key(Keys.Up);
				Assert.Equal("NUTS", app.Form.settings.currentchannel.ConnectionType);
				app.Type("hello talkers");
				talker.WaitFor("hello talkers");
			}
		}
			[Fact]
		public void Job07_TypedCommandsAreSentAndEchoed()
		{
			using(Peer bob = new Peer(Peer.IrcPort))
			using(App app = new App())
			{
				bob.Send("JOIN #ultraslim");
				app.Menu("Connect");
				App.Wait(() => app.Status.Contains("[connected]"));
				string from = ":" + app.Nick + "!~" + app.Nick + "@127.0.0.1 PRIVMSG ";
				foreach(string line in new string[]{"hello world", ".say hi", ";waves", "/me dances", ".tell " + bob.Nick + " psst", "/msg " + bob.Nick + " yo", ".tell", "", "/join #jobseven", "/nick " + app.Nick + "n"})
					app.Type(line);
				bob.WaitFor(from + "#ultraslim :hello world");
				bob.WaitFor(from + "#ultraslim :hi");
				bob.WaitFor(from + "#ultraslim :\u0001ACTION waves\u0001");
				bob.WaitFor(from + "#ultraslim :\u0001ACTION dances\u0001");
				bob.WaitFor(from + bob.Nick + " :psst");
				bob.WaitFor(from + bob.Nick + " :yo");
				bob.WaitFor(" NICK :" + app.Nick + "n");
				App.Wait(() => ConnectionThreads.irc.IsJoined("#jobseven", app.Nick + "n"));
				Assert.Contains("(#ultraslim)You say: hello world", app.Display);
				Assert.Contains("Command Error: ", app.Display);
				App.Wait(() => app.Status.Contains("[" + app.Nick + "n]"));
			}
		}

		[Fact]
		public void ProcessCommandLine_SetsSendTypeTargetAndWords()
		{
			using(App app = new App())
			{
				ProcessCommands p = MainForm.processcommands;
				Command c = p.ProcessCommandLine(".say hello  there");
				Assert.Equal(new object[]{SendType.Message, "#ultraslim", "hello  there"}, new object[]{c.SendType, c.channel.ChannelName, c.Message});
				c = p.ProcessCommandLine(";waves hi");
				Assert.Equal(new object[]{SendType.Action, "#ultraslim", "waves hi"}, new object[]{c.SendType, c.channel.ChannelName, c.Message});
				Assert.Equal("waves", p.ProcessCommandLine("; waves").Message);
				Assert.Equal("dances", p.ProcessCommandLine("/me dances").Message);
				c = p.ProcessCommandLine("/msg bob hi");
				Assert.Equal(new object[]{SendType.Message, "bob", "hi"}, new object[]{c.SendType, c.channel.ChannelName, c.Message});
				Assert.Equal("#ultraslim", app.Form.settings.currentchannel.ChannelName);
				Assert.Equal("plain text", p.ProcessCommandLine("plain text").Message);
				Assert.Throws<IndexOutOfRangeException>(() => p.ProcessCommandLine(".tell"));
			}
		}

		[Fact]
		public void Job08_UpAndDownCycleChannelsOnTheStatusLine()
		{
			using(App app = new App())
			{
				app.Key(Keys.Up);
				Assert.StartsWith("     [talker]", app.Status);
				app.Key(Keys.Up);
				Assert.StartsWith("     [#ultraslim]", app.Status);
				app.Key(Keys.Down);
				Assert.StartsWith("     [talker]", app.Status);
			}
		}

		[Fact]
		public void Job11_KeyTypedIntoTheDisplayGoesToTheCommandBox()
		{
			using(App app = new App())
			{
				app.Raise(app.Field<RichTextBox>("DisplayBox"), "OnKeyPress", new KeyPressEventArgs('x'));
				Assert.Equal("x", app.On(() => app.Field<TextBox>("CommandBox").Text));
			}
		}
			[Fact]
		public void Job02_StartWithoutConfigShowsErrorAndStaysOpen()
		{
			using(App app = new App(false))
			{
				Assert.Contains("Get Settings Error: File Not Found", app.Display);
				Assert.True(app.On(() => app.Form.Visible));
			}
		}
			[Fact]
		public void Job03_LoadSettingsReadsConfigAgainAndKeepsSettingsWhenBroken()
		{
			using(App app = new App())
			{
				app.WriteConfig(c => c.Replace("#ultraslim", "#reloaded"));
				app.Menu("Load Settings");
				Assert.Equal("#reloaded", app.Form.settings.currentchannel.ChannelName);
				app.WriteConfig(c => c.Replace("ReceiveType=\"ChannelMessage\"", "ReceiveType=\"Nonsense\""));
				app.Menu("Load Settings");
				app.WaitDisplay("Get Settings Error: ");
				Assert.Equal(2, app.Form.settings.channelcollection.Count);
				Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), app.ColourOf("Get Settings Error: ").ToArgb());
				app.Key(Keys.Up);
				Assert.StartsWith("     [talker]", app.Status);
			}
		}
	}
}
