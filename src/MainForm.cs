/*
 * Main window of a chat client that talks to IRC and telnet. It builds the controls, creates the
 * helper objects and publishes them in static fields for other classes, then loads config.xml. A
 * line typed in CommandBox goes on Enter through ProcessCommands and out over IRC or telnet,
 * chosen by the current channel, and is echoed back. All output passes through WriteToDisplay,
 * which picks a colour by channel or receive type, appends the text and refreshes the status line.
 * The Connect menu item opens both connections, joins the auto-connect channels and starts the
 * reader threads.
 */
namespace Ixvarel.UltraSlim
{
using System;
using System.Threading;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel pnlMain;
		private System.Windows.Forms.Panel pnlCommand;
		private System.Windows.Forms.TextBox CommandBox;
		private System.Windows.Forms.RichTextBox DisplayBox;
		private System.Windows.Forms.Label StatusInfo;
		private System.Windows.Forms.ContextMenu m_menu;
		private System.Windows.Forms.NotifyIcon m_notifyicon;

		/// <summary>
		/// The form that Main shows; the constructor sets it, and ConnectClick acts through it.
		/// </summary>
		public static MainForm mainform;
		/// <summary>
		/// These statics are assigned once in the constructor and hold the single form's helpers;
		/// the reader threads read ConnectionThreads' own statics, irc and tc.
		/// </summary>
		public static ConnectionThreads connectionthreads;
		public static FormatCommands formatcommands;
		public static ProcessCommands processcommands;
        public static LoadSettings loadsettings;
        public static Ixvarel.Socket.SocketConnection socketconnection;

		/// <summary>
		/// GetSettings replaces this object entirely, so code must read it through the form each
		/// time rather than keep a reference.
		/// </summary>
		public Settings settings;
		public ControlUtil controlutil;
		public URLCollection urlcollection;
		public DelegateWriteToDisplay m_DelegateWriteToDisplay;
		public System.Windows.Forms.Splitter splitter = new Splitter();
		
		/// <summary>
		/// Only the IRC reader thread is kept here; the telnet thread is held in a local.
		/// </summary>
		private Thread m_WorkerThread;

		public MainForm()
		{
			// The controls must exist before CustomComponents attaches menus and the splitter to
			// them, and settings must exist before the loop below reads NewLine.
			InitializeComponent();
			CustomComponents();
			m_DelegateWriteToDisplay = new DelegateWriteToDisplay(WriteToDisplay);
			mainform = this;
			connectionthreads = new ConnectionThreads(this);
			formatcommands = new FormatCommands(this);
			processcommands = new ProcessCommands(this);
			loadsettings = new LoadSettings(this);
            socketconnection = new Ixvarel.Socket.SocketConnection();
			settings = new Settings();
			urlcollection = new URLCollection();

			// Forty empty lines fill the box, so the first real output appears at the bottom once
			// ScrollToBottom runs.
			for(int i=0;i<40;i++)
			{
				DisplayBox.AppendText(settings.NewLine); 
			}

			// GetSettings reports its own failures through WriteToDisplay, which needs settings
			// and DisplayBox, both already set up.
			GetSettings();
			
		}
		
		private void CustomComponents() 
		{
			BuildContextMenu();
			// The icon comes from an embedded resource found relative to this type; BuildTrayIcon
			// copies this.Icon, so it must run after this line.
			this.Icon = new Icon(GetType(), "Icon1.ico");
			BuildTrayIcon();
			controlutil = new ControlUtil(this);
			// The 100 here must match the value passed in MainForm_Resize so the splitter keeps
			// the same layout after a resize.
			controlutil.AddSplitter(DisplayBox, pnlCommand, false, 100);
		}

