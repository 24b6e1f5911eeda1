/*
 * Shows a borderless, topmost slider panel that sets frmMain.CurPencilSize. FitScreenResolution
 * scales the track and knob from a 1280x800 layout, places the panel right of frmMain.frmTool and
 * turns the current size into a knob position. The mouse handlers drag the knob and turn its
 * clamped position back into CurPencilSize. Presses are ignored while
 * TFormPaint.frmPaintDc.IsBlocked is set.
 */
namespace Canvas
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using CanvasTool;

	public class TFormPenSize : Form
	{
		private PictureBox picPenSize;
		private PictureBox picPenSizePoint;

		public bool IsDragPenSizePoint;
		/// <summary>
		/// Cursor X inside the knob at the press, so dragging keeps the grab point fixed under the
		/// cursor.
		/// </summary>
		private int PenSizePointMouseDownX;

		private TFormMain frmMain;
		private Container components;

		/// <summary>
		/// Travel range in track pixels and the size range it maps to; these are set only in
		/// FitScreenResolution and stay zero until it runs.
		/// </summary>
		private int PenSizeImageLeft;
		private int PenSizeImageRight;
		private int PenSizeMin;
		private int PenSizeMax;

		public TFormPenSize(TFormMain MainThis)
		{
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				this.frmMain = MainThis;
				// Makes the knob's Left and Top relative to the track picture, as the position
				// math requires.
				this.picPenSizePoint.Parent = this.picPenSize;
				initialized = true;
			}
			finally
			{
				// Disposes the half-built form if InitializeComponent throws.
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		public TFormPenSize()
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(TFormPenSize));
			this.picPenSize = new PictureBox();
			this.picPenSizePoint = new PictureBox();
			((ISupportInitialize)this.picPenSize).BeginInit();
			((ISupportInitialize)this.picPenSizePoint).BeginInit();
			base.SuspendLayout();
			this.picPenSize.ErrorImage = (Image)resources.GetObject("picPenSize.ErrorImage");
			this.picPenSize.Image = (Image)resources.GetObject("picPenSize.Image");
			this.picPenSize.Location = new Point(0, 0);
			this.picPenSize.Name = "picPenSize";
			this.picPenSize.Size = new Size(293, 78);
			this.picPenSize.TabIndex = 0;
			this.picPenSize.TabStop = false;
			this.picPenSize.MouseMove += new MouseEventHandler(this.picPenSize_MouseMove);
			this.picPenSize.MouseDown += new MouseEventHandler(this.picPenSize_MouseDown);
			this.picPenSize.MouseUp += new MouseEventHandler(this.picPenSize_MouseUp);
			this.picPenSizePoint.BackColor = Color.Transparent;
			this.picPenSizePoint.ErrorImage = (Image)resources.GetObject("picPenSizePoint.ErrorImage");
			this.picPenSizePoint.Image = (Image)resources.GetObject("picPenSizePoint.Image");
			this.picPenSizePoint.Location = new Point(12, 27);
			this.picPenSizePoint.Name = "picPenSizePoint";
			this.picPenSizePoint.Size = new Size(26, 27);
			this.picPenSizePoint.TabIndex = 1;
			this.picPenSizePoint.TabStop = false;
			this.picPenSizePoint.MouseMove += new MouseEventHandler(this.picPenSizePoint_MouseMove);
			this.picPenSizePoint.MouseDown += new MouseEventHandler(this.picPenSizePoint_MouseDown);
			this.picPenSizePoint.MouseUp += new MouseEventHandler(this.picPenSizePoint_MouseUp);
			base.AutoScaleDimensions = new SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(293, 78);
			base.Controls.Add(this.picPenSizePoint);
			base.Controls.Add(this.picPenSize);
			base.FormBorderStyle = FormBorderStyle.None;
			base.Location = new Point(741, 0);
			base.Name = "TFormPenSize";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.Manual;
			this.Text = "TFormPenSize";
			base.TopMost = true;
			base.Load += new EventHandler(this.TFormPenSize_Load);
			base.VisibleChanged += new EventHandler(this.TFormPenSize_VisibleChanged);
			base.FormClosing += new FormClosingEventHandler(this.TFormPenSize_FormClosing);
			((ISupportInitialize)this.picPenSize).EndInit();
			((ISupportInitialize)this.picPenSizePoint).EndInit();
			base.ResumeLayout(false);
		}

		public void FitScreenResolution()
		{
			// Returns without rescaling when the screen size equals the one stored by the previous
			// call.
			if ((Module1.cc == this.frmMain.ScreenWidth) && (Module1.cb == this.frmMain.ScreenHeight))
			{
				return;
			}
			Module1.cc = this.frmMain.ScreenWidth;
			Module1.cb = this.frmMain.ScreenHeight;
			double ScaleX = ((double)Module1.cc) / 1280;
			double ScaleY = ((double)Module1.cb) / 800;
			this.frmMain.ChangePicSize(this.picPenSize, (int)(293 * ScaleX), (int)(78 * ScaleY));
			this.frmMain.ChangePicSize(this.picPenSizePoint, (int)(26 * ScaleX), (int)(27 * ScaleY));
			base.Width = this.picPenSize.Right - 1;
			base.Height = this.picPenSize.Bottom;
			base.Left = this.frmMain.frmTool.Right;
			// Travel runs from 5% to 92% of the track width; at 1920 wide the track is 439 px,
			// giving 21 to 403, and sizes run from 10 to 192.
			this.PenSizeImageLeft = (int)(this.picPenSize.Width * 0.05);
			this.PenSizeImageRight = (int)(this.picPenSize.Width * 0.92);
			this.PenSizeMin = 10;
			this.PenSizeMax = (int)(Module1.cc * 0.1);
			this.picPenSizePoint.Top = (this.picPenSize.Height * 27) / 78;
			// With a 39 px knob the span is 403 - 39 - 21 = 343, so size 10 puts Left at 21 and
			// size 192 puts it at 364.
			this.picPenSizePoint.Left = (int)(this.PenSizeImageLeft + (((this.frmMain.CurPencilSize - this.PenSizeMin) / ((double)(this.PenSizeMax - this.PenSizeMin))) * ((this.PenSizeImageRight - this.picPenSizePoint.Width) - this.PenSizeImageLeft)));
		}

		/// <summary>
		/// Clamps the requested Left to the travel range, then inverts the FitScreenResolution
		/// formula; it does nothing without an active drag.
		/// </summary>
		private void MovePenSizePoint(int PosX)
		{
			if (this.IsDragPenSizePoint)
			{
				if (PosX > (this.PenSizeImageRight - this.picPenSizePoint.Width))
				{
					this.picPenSizePoint.Left = this.PenSizeImageRight - this.picPenSizePoint.Width;
				}
				else if (PosX < this.PenSizeImageLeft)
				{
					this.picPenSizePoint.Left = this.PenSizeImageLeft;
				}
				else
				{
					this.picPenSizePoint.Left = PosX;
				}
				// In the 1920 example Left 192 gives 10 + 171/343 * 182 = 100.7, truncated to 100.
				this.frmMain.CurPencilSize = (int)(this.PenSizeMin + (((this.picPenSizePoint.Left - this.PenSizeImageLeft) / ((double)((this.PenSizeImageRight - this.picPenSizePoint.Width) - this.PenSizeImageLeft))) * (this.PenSizeMax - this.PenSizeMin)));
			}
		}

		private void TFormPenSize_Load(object sender, EventArgs e)
		{
		}

		private void TFormPenSize_VisibleChanged(object sender, EventArgs e)
		{
			this.FitScreenResolution();
		}

		private void picPenSizePoint_MouseDown(object sender, MouseEventArgs e)
		{
			if (TFormPaint.frmPaintDc.IsBlocked)
			{
				return;
			}
			this.IsDragPenSizePoint = true;
			this.PenSizePointMouseDownX = e.X;
		}

		private void picPenSizePoint_MouseMove(object sender, MouseEventArgs e)
		{
			// e.X is knob-relative, so adding Left and removing the press offset keeps the grab
			// point under the cursor.
			this.MovePenSizePoint((this.picPenSizePoint.Left + e.X) - this.PenSizePointMouseDownX);
		}

		private void picPenSizePoint_MouseUp(object sender, MouseEventArgs e)
		{
			this.IsDragPenSizePoint = false;
		}

		private void TFormPenSize_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing this panel by hand closes the whole main form.
			if (CloseReason.UserClosing == e.CloseReason)
			{
				this.frmMain.Close();
			}
		}

		private void picPenSize_MouseDown(object sender, MouseEventArgs e)
		{
			if (TFormPaint.frmPaintDc.IsBlocked)
			{
				return;
			}
			this.IsDragPenSizePoint = true;
			// Centres the knob on the clicked point and starts a drag that MouseMove continues
			// until MouseUp.
			this.MovePenSizePoint(e.X - (this.picPenSizePoint.Width / 2));
		}

		private void picPenSize_MouseMove(object sender, MouseEventArgs e)
		{
			this.MovePenSizePoint(e.X - (this.picPenSizePoint.Width / 2));
		}

		private void picPenSize_MouseUp(object sender, MouseEventArgs e)
		{
			this.IsDragPenSizePoint = false;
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
