/*
 * Holds the IRC client's configuration and the typed lists its display uses. Settings groups
 * login, server, port and channel state with a list of output formats. URL, OutputFormat and
 * Display are plain data holders, and each has an ArrayList-based collection that rejects null
 * adds and casts through a read-only typed indexer. OutputFormatCollection and DisplayCollection
 * also keep a cursor that Up and Down move with wrap-around and that the Get-current methods read.
 * Both can also look up the first entry whose ReceiveType matches.
 */
using System;
using Ixvarel.UltraSlim;
using Meebey.SmartIrc4net;

namespace Ixvarel.UltraSlim
{
	public class Settings	
	{
		/// <summary>
		/// Creates empty channel and format collections and a blank current channel, while
		/// activechannel stays null until it is assigned.
		/// </summary>
		public Settings()
		{				
			_channelcollection		=	new ChannelCollection();
			_currentchannel       	=	new Channel();
			_outputformatcollection	=	new OutputFormatCollection();
		}
		
		private string _LoginName;
		public string LoginDesc          	{ get{ return _LoginDesc; }          	set{ _LoginDesc = value; } }
		private string _LoginDesc;
		public string LoginName          	{ get{ return _LoginName; }           	set{ _LoginName = value; } }			
		public OutputFormatCollection outputformatcollection	{get{return _outputformatcollection;}set{_outputformatcollection=value;}}
		private string[] _ServerList;
		private string _ConfigXML;
		private int _Port=6667;
		/// <summary>
		/// Has no setter, so the line terminator stays "\n" for every instance.
		/// </summary>
		private string _NewLine = "\n";
		private ChannelCollection _channelcollection;
		private Channel _currentchannel;
		private Channel _activechannel;
		private OutputFormatCollection _outputformatcollection;
		private int _SleepMinutes=5000;
		private string _StatusInfo;

		public string StatusInfo				{get{return _StatusInfo;}set{_StatusInfo=value;}}

		public int Port						{get{return _Port;}set{_Port=value;}}
		
		public string[] ServerList				{get{return _ServerList;}set{_ServerList=value;}}
		public string NewLine				{get{return _NewLine;}}
		public string ConfigXML				{get{return _ConfigXML;}set{_ConfigXML=value;}}
		public int SleepMinutes				{get{return _SleepMinutes;}set{_SleepMinutes=value;}}
		public ChannelCollection channelcollection	{get{return _channelcollection;}set{_channelcollection=value;}}
		public Channel currentchannel			{get{return _currentchannel;}set{_currentchannel=value;}}
		public Channel activechannel			{get{return _activechannel;}set{_activechannel=value;}}
	}

	public class URL	
	{
		public URL()
		{			
		}

		private string _URLAddress;

		public string URLAddress {get{return _URLAddress;} set{_URLAddress =value;}}			
	}

	[Serializable]
	public class URLCollection: System.Collections.ArrayList
	{		
		public URLCollection() : base()
		{
		}
		/// <summary>
		/// Copies only elements that are URL instances and drops all others, including nulls. Items
		/// go straight to the base list, so duplicates in the source are kept.
		/// </summary>
		public URLCollection(System.Collections.ICollection ic) : base ()
		{
			foreach(object o in(ic))
			{
				if(o is Ixvarel.UltraSlim.URL)
				{
					base.Add(o);
				}
			}
		}

		/// <summary>
		/// Rejects null with ArgumentException and a repeated URLAddress with ApplicationException,
		/// so this path keeps addresses unique.
		/// </summary>
		public void Add(Ixvarel.UltraSlim.URL u)
		{
			if(u!=null)
			{
				if(!URLExists(u))
					base.Add(u);
				else
					throw new System.ApplicationException("URL with the same ID or Number already exists.");
			}
			else
				throw new System.ArgumentException("Cannot add a null to collection.", "URLCollection");
		}
		/// <summary>
		/// Compares by address with the static String.Equals, which is case-sensitive and treats
		/// two null addresses as equal.
		/// </summary>
		private bool URLExists(Ixvarel.UltraSlim.URL uu)
		{
			foreach(Ixvarel.UltraSlim.URL u in this)
			{
				if(String.Equals(u.URLAddress, uu.URLAddress))
					return true;

			}
			return false;
		}

		/// <summary>
		/// Hides the ArrayList indexer so reads return URL through a cast, and gives no setter.
		/// </summary>
		public new Ixvarel.UltraSlim.URL this[int index] 
		{
			get { return (Ixvarel.UltraSlim.URL)base[index]; }			
		}
	}

	public class OutputFormat
	{
		/// <summary>
		/// Defaults the type to Info, while Visible starts false and HTMLColour starts null.
		/// </summary>
		public OutputFormat()
		{
			_receivetype = ReceiveType.Info;				
		}

		private string _HTMLColour;
		public string HTMLColour	{ get{ return _HTMLColour; }	set{ _HTMLColour = value; } }
		private Meebey.SmartIrc4net.ReceiveType _receivetype;
		public Meebey.SmartIrc4net.ReceiveType receivetype {	get{ return _receivetype; } set{ _receivetype = value; }}
		private bool _Visible;
		public bool Visible	{ get{ return _Visible; }	set{ _Visible = value; } }
	}

