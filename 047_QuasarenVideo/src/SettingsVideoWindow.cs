/*
 * A serializable record of the video window's last state: the last button and division names and
 * whether the toolbar was full-screen. It is saved in binary format under a default file name that
 * the constructors can replace.
 */
using System;

using Quasaren.Common;
using Quasaren.Common.Interfaces;

namespace Quasaren.Video
{
	/// <summary>
	/// Windows setttings.
	/// </summary>
	[Serializable]
	public class SettingsVideoWindow : ISaveSettings
	{
		string fileName = "windows.nconfig";
		string path;
		public String LastButtonName = "";
		public String LastDivisionName = "";
		public Boolean FullscreenToolbar = false; // Shows whether the previous instance was full-screened

		public SettingsVideoWindow(string filename): this()
		{
			Filename = filename;
		}

		/// <summary>
		/// Sets Filename through the one-argument constructor first, then Path; the other
		/// constructors leave Path null.
		/// </summary>
		public SettingsVideoWindow(string filename, string path): this(filename)
		{
			Path = path;
		}

		public SettingsVideoWindow()
		{}

		public string Filename { get { return fileName; } set { fileName = value; } }
		public string Path { get { return path; } set { path = value; } }
		public string Name { get { return "Window configuration"; } }
		public string Description { get { return "Describes window last configuration."; } }
		public SaveFileFormat Format { get { return SaveFileFormat.Binary; } }
	}
}
