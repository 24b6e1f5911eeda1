/*
 * A PictureBox subclass that answers the tablet system-gesture status query with a fixed flag
 * value and passes every other message on, optionally copying image, position, name, size and tab
 * settings from an existing PictureBox.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CanvasTool;

namespace Canvas
{
	public class TPictureBoxNoTouchPointer : PictureBox
	{
		private const int WM_TABLET_QUERYSYSTEMGESTURESTATUS = 0x02CC;
		private const int TABLET_DISABLE_TOUCHUIFORCEOFF = 0x00000200;

		public TPictureBoxNoTouchPointer(PictureBox picOrg)
		{
			bool success = false;
			try
			{
				ErrorImage = picOrg.ErrorImage;
				Image = picOrg.Image;
				InitialImage = picOrg.InitialImage;
				this.Location = picOrg.Location;
				this.Name = picOrg.Name;
				this.Size = picOrg.Size;
				TabIndex = picOrg.TabIndex;
				TabStop = picOrg.TabStop;
				success = true;
			}
			finally
			{
				if (!success)
				{
					// If any property copy throws, the partly built control is disposed before the
					// exception leaves the constructor.
					this.Dispose();
				}
			}
		}
		public TPictureBoxNoTouchPointer()
		{
		}
		private void Class_Terminate()
		{
		}
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_TABLET_QUERYSYSTEMGESTURESTATUS)
			{
				// Setting the result without calling base keeps the default handler from answering
				// this query.
				m.Result = new IntPtr(TABLET_DISABLE_TOUCHUIFORCEOFF);
			}
			else
			{
				base.WndProc(ref m);
			}
		}
		protected override void Dispose(bool Disposing)
		{
			if (Disposing)
			{
				try
				{
					Class_Terminate();
				}
				finally
				{
					// The finally still runs base disposal if Class_Terminate throws.
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}

	internal delegate int HookProcDelegate(int nCode, int wParam, IntPtr lParam);

	internal delegate void CallBackDelegate(tOTM_Touch Touch);
}
