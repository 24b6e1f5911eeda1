/*
 * Drives the running Canvas program through its windows and checks what each job leaves behind:
 * screen pixels of the merged page, tool and palette state, page lists, saved files and printed
 * pages. Every test starts a fresh program with StartCanvas and runs its steps inside Run. Those
 * steps simulate clicks, drags and keys against controls looked up by name with Find. Pixel reads
 * the merged page at screen coordinates. Private reads non-public fields that the tests compare
 * against or reconfigure. Several tests read or set the static TFormMain and TFormPaint members
 * directly, so each test expects them at their start-up values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Canvas;
using Xunit;
using static Tests.Program;

namespace Tests
{
    /// <summary>
    /// Canvas's jobs, each run in the started program on a 1920x1080 screen.
    /// </summary>
    public class CanvasTests
    {
        /// <summary>
        /// Built without a name so it compares equal only to other unnamed colours with alpha 255
        /// and zero RGB, the form Pixel returns.
        /// </summary>
        private static readonly Color Black = Color.FromArgb(0, 0, 0);

        /// <summary>
        /// Re-creating the colour from its ARGB value drops any known-colour identity. Without
        /// that, Assert.Equal against Black would fail even when the channels match, because Color
        /// equality also compares name state.
        /// </summary>
        private static Color Pixel(TFormMain main, int x, int y)
        {
            return Color.FromArgb(main.frmPaint.GetMergedImage().GetPixel(x, y).ToArgb());
        }

        /// <summary>
        /// Reads a private instance field by reflection. GetValue on a field that GetField cannot
        /// find throws NullReferenceException, and private fields declared only on a base class are
        /// not found from GetType().
        /// </summary>
        private static object Private(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Screen point two pixels inside the track's right end at half its height, so a click
        /// lands on the track at its maximum position rather than on its border.
        /// </summary>
        private static Point Right(Control track)
        {
            return track.PointToScreen(new Point(track.Width - 2, track.Height / 2));
        }

        /// <summary>
        /// Mirror of Right: two pixels inside the left end, the track's minimum position.
        /// </summary>
        private static Point Left(Control track)
        {
            return track.PointToScreen(new Point(2, track.Height / 2));
        }

        [Fact]
        public void StartShowsToolBarAndDefaultPaletteWithCapturedScreen()
        {
            TFormMain main = StartCanvas();
            // Only checks that start-up has shown the tool bar, the default palette and the paint
            // window, and has captured a background image.
            Run(main, async () =>
            {
                Assert.True(main.frmTool.Visible);
                Assert.True(main.frmDefaultColorPalette.Visible);
                Assert.True(TFormPaint.frmPaintDc.Visible);
                Assert.NotNull(main.TransBackGround);
            });
        }

        [Fact]
        public void EveryWindowIsScaledFromThe1280x800Layout()
        {
            TFormMain main = StartCanvas();
            Run(main, async () =>
            {
                // Expected sizes are those the layout produces on the 1920x1080 test screen; the
                // palette must fill the screen height and sit flush against the right edge.
                Assert.Equal(105, Find<PictureBox>(main, "picMouse").Height);
                Assert.Equal(82, Find<PictureBox>(main, "picMouse").Width);
                Assert.Equal(105, main.frmTool.Height);
                Assert.Equal(84, Find<PictureBox>(main.frmTool, "picPencil").Width);
                Assert.Equal(1080, main.frmDefaultColorPalette.Height);
                Assert.Equal(1920 - main.frmDefaultColorPalette.Width, main.frmDefaultColorPalette.Left);
            });
        }

        [Fact]
        public void MouseDragDrawsStrokeInChosenColourAndWidth()
        {
            TFormMain main = StartCanvas();
            Run(main, async () =>
            {
                await Click(Find<PictureBox>(main.frmTool, "picPencil"));
                await Click(Find<PictureBox>(main.frmDefaultColorPalette, "picColor1"));
                // Horizontal drag along y = 500, so the stroke centre passes through (600, 500).
                await Drag(new Point(400, 500), new Point(800, 500));

                // Color.Red is a named colour, so both sides are compared as ARGB integers instead
                // of as Color values.
                Assert.Equal(Color.Red.ToArgb(), Pixel(main, 600, 500).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), Pixel(main, 600, 503).ToArgb());
                // Three pixels below the centre is still inside the stroke, while a full pencil
                // size below it must be untouched background.
                Assert.Equal(Black, Pixel(main, 600, 500 + main.CurPencilSize));
            });
        }

        [Fact]
        public void EraserRestoresBackgroundAndNoStrokeStartsOnToolWindowOrWhileBlocked()
        {
            TFormMain main = StartCanvas();
            Run(main, async () =>
            {
                // No tool is chosen first, so the start-up pen mode must already draw.
                await Drag(new Point(400, 500), new Point(800, 500));
                Assert.NotEqual(Black, Pixel(main, 600, 500));
                await Click(Find<PictureBox>(main.frmTool, "picEraser"));
                // Erasing only 500..700 must clear the middle of the earlier stroke while leaving
                // its part at x = 450 intact.
                await Drag(new Point(500, 500), new Point(700, 500));
                Assert.Equal(Black, Pixel(main, 600, 500));
                Assert.NotEqual(Black, Pixel(main, 450, 500));

                await Click(Find<PictureBox>(main.frmTool, "picBrush"));
                Point palette = Center(main.frmDefaultColorPalette);
                // The drag starts on the palette window, so no stroke may begin even though it
                // ends over the page.
                await Drag(palette, new Point(palette.X - 400, palette.Y));
                Assert.Equal(Black, Pixel(main, palette.X - 300, palette.Y));

                // While IsBlocked is set, a drag on the page must draw nothing; the flag is
                // cleared again so later steps are unaffected.
                TFormPaint.frmPaintDc.IsBlocked = true;
                await Drag(new Point(400, 700), new Point(800, 700));
                TFormPaint.frmPaintDc.IsBlocked = false;
                Assert.Equal(Black, Pixel(main, 600, 700));
            });
        }

        [Fact]
        public void ToolButtonsSetPenModeLightTheirButtonAndShowTheirSizePanel()
        {
            TFormMain main = StartCanvas();
            Run(main, async () =>
            {
                PictureBox pencil = Find<PictureBox>(main.frmTool, "picPencil");
                await Click(pencil);
                // Pen modes as these assertions pin them: 1 for pencil, 2 for brush, 3 for eraser.
                Assert.Equal(1, TFormMain.s_PenMode);
                // Checks the lit image by reference, so the button must show the very bitmap held
                // in the tool form's field, not a copy.
                Assert.Same(Private(main.frmTool, "PencilImageOn"), pencil.Image);
                Assert.True(main.frmPenSize.Visible);
                Assert.False(main.frmEraserSize.Visible);

                await Click(Find<PictureBox>(main.frmTool, "picEraser"));
                Assert.Equal(3, TFormMain.s_PenMode);
                Assert.Same(Private(main.frmTool, "PencilImageOff"), pencil.Image);
                Assert.False(main.frmPenSize.Visible);
                Assert.True(main.frmEraserSize.Visible);

                // With the palette closed, the colour-pane button must reopen it and also switch
                // back to the pencil.
                await Click(Find<PictureBox>(main.frmDefaultColorPalette, "picClose"));
                await Click(Find<PictureBox>(main.frmTool, "picColorPane"));
                Assert.Equal(1, TFormMain.s_PenMode);
                Assert.True(main.frmDefaultColorPalette.Visible);

                await Click(Find<PictureBox>(main.frmTool, "picBrush"));
                Assert.Equal(2, TFormMain.s_PenMode);
                Assert.False(main.frmPenSize.Visible);
                Assert.False(main.frmEraserSize.Visible);
            });
        }

        [Fact]
        public void SizeTracksSetPencilAndEraserSizeFromTenToATenthOfTheScreen()
        {
            TFormMain main = StartCanvas();
            Run(main, async () =>
            {
                // Size tracks only take effect for the tool whose panel is shown, so the pencil is
                // selected first.
                await Click(Find<PictureBox>(main.frmTool, "picPencil"));
                PictureBox penTrack = Find<PictureBox>(main.frmPenSize, "picPenSize");
                // The right end gives a tenth of the 1920-pixel screen width, 192; dragging back
                // to the left end gives the minimum of 10.
                await Click(Right(penTrack));
                Assert.Equal(192, main.CurPencilSize);
                await Drag(Right(penTrack), Left(penTrack));
                Assert.Equal(10, main.CurPencilSize);

                await Click(Find<PictureBox>(main.frmTool, "picEraser"));
                PictureBox eraserTrack = Find<PictureBox>(main.frmEraserSize, "picEraserSize");
                await Click(Right(eraserTrack));
                Assert.Equal(192, main.CurEraserSize);
            });
        }

        [Fact]
        public void EraseAllClearsEveryStrokeAndReturnsToDrawing()
        {
            TFormMain main = StartCanvas();
            Run(main, async () =>
            {
                await Drag(new Point(400, 500), new Point(800, 500));
                await Click(Find<PictureBox>(main.frmTool, "picEraser"));
                // Erase-all must also leave eraser mode for mode 2 and hide the eraser size panel.
                await Click(Find<PictureBox>(main.frmEraserSize, "picAll"));
                Assert.Equal(Black, Pixel(main, 600, 500));
                Assert.Equal(2, TFormMain.s_PenMode);
                Assert.False(main.frmEraserSize.Visible);
            });
        }

        [Fact]
        public void DefaultPaletteSetsColourClosesTogglesTransparencyAndOpensAdvancedPalette()
        {
            TFormMain main = StartCanvas();
            Run(main, async () =>
            {
                await Click(Find<PictureBox>(main.frmTool, "picEraser"));
                // s_CurColor holds the Win32 COLORREF form (0x00BBGGRR) of the chosen colour.
                // Picking a colour while erasing must switch to mode 2.
                await Click(Find<PictureBox>(main.frmDefaultColorPalette, "picColor4"));
                Assert.Equal((uint)ColorTranslator.ToWin32(Color.Green), TFormMain.s_CurColor);
                Assert.Equal(2, TFormMain.s_PenMode);

                PictureBox trans = Find<PictureBox>(main.frmDefaultColorPalette, "picColorTrans");
                // On the opening page the transparency button leaves opacity at 1.0; only after a
                // transparent new page does it toggle between 0.5 and 1.0.
                await Click(trans);
                Assert.Equal(1.0, TFormPaint.frmPaintDc.Opacity);
                await Click(Find<PictureBox>(main, "picNew"));
                await Click(Find<PictureBox>(main.frmNewPage, "picNewTrans"));
                await Click(trans);
                Assert.Equal(0.5, TFormPaint.frmPaintDc.Opacity);
                await Click(trans);
                Assert.Equal(1.0, TFormPaint.frmPaintDc.Opacity);

                // Opening the advanced palette must block painting until it is closed with OK.
                await Click(Find<PictureBox>(main.frmDefaultColorPalette, "picColorCustom"));
                Assert.True(main.frmAdvancedColorPalette.Visible);
                Assert.True(TFormPaint.frmPaintDc.IsBlocked);
                await Click(Find<PictureBox>(main.frmAdvancedColorPalette, "picOk"));

                await Click(Find<PictureBox>(main.frmDefaultColorPalette, "picClose"));
                Assert.False(main.frmDefaultColorPalette.Visible);
                // Closing the palette must also switch the tool bar's colour-pane button to its
                // off image.
                Assert.Same(Private(main.frmTool, "ColorPaneImageOff"), Find<PictureBox>(main.frmTool, "picColorPane").Image);
            });
        }

        [Fact]
        public void AdvancedPaletteSetsCandidateFillsSlotsAndAppliesThemOnOk()
        {
            TFormMain main = StartCanvas();
            Run(main, async () =>
            {
                TFormAdvancedColorPalette advanced = main.frmAdvancedColorPalette;
                PictureBox candidate = Find<PictureBox>(advanced, "picColorCandidate");
                // The candidate swatch takes the last colour picked. Clicking a slot copies the
                // candidate into that slot, and clicking the colour field takes the field pixel
                // under the centre of the picColorPoint marker.
                await Click(Find<PictureBox>(main.frmDefaultColorPalette, "picColorCustom"));
                await Click(Find<PictureBox>(advanced, "picWhite"));
                Assert.Equal(Color.White, candidate.BackColor);
                await Click(Find<PictureBox>(advanced, "picColor2"));
                Assert.Equal(Color.White, Find<PictureBox>(advanced, "picColor2").BackColor);
                PictureBox field = Find<PictureBox>(advanced, "picColor");
                await Click(field);
                PictureBox point = Find<PictureBox>(advanced, "picColorPoint");
                // The expected colour is read from the field's own bitmap at the marker centre,
                // using the marker's position relative to the field.
                Assert.Equal(((Bitmap)field.Image).GetPixel(point.Left + point.Width / 2, point.Top + point.Height / 2), candidate.BackColor);
                await Click(Find<PictureBox>(advanced, "picBlack"));
                // OK must copy the slots into the default palette and make the last candidate,
                // black, the current colour; black's COLORREF is 0.
                await Click(Find<PictureBox>(advanced, "picOk"));

                Assert.Equal(Color.White, Find<PictureBox>(main.frmDefaultColorPalette, "picColor2").BackColor);
                Assert.Equal(0u, TFormMain.s_CurColor);
                Assert.False(advanced.Visible);
                Assert.False(TFormPaint.frmPaintDc.IsBlocked);

                await Click(Find<PictureBox>(main, "picNew"));
                // picNewOther reuses the advanced palette to choose the new page's background. OK
                // must create exactly one page with that colour without changing the pen colour.
                await Click(Find<PictureBox>(main.frmNewPage, "picNewOther"));
                await Click(Find<PictureBox>(advanced, "picWhite"));
                await Click(Find<PictureBox>(advanced, "picOk"));
                Assert.Equal(1, main.ImageList.Count);
                Assert.Equal(Color.White, main.frmPaint.BackColor);
                Assert.Equal(0u, TFormMain.s_CurColor);
                Assert.False(TFormPaint.frmPaintDc.IsBlocked);
            });
        }

        [Fact]
        public void NewPagesFollowTheCurrentOneAndAnEighthIsRefused()
        {
            TFormMain main = StartCanvas();
            Run(main, async () =>
            {
                await Click(Find<PictureBox>(main, "picNew"));
                await Click(Find<PictureBox>(main.frmNewPage, "picNewWhite"));
                // A new page is inserted right after the current one and becomes current, so the
                // first one gets index 1.
                Assert.Equal(1, main.CurPageIndex);
                Assert.Equal(Color.White.ToArgb(), Pixel(main, 600, 500).ToArgb());
                await Click(Find<PictureBox>(main.frmNewPage, "picNewTrans"));
                // A transparent page shows the captured background, so the expected pixel comes
                // from TransBackGround itself.
                Assert.Equal(main.TransBackGround.GetPixel(600, 500), Pixel(main, 600, 500));
                await Click(Find<PictureBox>(main.frmNewPage, "picNewBlack"));
                Assert.Equal(Black, Pixel(main, 600, 500));
                Assert.Equal(3, main.ImageList.Count);
                // Index 1 holds the first new page's background, white.
                Assert.Equal(Color.White, (Color)main.BackColorList[1]);

                // New-page buttons can be clicked repeatedly while the window stays open; pages
                // are added until the limit of seven is reached.
                while (main.ImageList.Count < 7)
                {
                    await Click(Find<PictureBox>(main.frmNewPage, "picNewBlack"));
                }
                // The eighth request must leave the count at seven. Return then dismisses what the
                // refusal showed, and painting must be unblocked afterwards.
                await Click(Find<PictureBox>(main.frmNewPage, "picNewWhite"));
                Assert.Equal(7, main.ImageList.Count);
                await Key("Return");
                Assert.False(TFormPaint.frmPaintDc.IsBlocked);
            });
        }

        [Fact]
        public void BrowseSwapsPagesWithTheirStrokesAndDeletesTheCurrentOne()
        {
            TFormMain main = StartCanvas();
            Run(main, async () =>
            {
                await Drag(new Point(400, 500), new Point(800, 500));
                Color stroke = Pixel(main, 600, 500);
                await Click(Find<PictureBox>(main, "picNew"));
                await Click(Find<PictureBox>(main.frmNewPage, "picNewWhite"));
                await Click(Find<PictureBox>(main, "picBrowse"));
                Label current = Find<Label>(main.frmBrowse, "lblCurPage");
                Assert.Equal("2", current.Text);
                Assert.Equal("2", Find<Label>(main.frmBrowse, "lblTotalPage").Text);

                // Moving back to page 1 must restore both its black background and the stroke
                // drawn on it before the new page was added.
                await Click(Find<PictureBox>(main.frmBrowse, "picPrevious"));
                Assert.Equal("1", current.Text);
                Assert.Equal(Color.Black.ToArgb(), main.frmPaint.BackColor.ToArgb());
                Assert.Equal(stroke, Pixel(main, 600, 500));
                await Click(Find<PictureBox>(main.frmBrowse, "picNext"));
                Assert.Equal("2", current.Text);
                Assert.Equal(Color.White.ToArgb(), Pixel(main, 600, 500).ToArgb());

                // Deleting the current page 2 leaves page 1 showing with its stroke. Deleting that
                // last page must clear the background image and the strokes.
                await Click(Find<PictureBox>(main.frmBrowse, "picDelete"));
                Assert.Empty(main.ImageList);
                Assert.Equal("1", Find<Label>(main.frmBrowse, "lblTotalPage").Text);
                Assert.Equal(stroke, Pixel(main, 600, 500));
                await Click(Find<PictureBox>(main.frmBrowse, "picDelete"));
                Assert.Null(main.frmPaint.BackgroundImage);
                Assert.Equal(Black, Pixel(main, 600, 500));
            });
        }

        [Fact]
        public void SaveWritesTheMergedPageAsTheChosenFormatAndWarnsWhenItCannot()
        {
            TFormMain main = StartCanvas();
            // Both targets are deleted first so the later Bitmap loads can only find files this
            // run wrote.
            string jpeg = Path.Combine(Path.GetTempPath(), "canvas-test.jpg");
            string bmp = Path.Combine(Path.GetTempPath(), "canvas-test.bmp");
            File.Delete(jpeg);
            File.Delete(bmp);
            Run(main, async () =>
            {
                await Click(Find<PictureBox>(main.frmDefaultColorPalette, "picColor1"));
                await Drag(new Point(400, 500), new Point(800, 500));
                PictureBox save = Find<PictureBox>(main, "picSave");
                SaveFileDialog dialog = (SaveFileDialog)Private(main, "dlgSave");
                await Click(save);
                await Wait(1000);
                // A file name under /proc is expected to fail to save. The first Return confirms
                // the name and the second dismisses the warning.
                await Type("/proc/canvas-test.jpg");
                await Key("Return");
                await Key("Return");
                // The dialog stays open after the warning, so another location is chosen in it.
                await Click((Control)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog));
                await Key("ctrl+a");
                await Type(jpeg);
                await Key("Return");
                // Filter index 2 selects the bitmap format for the second save, as the RawFormat
                // check below confirms.
                dialog.FilterIndex = 2;
                await Click(save);
                await Wait(1000);
                await Type(bmp);
                await Key("Return");
                Assert.False(TFormPaint.frmPaintDc.IsBlocked);
            });
            using (Bitmap saved = new Bitmap(jpeg))
            {
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg, saved.RawFormat);
                // JPEG is lossy, so the red stroke is checked with loose channel thresholds; the
                // BMP copy below must match exactly.
                Assert.True(saved.GetPixel(600, 500).R > 200 && saved.GetPixel(600, 500).G < 60);
                Assert.True(saved.GetPixel(600, 400).R < 60);
            }
            using (Bitmap saved = new Bitmap(bmp))
            {
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Bmp, saved.RawFormat);
                Assert.Equal(Color.Red.ToArgb(), saved.GetPixel(600, 500).ToArgb());
            }
        }

        [Fact]
        public void MouseModeHidesThePageAndThePenButtonBringsItBackWithItsStrokes()
        {
            TFormMain main = StartCanvas();
            Run(main, async () =>
            {
                await Drag(new Point(400, 500), new Point(800, 500));
                Color stroke = Pixel(main, 600, 500);
                PictureBox pen = Find<PictureBox>(main, "picPen");
                // Mouse mode hides the page and the tool bar and shrinks the main window until the
                // pen button touches its right edge. A drag made then must leave no stroke.
                await Click(Find<PictureBox>(main, "picMouse"));
                Assert.False(main.frmPaint.Visible);
                Assert.False(main.frmTool.Visible);
                Assert.Equal(pen.Right, main.Width);
                await Drag(new Point(400, 700), new Point(800, 700));

                // The pen button must restore the page in layout mode 2 with the earlier stroke
                // kept and nothing from the mouse-mode drag.
                await Click(pen);
                Assert.True(TFormPaint.frmPaintDc.Visible);
                Assert.Equal(2, main.GetLayoutMode());
                Assert.Equal(stroke, Pixel(main, 600, 500));
                Assert.Equal(Black, Pixel(main, 600, 700));
            });
        }

        [Fact]
        public void FinishEndsTheProgram()
        {
            TFormMain main = StartCanvas();
            // Nothing may run after the click: the loop that would run it ends with the program.
            Run(main, () =>
            {
                // The click is started but not awaited, and the returned task never completes. Run
                // can then only finish when the program itself ends, which must leave the main
                // form disposed.
                Click(Find<PictureBox>(main, "picFinish"));
                return new TaskCompletionSource<bool>().Task;
            });
            Assert.True(main.IsDisposed);
        }

        [Fact]
        public void AnExitCallIsNotRefusedByAnyWindow()
        {
            TFormMain main = StartCanvas();
            CancelEventArgs exit = new CancelEventArgs();
            Run(main, async () =>
            {
                // Application.Exit sets Cancel when any open form cancels its closing, so this
                // checks that none of Canvas's windows do.
                Application.Exit(exit);
                Assert.False(exit.Cancel);
            });
        }

        [Fact]
        public void PrintDrawsTheMergedImageAsItIsInLandscapeAndTurnedInPortrait()
        {
            TFormMain main = StartCanvas();
            Run(main, async () =>
            {
                // Test image: left half red, right half blue, 200x100.
                main.CurImage = new Bitmap(200, 100);
                using (Graphics graphics = Graphics.FromImage(main.CurImage))
                {
                    graphics.Clear(Color.Blue);
                    graphics.FillRectangle(Brushes.Red, 0, 0, 100, 100);
                }
                PrintDocument document = (PrintDocument)Private(main, "prdDoc");
                // PreviewPrintController renders each printed page to an image, which
                // GetPreviewPageInfo returns for the latest Print call.
                PreviewPrintController preview = new PreviewPrintController();
                document.PrintController = preview;

                document.DefaultPageSettings.Landscape = true;
                document.Print();
                Bitmap page = (Bitmap)preview.GetPreviewPageInfo()[0].Image;
                // Landscape must keep the image as is, with red on the left and blue on the right.
                Assert.Equal(Color.Red.ToArgb(), page.GetPixel(page.Width / 4, page.Height / 2).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), page.GetPixel(page.Width * 3 / 4, page.Height / 2).ToArgb());

                document.DefaultPageSettings.Landscape = false;
                document.Print();
                page = (Bitmap)preview.GetPreviewPageInfo()[0].Image;
                // Portrait must turn the image so red ends up at the top and blue at the bottom.
                Assert.Equal(Color.Red.ToArgb(), page.GetPixel(page.Width / 2, page.Height / 4).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), page.GetPixel(page.Width / 2, page.Height * 3 / 4).ToArgb());
            });
        }
    }
}
