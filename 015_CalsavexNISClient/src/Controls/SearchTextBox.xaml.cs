/*
 * Wraps a text box in a search control that sends search, cancel and clear requests both through
 * the SearchRequest event and through SearchRequestCommand, passing the same SearchEventArgs with
 * the current text and MatchCase to each. Every text change runs Search, and Search first cancels
 * a running search, so each keystroke replaces the previous request. IsSearching and
 * IsSearchCompleted can only be set inside the control. Search sets IsSearching, the host ends it
 * with CompleteSearch, and emptying the box after completion sends a ClearSearch request. Value
 * and IsIndeterminate hold progress state, with Value kept between 0 and 100.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// Interaction logic for SearchTextBox.xaml
    /// </summary>
    public partial class SearchTextBox : UserControl
    {
        public SearchTextBox()
        {
            InitializeComponent();
            // Exactly one of the two search elements stays visible: a KaDe client hides
            // searchKaDe, and every other client type hides searchTorlaren. Hidden still reserves
            // the element's layout space.
            if (ClientInfo.AppClientType == Common.ClientSide.ClientType.KaDe)
            {
                searchKaDe.Visibility = Visibility.Hidden;
                return;
            }
            searchTorlaren.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// To simply use the search box, just turn on this switch.
        /// </summary>
        public bool SimpleSearching
        {
            get => (bool)GetValue(SimpleSearchingProperty);
            set => SetValue(SimpleSearchingProperty, value);
        }

        /// <summary>
        /// When true, each Search request is marked complete by the control itself instead of
        /// waiting for the host to call CompleteSearch.
        /// </summary>
        public static readonly DependencyProperty SimpleSearchingProperty =
            DependencyProperty.Register("SimpleSearching", typeof(bool), typeof(SearchTextBox),
                new PropertyMetadata(false));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public bool IsSearching { get => (bool)GetValue(IsSearchingProperty); private set => SetValue(IsSearchingPropertyKey, value); }
        public bool IsSearchCompleted { get => (bool)GetValue(IsSearchCompletedProperty); private set => SetValue(IsSearchCompletedPropertyKey, value); }
        public bool MatchCase
        {
            get => (bool)GetValue(MatchCaseProperty);
            set => SetValue(MatchCaseProperty, value);
        }

        public bool IsIndeterminate
        {
            get => (bool)GetValue(IsIndeterminateProperty);
            set => SetValue(IsIndeterminateProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public event EventHandler<SearchEventArgs> SearchRequest;
        public ICommand SearchRequestCommand
        {
            get => (ICommand)GetValue(SearchRequestCommandProperty);
            set => SetValue(SearchRequestCommandProperty, value);
        }

        /// <summary>
        /// AddOwner reuses the TextBox Text property identity rather than registering a new
        /// property. TextBox_TextChanged copies the inner box's text into it on every edit.
        /// </summary>
        public static readonly DependencyProperty TextProperty = TextBox.TextProperty.AddOwner(typeof(SearchTextBox));
        /// <summary>
        /// Only code holding this key, which is private to the class, can set the value. Others
        /// read or bind through IsSearchingProperty.
        /// </summary>
        private static readonly DependencyPropertyKey IsSearchingPropertyKey = DependencyProperty.RegisterReadOnly("IsSearching", typeof(bool), typeof(SearchTextBox), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsSearchingProperty = IsSearchingPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey IsSearchCompletedPropertyKey = DependencyProperty.RegisterReadOnly("IsSearchCompleted", typeof(bool), typeof(SearchTextBox), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsSearchCompletedProperty = IsSearchCompletedPropertyKey.DependencyProperty;
        /// <summary>
        /// Binds two-way by default, and a change re-runs the search when there is text.
        /// </summary>
        public static readonly DependencyProperty MatchCaseProperty = DependencyProperty.Register("MatchCase", typeof(bool), typeof(SearchTextBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(MatchCaseChanged)));
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(SearchTextBox), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// ValidateValue rejects NaN and infinities, so setting one throws. CoerceValue clamps the
        /// rest: 150 becomes 100, -5 becomes 0, and 42.5 stays.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(SearchTextBox), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, new CoerceValueCallback(CoerceValue)), new ValidateValueCallback(ValidateValue));
        public static readonly DependencyProperty SearchRequestCommandProperty = DependencyProperty.Register("SearchRequestCommand", typeof(ICommand), typeof(SearchTextBox));

        private static void MatchCaseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SearchTextBox).OnMatchCaseChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Walks logical parents upward and returns null if the top of the tree is not a Window.
        /// </summary>
        private static Window GetParentWindow(DependencyObject current)
        {
            while (current != null && !(current is Window))
                current = LogicalTreeHelper.GetParent(current);
            return current as Window;
        }

        private static bool ValidateValue(object value)
        {
            var val = (double)value;
            return !double.IsNaN(val) && !double.IsInfinity(val);
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var val = (double)baseValue;
            if (val < 0) return (double)0;
            if (val > 100) return (double)100;
            return baseValue;
        }

        public void CompleteSearch()
        {
            // Queued at Background priority, so it runs after the current call chain. When
            // OnSearchRequest calls it in simple mode, Search has already set IsSearching to true,
            // and this then leaves IsSearching false and IsSearchCompleted true.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
                {
                    this.IsSearching = false;
                    this.IsSearchCompleted = true;
                }));
        }

        public void ClearSearch()
        {
            // Emptying the inner box raises TextChanged, which sends ClearSearch only if a search
            // had completed.
            textBox.Text = String.Empty;
        }

        /// <summary>
        /// Changes the loading state without sending any request.
        /// </summary>
        public void SetSearchToLoad(bool v)
        {
            IsSearching = v;
        }

        public void SetText(string text)
        {
            // Raises TextChanged, so non-empty text starts a search.
            textBox.Text = text;
        }

        private void Search()
        {
            // Cancelling first means handlers receive CancelSearch for the running search before
            // the new Search request.
            Cancel();
            if (IsSearchCompleted)
                IsSearchCompleted = false;
            if (!string.IsNullOrEmpty(Text))
            {
                OnSearchRequest(SearchOperation.Search);
                IsSearching = true;
            }
            else
                textBox.Focus();
        }

        public void Cancel()
        {
            // A cancel request is only sent while a search is in progress, so repeated calls send
            // nothing.
            if (IsSearching)
            {
                OnSearchRequest(SearchOperation.CancelSearch);
                IsSearching = false;
            }
        }

        private void OnMatchCaseChanged(bool oldValue, bool newValue)
        {
            if (!string.IsNullOrEmpty(Text))
                Search();
        }

        private void OnSearchRequest(SearchOperation operation)
        {
            // The event and the command receive the same args object, and the event runs first.
            var searchEvArgs = new SearchEventArgs(operation, Text, MatchCase);
            SearchRequest?.Invoke(this, searchEvArgs);
            if (SimpleSearching && operation == SearchOperation.Search)
                CompleteSearch();

            if (SearchRequestCommand != null)
                SearchRequestCommand.Execute(searchEvArgs);
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            ClearSearch();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            Text = textBox.Text;
            // Typing "ab" sends Search for "a". The second key sends CancelSearch if that search
            // is still running, then Search for "ab".
            if (string.IsNullOrEmpty(textBox.Text))
            {
                if (IsSearchCompleted)
                {
                    OnSearchRequest(SearchOperation.ClearSearch);
                    IsSearchCompleted = false;
                }
            }
            else
                Search();
        }
    }
}
