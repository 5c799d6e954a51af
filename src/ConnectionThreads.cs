/*
 * Runs the IRC and telnet connections behind MainForm and feeds what they receive to its display.
 * Connect and TelnetConnect open the links using mainform.settings. ReadIRC and ReadTelnet loop
 * while connected and parse each line into IrcMessageData, which WriteToDisplayBox formats and
 * hands to mainform through Invoke so the display is written on the form's thread. The IrcClient
 * and TelnetClient are static, so every instance shares one connection of each kind.
 * OnQueryMessage treats private messages from the client's own nick as control commands.
 */
using System;
using System.ComponentModel;
using Meebey.SmartIrc4net;
using Ixvarel.Telnet;
namespace Ixvarel.UltraSlim
{

	/// <summary>
	/// Summary description for ConnectionThreads.
	/// </summary>
	public class ConnectionThreads
	{
		
		/// <summary>
		/// Shared by all instances; Connect, Disconnect, the read loop and the command handler all
		/// act on this one client.
		/// </summary>
		public static IrcClient irc = new IrcClient();
		public static TelnetClient tc = new TelnetClient();
		private MainForm mainform;
		private IContainer components = null;
		public ConnectionThreads(MainForm form)
		{
			mainform = form;
		}
		public void Connect()
		{
			if (!irc.IsConnected)
			{
				// Invoke runs the form's display delegate on the UI thread and blocks until it
				// returns; the array holds the text, its ReceiveType and a null message.
				mainform.Invoke(mainform.m_DelegateWriteToDisplay,new object[]{"Connecting", ReceiveType.Login, null});
				irc.SendDelay = 200;
				irc.ActiveChannelSyncing = true;
				// Each handler is removed before it is added so that calling Connect again after a
				// disconnect does not register it twice; removing one that was never added does
				// nothing.
				irc.OnError -= new ErrorEventHandler(this.OnError);
				irc.OnRawMessage -= new IrcEventHandler(this.OnRawMessage);
				irc.OnQueryMessage -= new IrcEventHandler(this.OnQueryMessage);
				irc.OnError += new ErrorEventHandler(this.OnError);
				irc.OnRawMessage += new IrcEventHandler(this.OnRawMessage);
				irc.OnQueryMessage += new IrcEventHandler(this.OnQueryMessage);
				
				try 
				{
					// A ConnectionException is shown on the display instead of being thrown to the
					// caller.
					irc.Connect(mainform.settings.ServerList, mainform.settings.Port);
					irc.Login(mainform.settings.LoginName, mainform.settings.LoginDesc);
				} 
				catch (Meebey.SmartIrc4net.ConnectionException e) 
				{
					mainform.Invoke(mainform.m_DelegateWriteToDisplay, new object[]{"ERROR: " + e.Message,ReceiveType.Login, null});
				}
			}
		}


		public void TelnetConnect()
		{
			
			tc.SendDelay = 200;
			// Every channel whose ConnectionType is NUTS is connected in turn on the same shared
			// TelnetClient, each with a one-server list made from its own Server and Port.
			foreach (Channel c in mainform.settings.channelcollection)
			{
				if (c.ConnectionType.Equals("NUTS"))
				{
					string[] servers = new string[]{c.Server};
					try
					{
						tc.Connect(servers, c.Port);
					}
					catch (Ixvarel.Telnet.ConnectionException e)
					{
						mainform.Invoke(mainform.m_DelegateWriteToDisplay, new object[]{"ERROR: " + e.Message,ReceiveType.Login, null});
					}
					
				}
			}
		}



		/// <summary>
		/// Telnet lines go through the IRC client's MessageParser, so they are shown with the same
		/// formatting as IRC traffic. Any exception from reading, parsing or display is discarded,
		/// and the loop goes on until the telnet client reports it is disconnected.
		/// </summary>
		public void ReadTelnet()
		{
			while (tc.IsConnected)
			{
				try 
				{
					string line = tc.ReadLine(true);
					IrcMessageData ms;
					ms = irc.MessageParser(line);
					WriteToDisplayBox(ms);
						
				}
				catch 
				{
				}
			}
		}

