/*
 * Backs a dialog where the user picks a cipher, its mode, padding, key size and key, then applies
 * that choice. The parameterless constructor fills every option list and selects the first
 * encryption type. The three-argument constructor then loads an existing EncryptionBase into the
 * selections through setValue. Changing SelectedEncryptionType raises the Has* visibility flags,
 * fills any empty selection with a default and revalidates the password, and PasswordError decides
 * whether SaveCommand can run. Save builds a new EncryptionBase from the selections; when the
 * server is connected and something changed, it asks for confirmation, sends the result, stores it
 * in EncryptionSettings, then closes the window.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Encryption;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Input;
using Translation;
using Utilities.ExtensionMethods;



namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Implements IDataErrorInfo so that a binding on PasswordError can pick up the validation text
    /// through the indexer at the end of the class.
    /// </summary>
    internal class ConfigEncryptionViewModel : ViewModelBase, IDataErrorInfo
    {
        public bool ConnectionError { get; set; }
        /// <summary>
        /// Each size list holds (key size in bits, display text) pairs. Each algorithm gets its own
        /// list instance, and SelectDefaultValue picks the last, largest entry as the default.
        /// </summary>
        public List<Tuple<int, string>> AesSizes { get; private set; }
        public List<Tuple<int, string>> AesSerpentSizes { get; private set; }
        public List<Tuple<int, string>> SerpentSizes { get; private set; }
        public List<Tuple<int, string>> TripleDesSizes { get; private set; }
        public List<Tuple<int, string>> RC2Sizes { get; private set; }
        public List<Tuple<int, string>> TwofishSizes { get; private set; }
        public List<Tuple<int, string>> MarsSizes { get; private set; }
        /// <summary>
        /// Display text is the enum description passed through the translation dictionary; see
        /// CreateEncryptionType.
        /// </summary>
        public List<Tuple<EncryptionType, string>> EncryptionTypes { get; private set; }
        /// <summary>
        /// Modes offered when HasNotSerpentMode is true. CreateEncryptionMode leaves CBC, ECB and
        /// CFB, in enum order.
        /// </summary>
        public List<Tuple<CipherMode, string>> EncryptionModes { get; private set; }
        /// <summary>
        /// Holds only CBC and ECB. Save reads this selection for Serpent, AesSerpent, Twofish and
        /// Mars.
        /// </summary>
        public List<Tuple<CipherMode, string>> SerpentEncryptionModes { get; private set; }
        public List<Tuple<PaddingMode, string>> PaddingModes { get; private set; }

        /// <summary>
        /// CanSave compares this value against "", so every change raises CanExecuteChanged to
        /// re-enable or disable the Save button at once.
        /// </summary>
        public string PasswordError
        {
            get => passwordError;
            set
            {
                if (SetProperty(ref passwordError, value))
                {
                    saveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Set by the Password setter and cleared when the type switches to Null. Save uses it to
        /// ask for confirmation even when settingEquals reports identical settings, because a new
        /// key alone counts as a change.
        /// </summary>
        private bool isPasswordChange { get; set; }
        /// <summary>
        /// Each distinct new value is validated first and then marked as a user change. Assigning
        /// the same string again leaves isPasswordChange untouched, because SetProperty returns
        /// false.
        /// </summary>
        public string Password
        {
            get => password;
            set
            {
                if (SetProperty(ref password, value))
                {
                    ValidatePassword();
                    isPasswordChange = true;
                }
            }
        }

        /// <summary>
        /// By the time these lines run, SetProperty has already stored the new value. The Has*
        /// getters, SelectDefaultValue and ValidatePassword therefore all see the new type.
        /// Validation has to run again here because an empty password is an error for every type
        /// except Null.
        /// </summary>
        public Tuple<EncryptionType, string> SelectedEncryptionType
        {
            get => selectedEncryptionType;
            set
            {
                if (SetProperty(ref selectedEncryptionType, value))
                {
                    OnPropertyChanged("HasSymmetricAlgorithm");
                    OnPropertyChanged("HasAes");
                    OnPropertyChanged("HasRC2");
                    OnPropertyChanged("HasTripleDes");
                    OnPropertyChanged("HasSerpent");
                    OnPropertyChanged("HasMars");
                    OnPropertyChanged("HasTwofish");
                    OnPropertyChanged("HasAesSerpent");
                    OnPropertyChanged("HasPadding");
                    OnPropertyChanged("HasSerpentMode");
                    OnPropertyChanged("HasNotSerpentMode");
                    SelectDefaultValue();
                    ValidatePassword();
                }
            }
        }

        /// <summary>
        /// Fills only the selections that are still null, so a user's earlier choices survive
        /// switching between types. With a null type nothing is filled.
        /// </summary>
        private void SelectDefaultValue()
        {
            if (SelectedEncryptionType != null)
            {
                // Choosing Null clears the key. The Password setter sets isPasswordChange to true,
                // so the flag is reset right after, which keeps this automatic clearing from
                // counting as a user edit in Save.
                if (SelectedEncryptionType.Item1 == EncryptionType.Null)
                {
                    Password = "";
                    isPasswordChange = false;
                }
                // Index 0 of EncryptionModes is CBC, and index 0 of PaddingModes is the lowest
                // PaddingMode value, None, because Enum.GetValues returns values in ascending
                // order.
                if (SelectedEncryptionMode == null)
                {
                    SelectedEncryptionMode = EncryptionModes[0];
                }
                if (SelectedSerpentEncryptionMode == null)
                {
                    SelectedSerpentEncryptionMode = SerpentEncryptionModes[0];
                }

                if (SelectedPaddingMode == null)
                {
                    SelectedPaddingMode = PaddingModes[0];
                }
                // Last() picks the largest size. For example, AES gets 256 from {128, 192, 256},
                // TripleDES gets 192 from {128, 192}, and RC2 gets 128 from {96, 128}.
                if (SelectedAesSize == null)
                {
                    SelectedAesSize = AesSizes.Last();
                }
                if (SelectedAesSerpentSize == null)
                {
                    SelectedAesSerpentSize = AesSerpentSizes.Last();
                }
                if (SelectedRC2Size == null)
                {
                    SelectedRC2Size = RC2Sizes.Last();
                }
                if (SelectedTripleDesSizesSize == null)
                {
                    SelectedTripleDesSizesSize = TripleDesSizes.Last();
                }
                if (SelectedSerpentSize == null)
                {
                    SelectedSerpentSize = SerpentSizes.Last();
                }
                if (SelectedTwofishSize == null)
                {
                    SelectedTwofishSize = TwofishSizes.Last();
                }
                if (SelectedMarsSize == null)
                {
                    SelectedMarsSize = MarsSizes.Last();
                }
            }
        }
        /// <summary>
        /// Plain selection properties. Save reads Item1 only from the selections that the chosen
        /// type uses, and ignores the rest.
        /// </summary>
        public Tuple<CipherMode, string> SelectedEncryptionMode
        {
            get => selectedEncryptionMode;
            set => SetProperty(ref selectedEncryptionMode, value);
        }

        public Tuple<CipherMode, string> SelectedSerpentEncryptionMode
        {
            get => selectedSerpentEncryptionMode;
            set => SetProperty(ref selectedSerpentEncryptionMode, value);
        }

        public Tuple<PaddingMode, string> SelectedPaddingMode
        {
            get => selectedPaddingMode;
            set => SetProperty(ref selectedPaddingMode, value);
        }

        public Tuple<int, string> SelectedAesSize
        {
            get => selectedAesSize;
            set => SetProperty(ref selectedAesSize, value);
        }

        public Tuple<int, string> SelectedAesSerpentSize
        {
            get => selectedAesSerpentSize;
            set => SetProperty(ref selectedAesSerpentSize, value);
        }

        public Tuple<int, string> SelectedMarsSize
        {
            get => selectedMarsSize;
            set => SetProperty(ref selectedMarsSize, value);
        }

        public Tuple<int, string> SelectedTwofishSize
        {
            get => selectedTwofishSize;
            set => SetProperty(ref selectedTwofishSize, value);
        }

        public Tuple<int, string> SelectedSerpentSize
        {
            get => selectedSerpentSize;
            set => SetProperty(ref selectedSerpentSize, value);
        }

        public Tuple<int, string> SelectedTripleDesSizesSize
        {
            get => selectedTripleDesSizesSize;
            set => SetProperty(ref selectedTripleDesSizesSize, value);
        }

        public Tuple<int, string> SelectedRC2Size
        {
            get => selectedRC2Size;
            set => SetProperty(ref selectedRC2Size, value);
        }

        /// <summary>
        /// Cancel and Save both close the window.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return cancelCommand; }
        }

        public ICommand SaveCommand
        {
            get { return saveCommand; }
        }

        /// <summary>
        /// Cancel and Save both call DoClose on it, so it must be set before either command runs.
        /// The parameterless constructor leaves it null.
        /// </summary>
        public ConfigEncryption Window { get; set; }

        /// <summary>
        /// Stays false when the parameterless constructor is used. Save then never prompts, sends
        /// or stores anything; it only builds the result and closes.
        /// </summary>
        private readonly bool ServerIsConnected;
        #region Commands

        private readonly RelayCommand cancelCommand;
        private readonly RelayCommand saveCommand;
        #endregion

        private Tuple<CipherMode, string> selectedEncryptionMode;
        private Tuple<CipherMode, string> selectedSerpentEncryptionMode;
        private Tuple<PaddingMode, string> selectedPaddingMode;
        private Tuple<EncryptionType, string> selectedEncryptionType;
        private Tuple<int, string> selectedAesSerpentSize;
        private Tuple<int, string> selectedAesSize;
        private Tuple<int, string> selectedMarsSize;
        private Tuple<int, string> selectedSerpentSize;
        private Tuple<int, string> selectedTwofishSize;
        private Tuple<int, string> selectedRC2Size;
        private Tuple<int, string> selectedTripleDesSizesSize;
        private string password;
        private string passwordError;
        /// <summary>
        /// The setting the dialog was opened with. Save compares it against the newly built object
        /// through settingEquals to decide whether to prompt.
        /// </summary>
        private EncryptionBase previewSelected;
        /// <summary>
        /// Null until Save runs, then holds the object Save built, exposed through S.
        /// </summary>
        private EncryptionBase encryption;







        /// <summary>
        /// The lists must exist before the last line runs. The SelectedEncryptionType setter calls
        /// SelectDefaultValue, which indexes EncryptionModes[0] and calls Last() on every size
        /// list, so reordering these steps would throw.
        /// </summary>
        public ConfigEncryptionViewModel()
        {
            cancelCommand = new RelayCommand((parameter) => Cancel(parameter));
            saveCommand = new RelayCommand((parameter) => Save(parameter), (parameter) => CanSave(parameter));
            AesSizes = CreateAesSize();
            AesSerpentSizes = CreateAesSize();
            TwofishSizes = CreateSerpentSize();
            MarsSizes = CreateSerpentSize();
            SerpentSizes = CreateSerpentSize();
            TripleDesSizes = CreateTripleDesSize();
            RC2Sizes = CreateRc2Size();
            EncryptionTypes = CreateEncryptionType();
            EncryptionModes = CreateEncryptionMode();
            SerpentEncryptionModes = CreateSerpentEncryptionMode();
            PaddingModes = CreatePaddingModes();
            // Selects the first entry and, through the setter, fills defaults for modes, padding
            // and sizes and runs password validation.
            SelectedEncryptionType = EncryptionTypes[0];
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the lists and defaults are in place before
        /// setValue overrides them with the given setting.
        /// </summary>
        public ConfigEncryptionViewModel(bool serverIsConnected, ConfigEncryption window, EncryptionBase encryption)
            : this()
        {
            ServerIsConnected = serverIsConnected;
            Window = window;
            setValue(encryption);
        }

        /// <summary>
        /// The type checks run in the order written, and the first match returns. Each branch sets
        /// the type first, because that setter fills defaults for the other selections, which the
        /// following lines then override with the setting's own mode, padding, size and key.
        /// FirstOrDefault yields null when no list entry matches the setting's value.
        /// </summary>
        private void setValue(EncryptionBase encryption)
        {
            previewSelected = encryption;
            // A null setting is treated as Null encryption. previewSelected gets a real
            // NullEncryption so that Save can call settingEquals on it.
            if (encryption == null)
            {
                previewSelected = new NullEncryption();
                SelectedEncryptionType = EncryptionTypes.FirstOrDefault(x => x.Item1 == EncryptionType.Null);
                return;
            }
            if (encryption is AesSerpentEncryption)
            {
                SelectedEncryptionType = EncryptionTypes.FirstOrDefault(x => x.Item1 == Common.Encryption.EncryptionType.AesSerpent);
                SelectedSerpentEncryptionMode = SerpentEncryptionModes.FirstOrDefault(x => x.Item1 == (encryption as AesSerpentEncryption).Mode);
                SelectedAesSerpentSize = AesSerpentSizes.FirstOrDefault(x => x.Item1 == (encryption as AesSerpentEncryption).KeySize);
                Password = (encryption as AesSerpentEncryption).GetKey();
                return;
            }
            if (encryption is AesEncryption)
            {
                SelectedEncryptionType = EncryptionTypes.FirstOrDefault(x => x.Item1 == Common.Encryption.EncryptionType.Aes);
                SelectedEncryptionMode = EncryptionModes.FirstOrDefault(x => x.Item1 == (encryption as AesEncryption).Mode);
                SelectedPaddingMode = PaddingModes.FirstOrDefault(x => x.Item1 == (encryption as AesEncryption).Padding);
                SelectedAesSize = AesSizes.FirstOrDefault(x => x.Item1 == (encryption as AesEncryption).KeySize);
                Password = (encryption as AesEncryption).GetKey();
                return;
            }
            if (encryption is DESEncryption)
            {
                SelectedEncryptionType = EncryptionTypes.FirstOrDefault(x => x.Item1 == EncryptionType.DES);
                SelectedEncryptionMode = EncryptionModes.FirstOrDefault(x => x.Item1 == (encryption as DESEncryption).Mode);
                SelectedPaddingMode = PaddingModes.FirstOrDefault(x => x.Item1 == (encryption as DESEncryption).Padding);
                // DES has no key-size selection here, so only the mode, padding and key are
                // loaded.
                Password = (encryption as DESEncryption).GetKey();
                return;
            }

            if (encryption is MarsEncryption)
            {
                SelectedEncryptionType = EncryptionTypes.FirstOrDefault(x => x.Item1 == EncryptionType.Mars);
                SelectedSerpentEncryptionMode = EncryptionModes.FirstOrDefault(x => x.Item1 == (encryption as MarsEncryption).Mode);
                SelectedMarsSize = MarsSizes.FirstOrDefault(x => x.Item1 == (encryption as MarsEncryption).KeySize);
                Password = (encryption as MarsEncryption).GetKey();
                return;
            }

            if (encryption is NullEncryption)
            {
                SelectedEncryptionType = EncryptionTypes.FirstOrDefault(x => x.Item1 == EncryptionType.Null);
                return;
            }


            if (encryption is RC2Encryption)
            {
                SelectedEncryptionType = EncryptionTypes.FirstOrDefault(x => x.Item1 == EncryptionType.RC2);
                SelectedEncryptionMode = EncryptionModes.FirstOrDefault(x => x.Item1 == (encryption as RC2Encryption).Mode);
                SelectedPaddingMode = PaddingModes.FirstOrDefault(x => x.Item1 == (encryption as RC2Encryption).Padding);
                SelectedRC2Size = RC2Sizes.FirstOrDefault(x => x.Item1 == (encryption as RC2Encryption).KeySize);
                Password = (encryption as RC2Encryption).GetKey();
                return;
            }

            if (encryption is SerpentEncryption)
            {
                SelectedEncryptionType = EncryptionTypes.FirstOrDefault(x => x.Item1 == EncryptionType.Serpent);
                SelectedSerpentEncryptionMode = SerpentEncryptionModes.FirstOrDefault(x => x.Item1 == (encryption as SerpentEncryption).Mode);
                SelectedSerpentSize = SerpentSizes.FirstOrDefault(x => x.Item1 == (encryption as SerpentEncryption).KeySize);
                Password = (encryption as SerpentEncryption).GetKey();
                return;
            }



            if (encryption is TripleDESEncryption)
            {
                SelectedEncryptionType = EncryptionTypes.FirstOrDefault(x => x.Item1 == EncryptionType.TripleDES);
                SelectedEncryptionMode = EncryptionModes.FirstOrDefault(x => x.Item1 == (encryption as TripleDESEncryption).Mode);
                SelectedPaddingMode = PaddingModes.FirstOrDefault(x => x.Item1 == (encryption as TripleDESEncryption).Padding);
                SelectedTripleDesSizesSize = TripleDesSizes.FirstOrDefault(x => x.Item1 == (encryption as TripleDESEncryption).KeySize);
                Password = (encryption as TripleDESEncryption).GetKey();
                return;
            }

            if (encryption is TwofishEncryption)
            {
                SelectedEncryptionType = EncryptionTypes.FirstOrDefault(x => x.Item1 == EncryptionType.Twofish);
                SelectedSerpentEncryptionMode = EncryptionModes.FirstOrDefault(x => x.Item1 == (encryption as TwofishEncryption).Mode);
                SelectedTwofishSize = TwofishSizes.FirstOrDefault(x => x.Item1 == (encryption as TwofishEncryption).KeySize);
                Password = (encryption as TwofishEncryption).GetKey();
                return;
            }
        }



        /// <summary>
        /// Closes without building or sending anything, so S keeps whatever an earlier Save
        /// produced, or null.
        /// </summary>
        private void Cancel(object parameter)
        {
            Window.DoClose();
        }
        /// <summary>
        /// A null PasswordError also disables saving. Only the empty string that ValidatePassword
        /// assigns for a valid state enables it.
        /// </summary>
        private bool CanSave(object parameter)
        {
            return PasswordError == "";
        }
        /// <summary>
        /// Returns the object the last Save built, or null if Save has not run.
        /// </summary>
        public EncryptionBase S { get { return encryption; } }
        /// <summary>
        /// First builds a fresh EncryptionBase from the current selections. Then, only when
        /// connected and something changed, it asks for confirmation and applies the setting. The
        /// window closes on every path.
        /// </summary>
        private void Save(object parameter)
        {
            // Each case copies Item1 of the relevant selections into a new object and then hands
            // the password to SetKey.
            switch (SelectedEncryptionType.Item1)
            {
                case EncryptionType.Aes:
                    encryption = new AesEncryption()
                    {
                        Mode = SelectedEncryptionMode.Item1,
                        Padding = SelectedPaddingMode.Item1,
                        KeySize = SelectedAesSize.Item1,
                    };
                    (encryption as AesEncryption).SetKey(Password);
                    break;
                // AesSerpent, Serpent, Twofish and Mars read SelectedSerpentEncryptionMode and
                // always use PaddingMode.None. This matches HasPadding, which hides padding for
                // them.
                case EncryptionType.AesSerpent:
                    encryption = new AesSerpentEncryption()
                    {
                        Mode = SelectedSerpentEncryptionMode.Item1,
                        Padding = PaddingMode.None,
                        KeySize = SelectedAesSerpentSize.Item1,
                    };
                    (encryption as AesSerpentEncryption).SetKey(Password);
                    break;
                // DES gets no KeySize assignment and keeps whatever its own class defaults to.
                case EncryptionType.DES:
                    encryption = new DESEncryption()
                    {
                        Mode = SelectedEncryptionMode.Item1,
                        Padding = SelectedPaddingMode.Item1
                    };
                    (encryption as DESEncryption).SetKey(Password);
                    break;
                case EncryptionType.RC2:
                    encryption = new RC2Encryption()
                    {
                        Mode = SelectedEncryptionMode.Item1,
                        Padding = SelectedPaddingMode.Item1,
                        KeySize = SelectedRC2Size.Item1,
                    };
                    (encryption as RC2Encryption).SetKey(Password);
                    break;
                case EncryptionType.TripleDES:
                    encryption = new TripleDESEncryption()
                    {
                        Mode = SelectedEncryptionMode.Item1,
                        Padding = SelectedPaddingMode.Item1,
                        KeySize = SelectedTripleDesSizesSize.Item1,
                    };
                    (encryption as TripleDESEncryption).SetKey(Password);
                    break;
                case EncryptionType.Serpent:
                    encryption = new SerpentEncryption()
                    {
                        Mode = SelectedSerpentEncryptionMode.Item1,
                        Padding = PaddingMode.None,
                        KeySize = SelectedSerpentSize.Item1,
                    };
                    (encryption as SerpentEncryption).SetKey(Password);
                    break;
                case EncryptionType.Twofish:
                    encryption = new TwofishEncryption()
                    {
                        Mode = SelectedSerpentEncryptionMode.Item1,
                        Padding = PaddingMode.None,
                        KeySize = SelectedTwofishSize.Item1,
                    };
                    (encryption as TwofishEncryption).SetKey(Password);
                    break;

                case EncryptionType.Mars:
                    encryption = new MarsEncryption()
                    {
                        Mode = SelectedSerpentEncryptionMode.Item1,
                        Padding = PaddingMode.None,
                        KeySize = SelectedMarsSize.Item1,
                    };
                    (encryption as MarsEncryption).SetKey(Password);
                    break;
                // Null, and any type value not listed above, produce a NullEncryption.
                default:
                    encryption = new NullEncryption();
                    break;
            }
            if (ServerIsConnected)
            {
                // Either a settings difference reported by settingEquals or a user edit of the
                // password is enough to prompt. If neither applies, the dialog just closes.
                if (!previewSelected.settingEquals(encryption) || isPasswordChange)
                {
                    MessageBoxResult result = MessageWindow.Show(dictionary.Instance["Would you like to save the changes and restart service Torlaren?"], string.Empty, MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        // The local setting is updated only when sending reports true. A refusal,
                        // a failed send or a No answer leaves EncryptionSettings as it was.
                        if (MessagesSender.Instance.SaveEncryption(encryption))
                        {
                            // Stores the new object as the current setting, persists it, then
                            // applies it, in that order.
                            EncryptionSettings.Instance.encryption = encryption;
                            EncryptionSettings.Instance.Save();
                            EncryptionSettings.Instance.changeEncryption(encryption);
                        }
                    }
                }
            }
            // Runs on every path, including No and a failed send, so the dialog never stays open
            // after Save.
            Window.DoClose();
        }


        /// <summary>
        /// Key sizes in bits: 128, 192 and 256. Used for both AES and AesSerpent, each getting its
        /// own list instance.
        /// </summary>
        private static List<Tuple<int, string>> CreateAesSize()
        {
            List<Tuple<int, string>> list = new List<Tuple<int, string>>
            {
                new Tuple<int, string>(128, 128.ToString()),
                new Tuple<int, string>(192, 192.ToString()),
                new Tuple<int, string>(256, 256.ToString()),
            };
            return list;
        }

        /// <summary>
        /// Also 128, 192 and 256 bits. Called separately for Serpent, Twofish and Mars so that each
        /// ComboBox has its own items.
        /// </summary>
        private static List<Tuple<int, string>> CreateSerpentSize()
        {
            var list = new List<Tuple<int, string>>();
            int[] serpentKeySizes = { 128, 192, 256 };
            foreach (int size in serpentKeySizes)
            {
                list.Add(new Tuple<int, string>(size, size.ToString()));
            }
            return list;
        }


        /// <summary>
        /// TripleDES is offered 128 and 192 bits, so its default via Last() is 192.
        /// </summary>
        private static List<Tuple<int, string>> CreateTripleDesSize()
        {
            var list = new List<Tuple<int, string>>();
            int[] serpentKeySizes = { 128, 192 };
            foreach (int size in serpentKeySizes)
            {
                list.Add(new Tuple<int, string>(size, size.ToString()));
            }
            return list;
        }

        /// <summary>
        /// RC2 is offered 96 and 128 bits, so its default via Last() is 128.
        /// </summary>
        private static List<Tuple<int, string>> CreateRc2Size()
        {
            var list = new List<Tuple<int, string>>();
            int[] serpentKeySizes = { 96, 128 };
            foreach (int size in serpentKeySizes)
            {
                list.Add(new Tuple<int, string>(size, size.ToString()));
            }
            return list;
        }

        private static List<Tuple<EncryptionType, string>> CreateEncryptionType()
        {
            var list = new List<Tuple<EncryptionType, string>>();
            
            // The enum also has aliases (Aes, AesSerpent, Mars, Null): each value is offered once.
            foreach (EncryptionType type in Enum.GetValues(typeof(EncryptionType)).Cast<EncryptionType>().Distinct())
            {
                // The enum's description string serves as the key into the translation dictionary,
                // and the translated text becomes the label.
                string encryptedTypeAsStr = type.GetDescription();
                list.Add(new Tuple<EncryptionType, string>(type, dictionary.Instance[encryptedTypeAsStr]));
            }

            return list;
        }

        /// <summary>
        /// Offers every PaddingMode value, with its name translated through the dictionary. None
        /// comes first in the list.
        /// </summary>
        private static List<Tuple<PaddingMode, string>> CreatePaddingModes()
        {
            var list = new List<Tuple<PaddingMode, string>>();
            foreach (PaddingMode type in Enum.GetValues(typeof(PaddingMode)))
            {
                list.Add(new Tuple<PaddingMode, string>(type, dictionary.Instance[type.ToString()]));
            }
            return list;
        }

        /// <summary>
        /// Only CBC and ECB are offered to the algorithms that use this list.
        /// </summary>
        private List<Tuple<CipherMode, string>> CreateSerpentEncryptionMode()
        {
            var list = new List<Tuple<CipherMode, string>>
            {
                new Tuple<CipherMode, string>(CipherMode.CBC, CipherMode.CBC.ToString()),
                new Tuple<CipherMode, string>(CipherMode.ECB, CipherMode.ECB.ToString()),
            };
            return list;
        }
        /// <summary>
        /// Enum.GetValues yields CBC, ECB, OFB, CFB and CTS in ascending order. Dropping CTS and
        /// OFB leaves CBC, ECB and CFB, so CBC is the default at index 0.
        /// </summary>
        private static List<Tuple<CipherMode, string>> CreateEncryptionMode()
        {
            var list = new List<Tuple<CipherMode, string>>();
            foreach (CipherMode type in Enum.GetValues(typeof(CipherMode)))
            {
                if (type != CipherMode.CTS && type != CipherMode.OFB)
                {
                    list.Add(new Tuple<CipherMode, string>(type, type.ToString()));
                }
            }

            return list;
        }
        /// <summary>
        /// True for each listed cipher type and false for Null or when no type is selected. The
        /// view can use it to show the key-related fields.
        /// </summary>
        public bool HasSymmetricAlgorithm
        {
            get
            {
                return SelectedEncryptionType != null &&
                    (SelectedEncryptionType.Item1 == EncryptionType.Aes ||
                    SelectedEncryptionType.Item1 == EncryptionType.DES ||
                    SelectedEncryptionType.Item1 == EncryptionType.RC2 ||
                    SelectedEncryptionType.Item1 == EncryptionType.TripleDES ||
                    SelectedEncryptionType.Item1 == EncryptionType.Serpent ||
                    SelectedEncryptionType.Item1 == EncryptionType.Mars ||
                    SelectedEncryptionType.Item1 == EncryptionType.Twofish ||
                    SelectedEncryptionType.Item1 == EncryptionType.AesSerpent);
            }
        }
        public bool HasAes
        {
            get
            {
                return SelectedEncryptionType != null &&
                    (SelectedEncryptionType.Item1 == EncryptionType.Aes);
            }
        }
        public bool HasAesSerpent
        {
            get
            {
                return SelectedEncryptionType != null &&
                    (SelectedEncryptionType.Item1 == EncryptionType.AesSerpent);
            }
        }
        /// <summary>
        /// Padding applies only to Aes, DES, TripleDES and RC2, which matches the cases in Save
        /// that read SelectedPaddingMode.
        /// </summary>
        public bool HasPadding
        {
            get
            {
                return SelectedEncryptionType != null &&
                    (SelectedEncryptionType.Item1 == EncryptionType.Aes ||
                    SelectedEncryptionType.Item1 == EncryptionType.DES ||
                    SelectedEncryptionType.Item1 == EncryptionType.TripleDES ||
                    SelectedEncryptionType.Item1 == EncryptionType.RC2);
            }
        }
        public bool HasTwofish
        {
            get
            {
                return SelectedEncryptionType != null &&
                    (SelectedEncryptionType.Item1 == EncryptionType.Twofish);
            }
        }
        public bool HasMars
        {
            get
            {
                return SelectedEncryptionType != null &&
                    (SelectedEncryptionType.Item1 == EncryptionType.Mars);
            }
        }
        public bool HasSerpent
        {
            get
            {
                return SelectedEncryptionType != null &&
                    (SelectedEncryptionType.Item1 == EncryptionType.Serpent);
            }
        }

        /// <summary>
        /// Selects the types whose mode comes from SerpentEncryptionModes, matching the cases in
        /// Save that read SelectedSerpentEncryptionMode.
        /// </summary>
        public bool HasSerpentMode
        {
            get
            {
                return SelectedEncryptionType != null &&
                    (SelectedEncryptionType.Item1 == EncryptionType.Serpent ||
                    SelectedEncryptionType.Item1 == EncryptionType.AesSerpent ||
                    SelectedEncryptionType.Item1 == EncryptionType.Twofish ||
                    SelectedEncryptionType.Item1 == EncryptionType.Mars);
            }
        }

        /// <summary>
        /// Not the plain negation of HasSerpentMode: both are false when no type is selected. It is
        /// true for Aes, DES, RC2, TripleDES and Null.
        /// </summary>
        public bool HasNotSerpentMode
        {
            get
            {
                return SelectedEncryptionType != null &&
                    (SelectedEncryptionType.Item1 != EncryptionType.Serpent &&
                    SelectedEncryptionType.Item1 != EncryptionType.AesSerpent &&
                    SelectedEncryptionType.Item1 != EncryptionType.Twofish &&
                    SelectedEncryptionType.Item1 != EncryptionType.Mars);
            }
        }

        public bool HasTripleDes
        {
            get
            {
                return SelectedEncryptionType != null &&
                    (SelectedEncryptionType.Item1 == EncryptionType.TripleDES);
            }
        }
        public bool HasRC2
        {
            get
            {
                return SelectedEncryptionType != null &&
                    (SelectedEncryptionType.Item1 == EncryptionType.RC2);
            }
        }
        #region IDataErrorInfo Members

        public string Error { get; private set; }

        /// <summary>
        /// Reports an error only for the "PasswordError" column, and only when that text is
        /// non-null. Every other column returns null. An empty PasswordError is returned as "".
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                if (PasswordError != null)
                {
                    if (columnName == "PasswordError")
                    {
                        result = PasswordError;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// An error arises only when Password is exactly "" and a non-Null type is selected. A null
        /// Password passes. For example, with Aes selected, "" sets the translated "not set
        /// password" text and disables Save, while switching to Null clears the error.
        /// </summary>
        private void ValidatePassword()
        {
            {
                bool isNotValid = false;
                if (Password == "" && SelectedEncryptionType != null && SelectedEncryptionType.Item1 != EncryptionType.Null)
                {
                    isNotValid = true;
                    PasswordError = dictionary.Instance["not set password"];
                }
                // Any valid state writes "" rather than null, because CanSave only enables saving
                // for exactly "".
                if (!isNotValid)
                {
                    PasswordError = "";
                }
            }
        }
        #endregion





    }   
}
