/*
 * Keeps a static registry of consoles keyed by id; each console subscribes to ClientSide's GotLog
 * when created and unsubscribes when removed through RemoveNConsole. Logs whose type is in
 * HandledLogTypes are prepended to Content through the dispatcher, so the newest entry comes
 * first, and old entries are trimmed past LOG_LIMIT. GetCommand maps a typed line to one of the
 * shared command objects by its first word, ignoring case. NConsoleUserInputList keeps the typed
 * lines for Up and Down navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Logs.Enum;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.NConsole.Commands;
using System.Windows.Threading;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client.NConsole
{
    public class NConsole
    {
        #region Instances

        /// <summary>
        /// Shared by every view; _lock guards adds, removes and the type check in HasLog.
        /// </summary>
        private static Dictionary<long, NConsole> _instances = new Dictionary<long, NConsole>();

        private static object _lock = new object();

        public static Dictionary<long, NConsole> Instances
        {
            get
            {
                return _instances;
            }
        }

        /// <summary>
        /// Any id yields a console: a missing one is created and subscribed to GotLog, and it stays
        /// subscribed until RemoveNConsole runs for that id. Id is not set here; callers set it.
        /// </summary>
        public static NConsole GetNConsole(long id)
        {
            lock (_lock)
            {
                if (!_instances.ContainsKey(id))
                {
                    _instances.Add(id, new NConsole());
                }
            }

            return _instances[id];
        }

        /// <summary>
        /// Returns true when the id is absent. The handler is detached before removal so the static
        /// GotLog event stops delivering to, and referencing, the removed console.
        /// </summary>
        public static bool RemoveNConsole(long id)
        {
            lock (_lock)
            {
                if (!_instances.ContainsKey(id))
                {
                    return true;
                }

                _instances[id].DetachHandlers();

                return _instances.Remove(id);
            }
        }

        public long Id { get; set; }

        #endregion Instances

        private ObservableCollection<LogAdapterAppObject> content = new ObservableCollection<LogAdapterAppObject>();

        /// <summary>
        /// Log Types That CAN be Handled In NConsole
        /// </summary>
        private static List<LogType> HandledLogTypes = new List<LogType>()
        {
            LogType.STATUS_DEVICE,
            LogType.DEVICE_ERROR,
            LogType.DEVICE_WARNING,
            LogType.DEVICE_INFO,
            LogType.DEVICE_CREATED,
            LogType.DEVICE_STARTED,
            LogType.DEVICE_CONNECTED,
            LogType.DEVICE_NOT_CONNECTED,
            LogType.DEVICE_CONNECTING,
            LogType.DEVICE_CONNECT_ATTEMPT
        };

        /// <summary>
        /// Every instance receives every log from ClientSide and filters it itself.
        /// </summary>
        public NConsole()
        {
            ClientSide.Instance.GotLog += ProcessGotLog; 
        }

        /// <summary>
        /// Clears all event subscriptions, done just before destruction of this class
        /// </summary>
        private void DetachHandlers()
        {
            ClientSide.Instance.GotLog -= ProcessGotLog;
        }

        /// <summary>
        /// Passes a received log to this console when its type is handled
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void ProcessGotLog(Object s, Log e)
        {
            // Null logs are dropped before HasLog, which would dereference them.
            if (e != null)
            {
                if (HasLog(e))
                {
                    WriteLineDispatcherThread(e);
                }
            }
        }

        /// <summary>
        /// Writes the log to every registered console, not just this one, and skips the HasLog
        /// filter.
        /// </summary>
        public void UpdateContent(Log log)
        {
            foreach (var nConsole in NConsole.Instances)
            {
                nConsole.Value.WriteLineDispatcherThread(log);
            }
        }

        /// <summary>
        /// WriteLineDispatcherThread removes one oldest entry only when Count exceeds this, before
        /// inserting. At 255 entries the insert makes 256; at 256 one is removed and one added, so
        /// that path holds Content at 256.
        /// </summary>
        private const byte LOG_LIMIT = 255;

        /// <summary>
        /// Set User Input History
        /// </summary>
        private NConsoleUserInputList<String> _userInputHistroy;

        public NConsoleUserInputList<String> UserInputHistory
        {
            get
            {
                if (_userInputHistroy == null)
                {
                    _userInputHistroy = new NConsoleUserInputList<String>();
                }
                return _userInputHistroy;
            }
            set
            {
                _userInputHistroy = value;
            }
        }

        public void AddInputIntoHistory(String input)
        {
            // Goes through NConsoleUserInputList.Add, which hides List.Add, so the history index
            // moves past the newest entry.
            UserInputHistory.Add(input);
        }

        /// <summary>
        /// Each command is a single static instance shared by all consoles, so Params set for one
        /// console is what the next use anywhere starts from.
        /// </summary>
        private static Dictionary<String, NConsoleCommandBase> commandDictionaryCase = new Dictionary<string, NConsoleCommandBase>()
        {
            {"default",new NConsoleShowMessageCommand()},
            {"clear",new NConsoleClearCommand()},
            {"help",new NConsoleHelpCommand()},
            {"add-cards",new NConsoleAddCardsCommand()},
        };

        /// <summary>
        /// Copying with OrdinalIgnoreCase makes "HELP", "Help" and "help" find the same command.
        /// </summary>
        private static Dictionary<String, NConsoleCommandBase> commandDictionary = new Dictionary<string, NConsoleCommandBase>(commandDictionaryCase, StringComparer.OrdinalIgnoreCase);

        public NConsoleCommandBase GetCommand(String key)
        {
            if (!String.IsNullOrWhiteSpace(key))
            {
                // An empty separator array splits on whitespace: "add-cards  1 5 0" gives Params
                // ["add-cards","1","5","0"], with the command word kept at index 0. Null or
                // whitespace-only input skips this and gets the default command with no message.
                var keys = key.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);

                if (commandDictionary.TryGetValue(keys[0], out var value))
                {
                    if (value is NConsoleParamCommand)
                    {
                        (value as NConsoleParamCommand).Params = keys;
                    }
                    return value;
                }
                else
                {
                    // Looks this console up again by Id, so Id must already be set for the message
                    // to land here.
                    GetNConsole(Id).WriteLine("Wrong Command");
                    return commandDictionary["default"];
                }
            }
            return commandDictionary["default"];
        }

        public static bool HasLog(Log log)
        {
            lock (_lock)
            {
                if (HandledLogTypes.Contains((LogType) log.LType))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the first command key that contains the text, matched case-sensitively against
        /// the lowercase keys. For example, "ear" gives "clear", while "xyz" or "CL" comes back
        /// unchanged. An empty string matches a key, and null makes Contains throw.
        /// </summary>
        public static String GetIntelliString(String text)
        {
            var result = commandDictionary.Keys.Where(ke => ke.Contains(text));
            if (result != null && result.Count() > 0)
            {
                return result.FirstOrDefault();
            }
            return text;
        }

        /// <summary>
        /// Shows a line (the input echoed, or an answer) as the newest entry of this console.
        /// </summary>
        public void WriteLine(String line)
        {
            // Runs on the caller's thread, unlike WriteLineDispatcherThread, and does no LOG_LIMIT
            // trim.
            Content.Insert(0, new LogAdapterAppObject(new DeviceLog(LogType.STATUS_DEVICE, null, String.Empty, line, DateTime.Now, true)));
        }

        public void WriteLineDispatcherThread(Log statusDevLog)
        {
            // The trim and the insert are both inside the action handed to
            // Tools.DispatcherBeginInvoke at Normal priority, so they are applied together.
            Tools.DispatcherBeginInvoke(()=> {
                if (Content.Count > LOG_LIMIT)
                {
                    Content.RemoveAt(Content.Count - 1);
                }
                Content.Insert(0, new LogAdapterAppObject(statusDevLog));
                               }, DispatcherPriority.Normal);   
        }

        /// <summary>
        /// Console Content
        /// </summary>
        public ObservableCollection<LogAdapterAppObject> Content
        {
            get { return content; }
            set { content = value; }
        } 
    }

    /// <summary>
    /// This Class used for history of user input
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class NConsoleUserInputList<T> : List<T>
    {
        /// <summary>
        /// Can sit one past the end after Add, or below zero after MovePrevious; every read through
        /// CurrnetIndex clamps it back.
        /// </summary>
        private int _currentIndex;
        public int CurrnetIndex
        {
            get
            {
                // Clamps into 0..Count-1 and stores the result, so stepping past either end stays
                // on the end item. An empty list gives 0, and indexing with it throws; the view
                // model checks Count first.
                if (_currentIndex > Count - 1)
                {
                    _currentIndex = Count - 1;
                }

                if (_currentIndex <= 0)
                {
                    _currentIndex = 0;
                }
                return _currentIndex;
            }
            set
            {
                _currentIndex = value;
            }
        }

        public new void Add(T elem)
        {
            base.Add(elem);
            // One past the newest, so the first MovePrevious returns the newest entry. With
            // "a","b","c" the index is 3: MovePrevious gives "c", then "b", and MoveNext climbs
            // back and stops at "c".
            _currentIndex = Count;
        }

        public T MoveNext
        {
            get
            {
                _currentIndex++;
                return this[CurrnetIndex];
            }
        }

        public T MovePrevious
        {
            get
            {
                _currentIndex--;
                return this[CurrnetIndex];
            }
        }

        public T Current
        {
            get
            {
                return this[CurrnetIndex];
            }
        }
    }
}
