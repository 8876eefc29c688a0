/*
 * About window that shows the version and support labels through the translation dictionary, with
 * mouse handlers that open the address label's text, compose a support mail and start a help
 * executable. The mail subject carries the machine name and a friendly OS name. The help
 * executable is chosen by application language and is only started when the file is present.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Translation;

namespace Calsavex.NIS.Client
{
   /// <summary>
   /// Interaction logic for aboutBox.xaml
   /// </summary>
   public partial class aboutBox : ToolWindowBase
   {
      public aboutBox()
      {
         InitializeComponent();
         // Keys are looked up in the translation dictionary, so labels follow the current
         // application language.
         version.Content = dictionary.Instance["Version"] + " " + Kernel.Version;
         Title = dictionary.Instance["about Torlaren"];
         SUP.Content = dictionary.Instance["Support"];
         email.Content = supportEmail;
      }

      private void networkaddress_MouseDown(object sender, MouseButtonEventArgs e)
      {
         // The label's displayed text itself is passed to the shell as the target to open.
         Process.Start(networkaddress.Content.ToString());
      }

      private void email_MouseDown(object sender, MouseButtonEventArgs e)
      {
         Process.Start($"mailto:{supportEmail}?subject=TORLAREN Help ({Environment.MachineName} | {Tools.GetOSFriendlyName()})");
      }

      private void buttonOk_Click(object sender, RoutedEventArgs e)
      {
         DoClose();
      }

      private void networkaddress_MouseEnter(object sender, MouseEventArgs e)
      {
         // The hand cursor overrides every element until MouseLeave resets it to null, which
         // restores normal cursor handling.
         Mouse.OverrideCursor = Cursors.Hand;
      }

      private void networkaddress_MouseLeave(object sender, MouseEventArgs e)
      {
         Mouse.OverrideCursor = null;
      }

      /// <summary>
      /// Both paths end with a separator, so a file name can be appended directly.
      /// </summary>
      public string PathToPL { get => AppDomain.CurrentDomain.BaseDirectory + @"Support\pl\"; }
      public string PathToEN { get => AppDomain.CurrentDomain.BaseDirectory + @"Support\en\"; }
      private readonly string supportEmail = "support@vendor.example";

      private void imgSupportTV_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
         var path = "";
         var lang = ClientSide.Instance.applicationLang;

         // Polish selects the pl folder; every other language falls back to the English
         // executable.
         switch (lang)
         {
            case LanguageName.pl:
               path = PathToPL + "TORLAREN_TVQS_pl.exe";
               break;
            default:
               path = PathToEN + "TORLAREN_TVQS_en.exe";
               break;
         }

         // When the file is absent the click does nothing and shows no message.
         if (File.Exists(path))
         {
            StartProc(path);
         }

      }

      private void StartProc(string path)
      {
         if (path != null)
            Process.Start(path);
      }

   }
}
