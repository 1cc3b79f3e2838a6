/*
 * Marks a point on screen without drawing any image: Render does nothing outside debug mode, and
 * in debug mode paints a red dot of radius 5 at Anchor. Every other override returns a fixed
 * result, so it never handles input, never reports a field value and never fails its integrity
 * check.
 */
using System;
using Mobilus.Skin;
using Mobilus.Helper;
using Mobilus.Skin.InterfaceObjects;
using System.Drawing;
using SdlDotNet;

namespace Mobilus.Skin.InterfaceObjects
{
	public class StaticImage : InterfaceObject, IDisposable
	{
		#region Public Members
		public string Name;
		
		public string ImageName;

		public string BasePath;

		private Surface Image;

		public MPoint Location;
		
		public int Width;

		public int Height;

		public MPoint Anchor;
		#endregion
	
		#region Constructors
		public StaticImage()
		{
		}

		/// <summary>
		/// Sets only Name and Anchor.
		/// </summary>
		public StaticImage(string Name, Point Anchor)
		{
			this.Name = Name;
			this.Anchor = new MPoint(Anchor);
		}
		#endregion

		#region Public Methods

		#endregion

		#region Overrides

		public override bool Render(Surface Screen, Surface BackgroundOn, bool Debug)
		{
			if(Debug)
			{
				// Anchor coordinates are cast to short for the Circle constructor.
				Screen.DrawFilledCircle(new Circle((short)Anchor.X, (short)Anchor.Y, 5), Color.Red);
			}
			return true;
		}

		public void SetText(string Text)
		{
		}

		public override bool IntegrityCheck()
		{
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

		public override void OnHide()
		{
		}

		public override bool OnMouseMove(MouseMotionEventArgs e)
		{
			return false;
		}

		public override void OnShow()
		{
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

		public void Dispose()
		{
		}

		#endregion
	}
}
