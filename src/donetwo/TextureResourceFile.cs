using System;
using System.Linq;
using SQLite4Unity3d;

namespace donetwo
{
	public class TextureResourceFile
	{
		[AutoIncrement, PrimaryKey]
		public int Id { get; set; }
		
		public int RawPigFileId { get; set; }
		
		// Just for making life easier for search method
		public int DescentVersion { get; set; }
		
		public int TextureResIndex { get; set; }
		
		public string Name { get; set; }

		// size of pixel data...
		public UInt16 Width { get; set; }
		public UInt16 Height { get; set; }
		public byte DFlags { get; set; }     //  from ptmap_info
		public byte Flags { get; set; }    // from bmdata
		public UInt32 AverageColorARGB { get; set; }
		
		public int PaletteFileHogFileIndex { get; set; }
		
		public long RawPixelDataHash { get; set; }
		/// <summary>
		/// Two hashes are kept side by side, one for the raw pixel data and one for the pixel data.
		/// </summary>
		public long PixelDataHash { get; set; }
		
	}
}
