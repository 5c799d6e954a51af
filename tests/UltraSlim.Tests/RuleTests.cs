/*
 * Unit checks that run without the window. The first test loads settings from an XML string. The
 * second plays a telnet server on a loopback listener bound to port 0, so the system picks a free
 * port, and checks what TelnetClient returns and what it sends back.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Ixvarel.Telnet;
using Ixvarel.UltraSlim;
using Meebey.SmartIrc4net;
using Xunit;

namespace UltraSlim.Tests
{
	public class RuleTests
	{
		[Fact]
		public void LoadSettingsXML_ReadsConfigAndDefaultsOldChannels()
		{
			LoadSettings load = new LoadSettings(null);
			// The string is padded with spaces and its second channel has no ConnectionType or
			// DefaultColour, to see what loading fills in.
			Settings s = load.LoadSettingsXML(" <config><LoginInfo LoginName=\"n\" LoginDesc=\"d\" ServerList=\"a,b\" Port=\"7\"/>"
				+ "<Channel Alias=\"x\" ChannelName=\"#old\" AutoConnect=\"true\" DefaultColour=\"#123456\" ConnectionType=\"NUTS\"/>"
				+ "<Channel Alias=\"y\" ChannelName=\"#older\" AutoConnect=\"false\"/>"
				+ "<OutputFormat ReceiveType=\"Join\" Colour=\"Red\" Visible=\"false\"/></config> ");
			Assert.Equal(new string[]{"a", "b"}, s.ServerList);
			Assert.Equal(7, s.Port);
			// Both channels end up as IRC with #ffffff, even the first, whose attributes give NUTS
			// and #123456. Its AutoConnect value of true is kept.
			Assert.Equal(new object[]{"IRC", "#ffffff", true}, new object[]{s.channelcollection[0].ConnectionType, s.channelcollection[0].DefaultColour, s.channelcollection[0].AutoConnect});
			Assert.Equal(new object[]{"IRC", "#ffffff"}, new object[]{s.channelcollection[1].ConnectionType, s.channelcollection[1].DefaultColour});
			Assert.False(s.outputformatcollection.GetOutputFormatByReceiveType(ReceiveType.Join).Visible);
			// A LoginInfo without ServerList or Port makes loading throw NullReferenceException,
			// which this test expects.
			Assert.Throws<NullReferenceException>(() => load.LoadSettingsXML("<config><LoginInfo LoginName=\"n\"/></config>"));
		}

		[Fact]
		public void TelnetClient_RefusesOptionsAndKeepsIacOutOfText()
		{
			// Nothing is expected to listen on loopback port 1, so the single address fails and
			// Connect throws the telnet ConnectionException.
			Assert.Throws<Ixvarel.Telnet.ConnectionException>(() => new TelnetClient().Connect(new string[]{"127.0.0.1"}, 1));
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			TelnetClient tc = new TelnetClient();
			tc.Connect(new string[]{"127.0.0.1"}, ((IPEndPoint)listener.LocalEndpoint).Port);
			using(TcpClient server = listener.AcceptTcpClient())
			{
				NetworkStream s = server.GetStream();
				// The bytes are, in order: 255 253 1 (DO 1); "hi"; a subnegotiation 255 250 … 255
				// 240, which is skipped; 255 251 3 (WILL 3); "!"; then CR LF, which ends the line
				// as "hi!". After that comes "Go" followed by 255 249 (GA), which is returned as a
				// prompt.
				byte[] sent = {255, 253, 1, (byte)'h', (byte)'i', 255, 250, 24, 1, 255, 240, 255, 251, 3, (byte)'!', 13, 10, (byte)'G', (byte)'o', 255, 249};
				s.Write(sent, 0, sent.Length);
				Assert.Equal("hi!", tc.ReadLine(true));
				Assert.Equal("Go", tc.ReadLine(true));
				byte[] answer = new byte[6];
				// Read may return fewer bytes than asked for, so the loop runs until all six have
				// arrived.
				for(int n = 0; n < 6; )
					n += s.Read(answer, n, 6 - n);
				// The DO for option 1 was answered with WONT 1, and the WILL for option 3 with
				// DONT 3, in the order they were read.
				Assert.Equal(new byte[]{255, 252, 1, 255, 254, 3}, answer);
				server.Close();
				// Once the server side is closed, ReadByte gets -1 while the line is still empty.
				// ReadLine then gives null, and IsConnected turns false.
				Assert.Null(tc.ReadLine(true));
				Assert.False(tc.IsConnected);
			}
			listener.Stop();
		}
	}
}
