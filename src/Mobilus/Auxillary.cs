/*
 * Borderless, disabled window kept off the taskbar, with no controls of its own. Its caller places
 * and sizes it through SetParameters, and disposal releases the component container only when one
 * exists.
 */
namespace Mobilus
{
	using System.Drawing;
	using System.Windows.Forms;
	using System.Management;
	using Mobilus.Skin;
	
	using Microsoft.Win32;

	public class Auxillary : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		
		#region constuctor & destructor
		public Auxillary()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Copies the four values straight onto the form bounds, so x and y are screen coordinates
		/// and width and height are in pixels.
		/// </summary>
		public void SetParameters(int x, int y, int width, int height)
		{
			Win32.Rect Desktop = new Win32.Rect();
			Win32.GetClientRect(Win32.GetDesktopWindow(), ref Desktop);

			this.Left = x;
			this.Top = y;
			this.Width = width;
			this.Height = height;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		private void InitializeComponent()
		{
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.ControlBox = false;
			this.Enabled = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Location = new System.Drawing.Point(300, 300);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Auxillary";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Auxillary";
		}
	}
}
