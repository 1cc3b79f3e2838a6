/*
 * Plain data holder for a playlist; it has no behaviour of its own.
 */
using System;

namespace Mobilus.Media
{
	public class Playlist
	{
        public int ID;
        public string RFID_Owner;
        public DateTime Created;
        public string Name;
        

		public Playlist()
		{
		}


    }
}
