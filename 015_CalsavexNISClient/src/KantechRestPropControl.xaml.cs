/*
 * Hosts the property editor for a KantechRestServer. The constructor builds a
 * KantechRestPropViewModel over the server and the object list, fills the fields with defaults and
 * makes the view model the DataContext. Validation flows from the view model's ErrorsChanged event
 * into hasError and OnValidationPropertyChanged. SetProp writes the edited values back as a new
 * server object, and the login button edits ViewModel.ConnectionParameters through a dialog. The
 * password box is kept in step with the view model by hand in both directions.
 */
using Client.Core;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для KantechRestPropControl.xaml
    /// </summary>
    public partial class KantechRestPropControl : UserControlWithValidationInfo, ISetProp
    {
        internal KantechRestPropViewModel ViewModel { get; set; }
        /// <summary>
        /// The setter casts with as, so any object that is not a KantechRestServer stores null in
        /// MainObject.
        /// </summary>
        public AppObject Server { get { return ViewModel.MainObject; } set { ViewModel.MainObject = value as KantechRestServer; } }

        public List<AppObject> objects = new List<AppObject>();

        /// <summary>
        /// Chains to the parameterless constructor first, so InitializeComponent has created the
        /// XAML controls before their text is set here.
        /// </summary>
        public KantechRestPropControl(KantechRestServer server, List<AppObject> appObjects):this()
        {
            Loaded += KantechPropLoaded;
            objects = appObjects;

            if (ViewModel == null)
            {
                ViewModel = new KantechRestPropViewModel(new Navigator(), new TorlarenClient(), objects, server);
                ViewModel.IsNew = false;
            }
            hasError = true;

            textBoxName_Value.Text = "Kantech";
            textBoxLogin_Value.Text = "Login";
            textBoxPass_Value.Password = "Password";
            textBoxIP_Value.Text = "127.0.0.1";
            textBoxDomain_Value.Text = "";
            textBoxPort_Value.Text = "8801";

            btnLoginSettings.Content = Translation.Texts.Choose;
            btnLoginSettings_Title.Content = Translation.Texts.LoginParameters;

            Console.WriteLine(textBoxIP_Value.BorderBrush.ToString());

            ViewModel.ErrorsChanged += Errors;
            this.DataContext = ViewModel;
        }

        public KantechRestPropControl()
        {
            InitializeComponent();
            nupTimeout.Title = Translation.dictionary.Instance["Timeout"] + "[s]";
        }

        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            // hasError holds the negation of HasErrors, so the validation event below is raised
            // only while the view model reports no errors.
            hasError = !ViewModel.HasErrors;
            if (hasError)
            {
                OnValidationPropertyChanged?.Invoke();
                Console.WriteLine("error property " + e.PropertyName);
            }
        }

        private void KantechPropLoaded(object sender, RoutedEventArgs e)
        {
            hasError = false;
            hasError = !ViewModel.HasErrors;
        }

        public void SetProp()
        {
            // Replaces Server with a fresh object built from the view model rather than editing
            // the old one in place, and the result passes through the Server setter's cast.
            Server = ViewModel.GetNewAppObject<KantechRestServer>();
        }

        private void btnLoginSettings_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless both the view model and its main object exist.
            if(ViewModel != null && Server != null)
            {
                KantechRestLoginParametersWindow kantechRestLoginParametersWindow = new KantechRestLoginParametersWindow(ViewModel.ConnectionParameters);
                Show.DialogWindow(kantechRestLoginParametersWindow);
                // The dialog outcome picks the parameters: a true result keeps NewParams, while a
                // false or null result restores OldParams.
                if (kantechRestLoginParametersWindow.DialogResult != null)
                {
                    if ((bool)kantechRestLoginParametersWindow.DialogResult)
                    {
                        ViewModel.ConnectionParameters = kantechRestLoginParametersWindow.NewParams;
                    }
                    else
                    {
                        ViewModel.ConnectionParameters = kantechRestLoginParametersWindow.OldParams;
                    }
                }
                else
                {
                    ViewModel.ConnectionParameters = kantechRestLoginParametersWindow.OldParams;
                }
            }
        }

        /// <summary>
        /// A PasswordBox takes no binding: it shows the view model's password when the DataContext is set,
        /// and each change is written back, so the password rule runs.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            textBoxPass_Value.Password = (e.NewValue as KantechRestPropViewModel)?.Password ?? "";
        }

        private void textBoxPass_Value_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The comparison skips the write when the box already matches, for example right after
            // it is filled from the view model, and a null password counts as empty.
            if (DataContext is KantechRestPropViewModel vm && (vm.Password ?? "") != textBoxPass_Value.Password)
            {
                vm.Password = textBoxPass_Value.Password;
            }
        }
    }
}
