/*
 * Joins a test as a second client over TCP on a local port. A background thread collects every
 * received line into a locked list, which Has and WaitFor search. On the IRC port the constructor
 * registers with NICK and USER, then blocks until the 001 welcome arrives or the wait times out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace UltraSlim.Tests
{
	/// <summary>
	/// A second client on the IRC server or the talker that stubs/start-servers.sh starts, as config.xml names them.
	/// </summary>
	public class Peer : IDisposable
	{
		public const int IrcPort = 6667, TalkerPort = 7000;
		private static int _Count;
		public string Nick = "bob" + (++_Count) + "x" + new Random().Next(100);
		private TcpClient _Client;
		private StreamWriter _Writer;
		private List<string> _Lines = new List<string>();

		public Peer(int port)
		{
			_Client = new TcpClient("127.0.0.1", port);
			_Writer = new StreamWriter(_Client.GetStream());
			_Writer.AutoFlush = true;
			_Writer.NewLine = "\r\n";
			StreamReader reader = new StreamReader(_Client.GetStream());
			Thread t = new Thread(() =>
			{
				try
				{
					string line;
					while((line = reader.ReadLine()) != null)
					{
						lock(_Lines) _Lines.Add(line);
						// Substring(4) keeps everything after "PING", so "PING :x" is answered as
						// "PONG :x".
						if(line.StartsWith("PING"))
							Send("PONG" + line.Substring(4));
					}
				}
				catch(Exception) {}
			});
			t.IsBackground = true;
			t.Start();
			if(port == IrcPort)
			{
				Send("NICK " + Nick);
				Send("USER " + Nick + " 0 * :peer");
				WaitFor(" 001 ");
			}
		}

		/// <summary>
		/// The reader thread answers PINGs while test code also sends, so writes are serialised on
		/// the writer.
		/// </summary>
		public void Send(string line) { lock(_Writer) _Writer.WriteLine(line); }

		public bool Has(string text)
		{
			lock(_Lines) return _Lines.Exists(l => l.Contains(text));
		}

		public string WaitFor(string text)
		{
			try { App.Wait(() => Has(text)); }
			catch(TimeoutException) { throw new TimeoutException("peer never got: " + text + "\n" + String.Join("\n", _Lines)); }
			// Find returns the first received line that contains the text, not the newest one.
			lock(_Lines) return _Lines.Find(l => l.Contains(text));
		}

		public void Dispose() { _Client.Close(); }
	}
}
