using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Quasaren.Globalizator;
using Quasaren.Globalizator.Controls;
using Xunit;

namespace Torlaren.Tests
{
    [Collection("WinForms")]
    public class GlobalizatorTests
    {
        private class SkippedLabel : Label, ISkipTranslation
        {
        }

        private class Texts
        {
            public string text_Hello = "Hello";
        }

        [Fact]
        public void FormTextsComeFromTheLanguageFileAndNewKeysAreSavedBack()
        {
            string langDir = Path.Combine(Application.StartupPath, "Lang");
            string langFile = Path.Combine(langDir, "tt.nlang");
            string select = Path.GetTempFileName();
            Directory.CreateDirectory(langDir);
            File.WriteAllText(select, "tt");
            File.WriteAllText(langFile,
                "<Translation><Strings>" +
                "<Item key=\"Texts.text_Hello\"><source_text>Hello</source_text><text>Czesc</text></Item>" +
                "</Strings><Controls>" +
                "<Item key=\"FormX\"><source_text>Title</source_text><text>Tytul</text></Item>" +
                "<Item key=\"FormX.panel1.label1\"><source_text>Name</source_text><text>Nazwa</text></Item>" +
                "<Item key=\"FormX.skip1\"><source_text>Keep</source_text><text>Zmienione</text></Item>" +
                "</Controls></Translation>");
            string oldSelect = Save.FileSelectPath;
            try
            {
                Save.FileSelectPath = select;
                Globalizator.Run();

                var form = new Form { Name = "FormX", Text = "Title" };
                var panel = new Panel { Name = "panel1" };
                var label = new Label { Name = "label1", Text = "Name" };
                var button = new Button { Name = "button1", Text = "OK" };
                var skipped = new SkippedLabel { Name = "skip1", Text = "Keep" };
                panel.Controls.Add(label);
                form.Controls.AddRange(new Control[] { panel, button, skipped });
                var texts = new Texts();
#pragma warning disable CS0612, CS0618
                Globalizator.TranslateControls(form);
                Globalizator.TranslateStrings(texts);
#pragma warning restore CS0612, CS0618

                Assert.Equal("Tytul", form.Text);
                Assert.Equal("Nazwa", label.Text);
                Assert.Equal("OK", button.Text);
                Assert.Equal("Keep", skipped.Text);
                Assert.Equal("Czesc", texts.text_Hello);

                Globalizator.Stop();
                Quasaren.Globalizator.Translation saved;
                using (var stream = File.OpenRead(langFile))
                    saved = (Quasaren.Globalizator.Translation)new XmlSerializer(typeof(Quasaren.Globalizator.Translation)).Deserialize(stream);
                Assert.Contains(saved.Controls, i => i.key == "FormX.button1" && i.text == "OK");
                Assert.Contains(saved.Controls, i => i.key == "FormX.panel1.label1" && i.text == "Nazwa");
            }
            finally
            {
                Save.FileSelectPath = oldSelect;
                Save.translation = new Quasaren.Globalizator.Translation();
                File.Delete(langFile);
                File.Delete(select);
            }
        }
    }
}
