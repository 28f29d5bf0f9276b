/*
 * SQLite row for one level file: level name, filename, Descent version, compressed XML data and
 * parent hog raw file id. ToString names only the version.
 */
using SQLite4Unity3d;

namespace donetwo
{
	public class LevelFileInfo
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
	
		public int DescentVersion { get; set; }
		
		public byte[] CompressedXmlData { get; set; }
		
		public string LevelName { get; set; }
		public string Filename { get; set; }
		
		public int ParentHogRawFileId { get; set; }
		
		public override string ToString()
		{
			return string.Format( "D{0} Level File", DescentVersion );
		}
	}
}
