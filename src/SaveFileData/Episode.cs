/*
 * Serializable record of one episode's progress: its number, per-scene results, named decisions
 * and Shuyan progression data, all read and written through XmlSerializer. XmlSerializer cannot
 * handle a Dictionary, so the decisions map is hidden from XML. It is mirrored through an array
 * property that converts to and from Decision name/choice pairs.
 */
using System;
using System.Collections.Generic;

namespace SaveFileData
{
	[Serializable, System.Xml.Serialization.XmlRoot("Episode")]
	public class Episode
	{
		public Episode()
		{
			this.Scenes = new List<Scene>();
			this.Number = 0;
			this.Decisions = new Dictionary<string, string>();
			this.ShuyanSaveParameters = new ShuyanSaveData();
		}

		[System.Xml.Serialization.XmlAttribute("Number")]
		public int Number { get; set; }
	
		[System.Xml.Serialization.XmlArray("Scenes")]
		public List<Scene> Scenes { get; set; }

		[System.Xml.Serialization.XmlIgnore]
		public Dictionary<string, string> Decisions;

		[System.Xml.Serialization.XmlArray("Decisions")]
		public Decision[] DecisionsPreSerialized
		{ 
			get 
			{
				// Builds a fresh array on every read, in dictionary enumeration order; for
				// example, two entries yield a two-element array.
				Decision[] decision = new Decision[this.Decisions.Keys.Count];

				Dictionary<string, string>.KeyCollection.Enumerator keyEnumerator = this.Decisions.Keys.GetEnumerator();
				int currentKeyCounter = 0;
				while (keyEnumerator.MoveNext())
				{
					Decision currentDecision = new Decision();
					currentDecision.Name = keyEnumerator.Current;
					currentDecision.Choice = this.Decisions[keyEnumerator.Current];
					decision[currentKeyCounter] = currentDecision;
					currentKeyCounter++;
				}

				return decision; 
			}

			set
			{
				// Clearing first makes the setter a full replacement. Duplicate names in the array
				// keep the last choice instead of throwing, because the indexer overwrites.
				this.Decisions.Clear();

				for (int i = 0; i < value.Length; i++)
				{
					var detail = value[i];
					this.Decisions[detail.Name] = detail.Choice;
				}
			}
		}

		// Save Shuyan Level Data 
		[System.Xml.Serialization.XmlElement("ShuyanSaveData")]
		public ShuyanSaveData ShuyanSaveParameters { get; set; }
	}
}