		public void Disconnect()
		{
			if (irc.IsConnected)
			{
				// Unlike the other display calls, this one goes to MainForm directly rather than
				// through Invoke, so it runs on whichever thread calls Disconnect.
				mainform.WriteToDisplay("Disconnecting",ReceiveType.Quit, null);
				irc.Disconnect();
			}
		}

		public void OnError(object sender, Meebey.SmartIrc4net.ErrorEventArgs e)
		{
			mainform.Invoke(mainform.m_DelegateWriteToDisplay, new object[]{"ERROR: " + e.Data.Message,ReceiveType.Login, null});
		}

		public void OnRawMessage(object sender, Meebey.SmartIrc4net.IrcEventArgs e)
		{

		}

		public void OnQueryMessage(object sender, Meebey.SmartIrc4net.IrcEventArgs e)
		{
			// Only the client's own nick gives these commands (the user's /msg to themself): the
			// server lets no other connection hold that nick.
			if (!irc.Nickname.Equals(e.Data.Nick))
				return;
			// The first word picks the command and the second, where used, is a channel name; for
			// example, 'join #test' joins #test.
			switch (e.Data.MessageArray[0])
			{
				case "dump_channel":
					string chanName = e.Data.MessageArray[1]; 
					Meebey.SmartIrc4net.Channel chan = irc.GetChannel(chanName); 
					// Each reply goes back as a private message to the nick that sent the command.
					irc.SendMessage(SendType.Message, e.Data.Nick, "<channel '"+chanName+"'>");
					irc.SendMessage(SendType.Message, e.Data.Nick, "Name: '"+chan.Name+"'");
					irc.SendMessage(SendType.Message, e.Data.Nick, "Topic: '"+chan.Topic+"'");
					irc.SendMessage(SendType.Message, e.Data.Nick, "Mode: '"+chan.Mode+"'");
					irc.SendMessage(SendType.Message, e.Data.Nick, "Key: '"+chan.Key+"'");
					irc.SendMessage(SendType.Message, e.Data.Nick, "UserLimit: '"+chan.UserLimit+"'");
					string nicks = ""; 
					nicks += "Users: ";
					// Builds one line listing every user as (prefix)key => nick, where the prefix
					// is @ for an operator and + for voice, or both; an operator alice gives
					// "(@)alice => alice, ".
					System.Collections.IDictionaryEnumerator _enumerator = chan.Users.GetEnumerator(); 

					while (_enumerator.MoveNext()) 
					{ 
						string nickname = (string) _enumerator.Key; 
						ChannelUser channeluser = (ChannelUser) _enumerator.Value; 
						nicks += "("; 
						if (channeluser.IsOp) 
						{ 
							nicks += "@"; 
						} 
						if (channeluser.IsVoice) 
						{ 
							nicks += "+"; 
						} 
						nicks += ")" + nickname + " => " + channeluser.Nick + ", "; 
					} 
					
				
					irc.SendMessage(SendType.Message, e.Data.Nick, nicks); 
					irc.SendMessage(SendType.Message, e.Data.Nick, "</channel>");
					break;
				case "gc":
					// Forces a full garbage collection; nothing is sent back.
					GC.Collect();
					break;
				case "join":
					irc.RfcJoin(e.Data.MessageArray[1]);
					break;
				case "part":
					irc.RfcPart(e.Data.MessageArray[1]);
					break;
				case "die":
					MainForm.Exit();
					break;
			}
		}
		protected void Dispose( bool disposing )
		{
			irc.Disconnect();
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
		}
		/// <summary>
		/// Runs until the IRC client disconnects; as in ReadTelnet, any failure on a line is
		/// swallowed and the next line is read.
		/// </summary>
		public void ReadIRC()
		{
			while (irc.IsConnected)
			{
				try 
				{
					string line = irc.ReadLine(true);
					IrcMessageData ms;
					ms = irc.MessageParser(line);
					WriteToDisplayBox(ms);
						
				}
				catch 
				{
				}
			}
		}

