/*
 * SQLite row pairing a long key with compressed bytes; the key has no AutoIncrement, so callers
 * set it.
 */
using SQLite4Unity3d;

namespace donetwo
{
	public class ResourceDataBlob
	{
		[PrimaryKey]
		public long Id { get; set; }
		
		public byte[] CompressedData { get; set; }
	}
}
