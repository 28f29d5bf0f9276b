/*
 * Provides generic helpers that turn objects into XML strings and back, plus the XML-rooted table
 * of game definitions. The table covers textures, sounds, video, effect and wall clips, robots,
 * joints, weapons, powerups, models, gauges, cockpits, reactors and bitmap translation.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

namespace donetwo
{
	public static class XmlExt
	{
		public static string Serialize<T>(T value)
		{
			// A null value gives null rather than an empty document.
			if( value == null ) {
				return null;
			}
			
			var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
			var settings = new System.Xml.XmlWriterSettings(); 
			settings.Encoding = new UnicodeEncoding(false, false); // no BOM in a .NET string 
			settings.Indent = true; 
			settings.OmitXmlDeclaration = false; 

			using( var textWriter = new System.IO.StringWriter() ) {
				// Disposing the XmlWriter flushes its output, so this must finish before the
				// StringWriter's text is read.
				using( var xmlWriter = System.Xml.XmlWriter.Create(textWriter, settings) ) {
					xmlSerializer.Serialize( xmlWriter, value );
				}

				return textWriter.ToString();
			}
		}
		
		
		public static T Deserialize<T>( string xml ) {
			// Null or empty input returns default(T), which is null for classes, without building
			// a serializer.
			if( string.IsNullOrEmpty(xml) ) {
				return default(T);
			}
			
			var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
			var settings = new System.Xml.XmlReaderSettings();
			// No settings need modifying here
			
			using( var textReader = new System.IO.StringReader(xml) ) {
				using( var xmlReader = System.Xml.XmlReader.Create(textReader, settings) ) {
					return (T)xmlSerializer.Deserialize(xmlReader);
				}
			}
		}

	}

	[XmlRoot]
	public class TableFileData
	{
		public int NumTextures;
		public int[] TexturesIndices;
		public TMapInfo[] TmapInfos;
		public byte[] Sounds; //pigfile
		public byte[] AltSounds; //pigfile
		
		public int NumVClips;
		
		/// <summary>
		/// DonetwoVClipBlobRender indexes this by VClipIndex and reads each clip's FrameIndices,
		/// FrameTime and NumFrames.
		/// </summary>
		public VClipInfo[] vClipInfos;
		
		public int NumEffects;
		public EClipInfo[] eClipInfos; //eclip_info

		public int NumWallAnims;
		public WClipInfo[] WallAnims;
		
		public int NumRobotTypes;
		public RobotInfo[] RobotInfos;
		
		public int NumRobotJoints;
		public JointPos[] JointPositions;
		
		public int NumWeaponTypes;
		public WeaponInfo[] WeaponInfos;
		
		public int NumPowerupTypes;
		public PowerupInfo[] PowerupInfos;
		
		public int NumPolygonModels;
		public PolymodelInfo[] PolymodelInfos;

		public int[] GaugeBitmaps;
		public int[] GaugesHiResBitmaps;
		public int[] DyingModelNums;
		public int[] DeadModelNums;

		public int[] ObjBitmaps;
		public UInt32[] ObjBitmapPtrs;
		
		public PlayerShipInfo PlayerShip;
		
		public int NumCockpits;
		public int[] CockpitBitmaps;
		
		public ReactorInfo[] ReactorInfos;

		public int MarkerModelNum;
		public int ExitModelNum;
		public int DestroyedExitModelNum;

		public int FirstMultiBitmapNum;

		public UInt32[] GameBitmapTranslate;
	}

}
