/*
 * Stores game files in a SQLite database and reads them back. The constructor makes sure every
 * table exists. AddRawFiles scans a folder and inserts each matching file as a compressed
 * RawFileInfo row. The query methods mostly match filenames without regard to case. HogFileItem
 * rows point to their containing file through RawFileId, and QueryForHogFileItem looks that id up
 * from the container's name first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using SQLite4Unity3d;

namespace donetwo
{
	public class Database : SQLiteConnection
	{
		/// <summary>
		/// Runs on every open; with CreateFlags.None each call creates a table that does not yet
		/// exist.
		/// </summary>
		public Database (string path, SQLiteOpenFlags flags)
			: base(path, flags, storeDateTimeAsTicks: false)
		{
			CreateTable<RawFileInfo>(CreateFlags.None);
			CreateTable<HogFileItem>(CreateFlags.None);
			CreateTable<TextureResourceFile>(CreateFlags.None);
			CreateTable<SoundResourceFile>(CreateFlags.None);
			CreateTable<TableFileInfo>(CreateFlags.None);
			CreateTable<LevelFileInfo>(CreateFlags.None);
			CreateTable<ResourceDataBlob>(CreateFlags.None);
		}

		/// <summary>
		/// Only the name without its folder is kept, so dir/GAME.HOG is stored as GAME.HOG, next to
		/// the uncompressed length and the LZF-compressed bytes.
		/// </summary>
		private RawFileInfo BuildRawFile(string filename, int descentVersion)
		{
			var rawBytes = File.ReadAllBytes(filename);

			return new RawFileInfo()
			{
				DescentVersion = descentVersion,
				Filename = Path.GetFileName(filename),
				CompressedData = CLZF2.Compress(rawBytes),
				Filesize = rawBytes.Length
			};
		}

		public void AddRawFiles(string folder, int descentVersion)
		{
			// The comparer ignores case, so game.hog and GAME.HOG both pass; other files in the
			// folder or any subfolder are skipped.
			var permittedExtensions = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			permittedExtensions.Add(".HOG");
			permittedExtensions.Add(".MSN");
			permittedExtensions.Add(".MN2");
			permittedExtensions.Add(".PIG");
			permittedExtensions.Add(".HAM");
			permittedExtensions.Add(".S11");
			permittedExtensions.Add(".S22");

			// Select is lazy, so each file is read and compressed only while InsertAll enumerates
			// the sequence.
			var files = Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories)
				.Where(filename => permittedExtensions.Contains(Path.GetExtension(filename)))
				.Select(filename => BuildRawFile(filename, descentVersion));

			InsertAll(files);
		}

		public IEnumerable<RawFileInfo> QueryRawFilesByExtension(string ext)
		{
			// Both sides are lowered, so ".HOG" matches "level.hog"; the returned query runs only
			// when enumerated.
			ext = ext.ToLowerInvariant();
			return Table<RawFileInfo>().Where(x => x.Filename.ToLower().EndsWith(ext));
		}

		public IEnumerable<HogFileItem> QueryHamFilesByExtension(string ext)
		{
			ext = ext.ToLowerInvariant();
			return Table<HogFileItem>().Where(x => x.Filename.ToLower().EndsWith(ext));
		}



		public IEnumerable<HogFileItem> QueryForHogFileItem(string hogFilename, string filename)
		{
			hogFilename = hogFilename.ToLowerInvariant();
			filename = filename.ToLowerInvariant();
			// find the rawid for this hog
			var rfi = Table<RawFileInfo>().Where(x => x.Filename.ToLower() == hogFilename)
				.DefaultIfEmpty(new RawFileInfo())
				.FirstOrDefault();

			// If no container row matched, rfi is the new RawFileInfo from DefaultIfEmpty, so its
			// unset Id is compared against RawFileId rather than the lookup throwing.
			return Table<HogFileItem>().Where(x => x.Filename.ToLower() == filename && x.RawFileId == rfi.Id);
		}

		public IEnumerable<LevelFileInfo> QueryForLevelFiles()
		{
			// Ascending by DescentVersion.
			return Table<LevelFileInfo>().OrderBy(l => l.DescentVersion);
		}

		public IEnumerable<LevelFileInfo> QueryForLevelFilesForVersion(int version)
		{
			return Table<LevelFileInfo>().Where(l => l.DescentVersion == version);
		}

		public TextureResourceFile GetTextureResourceInfo(int texIndex, int paletteHogDbId)
		{
			// Yields null when no row has both this texture index and this palette id.
			return Table<TextureResourceFile>()
				.Where(t => t.TextureResIndex == texIndex && t.PaletteFileHogFileIndex == paletteHogDbId)
				.DefaultIfEmpty(null)
				.FirstOrDefault();
				
		}

		public ResourceDataBlob GetResourceBlob(long resourceId)
		{
			// Yields null when no blob has this id.
			return Table<ResourceDataBlob>()
				.Where(r => r.Id == resourceId)
				.DefaultIfEmpty(null)
				.FirstOrDefault();
		}
	}
}
