/*
 * Debug helpers: text is formatted and passed to ASCIArtCharacters.WriteASCIArtTextToDebug, and
 * timers are kept as a list of stopwatches. A caller builds the list once with GetStopwatches and
 * then calls Now with an index in pairs to start and stop each timer.
 */
using Utilities.ASCIArt;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;

namespace Utilities
{
	/// <summary>
	/// contains tools dedicated for debuggin application functionality
	/// </summary>
	public static class DebugTools
	{
		public static void WriteLineASCIArt( string text, params object[] args )
		{
			ASCIArtCharacters.WriteASCIArtTextToDebug( string.Format( text, args ) );
		}


		public static void WriteLine( [CallerMemberName] string callerName = null )
		{
		}


		public static void WriteLine( String text, params Object[] args )
		{
		}



		public static List<Stopwatch> GetStopwatches( int numberOfStopwatches )
		{
			// Creates numberOfStopwatches new, stopped stopwatches. Zero gives an empty list, and
			// a negative count makes Enumerable.Range throw ArgumentOutOfRangeException.
			return Enumerable.Range( 0, numberOfStopwatches ).Select( i => new Stopwatch() ).ToList();
		}


		public static void WriteLinesToDebugOutput( this List<Stopwatch> stopWatches )
		{
			for( int i = 0; i < stopWatches.Count; i++ )
			{
				
			}
		}


		public static void Now( this List<Stopwatch> stopWatches, UInt16 index )
		{
			// An index at or past Count throws ArgumentOutOfRangeException.
			var stopwatch = stopWatches[ index ];
			// Each call toggles the timer. Stopwatch.Start resumes without resetting, so elapsed
			// time adds up across pairs of calls: start, stop after 5 ms, start, stop after 3 ms
			// gives 8 ms.
			if( stopwatch.IsRunning )
			{
				stopwatch.Stop();
				return;
			}

			stopwatch.Start();
		}
	}
}
