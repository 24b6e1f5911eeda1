/*
 * A tool window that shows one application and gesture and lets the user drag a knob along a bar
 * to set that gesture's sensitivity from 0 to 100. SetAdustParam loads the application name and
 * gesture label from the main form and places the knob to match. MouseDown, MouseMove and MouseUp
 * drive the drag, and each knob Move during a drag writes the new value into the main form's
 * SensitiveList and marks it modified. A user close hides the form instead of closing it, so it
 * keeps its state for the next Show.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace RenriRix
{
    public class TFormAdjust : Form
    {
        private System.Windows.Forms.Label lblApp;
        private System.Windows.Forms.Label lblGesture;
        private System.Windows.Forms.PictureBox picAdjustBar;
        private System.Windows.Forms.TextBox txtApp;
        private System.Windows.Forms.TextBox txtGesture;
        private TFormMain frmMain;
        private System.Windows.Forms.Button btnPoint;
        private System.Windows.Forms.Label lblPlus;
        private System.Windows.Forms.Label lblMinus;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Index into the main form's AppList and SensitiveList; -1 means nothing is loaded yet.
        /// </summary>
        private int CurApp;
        private int CurGestureType;
        private int CurSensitivity;

        /// <summary>
        /// True only between MouseDown and MouseUp on the knob; it gates both moving the knob and
        /// saving.
        /// </summary>
        private bool IsDragAdjustPoint;
        /// <summary>
        /// X of the press, measured inside the knob; MouseMove uses it as the grab offset.
        /// </summary>
        private int DragDownX;

        public delegate void SetAdustParamCallBack(int AppIdx, int  GestureType, int Sensitivity);
        
        /// <summary>
        /// Sensitivity 50 matches the knob's starting Left of 218 (77 + 282 * 50 / 100).
        /// </summary>
        public TFormAdjust(TFormMain MainThis)
        {
            InitializeComponent();

            frmMain = MainThis;
            CurApp = -1;
            CurGestureType = 0;
            CurSensitivity = 50;

            IsDragAdjustPoint = false;

            DragDownX = btnPoint.Left;
        }

        /// <summary>
        /// Leaves frmMain null, so btnPoint_Move never writes a sensitivity back.
        /// </summary>
        public TFormAdjust()
        {
            InitializeComponent();
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }

        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TFormAdjust));
            this.lblApp = new System.Windows.Forms.Label();
            this.lblGesture = new System.Windows.Forms.Label();
            this.picAdjustBar = new System.Windows.Forms.PictureBox();
            this.txtApp = new System.Windows.Forms.TextBox();
            this.txtGesture = new System.Windows.Forms.TextBox();
            this.btnPoint = new System.Windows.Forms.Button();
            this.lblPlus = new System.Windows.Forms.Label();
            this.lblMinus = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picAdjustBar)).BeginInit();
            this.SuspendLayout();
            // 
            // lblApp
            // 
            this.lblApp.AutoSize = true;
            this.lblApp.BackColor = System.Drawing.SystemColors.Control;
            this.lblApp.Font = new System.Drawing.Font("Cooper Black", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblApp.Location = new System.Drawing.Point(12, 9);
            this.lblApp.Name = "lblApp";
            this.lblApp.Size = new System.Drawing.Size(79, 14);
            this.lblApp.TabIndex = 0;
            this.lblApp.Text = "Application";
            // 
            // lblGesture
            // 
            this.lblGesture.AutoSize = true;
            this.lblGesture.BackColor = System.Drawing.SystemColors.Control;
            this.lblGesture.Font = new System.Drawing.Font("Cooper Black", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblGesture.Location = new System.Drawing.Point(299, 9);
            this.lblGesture.Name = "lblGesture";
            this.lblGesture.Size = new System.Drawing.Size(55, 14);
            this.lblGesture.TabIndex = 2;
            this.lblGesture.Text = "Gesture";
            // 
            // picAdjustBar
            // 
            this.picAdjustBar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.picAdjustBar.Image = ((System.Drawing.Image)(resources.GetObject("picAdjustBar.Image")));
            this.picAdjustBar.Location = new System.Drawing.Point(77, 47);
            this.picAdjustBar.Name = "picAdjustBar";
            this.picAdjustBar.Size = new System.Drawing.Size(321, 13);
            this.picAdjustBar.TabIndex = 3;
            this.picAdjustBar.TabStop = false;
            // 
            // txtApp
            // 
            this.txtApp.Enabled = false;
            this.txtApp.Location = new System.Drawing.Point(97, 6);
            this.txtApp.Name = "txtApp";
            this.txtApp.Size = new System.Drawing.Size(196, 22);
            this.txtApp.TabIndex = 6;
            // 
            // txtGesture
            // 
            this.txtGesture.Enabled = false;
            this.txtGesture.Location = new System.Drawing.Point(360, 6);
            this.txtGesture.Name = "txtGesture";
            this.txtGesture.Size = new System.Drawing.Size(102, 22);
            this.txtGesture.TabIndex = 7;
            // 
            // btnPoint
            // 
            this.btnPoint.Location = new System.Drawing.Point(218, 34);
            this.btnPoint.Name = "btnPoint";
            this.btnPoint.Size = new System.Drawing.Size(39, 39);
            this.btnPoint.TabIndex = 8;
            this.btnPoint.UseVisualStyleBackColor = true;
            this.btnPoint.MouseMove += new MouseEventHandler(btnPoint_MouseMove);
            this.btnPoint.Move += new EventHandler(btnPoint_Move);
            this.btnPoint.MouseDown += new MouseEventHandler(btnPoint_MouseDown);
            this.btnPoint.MouseUp += new MouseEventHandler(btnPoint_MouseUp);
            // 
            // lblPlus
            // 
            this.lblPlus.AutoSize = true;
            this.lblPlus.Font = new System.Drawing.Font("Cooper Black", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPlus.Location = new System.Drawing.Point(404, 36);
            this.lblPlus.Name = "lblPlus";
            this.lblPlus.Size = new System.Drawing.Size(70, 27);
            this.lblPlus.TabIndex = 9;
            this.lblPlus.Text = "High";
            // 
            // lblMinus
            // 
            this.lblMinus.AutoSize = true;
            this.lblMinus.Font = new System.Drawing.Font("Cooper Black", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMinus.Location = new System.Drawing.Point(6, 36);
            this.lblMinus.Name = "lblMinus";
            this.lblMinus.Size = new System.Drawing.Size(65, 27);
            this.lblMinus.TabIndex = 10;
            this.lblMinus.Text = "Low";
            // 
            // TFormAdjust
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(474, 82);
            this.Controls.Add(this.lblMinus);
            this.Controls.Add(this.lblPlus);
            this.Controls.Add(this.btnPoint);
            this.Controls.Add(this.txtGesture);
            this.Controls.Add(this.txtApp);
            this.Controls.Add(this.picAdjustBar);
            this.Controls.Add(this.lblGesture);
            this.Controls.Add(this.lblApp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TFormAdjust";
            this.ShowInTaskbar = false;
            this.Text = "Adjust Gesture Sensitivity";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TFormAdjust_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.picAdjustBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Called from another thread, it re-runs itself on the UI thread through Invoke with the
        /// same arguments. The knob moves only when its current position does not already map to
        /// the value, because truncation lets several positions map to one value.
        /// </summary>
        public void SetAdustParam(int AppIdx, int GestureType, int Sensitivity)
        {
            SetAdustParamCallBack callback = new SetAdustParamCallBack(SetAdustParam);

            if (this.InvokeRequired)
            {
                this.Invoke(callback, new object[] { AppIdx, GestureType, Sensitivity });
            }
            else
            {
                // AppIdx must be a valid index into AppList.
                txtApp.Text = (string)frmMain.AppList[AppIdx];
                txtGesture.Text = frmMain.GestureTypeToString(GestureType);

                CurApp = AppIdx;
                CurGestureType = GestureType;
                CurSensitivity = Sensitivity;

                // Adjust Adjust Button Position When curser moves 
                if (CurSensitivity != ((btnPoint.Left - picAdjustBar.Left) * 100) / (picAdjustBar.Width - btnPoint.Width))
                {
                    // Knob travel is bar width minus knob width: 321 - 39 = 282, so 50 gives Left
                    // = 77 + 141 = 218. Setting Left raises Move, which stores only a drag, so the
                    // shown value stays as stored.
                    btnPoint.Left = picAdjustBar.Left + ((picAdjustBar.Width - btnPoint.Width) * CurSensitivity / 100);
                }
            }
        }
        
        private void TFormAdjust_FormClosing(object sender, FormClosingEventArgs e)
        {
            //ユーザーが[閉じる]ボタンをクリックするなど、UIでフォームを閉じようとしていることが閉じる原因の場合
            if (CloseReason.UserClosing == e.CloseReason)
            {
                //閉じないようにする
                this.Hide();
                e.Cancel = true;
            }
        }  

        /// <summary>
        /// e.X is relative to the knob, so it records where inside the knob it was grabbed.
        /// </summary>
        private void btnPoint_MouseDown(object sender, MouseEventArgs e)
        {
            IsDragAdjustPoint = true;
            DragDownX = e.X;
        }

        private void btnPoint_MouseMove(object sender, MouseEventArgs e)
        {
            int moveValue;

            // Drag Adjust Point only IsDragMode is TRUE
            if (IsDragAdjustPoint)
            {
                // MoveValue is Move volume from last position to current position
                moveValue = e.X - DragDownX;

                // Over Right end ?
                if(btnPoint.Left + moveValue > (picAdjustBar.Right - btnPoint.Width))    
                {
                    // Right end is 398 - 39 = 359, so the knob never passes the bar's end.
                    btnPoint.Left = picAdjustBar.Right - btnPoint.Width;
                }
                else if (btnPoint.Left + moveValue < picAdjustBar.Left)    // Over Left end ?
                {
                    // Left end is the bar's Left, 77.
                    btnPoint.Left = picAdjustBar.Left;
                }
                else
                {
                    // Each change of Left raises Move, which saves the new sensitivity.
                    btnPoint.Left = btnPoint.Left + moveValue;
                }

            }
        }

        /// <summary>
        /// After release, moves made by SetAdustParam are not saved.
        /// </summary>
        private void btnPoint_MouseUp(object sender, MouseEventArgs e)
        {
            IsDragAdjustPoint = false;
        }

        private void btnPoint_Move(object sender, EventArgs e)
        {
            // save sensitivity
            if (-1 != CurApp && frmMain != null && IsDragAdjustPoint)
            {
                // CurApp is -1 until SetAdustParam runs, so moves before that are not saved, nor
                // are the moves SetAdustParam makes.
                // Division truncates: Left 218 gives 141 * 100 / 282 = 50, and the range is 0 to
                // 100.
                CurSensitivity = ((btnPoint.Left - picAdjustBar.Left) * 100) / (picAdjustBar.Width - btnPoint.Width);

                ((string[])frmMain.SensitiveList[CurApp])[CurGestureType - 1] = CurSensitivity.ToString();

                // The value is stored in the slot at CurGestureType - 1, so gesture types count
                // from 1.
                frmMain.CurSensitivity = CurSensitivity;
                frmMain.IsModified = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    // Runs in finally so the form is disposed even if disposing the components
                    // throws.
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