		/// <summary>
		/// Builds one display string per message type, but only when the OutputFormat for that type
		/// is Visible. s stays null for hidden types and for Who, which sets nothing, and then
		/// nothing is shown.
		/// </summary>
		private void WriteToDisplayBox(IrcMessageData ms)
		{
			string s = null;

			switch (ms.Type)
			{
				case ReceiveType.ChannelMessage:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.ChannelMessage)).Visible)
						s = "(" + ms.Channel + ")" + ms.Nick + " says: " + ms.Message;
					break;
				case ReceiveType.ChannelAction:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.ChannelAction)).Visible)
					{
						string temp = ms.Message;
						temp = temp.Replace("ACTION", "");
						temp = temp.Replace("\u0001", "");
						temp = temp.Trim();
						s = "(" + ms.Channel + ")" + ms.Nick + " " + temp;
						
					}
					break;
				case ReceiveType.Part:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.Part)).Visible)
						s = "(" + ms.Channel + ")SIGN OFF: " + ms.Nick;
					break;
				case ReceiveType.Join:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.Join)).Visible)
							s = "(" + ms.Channel + ")SIGN ON: " + ms.Nick;
					break;
				case ReceiveType.ChannelNotice:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.ChannelNotice)).Visible)
						s = "(" + ms.Channel + ")*" + ms.Nick + ms.Message;
					break;
				case ReceiveType.ChannelMode:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.ChannelMode)).Visible)
						s = "(" + ms.Channel + ")" + ms.Nick + ms.Message;
					break;
				case ReceiveType.QueryMessage:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.QueryMessage)).Visible)
						s = ms.Nick + " tells you: " + ms.Message;
					break;
				case ReceiveType.Who:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.Who)).Visible)
					{
						
					}
					break;
				case ReceiveType.WhoIs:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.WhoIs)).Visible)
						s = "(" + ms.Channel + ")" + ms.Nick + " tells you: " + ms.Message;
					break;
				case ReceiveType.WhoWas:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.WhoWas)).Visible)
						s = "(" + ms.Channel + ")" + ms.Nick + " tells you: " + ms.Message;
					break;
				case ReceiveType.BanList:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.BanList)).Visible)
						s = "(" + ms.Channel + ")" + ms.Nick + " tells you: " + ms.Message;
					break;
				case ReceiveType.CtcpReply:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.CtcpReply)).Visible)
						s = "(" + ms.Channel + ")" + ms.Nick + " tells you: " + ms.Message;
					break;
				case ReceiveType.CtcpRequest:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.CtcpRequest)).Visible)
						s = "(" + ms.Channel + ")" + ms.Nick + " tells you: " + ms.Message;
					break;
				case ReceiveType.Topic:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.Topic)).Visible)
						s = "(" + ms.Channel + ")Topic: " + ms.Message;
					break;
				case ReceiveType.TopicChange:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.TopicChange)).Visible)
						s = "(" + ms.Channel + ")Topic Change: " + ms.Message;
					break;
				case ReceiveType.Unknown:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.Unknown)).Visible)
						s = ms.RawMessage;
					break;
				case ReceiveType.UserMode:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.UserMode)).Visible)
						s = "(" + ms.Channel + ")User mode: " + ms.Message;
					break;
				case ReceiveType.UserModeChange:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.UserModeChange)).Visible)
						s = "(" + ms.Channel + ")User mode change: " + ms.Nick + " " + ms.Message;
					break;
				case ReceiveType.Quit:
					if ((mainform.settings.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.Quit)).Visible)
						s = "(" + ms.Channel + ")Quit: " + ms.Nick + " " + ms.Message;
					break;
				// Types without a case are always shown, with no Visible check, and are prefixed
				// with (Server).
				default:
					s = "(Server)" + ms.Nick + " " + ms.Message;
					break;
			}

			// The parsed message itself is passed as the third argument so the form can use its
			// fields.
			if (s != null)
				mainform.Invoke(mainform.m_DelegateWriteToDisplay, new object[]{s, ms.Type, ms});
		}
	}
}
