/*
 * Declares the callback signature for writing an IRC line to the display.
 */
using Meebey.SmartIrc4net;

namespace Ixvarel.UltraSlim
{
	public delegate void DelegateWriteToDisplay(string s,Meebey.SmartIrc4net.ReceiveType rt, Meebey.SmartIrc4net.IrcMessageData ms);
}
