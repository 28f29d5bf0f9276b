/*
 * XML root bundling a level's game data, mine geometry and palette filename.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace donetwo
{
	[XmlRoot]
	public class LevelData
	{
		public GameObjectInfo Data;
		public MineData Mine;
		public string PaletteFilename;
	}
}
