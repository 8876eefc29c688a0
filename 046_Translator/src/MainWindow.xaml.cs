/*
 * Main window that edits language files side by side with English. Opening a directory that holds
 * en.lang and other .lang files fills the language list with one entry per file, and picking an
 * entry loads that language into the grid through the shared Dictionaries object. Grid edits
 * change the rows in memory, and the save button writes only the current language. The save
 * button's enabled state doubles as the pending-edit flag, which AskForSave checks before any
 * reload, language switch, folder change or close. Adding or deleting a key goes through
 * TryModifyAll and writes every language file, while two search buttons walk the rows from stored
 * skip counts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Translation;
using Forms = System.Windows.Forms;

namespace Translator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private Dictionaries dictionaries;
        private JoinedDictionary CurrentDictionary => dictionaries.Current;

        /// <summary>
        /// Directory last opened successfully; the folder dialog also starts here.
        /// </summary>
        string LangDir;
        /// <summary>
        /// Rows each search skips before looking, i.e. where the next search starts. Reset to 0 on
        /// a language change or when a search runs off the end.
        /// </summary>
        int untranslatedElemensToSkip;
        int mathElementsToSkip;
        /// <summary>
        /// Key from the last confirmed new-key dialog, or null when the dialog was cancelled.
        /// </summary>
        string lastAddedKey;

        public MainWindow()
        {
            InitializeComponent();
            Title = TitleWithVersion;
            string baseDictoryry = AppDomain.CurrentDomain.BaseDirectory;
            // When running from a build output folder, the language files are looked up in the
            // solution's Server\Lang directory instead of beside the executable.
            if (baseDictoryry.Contains(@"\Debug\") || baseDictoryry.Contains(@"\Release\") ||
                baseDictoryry.Contains(@"\GalaxyDebug\") || baseDictoryry.Contains(@"\GalaxyRelease\"))
            {
                baseDictoryry = GetSolutionServerLangDirectory(baseDictoryry);
            }
            OpenLanguageFiles(baseDictoryry);
        }

        private string TitleWithVersion => string.Format("Translator {0}", Calsavex.NIS.Common.Kernel.Version);

        private string GetSolutionServerLangDirectory(string baseDirectory)
        {
            // For example, X\Translator\bin\Debug\ is cut just before Translator\ to X\ and
            // becomes X\Server\Lang. A path without Translator\ is returned unchanged.
            int translatorFolderIndex = baseDirectory.IndexOf(@"Translator\");
            if (translatorFolderIndex < 0)
            {
                return baseDirectory;
            }

            baseDirectory = baseDirectory.Remove(translatorFolderIndex);
            return string.Format(@"{0}Server\Lang", baseDirectory);
        }

        private void OpenLanguageFiles(string langDirectory)
        {
           
            // Everything is reset and disabled first, so a missing directory or a failed check
            // leaves the window empty with its controls off.
            LangList.Items.Clear();
            datagrid.ItemsSource = null;
            SetUpControls(false);

            if (Directory.Exists(langDirectory))
            {
                LangDir = langDirectory;
                Title = string.Format("{1} [{0}]", LangDir, TitleWithVersion);
                DirectoryInfo dir = new DirectoryInfo(langDirectory);
                FileInfo[] files = dir.GetFiles("*.lang");
                if (files.Length == 0)
                {
                    MessageBox.Show("No '*.lang' files in selected directory");
                    return;
                }
                // This is an exact, case-sensitive name check, and every language is joined
                // against en.lang.
                if (!files.Select(x => x.Name).Contains("en.lang"))
                {
                    MessageBox.Show("File 'en.lang' must be in selected directory");
                    return;
                }

                SetUpControls(true);
                foreach (var file in files)
                {
                    // File names are shown upper-case, e.g. de.lang as DE, and Dictionaries and
                    // the EN checks use these names.
                    LangList.Items.Add(Path.GetFileNameWithoutExtension(file.Name).ToUpper());
                }

                // Must exist before the selection below, because setting SelectedIndex raises
                // LangList_SelectionChanged, which loads the first language through it.
                dictionaries = new Dictionaries(LangDir, LangList.Items);
                LangList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Enables controls if it selected dir contains lang files.
        /// </summary>
        private void SetUpControls(bool isEnabled)
        {
            findUntranslatedButton.IsEnabled = isEnabled;
            addKeyButton.IsEnabled = isEnabled;
            mathTextBox.IsEnabled = isEnabled;
            LangList.IsEnabled = isEnabled;
        }

        private void datagrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            removeKeyButton.IsEnabled = datagrid.SelectedIndex >= 0;
            // Selecting a row makes the untranslated search start just after it, except on the
            // last row, where the old start is kept. No selection (-1) sets it to 0.
            if (CurrentDictionary.Count - 1 > datagrid.SelectedIndex)
            {
                untranslatedElemensToSkip = datagrid.SelectedIndex + 1;
            }
        }

        private void LangList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Pending edits of the language being left are saved or dropped before switching.
            AskForSave();
            untranslatedElemensToSkip = 0;
            mathElementsToSkip = 0;
            if (LangList.SelectedItem != null)
            {
                string langName = LangList.SelectedItem.ToString();
                dictionaries.ChangeCurrent(langName);
                // Rebound after ChangeCurrent because Refresh replaced the row list.
                datagrid.ItemsSource = CurrentDictionary.Rows;
                // The untranslated search is turned off for EN, where every row compares English
                // with itself.
                findUntranslatedButton.IsEnabled = !langName.Equals("EN");
            }
        }

        private void findUntranslatedButton_Click(object sender, RoutedEventArgs e)
        {
            var found = CurrentDictionary.Rows.Skip(untranslatedElemensToSkip).FirstOrDefault(x => x.IsUntranslated);
            HandleFoundElement(ref untranslatedElemensToSkip, found);
        }

        private void findMathButton_Click(object sender, RoutedEventArgs e)
        {
            var found = CurrentDictionary.Rows.Skip(mathElementsToSkip).FirstOrDefault(x => x.IsMatched(mathTextBox.Text));
            HandleFoundElement(ref mathElementsToSkip, found);
        }

        /// <summary>
        /// The search continues after the found row: e.g. skip 5 with a match at row 8 sets skip to
        /// 9. With no match, skip resets to 0 after a message, so the next click starts again from
        /// the top.
        /// </summary>
        private void HandleFoundElement(ref int skipCount, TranslationRow found)
        {
            if (found != null)
            {
                SelectAndScroll(found);
                skipCount = datagrid.SelectedIndex + 1;
            }
            else
            {
                skipCount = 0;
                MessageBox.Show("Osiągnięto koniec listy");
            }
        }

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            Save();
            saveButton.IsEnabled = false;
        }

        /// <summary>
        /// Writes only the current language file.
        /// </summary>
        private void Save()
        {
            CurrentDictionary.Save();
        }

        private void AskForSave()
        {
            // The enabled save button is the only record of unsaved grid edits.
            if (saveButton.IsEnabled)
            {
                if (MessageBox.Show
                    (Translation.dictionary.Instance["Do you want to save changes?"],
                    Translation.dictionary.Instance["Confirmation"],
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    Save();
                }
                // Cleared even on No, so declined edits stay unsaved in memory until the next
                // Refresh replaces them.
                saveButton.IsEnabled = false;
            }
        }

        private void OpenFolder_Click(object sender, RoutedEventArgs e_)
        {
            using (var dialog = new Forms.FolderBrowserDialog())
            {
                dialog.Description = "Open folder which contains translation files";
                dialog.SelectedPath = LangDir;
                var result = dialog.ShowDialog();
                if (result == Forms.DialogResult.OK)
                {
                    // Asked only after OK, so cancelling the dialog keeps edits pending.
                    AskForSave();
                    OpenLanguageFiles(dialog.SelectedPath);
                }
            }
        }

        private void addKeyButton_Click(object sender, RoutedEventArgs e)
        {
            TryModifyAll(addingAction);

            // The added key can sort anywhere, so its row is looked up by key and brought into
            // view.
            if (lastAddedKey != null)
            {
                var added = CurrentDictionary.Rows.First(x => x.Key.Equals(lastAddedKey));
                SelectAndScroll(added);
            }
        }

        private void removeKeyButton_Click(object sender, RoutedEventArgs e)
        {
            TryModifyAll(deletingAction);
        }

        #region modify actions
        void addingAction()
        {
            lastAddedKey = null;
            // The existing keys let the dialog reject duplicates.
            var newKeyDialog = new NewKeyDialog(CurrentDictionary.Rows.Select(x => x.Key).ToList());
            if (newKeyDialog.ShowDialog() == true)
            {
                lastAddedKey = newKeyDialog.Key;
                dictionaries.AddKey(newKeyDialog.Key, newKeyDialog.EngTranslation);
                MessageBox.Show("All *.lang files contains the new key and have been saved");
            }
        }

        void deletingAction()
        {
            // The key at the grid's selected position is used only in the confirmation text. The
            // remove button is enabled only while a row is selected.
            var key = CurrentDictionary.Rows.Skip(datagrid.SelectedIndex).First().Key;

            if (MessageBox.Show(string.Format("Are you sure you want to delete '{0}' key?", key),
                Translation.dictionary.Instance["Confirmation"], MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                dictionaries.RemoveKey(datagrid.SelectedIndex);
                MessageBox.Show("Remove of the key has been saved in all *.lang files");
            }
        }
        #endregion

        /// <summary>
        /// Pending edits are settled before Refresh reloads the current language from disk, so the
        /// action works on the saved state. The grid is rebound afterward because both Refresh and
        /// the action replace the row list.
        /// </summary>
        private void TryModifyAll(Action modifyAction)
        {
            AskForSave();
            CurrentDictionary.Refresh();
            modifyAction.Invoke();
            datagrid.ItemsSource = CurrentDictionary.Rows;
        }

        private void SelectAndScroll(TranslationRow row)
        {
            datagrid.SelectedItem = row;
            datagrid.ScrollIntoView(row);
        }

        private void mathTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The text search needs non-empty text.
            findMathButton.IsEnabled = !string.IsNullOrEmpty(mathTextBox.Text);
        }

        private void datagrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Starting any cell edit marks the current language as having unsaved changes.
            saveButton.IsEnabled = true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Last chance to save before the application exits.
            AskForSave();
            Application.Current.Shutdown();
        }
    }
}
