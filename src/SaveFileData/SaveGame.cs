/*
 * Root object of one save slot, serialized to XML. It holds the slot index, the list of episodes,
 * the last save time, a trophy level and two unlock flags.
 */
using System;
using System.Collections.Generic;

namespace SaveFileData
{
	[Serializable, System.Xml.Serialization.XmlRoot("SaveGame")]
	public class SaveGame
	{
		public SaveGame()
		{
			this.Slot = 0;
			this.Episodes = new List<Episode>();
			this.LastSaved = DateTime.Now;
			this.Trophy = 0;
			this.adventure = 0;
			this.tournament = 0;
		}

		/// <summary>
		/// Trophy, adventure and tournament are not assigned here, so they keep the int default of
		/// zero.
		/// </summary>
		public SaveGame(int slot)
		{
			this.Slot = slot;
			this.Episodes = new List<Episode>();
			this.LastSaved = DateTime.Now;
		}

		[System.Xml.Serialization.XmlAttribute("Slot")]
		public int Slot { get; set; }
	
		[System.Xml.Serialization.XmlArray("Episodes")]
		public List<Episode> Episodes { get; set; }

		/// <summary>
		/// Stored in the XML under the attribute name LastAccessed, not LastSaved.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("LastAccessed")]
		public DateTime LastSaved { get; set; }

		[System.Xml.Serialization.XmlAttribute("Trophy")]
		public int Trophy { get; set; }

		[System.Xml.Serialization.XmlAttribute("Tournament")]
		public int tournament { get; set; }

		[System.Xml.Serialization.XmlAttribute("Adventure")]
		public int adventure { get; set; }
	}
}
