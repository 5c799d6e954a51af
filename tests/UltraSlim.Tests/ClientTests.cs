/*
 * Drives the UltraSlim window end to end. Each test starts an App around the main form, often
 * together with a Peer that acts as a second IRC user or as a talker. It then works menus, keys
 * and typed lines, and checks what the peer receives or what the display, status line and settings
 * show. Form values are read through app.On, and private controls are looked up by their
 * field-name string through app.Field. The tests also read the static ConnectionThreads and
 * MainForm.processcommands directly.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Ixvarel.UltraSlim;
using Meebey.SmartIrc4net;
using Xunit;

namespace UltraSlim.Tests
{
	public class ClientTests
	{
		[Fact]
		public void StartShowsWindowWithSettingsAndWritesLineByLine()
		{
			using(App app = new App())
			{
				Assert.Equal("UltraSlim IRC", app.On(() => app.Form.Text));
				Assert.Equal(16, app.On(() => app.Form.Icon.Width));
				// The default config holds two channels: #ultraslim, which starts as current, and
				// a second one that Keys.Up reaches and the status line shows as "talker".
				Assert.Equal(2, app.Form.settings.channelcollection.Count);
				Assert.Equal("#ultraslim", app.Form.settings.currentchannel.ChannelName);
				// Both writes happen in one call, and the check reads Lines, so each message must
				// land on its own line of the box.
				app.On(() => { app.Form.WriteToDisplay("first", ReceiveType.Notice, null); app.Form.WriteToDisplay("second", ReceiveType.Notice, null); });
				string[] lines = app.On(() => app.Field<RichTextBox>("DisplayBox").Lines);
				Assert.Contains("first", lines);
				Assert.Contains("second", lines);
			}
		}

		[Fact]
		public void ConnectLogsInAndJoinsAutoConnectChannels()
		{
			using(Peer bob = new Peer(Peer.IrcPort))
			using(App app = new App())
			{
				// Bob joins first and waits for the server's echo, so the channel already holds
				// him when the client arrives and he receives the client's JOIN.
				bob.Send("JOIN #ultraslim");
				bob.WaitFor("JOIN :#ultraslim");
				app.Menu("Connect");
				bob.WaitFor(":" + app.Nick + "!~" + app.Nick + "@127.0.0.1 JOIN :#ultraslim");
				App.Wait(() => app.Status.Contains("[connected]"));
			}
		}

		[Fact]
		public void ConnectToUnreachableServerShowsError()
		{
			// The second App argument edits the config text before start; here port 6667 becomes
			// 1, and the test expects the connection to fail.
			using(App app = new App(true, c => c.Replace("Port=\"6667\" />", "Port=\"1\" />")))
			{
				app.Menu("Connect");
				app.WaitDisplay("ERROR: ");
				// The shared static irc connection is checked directly, not through the form.
				Assert.False(ConnectionThreads.irc.IsConnected);
			}
		}

		[Fact]
		public void IncomingLinesShowInTheirFormAndColour()
		{
			// Join lines are set invisible in the config, so bob's SIGN ON must be missing while
			// his SIGN OFF still shows.
			using(Peer bob = new Peer(Peer.IrcPort))
			using(App app = new App(true, c => c.Replace("ReceiveType=\"Join\" Colour=\"#808080\" Visible=\"true\"", "ReceiveType=\"Join\" Colour=\"#808080\" Visible=\"false\"")))
			{
				app.Connect();
				bob.Send("JOIN #ultraslim");
				bob.Send("PRIVMSG #ultraslim :hi there");
				bob.Send("PART #ultraslim");
				// The PART is sent last, so waiting for its SIGN OFF line leaves time for the
				// earlier lines before the unwaited asserts.
				app.WaitDisplay("(#ultraslim)SIGN OFF: " + bob.Nick);
				Assert.Contains("(#ultraslim)" + bob.Nick + " says: hi there", app.Display);
				Assert.DoesNotContain("SIGN ON: " + bob.Nick, app.Display);
				Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), app.ColourOf(bob.Nick + " says: hi there").ToArgb());
				// "#808080" in the config is 128,128,128, which is the colour the SIGN OFF line
				// must carry.
				Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), app.ColourOf("SIGN OFF: " + bob.Nick).ToArgb());
			}
		}

		[Fact]
		public void TelnetTalkerIsReadAndWrittenWhileCurrent()
		{
			using(App app = new App())
			using(Peer talker = new Peer(Peer.TalkerPort))
			{
				app.Menu("Connect");
				// The talker connection ConnectionThreads.tc must be up before the talker sends,
				// or the line would reach no client.
				App.Wait(() => ConnectionThreads.tc.IsConnected);
				talker.Send("hello from the talker");
				app.WaitDisplay("hello from the talker");
				// One Up makes the talker current, with ConnectionType "NUTS", so the next typed
				// line goes to the talker and not to IRC.
				app.Key(Keys.Up);
				Assert.Equal("NUTS", app.Form.settings.currentchannel.ConnectionType);
				app.Type("hello talkers");
				talker.WaitFor("hello talkers");
			}
		}
		[Fact]
		public void TypedCommandsAreSentAndEchoed()
		{
			using(Peer bob = new Peer(Peer.IrcPort))
			using(App app = new App())
			{
				bob.Send("JOIN #ultraslim");
				app.Connect();
				string from = ":" + app.Nick + "!~" + app.Nick + "@127.0.0.1 PRIVMSG ";
				foreach(string line in new string[]{"hello world", ".say hi", ";waves", "/me dances", ".tell " + bob.Nick + " psst", "/msg " + bob.Nick + " yo", ".tell", "", "/join #typed", "/nick " + app.Nick + "n"})
					app.Type(line);
				bob.WaitFor(from + "#ultraslim :hello world");
				bob.WaitFor(from + "#ultraslim :hi");
				bob.WaitFor(from + "#ultraslim :\u0001ACTION waves\u0001");
				bob.WaitFor(from + "#ultraslim :\u0001ACTION dances\u0001");
				bob.WaitFor(from + bob.Nick + " :psst");
				bob.WaitFor(from + bob.Nick + " :yo");
				// After /nick, the new nick must be relayed to bob, must be the one that joins
				// #typed, and must appear in brackets on the status line.
				bob.WaitFor(" NICK :" + app.Nick + "n");
				App.Wait(() => ConnectionThreads.irc.IsJoined("#typed", app.Nick + "n"));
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
				// The double space in "hello  there" survives, so the message is the rest of the
				// line as typed, not the words joined again.
				Assert.Equal(new object[]{SendType.Message, "#ultraslim", "hello  there"}, new object[]{c.SendType, c.channel.ChannelName, c.Message});
				c = p.ProcessCommandLine(";waves hi");
				Assert.Equal(new object[]{SendType.Action, "#ultraslim", "waves hi"}, new object[]{c.SendType, c.channel.ChannelName, c.Message});
				// The space after ";" is dropped: "; waves" gives "waves".
				Assert.Equal("waves", p.ProcessCommandLine("; waves").Message);
				Assert.Equal("dances", p.ProcessCommandLine("/me dances").Message);
				c = p.ProcessCommandLine("/msg bob hi");
				Assert.Equal(new object[]{SendType.Message, "bob", "hi"}, new object[]{c.SendType, c.channel.ChannelName, c.Message});
				// /msg builds a target named bob for the command only; the current channel stays
				// #ultraslim.
				Assert.Equal("#ultraslim", app.Form.settings.currentchannel.ChannelName);
				Assert.Equal("plain text", p.ProcessCommandLine("plain text").Message);
				// A .tell with no target throws out of ProcessCommandLine, so any caller has to
				// catch it.
				Assert.Throws<IndexOutOfRangeException>(() => p.ProcessCommandLine(".tell"));
			}
		}

		[Fact]
		public void UpAndDownCycleChannelsOnTheStatusLine()
		{
			using(App app = new App())
			{
				// With two channels, Up steps from #ultraslim to talker and a second Up wraps
				// back; Down goes the other way. The status starts with five spaces and then the
				// bracketed name.
				app.Key(Keys.Up);
				Assert.StartsWith("     [talker]", app.Status);
				app.Key(Keys.Up);
				Assert.StartsWith("     [#ultraslim]", app.Status);
				app.Key(Keys.Down);
				Assert.StartsWith("     [talker]", app.Status);
			}
		}

		[Fact]
		public void KeyTypedIntoTheDisplayGoesToTheCommandBox()
		{
			using(App app = new App())
			{
				// A key pressed while the display box has focus must end up in CommandBox.
				app.Raise(app.Field<RichTextBox>("DisplayBox"), "OnKeyPress", new KeyPressEventArgs('x'));
				Assert.Equal("x", app.On(() => app.Field<TextBox>("CommandBox").Text));
			}
		}
		[Fact]
		public void StartWithoutConfigShowsErrorAndStaysOpen()
		{
			// App(false) starts without a config file; the error is shown and the window stays
			// open.
			using(App app = new App(false))
			{
				Assert.Contains("Get Settings Error: File Not Found", app.Display);
				Assert.True(app.On(() => app.Form.Visible));
			}
		}
		[Fact]
		public void LoadSettingsReadsConfigAgainAndKeepsSettingsWhenBroken()
		{
			using(App app = new App())
			{
				// WriteConfig rewrites the file after start, and Load Settings reads it again.
				app.WriteConfig(c => c.Replace("#ultraslim", "#reloaded"));
				app.Menu("Load Settings");
				Assert.Equal("#reloaded", app.Form.settings.currentchannel.ChannelName);
				// An unknown ReceiveType makes the reload fail. The channel count and the Up cycle
				// afterwards prove the earlier settings were kept, and the error shows in 255,0,0.
				app.WriteConfig(c => c.Replace("ReceiveType=\"ChannelMessage\"", "ReceiveType=\"Nonsense\""));
				app.Menu("Load Settings");
				app.WaitDisplay("Get Settings Error: ");
				Assert.Equal(2, app.Form.settings.channelcollection.Count);
				Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), app.ColourOf("Get Settings Error: ").ToArgb());
				app.Key(Keys.Up);
				Assert.StartsWith("     [talker]", app.Status);
			}
		}
		[Fact]
		public void RemoteCommandsDumpJoinAndPart()
		{
			using(Peer bob = new Peer(Peer.IrcPort))
			using(App app = new App())
			{
				app.Connect();
				bob.Send("JOIN #ultraslim");
				bob.Send("TOPIC #ultraslim :remote topic");
				// Another user's commands are only shown.
				bob.Send("PRIVMSG " + app.Nick + " :join #bobs");
				// Bob's "join #bobs" and "dump_channel" are only displayed as "tells you" lines:
				// #bobs is never joined and bob never receives a "<channel" line.
				bob.Send("PRIVMSG " + app.Nick + " :dump_channel #ultraslim");
				app.WaitDisplay(bob.Nick + " tells you: dump_channel #ultraslim");
				// The same commands sent by the client to its own nick are run. dump_channel
				// replies to itself with Name, Topic and Users lines, then "</channel>".
				app.Type("/msg " + app.Nick + " dump_channel #ultraslim");
				app.WaitDisplay(app.Nick + " tells you: Name: '#ultraslim'");
				app.WaitDisplay(app.Nick + " tells you: Topic: 'remote topic'");
				app.WaitDisplay("</channel>");
				string users = Array.Find(app.On(() => app.Field<RichTextBox>("DisplayBox").Lines), l => l.StartsWith(app.Nick + " tells you: Users: "));
				// The client joined before bob, so it is listed as "(@)" and bob with empty
				// parentheses.
				Assert.Contains("(@)" + app.Nick + " => " + app.Nick, users);
				Assert.Contains("()" + bob.Nick + " => " + bob.Nick, users);
				app.Type("/msg " + app.Nick + " join #remote");
				App.Wait(() => ConnectionThreads.irc.IsJoined("#remote", app.Nick));
				app.Type("/msg " + app.Nick + " part #remote");
				App.Wait(() => ConnectionThreads.irc.GetChannel("#remote") == null);
				Assert.Null(ConnectionThreads.irc.GetChannel("#bobs"));
				Assert.False(bob.Has("<channel"));
			}
		}

		[Fact]
		public void DieEndsTheProgramAsClosingDoes()
		{
			AssertEndsAsClosingDoes((app, bob) => app.Type("/msg " + app.Nick + " die"));
		}

		[Fact]
		public void ClickedHttpLinkOpensThroughXdgOpenAndIsRecorded()
		{
			using(App app = new App())
			{
				string opened = Path.Combine(app.Folder, "opened");
				// A shell script named xdg-open is placed first on PATH, so a clicked link runs it
				// and its first argument is appended to "opened".
				File.WriteAllText(Path.Combine(app.Folder, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
				Process.Start("chmod", "+x " + Path.Combine(app.Folder, "xdg-open")).WaitForExit();
				string path = Environment.GetEnvironmentVariable("PATH");
				Environment.SetEnvironmentVariable("PATH", app.Folder + ":" + path);
				try
				{
					RichTextBox box = app.Field<RichTextBox>("DisplayBox");
					// The ftp link is clicked first; the file must end up holding only the http
					// line.
					app.Raise(box, "OnLinkClicked", new LinkClickedEventArgs("ftp://example.com/file"));
					app.Raise(box, "OnLinkClicked", new LinkClickedEventArgs("http://example.com/page?a=1"));
					App.Wait(() => File.Exists(opened));
					// The pause gives a late second write time to show up before the file is
					// compared.
					Thread.Sleep(500);
					Assert.Equal("http://example.com/page?a=1\n", File.ReadAllText(opened));
					Assert.Contains("http://example.com/page?a=1", app.Form.urlcollection.ToArray());
				}
				finally
				{
					// PATH is process-wide, so it is restored even when an assert fails.
					Environment.SetEnvironmentVariable("PATH", path);
				}
			}
		}

		[Fact]
		public void ResizeKeepsTheSplitterLayout()
		{
			using(App app = new App())
			{
				app.On(() => app.Form.ClientSize = new Size(700, 500));
				Panel main = app.Field<Panel>("pnlMain");
				// A 500-high client area leaves the display 460, so 40 pixels go to the parts
				// below it.
				Assert.Equal(460, app.On(() => app.Field<RichTextBox>("DisplayBox").Height));
				// WinForms docks controls in reverse of their Controls order, so the splitter must
				// stay at index 1 to sit between the docked panels.
				Assert.Equal(1, app.On(() => main.Controls.IndexOf(app.Form.controlutil.splitter)));
				Assert.Equal(DockStyle.Fill, app.Field<Panel>("pnlCommand").Dock);
			}
		}

		[Fact]
		public void TrayMenuHidesShowsAndExits()
		{
			using(App app = new App())
			{
				Menu menu = app.Field<NotifyIcon>("m_notifyicon").ContextMenu;
				// Tray items are used by position: 1 hides the window, 0 shows it again, 2 exits.
				app.On(() => menu.MenuItems[1].PerformClick());
				Assert.False(app.On(() => app.Form.Visible));
				app.On(() => menu.MenuItems[0].PerformClick());
				Assert.True(app.On(() => app.Form.Visible));
				app.On(() => menu.MenuItems[2].PerformClick());
				App.Wait(() => app.Closed);
			}
		}

		[Fact]
		public void ClosingTheWindowDisconnectsAndEndsTheProgram()
		{
			AssertEndsAsClosingDoes((app, bob) => app.On(() => app.Form.Close()));
		}

		/// <summary>The peer sees the client QUIT, the window's thread and the IRC reader end.</summary>
		private static void AssertEndsAsClosingDoes(Action<App, Peer> end)
		{
			using(Peer bob = new Peer(Peer.IrcPort))
			using(App app = new App())
			{
				app.Connect();
				bob.Send("JOIN #ultraslim");
				// Bob is in the channel before the end action, so the client's QUIT is relayed to
				// him.
				bob.WaitFor("JOIN :#ultraslim");
				end(app, bob);
				bob.WaitFor(":" + app.Nick + "!~" + app.Nick + "@127.0.0.1 QUIT");
				// Closing the window is not enough: the m_WorkerThread field's thread must also
				// have stopped.
				App.Wait(() => app.Closed && !app.Field<Thread>("m_WorkerThread").IsAlive);
			}
		}
	}
}
