using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using Calsavex.NIS.Common.Encryption;
using SymmetricAlgorithm = Calsavex.NIS.Common.Encryption.SymmetricAlgorithm;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>
    /// C3 system administration of the client (part SE): the link ciphers that ConfigEncryption
    /// offers, and the diagnostic console's commands.
    /// </summary>
    public class ClientAdministrationTests
    {
        /// <summary>
        /// Each cipher as ConfigEncryptionViewModel.Save builds it (the Serpent family and AES-Serpent
        /// with Padding None), encrypting on the client's end; the server's end is its copy as the
        /// server stores it (XML of EncryptionBase), which must decrypt the message. A server copy
        /// with another password must not give the message back (it throws or reads other bytes).
        /// MARS, written here, also gives a published known answer for one block.
        /// </summary>
        [Fact]
        public void EveryOfferedLinkCipherDecryptsOnTheOtherEndAndRefusesAnotherPassword()
        {
            var ciphers = new List<EncryptionBase>
            {
                new AesEncryption { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7, KeySize = 256 },
                new AesSerpentEncryption { Mode = CipherMode.CBC, Padding = PaddingMode.None, KeySize = 256 },
                new DESEncryption { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 },
                new RC2Encryption { Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7, KeySize = 96 },
                new TripleDESEncryption { Mode = CipherMode.CBC, Padding = PaddingMode.ANSIX923, KeySize = 128 },
                new SerpentEncryption { Mode = CipherMode.ECB, Padding = PaddingMode.None, KeySize = 192 },
                new TwofishEncryption { Mode = CipherMode.CBC, Padding = PaddingMode.None, KeySize = 256 },
                new MarsEncryption { Mode = CipherMode.CBC, Padding = PaddingMode.None, KeySize = 128 },
                new NullEncryption(),
            };
            byte[] message = Encoding.UTF8.GetBytes("GetAppObjects: a message of no particular block length");

            foreach (var client in ciphers)
            {
                (client as SymmetricAlgorithm)?.SetKey("link password");
                byte[] sent = client.Encrypt(message);
                var server = ServerCopy(client);

                Assert.True(server.settingEquals(client), client.GetType().Name);
                Assert.Equal(message, server.Decrypt(sent));
                if (client is NullEncryption)
                {
                    Assert.Equal(message, sent);
                    continue;
                }
                Assert.NotEqual(message, sent);

                var otherServer = (SymmetricAlgorithm)ServerCopy(client);
                otherServer.SetKey("another password");
                byte[] read = null;
                try
                {
                    read = otherServer.Decrypt(sent);
                }
                catch (Exception)
                {
                    // A refused block or padding: the message does not come back either.
                }
                Assert.NotEqual(message, read);
            }

            // MARS has no served implementation: its block must give a published known answer, a
            // 128-bit row of the MARS test vectors (as Crypto++ carries them in marsval.dat).
            var mars = new MarsEngine();
            Func<string, byte[]> hex = text => Enumerable.Range(0, text.Length / 2).Select(i => Convert.ToByte(text.Substring(i * 2, 2), 16)).ToArray();
            mars.Init(true, new Org.BouncyCastle.Crypto.Parameters.KeyParameter(hex("CB14A1776ABBC1CDAFE7243DEF2CEA02")));
            var encrypted = new byte[16];
            mars.ProcessBlock(hex("F94512A9B42D034EC4792204D708A69B"), 0, encrypted, 0);
            Assert.Equal("225DA2CB64B73F79069F21A5E3CB8522", BitConverter.ToString(encrypted).Replace("-", ""));
        }

        /// <summary>
        /// The diagnostic console turns a typed line into its command, whatever the case and the
        /// spaces, with the words as parameters; empty text falls back to the default command and
        /// a part of a name completes it; Up and Down walk the input history. The console's
        /// constructor listens to ClientSide and its entries are WPF log adapters (neither loads
        /// under Mono), so the test registers a console without its constructor under an id, as
        /// its view model finds it. The client's types are reached by name.
        /// </summary>
        [Fact]
        public void ConsoleLinesPickTheirCommandsAndParameters()
        {
            var consoleType = Assembly.Load("Client").GetType("Calsavex.NIS.Client.NConsole.NConsole", true);
            object console = FormatterServices.GetUninitializedObject(consoleType);
            const long id = -4711;
            consoleType.GetProperty("Id").SetValue(console, id);
            var instances = (System.Collections.IDictionary)consoleType.GetProperty("Instances").GetValue(null);
            instances[id] = console;
            try
            {
                object addCards = Call(console, "GetCommand", "  ADD-CARDS 5 7   12 ");
                Assert.Equal("NConsoleAddCardsCommand", addCards.GetType().Name);
                Assert.Equal(new[] { "ADD-CARDS", "5", "7", "12" }, (string[])addCards.GetType().GetField("Params").GetValue(addCards));
                Assert.Equal("NConsoleHelpCommand", Call(console, "GetCommand", "Help").GetType().Name);
                Assert.Equal("NConsoleClearCommand", Call(console, "GetCommand", "clear").GetType().Name);
                Assert.Equal("NConsoleShowMessageCommand", Call(console, "GetCommand", " ").GetType().Name);
                var complete = consoleType.GetMethod("GetIntelliString");
                Assert.Equal("clear", complete.Invoke(null, new object[] { "lea" }));
                Assert.Equal("xyz", complete.Invoke(null, new object[] { "xyz" }));

                object history = consoleType.GetProperty("UserInputHistory").GetValue(console);
                Call(history, "Add", "help");
                Call(history, "Add", "clear");
                var previous = history.GetType().GetProperty("MovePrevious");
                var next = history.GetType().GetProperty("MoveNext");
                Assert.Equal("clear", previous.GetValue(history));
                Assert.Equal("help", previous.GetValue(history));
                Assert.Equal("help", previous.GetValue(history));
                Assert.Equal("clear", next.GetValue(history));
            }
            finally
            {
                instances.Remove(id);
            }
        }

        private static object Call(object target, string method, string argument)
        {
            return target.GetType().GetMethod(method, new[] { typeof(string) }).Invoke(target, new object[] { argument });
        }

        private static EncryptionBase ServerCopy(EncryptionBase encryption)
        {
            var serializer = new XmlSerializer(typeof(EncryptionBase));
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, encryption);
                stream.Position = 0;
                return (EncryptionBase)serializer.Deserialize(stream);
            }
        }
    }
}
