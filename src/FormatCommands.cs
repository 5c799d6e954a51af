namespace Ixvarel.UltraSlim
{
	/// <summary>
	/// Summary description for FormatCommands.
	/// </summary>
	public class FormatCommands
	{
		/// <summary>
		/// Holds the MainForm reference and has no other members.
		/// </summary>
		private MainForm mainform;
		public FormatCommands(MainForm form)
		{
			mainform = form;
		}

	}
}
