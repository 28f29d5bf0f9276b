/*
 * Opens the named SQLite database read-only from Unity's persistent data folder and returns null
 * when no file exists there; the first existence check only logs.
 */
using System.IO;
using UnityEngine;
using SQLite4Unity3d;
using System.Xml.Serialization;
using donetwo;


public static class DonetwoDataMan
{

	public static Database LoadDatabase( string databaseName )
	{
		string filepath = string.Format("{0}/{1}", Application.persistentDataPath, databaseName);
		
		if (!File.Exists(filepath))
		{
			Debug.Log("Database not in Persistent path");
			Debug.Log("Database written");
		}

		if (!File.Exists(filepath))
		{
			return null;
		}

        Debug.Log("Final PATH: " + filepath);
		
		return new Database( filepath, SQLiteOpenFlags.ReadOnly );
	}
	
}
