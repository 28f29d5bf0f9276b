/*
 * SQLite row for one raw file: name, Descent version, compressed bytes and size. ToString gives
 * the name with a D-prefixed version.
 */
using SQLite4Unity3d;

namespace donetwo
{
	public class RawFileInfo
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
	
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
