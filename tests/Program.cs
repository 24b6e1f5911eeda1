using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Canvas;
using CanvasTool;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs a test inside the program's own message loop, as Main runs it, and drives it with real
    /// X input (xdotool), so that clicks and drags reach the forms and the mouse hook.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Canvas as its Main starts it, with what the stand-in remembers of an earlier run cleared.
        /// </summary>
        public static TFormMain StartCanvas()
        {
            foreach (FieldInfo field in typeof(Module1).GetFields())
            {
                field.SetValue(null, Activator.CreateInstance(field.FieldType));
            }
            TFormMain main = new TFormMain();
            main.TransBackGround = main.CaptureScreen();
            return main;
        }

        public static void Run(Form main, Func<Task> body)
        {
            Exception error = null;
            main.Shown += async (sender, e) =>
            {
                try
                {
                    await Wait();
                    await body();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    Application.ExitThread();
                }
            };
            Application.Run(main);
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                form.Dispose();
            }
            // The program's process would end here, and its mouse hook with it; the test host goes
            // on, so the hook's message filter is dropped (Mono keeps them in this list).
            ((System.Collections.IList)typeof(Application).GetField("message_filters", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            if (error != null)
            {
                throw new Exception("The test failed inside the program: " + error.Message, error);
            }
        }

        public static Task Wait(int milliseconds = 400)
        {
            return Task.Delay(milliseconds);
        }

        public static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        public static Point Center(Control control)
        {
            return control.PointToScreen(new Point(control.Width / 2, control.Height / 2));
        }

        public static Task Click(Control control)
        {
            return Click(Center(control));
        }

        public static Task Click(Point point)
        {
            return Xdotool("mousemove " + point.X + " " + point.Y + " click 1");
        }

        public static Task Drag(Point from, Point to)
        {
            return Xdotool("mousemove " + from.X + " " + from.Y + " mousedown 1 mousemove " + (from.X + to.X) / 2 + " " + (from.Y + to.Y) / 2
                + " mousemove " + to.X + " " + to.Y + " mouseup 1");
        }

        public static Task Key(string keys)
        {
            return Xdotool("key " + keys);
        }

        public static Task Type(string text)
        {
            return Xdotool("type " + text);
        }

        private static Task Xdotool(string arguments)
        {
            Process.Start("xdotool", arguments).WaitForExit();
            return Wait();
        }
    }
}
