/*
 * Calls InstallerCustomActions.TopMostMessageBox.Show on the test thread while a WinForms timer,
 * ticking from the box's own message loop, finds the open box by its caption. The timer records
 * the box's text and whether its owner is topmost, then clicks OK so that the modal call returns.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace OrbitReader40.Install.Tests
{
    public class TopMostMessageBoxTests
    {
        [Fact]
        public void ShowsTheTextAndCaptionInFrontOfEveryWindowAndReturnsTheClickedButton()
        {
            Form box = null;
            string text = null;
            bool ownerTopMost = false;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                box = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(form => form.Text == "Caption");
                // Until the box is open, the tick returns and the timer tries again 100 ms later.
                if (box == null)
                    return;
                timer.Stop();
                // Mono's MessageBoxForm keeps the text it draws in this field.
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                ownerTopMost = box.Owner != null && box.Owner.TopMost;
                box.Controls.OfType<Button>().Single(button => button.Text == "OK").PerformClick();
            };
            timer.Start();

            DialogResult result = InstallerCustomActions.TopMostMessageBox.Show("The message", "Caption");

            Assert.NotNull(box);
            Assert.Equal("The message", text);
            Assert.True(ownerTopMost);
            Assert.Equal(DialogResult.OK, result);
        }
    }
}
