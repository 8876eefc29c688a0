using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>
    /// C1: the client's start asks for its login window and its two style dictionaries by
    /// component URI (/Client;component/QUASAREN2_Windows/LoginWindow.xaml, Styles/Dark.xaml,
    /// Styles/BaseResources.xaml); the built client must hold them under those paths. So too the
    /// images the code loads from /Client;component/Images/ and /NisCommon;component/Images/. Read
    /// from the g.resources without loading WPF.
    /// </summary>
    public class ClientTests
    {
        [Fact]
        public void ClientHoldsTheLoginWindowAndStyleDictionariesUnderTheirComponentUris()
        {
            var keys = ReadResourceKeys(ClientAssemblyPath(), "Client.g.resources");

            Assert.Contains("styles/dark.baml", keys);
            Assert.Contains("styles/baseresources.baml", keys);
            Assert.Contains("quasaren2_windows/loginwindow.baml", keys);

            // Every view, App.xaml included (App.InitializeComponent loads /Client;component/app.xaml),
            // under the path the project links it to: its path below src/.
            string src = Path.Combine(RepositoryRoot().FullName, "015_CalsavexNISClient", "src");
            foreach (string xaml in Directory.GetFiles(src, "*.xaml", SearchOption.AllDirectories))
            {
                string linked = xaml.Substring(src.Length + 1).Replace('\\', '/');
                Assert.Contains(Path.ChangeExtension(linked, ".baml").ToLowerInvariant(), keys);
            }

            // CachedBitmapImages.FromUri("Client", name): the login window's settings image, the
            // message window's icons (None hides the image), the DSC and Polon central types, and
            // the empty images.
            var clientImages = new[] { "login_configBlack", "login_configOrange", "none", "default16x9" }
                .Concat(Enum.GetNames(typeof(Calsavex.NIS.Client.MessageBoxIcon)).Where(n => n != "None"))
                .Concat(Enum.GetNames(typeof(Calsavex.NIS.Common.DSCCentralType)))
                .Concat(Enum.GetNames(typeof(Calsavex.NIS.Common.PolonCentralType)));
            foreach (string name in clientImages)
            {
                Assert.Contains("images/" + name.ToLowerInvariant() + ".png", keys);
            }

            // NisCommon's FromUri("NisCommon", "none"), the log menu's redo.png, and the images
            // PWMOutputControl.xaml names relative to its own path.
            var commonKeys = ReadResourceKeys(typeof(Calsavex.NIS.Common.DSCCentralType).Assembly.Location, "NisCommon.g.resources");
            Assert.Contains("pwmoutputcontrol.baml", commonKeys);
            foreach (string name in new[] { "none", "redo", "on", "off", "unactive" })
            {
                Assert.Contains("images/" + name + ".png", commonKeys);
            }
        }

        /// <summary>
        /// The client's build output beside this test's: the same configuration and framework
        /// folders under 015_CalsavexNISClient/bin.
        /// </summary>
        private static string ClientAssemblyPath()
        {
            var testDir = new DirectoryInfo(Path.GetDirectoryName(typeof(ClientTests).Assembly.Location));
            string framework = testDir.Name;
            string configuration = testDir.Parent.Name;
            string clientDir = Path.Combine(RepositoryRoot().FullName, "015_CalsavexNISClient", "bin", configuration, framework);
            string exe = Path.Combine(clientDir, "Client.exe");
            return File.Exists(exe) ? exe : Path.Combine(clientDir, "Client.dll");
        }

        private static DirectoryInfo RepositoryRoot()
        {
            var testDir = new DirectoryInfo(Path.GetDirectoryName(typeof(ClientTests).Assembly.Location));
            return testDir.Parent.Parent.Parent.Parent.Parent;
        }

        private static HashSet<string> ReadResourceKeys(string assemblyPath, string resourceName)
        {
            var keys = new HashSet<string>();
            var assembly = Assembly.LoadFile(assemblyPath);
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new ResourceReader(stream))
            {
                foreach (DictionaryEntry entry in reader)
                {
                    keys.Add((string)entry.Key);
                }
            }
            return keys;
        }
    }
}
