/*
 * Shows a borderless, topmost row of four pictures that start a new page. Three of them pass a
 * fixed back colour to NewPage, and the fourth opens frmMain.frmAdvancedColorPalette instead.
 * NewPage saves the current page's image, back colour, background image and opacity into frmMain's
 * parallel lists, then resets frmPaint for the new colour. The handlers treat
 * TFormPaint.frmPaintDc.IsBlocked as a busy flag: they return early when it is set and set it
 * while they work.
 */
namespace Canvas
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using CanvasTool;

	public class TFormNewPage : Form
	{
		private PictureBox picNewTrans;
		private PictureBox picNewWhite;
		private PictureBox picNewBlack;
		private PictureBox picNewOther;

		private TFormMain frmMain;
		private Container components;

		public TFormNewPage(TFormMain MainThis)
		{
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				this.frmMain = MainThis;
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		public TFormNewPage()
		{
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(TFormNewPage));
			this.picNewTrans = new PictureBox();
			this.picNewWhite = new PictureBox();
			this.picNewBlack = new PictureBox();
			this.picNewOther = new PictureBox();
			((ISupportInitialize)this.picNewTrans).BeginInit();
			((ISupportInitialize)this.picNewWhite).BeginInit();
			((ISupportInitialize)this.picNewBlack).BeginInit();
			((ISupportInitialize)this.picNewOther).BeginInit();
			base.SuspendLayout();
			this.picNewTrans.ErrorImage = (Image)resources.GetObject("picNewTrans.ErrorImage");
			this.picNewTrans.Image = (Image)resources.GetObject("picNewTrans.Image");
			this.picNewTrans.Location = new Point(0, 0);
			this.picNewTrans.Name = "picNewTrans";
			this.picNewTrans.Size = new Size(66, 85);
			this.picNewTrans.TabIndex = 0;
			this.picNewTrans.TabStop = false;
			this.picNewTrans.Click += new EventHandler(this.picNewTrans_Click);
			this.picNewWhite.ErrorImage = (Image)resources.GetObject("picNewWhite.ErrorImage");
			this.picNewWhite.Image = (Image)resources.GetObject("picNewWhite.Image");
			this.picNewWhite.Location = new Point(66, 0);
			this.picNewWhite.Name = "picNewWhite";
			this.picNewWhite.Size = new Size(54, 85);
			this.picNewWhite.TabIndex = 1;
			this.picNewWhite.TabStop = false;
			this.picNewWhite.Click += new EventHandler(this.picNewWhite_Click);
			this.picNewBlack.ErrorImage = (Image)resources.GetObject("picNewBlack.ErrorImage");
			this.picNewBlack.Image = (Image)resources.GetObject("picNewBlack.Image");
			this.picNewBlack.Location = new Point(120, 0);
			this.picNewBlack.Name = "picNewBlack";
			this.picNewBlack.Size = new Size(53, 85);
			this.picNewBlack.TabIndex = 2;
			this.picNewBlack.TabStop = false;
			this.picNewBlack.Click += new EventHandler(this.picNewBlack_Click);
			this.picNewOther.ErrorImage = (Image)resources.GetObject("picNewOther.ErrorImage");
			this.picNewOther.Image = (Image)resources.GetObject("picNewOther.Image");
			this.picNewOther.Location = new Point(173, 0);
			this.picNewOther.Name = "picNewOther";
			this.picNewOther.Size = new Size(72, 85);
			this.picNewOther.TabIndex = 3;
			this.picNewOther.TabStop = false;
			this.picNewOther.Click += new EventHandler(this.picNewOther_Click);
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(245, 85);
			base.Controls.Add(this.picNewOther);
			base.Controls.Add(this.picNewBlack);
			base.Controls.Add(this.picNewWhite);
			base.Controls.Add(this.picNewTrans);
			base.FormBorderStyle = FormBorderStyle.None;
			base.Location = new Point(485, 0);
			base.Name = "TFormNewPage";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.Manual;
			this.Text = "TFormNewPage";
			base.TopMost = true;
			base.VisibleChanged += new EventHandler(this.TFormNewPage_VisibleChanged);
			base.FormClosing += new FormClosingEventHandler(this.TFormNewPage_FormClosing);
			((ISupportInitialize)this.picNewTrans).EndInit();
			((ISupportInitialize)this.picNewWhite).EndInit();
			((ISupportInitialize)this.picNewBlack).EndInit();
			((ISupportInitialize)this.picNewOther).EndInit();
			base.ResumeLayout(false);
		}

		public void NewPage(Color NewBackColor)
		{
			// Caps the saved pages at seven list entries; at the cap nothing changes except the
			// warning.
			if (this.frmMain.ImageList.Count >= 7)
			{
				MessageBox.Show("Page number reach the upper bound!", "Warning!", MessageBoxButtons.OK);
				return;
			}
			// All four lists get an insert at the same index so they stay aligned; CurPageIndex
			// then moves one past the saved entry.
			this.frmMain.ImageList.Insert(this.frmMain.CurPageIndex, this.frmMain.frmPaint.GetMergedImageNoSemiTransparent());
			this.frmMain.BackColorList.Insert(this.frmMain.CurPageIndex, this.frmMain.frmPaint.BackColor);
			this.frmMain.BackImageList.Insert(this.frmMain.CurPageIndex, this.frmMain.frmPaint.BackgroundImage);
			this.frmMain.OpacityList.Insert(this.frmMain.CurPageIndex, TFormPaint.frmPaintDc.Opacity);
			this.frmMain.CurPageIndex++;
			this.frmMain.frmPaint.BackColor = NewBackColor;
			// RGB 247,247,247 selects the transparent background, and frmPaint keeps its own clone
			// of it as CurBackImage; any other colour clears both images and resets opacity to
			// 1.0.
			if (Color.FromArgb(247, 247, 247) == NewBackColor)
			{
				this.frmMain.frmPaint.BackgroundImage = this.frmMain.TransBackGround;
				this.frmMain.frmPaint.CurBackImage = (Bitmap)this.frmMain.TransBackGround.Clone();
			}
			else
			{
				this.frmMain.frmPaint.BackgroundImage = null;
				this.frmMain.frmPaint.CurBackImage = null;
				TFormPaint.frmPaintDc.Opacity = 1.0;
			}
			// Repaints the paint surface only after either branch has set the new background.
			TFormPaint.frmPaintDc.DrawImageOnPaint(this.frmMain.frmPaint.GetBackgroundImage());
		}

		public void FitScreenResolution()
		{
			if ((Module1.bv == this.frmMain.ScreenWidth) && (Module1.bu == this.frmMain.ScreenHeight))
			{
				return;
			}
			Module1.bv = this.frmMain.ScreenWidth;
			Module1.bu = this.frmMain.ScreenHeight;
			double ScaleX = ((double)Module1.bv) / 1280;
			double ScaleY = ((double)Module1.bu) / 800;
			// All four pictures share one scaled height and sit side by side with a one-pixel
			// overlap.
			int PicHeight = (int)(78 * ScaleY);
			this.frmMain.ChangePicSize(this.picNewTrans, (int)(66 * ScaleX), PicHeight);
			this.frmMain.ChangePicSize(this.picNewWhite, (int)(54 * ScaleX), PicHeight);
			this.frmMain.ChangePicSize(this.picNewBlack, (int)(53 * ScaleX), PicHeight);
			this.frmMain.ChangePicSize(this.picNewOther, (int)(72 * ScaleX), PicHeight);
			this.picNewWhite.Left = this.picNewTrans.Right - 1;
			this.picNewBlack.Left = this.picNewWhite.Right - 1;
			this.picNewOther.Left = this.picNewBlack.Right - 1;
			// At 1280x800 the widths 66, 54, 53 and 72 give Lefts 0, 65, 118 and 170, so the panel
			// is 241 px wide and 78 high.
			base.Width = this.picNewOther.Right - 1;
			base.Height = this.picNewOther.Bottom;
			// The panel is placed at frmMain's right edge.
			base.Left = this.frmMain.Right;
		}

		private void TFormNewPage_VisibleChanged(object sender, EventArgs e)
		{
			this.FitScreenResolution();
		}

		private void picNewTrans_Click(object sender, EventArgs e)
		{
			if (TFormPaint.frmPaintDc.IsBlocked)
			{
				return;
			}
			// While IsBlocked is held during NewPage, the other handlers that check it return
			// early.
			TFormPaint.frmPaintDc.IsBlocked = true;
			this.NewPage(Color.FromArgb(247, 247, 247));
			TFormPaint.frmPaintDc.IsBlocked = false;
		}

		private void picNewWhite_Click(object sender, EventArgs e)
		{
			if (TFormPaint.frmPaintDc.IsBlocked)
			{
				return;
			}
			TFormPaint.frmPaintDc.IsBlocked = true;
			this.NewPage(Color.White);
			TFormPaint.frmPaintDc.IsBlocked = false;
		}

		private void picNewBlack_Click(object sender, EventArgs e)
		{
			if (TFormPaint.frmPaintDc.IsBlocked)
			{
				return;
			}
			TFormPaint.frmPaintDc.IsBlocked = true;
			this.NewPage(Color.Black);
			TFormPaint.frmPaintDc.IsBlocked = false;
		}

		private void picNewOther_Click(object sender, EventArgs e)
		{
			if (TFormPaint.frmPaintDc.IsBlocked)
			{
				return;
			}
			// Checks the page limit before opening the palette, so at seven pages only the warning
			// shows.
			if (this.frmMain.ImageList.Count >= 7)
			{
				TFormPaint.frmPaintDc.IsBlocked = true;
				MessageBox.Show("Page number reach the upper bound!", "Warning!", MessageBoxButtons.OK);
				TFormPaint.frmPaintDc.IsBlocked = false;
				return;
			}
			// This handler returns with IsBlocked still set, after setting ColorChooser to 1 and
			// showing the palette.
			TFormPaint.frmPaintDc.IsBlocked = true;
			this.frmMain.frmAdvancedColorPalette.ColorChooser = 1;
			this.frmMain.frmAdvancedColorPalette.Show();
		}

		private void TFormNewPage_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A user close closes the main form.
			if (CloseReason.UserClosing == e.CloseReason)
			{
				this.frmMain.Close();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// The base dispose runs even if disposing the components container throws.
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
