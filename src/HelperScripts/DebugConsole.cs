/*
 * Keeps a list of log lines and draws them on each OnGUI pass as IMGUI labels colored by severity,
 * from the top-left padding downward. Line height and the number of lines that fit are measured
 * once from the first entry, then the oldest entries are dropped down to that count. Awake removes
 * the component with Destroy(this).
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugConsole : MonoBehaviour
{
	private const float PaddingX = 10.0f;
	private const float PaddingY = 10.0f;
	private const float SpacingY = 0;

	public enum LogTypes
	{
		Regular = 0,
		Warning = 1,
		Error = 2
	}

	public class DebugLogEntry
	{
		public string message;
		public LogTypes logType;

		public DebugLogEntry( string _message, LogTypes _logType )
		{
			message = _message;
			logType = _logType;
		}
	};

	private int m_maxCount;
	private float m_lineHeight;

	private List<DebugLogEntry> m_entries = new List<DebugLogEntry>();
	/// <summary>
	/// A screen-sized area inset by the padding, computed when the component is constructed; only
	/// its y moves while drawing.
	/// </summary>
	private Rect m_rect = new Rect( PaddingX, PaddingY, Screen.width - ( PaddingX * 2 ), Screen.height - ( PaddingY * 2 ) );

	public static void EnsureInstance()
	{
	}

	/// <summary>
	/// Removes from the front so the newest lines stay: with room for 40 and 45 entries, the first
	/// 5 go.
	/// </summary>
	void Prune()
	{
		// We're limit to lines visible on-screen.
		if ( m_entries.Count > m_maxCount )
		{
			m_entries.RemoveRange( 0, m_entries.Count - m_maxCount );
		}
	}

	void ClearEntries()
	{
		m_entries.Clear();
	}

	/// <summary>
	/// A multi-line message becomes one entry per line with the same type, so each takes one label
	/// row; "a\nb" gives two entries.
	/// </summary>
	void AddEntry( DebugLogEntry entry )
	{
		if ( entry.message.Contains( "\n" ) )
		{
			string[] entries = entry.message.Split( '\n' );
			for ( int i = 0; i < entries.Length; ++i )
			{
				DebugLogEntry entry2 = new DebugLogEntry( entries[ i ], entry.logType );
				m_entries.Add( entry2 );
			}
		}
		else
		{
			m_entries.Add( entry );
		}
	}

	static void Log( DebugLogEntry entry )
	{
	}

	public static void Log( string message, LogTypes logType = LogTypes.Regular )
	{
	}

	public static void LogWarning( string message )
	{
		Log( message, LogTypes.Warning );
	}

	public static void LogError( string message )
	{
		Log( message, LogTypes.Error );
	}

	public static void Clear()
	{
	}

	public static void DontDestroyOnLoad()
	{
	}

	void Awake()
	{
		// Destroy ourself, as we will handle live on the audio controller.
		Destroy( this );
	}

	void OnGUI()
	{
		if ( m_entries.Count == 0 )
		{
			return;
		}

		// figure out how many lines can fit within the height of the screen
		if ( m_lineHeight == 0 )
		{
			DebugLogEntry entry = m_entries[ 0 ];
			m_lineHeight = GUI.skin.label.CalcHeight( new GUIContent( entry.message ), m_rect.width );
		}

		if ( m_maxCount == 0 )
		{
			m_maxCount = (int)( ( Screen.height - ( PaddingY * 2 ) ) / m_lineHeight );
		}

		Prune();

		m_rect.y = PaddingY;
		for ( int i = 0; i < m_entries.Count; ++i )
		{
			DebugLogEntry entry = m_entries[ i ];

			switch ( entry.logType )
			{
				case LogTypes.Regular:
					GUI.color = Color.white;
					break;
				case LogTypes.Warning:
					GUI.color = Color.yellow;
					break;
				case LogTypes.Error:
					GUI.color = Color.red;
					break;
			}
			GUI.Label( m_rect, entry.message );
			m_rect.y += m_lineHeight;
		}
	}
}
