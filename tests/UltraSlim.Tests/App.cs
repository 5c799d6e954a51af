using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ixvarel.UltraSlim;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UltraSlim.Tests
{
	/// <summary>
	/// Runs the program as Main does (Application.Run(new MainForm())) on a UI thread of its own,
	/// with a working folder that holds the shipped config.xml, optionally edited.
	/// </summary>
	public class App : IDisposable
	{
		public MainForm Form;
		public string Folder = Path.Combine(Path.GetTempPath(), "ultraslim-" + Guid.NewGuid().ToString("N"));
		private Thread _UI;
		private volatile bool _Ready;

		private static int _Count;
		/// <summary>A nick of its own for each run, so that one run's leftovers never clash with the next.</summary>
		public string Nick = "US" + (++_Count) + "x" + new Random().Next(1000);

		public App(bool withConfig = true, Func<string, string> editConfig = null)
		{
			Directory.CreateDirectory(Folder);
			if(withConfig)
				WriteConfig(editConfig);
			Environment.CurrentDirectory = Folder;
			ConnectionThreads.irc = new Meebey.SmartIrc4net.IrcClient();
			ConnectionThreads.tc = new Ixvarel.Telnet.TelnetClient();
			MainForm.mainform = null;
			_UI = new Thread(() =>
			{
				Application.Idle += OnIdle;
				typeof(MainForm).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			});
			_UI.SetApartmentState(ApartmentState.STA);
			_UI.Start();
			Wait(() => _Ready && (Form = MainForm.mainform) != null);
		}

		/// <summary>
		/// The window is ready once its message loop first goes idle: before that, Mono runs another
		/// thread's Invoke on the calling thread itself, beside the window's own start.
		/// </summary>
		private void OnIdle(object sender, EventArgs e)
		{
			if(Thread.CurrentThread != _UI)
				return;
			_Ready = true;
			Application.Idle -= OnIdle;
		}

		public static string ShippedConfig
		{
			get { return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml")); }
		}

		public void WriteConfig(Func<string, string> edit)
		{
			string config = ShippedConfig.Replace("LoginName=\"UltraSlim\"", "LoginName=\"" + Nick + "\"");
			File.WriteAllText(Path.Combine(Folder, "config.xml"), edit == null ? config : edit(config));
		}

		public T On<T>(Func<T> f) { return (T)Form.Invoke(f); }
		public void On(Action a) { Form.Invoke(a); }

		public T Field<T>(string name)
		{
			return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(Form);
		}

		/// <summary>Raises a control's event as a key or click would, through its protected On... method.</summary>
		public void Raise(Control control, string method, EventArgs e)
		{
			On(() => control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[]{e}));
		}

		public string Display { get { return On(() => Field<RichTextBox>("DisplayBox").Text); } }
		public string Status { get { return On(() => Field<Label>("StatusInfo").Text); } }

		public void Menu(string text)
		{
			On(() => { foreach(MenuItem m in Field<RichTextBox>("DisplayBox").ContextMenu.MenuItems) if(m.Text == text) m.PerformClick(); });
		}

		/// <summary>Chooses Connect and waits until the current channel is joined.</summary>
		public void Connect()
		{
			Menu("Connect");
			Wait(() => Status.Contains("[connected]"));
		}

		public void Key(Keys key)
		{
			Raise(Field<TextBox>("CommandBox"), "OnKeyUp", new KeyEventArgs(key));
		}

		public void Type(string line)
		{
			On(() => Field<TextBox>("CommandBox").Text = line);
			Key(Keys.Enter);
		}

		public Color ColourOf(string text)
		{
			return On(() =>
			{
				RichTextBox box = Field<RichTextBox>("DisplayBox");
				box.Select(box.Text.IndexOf(text), text.Length);
				return box.SelectionColor;
			});
		}

		public bool Closed { get { return !_UI.IsAlive; } }

		public static void Wait(Func<bool> condition, int ms = 15000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while(!condition())
			{
				if(DateTime.Now > end)
					throw new TimeoutException("condition not met in time");
				Thread.Sleep(50);
			}
		}

		public void WaitDisplay(string text)
		{
			try { Wait(() => Display.Contains(text)); }
			catch(TimeoutException) { Assert.Contains(text, Display); }
		}

		public void Dispose()
		{
			if(_UI.IsAlive)
			{
				try { Form.BeginInvoke(new MethodInvoker(Form.Close)); } catch(Exception) {}
				_UI.Join(15000);
			}
			// The program leaves the talker connection open when the window closes. Its reader reads
			// ConnectionThreads.tc afresh after each line, so it would move on to the next run's
			// connection and take lines meant for that run: closing the connection ends it.
			object telnet = typeof(Ixvarel.Telnet.TelnetClient).GetField("_TcpClient", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ConnectionThreads.tc);
			if(telnet != null)
				((System.Net.Sockets.TcpClient)telnet).Close();
		}
	}
}
