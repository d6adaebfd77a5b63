/*
 * Wraps Unity's Debug logging in static calls that the compiler drops, along with their arguments,
 * unless a listed symbol is defined. DEBUG_LEVEL_ERROR enables log, warn and error.
 * DEBUG_LEVEL_WARN enables log and warn. DEBUG_LEVEL_LOG enables only log. A string format goes
 * through string.Format with the extra arguments, and any other object is logged as is. The
 * asserts run in the editor or under DEBUG_LEVEL_LOG, and the two shorter overloads funnel into
 * the three-argument form.
 */
using UnityEngine;

public class Logger
{
	[System.Diagnostics.Conditional("DEBUG_LEVEL_WARN")]
	[System.Diagnostics.Conditional("DEBUG_LEVEL_ERROR")]
	[System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
	public static void log( object format, params object[] paramList )
	{
		if( format is string )
			Debug.Log( string.Format( format as string, paramList ) );
		else
			Debug.Log( format );
	}
		
	
	[System.Diagnostics.Conditional("DEBUG_LEVEL_WARN")]
	[System.Diagnostics.Conditional("DEBUG_LEVEL_ERROR")]
	public static void warn( object format, params object[] paramList )
	{
		if( format is string )
			Debug.LogWarning( string.Format( format as string, paramList ) );
		else
			Debug.LogWarning( format );
	}
	
	
	[System.Diagnostics.Conditional("DEBUG_LEVEL_ERROR")]
	public static void error( object format, params object[] paramList )
	{
		if( format is string )
			Debug.LogError( string.Format( format as string, paramList ) );
		else
			Debug.LogError( format );
	}
	
	
	[System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void assert( bool condition )
	{
		assert( condition, string.Empty, true );
	}
	
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
	public static void assert( bool condition, string assertString )
	{
		assert( condition, assertString, false );
	}
	
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
	public static void assert( bool condition, string assertString, bool pauseOnFail )
	{
		if( !condition )
		{
			Debug.LogError( "assert failed! " + assertString );
			// Only the one-argument overload passes true here, so only it pauses the editor on
			// failure.
			if( pauseOnFail )
				Debug.Break();
		}
	}
}
