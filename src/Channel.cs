/*
 * Holds one IRC channel's settings (alias, name, server, port, connection type, default colour,
 * auto-connect and joined flags) as plain get/set properties with no validation.
 */
namespace Ixvarel.UltraSlim
{
	/// <summary>
	/// Summary description for Channels.
	/// </summary>
	public class Channel
	{
		private string _Alias;
		private string _ChannelName;
		private bool _AutoConnect;
		private string _DefaultColour;
		private bool _IsJoined;
		private string _ConnectionType;
		private string _Server;
		private int _Port;

		/// <summary>
		/// Leaves every field at its default, so strings start null, Port at 0 and both flags false
		/// until set.
		/// </summary>
		public Channel()
		{

		}

		public string Alias
		{
			get
			{
				return _Alias;
			}
			set
			{
				_Alias = value;
			}
		}
		
		public string ChannelName
		{
			get
			{
				return _ChannelName;
			}
			set
			{
				_ChannelName = value;
			}
		}
		
		public string ConnectionType 
		{
			get
			{
				return _ConnectionType;
			}
			set
			{
				_ConnectionType = value;
			}
		}

		public bool AutoConnect
		{
			get
			{
				return _AutoConnect;
			}
			set
			{
				_AutoConnect = value;
			}
		}
		
		/// <summary>
		/// Only a stored flag; setting it does nothing else in this class.
		/// </summary>
		public bool IsJoined
		{
			get
			{
				return _IsJoined;
			}
			set
			{
				_IsJoined = value;
			}
		}
		
		public string DefaultColour 
		{
			get
			{
				return _DefaultColour;
			}
			set
			{
				_DefaultColour = value;
			}
		}
		public string Server
		{
			get
			{
				return _Server;
			}
			set
			{
				_Server = value;
			}
		}

		public int Port 
		{
			get
			{
				return _Port;
			}
			set
			{
				_Port = value;
			}
		}

	}
}
