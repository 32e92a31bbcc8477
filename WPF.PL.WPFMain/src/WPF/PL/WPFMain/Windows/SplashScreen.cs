/*
 * The start-up splash: a borderless Windows Forms form centred on the screen with the product
 * name and version, run on its own STA thread by App while the main window is built. It closes
 * itself DisplayTime milliseconds after it is shown; App closes it earlier on Alt+click.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace WPF.PL.WPFMain.Windows
{
    public class SplashScreen : Form
    {
        private Timer closetimer;

        /// <summary>
        /// How long the splash stays open, in milliseconds.
        /// </summary>
        public int DisplayTime { get; set; }

        /// <summary>
        /// Lays out the form and starts the close timer; call it before the form is run.
        /// </summary>
        public void InitializeForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.White;
            Size = new Size(420, 220);

            Label title = new Label
            {
                Text = Application.ProductName,
                Font = new Font(FontFamily.GenericSansSerif, 20f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Fill
            };
            Label version = new Label
            {
                Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version,
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Bottom,
                Height = 40
            };
            // A click anywhere on the splash counts as a click on the form.
            title.Click += (s, e) => OnClick(e);
            version.Click += (s, e) => OnClick(e);
            Controls.Add(title);
            Controls.Add(version);

            closetimer = new Timer { Interval = Math.Max(1, DisplayTime) };
            closetimer.Tick += (s, e) =>
            {
                closetimer.Stop();
                Close();
            };
            Shown += (s, e) => closetimer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && closetimer != null)
            {
                closetimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