		private void InitializeComponent() 
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.pnlMain = new System.Windows.Forms.Panel();
			this.DisplayBox = new System.Windows.Forms.RichTextBox();
			this.m_menu = new System.Windows.Forms.ContextMenu();
			this.pnlCommand = new System.Windows.Forms.Panel();
			this.StatusInfo = new System.Windows.Forms.Label();
			this.CommandBox = new System.Windows.Forms.TextBox();
			this.pnlMain.SuspendLayout();
			this.pnlCommand.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlMain
			// 
			this.pnlMain.Controls.Add(this.DisplayBox);
			this.pnlMain.Controls.Add(this.pnlCommand);
			this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlMain.Location = new System.Drawing.Point(0, 0);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.Size = new System.Drawing.Size(552, 385);
			this.pnlMain.TabIndex = 0;
			// 
			// DisplayBox
			// 
			this.DisplayBox.AutoWordSelection = true;
			this.DisplayBox.BackColor = System.Drawing.Color.Black;
			this.DisplayBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.DisplayBox.ContextMenu = this.m_menu;
			this.DisplayBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.DisplayBox.ForeColor = System.Drawing.Color.Silver;
			this.DisplayBox.Location = new System.Drawing.Point(0, 0);
			this.DisplayBox.Name = "DisplayBox";
			this.DisplayBox.ReadOnly = true;
			this.DisplayBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			this.DisplayBox.Size = new System.Drawing.Size(552, 344);
			this.DisplayBox.TabIndex = 1;
			this.DisplayBox.Text = "";
			this.DisplayBox.TextChanged += new System.EventHandler(this.DisplayBox_TextChanged);
			this.DisplayBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.DisplayBox_LinkClicked);
			this.DisplayBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DisplayBox_KeyUp);
			this.DisplayBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.DisplayBox_KeyPress);
			// 
			// pnlCommand
			// 
			this.pnlCommand.BackColor = System.Drawing.Color.Transparent;
			this.pnlCommand.Controls.Add(this.StatusInfo);
			this.pnlCommand.Controls.Add(this.CommandBox);
			this.pnlCommand.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlCommand.Location = new System.Drawing.Point(0, 345);
			this.pnlCommand.Name = "pnlCommand";
			this.pnlCommand.Size = new System.Drawing.Size(552, 40);
			this.pnlCommand.TabIndex = 0;
			// 
			// StatusInfo
			// 
			this.StatusInfo.BackColor = System.Drawing.Color.Transparent;
			this.StatusInfo.Dock = System.Windows.Forms.DockStyle.Top;
			this.StatusInfo.Location = new System.Drawing.Point(0, 0);
			this.StatusInfo.Name = "StatusInfo";
			this.StatusInfo.Size = new System.Drawing.Size(552, 16);
			this.StatusInfo.TabIndex = 2;
			this.StatusInfo.Text = "                             [Status Information]";
			// 
			// CommandBox
			// 
			this.CommandBox.BackColor = System.Drawing.Color.Black;
			this.CommandBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.CommandBox.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.CommandBox.ForeColor = System.Drawing.Color.Silver;
			this.CommandBox.Location = new System.Drawing.Point(0, 22);
			this.CommandBox.Name = "CommandBox";
			this.CommandBox.Size = new System.Drawing.Size(552, 18);
			this.CommandBox.TabIndex = 0;
			this.CommandBox.Text = "";
			this.CommandBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.CommandBox_KeyUp);
			this.CommandBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CommandBox_KeyPress);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 11);
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(552, 385);
			this.Controls.Add(this.pnlMain);
			this.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ForeColor = System.Drawing.Color.Silver;
			this.Name = "MainForm";
			this.Opacity = 0.95;
			this.Text = "UltraSlim IRC";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.Resize += new System.EventHandler(this.MainForm_Resize);
			this.pnlMain.ResumeLayout(false);
			this.pnlCommand.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		private void BuildContextMenu() 
		{
			m_menu.MenuItems.Add(0,new MenuItem("Connect",new EventHandler(this.ConnectClick)));
			m_menu.MenuItems.Add(1,new MenuItem("Load Settings",new EventHandler(this.LoadSettings)));
		}

		private void BuildTrayIcon() 
		{
			m_notifyicon = new NotifyIcon();
			m_notifyicon.Icon = this.Icon;
			m_notifyicon.Text = this.Text;
			m_notifyicon.ContextMenu = new ContextMenu();
			m_notifyicon.ContextMenu.MenuItems.Add(0,new MenuItem("Show",new EventHandler(this.Show_Click)));
			m_notifyicon.ContextMenu.MenuItems.Add(1,new MenuItem("Hide",new EventHandler(this.Hide_Click)));
			m_notifyicon.ContextMenu.MenuItems.Add(2,new MenuItem("Exit",new EventHandler(this.Exit_Click)));
			m_notifyicon.Visible = true;
		}

		[STAThread]
		static void Main() 
		{
			Application.Run(new MainForm());
		}

		/// <summary>
		/// If either step throws, the earlier settings object stays in place.
		/// </summary>
		private void GetSettings()
		{
			try
			{
					settings.ConfigXML = loadsettings.ReadConfigFile();

					//Load all our settings from the XML (client info, servers, channels, etc)
					settings = loadsettings.LoadSettingsXML(settings.ConfigXML);
					// Moves the channel cursor as the Up arrow does, then caches the channel it
					// lands on for sending and for the status line.
					settings.channelcollection.Up();
					settings.currentchannel = settings.channelcollection.GetCurrentChannel();

			}
			catch(Exception ge_exc)
			{
				WriteToDisplay("Get Settings Error: " + ge_exc.Message, Meebey.SmartIrc4net.ReceiveType.Error, null);
			}
		}
		private void DisplayBox_TextChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// ColorTranslator.FromHtml accepts forms such as "#ffffff" and known colour names. If it
		/// throws, Color.FromName is tried, which returns a colour instead of throwing for a name
		/// it does not know.
		/// </summary>
		public Color GetColourFromHex(string hex)
		{
			Color c;
			try
			{
				c = ColorTranslator.FromHtml(hex);
			}
			catch
			{
				c = Color.FromName(hex);
			}
			return c;
		}

		private void DisplayBox_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e) 
		{
			string link = e.LinkText;
			if(link != null && link.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
				link = "http://" + link;
			Uri uri;
			// Only http and https links are opened, in the desktop's browser through xdg-open (Mono
			// starts no browser for a bare URL); any other scheme is still recorded below but
			// never launched.
			if(Uri.TryCreate(link, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
				System.Diagnostics.Process.Start("xdg-open", "\"" + uri.AbsoluteUri + "\"");
			// The original link text is recorded, without the added scheme.
			urlcollection.Add(e.LinkText);
		}

		public void WriteToDisplay(string s, Meebey.SmartIrc4net.ReceiveType rt, Meebey.SmartIrc4net.IrcMessageData ms)
		{
			// The receive type's name becomes the last field of the status line.
			settings.StatusInfo = rt.ToString();

			try
			{
				if(rt == Meebey.SmartIrc4net.ReceiveType.Talk || rt == Meebey.SmartIrc4net.ReceiveType.QueryMessage || rt == Meebey.SmartIrc4net.ReceiveType.ChannelMessage)
				{
					//Set Channel (So the status bar updates correctly)
					if(ms != null)
						settings.activechannel = SetActiveChannel(ms.Channel);

					//Set the text colour for this channel; a private message, or a channel not in
					//the settings, takes the colour of its type
					if(settings.activechannel != null)
						DisplayBox.SelectionColor = GetColourFromHex(settings.activechannel.DefaultColour);
					else
						SetColor(rt);
				}
				else
				{
					//Set the color we will be writing to the display
					SetColor(rt);
				}

			}
			catch(Exception wtde_exc)
			{
				// A failure while picking the colour is shown, but the message below is still
				// written.
				DisplayBox.AppendText("Write to display error: " + wtde_exc.Message + settings.NewLine);
			}

			DisplayBox.AppendText(s + settings.NewLine);
			// ScrollToBottom leaves an empty selection at the end, so the SelectionColor set on
			// the next call applies to the text appended after it.
			ScrollToBottom(DisplayBox);

			CommandBox.SelectionStart = CommandBox.Text.Length;
			CommandBox.Focus();

			UpdateStatusInfo();
		}

		public Channel SetActiveChannel(string ChannelName)
		{
			return settings.channelcollection.GetChannelByName(ChannelName);
		}


		public void SetColor(Meebey.SmartIrc4net.ReceiveType rt)
		{
			// Any failure here, such as no format for the type, is caught by the try in
			// WriteToDisplay.
			DisplayBox.SelectionColor = GetColourFromHex(settings.outputformatcollection.GetOutputFormatByReceiveType(rt).HTMLColour);
		}

		public void ConnectToIRC()
		{
			try
			{
				// Errors are shown rather than rethrown, so ConnectClick carries on to
				// JoinChannels after a failed connect.
				if(!ConnectionThreads.irc.IsConnected)
				{
					connectionthreads.Connect();
				}
			}
			catch(Exception cti_exc)
			{
				WriteToDisplay("Connection Error: " + cti_exc.Message, Meebey.SmartIrc4net.ReceiveType.Error, null);
			}
		}

		public void ConnectToTelnet()
		{
			try
			{
				if(!ConnectionThreads.tc.IsConnected)
				{
					connectionthreads.TelnetConnect();
				}
			}
			catch(Exception ctt_exc)
			{
				WriteToDisplay("Connection Error: " + ctt_exc.Message, Meebey.SmartIrc4net.ReceiveType.Error, null);
			}
		}

		/// <summary>
		/// Closes the window on its own thread, as closing it by hand does.
		/// </summary>
		public static void Exit()
		{
			// Invoke runs Close on the window's own thread and blocks the caller until it returns.
			mainform.Invoke(new MethodInvoker(mainform.Close));
		}

		/// <summary>
		/// Each click makes new reader threads, each with its own ConnectionThreads. The IRC thread
		/// is not a background thread, so it keeps the process alive until ReadIRC returns.
		/// </summary>
		protected void ConnectClick(Object who, EventArgs e) 
		{
            try
            {
                //Open a new connection
                mainform.ConnectToIRC();
                // Joining comes after the connect; if the connect failed, JoinChannels stops
                // silently on a ConnectionException.
                mainform.JoinChannels();
                mainform.ConnectToTelnet();

                //Listen Thread
                m_WorkerThread = new Thread(new ThreadStart(WorkerThreadFunctionReadIRC));
                m_WorkerThread.Name = "Connection Thread";
                m_WorkerThread.Start();

                //Telnet listen thread; it must not keep the process alive once the window has closed
                Thread telnetThread = new Thread(new ThreadStart(WorkerThreadFunctionReadTelnet));
                telnetThread.IsBackground = true;
                telnetThread.Start();
            }
            catch (Exception cc_exc)
            {
                WriteToDisplay("Connection Error: " + cc_exc.Message, Meebey.SmartIrc4net.ReceiveType.Error, null);
            }
		}

		/// <summary>
		/// Rereads config.xml and replaces settings, which also resets the current channel
		/// selection.
		/// </summary>
		protected void LoadSettings(Object who, EventArgs e) 
		{
			try
			{
				GetSettings();
			}
			catch(Exception ls_exc)
			{
				WriteToDisplay("Load Settings Error: " + ls_exc.Message, Meebey.SmartIrc4net.ReceiveType.Error, null);
			}
		}

		private void WorkerThreadFunctionReadIRC()
		{
			ConnectionThreads ct = new ConnectionThreads(this);
			ct.ReadIRC();
		}

		private void WorkerThreadFunctionReadTelnet()
		{
			ConnectionThreads ct = new ConnectionThreads(this);
			ct.ReadTelnet();
		}

		public void JoinChannels()
		{
			try
			{
				foreach(Channel c in settings.channelcollection)
				{
					if(c.AutoConnect)
							ConnectionThreads.irc.RfcJoin(c.ChannelName);
				}
			}
			catch(Meebey.SmartIrc4net.ConnectionException)
			{
				// A ConnectionException stops the loop without a message; any other exception is
				// shown and also stops the remaining joins.
				return;
			}
			catch(Exception jc_exc)
			{
				WriteToDisplay("Channel Error: " + jc_exc.Message, Meebey.SmartIrc4net.ReceiveType.Error,null);
			}
		}

		private void ScrollToBottom(RichTextBox box)
		{
			box.Focus();
			// An empty selection at the end puts the caret after the last character, so
			// ScrollToCaret brings the newest line into view.
			box.Select(box.Text.Length, 0);
			box.ScrollToCaret();
		}

		private void CommandBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// These three characters are marked handled so the box does not process them; Enter
			// itself is acted on in CommandBox_KeyUp.
			switch(e.KeyChar)
			{
				case '\r':
					e.Handled = true;
					break;
				case (char)1:
					e.Handled = true;
					break;
				case (char)26:
					e.Handled = true;
					break;
			}
		}

		private void DisplayBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			CommandBox.SelectionStart = CommandBox.Text.Length;
			CommandBox.Focus();
			// Keys typed into the read-only display are redirected to the end of CommandBox;
			// typing "h" with the display focused appends "h".
			CommandBox.Text += e.KeyChar.ToString();
			CommandBox.SelectionStart = CommandBox.Text.Length;
			CommandBox.Focus();
		}

		private void DisplayBox_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
		}
		private void CommandBox_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Up and Down move the current channel through the collection; the status line is
			// refreshed after every key release, whichever key it was.
			switch(e.KeyCode)
			{
				case Keys.Up:
					settings.channelcollection.Up();
					settings.currentchannel = settings.channelcollection.GetCurrentChannel();
					break;
				case Keys.Down:
					settings.channelcollection.Down();
					settings.currentchannel = settings.channelcollection.GetCurrentChannel();
					break;
				case Keys.Left:
					break;
				case Keys.Right:
					break;
				case Keys.Enter:
					KeyPressEnter(sender,e);
					break;
			}

			UpdateStatusInfo();

		}

		private void KeyPressEnter(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			Command m_command;
			// An empty line does nothing but clear the box.
			if(!CommandBox.Text.Equals(""))
			{
				try
				{
					m_command = processcommands.ProcessCommandLine(CommandBox.Text);
		
					// The transport follows the current channel, not the command's target, so
					// "/msg bob hi" goes out over telnet while a telnet channel is selected.
					if(settings.currentchannel.ConnectionType.Equals("IRC"))
						SendIRCMessage(m_command);
					else
						SendTelnetMessage(m_command);

					// The send methods catch their own errors, so this echo appears even after a
					// failed send, below the error line.
					WriteToDisplay(m_command.DisplayMessage,Meebey.SmartIrc4net.ReceiveType.Notice,null);
				}
				catch(Exception kpe_exc)
				{
					WriteToDisplay("Command Error: " + kpe_exc.Message, Meebey.SmartIrc4net.ReceiveType.Error, null);
				}
			}
			CommandBox.SelectionStart = CommandBox.Text.Length;
			CommandBox.Focus();
			// The box is cleared whether or not the command succeeded.
			CommandBox.Text = "";			
		}

		private void SendIRCMessage(Command c)
		{
			try
			{
				// The target is the command's channel name, which /msg and .tell set to a nick or
				// channel from the typed line.
				ConnectionThreads.irc.SendMessage(c.SendType, c.channel.ChannelName, c.Message);
			}
			catch(Exception smc_exc)
			{
				WriteToDisplay("Send Message Error: " + smc_exc.Message, Meebey.SmartIrc4net.ReceiveType.Error, null);
			}
		}

		private void SendTelnetMessage(Command c)
		{
            try
            {
                // Telnet gets only the message text, with no target.
                ConnectionThreads.tc.WriteLine(c.Message, Ixvarel.Telnet.Priority.High);
            }
            catch (Exception smc_exc)
            {
                WriteToDisplay("Send Message Error: " + smc_exc.Message, Meebey.SmartIrc4net.ReceiveType.Error, null);
         
            }

		}

		public void UpdateStatusInfo()
		{
			string connected_status="";

			try
			{
				//Connection status

					if(ConnectionThreads.irc.IsConnected && ConnectionThreads.irc.IsJoined(settings.currentchannel.ChannelName,settings.LoginName))
						connected_status = "connected";
					else
						connected_status = "disconnected";

				// Each field is padded to 15 characters: channel "#dev" (4 characters) is followed
				// by 11 spaces.
				StatusInfo.Text = "     [" + 
					settings.currentchannel.ChannelName + "]" +
					GetSpaces(15,settings.currentchannel.ChannelName.Length) +
					"[" + 
					connected_status + "]" +
					GetSpaces(15,connected_status.Length) +
					"[" +
					ConnectionThreads.irc.Nickname + "]" +
					GetSpaces(15,ConnectionThreads.irc.Nickname.Length) +
					"[" +
					settings.StatusInfo +
					"]";

			}
			catch(Exception usb_exc)
			{
				// Written straight to the display: WriteToDisplay would call this method again.
				DisplayBox.AppendText("Set Status Error: " + usb_exc.Message + settings.NewLine);
			}


		}

		/// <summary>
		/// Returns total minus used spaces; if used is at least total, the loop does not run and
		/// the string is empty.
		/// </summary>
		private string GetSpaces(int TotalSpaceCount, int UsedSpaceCount)
		{
			string spaces="";

			TotalSpaceCount = TotalSpaceCount - UsedSpaceCount;

			for(int i=0;i<TotalSpaceCount;i++)
			{
				spaces = spaces + " ";
			}

			return spaces;
		}

		private void MainForm_Load(object sender, EventArgs e) 
		{
		}

		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) 
		{
			try
			{
				ConnectionThreads.irc.Disconnect();
				// Polls every 100 ms on the window thread, writing "Disconnecting" each time,
				// until the client reports it is disconnected. Errors are shown and the close
				// still proceeds, because e.Cancel is never set.
				while(ConnectionThreads.irc.IsConnected)
				{
					System.Threading.Thread.Sleep(100);
					WriteToDisplay("Disconnecting",Meebey.SmartIrc4net.ReceiveType.Notice,null);
				}
			}
			catch(Exception me_exc)
			{
				WriteToDisplay("Close Form Error: " + me_exc.Message, Meebey.SmartIrc4net.ReceiveType.Error,null);
			}
		}

		private void MainForm_Resize(object sender, EventArgs e) 
		{
			controlutil.ResizeSplitter(DisplayBox,pnlCommand,false,100);
		}

		protected override void Dispose( bool disposing ) 
		{
			try
			{
				if( disposing ) 
				{
					// Disposing the tray icon removes it from the notification area. Exceptions
					// from disposal are swallowed by the empty catch.
					m_notifyicon.Dispose();
				}
				base.Dispose( disposing );
			}
			catch{}
		}

		protected void Exit_Click(Object sender, EventArgs e) 
		{
			// Close raises Closing, so exiting from the tray also disconnects IRC first.
			Close();
		}

		protected void Hide_Click(Object sender, EventArgs e) 
		{
			// Hiding leaves the tray icon, whose Show item brings the window back.
			Hide();
		}

		protected void Show_Click(Object sender, EventArgs e) 
		{
			Show();
		}

	}

}
