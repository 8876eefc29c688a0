/*
 * Runs the base startup with a fixed login window and sets closing all panels as the closing
 * action. It then replaces the merged resource dictionaries with the style dictionary named by
 * resourcesName, followed by the shared base styles.
 */
using System;
using System.Windows;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client
{
    /// <inheritdoc />
    public class NewUIClientApp : BaseClientApp
    {
        /// <summary>
        /// Инициализация
        /// </summary>
        protected void StartupInitialization(string appName, ClientType clientType, StartupEventArgs e,
            string resourcesName)
        {
            base.StartupInitialization(appName, clientType, e, "QUASAREN2_Windows/LoginWindow.xaml");

            Visualization.SetClosingAction(PanelWindows.Instance.CloseAllPanels);

            // Clearing first leaves exactly two merged dictionaries; BaseResources is added last,
            // so its entry wins on a duplicate key in WPF lookup.
            Resources.MergedDictionaries.Clear();

            ResourceDictionary dictionary = new ResourceDictionary();
            var source = $"pack://application:,,,/Client;component/Styles/{resourcesName}.xaml";
            dictionary.Source = new Uri(source);
            Resources.MergedDictionaries.Add(dictionary);

            ResourceDictionary baseResourceDictionary = new ResourceDictionary();
            baseResourceDictionary.Source = new Uri("pack://application:,,,/Client;component/Styles/BaseResources.xaml");
            Resources.MergedDictionaries.Add(baseResourceDictionary);
        }
    }
}
