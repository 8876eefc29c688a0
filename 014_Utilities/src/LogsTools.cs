/*
 * Writes log text through a single FileLogger rooted at the Log folder under the application base
 * directory, which the static constructor creates once. AddLog prefixes the section and log type.
 * The exception methods walk the InnerException chain and write one numbered line per exception.
 * Every write ends in AddLogToFile with a file name and a create flag, with log.txt as the default
 * file.
 */
using Seldelor.Utilities.Logger;
using Utilities.Enums;
using LogsType = Utilities.Enums.LogsType;
using System;
using System.Diagnostics;
using System.IO;

namespace Utilities
{
	public static class LogsTools
	{

		private static IFileLogger logEngine;


		static LogsTools()
		{
			logEngine = new FileLogger( AppDomain.CurrentDomain.BaseDirectory + @"Log\" );
		}


		private const string defaultLogName = "log.txt";


		[Obsolete]
		public static string LogPath
		{
			get
			{
				// Creates the folder on first read if it is missing, so reading this property has
				// a side effect.
				var path = AppDomain.CurrentDomain.BaseDirectory + @"Log\" ;

				if(! Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}

				return path;
			}
		}


		/// <summary>
		/// Calls to this method, including evaluation of their arguments, are left out of builds
		/// where the DEBUG symbol is not defined.
		/// </summary>
		[Conditional( "DEBUG" )]
		public static void AddDebugLog(string text, string filename = "log.txt")
		{
			AddLogToFile( text, filename );
		}


		public static void AddLog( string text, LogSectionType deviceType, LogsType logType = LogsType.Information )
		{
			// For example, text "started" with logType Information writes "[<section
			// name>][Information] started" to log.txt.
			AddLogToFile( string.Format( "[{0}][{1}] {2}", deviceType.ToString(), logType, text ) );
		}


		public static void AddLogWithInnerExceptions( string text, Exception e, LogSectionType deviceType, LogsType logType )
		{
			AddLog( text, deviceType, logType );

			var exception = e;
			int counter = 0;

			// The do-while writes the outer exception even when it has no inner ones. The counter
			// starts at 0, so the outer exception is "Details: 0." and its first inner exception
			// is "Details: 1.".
			do
			{
				AddLogToFile( "Details: " + counter++ + ". " + exception.Message +
							  (exception.StackTrace != null ? exception.StackTrace : "") +
							  (exception.Source != null ? exception.Source : "") );
				exception = exception.InnerException;
			} while( exception != null );
		}


		public static bool AddLogToFile( string text )
		{
			return AddLogToFile( text, defaultLogName );
		}


		public static bool AddLogToFile( string text, string filename )
		{
			return AddLogToFile( text, filename, true );
		}


		/// <summary>
		/// A call with two arguments binds to the two-parameter overload rather than this one. That
		/// overload passes true explicitly, so the result is the same.
		/// </summary>
		public static bool AddLogToFile( string text, string filename, bool CreateFileIfNotExist = true )
		{
			return logEngine.AddLog( text, filename, CreateFileIfNotExist );
		}


		public static void AddErrorToFileWithInnerExceptions( string text, Exception e )
		{
			var exception = e;
			int counter = 0;

			do
			{
				// Uses the caller's text in place of "Details" and writes no header line before
				// the chain, unlike AddLogWithInnerExceptions.
				AddLogToFile( text + ": " + counter++ + ". " + exception.Message +
							  (exception.StackTrace != null ? exception.StackTrace : "") +
							  (exception.Source != null ? exception.Source : "") );
				exception = exception.InnerException;
			} while( exception != null );
		}


		public static void AddErrorToFileWithInnerExceptions( string text, Exception e, string name, bool CreateFileIfNoExist = true )
		{
			var exception = e;
			int counter = 0;

			do
			{
				// Same walk as the overload above, but it writes to the named file and passes the
				// create flag through.
				AddLogToFile( text + ": " + counter++ + ". " + exception.Message +
							  (exception.StackTrace != null ? exception.StackTrace : "") +
							  (exception.Source != null ? exception.Source : ""), name, CreateFileIfNoExist );
				exception = exception.InnerException;
			} while( exception != null );
		}
	}
}
