/*
 * Checks the sensitivity window that RenriRix's main form shows when an application and a gesture
 * are chosen in its two lists. The tests cover knob placement for a stored value, storing dragged
 * values into SensitiveList, updates made from another thread, and reuse of the window after the
 * user closes it. Choose sets the list selections and returns the one open adjust window. KnobLeft
 * computes where the knob should sit for a given sensitivity.
 */
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenriRix;
using Xunit;
using static Tests.Program;

namespace Tests
{
    /// <summary>
    /// RenriRix's sensitivity window, opened from its main form as the program joins them.
    /// </summary>
    public class RenriRixTests
    {
        /// <summary>
        /// Setting the selections is what brings up the adjust window. Single() fails unless
        /// exactly one TFormAdjust is open, so repeated choices must reuse one window.
        /// </summary>
        private static TFormAdjust Choose(TFormMain main, int app, int gestureIndex)
        {
            Find<ListBox>(main, "lstApp").SelectedIndex = app;
            Find<ListBox>(main, "lstGesture").SelectedIndex = gestureIndex;
            return Application.OpenForms.OfType<TFormAdjust>().Single();
        }

        /// <summary>
        /// Maps 0..100 linearly onto the bar's free length, which is its width minus the knob's.
        /// For example, a 200-pixel bar, a 20-pixel knob and sensitivity 70 give bar.Left + 180 *
        /// 70 / 100 = bar.Left + 126. The integer division truncates.
        /// </summary>
        private static int KnobLeft(TFormAdjust adjust, int sensitivity)
        {
            PictureBox bar = Find<PictureBox>(adjust, "picAdjustBar");
            return bar.Left + (bar.Width - Find<Button>(adjust, "btnPoint").Width) * sensitivity / 100;
        }

        [Fact]
        public void DraggingTheKnobStoresTheSensitivityOfTheChosenPair()
        {
            TFormMain main = new TFormMain();
            Run(main, async () =>
            {
                TFormAdjust adjust = Choose(main, 1, 3);
                await Wait();
                // Only showing a pair must not mark the settings as modified.
                Assert.False(main.IsModified);
                Assert.Equal("Web Browser", Find<TextBox>(adjust, "txtApp").Text);
                Assert.Equal("Flick Right", Find<TextBox>(adjust, "txtGesture").Text);
                Button knob = Find<Button>(adjust, "btnPoint");
                PictureBox bar = Find<PictureBox>(adjust, "picAdjustBar");
                Assert.Equal(KnobLeft(adjust, 70), knob.Left);

                // Dragging 60 pixels past either end must clamp to 100 or 0 and store the value as
                // text in the chosen app's row, at the gesture's index.
                await Drag(Center(knob), bar.PointToScreen(new Point(bar.Width + 60, 0)));
                Assert.Equal("100", ((string[])main.SensitiveList[1])[3]);
                Assert.Equal(100, main.CurSensitivity);
                Assert.True(main.IsModified);
                await Drag(Center(knob), bar.PointToScreen(new Point(-60, 0)));
                Assert.Equal("0", ((string[])main.SensitiveList[1])[3]);

                Choose(main, 0, 3);
                Assert.Equal(KnobLeft(adjust, 50), knob.Left);
                Assert.Equal("50", ((string[])main.SensitiveList[0])[3]);
                Choose(main, 1, 3);
                Assert.Equal(KnobLeft(adjust, 0), knob.Left);

                // 33 puts the knob where a drag would read 32; showing it must not store that.
                ((string[])main.SensitiveList[2])[3] = "33";
                Choose(main, 2, 3);
                Assert.Equal(KnobLeft(adjust, 33), knob.Left);
                Assert.Equal("33", ((string[])main.SensitiveList[2])[3]);
            });
        }

        [Fact]
        public void SetAdustParamFromAnotherThreadUpdatesTheWindow()
        {
            TFormMain main = new TFormMain();
            Run(main, async () =>
            {
                TFormAdjust adjust = Choose(main, 0, 0);
                // The call runs on a thread-pool thread, yet the text boxes and knob must still
                // reflect app 2, gesture 5 and sensitivity 80.
                await Task.Run(() => adjust.SetAdustParam(2, 5, 80));
                Assert.Equal("Image Viewer", Find<TextBox>(adjust, "txtApp").Text);
                Assert.Equal("Zoom", Find<TextBox>(adjust, "txtGesture").Text);
                Assert.Equal(KnobLeft(adjust, 80), Find<Button>(adjust, "btnPoint").Left);
            });
        }

        [Fact]
        public void UserCloseHidesTheWindowAndChoosingAgainShowsIt()
        {
            TFormMain main = new TFormMain();
            Run(main, async () =>
            {
                TFormAdjust adjust = Choose(main, 0, 0);
                // Closing must only hide the window. Choosing again must return the same instance
                // and show it.
                adjust.Close();
                await Wait();
                Assert.False(adjust.Visible);
                Assert.False(adjust.IsDisposed);
                Assert.Same(adjust, Choose(main, 2, 1));
                Assert.True(adjust.Visible);
            });
        }
    }
}
