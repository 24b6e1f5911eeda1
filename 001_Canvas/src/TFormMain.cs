/*
 * Runs a borderless, always-on-top toolbar that owns the drawing session: the paint, tool, size,
 * page, browse and palette forms are built around it, and it holds the per-page image lists and
 * the pen state they share. ChangeLayout is the single switch that shows and hides those forms and
 * then relights the toolbar icons; FitScreenResolution rescales icons and page bitmaps whenever
 * the primary screen size changes. Toolbar clicks go through TFormPaint.frmPaintDc.IsBlocked, so
 * only one of mouse mode, save or print can be active at a time. Leaving mouse mode recaptures the
 * screen and repaints the merged image that was taken on entry.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;
using CanvasTool;

namespace Canvas
{
	/// <summary>
	/// Toolbar buttons are positioned and scaled against a 1280x800 design size; the On/Off icon
	/// bitmaps stay null until FitScreenResolution first runs.
	/// </summary>
	public class TFormMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox picFinish;
		private System.Windows.Forms.PictureBox picMouse;
		private System.Windows.Forms.PictureBox picPen;
		private System.Windows.Forms.PictureBox picNew;
		private System.Windows.Forms.PictureBox picBrowse;
		private System.Windows.Forms.PictureBox picSave;
		private System.Windows.Forms.PictureBox picPrint;
		/// <summary>
		/// Each child form is given this form in its constructor and reaches the shared state
		/// through these public fields.
		/// </summary>
		public TFormPaint frmPaint;
		public TFormTool frmTool;
		public TFormPenSize frmPenSize;
		public TFormEraserSize frmEraserSize;
		public TFormNewPage frmNewPage;
		public TFormBrowse frmBrowse;
		public TFormDefaultColorPalette frmDefaultColorPalette;
		public TFormAdvancedColorPalette frmAdvancedColorPalette;

		// For printing
		private PrintDocument prdDoc;
		// For saving
		private System.Windows.Forms.SaveFileDialog dlgSave;
		// For printing dialog
		PrintDialog dlgPrint;
		//Timer used by collecting the memory
		private System.Windows.Forms.Timer tmrCollect;		

		/// <summary>
		/// Static so the tool forms and the paint form can read the pen mode and colour without
		/// going through an instance.
		/// </summary>
		public static int s_PenMode;
		public static uint s_CurColor;
		public int CurPencilSize;
		public int CurEraserSize;
		public int CurPageIndex;
		public int ScreenWidth;	// Width of the current screen
		public int ScreenHeight;	// Height of the current screen
		public bool CurColorPaneVisible; // Check the visible of current color palette before showing the mouse
		
		/// <summary>
		/// Parallel per-page lists; FitScreenResolution walks ImageList by index and reads
		/// BackImageList at the same index, where null means the page has no background image.
		/// </summary>
		public ArrayList ImageList;	// Save every page's image
		public ArrayList BackImageList;	// Save background image of every page
		public ArrayList BackColorList;	// Save background color of every page
		public ArrayList OpacityList;
		
		public Bitmap TransBackGround;	// Save the background captured from the screen

		public Bitmap CurImage; // The merged image to be saved or printed - If there is no background image, it's transparent, else it has the background image

		/// <summary>
		/// Set by ChangeLayout on every call, including modes it has no case for, and read back
		/// through GetLayoutMode.
		/// </summary>
		public int LayoutMode;

		// Container
		private System.ComponentModel.IContainer components;
		// Image for resizing screen resolution
		private Bitmap MouseImageOn;
		/// <summary>
		/// Each icon has an active and an inactive copy at the scaled size, rebuilt only when the
		/// screen size changes; ChangePicLight swaps them into the PictureBoxes.
		/// </summary>
		private Bitmap MouseImageOff;
		private Bitmap PenImageOn;
		private Bitmap PenImageOff;
		private Bitmap NewImageOn;
		private Bitmap NewImageOff;
		private Bitmap BrowseImageOn;
		private Bitmap BrowseImageOff;
		private Bitmap SaveImageOn;
		private Bitmap SaveImageOff;
		private Bitmap PrintImageOn;
		private Bitmap PrintImageOff;

		public TFormMain()
		{
			// Required for Windows Form Designer support
			bool initialized = false;
			// If any step throws, the finally block disposes the half-built form and the exception
			// still propagates to the caller.
			try 
			{
				InitializeComponent();
			
				this.Controls.Remove(picFinish);
				this.Controls.Remove(picMouse);
				this.Controls.Remove(picPen); // Remove the PictureBoxes, so as to support the transparency

				// The wrappers replace the designer's boxes, so the Click handlers are attached to
				// the new objects here before they are added back.
				picMouse = new TPictureBoxNoTouchPointer(picMouse);

				picMouse.Click+=new System.EventHandler(picMouse_Click);				
			
				picPen = new TPictureBoxNoTouchPointer(picPen);		
				picPen.Click+=new System.EventHandler(picPen_Click);

				this.Controls.Add(picPen);
				this.Controls.Add(picMouse);
				this.Controls.Add(picFinish);

				// Child forms are created after the toolbar controls exist because each receives
				// this form in its constructor.
				frmPaint = new TFormPaint(this);
				frmTool = new TFormTool(this);
				frmPenSize = new TFormPenSize(this);
				frmEraserSize = new TFormEraserSize(this);
				frmNewPage = new TFormNewPage(this);									
				frmBrowse = new TFormBrowse(this);
				frmDefaultColorPalette = new TFormDefaultColorPalette(this);
				frmAdvancedColorPalette = new TFormAdvancedColorPalette(this);				

				ImageList = new ArrayList();
				this.BackColorList = new ArrayList();
				this.BackImageList = new ArrayList();
				this.OpacityList = new ArrayList();

				// Starts with the brush. ChangeLayout(TFormTool.DRAW) shows neither the pen size
				// form nor the eraser size form for this mode.
				s_PenMode = TFormTool.BRUSH;
				s_CurColor = 0xFF8080;
				CurPencilSize = 10;
				CurEraserSize = 10;
				CurPageIndex = 0;
				ScreenWidth = 0;
				ScreenHeight = 0;			
				
				initialized = true;
			}
			finally
			{
				// initialized becomes true only on the last line of the try, so any earlier
				// failure lands here.
				if(!initialized)
					base.Dispose(true);
			}
		}

		[STAThread]
		static void Main()
		{
			TFormMain frmMain = new TFormMain();
			// New transparent pages clone TransBackGround, so it is captured before the first show.
			frmMain.TransBackGround = frmMain.CaptureScreen();
			// Blocks on the message loop until the toolbar form closes.
			Application.Run(frmMain);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// On explicit disposal the container's components are released first, and the finally
			// still disposes the base form if that throws.
			if( disposing )
			{
				try 
				{
					if(components != null)
						components.Dispose();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TFormMain));
			this.picFinish = new System.Windows.Forms.PictureBox();
			this.picMouse = new System.Windows.Forms.PictureBox();
			this.picPen = new System.Windows.Forms.PictureBox();
			this.picNew = new System.Windows.Forms.PictureBox();
			this.picBrowse = new System.Windows.Forms.PictureBox();
			this.picSave = new System.Windows.Forms.PictureBox();
			this.picPrint = new System.Windows.Forms.PictureBox();
			this.prdDoc = new System.Drawing.Printing.PrintDocument();
			this.dlgSave = new System.Windows.Forms.SaveFileDialog();
			this.dlgPrint = new System.Windows.Forms.PrintDialog();
			this.tmrCollect = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.picFinish)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picMouse)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picPen)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picNew)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picBrowse)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picSave)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picPrint)).BeginInit();
			this.SuspendLayout();
			// 
			// picFinish
			// 
			this.picFinish.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picFinish.ErrorImage")));
			this.picFinish.Image = ((System.Drawing.Image)(resources.GetObject("picFinish.Image")));
			this.picFinish.Location = new System.Drawing.Point(0, 0);
			this.picFinish.Name = "picFinish";
			this.picFinish.Size = new System.Drawing.Size(67, 78);
			this.picFinish.TabIndex = 0;
			this.picFinish.TabStop = false;
			this.picFinish.Click += new System.EventHandler(this.picFinish_Click);
			// 
			// picMouse
			// 
			this.picMouse.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picMouse.ErrorImage")));
			this.picMouse.Image = ((System.Drawing.Image)(resources.GetObject("picMouse.Image")));
			this.picMouse.InitialImage = ((System.Drawing.Image)(resources.GetObject("picMouse.InitialImage")));
			this.picMouse.Location = new System.Drawing.Point(67, 0);
			this.picMouse.Name = "picMouse";
			this.picMouse.Size = new System.Drawing.Size(55, 78);
			this.picMouse.TabIndex = 1;
			this.picMouse.TabStop = false;
			this.picMouse.Click += new System.EventHandler(this.picMouse_Click);
			// 
			// picPen
			// 
			this.picPen.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picPen.ErrorImage")));
			this.picPen.Image = ((System.Drawing.Image)(resources.GetObject("picPen.Image")));
			this.picPen.InitialImage = ((System.Drawing.Image)(resources.GetObject("picPen.InitialImage")));
			this.picPen.Location = new System.Drawing.Point(122, 0);
			this.picPen.Name = "picPen";
			this.picPen.Size = new System.Drawing.Size(68, 78);
			this.picPen.TabIndex = 2;
			this.picPen.TabStop = false;
			this.picPen.Click += new System.EventHandler(this.picPen_Click);
			// 
			// picNew
			// 
			this.picNew.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picNew.ErrorImage")));
			this.picNew.Image = ((System.Drawing.Image)(resources.GetObject("picNew.Image")));
			this.picNew.InitialImage = ((System.Drawing.Image)(resources.GetObject("picNew.InitialImage")));
			this.picNew.Location = new System.Drawing.Point(190, 0);
			this.picNew.Name = "picNew";
			this.picNew.Size = new System.Drawing.Size(70, 78);
			this.picNew.TabIndex = 3;
			this.picNew.TabStop = false;
			this.picNew.Click += new System.EventHandler(this.picNew_Click);
			// 
			// picBrowse
			// 
			this.picBrowse.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picBrowse.ErrorImage")));
			this.picBrowse.Image = ((System.Drawing.Image)(resources.GetObject("picBrowse.Image")));
			this.picBrowse.InitialImage = ((System.Drawing.Image)(resources.GetObject("picBrowse.InitialImage")));
			this.picBrowse.Location = new System.Drawing.Point(260, 0);
			this.picBrowse.Name = "picBrowse";
			this.picBrowse.Size = new System.Drawing.Size(70, 78);
			this.picBrowse.TabIndex = 4;
			this.picBrowse.TabStop = false;
			this.picBrowse.Click += new System.EventHandler(this.picBrowse_Click);
			// 
			// picSave
			// 
			this.picSave.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picSave.ErrorImage")));
			this.picSave.Image = ((System.Drawing.Image)(resources.GetObject("picSave.Image")));
			this.picSave.InitialImage = ((System.Drawing.Image)(resources.GetObject("picSave.InitialImage")));
			this.picSave.Location = new System.Drawing.Point(330, 0);
			this.picSave.Name = "picSave";
			this.picSave.Size = new System.Drawing.Size(64, 78);
			this.picSave.TabIndex = 5;
			this.picSave.TabStop = false;
			this.picSave.Click += new System.EventHandler(this.picSave_Click);
			// 
			// picPrint
			// 
			this.picPrint.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picPrint.ErrorImage")));
			this.picPrint.Image = ((System.Drawing.Image)(resources.GetObject("picPrint.Image")));
			this.picPrint.InitialImage = ((System.Drawing.Image)(resources.GetObject("picPrint.InitialImage")));
			this.picPrint.Location = new System.Drawing.Point(394, 0);
			this.picPrint.Name = "picPrint";
			this.picPrint.Size = new System.Drawing.Size(91, 78);
			this.picPrint.TabIndex = 6;
			this.picPrint.TabStop = false;
			this.picPrint.Click += new System.EventHandler(this.picPrint_Click);
			// 
			// prdDoc
			// 
			this.prdDoc.OriginAtMargins = true;
			this.prdDoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.prdDoc_PrintPage);
			// 
			// dlgSave
			// 
			this.dlgSave.Filter = "JPEG files (*.jpg)|*.jpg|BMP files (*.bmp)|*.bmp";
			this.dlgSave.RestoreDirectory = true;
			this.dlgSave.Title = "Save as an image file";
			this.dlgSave.FileOk += new System.ComponentModel.CancelEventHandler(this.dlgSave_FileOk);
			// 
			// dlgPrint
			// 
			this.dlgPrint.Document = this.prdDoc;
			this.dlgPrint.UseEXDialog = true;
			// 
			// tmrCollect
			// 
			this.tmrCollect.Enabled = true;
			this.tmrCollect.Interval = 300;
			this.tmrCollect.Tick += new System.EventHandler(this.tmrCollect_Tick);
			// 
			// TFormMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(485, 78);
			this.Controls.Add(this.picPrint);
			this.Controls.Add(this.picSave);
			this.Controls.Add(this.picBrowse);
			this.Controls.Add(this.picNew);
			this.Controls.Add(this.picPen);
			this.Controls.Add(this.picMouse);
			this.Controls.Add(this.picFinish);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "TFormMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Canvas";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.TFormMain_Load);
			this.VisibleChanged += new System.EventHandler(this.TFormMain_VisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.picFinish)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picMouse)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picPen)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picNew)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picBrowse)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picSave)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picPrint)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public void FitScreenResolution()
		{
			// Returns early when nothing changed; on the first call ScreenWidth and ScreenHeight
			// are 0, so the resize always runs once.
			if(ScreenWidth == Module1.GetSystemMetrics(0) && ScreenHeight == Module1.GetSystemMetrics(1))
				return;
			
			ScreenWidth = Module1.GetSystemMetrics(0);
			ScreenHeight = Module1.GetSystemMetrics(1);

			// For example, at 1920x1080 WidthRate is 1.5 and HeightRate 1.35, so PicHeight is
			// (int)105.3 = 105 and the mouse icon is (int)82.5 = 82 wide.
			double WidthRate = (double)ScreenWidth / 1280;
			double HeightRate = (double)ScreenHeight / 800;		

			int PicHeight = (int)(78 * HeightRate); // All controls on the top bar are with the same height
			// The image for resizing resolution scale
			MouseImageOff = new Bitmap((int)(55 * WidthRate), PicHeight);
			MouseImageOn = new Bitmap((int)(55 * WidthRate), PicHeight);
			PenImageOff = new Bitmap((int)(68 * WidthRate), PicHeight);
			PenImageOn = new Bitmap((int)(68 * WidthRate), PicHeight);
			NewImageOff = new Bitmap((int)(70 * WidthRate), PicHeight);
			NewImageOn = new Bitmap((int)(70 * WidthRate), PicHeight);
			BrowseImageOff = new Bitmap((int)(70 * WidthRate), PicHeight);
			BrowseImageOn = new Bitmap((int)(70 * WidthRate), PicHeight);
			SaveImageOff = new Bitmap((int)(64 * WidthRate), PicHeight);
			SaveImageOn = new Bitmap((int)(64 * WidthRate), PicHeight);
			PrintImageOff = new Bitmap((int)(91 * WidthRate), PicHeight);
			PrintImageOn = new Bitmap((int)(91 * WidthRate), PicHeight);			

			// Resize all the controls on the top bar
			ChangePicSize(picFinish, (int)(67 * WidthRate), PicHeight);
			// The designer's InitialImage becomes the active icon and ErrorImage the inactive one;
			// picFinish has only the inactive form.
			ChangePicSize(picMouse, (int)(55 * WidthRate), PicHeight, MouseImageOn, MouseImageOff);
			ChangePicSize(picPen, (int)(68 * WidthRate), PicHeight, PenImageOn, PenImageOff);
			ChangePicSize(picNew, (int)(70 * WidthRate), PicHeight, NewImageOn, NewImageOff);
			ChangePicSize(picBrowse, (int)(70 * WidthRate), PicHeight, BrowseImageOn, BrowseImageOff);
			ChangePicSize(picSave, (int)(64 * WidthRate), PicHeight, SaveImageOn, SaveImageOff);
			ChangePicSize(picPrint, (int)(91 * WidthRate), PicHeight, PrintImageOn, PrintImageOff);

			// Relocate all the controls on the top bar
			picMouse.Left = picFinish.Right - 1;
			// Each button starts one pixel left of the previous one's right edge, so neighbouring
			// icons overlap by a pixel.
			picPen.Left = picMouse.Right - 1;
			picNew.Left = picPen.Right - 1;
			picBrowse.Left = picNew.Right - 1;
			picSave.Left = picBrowse.Right - 1;
			picPrint.Left = picSave.Right - 1;

			// Resize this form
			this.Width = picPrint.Right - 1;
			this.Height = picPrint.Bottom;

			// Page bitmaps are stretched to the new screen size without keeping the aspect ratio;
			// this only runs when a merged image already exists.
			if(CurImage != null)
			{
				// Resize CurImage
				Bitmap CurBitmap = new Bitmap(ScreenWidth, ScreenHeight);
				Graphics CurGraph = Graphics.FromImage(CurBitmap);
				Rectangle CurRec = new Rectangle(0, 0, ScreenWidth, ScreenHeight);
				CurGraph.DrawImage(CurImage, CurRec);
				CurGraph.Dispose();
				CurImage = CurBitmap;

				// Resize frmPaint.CurBackImage
				if(frmPaint.CurBackImage != null)
				{
					CurBitmap = new Bitmap(ScreenWidth, ScreenHeight);
					CurGraph = Graphics.FromImage(CurBitmap);
					Rectangle PaintRec = new Rectangle(0, 0, ScreenWidth, ScreenHeight);
					CurGraph.DrawImage(frmPaint.CurBackImage, PaintRec);
					CurGraph.Dispose();
					frmPaint.CurBackImage = CurBitmap;
					frmPaint.BackgroundImage = (Bitmap)CurBitmap.Clone();
				}

				// Resize all the images on every page
				for(int i=0; i<ImageList.Count; i++)
				{
					CurBitmap = new Bitmap(ScreenWidth, ScreenHeight);
					CurGraph = Graphics.FromImage(CurBitmap);
					Rectangle ImageRec = new Rectangle(0, 0, ScreenWidth, ScreenHeight);
					CurGraph.DrawImage((Bitmap)ImageList[i], ImageRec);
					CurGraph.Dispose();
					ImageList[i] = CurBitmap;

					// Assumes BackImageList holds at least as many entries as ImageList.
					if(BackImageList[i] != null)
					{
						CurBitmap = new Bitmap(ScreenWidth, ScreenHeight);
						CurGraph = Graphics.FromImage(CurBitmap);
						Rectangle BackImageRec = new Rectangle(0, 0, ScreenWidth, ScreenHeight);
						CurGraph.DrawImage((Bitmap)BackImageList[i], BackImageRec);
						CurGraph.Dispose();
						BackImageList[i] = CurBitmap;
					}
				}
			}
		}

		/// <summary>
		/// Mode 0 shows the toolbar and paint surfaces, 1 is mouse mode, 2 drawing tools, 3 new
		/// page, 4 browse, and 5 hides the toolbar; other values change no form but are still
		/// stored and passed to ChangePicLight.
		/// </summary>
		public void ChangeLayout(int Mode)
		{
			LayoutMode = Mode;
			
			switch(Mode)
			{
				// Widens to picPrint.Right, one pixel wider than FitScreenResolution sets, and
				// leaves the tool and palette forms as they were.
				case 0:
					this.Show();
					this.Width = picPrint.Right;
					frmPaint.Show();
					TFormPaint.frmPaintDc.Show();
					break;
				// frmPaintDc is refreshed before it is hidden, and every child form is hidden so
				// the desktop underneath can be used.
				case 1:
					frmAdvancedColorPalette.Hide();
					frmDefaultColorPalette.Hide();
					frmPenSize.Hide();
					frmEraserSize.Hide();
					frmTool.Hide();
					frmNewPage.Hide();
					frmBrowse.Hide();					
					TFormPaint.frmPaintDc.Refresh();
					frmPaint.Hide();
					TFormPaint.frmPaintDc.Hide();
					this.Width = picPen.Right; // Only show the color bar
					break;
				case 2:
					frmTool.Show();
					frmNewPage.Hide();
					frmBrowse.Hide();
					// The pen shows the pen size form and the eraser the eraser size form. Any
					// other mode hides both.
					switch(TFormMain.s_PenMode)
					{
						case TFormTool.PEN:
							frmPenSize.Show();
							frmEraserSize.Hide();
							break;
						case TFormTool.ERASER:
							frmPenSize.Hide();
							frmEraserSize.Show();
							break;
						default:
							frmPenSize.Hide();
							frmEraserSize.Hide();
							break;
					}
					break;
				case 3:
					frmTool.Hide();
					frmPenSize.Hide();
					frmEraserSize.Hide();
					frmNewPage.Show();
					frmBrowse.Hide();
					break;
				case 4:
					frmTool.Hide();
					frmPenSize.Hide();
					frmEraserSize.Hide();
					frmNewPage.Hide();
					frmBrowse.Show();
					break;
				// Used before a screen capture so the toolbar does not appear in it.
				case 5:
					this.Hide();
					break;
			}

			// Icons are relit after the forms change; modes 0 and 5 leave the icons as they are.
			ChangePicLight(Mode);
		}

		public void ChangePicLight(int Mode)
		{
			// Symbols on the top bar have two different status - active and inactive
			// The state of current symbol is active, and others is inactive
			switch(Mode)
			{
				case 1:
					picMouse.Image = MouseImageOn;
					picPen.Image = PenImageOff;
					picNew.Image = NewImageOff;
					picBrowse.Image = BrowseImageOff;
					break;
				case 2:
					picMouse.Image = MouseImageOff;
					picPen.Image = PenImageOn;
					picNew.Image = NewImageOff;
					picBrowse.Image = BrowseImageOff;
					// Only the drawing mode forwards the current pen mode so the tool form
					// highlights the matching tool.
					frmTool.ChangePicLight(TFormMain.s_PenMode);
					break;
				case 3:
					picMouse.Image = MouseImageOff;
					picPen.Image = PenImageOff;
					picNew.Image = NewImageOn;
					picBrowse.Image = BrowseImageOff;
					break;
				case 4:
					picMouse.Image = MouseImageOff;
					picPen.Image = PenImageOff;
					picNew.Image = NewImageOff;
					picBrowse.Image = BrowseImageOn;
					break;
			}
		}

		public int GetLayoutMode()
		{
			return LayoutMode;
		}

		/// <summary>
		/// Builds a bitmap at the primary screen size filled with (247,247,248), then draws the
		/// desktop capture over it 1:1 with the colour key set.
		/// </summary>
		public Bitmap CaptureScreen()
		{
			int CapWidth = Module1.GetSystemMetrics(0); //GetSystemMetrics(0) : The width of the screen of the primary display monitor, in pixels.
			int CapHeight = Module1.GetSystemMetrics(1); //GetSystemMetrics(1) : The height of the screen of the primary display monitor, in pixels.
			
			Bitmap CapScreen = new Bitmap(CapWidth, CapHeight);			
			SolidBrush WhiteBrush = new SolidBrush(Color.FromArgb(247, 247, 248));
			
			ImageAttributes imageattr = new ImageAttributes();
			Color key = Color.FromArgb(247, 247, 247);
			// Screenshot pixels of exactly (247,247,247) are skipped, leaving the fill colour
			// there, so the result holds no pixel of that exact value.
			imageattr.SetColorKey(key, key);

			Graphics ScreenGraph = Graphics.FromImage(CapScreen);
			ScreenGraph.FillRectangle(WhiteBrush, 0, 0, CapWidth, CapHeight);			

			Bitmap ScreenShot = CanvasTool.CaptureTool.GetDesktopWindowCaptureAsBitmap();
			Rectangle CapRect = new Rectangle(0, 0, CapWidth, CapHeight);
			ScreenGraph.DrawImage(ScreenShot, CapRect, 0, 0, CapWidth, CapHeight, GraphicsUnit.Pixel, imageattr);
			ScreenGraph.Dispose();
			ScreenShot.Dispose();
			WhiteBrush.Dispose();
			imageattr.Dispose();

			return CapScreen;
		}

		/// <summary>
		/// Used for picFinish, whose ErrorImage is drawn into a new bitmap at the target size and
		/// becomes its only image.
		/// </summary>
		public void ChangePicSize(System.Windows.Forms.PictureBox Pic, int DestWidth, int DestHeight)
		{
			Pic.Width = DestWidth;
			Pic.Height = DestHeight;

			Bitmap ScaleImage = new Bitmap(DestWidth, DestHeight);
			Graphics ScaleGraph = Graphics.FromImage(ScaleImage);
			Rectangle ScaleRect = new Rectangle(0, 0, DestWidth, DestHeight);
			ScaleGraph.DrawImage(Pic.ErrorImage, ScaleRect);
			ScaleGraph.Dispose();
			Pic.Image = ScaleImage;
		}

		/// <summary>
		/// ImageOn and ImageOff must be at least DestWidth by DestHeight; FitScreenResolution
		/// creates them at exactly that size.
		/// </summary>
		public void ChangePicSize(System.Windows.Forms.PictureBox Pic, int DestWidth, int DestHeight, Bitmap ImageOn, Bitmap ImageOff)
		{
			Pic.Width = DestWidth;
			Pic.Height = DestHeight;

			Graphics ScaleGraph;

			ScaleGraph = Graphics.FromImage(ImageOn);
			Rectangle ScaleRectOn = new Rectangle(0, 0, DestWidth, DestHeight);
			ScaleGraph.DrawImage(Pic.InitialImage, ScaleRectOn);
			ScaleGraph.Dispose();

			ScaleGraph = Graphics.FromImage(ImageOff);
			Rectangle ScaleRectOff = new Rectangle(0, 0, DestWidth, DestHeight);
			ScaleGraph.DrawImage(Pic.ErrorImage, ScaleRectOff);
			ScaleGraph.Dispose();

			// Every button starts inactive until ChangePicLight marks the active one.
			Pic.Image = ImageOff;
		}

		private void TFormMain_Load(object sender, System.EventArgs e)
		{
			ChangeLayout(0); //Default layout
			
		}

		private void TFormMain_VisibleChanged(object sender, System.EventArgs e)
		{
			// VisibleChanged also fires when ChangeLayout(5) hides and ChangeLayout(0) reshows the
			// form, and the early return in FitScreenResolution keeps those calls cheap.
			FitScreenResolution();
			
			if(!Module1.bt)
			{
				this.ChangeLayout(TFormTool.DRAW);
				frmTool.OpenDefaultColorPane();
				Module1.bt=true;
			}
		}
		
		private void picFinish_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Entering mouse mode leaves IsBlocked set, so New, Browse, Save and Print do nothing
		/// until picPen_Click leaves mouse mode.
		/// </summary>
		private void picMouse_Click(object sender, System.EventArgs e)
		{
			if(TFormPaint.frmPaintDc.IsBlocked)
				return;
			else
				TFormPaint.frmPaintDc.IsBlocked = true;

			// Palette visibility and the merged image are taken before ChangeLayout(1) hides the
			// forms, so picPen_Click can restore both.
			CurColorPaneVisible = frmDefaultColorPalette.Visible;
			CurImage = frmPaint.GetMergedImageNoSemiTransparent();
			ChangeLayout(1);
		}		

		private void picPen_Click(object sender, System.EventArgs e)
		{
			// Leaving mouse mode: the toolbar is hidden while the desktop is recaptured into
			// TransBackGround, the stored image is drawn back onto frmPaintDc, and the block is
			// lifted before falling through to the drawing layout.
			if(GetLayoutMode() == 1)
			{
				// If current mode is mouse, then change to pen directly
				ChangeLayout(5);  // Hide this form, so as to avoid capturing itself
			
				TransBackGround = CaptureScreen(); // Capture the screen
						
				// Restore layout
				ChangeLayout(0);
			
				// Draw merged image on the background TFormPaint.frmPaintDc					
				TFormPaint.frmPaintDc.DrawImageOnPaint(CurImage);

				if(CurColorPaneVisible)
					frmTool.OpenDefaultColorPane();

				// Restore BlockFlag					
				TFormPaint.frmPaintDc.IsBlocked = false;
			}
			else if (TFormPaint.frmPaintDc.IsBlocked)
			{
				return;
			}

			// Also reached when no mode is blocked and the layout is already something other than
			// mouse mode.
			ChangeLayout(TFormTool.DRAW);
		}

		private void picNew_Click(object sender, System.EventArgs e)
		{
			if(TFormPaint.frmPaintDc.IsBlocked)
				return;
			
			ChangeLayout(3);
		}

		private void picBrowse_Click(object sender, System.EventArgs e)
		{
			if(TFormPaint.frmPaintDc.IsBlocked)
				return;
			
			ChangeLayout(4);
		}

		private void picSave_Click(object sender, System.EventArgs e)
		{
			if(TFormPaint.frmPaintDc.IsBlocked)
				return;
			
			TFormPaint.frmPaintDc.IsBlocked = true;

			picSave.Image = SaveImageOn;
			
			CurImage = frmPaint.GetMergedImage();

			// The dialog is modal, and the actual write happens in dlgSave_FileOk while it is
			// open.
			dlgSave.ShowDialog();

			picSave.Image = SaveImageOff;
			
			TFormPaint.frmPaintDc.IsBlocked = false;
		}

		private void picPrint_Click(object sender, System.EventArgs e)
		{
			if(TFormPaint.frmPaintDc.IsBlocked)
				return;
			
			TFormPaint.frmPaintDc.IsBlocked = true;

			picPrint.Image = PrintImageOn;
			
			CurImage = frmPaint.GetMergedImage();
			
			// The finally restores the icon and clears IsBlocked whether the dialog is cancelled
			// or printing throws.
			try
			{
				if (DialogResult.OK==dlgPrint.ShowDialog())
				{
					prdDoc.Print();
				}
			}
			finally
			{
				picPrint.Image = PrintImageOff;
			
				TFormPaint.frmPaintDc.IsBlocked = false;
			}
		}

		private void prdDoc_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			Bitmap PrintBitmap = null;

			// Mono's printer Graphics reports an empty visible clip; Windows reports the page.
			RectangleF PageRect = e.Graphics.VisibleClipBounds.IsEmpty ? (RectangleF)e.PageBounds : e.Graphics.VisibleClipBounds;
			
			// A landscape page takes the image as it is; both branches stretch it to fill the page
			// without keeping its aspect ratio.
			if(e.PageSettings.Landscape)
			{
				e.Graphics.DrawImage(CurImage, PageRect);
			}
			else
			{
				// The clone is rotated 90 degrees clockwise so CurImage stays unrotated; a
				// 1280x800 image becomes 800x1280 to suit a tall page.
				PrintBitmap = (Bitmap)CurImage.Clone();
				PrintBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);

				e.Graphics.DrawImage(PrintBitmap, PageRect);
				PrintBitmap.Dispose();
			}
		}

		private void dlgSave_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				// FilterIndex is 1-based, so 1 matches the JPEG entry of the filter string and any
				// other index saves as BMP.
				if(dlgSave.FilterIndex == 1)
					CurImage.Save(dlgSave.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
				else
					CurImage.Save(dlgSave.FileName, System.Drawing.Imaging.ImageFormat.Bmp);

				// Clearing the name makes the next save start without the previous file name.
				dlgSave.FileName = "";
			}
			catch(Exception)
			{
				// Any exception from Save lands here, not only permission failures.
				MessageBox.Show("You don't have the permission writing this file.\n\nPlease choose another location!",
					"Warning!", MessageBoxButtons.OK);
				// The dialog stays open so that another location can be chosen.
				e.Cancel = true;
			}
		}

		private void tmrCollect_Tick(object sender, System.EventArgs e)
		{  
			// Runs every 300 ms; the second Collect reclaims objects released by the finalizers
			// that ran in between.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();				
			// The flag is cleared after bringing frmPaintDc forward so it is raised only once per
			// deactivation.
			if (TFormPaint.frmPaintDc.IsDeactive)
			{
				TFormPaint.frmPaintDc.BringToFront();
				TFormPaint.frmPaintDc.IsDeactive = false;
			}
		}
	}
}
