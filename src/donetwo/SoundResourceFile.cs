using SQLite4Unity3d;

namespace donetwo
{
	public class SoundResourceFile
	{
		/// <summary>
		/// AutoIncrement primary key, so SQLite assigns the value on insert.
		/// </summary>
		[AutoIncrement, PrimaryKey]
		public int Id { get; set; }
		
		public int RawPigFileId { get; set; }
		
		// just for making life easier for search method.
		public int DescentVersion { get; set; }
		
		public int SoundResIndex { get; set; }
		
		public string Name { get; set; }
		
		/// <summary>
		/// Checked together with DataHash when matching duplicates.
		/// </summary>
		public int DataLength { get; set; }
		
		// for quick lookup of duplicates
		public long DataHash { get; set; }
	}

}
