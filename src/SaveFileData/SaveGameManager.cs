using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SaveFileData
{
	public class SaveGameManager
	{
		/// <summary>
		/// Currently loaded save game
		/// </summary>
		public SaveGame ActiveSaveGame { get; private set; }

		/// <summary>
		/// Player Pref Key format for XML data
		/// </summary>
		private string PLAYER_PREF_SAVE_FORMAT = "SAVE_GAME_SLOT_{0}";
		/// <summary>
		/// One serializer is kept for every load and save.
		/// </summary>
		private System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(SaveGame));
		/// <summary>
		/// The name is used as a format string, with {0} replaced by the slot number. Without {0},
		/// every slot reads and writes the same file.
		/// </summary>
		public void SetSaveName( string name )
		{
			this.PLAYER_PREF_SAVE_FORMAT = name;
		}

		/// <summary>
		/// Returns index of currently loaded save game or -1 if no save is loaded
		/// </summary>
		public int GetActiveSaveSlot()
		{
			// A missing save and a negative slot are both reported as -1.
			if (this.ActiveSaveGame == null || this.ActiveSaveGame.Slot < 0)
			{
				return -1;
			}

			return this.ActiveSaveGame.Slot;
		}

		/// <summary>
		/// Returns true if there is a save loaded  
		/// </summary>
		public bool IsSaveGameLoaded()
		{
			return (this.ActiveSaveGame != null);
		}

		private string GetSaveSlotKey(int slot)
		{
			return string.Format(this.PLAYER_PREF_SAVE_FORMAT, slot);
		}

		/// <summary>
		/// Sets Active Save Game
		/// </summary>
		public bool LoadSaveGame(int slot)
		{
			// ActiveSaveGame changes only on success, so a failed load keeps the current save.
			SaveGame newActiveSave = null;
			if( this.LoadSaveGame( slot, out newActiveSave ) )
			{
				this.ActiveSaveGame = newActiveSave;
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Reads Save Game from given disk index 
		/// </summary>        
		private bool LoadSaveGame(int slot, out SaveGame saveGame)
		{
			saveGame = null;

			if (slot <  0)
			{
				UnityEngine.Debug.LogError(String.Format("Attempted to read invalid Save Game Slot {0}", slot));
				return false;
			}

			bool hasSaveData = false;
			string playerPrefKey = this.GetSaveSlotKey(slot);
			// For example, slot 2 with the default format gives persistentDataPath +
			// "/SAVE_GAME_SLOT_2.xml".
			string path = this.GetSaveFilePath() + playerPrefKey + ".xml";
			Stream fileStream = null;
			try
			{
				string strXml = System.IO.File.ReadAllText(path);
				System.IO.StringReader reader = new System.IO.StringReader(strXml);
				XmlTextReader xmlReader = new XmlTextReader(reader);
				// A null resolver stops the reader from fetching external DTDs or entities.
				xmlReader.XmlResolver = null;
				xmlReader.WhitespaceHandling = WhitespaceHandling.Significant;
				xmlReader.Normalization = true;
				saveGame = this.xmlSerializer.Deserialize(xmlReader) as SaveGame;
				hasSaveData = true;
			}
			catch( System.Exception )
			{
				hasSaveData = false;
			}



			return hasSaveData;
		}

		/// <summary>
		/// Save the current save file's state to disk 
		/// </summary>     
		public void SaveActiveFile()
		{
			if (this.ActiveSaveGame == null)
			{
				UnityEngine.Debug.LogError("No active save file");
				return;
			}

			this.WriteSaveGame(this.ActiveSaveGame);
		}

		/// <summary>
		/// Save the current save file's state to disk 
		/// </summary>        
		public void WriteSaveGame(SaveGame saveGame, int slot = int.MinValue)
		{
			if (saveGame == null)
			{
				UnityEngine.Debug.LogError("Attempted to save null Save Game");
				return;
			}

			if (slot != int.MinValue && slot < 0)
			{
				UnityEngine.Debug.LogError(String.Format("Attempted to save to invalid Save Game Slot {0}", slot));
				return;
			}

			int playerPrefSlot = (slot == int.MinValue ? saveGame.Slot : slot);
			// Stamped before serializing, so the file records this write. The passed object is
			// changed too.
			saveGame.LastSaved = DateTime.Now;
			string playerPrefKey = this.GetSaveSlotKey(playerPrefSlot);

			string path = this.GetSaveFilePath() + playerPrefKey + ".xml";
			
			using (StringWriter strWriter = new StringWriter())
			{
				this.xmlSerializer.Serialize(strWriter, saveGame);
				System.IO.File.WriteAllText(path, strWriter.ToString());
			}
		}

		/// <summary>
		/// Creates and Initalizes a save game for the given save slot
		/// </summary>      
		public void CreateSaveGame(int slot)
		{
			if (slot < 0)
			{
				UnityEngine.Debug.LogError(String.Format("Attempted to create invalid Save Game Slot {0}", slot));
				return;
			}

			this.WriteSaveGame(new SaveGame(slot));
		}

		/// <summary>
		/// If save game exists at given slot, deletes save data and 
		/// creates and and initalizes save game.
		/// If Save Game at Slot was loaded, creates and loads new save game at slot     
		/// </summary>       
		public bool DeleteSaveGame(int slot)
		{
			if (slot < 0)
			{
				UnityEngine.Debug.LogError(String.Format("Attempted to delete invalid Save Game Slot {0}", slot));
				return false;
			}

			// The slot is overwritten with an empty save rather than removed. If it is the active
			// slot, it is reloaded so memory matches the file.
			this.WriteSaveGame(new SaveGame(slot));
			if (this.ActiveSaveGame != null && slot == this.ActiveSaveGame.Slot)
			{
				this.LoadSaveGame(slot);
			}

			return true;
		}

		/// <summary>
		/// Deletes Episode and future episodes from currently loaded save file
		/// </summary>	
		/// <param name="episode">Episode Number to delete to. Inclusive</param>
		public void DeleteEpisodeData(int episode)
		{
			if (episode < 1 || episode > 4)
			{
				UnityEngine.Debug.LogError(String.Format("Attempted to delete invalid episode {0}", episode));
				return;
			}

			int episodeIndex = episode - 1;
			if (episodeIndex < this.ActiveSaveGame.Episodes.Count)
			{
				this.ActiveSaveGame.Episodes.RemoveRange(episodeIndex, this.ActiveSaveGame.Episodes.Count - episodeIndex);
			}
			this.SaveActiveFile();
		}

		/// <summary>
		/// Returns path for storing save data, inside the persistent data path
		/// </summary>
		private string GetSaveFilePath()
		{
			return UnityEngine.Application.persistentDataPath + "/";
		}

		/// <summary>
		/// Grab the last saved session for the game
		/// </summary>
		/// <param name="slot">The slot to access</param>
		/// <returns>The SaveGame that was last accessed</returns>
		public SaveGame GetLastSavedSession(int slot)
		{
			SaveGame GameData = null;
			if (LoadSaveGame(slot, out GameData))
			{
				return GameData;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// These setters change only the in-memory save until SaveActiveFile runs. An unlocked mode
		/// reads 1, a locked one 0.
		/// </summary>
		public void SetAdventureUnlocked()
		{
			this.ActiveSaveGame.adventure = 1;
		}

		public int GetAdventureUnlocked()
		{
			return this.ActiveSaveGame.adventure;
		}

		public void SetTournamentUnlocked()
		{
			this.ActiveSaveGame.tournament = 1;
		}

		public int GetTournamentUnlocked()
		{
			return this.ActiveSaveGame.tournament;
		}

		public void SetTrophy(int level)
		{
			this.ActiveSaveGame.Trophy = level;
		}

		/// <summary>
		/// The stored int is cast unchecked, so a number with no named colour passes through as is.
		/// </summary>
		public TournamentModeManager.eTrophyColor GetTrophy()
		{
			return (TournamentModeManager.eTrophyColor)this.ActiveSaveGame.Trophy;
		}
	}
}
