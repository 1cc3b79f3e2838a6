/*
 * Shows an external program inside the skin by hosting its main window in a WinForms PictureBox
 * laid over the application window. OnShow starts ApplicationFile, waits until it is idle, and
 * makes its main window a child of the PictureBox sized Width by Height. OnHide asks the program
 * to close and drops the process. Render keeps the PictureBox's position and size in step with the
 * fields and periodically refreshes, raises and focuses it. OnShow adds the click handler that
 * OnHide removes, so the two calls pair up.
 */
using System;
using SdlDotNet;
using System.Drawing;
using System.Diagnostics;
using Mobilus.Helper;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace Mobilus.Skin.InterfaceObjects
{
	public class EmbeddedWindow : InterfaceObject , IDisposable
	{
        [XmlAttributeAttribute("Name")]
        public string Name;

        public MPoint Location;
        
        [XmlAttributeAttribute("Width")]
        public int Width = 30;

        [XmlAttributeAttribute("Height")]
        public int Height = 100;

        [XmlElementAttribute("ApplicationFile")]
        public string ApplicationFile; //File to execute


        private IntPtr ApplicationHandle;
        private Surface tmp;
        private ProcessStartInfo startinfo;
        private Process p;
        
        //Winform control to display

        PictureBox pb = new PictureBox();
        /// <summary>
        /// Counts frames since the last refresh; see Render.
        /// </summary>
        int refreshes = 0;
        
        /// <summary>
        /// XmlSerializer calls this constructor. Its values replace the field initializers, and any
        /// attributes in the skin file then replace these. Only this constructor adds the
        /// PictureBox to the application's controls.
        /// </summary>
        public EmbeddedWindow(){
            this.Name = "Embed1";
            this.Location = new MPoint(10,10);
            this.Width = 400;
            this.Height = 350;

            this.pb.BackColor = Color.Red;
            MobilusApp.Current.Controls.Add(this.pb);
           
	    }

        public EmbeddedWindow(string Name, MPoint Location, int Width, int Height)
        {
            this.Name = Name;
            this.Location = Location;
            this.Width = Width;
            this.Height = Height;
        }

        public override bool Update()
        {
            return false;
        }

        public override object GetFieldValue(string FieldName)
        {
            return null;
        }

        public override bool Render(Surface Screen, Surface BackgroundOn, bool Debug)
        {
            //Render Our DIV for debug
            Point Loc = this.Location.GetPoint();

            if (Debug)
                Screen.DrawBox(new Box(Loc, new Point(Loc.X + this.Width, Loc.Y + this.Height)), Color.Green);

            //We need to pump another event into this window every so often
            refreshes++;
            // The counter resets after passing 30, so the refresh, raise and focus happen once
            // every 31 calls.
            if (refreshes > 30) {
                refreshes = 0;
                this.pb.Refresh();
                this.pb.BringToFront();
                if (!this.pb.Focused)
                    this.pb.Focus();
            }
            
            // Changes to Location, Width or Height move and resize the PictureBox on the next
            // frame. The embedded window itself is sized only in OnShow.
            this.pb.Location = this.Location.GetPoint();
            this.pb.Width = Width;
            this.pb.Height = Height;
            
            return true;
        }

        public override bool SetFieldValue(string FieldName, object Value)
        {
            return true;
        }

        public override bool OnClick(MouseButtonEventArgs e)
        {
            return false;
        }

        public override bool OnMouseMove(MouseMotionEventArgs e)
        {
            return false;
        }

        public override void OnHide()
        {
            pb.Click -= new EventHandler(pb_Click); //OnShow adds it again
            if (p != null) { //no program was started
                if (!p.HasExited) //a program that ended by itself has no window to close: Mono throws
                    p.CloseMainWindow();
                // CloseMainWindow only asks the program to close. Close then releases this Process
                // object without waiting for the program or ending it.
                p.Close();
                p = null;
            }

            //this.pb = null; //the next OnShow uses it again

            ApplicationHandle = IntPtr.Zero;
            startinfo = null;

            Log.Verbose("Cleaning Up Embedded Window");

        }

        public override void OnShow()
        {
            // With no ApplicationFile nothing starts and no click handler is added.
            if (ApplicationFile != null && ApplicationFile != "") {
                
                pb.Click += new EventHandler(pb_Click);
                
                // The PictureBox first gets the application window as its parent; later the
                // program's main window gets the PictureBox as its parent.
                Win32.SetParent(pb.Handle,new IntPtr(MobilusApp.winInfo.window));
                startinfo = new ProcessStartInfo(ApplicationFile);

                startinfo.WindowStyle = ProcessWindowStyle.Minimized;
                startinfo.UseShellExecute = true;

                p = Process.Start(startinfo);

                p.Exited += new EventHandler(p_Exited);
                // A program that ended at once leaves ApplicationHandle unset and nothing
                // embedded.
                if (p.HasExited)  {
                    Log.Verbose("[EMBED] Process Has Exited Already");
                    return;
                }

                p.WaitForInputIdle(); //its main window exists once it waits for input
                ApplicationHandle = p.MainWindowHandle;

                Win32.SetParent(p.MainWindowHandle,pb.Handle);
                // Places the embedded window at the PictureBox's top-left corner, Width by Height
                // pixels.
                Win32.SetWindowPos(ApplicationHandle, IntPtr.Zero,0,0,Width,Height, 0);

                Win32.WindowStyles style;

                style = Win32.GetWindowLong(ApplicationHandle, 0);

                // The style just read is replaced rather than combined, so the window keeps only
                // the visible and child flags.
                style = Win32.WindowStyles.WS_VISIBLE | Win32.WindowStyles.WS_CHILD;
                
                Win32.SetWindowLong(ApplicationHandle, -16, (int)style);

            }

        }

        public override bool IntegrityCheck() {
            if (Location.Equals(null))
                Location = new MPoint(0,0);

            // A missing ApplicationFile is only logged. The check still passes, and OnShow then
            // does nothing.
            if (ApplicationFile == null || ApplicationFile == "") {
                Log.Verbose("EmbeddedWindow Failed");
            }

            return true;
        }

        public void Dispose() {
            if (this.tmp != null)
                this.tmp.Dispose();
        }

        private void p_Disposed(object sender, System.EventArgs e) {
            Log.Verbose("Widow Exited");
        }

        private void p_Exited(object sender, System.EventArgs e) {
            Log.Verbose("Process Exited");
        }

        private void pb_Click(object sender, System.EventArgs e) {
            Log.Verbose("[PICTUREBOX] PB Clicked");
        }

	}
}
