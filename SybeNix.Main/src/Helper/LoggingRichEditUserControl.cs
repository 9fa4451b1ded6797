/*
 * Wraps a single LoggingRichEditControl, docked to fill, inside a user control with one pixel of
 * padding, so the wrapper's background shows as a thin frame around the log. That background
 * follows the skin's control border color: it is applied at construction, again when the handle is
 * created, and whenever the theme changes. Outside design mode the theme subscription is removed
 * when the control is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using SybeNix.Main.Helper.Base;

namespace SybeNix.Main.Helper
{
    public class LoggingRichEditUserControl : ExtendedUserControlBase
    {
        private IContainer components;

        public LoggingRichEditUserControl()
        {
            InitializeComponent();

            if (DesignModeHelper.IsDesignMode)
            {
                return;// do not do the following
            }// if

            GarravioSkinHelper.ThemeChanged += ThemeChanged;
            Disposed += (_, _) => GarravioSkinHelper.ThemeChanged -= ThemeChanged;
            // Reapplies the color once a handle exists, because a call from another thread before
            // that point would be dropped.
            this.HandleCreated += (_, _) => ApplyTheme();
            ApplyTheme();
        }// LoggingRichEditUserControl

        #region Properties

        /// <summary>
        /// The inner log view, created in InitializeComponent; callers log through it.
        /// </summary>
        public LoggingRichEditControl LoggingControl { get; private set; }

        #endregion
    

        #region Dispose
    
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }// if

            base.Dispose(disposing);
        }// Dispose

        #endregion

        #region Component Designer generated code
    
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            LoggingControl = new SybeNix.Main.Helper.LoggingRichEditControl();
            SuspendLayout();

            LoggingControl.BackColor = System.Drawing.SystemColors.Window;
            LoggingControl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            LoggingControl.Dock = System.Windows.Forms.DockStyle.Fill;
            LoggingControl.ErrorCount = 0;
            LoggingControl.Location = new System.Drawing.Point(1, 1);
            LoggingControl.MinimumLogLevel = SybeNix.Runtime.Code.Sys.Logging.LogLevel.Info;
            LoggingControl.Name = "LoggingControl";
            LoggingControl.ReadOnly = true;
            LoggingControl.Size = new System.Drawing.Size(148, 148);
            LoggingControl.TabIndex = 0;
            LoggingControl.Text = "";
            LoggingControl.WarningCount = 0;

            Appearance.BackColor = System.Drawing.SystemColors.ControlDark;
            Appearance.Options.UseBackColor = true;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            Controls.Add(LoggingControl);
            Name = "LoggingRichEditUserControl";
            Padding = new Padding(1);

            ResumeLayout(false);

        }// InitializeComponent

        #endregion Component Designer generated code
    
    
        private void ApplyTheme()
        {
            if (this.IsDisposed
                || this.Disposing)
            {
                return;// do not do the following
            }// if

            // Calls from other threads are marshalled to the UI thread with BeginInvoke, and are
            // dropped if no handle exists yet.
            if (this.InvokeRequired)
            {
                if (this.IsHandleCreated)
                {
                    this.BeginInvoke(new Action(this.ApplyTheme));
                }// if

                return;// do not do the following
            }// if

            this.BackColor = GarravioSkinHelper.ControlBorderColor;
        }// ApplyTheme

        private void ThemeChanged(object sender, System.EventArgs args)
        {
            ApplyTheme();
        }// ThemeChanged
    }// class LoggingRichEditUserControl
}// SybeNix.Main.Helper
