namespace Ixvarel.Socket
{
	/// <summary>
	/// Socket connection helper; MainForm only creates it.
	/// </summary>
	public class SocketConnection
	{
		public SocketConnection()
		{
		}
	}
}
