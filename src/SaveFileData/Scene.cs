/*
 * Per-scene save record serialized as XML attributes: a scene number starting at 0 and a result
 * starting as Incomplete.
 */
using System;

namespace SaveFileData
{
	 [Serializable, System.Xml.Serialization.XmlRoot("Scene")]
	public class Scene
	{
		public Scene()
		{
			this.Number = 0;
			this.Result = SceneResult.Incomplete;
		}

		[System.Xml.Serialization.XmlAttribute("Number")]
		public int Number { get; set; }
	
		[System.Xml.Serialization.XmlAttribute("Result")]
		public SceneResult Result { get; set; }
	}
}
