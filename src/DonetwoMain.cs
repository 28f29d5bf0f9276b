/*
 * Drives the level picker UI. At start it opens the database and hooks the version and level list
 * boxes: picking a version fills the level list from the database, sorted by file name, and
 * picking a level enables the load button. Loading hides the UI canvas, shuts down any earlier
 * LevelLoader and builds a new one for the chosen level's database id. Each frame, Update advances
 * that loader and steps its animation state after a press and release of P.
 */
using UnityEngine;
using donetwo;
using System;
using System.Linq;

public class DonetwoMain : MonoBehaviour
{
	private Database m_db;
	private LevelLoader m_levelLoader;

	public ListBox versionListBox;
	public ListBox levelListBox;
	public GameObject notFoundText;
	public UnityEngine.UI.Text currLevelText;
	public UnityEngine.UI.Text pleaseWaitText;
	public UnityEngine.UI.Button loadLevelButton;
	public Canvas uiCanvas;
	public Shader shaderSingleTMap;
	public Shader shaderDoubleTMap;
	public Shader shaderVertColorNoTMap;
	
	private class LevelSelectItem
	{
		public int m_dbId;
		public string m_levelName;
		public string m_fileName;
	}
	
	/// <summary>
	/// Starts empty so the index checks reject every selection until a version fills it.
	/// </summary>
	private LevelSelectItem[] m_levelSelectItems = new LevelSelectItem[0];
	private bool isDown = false;

	private void Start()
	{
		m_db = DonetwoDataMan.LoadDatabase( "descent.db" );

		loadLevelButton.gameObject.SetActive( true );
		loadLevelButton.enabled = false;

		pleaseWaitText.gameObject.SetActive( false );
		
		// just initialize now, can use later.
		notFoundText.SetActive( false );

		levelListBox.onValueChanged += (lb) => {
			int lsi = lb.GetSelectedIndex();
			if( lsi < 0 || lsi >= m_levelSelectItems.Length ) {
				currLevelText.text = string.Empty;
				loadLevelButton.enabled = false;
				return;
			}
			
			currLevelText.text = m_levelSelectItems[ lsi ].m_levelName;
			loadLevelButton.enabled = ( m_db != null );
		};
		
		versionListBox.onValueChanged += (lb) => {
			int lsi = lb.GetSelectedIndex();
			
			if( m_db == null || lsi == -1 ) {
				m_levelSelectItems = new LevelSelectItem[0];
				levelListBox.SetOptions( new string[0] );
				levelListBox.SetSelectedIndex( 0 );
				return;
			}
			
			// The first version entry maps to Descent 1, and any other index maps to 2.
			int ver = ( lsi == 0 ) ? 1 : 2;
			
			var items = m_db.QueryForLevelFilesForVersion( ver ).Select(
				(ldata) => new LevelSelectItem { 
					m_dbId = ldata.Id,
					m_fileName = ldata.Filename,
					m_levelName = ldata.LevelName
				} ).ToList();
			
			// Orders by file name, ignoring case. The level list box shows names in this same
			// order, so its indices map straight into m_levelSelectItems.
			items.Sort( (item1, item2) => 
				{
					return String.Compare( item1.m_fileName, item2.m_fileName, true );
				} );
			
			m_levelSelectItems = items.ToArray();
			
			levelListBox.SetOptions(
				m_levelSelectItems.Select( i => i.m_fileName ).ToArray() );

			levelListBox.SetSelectedIndex( 0 );
		};

		if( m_db == null ) {
			notFoundText.SetActive( true );
		}

	}
	
	public void OnLevelLoadClicked()
	{
		int lsi = levelListBox.GetSelectedIndex();
		if( lsi < 0 || lsi >= m_levelSelectItems.Length ) {
			return;
		}
		
		uiCanvas.gameObject.SetActive( false );
		
		// Only one loader lives at a time, so the old one is shut down before the new one is
		// built.
		if( m_levelLoader != null ) {
			m_levelLoader.Shutdown();
			m_levelLoader = null;
		}

		LevelSelectItem levelSelectData = m_levelSelectItems[ lsi ];
		
		Debug.Log( String.Format( "Loading level \"{0}\"", levelSelectData.m_fileName ) );
		
		loadLevelButton.gameObject.SetActive( false );

		pleaseWaitText.gameObject.SetActive( true );

		m_levelLoader = new LevelLoader( levelSelectData.m_dbId, 
			m_db, shaderSingleTMap, shaderDoubleTMap, shaderVertColorNoTMap );
	}

	public void Update()
	{
		if( m_levelLoader == null ) {
			return;
		}

		m_levelLoader.UpdateForFrame( Time.deltaTime );

		// P acts on release: isDown records a press, and NextAnimState runs on the key-up that
		// follows it.
		if ( Input.GetKeyDown ( KeyCode.P ) )
        {
			isDown = true;
        }

		if ( isDown && Input.GetKeyUp ( KeyCode.P ) )
        {
			isDown = false;
			m_levelLoader.NextAnimState ();
        }
	}

	public void OnApplicationQuit()
	{
		if( m_levelLoader != null ) {
			m_levelLoader.Shutdown();
		}
	}
	
	public void OnDisable()
	{
	}

}