	[Serializable]
	public class OutputFormatCollection : System.Collections.ArrayList
	{
		public OutputFormatCollection() : base()
		{
			_CurrentIndex=0;
		}
		public OutputFormatCollection(System.Collections.ICollection ic) : base ()
		{
			foreach(object o in(ic))
			{
				if(o is Ixvarel.UltraSlim.OutputFormat)
				{
					base.Add(o);
				}
			}
		}

		/// <summary>
		/// Advances the cursor and wraps from the last index to 0, so with Count 3 the cursor goes
		/// 0, 1, 2, 0.
		/// </summary>
		public void Up()
		{
			if(_CurrentIndex==Count-1)
				_CurrentIndex=0;
			else
				_CurrentIndex++;
		}
		/// <summary>
		/// Moves the cursor back and wraps from 0 to Count-1, so with Count 3 it goes 0, 2, 1, 0.
		/// </summary>
		public void Down()
		{
			if(_CurrentIndex==0)	
				_CurrentIndex=Count-1;
			else
				_CurrentIndex--;
		}

		public OutputFormat GetCurrentOutputFormat()
		{
			return this[_CurrentIndex];
		}
		/// <summary>
		/// Returns the first format whose type matches, or null when none does.
		/// </summary>
		public OutputFormat GetOutputFormatByReceiveType(Meebey.SmartIrc4net.ReceiveType rt)
		{
			foreach(OutputFormat o in this)
			{
				if(o.receivetype==rt)
					return o;

			}
			return null;
		}

		/// <summary>
		/// Unlike URLCollection, this Add performs no duplicate check, so several formats may share
		/// a ReceiveType.
		/// </summary>
		public void Add(Ixvarel.UltraSlim.OutputFormat o)
		{
			if(o!=null)
			{
				base.Add(o);
			}
			else
				throw new System.ArgumentException("Cannot add a null to collection.", "OutputFormatCollection");
		}
		private bool OutputFormatExists(Meebey.SmartIrc4net.ReceiveType rt)
		{
			foreach(OutputFormat o in this)
			{
				if(o.receivetype==rt)
					return true;
			}
			return false;
		}

		public new OutputFormat this[int index] 
		{
			get { return (OutputFormat)base[index]; }			
		}

		/// <summary>
		/// Cursor read by GetCurrentOutputFormat and moved only by Up and Down.
		/// </summary>
		private int _CurrentIndex;
	}

	public class Display
	{
		public Display(){}
		private string _DisplayText;
		public string DisplayText			{ get{ return _DisplayText; }			set{ _DisplayText = value; } }
		private ReceiveType _receivetype;
		public ReceiveType receivetype 		{ get{ return _receivetype; } 		set{ _receivetype = value; }}
		private Meebey.SmartIrc4net.IrcMessageData _messagedata;
		public Meebey.SmartIrc4net.IrcMessageData messagedata 		{ get{ return _messagedata; } 		set{ _messagedata = value; }}

	}

	[Serializable]
	public class DisplayCollection : System.Collections.ArrayList
	{
		public DisplayCollection() : base()
		{
			_CurrentIndex=0;
		}
		/// <summary>
		/// Keeps only Display instances from the source, and the cursor starts at its default of 0.
		/// </summary>
		public DisplayCollection(System.Collections.ICollection ic) : base ()
		{
			foreach(object o in(ic))
			{
				if(o is Ixvarel.UltraSlim.Display)
				{
					base.Add(o);
				}
			}
		}

		/// <summary>
		/// Wraps the same way as OutputFormatCollection.Up, going from the last index back to 0.
		/// </summary>
		public void Up()
		{
			if(_CurrentIndex==Count-1)
				_CurrentIndex=0;
			else
				_CurrentIndex++;
		}
		public void Down()
		{
			if(_CurrentIndex==0)	
				_CurrentIndex=Count-1;
			else
				_CurrentIndex--;
		}

		/// <summary>
		/// Reads the entry at the cursor through the typed indexer.
		/// </summary>
		public Display GetCurrentDisplay()
		{
			return this[_CurrentIndex];
		}
		/// <summary>
		/// Does a linear search that returns the first display whose type matches, or null.
		/// </summary>
		public Display GetDisplayByReceiveType(ReceiveType rt)
		{
			foreach(Display o in this)
			{
				if(o.receivetype==rt)
					return o;

			}
			return null;
		}

		/// <summary>
		/// Throws on null but accepts duplicate or same-type displays.
		/// </summary>
		public void Add(Ixvarel.UltraSlim.Display o)
		{
			if(o!=null)
			{
				base.Add(o);
			}
			else
				throw new System.ArgumentException("Cannot add a null to collection.", "DisplayCollection");
		}
		private bool DisplayExists(ReceiveType rt)
		{
			foreach(Display o in this)
			{
				if(o.receivetype==rt)
					return true;
			}
			return false;
		}

		public new Display this[int index] 
		{
			get { return (Display)base[index]; }			
		}
		/// <summary>
		/// Index of the current display, shared by Up, Down and GetCurrentDisplay.
		/// </summary>
		private int _CurrentIndex;
	}

	
}
