/*
 * Edits a named set of state images, one PNG per hashtable key, kept in a folder under the
 * client's visual element directory. The constructor loads any existing files into ImageItem
 * entries, and Window_Loaded binds them to the list box. Clicking an image lets the user pick a
 * PNG to replace it. Save checks AllSet, writes every image to the named folder and then sends
 * them to the connection layer: in edit mode as one BitmapDevicePacket, otherwise file by file.
 * The default button pulls the default images and stores them under the default directory.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
namespace Calsavex.NIS.Client
{
	public partial class ImagesListWindow : ToolWindowBase
	{
		/// <summary>
		/// Subpath placed between the visual element directory and the folder name; it is
		/// concatenated directly, so it must end with a separator.
		/// </summary>
		private string path;
		private bool EditMode;
		private List<ImageItem> listOfImageItems = new List<ImageItem>();
		/// <summary>
		/// Folder name at open time; Save compares it with the current name to detect a rename.
		/// </summary>
		private string oldName = "";

		/// <summary>
		/// Existing folders, used for the duplicate-name check and the default-folder flag.
		/// </summary>
		private List<ImageListFolderPacket> Folders = new List<ImageListFolderPacket>();
		private ImagesListWindow()
		{
			InitializeComponent();
			this.nTextBoxName.Title = Translation.dictionary.Instance["Name"];
			this.Title = Translation.dictionary.Instance["Appearance"];
			this.buttonSave.Content = Translation.dictionary.Instance["Save"];
			this.buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
			this.buttonDefault.Content = Translation.dictionary.Instance["GetDefaultIcons"];
		}

		internal ImagesListWindow(List<ImageListFolderPacket> folders, Hashtable hashtable, string path, string name, bool editMode = false)
			: this()
		{
			this.Folders = folders;
			this.EditMode = editMode; 
			oldName = name;
			nTextBoxName.Value = name;
			// Outside edit mode, a given name means the set is only viewed: the name is locked and
			// Save is hidden. An empty name means a new set is being created.
			if (editMode == false)
			{
				if (!string.IsNullOrWhiteSpace(name))
				{
					nTextBoxName.IsEnabled = false;
					buttonSave.Visibility = Visibility.Collapsed;
				}
			}
			else
			{
				// In edit mode, a set that also exists in the default folder shows the default
				// button and cannot be renamed. If no folder matches, the button keeps its XAML
				// visibility.
				var s = Folders.Where(x => x.ImageFolderName == name).FirstOrDefault();
				if (s != null)
				{
					this.buttonDefault.Visibility = s.ExistOnDefaultFolder? Visibility.Visible:Visibility.Collapsed;
					if (s.ExistOnDefaultFolder)
						nTextBoxName.IsEnabled = false;
				}
			}

			foreach (string key in hashtable.Keys)
			{
				// Each value is a file name; with path "A\" and name "B", "x.png" is read from the
				// base directory plus the visual element directory plus "A\B\x.png".
				string p = AppDomain.CurrentDomain.BaseDirectory + VisualElement.VisualElementDirectory + path + name + "\\" + hashtable[key].ToString();
				System.Windows.Media.Imaging.BitmapImage bitmap = null;
				// A missing file leaves Bitmap null, and AllSet later reports that state as unset.
				if (System.IO.File.Exists(p))
					bitmap = DorsaTor.CachedBitmapImages.CachedBitmapImages.FromFile(p);
				// The key is translated for display, while the raw file name is kept for saving.
				listOfImageItems.Add(new ImageItem(Translation.dictionary.Instance[key], hashtable[key].ToString(), bitmap));
			}
			this.path = path;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			listBox.ItemsSource = listOfImageItems;
		}

		private void Image_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Picking is allowed in edit mode or while the name is editable, which is create mode.
			if (EditMode || this.nTextBoxName.IsEnabled == true)
			{
				System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
				ofd.DefaultExt = ".png";
				ofd.Filter = "Image (.png)|*.png";
				if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					((ImageItem)(((System.Windows.Controls.Image)sender).DataContext)).Bitmap = DorsaTor.CachedBitmapImages.CachedBitmapImages.FromFile(ofd.FileName);
					if (EditMode)
						((ImageItem)(((System.Windows.Controls.Image)sender).DataContext)).Replace = true;
					// Refresh re-reads the items so that the newly chosen bitmap is shown.
					listBox.Items.Refresh();
				}
			}
		}

		private void buttonSave_Click(object sender, RoutedEventArgs e)
		{
			// AllSet shows its own messages, so a failed check simply leaves the window open.
			if (AllSet)
			{
				if (EditMode)
				{
					BitmapDevicePacket packet = null;
					// Every item is rewritten, changed or not, under the current name, so a rename
					// also creates the new folder.
					foreach (ImageItem item in listBox.Items)
					{
						if (!System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + VisualElement.VisualElementDirectory + path + nTextBoxName.Value.ToString()))
							System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + VisualElement.VisualElementDirectory + path + nTextBoxName.Value.ToString());
						// FileMode.Create overwrites an existing file of the same name.
						using (System.IO.FileStream fileStream = new System.IO.FileStream(AppDomain.CurrentDomain.BaseDirectory + VisualElement.VisualElementDirectory + path + nTextBoxName.Value.ToString() + "\\" + item.Filename, System.IO.FileMode.Create))
						{
							var png = new System.Windows.Media.Imaging.PngBitmapEncoder();
							png.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(item.Bitmap));
							png.Save(fileStream);
						}
						// The PNG just written is read back so that its bytes can be sent.
						TransferedFile transferedFile = new TransferedFile();
						transferedFile.BufferFromFile(AppDomain.CurrentDomain.BaseDirectory + VisualElement.VisualElementDirectory + path + nTextBoxName.Value.ToString() + "\\" + item.Filename);
						// The packet is created on the first item, so an empty list sends nothing.
						if (packet == null)
							packet = new BitmapDevicePacket(VisualElement.VisualElementDirectory + path, oldName, nTextBoxName.Value);
						packet.Files.Add(new BitmapTransferedFileItem(transferedFile, item.Filename));
					}
					if (packet != null)
					{
						ConnectionTools.UpdateDeviceBitmap(packet);
						// After a rename, the set under the old name is removed.
						if (oldName != nTextBoxName.Value)
							ConnectionTools.RemoveDeviceBitmap(new BitmapDevicePacket(path, oldName, nTextBoxName.Value));
					}
				}
				else
				{
					foreach (ImageItem item in listBox.Items)
					{
						if (!System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + VisualElement.VisualElementDirectory + path + nTextBoxName.Value.ToString()))
							System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + VisualElement.VisualElementDirectory + path + nTextBoxName.Value.ToString());
						using (System.IO.FileStream fileStream = new System.IO.FileStream(AppDomain.CurrentDomain.BaseDirectory + VisualElement.VisualElementDirectory + path + nTextBoxName.Value.ToString() + "\\" + item.Filename, System.IO.FileMode.Create))
						{
							var png = new System.Windows.Media.Imaging.PngBitmapEncoder();
							png.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(item.Bitmap));
							png.Save(fileStream);
						}
						// Each file is passed with its full local path and its path relative to
						// the base directory.
						ConnectionTools.SaveBitmapInFolder(AppDomain.CurrentDomain.BaseDirectory + VisualElement.VisualElementDirectory + path + nTextBoxName.Value.ToString() + "\\" + item.Filename, VisualElement.VisualElementDirectory + path + nTextBoxName.Value.ToString() + "\\" + item.Filename);
					}
				}
				this.DoClose();
			}
		}

		public bool AllSet
		{
			get
			{
				// Problems are collected, not returned on the first one, so the user sees all
				// missing states together.
				bool OK = true;
				string text = Translation.dictionary.Instance["You have to set image for state:"];
				if (string.IsNullOrWhiteSpace(this.nTextBoxName.Value))
				{
					MessageWindow.Show(Translation.dictionary.Instance["You have to set name"], MessageBoxButton.OK);
					OK = false;
				}
				if(EditMode == false)
				{
					// The duplicate check applies only when creating, and it returns at once
					// without checking the bitmaps.
					if(Folders?.Where(x => x.ImageFolderName == this.nTextBoxName.Value)?.FirstOrDefault() != null)
					{
						MessageWindow.Show(Translation.dictionary.Instance["FolderExists"], MessageBoxButton.OK);
						return false;
					}
				}
				foreach (ImageItem item in listBox.Items)
				{
					if (item.Bitmap == null)
					{
						// For example, with unset states "On" and "Off" the message reads the
						// prefix followed by " On Off".
						text += " " + item.Name;
						OK = false;
					}
				}
				if (!OK)
				{
					MessageWindow.Show(text, MessageBoxButton.OK);
				}
				return OK;
			}
		}

		private void buttonCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DoClose();
		}

		private void buttonDefault_Click(object sender, RoutedEventArgs e)
		{
			if (MessageWindow.Show(Translation.dictionary.Instance["Do you really want to get default images?"], MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
				// A null result leaves every image unchanged.
				var bitmaps = ConnectionTools.GetBitmapsFromDefault(path + nTextBoxName.Value + "\\");
				if (bitmaps != null)
				{
					// The default folder for this set is wiped and recreated before the images are
					// saved into it.
					string defPath = AppDomain.CurrentDomain.BaseDirectory + VisualElement.DefaultVisualElementDirectory + path + nTextBoxName.Value.ToString();
					if (System.IO.Directory.Exists(defPath))
						System.IO.Directory.Delete(defPath, true);
					System.IO.Directory.CreateDirectory(defPath);
					foreach (ImageItem item in listBox.Items)
					{
						// Images are matched by file name; items without a match keep their
						// current bitmap.
						var imag = bitmaps.Where(x => x.FileName == item.Filename).FirstOrDefault();
						if (imag != null)
						{
							string s = AppDomain.CurrentDomain.BaseDirectory + VisualElement.DefaultVisualElementDirectory + path + nTextBoxName.Value.ToString()+ "\\" + item.Filename;
							imag.Image.Save(s);
							// The item is reloaded only if the save actually produced a file.
							if (System.IO.File.Exists(s)) {
								item.Bitmap = DorsaTor.CachedBitmapImages.CachedBitmapImages.FromFile(s);
							}
						}
					}
					listBox.Items.Refresh();
				}
			}
		}
	}
}
