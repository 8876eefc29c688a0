/*
 * File-system helpers that copy, create, delete and move files and directories. Copy,
 * TryCreateDirectory, CopyFile and moveFile catch every exception, raise OnExceptionRaised with a
 * null sender, and return false. Copy hands the recursive work to CopyAll, so a failure at any
 * depth ends up in Copy's catch. Remove lets exceptions reach its caller.
 */
using System;
using System.IO;

namespace Utilities
{


	public static class DirTools
	{

		/// <summary>
		/// Shared by all the catching methods. When it is null, an exception shows up only as a
		/// false return.
		/// </summary>
		public static EventHandler<Exception> OnExceptionRaised;


		public static bool Copy( string sourceDirectory, string targetDirectory )
		{

			var ret = false;
			try
			{

				var diSource = new DirectoryInfo( sourceDirectory );
				var diTarget = new DirectoryInfo( targetDirectory );

				CopyAll( diSource, diTarget );
				// Reached only when the whole tree was copied. A failure partway leaves the files
				// already copied in the target.
				ret = true;
			}
			catch( Exception exp )
			{
				OnExceptionRaised?.Invoke( null, exp );
			}

			return ret;
		}


		public static bool TryCreateDirectory( string path )
		{

			var ret = false;
			try
			{

				// Returns false both when the directory already exists and when creation throws,
				// so false does not mean the directory is missing.
				if( !Directory.Exists( path ) )
				{
					Directory.CreateDirectory( path );
					ret = true;
				}
			}
			catch( Exception exp )
			{
				OnExceptionRaised?.Invoke( null, exp );
			}

			return ret;
		}


		private static void CopyAll( DirectoryInfo source, DirectoryInfo target )
		{

			// Also creates missing parent directories, and leaves an existing target as it is.
			Directory.CreateDirectory( target.FullName );

			// A missing source is created empty, so copying a nonexistent directory yields an
			// empty target and Copy returns true.
			if (!source.Exists)
				source.Create();
			foreach( var fi in source.GetFiles() )
			{

				if( File.Exists( fi.FullName ) )
				{
					// Overwrites any file of the same name in the target.
					fi.CopyTo( Path.Combine( target.FullName, fi.Name ), true );
				}

			} // Copy each file into it's new directory.

			// Copy each subdirectory using recursion.
			foreach( var diSourceSubDir in source.GetDirectories() )
			{
				if( Directory.Exists( diSourceSubDir.FullName ) )
				{
					var nextTargetSubDir = target.CreateSubdirectory( diSourceSubDir.Name );
					CopyAll( diSourceSubDir, nextTargetSubDir );
				}
			}
		}


		public static bool CopyFile( string sourceFileName, string targetFileName )
		{

			var ret = false;
			try
			{

				// A missing source returns false without raising OnExceptionRaised.
				if( File.Exists( sourceFileName ) )
				{
					File.Copy( sourceFileName, targetFileName, true );
					ret = true;
				}
			}
			catch( Exception exp )
			{
				OnExceptionRaised?.Invoke( null, exp );
			}

			return ret;
		}


		public static void Remove( string path )
		{

			// Empties the directory but keeps the directory itself. A missing path does nothing.
			if( Directory.Exists( path ) )
			{

				var dir = new DirectoryInfo( path );

				foreach( var file in dir.GetFiles() )
				{
					file.Delete();
				}

				foreach( var direcoryInfo in dir.GetDirectories() )
				{
					direcoryInfo.Delete( true );
				}
			}
		}


		public static string getTempFilePath => AppDomain.CurrentDomain.BaseDirectory + @"tempFile\";


		public static bool moveFile( string sourceFilename, string destinationFilename )
		{

			try
			{

				// File.Move throws if the destination exists, so it is deleted first. If the move
				// then throws, that earlier file is already gone.
				if( File.Exists( destinationFilename ) )
					File.Delete( destinationFilename );

				File.Move( sourceFilename, destinationFilename );
				return true;
			}
			catch( Exception exp )
			{
				OnExceptionRaised?.Invoke( null, exp );
			}

			return false;
		}
	}
}
