// Stand-in for the SmartIrc4net IRC client library, which no package registry here serves.
// Written from UltraSlim's own calls alone: only the members that src/ uses, doing the real work
// over a TCP connection to an IRC server (ngircd in the tests and the start command).
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Meebey.SmartIrc4net
{
	public delegate void IrcEventHandler(object sender, IrcEventArgs e);
	public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);

	/// <summary>
	/// The library's SendType also has Notice, CtcpRequest and CtcpReply, which this stub lacks.
	/// </summary>
	public enum SendType { Message, Action, RfcCommand }

	/// <summary>
	/// The library's ReceiveType also has members such as Kick and NickChange. Here, KICK and NICK
	/// lines are typed Unknown, although Sync still handles them by command.
	/// </summary>
	public enum ReceiveType
	{
		Info, Login, Error, Unknown, RfcReplies, Notice, Talk, ChannelMessage, ChannelAction, ChannelNotice,
		QueryMessage, CtcpRequest, CtcpReply, Join, Part, Quit, Topic, TopicChange, ChannelMode, UserMode,
		UserModeChange, Who, WhoIs, WhoWas, BanList
	}

	public class ConnectionException : Exception
	{
		public ConnectionException(string message) : base(message) {}
	}

	public class IrcEventArgs : EventArgs
	{
		private IrcMessageData _Data;
		public IrcEventArgs(IrcMessageData data) { _Data = data; }
		public IrcMessageData Data { get{ return _Data; } }
	}

	public class ErrorEventArgs : IrcEventArgs
	{
		public ErrorEventArgs(IrcMessageData data) : base(data) {}
	}

	public class ChannelUser
	{
		private string _Nick;
		private bool _IsOp;
		private bool _IsVoice;
		public string Nick { get{ return _Nick; } set{ _Nick = value; } }
		public bool IsOp { get{ return _IsOp; } set{ _IsOp = value; } }
		public bool IsVoice { get{ return _IsVoice; } set{ _IsVoice = value; } }
	}

	public class Channel
	{
		private string _Name;
		private string _Topic = "";
		private string _Mode = "";
		private string _Key = "";
		private int _UserLimit;
		private Hashtable _Users = new Hashtable(StringComparer.OrdinalIgnoreCase);
		public Channel(string name) { _Name = name; }
		public string Name { get{ return _Name; } }
		public string Topic { get{ return _Topic; } set{ _Topic = value; } }
		public string Mode { get{ return _Mode; } set{ _Mode = value; } }
		public string Key { get{ return _Key; } set{ _Key = value; } }
		public int UserLimit { get{ return _UserLimit; } set{ _UserLimit = value; } }
		/// <summary>Nickname to ChannelUser.</summary>
		public Hashtable Users { get{ return _Users; } }
	}

	/// <summary>
	/// One line from the server: "[:prefix] COMMAND params [:trailing]". Nick is the prefix up to
	/// '!', Channel the first channel name among the parameters, Message the parameters after the
	/// target (our nick and the channel for numeric replies).
	/// </summary>
	public class IrcMessageData
	{
		private ReceiveType _Type = ReceiveType.Unknown;
		private string _Nick;
		private string _Channel;
		private string _Message = "";
		private string _RawMessage;
		private string _Command = "";
		private string[] _Parameters = new string[0];
		public ReceiveType Type { get{ return _Type; } }
		public string Nick { get{ return _Nick; } }
		public string Channel { get{ return _Channel; } }
		public string Message { get{ return _Message; } }
		public string[] MessageArray { get{ return _Message.Split(' '); } }
		public string RawMessage { get{ return _RawMessage; } }
		internal string Command { get{ return _Command; } }
		internal string[] Parameters { get{ return _Parameters; } }

		public IrcMessageData(string line)
		{
			_RawMessage = line;
			string rest = line == null ? "" : line;
			string prefix = null;
			if(rest.StartsWith(":"))
			{
				int space = rest.IndexOf(' ');
				if(space < 0)
					return;
				prefix = rest.Substring(1, space - 1);
				rest = rest.Substring(space + 1);
			}
			ArrayList parameters = new ArrayList();
			int trailing = rest.IndexOf(" :");
			string middle = trailing < 0 ? rest : rest.Substring(0, trailing);
			foreach(string p in middle.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries))
				parameters.Add(p);
			if(trailing >= 0)
				parameters.Add(rest.Substring(trailing + 2));
			if(parameters.Count == 0)
				return;
			_Command = ((string)parameters[0]).ToUpperInvariant();
			parameters.RemoveAt(0);
			_Parameters = (string[])parameters.ToArray(typeof(string));
			if(prefix != null)
				_Nick = prefix.Split('!')[0];

			bool numeric = _Command.Length == 3 && Char.IsDigit(_Command[0]) && Char.IsDigit(_Command[1]) && Char.IsDigit(_Command[2]);
			int target = (_Command == "QUIT" || _Command == "NICK" || _Command == "ERROR" || _Command == "PING") ? -1 : 0;
			for(int i = numeric ? 1 : 0; i < _Parameters.Length && _Channel == null; i++)
			{
				if(IsChannelName(_Parameters[i]) && (i < _Parameters.Length - 1 || trailing < 0 || _Command == "JOIN"))
				{
					_Channel = _Parameters[i];
					if(numeric)
						target = i;
				}
			}
			if(target + 1 < _Parameters.Length)
				_Message = String.Join(" ", _Parameters, target + 1, _Parameters.Length - target - 1);
			_Type = GetReceiveType(numeric);
		}

		public static bool IsChannelName(string name)
		{
			return name != null && name.Length > 1 && "#&+!".IndexOf(name[0]) >= 0;
		}

		private ReceiveType GetReceiveType(bool numeric)
		{
			bool ctcp = _Message.StartsWith("\u0001");
			switch(_Command)
			{
				case "PRIVMSG":
					if(_Channel == null)
						return ctcp ? ReceiveType.CtcpRequest : ReceiveType.QueryMessage;
					if(ctcp)
						return _Message.StartsWith("\u0001ACTION") ? ReceiveType.ChannelAction : ReceiveType.CtcpRequest;
					return ReceiveType.ChannelMessage;
				case "NOTICE":
					if(ctcp)
						return ReceiveType.CtcpReply;
					return _Channel == null ? ReceiveType.Notice : ReceiveType.ChannelNotice;
				case "JOIN": return ReceiveType.Join;
				case "PART": return ReceiveType.Part;
				case "QUIT": return ReceiveType.Quit;
				case "TOPIC": return ReceiveType.TopicChange;
				case "MODE": return _Channel == null ? ReceiveType.UserModeChange : ReceiveType.ChannelMode;
				case "ERROR": return ReceiveType.Error;
			}
			if(!numeric)
				return ReceiveType.Unknown;
			int reply = Int32.Parse(_Command);
			switch(reply)
			{
				case 221: return ReceiveType.UserMode;
				case 324: return ReceiveType.ChannelMode;
				case 331: case 332: return ReceiveType.Topic;
				case 315: case 352: return ReceiveType.Who;
				case 301: case 311: case 312: case 313: case 317: case 318: case 319: return ReceiveType.WhoIs;
				case 314: case 369: return ReceiveType.WhoWas;
				case 367: case 368: return ReceiveType.BanList;
			}
			if(reply < 100 || (reply >= 250 && reply <= 266) || (reply >= 372 && reply <= 376))
				return ReceiveType.Login;
			return reply >= 400 ? ReceiveType.Error : ReceiveType.RfcReplies;
		}
	}

	public class IrcClient
	{
		private TcpClient _TcpClient;
		private StreamReader _Reader;
		private Stream _Stream;
		private bool _IsConnected;
		private int _SendDelay;
		private bool _ActiveChannelSyncing;
		private string _Nickname = "";
		private DateTime _LastSend = DateTime.MinValue;
		private object _WriteLock = new object();
		private Hashtable _Channels = Hashtable.Synchronized(new Hashtable(StringComparer.OrdinalIgnoreCase));

		public event ErrorEventHandler OnError;
		public event IrcEventHandler OnRawMessage;
		public event IrcEventHandler OnQueryMessage;

		public bool IsConnected { get{ return _IsConnected; } }
		/// <summary>Least time in ms between two lines sent.</summary>
		public int SendDelay { get{ return _SendDelay; } set{ _SendDelay = value; } }
		/// <summary>Keeps the state of joined channels for GetChannel and IsJoined.</summary>
		public bool ActiveChannelSyncing { get{ return _ActiveChannelSyncing; } set{ _ActiveChannelSyncing = value; } }
		public string Nickname { get{ return _Nickname; } }

		public void Connect(string[] addresses, int port)
		{
			foreach(string address in addresses)
			{
				try
				{
					_TcpClient = new TcpClient(address.Trim(), port);
					_Stream = _TcpClient.GetStream();
					_Reader = new StreamReader(_Stream, new UTF8Encoding(false));
					_Channels.Clear();
					_IsConnected = true;
					return;
				}
				catch(SocketException)
				{
				}
			}
			throw new ConnectionException("Could not connect to " + String.Join(",", addresses) + " on port " + port);
		}

		public void Login(string nick, string realname)
		{
			WriteLine("NICK " + nick);
			WriteLine("USER " + nick + " 0 * :" + realname);
			_Nickname = nick;
		}

		public void Disconnect()
		{
			if(!_IsConnected)
				return;
			try
			{
				WriteLine("QUIT");
			}
			catch(ConnectionException)
			{
			}
			_IsConnected = false;
			_TcpClient.Close();
		}

		public void RfcJoin(string channel)		{ WriteLine("JOIN " + channel); }
		public void RfcPart(string channel)		{ WriteLine("PART " + channel); }
		public void RfcNick(string nick)		{ WriteLine("NICK " + nick); }

		/// <summary>
		/// RfcCommand sends nothing: those commands went out through RfcJoin, RfcPart and RfcNick.
		/// </summary>
		public void SendMessage(SendType type, string destination, string message)
		{
			if(type == SendType.Message)
				WriteLine("PRIVMSG " + destination + " :" + message);
			else if(type == SendType.Action)
				WriteLine("PRIVMSG " + destination + " :\u0001ACTION " + message + "\u0001");
		}

		public Channel GetChannel(string name)
		{
			return (Channel)_Channels[name];
		}

		public bool IsJoined(string channel, string nick)
		{
			Channel c = GetChannel(channel);
			return c != null && c.Users.ContainsKey(nick);
		}

		public IrcMessageData MessageParser(string line)
		{
			return new IrcMessageData(line);
		}

		/// <summary>
		/// Reads the next line and handles it (PING, channel state, events). Only blocking reads
		/// are made. Returns null, and IsConnected turns false, at the end of the stream.
		/// </summary>
		public string ReadLine(bool blocking)
		{
			string line = null;
			try
			{
				line = _Reader.ReadLine();
			}
			catch(IOException)
			{
			}
			catch(ObjectDisposedException)
			{
			}
			if(line == null)
			{
				_IsConnected = false;
				return null;
			}
			IrcMessageData data = MessageParser(line);
			if(data.Command == "PING")
				WriteLine("PONG :" + data.Message);
			if(_ActiveChannelSyncing)
				Sync(data);
			if(OnRawMessage != null)
				OnRawMessage(this, new IrcEventArgs(data));
			if(data.Type == ReceiveType.QueryMessage && OnQueryMessage != null)
				OnQueryMessage(this, new IrcEventArgs(data));
			if(data.Command == "ERROR" && OnError != null)
				OnError(this, new ErrorEventArgs(data));
			return line;
		}

		private void WriteLine(string line)
		{
			lock(_WriteLock)
			{
				if(!_IsConnected)
					throw new ConnectionException("Not connected");
				double wait = _SendDelay - (DateTime.Now - _LastSend).TotalMilliseconds;
				if(wait > 0)
					Thread.Sleep((int)wait);
				try
				{
					byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
					_Stream.Write(bytes, 0, bytes.Length);
				}
				catch(Exception e)
				{
					throw new ConnectionException(e.Message);
				}
				_LastSend = DateTime.Now;
			}
		}

		private void Sync(IrcMessageData data)
		{
			string[] p = data.Parameters;
			bool me = String.Equals(data.Nick, _Nickname, StringComparison.OrdinalIgnoreCase);
			Channel channel = data.Channel == null ? null : GetChannel(data.Channel);
			switch(data.Command)
			{
				case "JOIN":
					if(me && channel == null)
					{
						channel = new Channel(data.Channel);
						_Channels[data.Channel] = channel;
						WriteLine("MODE " + data.Channel);
					}
					if(channel != null)
						AddUser(channel, data.Nick);
					break;
				case "PART":
					RemoveUser(channel, data.Nick);
					break;
				case "KICK":
					if(p.Length > 1)
						RemoveUser(channel, p[1]);
					break;
				case "QUIT":
					foreach(Channel c in ChannelList())
						c.Users.Remove(data.Nick);
					break;
				case "NICK":
					if(p.Length == 0)
						break;
					foreach(Channel c in ChannelList())
					{
						ChannelUser user = (ChannelUser)c.Users[data.Nick];
						if(user == null)
							continue;
						c.Users.Remove(data.Nick);
						user.Nick = p[0];
						c.Users[p[0]] = user;
					}
					if(me)
						_Nickname = p[0];
					break;
				case "353":
					if(channel != null)
						foreach(string name in data.Message.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries))
							AddUser(channel, name);
					break;
				case "TOPIC":
				case "332":
					if(channel != null)
						channel.Topic = data.Message;
					break;
				case "MODE":
				case "324":
					if(channel != null)
						SetModes(channel, data.Message.Split(' '));
					break;
			}
		}

		private Channel[] ChannelList()
		{
			lock(_Channels.SyncRoot)
			{
				Channel[] list = new Channel[_Channels.Count];
				_Channels.Values.CopyTo(list, 0);
				return list;
			}
		}

		private void AddUser(Channel channel, string name)
		{
			ChannelUser user = new ChannelUser();
			user.IsOp = name.StartsWith("@");
			user.IsVoice = name.StartsWith("+");
			user.Nick = name.TrimStart('@', '+');
			channel.Users[user.Nick] = user;
		}

		private void RemoveUser(Channel channel, string nick)
		{
			if(channel == null)
				return;
			if(String.Equals(nick, _Nickname, StringComparison.OrdinalIgnoreCase))
				_Channels.Remove(channel.Name);
			else
				channel.Users.Remove(nick);
		}

		/// <summary>
		/// Applies "+tnk-l key ..." to the channel: o and v to its users, k to Key, l to UserLimit,
		/// b, e and I take a mask and are not kept, other letters go into Mode.
		/// </summary>
		private void SetModes(Channel channel, string[] modes)
		{
			bool add = true;
			int arg = 1;
			foreach(char m in modes[0])
			{
				string value = null;
				if(m == '+' || m == '-')
				{
					add = m == '+';
					continue;
				}
				if("ovkbeI".IndexOf(m) >= 0 || (m == 'l' && add))
					value = arg < modes.Length ? modes[arg++] : null;
				ChannelUser user = value == null ? null : (ChannelUser)channel.Users[value];
				if(m == 'o' && user != null)
					user.IsOp = add;
				else if(m == 'v' && user != null)
					user.IsVoice = add;
				else if(m == 'k')
					channel.Key = add && value != null ? value : "";
				else if(m == 'l')
					channel.UserLimit = add && value != null ? Int32.Parse(value) : 0;
				else if("ovbeI".IndexOf(m) < 0)
					channel.Mode = add ? channel.Mode.Replace(m.ToString(), "") + m : channel.Mode.Replace(m.ToString(), "");
			}
		}
	}
}
