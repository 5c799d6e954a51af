/*
 * Carries one command: its operation character, IRC command name, raw, display and split message
 * text, target channel and a SmartIrc4net SendType. Properties store and return values directly
 * without checks.
 */
using System.Windows.Forms;
using Meebey.SmartIrc4net;

namespace Ixvarel.UltraSlim
{
	/// <summary>
	/// Summary description for Commands.
	/// </summary>
	public class Command
	{
		private char _Operation;
		private string _IRCCommand;
		private string _Message;
		private string _DisplayMessage;
		private Channel _channel;
		private string _RawMessage;
		private string[] _MessageArray;
		private SendType _SendType;

		/// <summary>
		/// Creating a Channel here keeps channel non-null after construction, and SendType starts
		/// as Message unless a caller changes it.
		/// </summary>
		public Command()
		{
			_channel = new Channel();
			_SendType = SendType.Message;
		}

		public char Operation
		{
			get
			{
				return _Operation;
			}
			set
			{
				_Operation = value;
			}
		}
		
		public string IRCCommand
		{
			get
			{
				return _IRCCommand;
			}
			set
			{
				_IRCCommand = value;
			}
		}
		
		public SendType SendType
		{
			get
			{
				return _SendType;
			}
			set
			{
				_SendType = value;
			}
		}
		
		public string Message
		{
			get
			{
				return _Message;
			}
			set
			{
				_Message = value;
			}
		}
		
		public string DisplayMessage
		{
			get
			{
				return _DisplayMessage;
			}
			set
			{
				_DisplayMessage = value;
			}
		}
		
		/// <summary>
		/// Returns the stored array itself, so element changes show through this property.
		/// </summary>
		public string[] MessageArray
		{
			get
			{
				return _MessageArray;
			}
			set
			{
				_MessageArray = value;
			}
		}
		
		public Channel channel
		{
			get
			{
				return _channel;
			}
			set
			{
				_channel = value;
			}
		}

		public string RawMessage
		{
			get
			{
				return _RawMessage;
			}
			set
			{
				_RawMessage = value;
			}
		}

	}
}
