/*
 * Shows a borderless, top-most toolbar beside the main form that pages through a multi-page
 * drawing, shows "current / total" and deletes the current page. The live page is the one on the
 * paint surface, while frmMain's ImageList, BackImageList, BackColorList and OpacityList hold the
 * other pages in page order. So the page count is ImageList.Count + 1, and CurPageIndex runs from
 * 0 to ImageList.Count. Each button handler swaps or removes the same slot in all four lists to
 * keep them aligned, and is guarded by the paint form's IsBlocked and IsBusy flags.
 * FitScreenResolution sizes the buttons and creates the pressed and released bitmaps that the
 * handlers swap in.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CanvasTool;


namespace Canvas
{
	/// <summary>
	/// Page browsing toolbar: previous, next and delete page.
	/// </summary>
	public class TFormBrowse : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox picPrevious;
		/// <summary>
		/// Backdrop for the page-number labels; it has no click handler.
		/// </summary>
		private System.Windows.Forms.PictureBox picSpace;
		private System.Windows.Forms.PictureBox picNext;
		private System.Windows.Forms.PictureBox picDelete;
		private System.Windows.Forms.Label lblCurPage;
		private System.Windows.Forms.Label lblTotalPage;
		private System.Windows.Forms.Label lblSlash;
		/// <summary>
		/// Source of the page lists, the page index and the screen size; the parameterless
		/// constructor leaves it unset.
		/// </summary>
		private TFormMain frmMain;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The On bitmaps are shown while a button's action runs and the Off ones afterwards; all
		/// stay null until FitScreenResolution creates them.
		/// </summary>
		private System.Drawing.Bitmap PreviousImageOn;
		private System.Drawing.Bitmap PreviousImageOff;
		private System.Drawing.Bitmap NextImageOn;
		private System.Drawing.Bitmap NextImageOff;
		private System.Drawing.Bitmap DeleteImageOn;
		private System.Drawing.Bitmap DeleteImageOff;
		
		public TFormBrowse(TFormMain MainThis)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			frmMain = MainThis;
		}

		public TFormBrowse()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TFormBrowse));
            this.picPrevious = new System.Windows.Forms.PictureBox();
            this.picSpace = new System.Windows.Forms.PictureBox();
            this.picNext = new System.Windows.Forms.PictureBox();
            this.picDelete = new System.Windows.Forms.PictureBox();
            this.lblCurPage = new System.Windows.Forms.Label();
            this.lblTotalPage = new System.Windows.Forms.Label();
            this.lblSlash = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picPrevious)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSpace)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picNext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDelete)).BeginInit();
            this.SuspendLayout();
            // 
            // picPrevious
            // 
            this.picPrevious.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picPrevious.ErrorImage")));
            this.picPrevious.Image = ((System.Drawing.Image)(resources.GetObject("picPrevious.Image")));
            this.picPrevious.InitialImage = ((System.Drawing.Image)(resources.GetObject("picPrevious.InitialImage")));
            this.picPrevious.Location = new System.Drawing.Point(0, 0);
            this.picPrevious.Name = "picPrevious";
            this.picPrevious.Size = new System.Drawing.Size(51, 85);
            this.picPrevious.TabIndex = 0;
            this.picPrevious.TabStop = false;
            this.picPrevious.Click += new System.EventHandler(this.picPrevious_Click);
            // 
            // picSpace
            // 
            this.picSpace.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picSpace.ErrorImage")));
            this.picSpace.Image = ((System.Drawing.Image)(resources.GetObject("picSpace.Image")));
            this.picSpace.Location = new System.Drawing.Point(51, 0);
            this.picSpace.Name = "picSpace";
            this.picSpace.Size = new System.Drawing.Size(68, 85);
            this.picSpace.TabIndex = 1;
            this.picSpace.TabStop = false;
            // 
            // picNext
            // 
            this.picNext.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picNext.ErrorImage")));
            this.picNext.Image = ((System.Drawing.Image)(resources.GetObject("picNext.Image")));
            this.picNext.InitialImage = ((System.Drawing.Image)(resources.GetObject("picNext.InitialImage")));
            this.picNext.Location = new System.Drawing.Point(119, 0);
            this.picNext.Name = "picNext";
            this.picNext.Size = new System.Drawing.Size(51, 85);
            this.picNext.TabIndex = 2;
            this.picNext.TabStop = false;
            this.picNext.Click += new System.EventHandler(this.picNext_Click);
            // 
            // picDelete
            // 
            this.picDelete.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picDelete.ErrorImage")));
            this.picDelete.Image = ((System.Drawing.Image)(resources.GetObject("picDelete.Image")));
            this.picDelete.InitialImage = ((System.Drawing.Image)(resources.GetObject("picDelete.InitialImage")));
            this.picDelete.Location = new System.Drawing.Point(170, 0);
            this.picDelete.Name = "picDelete";
            this.picDelete.Size = new System.Drawing.Size(57, 85);
            this.picDelete.TabIndex = 3;
            this.picDelete.TabStop = false;
            this.picDelete.Click += new System.EventHandler(this.picDelete_Click);
            // 
            // lblCurPage
            // 
            this.lblCurPage.AutoSize = true;
            this.lblCurPage.BackColor = System.Drawing.Color.FromArgb(((byte)(45)), ((byte)(45)), ((byte)(45)));
            this.lblCurPage.Font = new System.Drawing.Font("PMingLiU", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lblCurPage.ForeColor = System.Drawing.Color.FromArgb(((byte)(192)), ((byte)(192)), ((byte)(0)));
            this.lblCurPage.Location = new System.Drawing.Point(53, 31);
            this.lblCurPage.Name = "lblCurPage";
            this.lblCurPage.Size = new System.Drawing.Size(18, 20);
            this.lblCurPage.TabIndex = 4;
            this.lblCurPage.Text = "1";
            // 
            // lblTotalPage
            // 
            this.lblTotalPage.AutoSize = true;
            this.lblTotalPage.BackColor = System.Drawing.Color.FromArgb(((byte)(45)), ((byte)(45)), ((byte)(45)));
            this.lblTotalPage.Font = new System.Drawing.Font("PMingLiU", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lblTotalPage.ForeColor = System.Drawing.Color.FromArgb(((byte)(192)), ((byte)(192)), ((byte)(0)));
            this.lblTotalPage.Location = new System.Drawing.Point(99, 31);
            this.lblTotalPage.Name = "lblTotalPage";
            this.lblTotalPage.Size = new System.Drawing.Size(18, 20);
            this.lblTotalPage.TabIndex = 5;
            this.lblTotalPage.Text = "1";
            // 
            // lblSlash
            // 
            this.lblSlash.AutoSize = true;
            this.lblSlash.BackColor = System.Drawing.Color.FromArgb(((byte)(45)), ((byte)(45)), ((byte)(45)));
            this.lblSlash.Font = new System.Drawing.Font("PMingLiU", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lblSlash.ForeColor = System.Drawing.Color.FromArgb(((byte)(192)), ((byte)(192)), ((byte)(0)));
            this.lblSlash.Location = new System.Drawing.Point(78, 31);
            this.lblSlash.Name = "lblSlash";
            this.lblSlash.Size = new System.Drawing.Size(14, 20);
            this.lblSlash.TabIndex = 6;
            this.lblSlash.Text = "/";
            // 
            // TFormBrowse
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(227, 85);
            this.Controls.Add(this.lblSlash);
            this.Controls.Add(this.lblTotalPage);
            this.Controls.Add(this.lblCurPage);
            this.Controls.Add(this.picDelete);
            this.Controls.Add(this.picNext);
            this.Controls.Add(this.picSpace);
            this.Controls.Add(this.picPrevious);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Location = new System.Drawing.Point(485, 0);
            this.Name = "TFormBrowse";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "TFormBrowse";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.TFormBrowse_Load);
            this.VisibleChanged += new System.EventHandler(this.TFormBrowse_VisibleChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TFormBrowse_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.picPrevious)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSpace)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picNext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDelete)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Returns early when the size cached in Module1 already equals the main form's screen
		/// size, so repeated VisibleChanged events do nothing; otherwise it caches the new size,
		/// rescales every picture box and rebuilds the button bitmaps.
		/// </summary>
		public void FitScreenResolution()
		{
			if (Module1.ToolbarWidth == frmMain.ScreenWidth && Module1.ToolbarHeight == frmMain.ScreenHeight)
			{
				return;
			}
			Module1.ToolbarWidth = frmMain.ScreenWidth;
			Module1.ToolbarHeight = frmMain.ScreenHeight;
			// Scale factors against a 1280x800 layout. At 1920x1080, dScaleX = 1.5 and dScaleY =
			// 1.35, so the previous button is 76 wide and 105 high.
			double dScaleX = Module1.ToolbarWidth * 1.0 / 1280;
			double dScaleY = Module1.ToolbarHeight * 1.0 / 800;
			int iPicHeight = (int)(78 * dScaleY);
			PreviousImageOff = new System.Drawing.Bitmap((int)(51 * dScaleX), iPicHeight);
			PreviousImageOn = new System.Drawing.Bitmap((int)(51 * dScaleX), iPicHeight);
			NextImageOff = new System.Drawing.Bitmap((int)(51 * dScaleX), iPicHeight);
			NextImageOn = new System.Drawing.Bitmap((int)(51 * dScaleX), iPicHeight);
			DeleteImageOff = new System.Drawing.Bitmap((int)(57 * dScaleX), iPicHeight);
			DeleteImageOn = new System.Drawing.Bitmap((int)(57 * dScaleX), iPicHeight);
			frmMain.ChangePicSize(picPrevious, (int)(51 * dScaleX), iPicHeight, PreviousImageOn, PreviousImageOff);
			frmMain.ChangePicSize(picSpace, (int)(68 * dScaleX), iPicHeight);
			frmMain.ChangePicSize(picNext, (int)(51 * dScaleX), iPicHeight, NextImageOn, NextImageOff);
			frmMain.ChangePicSize(picDelete, (int)(57 * dScaleX), iPicHeight, DeleteImageOn, DeleteImageOff);
			// Each box starts one pixel left of its neighbour's right edge, so adjacent boxes
			// overlap by a pixel, and the form width drops the last pixel the same way.
			picSpace.Left = picPrevious.Right - 1;
			picNext.Left = picSpace.Right - 1;
			picDelete.Left = picNext.Right - 1;
			this.Width = picDelete.Right - 1;
			this.Height = picDelete.Bottom;
			// Docks the toolbar flush against the main form's right edge.
			this.Left = frmMain.Right;
		}

		private void TFormBrowse_Load(object sender, System.EventArgs e)
		{
		
			int iCurPage = frmMain.CurPageIndex + 1;
			lblCurPage.Text = iCurPage.ToString();
			// Plus one because the live page is not stored in ImageList.
			int iTotalPage = frmMain.ImageList.Count + 1;
			lblTotalPage.Text = iTotalPage.ToString();
		}

		private void TFormBrowse_VisibleChanged(object sender, System.EventArgs e)
		{
			//Call the FitScreenResolution Function
			FitScreenResolution();
			// Labels are refreshed on every visibility change, since pages may have changed while
			// the toolbar was hidden.
			int iCurPage = frmMain.CurPageIndex + 1;
			lblCurPage.Text = iCurPage.ToString();
			int iTotalPage = frmMain.ImageList.Count + 1;
			lblTotalPage.Text = iTotalPage.ToString();
			// Centers the slash inside picSpace; at the designer size, left = 51 + 68/2 - 14/2 =
			// 78 and top = 0 + 85/2 - 20/2 = 32, and the page numbers sit 2 pixels to either side.
			lblSlash.Top = picSpace.Top + picSpace.Height /2 - lblSlash.Height/2;
			lblSlash.Left = picSpace.Left + picSpace.Width/2 - lblSlash.Width/2;
			lblCurPage.Top = lblSlash.Top;
			lblCurPage.Left = lblSlash.Left - lblCurPage.Width - 2;
			lblTotalPage.Top = lblSlash.Top;
			lblTotalPage.Left = lblSlash.Right + 2;			
		}

		private void picPrevious_Click(object sender, System.EventArgs e)
		{
			Bitmap bmpImage = null;
			// Busy is set here and cleared at the end, so a click that arrives during another page
			// action on the shared paint form is ignored.
			if (TFormPaint.frmPaintDc.IsBlocked)
				return;
			if (TFormPaint.frmPaintDc.IsBusy)
				return;
			TFormPaint.frmPaintDc.IsBusy = true;
			
			// On the first page there is nothing earlier, so the click only sets and clears the
			// busy flag.
			if (frmMain.CurPageIndex != 0)
			{
				// Refresh paints the pressed image at once, before the page swap holds the UI
				// thread.
				picPrevious.Image = PreviousImageOn;
				this.Refresh();
				// The index drops first, so slot p-1 (the previous page) is read before the live
				// merged image overwrites it; slot p-1 then stores the page just left, and list
				// order still matches page order with the live page skipped.
				frmMain.CurPageIndex = frmMain.CurPageIndex - 1;
				bmpImage = (Bitmap)frmMain.ImageList[frmMain.CurPageIndex];
				frmMain.ImageList[frmMain.CurPageIndex] = frmMain.frmPaint.GetMergedImageNoSemiTransparent();
				TFormPaint.frmPaintDc.DrawImageOnPaint(bmpImage);
				bmpImage = (Bitmap)frmMain.BackImageList[frmMain.CurPageIndex];
				// The background image, back color and opacity are swapped through the same slot,
				// so all four lists describe the same page.
				frmMain.BackImageList[frmMain.CurPageIndex] = frmMain.frmPaint.BackgroundImage;
				frmMain.frmPaint.BackgroundImage = bmpImage;
				if (bmpImage == null)
					frmMain.frmPaint.CurBackImage = null;
				else
					frmMain.frmPaint.CurBackImage = (Bitmap)bmpImage.Clone();
				Color colTemp = (Color)frmMain.BackColorList[frmMain.CurPageIndex];
				frmMain.BackColorList[frmMain.CurPageIndex] = frmMain.frmPaint.BackColor;
				frmMain.frmPaint.BackColor = colTemp;
				double dOpacity = (double)frmMain.OpacityList[frmMain.CurPageIndex];
				frmMain.OpacityList[frmMain.CurPageIndex] = TFormPaint.frmPaintDc.Opacity;
				TFormPaint.frmPaintDc.Opacity = dOpacity;
				int iTemp = frmMain.CurPageIndex + 1;
				lblCurPage.Text = iTemp.ToString();
				picPrevious.Image = PreviousImageOff;

			}
			TFormPaint.frmPaintDc.IsBusy = false;
		}

		private void picNext_Click(object sender, System.EventArgs e)
		{
			Bitmap bmpImage = null;
			if (TFormPaint.frmPaintDc.IsBlocked)
				return;
			if (TFormPaint.frmPaintDc.IsBusy)
				return;
			TFormPaint.frmPaintDc.IsBusy = true;
			
			// When CurPageIndex equals ImageList.Count the live page is the last one and there is
			// no next page.
			if (frmMain.CurPageIndex != frmMain.ImageList.Count)
			{
				picNext.Image = NextImageOn;
				this.Refresh();
				// Slot p holds page p+1; it is read, then overwritten with the live page, and the
				// index rises only after all four swaps. Example: three pages at index 0; slot 0
				// holds page 2, then page 1, and the index becomes 1.
				bmpImage = (Bitmap)frmMain.ImageList[frmMain.CurPageIndex];
				frmMain.ImageList[frmMain.CurPageIndex] = frmMain.frmPaint.GetMergedImageNoSemiTransparent();
				TFormPaint.frmPaintDc.DrawImageOnPaint(bmpImage);
				bmpImage = (Bitmap)frmMain.BackImageList[frmMain.CurPageIndex];
				frmMain.BackImageList[frmMain.CurPageIndex] = frmMain.frmPaint.BackgroundImage;
				frmMain.frmPaint.BackgroundImage = bmpImage;
				if (bmpImage == null)
					frmMain.frmPaint.CurBackImage = null;
				else
					frmMain.frmPaint.CurBackImage = (Bitmap)bmpImage.Clone();
				Color colTemp = (Color)frmMain.BackColorList[frmMain.CurPageIndex];
				frmMain.BackColorList[frmMain.CurPageIndex] = frmMain.frmPaint.BackColor;
				frmMain.frmPaint.BackColor = colTemp;
				double dOpacity = (double)frmMain.OpacityList[frmMain.CurPageIndex];
				frmMain.OpacityList[frmMain.CurPageIndex] = TFormPaint.frmPaintDc.Opacity;
				TFormPaint.frmPaintDc.Opacity = dOpacity;
				frmMain.CurPageIndex = frmMain.CurPageIndex + 1;
				int iTemp = frmMain.CurPageIndex + 1;
				lblCurPage.Text = iTemp.ToString();
				picNext.Image = NextImageOff;

			}
			
			TFormPaint.frmPaintDc.IsBusy = false;
		}

		private void picDelete_Click(object sender, System.EventArgs e)
		{
			if (TFormPaint.frmPaintDc.IsBlocked)
				return;
			if (TFormPaint.frmPaintDc.IsBusy)
				return;
			TFormPaint.frmPaintDc.IsBusy = true;
			picDelete.Image = DeleteImageOn;
			this.Refresh();
			// With only one page, deleting clears it to a background instead of removing a list
			// entry.
			if (frmMain.ImageList.Count == 0)
			{
                // A back color of 247,247,247 gets a copy of TransBackGround as its background;
                // any other color gets no background image.
                if (Color.FromArgb(247, 247, 247) != frmMain.frmPaint.BackColor)
                {
                    frmMain.frmPaint.BackgroundImage = null;
                    frmMain.frmPaint.CurBackImage = null;
                }
                else
                {
                    frmMain.frmPaint.BackgroundImage = (Bitmap)frmMain.TransBackGround.Clone();
                    frmMain.frmPaint.CurBackImage = (Bitmap)frmMain.TransBackGround.Clone();
                }
				TFormPaint.frmPaintDc.Refresh();
			}
			else
			{
				// Deleting the last page steps back to the previous page, loads its slot and then
				// removes that slot from all four lists. Example: three pages at index 2; the
				// index becomes 1, slot 1 (page 2) goes live, and the display reads 2 / 2.
				if (frmMain.CurPageIndex == frmMain.ImageList.Count)
				{
				
					frmMain.CurPageIndex = frmMain.CurPageIndex - 1;
					TFormPaint.frmPaintDc.DrawImageOnPaint((Bitmap)frmMain.ImageList[frmMain.CurPageIndex]);
					frmMain.ImageList.RemoveAt(frmMain.CurPageIndex);
					frmMain.frmPaint.BackgroundImage = (Bitmap)frmMain.BackImageList[frmMain.CurPageIndex];
					if (frmMain.frmPaint.BackgroundImage == null)
						frmMain.frmPaint.CurBackImage = null;
					else
						frmMain.frmPaint.CurBackImage = (Bitmap)frmMain.frmPaint.BackgroundImage.Clone();
					frmMain.BackImageList.RemoveAt(frmMain.CurPageIndex);
					frmMain.frmPaint.BackColor = (Color)frmMain.BackColorList[frmMain.CurPageIndex];
					frmMain.BackColorList.RemoveAt(frmMain.CurPageIndex);
					TFormPaint.frmPaintDc.Opacity = (double)frmMain.OpacityList[frmMain.CurPageIndex];
					frmMain.OpacityList.RemoveAt(frmMain.CurPageIndex);
					int iTemp = frmMain.CurPageIndex + 1;
					lblCurPage.Text = iTemp.ToString();

				}
				else
				{
					// Otherwise slot p holds the following page; it becomes live and the index
					// stays the same, so the current-page label needs no update.
					TFormPaint.frmPaintDc.DrawImageOnPaint((Bitmap)frmMain.ImageList[frmMain.CurPageIndex]);
					frmMain.ImageList.RemoveAt(frmMain.CurPageIndex);
					frmMain.frmPaint.BackgroundImage = (Bitmap)frmMain.BackImageList[frmMain.CurPageIndex];
					if (frmMain.frmPaint.BackgroundImage == null)
						frmMain.frmPaint.CurBackImage = null;
					else
						frmMain.frmPaint.CurBackImage = (Bitmap)frmMain.frmPaint.BackgroundImage.Clone();
					frmMain.BackImageList.RemoveAt(frmMain.CurPageIndex);
					frmMain.frmPaint.BackColor = (Color)frmMain.BackColorList[frmMain.CurPageIndex];
					frmMain.BackColorList.RemoveAt(frmMain.CurPageIndex);
					TFormPaint.frmPaintDc.Opacity = (double)frmMain.OpacityList[frmMain.CurPageIndex];
					frmMain.OpacityList.RemoveAt(frmMain.CurPageIndex);

				}
			}
        	
			// The total is recomputed after every delete, including the one-page case where it
			// stays at 1.
			int iTotalPage = frmMain.ImageList.Count + 1;
			lblTotalPage.Text = iTotalPage.ToString();

			picDelete.Image = DeleteImageOff;
			TFormPaint.frmPaintDc.IsBusy = false;
		}

		private void TFormBrowse_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// A user close also closes the main form.
			if (CloseReason.UserClosing == e.CloseReason)
			{
				frmMain.Close();
			}
		}
	}
}
