/*
 * Reads the client's configuration from config.xml in the working directory and turns it into a
 * Settings object. ReadConfigFile returns the file as one string, and LoadSettingsXML parses that
 * string, so they are called in that order, as MainForm.GetSettings does. LoadSettingsXML fills in
 * the login data, one Channel per Channel element and one OutputFormat per OutputFormat element. A
 * missing required attribute, or a number or flag that will not parse, ends the whole load with an
 * exception.
 */
namespace Ixvarel.UltraSlim
{
using System;
using System.Xml;
using System.Text;
using System.IO;

	public class LoadSettings
	{
		private MainForm mainform;

		public LoadSettings(MainForm form)
		{
			this.mainform = form;
		}

		public string ReadConfigFile()
		{
			//Sets the configfile
			string fileconfig = "config.xml";
			FileStream fs = null;
			StreamReader sr = null;

			string fileline="";
			StringBuilder sb = new StringBuilder();
			string filesettings="";

			if ( !File.Exists(fileconfig))
			{
				throw new Exception("File Not Found");
			}

			try
			{
				fs = new FileStream(fileconfig, FileMode.Open,FileAccess.Read);
				sr = new StreamReader(fs);
				sr.BaseStream.Seek(0,SeekOrigin.Begin);
				
				fileline = sr.ReadLine();
				
				while(fileline != null)
				{
					// Lines are appended with no separator, so the file's line breaks vanish: a
					// value split over two lines comes back with nothing between its halves.
					sb.Append(fileline);
					fileline = sr.ReadLine();
				}
                sr.Close();
				fs.Close();
			}
			catch(Exception rcf_exc)
			{
				throw rcf_exc;				
			}
			finally
			{
				if (sr!=null)
					sr.Close();
				if (fs!=null)
					fs.Close();
			}

			filesettings = sb.ToString();
			return filesettings;
		}

		public Settings LoadSettingsXML(string ConfigXML)
		{
			Settings s = new Settings();
			ConfigXML = ConfigXML.Trim();
			XmlNodeList mynode, mychannelnode, myoutputformatnode;
			XmlDocument myconfig;
			string myserverlist = "";

			try
			{

				//Load config
				myconfig = new XmlDocument();
				// With no resolver, external DTDs and entities that the file references are not
				// fetched.
				myconfig.XmlResolver = null;
				myconfig.LoadXml(ConfigXML);

				//config/userinfo
				mynode= myconfig.GetElementsByTagName("LoginInfo");
				// Every LoginInfo element at any depth is read in turn, and each one overwrites
				// the one before, so the last one wins.
				foreach(XmlNode n in mynode)
				{
					try
					{
						s.LoginName = n.Attributes["LoginName"].Value;
						s.LoginDesc = n.Attributes["LoginDesc"].Value;
						myserverlist = n.Attributes["ServerList"].Value;
						// The split does not trim, so "a, b" yields "a" and " b".
						s.ServerList = myserverlist.Split(new Char[] {','});
						s.Port = Int32.Parse(n.Attributes["Port"].Value);
					}
					catch(Exception lsxml_mynode_exc)
					{
                        throw lsxml_mynode_exc;
					}
				}

				//config/channel
				mychannelnode= myconfig.GetElementsByTagName("Channel");
				foreach(XmlNode n in mychannelnode)
				{
					Channel c = new Channel();
					c.Alias = n.Attributes["Alias"].Value;
					c.ChannelName = n.Attributes["ChannelName"].Value;
					c.AutoConnect = bool.Parse(n.Attributes["AutoConnect"].Value);
					// These two use ?. so an absent attribute leaves null instead of throwing,
					// unlike the three lines above.
					c.DefaultColour = n.Attributes["DefaultColour"]?.Value;
					c.ConnectionType = n.Attributes["ConnectionType"]?.Value;
				

					// If Server or Port is absent, or Port is not an integer, the catch replaces
					// ConnectionType and DefaultColour even when the element set them. A Server
					// read before a failing Port is kept.
					try
					{
						c.Server = n.Attributes["Server"].Value;
						c.Port = Int32.Parse(n.Attributes["Port"].Value);
					}
					catch
					{
						c.ConnectionType = "IRC"; //Old versions do not have this option
						c.DefaultColour = "#ffffff"; //Old versions do not have this option
					}

					s.channelcollection.Add(c);
				}

				//config/outputformat
				myoutputformatnode= myconfig.GetElementsByTagName("OutputFormat");

				foreach(XmlNode n in myoutputformatnode)
				{
					OutputFormat of = new OutputFormat();

					try
					{
						// The attribute must name a ReceiveType member with matching case, such as
						// Error; anything else makes Enum.Parse throw and fails the load.
						of.receivetype = (Meebey.SmartIrc4net.ReceiveType)System.Enum.Parse(typeof(Meebey.SmartIrc4net.ReceiveType),n.Attributes["ReceiveType"].Value);
						of.HTMLColour = n.Attributes["Colour"].Value;
						of.Visible = bool.Parse(n.Attributes["Visible"].Value);
					}
					catch(Exception lsxml_myoutputformatnode_exc)
					{
						throw lsxml_myoutputformatnode_exc;
					}

					s.outputformatcollection.Add(of);
				}
			}
			catch(Exception lsxml_exc)
			{
				throw lsxml_exc;
			}

			return s;
		}


	}
}
