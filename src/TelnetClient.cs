using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Ixvarel.Telnet
{
	public enum Priority
	{
		High
	}

	public class ConnectionException : Exception
	{
		public ConnectionException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Line based telnet client for talkers: every option the server asks for is refused, and
	/// IAC sequences are kept out of the text that ReadLine returns.
	/// </summary>
	public class TelnetClient
	{
		private const int IAC = 255, DONT = 254, DO = 253, WONT = 252, WILL = 251, SB = 250, GA = 249, SE = 240;

		private TcpClient _TcpClient;
		private NetworkStream _Stream;
		private bool _IsConnected;
		private int _SendDelay;
		private DateTime _LastSend = DateTime.MinValue;
		private object _WriteLock = new object();

		public bool IsConnected			{get{return _IsConnected;}}
		/// <summary>
		/// Least time in ms between two lines sent.
		/// </summary>
		public int SendDelay			{get{return _SendDelay;}set{_SendDelay=value;}}

		/// <summary>
		/// Tries each address in turn; ConnectionException when none answers.
		/// </summary>
		public void Connect(string[] addresses, int port)
		{
			foreach(string address in addresses)
			{
				try
				{
					_TcpClient = new TcpClient(address, port);
					_Stream = _TcpClient.GetStream();
					_IsConnected = true;
					return;
				}
				catch(SocketException)
				{
				}
			}
			throw new ConnectionException("Could not connect to " + String.Join(",", addresses) + " on port " + port);
		}

		/// <summary>
		/// Returns the next line, or the text before a Go Ahead (a prompt). Without blocking it
		/// returns null when nothing has arrived. At the end of the stream IsConnected turns false.
		/// </summary>
		public string ReadLine(bool blocking)
		{
			MemoryStream line = new MemoryStream();
			if(!blocking && !_Stream.DataAvailable)
				return null;

			int b;
			while((b = ReadByte()) != -1)
			{
				if(b == IAC)
				{
					int command = ReadByte();
					if(command == DO || command == WILL)
						Send(new byte[]{IAC, (byte)(command == DO ? WONT : DONT), (byte)ReadByte()});
					else if(command == DONT || command == WONT)
						ReadByte();
					else if(command == SB)
					{
						int last = 0;
						while((b = ReadByte()) != -1 && !(last == IAC && b == SE))
							last = b;
					}
					else if(command == IAC)
						line.WriteByte(IAC);
					else if(command == GA && line.Length > 0)
						break;
				}
				else if(b == '\n')
					break;
				else if(b != '\r' && b != 0)
					line.WriteByte((byte)b);
			}
			if(b == -1 && line.Length == 0)
				return null;
			return Encoding.UTF8.GetString(line.ToArray());
		}

		public void WriteLine(string line, Priority priority)
		{
			Send(Encoding.UTF8.GetBytes(line + "\r\n"));
		}

		private int ReadByte()
		{
			try
			{
				int b = _Stream.ReadByte();
				if(b != -1)
					return b;
			}
			catch(IOException)
			{
			}
			catch(ObjectDisposedException)
			{
			}
			_IsConnected = false;
			return -1;
		}

		private void Send(byte[] bytes)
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
					_Stream.Write(bytes, 0, bytes.Length);
				}
				catch(IOException e)
				{
					throw new ConnectionException(e.Message);
				}
				_LastSend = DateTime.Now;
			}
		}
	}
}
