/*
 * Holds the English captions and prompts for the file dialogs' titles, buttons and message boxes.
 * The fields are writable statics, so assigning one changes the text of dialogs created or shown
 * afterwards.
 */
using System.Windows.Markup;
using Quasaren.Forms.CalviMex;

namespace Quasaren.Forms.FileDialog
{
	public static class Translation
	{
		public static string text_FileExist = "File exist";
		public static string text_DoYouHaveOverwriteTheFile = "Do you have overwrite the file";
		public static string text_SaveAs = "Save as";
		public static string text_OpenFile = "Open file";
		public static string text_Deleting = "Deleting";
		/// <summary>
		/// Unlike the other entries, this one has a {0} placeholder for a directory name and must
		/// go through string.Format.
		/// </summary>
		public static string text_DirectoryWillBeDeletedAsk = "Directory {0} and its contents will be deleted. Continue?";
		public static string text_NewDirectory = "New";
		public static string text_DeleteDirectory = "Delete";
		public static string text_SelectDirectory = "Select directory";
		public static string text_Load = "Load";
		public static string text_Save = "Save";
		public static string text_Cancel = "Cancel";
		public static string text_OK = "OK";
	}
}
