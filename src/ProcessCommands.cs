/*
 * Turns one line typed into the command box into a Command that KeyPressEnter sends and echoes.
 * The first word picks the case: say or /msg messages, emotes, and join, nick and part. Join, nick
 * and part act at once through the shared IRC client and leave no message text. The other cases
 * pick a target channel and send type, then rejoin the remaining words into the message. Every
 * path ends by building the echo line from the target channel name, a prefix and the message.
 */
using System;
using Meebey.SmartIrc4net;

namespace Ixvarel.UltraSlim
{
	public class ProcessCommands 
	{
		private MainForm mainform;
		public ProcessCommands(MainForm form)
		{
			this.mainform = form;
		}

		public Command ProcessCommandLine(string text)
		{
			Command c = new Command();
			// The split is on single spaces, so two spaces in a row give an empty word, which the
			// rejoin keeps.
			c.MessageArray = text.Split(' ');
			//Set the string for this command
			c.IRCCommand = c.MessageArray[0];
			//Set the char operation for this command
			c.Operation = text[0];
			c.RawMessage = text;

			// Any line whose first character is ';' is an emote, whatever else its first word
			// holds.
			if(c.Operation.Equals(';'))
				c.IRCCommand = ";";

			// Matching is exact and case-sensitive: ".Say hi" falls to the default and is sent
			// whole.
			switch(c.IRCCommand)
			{
				case ".say":
					//Say
					c.SendType = Meebey.SmartIrc4net.SendType.Message;
					c.channel = mainform.settings.currentchannel;
					c.MessageArray[0] = "";
					c.DisplayMessage = ConnectionThreads.irc.Nickname + " says: ";
					break;
				case ";":
					//Emote
					c.SendType = Meebey.SmartIrc4net.SendType.Action;
					c.channel = mainform.settings.currentchannel;
					// Only the first word loses its semicolons: ";waves hi" sends the action
					// "waves hi".
					c.MessageArray[0] = c.MessageArray[0].Replace(";","");
					c.DisplayMessage = ConnectionThreads.irc.Nickname + " ";
					break;
				case ".tell":
					//Say
					c.SendType = Meebey.SmartIrc4net.SendType.Message;
					// Commands that name a target read MessageArray[1], so a bare ".tell", "/msg",
					// "/join" or "/nick" throws IndexOutOfRangeException, which KeyPressEnter shows.
					c.channel.ChannelName = c.MessageArray[1];
					c.MessageArray[0] = "";
					c.MessageArray[1] = "";
					c.DisplayMessage =  "You tell " + c.channel.ChannelName + ": ";
					break;
				case "/me":
					//Emote
					c.SendType = Meebey.SmartIrc4net.SendType.Action;
					c.channel = mainform.settings.currentchannel;
					c.MessageArray[0] = "";
					c.DisplayMessage = ConnectionThreads.irc.Nickname + " ";
					break;
				case "/msg":
					//Say
					c.SendType = Meebey.SmartIrc4net.SendType.Message;
					c.channel.ChannelName = c.MessageArray[1];
					c.MessageArray[0] = "";
					c.MessageArray[1] = "";
					c.DisplayMessage = "You tell " + c.channel.ChannelName + ": ";
					break;
				case "/join":
					c.SendType = Meebey.SmartIrc4net.SendType.RfcCommand;
					c.channel.ChannelName = c.MessageArray[1];
					// The join is sent at once. Setting MessageArray to null skips the rejoin
					// below, so Message keeps whatever Command starts with.
					ConnectionThreads.irc.RfcJoin(c.channel.ChannelName);
					c.DisplayMessage = "Joining " + c.channel.ChannelName + ": ";
					c.MessageArray = null;
					break;
				case "/nick":
					c.SendType = Meebey.SmartIrc4net.SendType.RfcCommand;
					// The new name also becomes settings.LoginName, which UpdateStatusInfo uses to
					// check membership.
					mainform.settings.LoginName =c.MessageArray[1];
					ConnectionThreads.irc.RfcNick(mainform.settings.LoginName );
					c.DisplayMessage = "Rename: " + mainform.settings.LoginName  + ": ";
					c.MessageArray = null;
					break;
				case ".join":
					c.SendType = Meebey.SmartIrc4net.SendType.RfcCommand;
					c.channel.ChannelName = c.MessageArray[1];
					ConnectionThreads.irc.RfcJoin(c.channel.ChannelName);
					c.DisplayMessage = "Joining: " + c.channel.ChannelName + ": ";
					c.MessageArray = null;
					break;
				case "/part":
					c.SendType = Meebey.SmartIrc4net.SendType.RfcCommand;
					c.channel.ChannelName = mainform.settings.currentchannel.ChannelName;
					// Parting always applies to the current channel; any word after "/part" is
					// ignored.
					ConnectionThreads.irc.RfcPart(mainform.settings.currentchannel.ChannelName);
					c.DisplayMessage = "Parting: " + mainform.settings.currentchannel.ChannelName + ": ";
					c.MessageArray = null;
					break;
				case ".part":
					c.SendType = Meebey.SmartIrc4net.SendType.RfcCommand;
					c.channel.ChannelName = mainform.settings.currentchannel.ChannelName;
					ConnectionThreads.irc.RfcPart(mainform.settings.currentchannel.ChannelName);
					c.DisplayMessage = "Parting: " + mainform.settings.currentchannel.ChannelName + ": ";
					c.MessageArray = null;
					break;
				// Unknown first words are not stripped, so "hello there" sends "hello there" to
				// the current channel.
				default :
					//Default to sending a - Say
					c.SendType = Meebey.SmartIrc4net.SendType.Message;
					c.channel = mainform.settings.currentchannel;
					break;
			}

			//Format DisplayMessage and RawMesage
			if(c.MessageArray != null)
			{
				// The words are joined back without the blanked ones; "/msg bob hi" gives "hi".
				c.Message = String.Join(" ", c.MessageArray).Trim();
			}

			// ".say hi" on "#dev" gives "(#dev)You say: " + nick + " says: hi". In the default
			// case DisplayMessage is still unset and adds nothing.
			c.DisplayMessage = "(" + c.channel.ChannelName + ")You say: " + c.DisplayMessage + c.Message;


			return c;
		}
	}
}
