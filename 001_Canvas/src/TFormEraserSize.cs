/*
 * Shows a borderless, topmost slider panel that sets frmMain.CurEraserSize, next to a picture that
 * redraws the paint surface from its background image. FitScreenResolution scales the pictures
 * from a 1280x800 layout and places the panel to the right of frmMain.frmTool. It also turns the
 * current size into a knob position, and the mouse handlers turn the knob position back into
 * CurEraserSize. Each mouse-down or click handler returns early while
 * TFormPaint.frmPaintDc.IsBlocked is set.
 */
namespace Canvas
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using CanvasTool;

	public class TFormEraserSize : Form
	{
		private PictureBox picAll;
		private PictureBox picEraserSize;
		private PictureBox picEraserSizePoint;

		public int PrePenMode;
		public bool IsDragEraserSizePoint;
		/// <summary>
		/// Cursor X inside the knob at the moment of the press, so a drag keeps the same grab point
		/// under the cursor.
		/// </summary>
		private int EraserSizePointMouseDownX;

		private TFormMain frmMain;
		private Container components;

		/// <summary>
		/// Knob travel range in track pixels and the size range it maps to; these are set only in
		/// FitScreenResolution and stay zero until it runs.
		/// </summary>
		private int EraserSizeImageLeft;
		private int EraserSizeImageRight;
		private int EraserSizeMin;
		private int EraserSizeMax;

		public TFormEraserSize(TFormMain MainThis)
		{
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				this.frmMain = MainThis;
				// Parenting the knob to the track makes its Left and Top relative to the track
				// picture, which all the position math assumes.
				this.picEraserSizePoint.Parent = this.picEraserSize;
				initialized = true;
			}
			finally
			{
				// If InitializeComponent throws, the half-built form is disposed before the
				// exception leaves the constructor.
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		public TFormEraserSize()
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(TFormEraserSize));
			this.picAll = new PictureBox();
			this.picEraserSize = new PictureBox();
			this.picEraserSizePoint = new PictureBox();
			((ISupportInitialize)this.picAll).BeginInit();
			((ISupportInitialize)this.picEraserSize).BeginInit();
			((ISupportInitialize)this.picEraserSizePoint).BeginInit();
			base.SuspendLayout();
			this.picAll.ErrorImage = (Image)resources.GetObject("picAll.ErrorImage");
			this.picAll.Image = (Image)resources.GetObject("picAll.Image");
			this.picAll.Location = new Point(0, 0);
			this.picAll.Name = "picAll";
			this.picAll.Size = new Size(85, 78);
			this.picAll.TabIndex = 0;
			this.picAll.TabStop = false;
			this.picAll.Click += new EventHandler(this.picAll_Click);
			this.picEraserSize.ErrorImage = (Image)resources.GetObject("picEraserSize.ErrorImage");
			this.picEraserSize.Image = (Image)resources.GetObject("picEraserSize.Image");
			this.picEraserSize.Location = new Point(85, 0);
			this.picEraserSize.Name = "picEraserSize";
			this.picEraserSize.Size = new Size(293, 78);
			this.picEraserSize.TabIndex = 1;
			this.picEraserSize.TabStop = false;
			this.picEraserSize.MouseMove += new MouseEventHandler(this.picEraserSize_MouseMove);
			this.picEraserSize.MouseDown += new MouseEventHandler(this.picEraserSize_MouseDown);
			this.picEraserSize.MouseUp += new MouseEventHandler(this.picEraserSize_MouseUp);
			this.picEraserSizePoint.BackColor = Color.Transparent;
			this.picEraserSizePoint.ErrorImage = (Image)resources.GetObject("picEraserSizePoint.ErrorImage");
			this.picEraserSizePoint.Image = (Image)resources.GetObject("picEraserSizePoint.Image");
			this.picEraserSizePoint.Location = new Point(91, 27);
			this.picEraserSizePoint.Name = "picEraserSizePoint";
			this.picEraserSizePoint.Size = new Size(26, 27);
			this.picEraserSizePoint.TabIndex = 2;
			this.picEraserSizePoint.TabStop = false;
			this.picEraserSizePoint.MouseMove += new MouseEventHandler(this.picEraserSizePoint_MouseMove);
			this.picEraserSizePoint.MouseDown += new MouseEventHandler(this.picEraserSizePoint_MouseDown);
			this.picEraserSizePoint.MouseUp += new MouseEventHandler(this.picEraserSizePoint_MouseUp);
			base.AutoScaleDimensions = new SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(378, 78);
			base.Controls.Add(this.picEraserSizePoint);
			base.Controls.Add(this.picEraserSize);
			base.Controls.Add(this.picAll);
			base.FormBorderStyle = FormBorderStyle.None;
			base.Location = new Point(741, 0);
			base.Name = "TFormEraserSize";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.Manual;
			this.Text = "TFormEraserSize";
			base.TopMost = true;
			base.Load += new EventHandler(this.TFormEraserSize_Load);
			base.VisibleChanged += new EventHandler(this.TFormEraserSize_VisibleChanged);
			base.FormClosing += new FormClosingEventHandler(this.TFormEraserSize_FormClosing);
			((ISupportInitialize)this.picAll).EndInit();
			((ISupportInitialize)this.picEraserSize).EndInit();
			((ISupportInitialize)this.picEraserSizePoint).EndInit();
			base.ResumeLayout(false);
		}

		public void FitScreenResolution()
		{
			// Skips the rescale when the screen size equals the one stored by the previous call,
			// so repeated visibility changes do not resize again.
			if ((Module1.br == this.frmMain.ScreenWidth) && (Module1.bq == this.frmMain.ScreenHeight))
			{
				return;
			}
			Module1.br = this.frmMain.ScreenWidth;
			Module1.bq = this.frmMain.ScreenHeight;
			double ScaleX = ((double)Module1.br) / 1280;
			double ScaleY = ((double)Module1.bq) / 800;
			this.frmMain.ChangePicSize(this.picAll, (int)(85 * ScaleX), (int)(78 * ScaleY));
			this.frmMain.ChangePicSize(this.picEraserSize, (int)(293 * ScaleX), (int)(78 * ScaleY));
			this.frmMain.ChangePicSize(this.picEraserSizePoint, (int)(26 * ScaleX), (int)(27 * ScaleY));
			// The track overlaps picAll by one pixel, and the panel ends one pixel before the
			// track's right edge.
			this.picEraserSize.Left = this.picAll.Right - 1;
			base.Width = this.picEraserSize.Right - 1;
			base.Height = this.picEraserSize.Bottom;
			base.Left = this.frmMain.frmTool.Right;
			// Travel runs from 1% to 88% of the track width; at 1920 wide the track is 439 px,
			// giving 4 to 386, and sizes run from 10 to 192.
			this.EraserSizeImageLeft = (int)(this.picEraserSize.Width * 0.01);
			this.EraserSizeImageRight = (int)(this.picEraserSize.Width * 0.88);
			this.EraserSizeMin = 10;
			this.EraserSizeMax = (int)(Module1.br * 0.1);
			this.picEraserSizePoint.Left = this.EraserSizeImageLeft;
			this.picEraserSizePoint.Top = (this.picEraserSize.Height * 27) / 78;
			// With a 39 px knob the usable span is 386 - 39 - 4 = 343, so size 10 puts Left at 4
			// and size 192 puts it at 347.
			this.picEraserSizePoint.Left = (int)(this.EraserSizeImageLeft + (((this.frmMain.CurEraserSize - this.EraserSizeMin) / ((double)(this.EraserSizeMax - this.EraserSizeMin))) * ((this.EraserSizeImageRight - this.picEraserSizePoint.Width) - this.EraserSizeImageLeft)));
		}

		/// <summary>
		/// Clamps the requested Left to the travel range, then inverts the FitScreenResolution
		/// formula to get a size; it does nothing without an active drag, so the MouseMove handlers
		/// are inert between presses.
		/// </summary>
		private void MoveEraserSizePoint(int PosX)
		{
			if (this.IsDragEraserSizePoint)
			{
				if (PosX > (this.EraserSizeImageRight - this.picEraserSizePoint.Width))
				{
					this.picEraserSizePoint.Left = this.EraserSizeImageRight - this.picEraserSizePoint.Width;
				}
				else if (PosX < this.EraserSizeImageLeft)
				{
					this.picEraserSizePoint.Left = this.EraserSizeImageLeft;
				}
				else
				{
					this.picEraserSizePoint.Left = PosX;
				}
				// Truncates to int: in the 1920 example Left 175 gives 10 + 171/343 * 182 = 100.7,
				// stored as 100.
				this.frmMain.CurEraserSize = (int)(this.EraserSizeMin + (((this.picEraserSizePoint.Left - this.EraserSizeImageLeft) / ((double)((this.EraserSizeImageRight - this.picEraserSizePoint.Width) - this.EraserSizeImageLeft))) * (this.EraserSizeMax - this.EraserSizeMin)));
			}
		}

		private void TFormEraserSize_Load(object sender, EventArgs e)
		{
		}

		private void TFormEraserSize_VisibleChanged(object sender, EventArgs e)
		{
			this.FitScreenResolution();
		}

		private void picAll_Click(object sender, EventArgs e)
		{
			if (TFormPaint.frmPaintDc.IsBlocked)
			{
				return;
			}
			// Redraws the paint surface from frmPaint.GetBackgroundImage(), then returns frmTool
			// to draw mode.
			TFormPaint.frmPaintDc.DrawImageOnPaint(this.frmMain.frmPaint.GetBackgroundImage());
			this.frmMain.frmTool.BackToDrawMode();
		}

		private void picEraserSizePoint_MouseDown(object sender, MouseEventArgs e)
		{
			if (TFormPaint.frmPaintDc.IsBlocked)
			{
				return;
			}
			this.IsDragEraserSizePoint = true;
			this.EraserSizePointMouseDownX = e.X;
		}

		private void picEraserSizePoint_MouseMove(object sender, MouseEventArgs e)
		{
			// e.X is relative to the knob, so Left + e.X - press offset is the Left that keeps the
			// grab point under the cursor.
			this.MoveEraserSizePoint((this.picEraserSizePoint.Left + e.X) - this.EraserSizePointMouseDownX);
		}

		private void picEraserSizePoint_MouseUp(object sender, MouseEventArgs e)
		{
			this.IsDragEraserSizePoint = false;
		}

		private void TFormEraserSize_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A user close of this panel closes the main form.
			if (CloseReason.UserClosing == e.CloseReason)
			{
				this.frmMain.Close();
			}
		}

		private void picEraserSize_MouseDown(object sender, MouseEventArgs e)
		{
			if (TFormPaint.frmPaintDc.IsBlocked)
			{
				return;
			}
			this.IsDragEraserSizePoint = true;
			// Subtracting half the knob width centres the knob on the clicked point; the drag then
			// continues through MouseMove until MouseUp.
			this.MoveEraserSizePoint(e.X - (this.picEraserSizePoint.Width / 2));
		}

		private void picEraserSize_MouseMove(object sender, MouseEventArgs e)
		{
			this.MoveEraserSizePoint(e.X - (this.picEraserSizePoint.Width / 2));
		}

		private void picEraserSize_MouseUp(object sender, MouseEventArgs e)
		{
			this.IsDragEraserSizePoint = false;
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
