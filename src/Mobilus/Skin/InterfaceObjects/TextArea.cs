/*
 * Draws one line of text at Anchor, caching the rendered text in a surface that is rebuilt only
 * after SetText marks it changed. IntegrityCheck must run before Render: it loads the font from
 * the parent screen's skin, caches the colours Render uses and supplies placeholder text. In debug
 * mode only a red dot at Anchor is drawn.
 */
using System;
using System.Drawing;
using SdlDotNet;
using Mobilus.Helper;
using System.Xml.Serialization;
using Font = SdlDotNet.Font;

namespace Mobilus.Skin.InterfaceObjects
{
	public class TextArea : InterfaceObject, IDisposable
	{
		#region Public Members

		[XmlAttribute("Name")]
		public string Name;

		/// <summary>
		/// Set through SetText; Render shows "[Name]" when it is empty.
		/// </summary>
		private string Text;

		[XmlAttribute("FontSize")]
		public string FontSize;

		[XmlAttribute("FontName")]
		public string FontName;
		
		public MColor ForeColor; 

		public MColor BackColor;
		#endregion
		
		#region Private Members
		
		private Font Fnt;

		private Surface TextSurface;

		/// <summary>
		/// Cached from ForeColor by IntegrityCheck; Render uses this copy, not ForeColor.
		/// </summary>
		private Color foreColor;

		private Color backColor;

		public MPoint Anchor;

		[XmlAttribute("Bold")]
		public bool Bold = false;

		[XmlAttribute("Italic")]
		public bool Italic = false;

		[XmlAttribute("Underline")]
		public bool Underline = false;

		public SkinScreen ParentScreen;

		/// <summary>
		/// Starts true so the first Render builds the text surface.
		/// </summary>
		private bool HasChanged = true;
		#endregion
	
		#region Constructors
		public TextArea()
		{
			this.Bold = false;
			this.Underline = false;
			this.Italic = false;
		}

		/// <summary>
		/// Fills a screen-wide placeholder with black; foreColor stays unset until IntegrityCheck
		/// runs.
		/// </summary>
		public TextArea(string Name, Point Anchor)
		{
			this.Name = Name;
			this.Text = "TextArea: " + Name;
			this.Anchor = new MPoint(Anchor);

			Fnt = new Font(SkinManager.Current.GetAssetPath("Danley.ttf"), 24); //no ParentScreen yet: the active skin's
			TextSurface = new Surface(Video.Screen.Width, 50);
			BackColor = new MColor(Color.Black);
			ForeColor = new MColor(Color.Yellow);
			TextSurface.Fill(BackColor.GetColor());
		}
		#endregion
		#region Overrides
		public override bool Render(Surface Screen, Surface BackgroundOn, bool Debug)
		{
			if(Debug)
			{
				Screen.DrawFilledCircle(new Circle((short)Anchor.X, (short)Anchor.Y, 5), Color.Red);
			}
			else
			{
				if(Text == "")
				{
					this.Text = "[" + Name + "]";
				}
				if(this.HasChanged)
				{
					if(TextSurface != null)
					{
						TextSurface.Dispose();
					}
					// The surface is replaced on every change, so the old one, including the blank
					// placeholder, is released first.
					TextSurface = Fnt.Render(this.Text, true, this.foreColor);
					this.HasChanged = false;
				}
				Screen.Blit(TextSurface, this.Anchor.GetPoint());
			}
			return true;
		}

		public override void OnShow()
		{
		}

		public override void OnHide()
		{
		}

		public void SetText(string Text)
		{
			this.Text = Text;
			this.HasChanged = true;
		}

		public override bool IntegrityCheck()
		{
			// Colours are cached only when the font is loaded in this branch.
			if(this.Fnt == null || this.TextSurface == null)
			{
				try
				{
					this.Fnt = new Font(SkinManager.Current.GetAssetPath(this.ParentScreen.ParentSkin.Name, this.FontName),int.Parse(this.FontSize));
				}
				catch(Exception ex)
				{
					MobilusApp.Die(ex.Message);
				}
				this.foreColor = this.ForeColor.GetColor();
				this.backColor = this.BackColor.GetColor();
			}
			if(this.TextSurface != null)
			{
				this.TextSurface.Dispose();
			}
			// A blank placeholder one row tall and screen-wide; Render replaces it while
			// HasChanged is set.
			this.TextSurface = new Surface(Video.Screen.Width, int.Parse(this.FontSize)+2);
			this.TextSurface.Fill(this.BackColor.GetColor());
			if(this.Text == null)
			{
				this.Text = "[" + Name + "]";
			}
			if(this.Anchor.Equals(null))
			{
				Anchor = new MPoint(0,0);
			}
			return true;
		}

		public override object GetFieldValue(string FieldName)
		{
			return null;
		}

		public override bool OnClick(MouseButtonEventArgs e)
		{
			return false;
		}

		public override bool OnMouseMove(MouseMotionEventArgs e)
		{
			return false;
		}

		public override bool SetFieldValue(string FieldName, object Value)
		{
			return false;
		}

		public override bool Update()
		{
			return false;
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Releases both the text surface and the font.
		/// </summary>
		public void Dispose()
		{
			this.TextSurface.Dispose();
			this.Fnt.Dispose();
		}

		#endregion
	}
}
