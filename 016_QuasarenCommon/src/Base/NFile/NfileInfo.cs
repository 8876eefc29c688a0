/*
 * Builds file paths from a base directory, a subfolder, a file name and an extension; the base
 * defaults to Paths.AppDataDirectory.
 */
using System.IO;
using Quasaren.Common.Static;

namespace Quasaren.Common.Base.NFile
{
	[System.Serializable]
	public class NFileInfo
	{
		public string fileFolder;

		public string fileName;

		public string Extension;

		/// <summary>
		///  Application Data
		/// </summary>
		public string baseDirectory = Paths.AppDataDirectory;

		public NFileInfo()
		{
			fileFolder = "";
			Extension = "";
		}

		public NFileInfo(string BaseDirectory)
		{
			baseDirectory = BaseDirectory;
			fileFolder = "";
			Extension = "";
		}

		public NFileInfo(NFileInfo previous)
		{
			baseDirectory = previous.baseDirectory;
			fileFolder = previous.fileFolder;
			Extension = previous.Extension;
			fileName = previous.fileName;
		}

		public string DirectoryName
		{
			get
			{
				return Path.Combine(baseDirectory, fileFolder);
			}
			set
			{
				// Setting the directory replaces the base and drops the subfolder, so the new
				// value becomes the whole directory.
				baseDirectory = value;
				fileFolder = string.Empty;
			}
		}

		public string NameWithExtension
		{
			get
			{
				// Plain concatenation: the extension must include its dot, and a null fileName,
				// left by the first two constructors, yields only the extension.
				return fileName + Extension;
			}
		}

		/// <summary>
		/// fileFolder + fileName + fileExtention
		/// </summary>
		public string FullName
		{
			get
			{
				return Path.Combine(DirectoryName, NameWithExtension);
			}
		}

		public void CreateFoldersOnPath()
		{
			// Directory.CreateDirectory also creates any missing parent folders.
			if(!Directory.Exists(DirectoryName))
				Directory.CreateDirectory(DirectoryName);
		}
	}
}
