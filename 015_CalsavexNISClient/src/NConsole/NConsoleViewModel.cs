/*
 * Ties one registered NConsole to the view: it takes a new id from Kernel, fetches the console for
 * it and exposes that console's Content as ConsoleOutput. RunCommand resolves, echoes, executes
 * and records each typed line, and the history methods step through the console's input list.
 */
using System;
using System.Collections.ObjectModel;
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.NConsole.Commands;

namespace Calsavex.NIS.Client.NConsole
{
    public class NConsoleViewModel : BindableBase
    {
        private string consoleInput = string.Empty; 
        private long _height = 200;

        private NConsole _nConsole;

        public NConsoleViewModel()
        {
            CreateInstanceNConsole();
        }

        /// <summary>
        /// Enter Command
        /// </summary>
        public string ConsoleInput
        {
            get
            {
                return consoleInput;
            }

            set
            {
                SetProperty(ref consoleInput, value);
            }
        }

        /// <summary>
        /// Console Output Content
        /// </summary>
        private ObservableCollection<LogAdapterAppObject> consoleOutput;
        public ObservableCollection<LogAdapterAppObject> ConsoleOutput
        {
            get
            {
                return consoleOutput;
            }
            set
            {
                SetProperty(ref consoleOutput, value);
            }
        }

        public long HeightItems
        {
            get
            {
                return _height;
            }
            set
            {
                SetProperty(ref _height, value);
            }
        }

        #region Helper Functions  

        private void CreateInstanceNConsole()
        {
            // Id has to be set here because GetNConsole does not set it, and both command lookup
            // and removal use it. The field is assigned without notification during construction;
            // ConsoleOutput is the same collection as Content, so console writes show up directly.
            var id = Kernel.GetNewId();
            _nConsole = NConsole.GetNConsole(id);
            _nConsole.Id = id;
            consoleOutput = _nConsole.Content;
        }

        public void ReleaseInstanceNConsole()
        {
            // Unsubscribes the console from GotLog and drops it from the registry.
            NConsole.RemoveNConsole(_nConsole.Id);
        }

        public String GetPrevoiusUserInput()
        {
            // With an empty history the typed text is kept, which also avoids indexing an empty
            // list.
            if (_nConsole.UserInputHistory.Count == 0)
            {
                return ConsoleInput;
            }
            return _nConsole.UserInputHistory.MovePrevious;
        }

        public String GetNextUserInput()
        {
            if (_nConsole.UserInputHistory.Count == 0)
            {
                return ConsoleInput;
            }
            return _nConsole.UserInputHistory.MoveNext;
        }

        public void RunCommand()
        {

            // Order matters: lookup comes first (it may write "Wrong Command" and sets Params),
            // then the echo, then the command, each inserting at index 0. For "clear" the echo is
            // removed along with everything else; for unknown input the echo lands above "Wrong
            // Command". Every line, blank or unknown, goes into history.
            var x = _nConsole.GetCommand(ConsoleInput);
            _nConsole.WriteLine(ConsoleInput);
            x.DoCommand(_nConsole.Id);
            _nConsole.AddInputIntoHistory(ConsoleInput);
            ConsoleInput = string.Empty;
        }

        #endregion Helper Functions  

    }
}
