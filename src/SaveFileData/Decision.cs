/*
 * XML-serializable name and choice pair. Episode converts its decision dictionary to and from
 * arrays of these, and both strings start empty.
 */
using System;

namespace SaveFileData
{
	 [Serializable, System.Xml.Serialization.XmlRoot("Decision")]
	public class Decision
	{
		public Decision()
		{
			this.Name = string.Empty;
			this.Choice = string.Empty;
		}
		
		[System.Xml.Serialization.XmlAttribute("Name")]
		public string Name { get; set; }
		
		[System.Xml.Serialization.XmlAttribute("Choice")]
		public string Choice { get; set; }
	}
}
