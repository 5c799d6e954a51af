/*
 * Holds the list of Channel objects with a wrap-around cursor: Up and Down move _CurrentIndex in a
 * ring, GetCurrentChannel reads the item at it, and Add rejects a channel whose ChannelName is
 * already present.
 */
using System;
using System.Collections;

namespace Ixvarel.UltraSlim
{
	[Serializable()]
	public class ChannelCollection : ArrayList
	{
		private int _CurrentIndex;

		public ChannelCollection()
		{
			_CurrentIndex = 0;
		}

		/// <summary>
		/// Copies only the Channel items of ic and skips other objects. It does not make the name
		/// check that Add makes, so duplicates in ic are kept.
		/// </summary>
		public ChannelCollection(System.Collections.ICollection ic)
		{
			foreach (Object i in ic)
			{
				if (i is Channel)
					base.Add(i);
			}
		}

		/// <summary>
		/// Wraps from the last item back to the first; with 3 channels, index 2 becomes 0.
		/// </summary>
		public void Up()
		{
			if (_CurrentIndex == this.Count - 1)
				_CurrentIndex = 0;
			else
				_CurrentIndex = _CurrentIndex + 1;
		}

		public void Down()
		{
			if (_CurrentIndex == 0)
				_CurrentIndex = this.Count - 1;
			else
				_CurrentIndex = _CurrentIndex - 1;
		}

		public Channel GetCurrentChannel()
		{
			return this[_CurrentIndex];
		}

		public Channel GetChannelByName(string name)
		{
			foreach (Channel c in this)
			{
				if (c.ChannelName.Equals(name))
					return c;
			}
			return null;
		}


		public void Add(Channel u)
		{
			if (u != null)
			{
				if (!ChannelExists(u))
					base.Add(u);
				else
					throw new ApplicationException("Channel with the same ID or Number already exists.");
			}
			else
				throw new ArgumentException("Cannot add a null to collection.", "ChannelCollection");
		}
		
		private bool ChannelExists(Channel uu)
		{
			foreach (Channel c in this)
			{
				if (c.ChannelName.Equals(uu.ChannelName))
					return true;
			}
			return false;
		}


		public new Channel this[int index]
		{
			get
			{
				return (Channel)base[index];
			}
		}
	}
}
