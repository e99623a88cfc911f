/*
 * Routes messages by a mode fixed at construction: OnScreen sends them to DebugConsole.Log with
 * the matching LogTypes, Console sends them to Unity's Debug log at the same severity, and None
 * drops them because no case matches.
 */
using UnityEngine;

public class DebugLogging
{
	public enum DebugTypes
	{
		None,
		Console,
		OnScreen
	};

	private DebugTypes DebugType;

	public DebugLogging( DebugTypes debugType )
	{
		DebugType = debugType;
	}

	public void Log( string message )
	{
		switch ( DebugType )
		{
			case DebugTypes.OnScreen:
				DebugConsole.Log( message );
				break;
			case DebugTypes.Console:
				Debug.Log( message );
				break;
		}
	}

	public void LogWarning( string message )
	{
		switch ( DebugType )
		{
			case DebugTypes.OnScreen:
				DebugConsole.Log( message, DebugConsole.LogTypes.Warning );
				break;
			case DebugTypes.Console:
				Debug.LogWarning( message );
				break;
		}
	}

	public void LogError( string message )
	{
		switch ( DebugType )
		{
			case DebugTypes.OnScreen:
				DebugConsole.Log( message, DebugConsole.LogTypes.Error );
				break;
			case DebugTypes.Console:
				Debug.LogError( message );
				break;
		}
	}
}
