namespace Mobilus
{
	using System.Drawing;
	using System.Windows.Forms;

	//Shown while Mobilus loads its config, media and skins
	public class Splash : System.Windows.Forms.Form
	{
		public Label VersionLabel;

		public Splash()
		{
			InitializeComponent();
		}

		//Mobilus runs no Windows Forms message loop: paint now, and let the window go when disposed
		public new void Update()
		{
			System.Windows.Forms.Application.DoEvents();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing) //not from the finalizer, which runs after Die's exit has closed the display
				System.Windows.Forms.Application.DoEvents();
		}

		private void InitializeComponent()
		{
			Label TitleLabel = new Label();
			this.VersionLabel = new Label();
			TitleLabel.Font = new Font(FontFamily.GenericSansSerif, 24);
			TitleLabel.Location = new Point(10, 20);
			TitleLabel.Size = new Size(380, 40);
			TitleLabel.Text = "Mobilus";
			this.VersionLabel.Location = new Point(10, 80);
			this.VersionLabel.Size = new Size(380, 20);
			this.ClientSize = new Size(400, 120);
			this.Controls.Add(TitleLabel);
			this.Controls.Add(this.VersionLabel);
			this.FormBorderStyle = FormBorderStyle.None;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ShowInTaskbar = false;
			this.Text = "Mobilus";
		}
	}
}
