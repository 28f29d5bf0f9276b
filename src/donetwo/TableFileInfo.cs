/*
 * SQLite row holding one Descent version's table data as compressed XML; ToString names the
 * version.
 */
using SQLite4Unity3d;

namespace donetwo
{
	public class TableFileInfo
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
	
		public int DescentVersion { get; set; }
		
		public byte[] CompressedXmlData { get; set; }
		
		public override string ToString()
		{
			return string.Format( "D{0} Table File", DescentVersion );
		}
	}
}
