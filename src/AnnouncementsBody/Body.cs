/*
 * Serializable body pairing a domain string with an array of Announcements entries.
 */
using System;

namespace AnnouncementsBody
{
	[Serializable]
	public class Body : BaseBody {
		public string domain; //nullable
		public Announcements[] entries; //nullable
	}
}
