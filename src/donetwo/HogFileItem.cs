/*
 * SQLite row for one file in a hog archive, with its compressed bytes and size, linked to a raw
 * file by RawFileId. ToString shows the name and version, such as "x (D2)".
 */
using SQLite4Unity3d;

namespace donetwo
{
	public class HogFileItem
	{
		[AutoIncrement, PrimaryKey]
		public int Id { get; set; }
		
		public int RawFileId { get; set; }

		// this is just to search in LevelFileInfo
		public int DescentVersion { get; set; }
		
		public string Filename { get; set; }
		public byte[] CompressedData { get; set; }
		public int Filesize { get; set; }
		
		public override string ToString()
		{
			return string.Format( "{0} (D{1})", Filename, DescentVersion );
		}
	}
}
