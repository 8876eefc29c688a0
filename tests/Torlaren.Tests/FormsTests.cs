using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Quasaren.Forms.NBase_GUI.Controls;
using Quasaren.Forms.NBase_GUI.Forms;
using Xunit;

namespace Torlaren.Tests
{
    [Collection("WinForms")]
    public class FormsTests
    {
        private static readonly MethodInfo OnKeyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly MethodInfo OnClick = typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);

        private static bool Refused(Control box, char key)
        {
            var e = new KeyPressEventArgs(key);
            OnKeyPress.Invoke(box, new object[] { e });
            return e.Handled;
        }

        [Fact]
        public void TextBoxIPAcceptsAnAddressAndRefusesAMalformedOne()
        {
            using (var box = new NTextBoxIP())
            {
                box.Text = "192.168.1.20";
                Assert.True(box.IsIPv4());
                foreach (string bad in new[] { "256.1.1.1", "10.0.0", "10.0.0.1:80" })
                {
                    box.Text = bad;
                    Assert.False(box.IsIPv4());
                }

                box.Text = "10.0.0";
                Assert.False(Refused(box, '.'));
                Assert.False(Refused(box, '7'));
                box.Text = "10.0.0.1";
                Assert.True(Refused(box, '.'));
                Assert.True(Refused(box, 'a'));
                Assert.True(Refused(box, ','));
            }
        }

        [Fact]
        public void NumericBoxTakesSixDigitsAndNothingElse()
        {
            using (var box = new NNumericBox())
            {
                Assert.Equal(6, box.MaxLength);
                Assert.False(Refused(box, '5'));
                Assert.False(Refused(box, '\b'));
                Assert.True(Refused(box, '-'));
                Assert.True(Refused(box, 'x'));
            }
        }

        private static DialogResult ShowAndClick(Func<DialogResult> show, string button)
        {
            var timer = new Timer { Interval = 100 };
            string clickedText = null;
            timer.Tick += (s, e) =>
            {
                NMessageBox box = Application.OpenForms.OfType<NMessageBox>().FirstOrDefault();
                if (box == null)
                    return;
                timer.Stop();
                Control target = box.Controls.Find(button, true).Single();
                clickedText = target.Text;
                OnClick.Invoke(target, new object[] { EventArgs.Empty });
            };
            timer.Start();
            DialogResult result = show();
            timer.Dispose();
            Assert.NotNull(clickedText);
            return result;
        }

        [Fact]
        public void MessageBoxOpensAndReturnsTheButtonClicked()
        {
            Assert.Equal(DialogResult.No,
                ShowAndClick(() => NMessageBox.ShowF((IWin32Window)null, "Delete it?", "Question", NMessageBoxButtons.YesNo), "btnNo"));
            Assert.Equal(DialogResult.OK,
                ShowAndClick(() => NMessageBox.ShowF((IWin32Window)null, "Done"), "btnYes"));
        }

        [Fact]
        public void AnalyticsDetectedResourceLoadsItsOwnImage()
        {
            var resources = typeof(NTextBoxIP).Assembly.GetType("Quasaren.Forms.NBase_GUI.Properties.Resources");
            Assert.NotNull(resources.GetProperty("analyticsDetected", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
        }
    }
}
