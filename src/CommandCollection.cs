/*
 * Typed ArrayList of Command objects; the typed Add rejects null with an ArgumentException.
 */
using System;
using System.Collections;

namespace Ixvarel.UltraSlim
{
	[Serializable()]
	public class CommandCollection : ArrayList
	{
		public CommandCollection()
		{
		}

		/// <summary>
		/// Copies only Command elements; other types and null entries fail the is test and are
		/// skipped.
		/// </summary>
		public CommandCollection(System.Collections.ICollection ic)
		{
			foreach (Object i in ic)
			{
				if (i is Command)
					this.Add((Command)i);
			}
		}

		public void Add(Command u)
		{
			if (u != null)
				base.Add(u);
			else
				throw new ArgumentException("Cannot add a null to collection.", "CommandCollection");
		}

	
		public new Command this[int index]
		{
			get
			{
				return (Command)base[index];
			}
		}
	}
}
