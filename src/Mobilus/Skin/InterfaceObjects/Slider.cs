/*
 * Moves a knob along a vertical or horizontal track and maps its pixel position onto a numeric
 * range held in a linked variable. SlidePosition is the knob's offset from Location, kept between
 * 0 and Track, the track length minus the knob size. A press on the knob starts a drag and records
 * where inside the knob it was grabbed; OnMouseMove then follows the pointer, clamps, and writes
 * min + (max-min)*position/Track to LinkToVariable. OnShow must run before dragging and drawing,
 * since it resolves the range, sets the starting position from the variable and loads the On and
 * Off knob images. Render draws On while a drag is active and Off otherwise.
 */
using System;
using System.Xml.Serialization;
using Mobilus.Helper;
using System.Drawing;
using SdlDotNet;

namespace Mobilus.Skin.InterfaceObjects
{
	public class Slider : InterfaceObject, IDisposable
	{
		#region Public Members
		[XmlAttribute("Name")]
		public string Name;

		[XmlAttribute("Width")]
		public int Width = 30;

		[XmlAttribute("Height")]
		public int Height = 100;

		[XmlAttribute("SliderHeight")]
		public int SliderHeight = 20;

		[XmlAttribute("Orientation")]
		public SliderOrientation Orientation = SliderOrientation.Vertical;

		public MPoint Location;

		public MColor ForeColor = new MColor(Color.Red);

		public MColor BackColor = new MColor(Color.Black);

		public MColor SliderForeColor = new MColor(Color.Green);

		public MColor SliderBackColor = new MColor(Color.White);

		/// <summary>
		/// Numeric bounds resolved from MinValue and MaxValue in OnShow; each stays at its previous
		/// value, 0 at first, if resolving fails.
		/// </summary>
		private double minValue;

		private double maxValue;

		/// <summary>
		/// Either a number or the name of a variable holding one.
		/// </summary>
		public string MinValue;

		public string MaxValue;

		/// <summary>
		/// Name of the variable the slider writes; empty means nothing is written.
		/// </summary>
		public string LinkToVariable="";

		public string DefaultValue;

		[XmlAttribute("SliderOn")]
		public string SliderOn="";

		[XmlAttribute("SliderOff")]
		public string SliderOff="";

		#endregion

		#region Private Members
		private int SlidePosition;
		private Surface On;
		private Surface Off;
		/// <summary>
		/// Distance from the knob's leading edge to the grab point, so the knob does not jump to
		/// the pointer when a drag starts.
		/// </summary>
		private int MouseCursorOffset;
		/// <summary>
		/// True only from a press on the knob until the next click event.
		/// </summary>
		private bool MouseDown = false;
		//How far the knob travels along the slider
		private int Track { get { return (Orientation == SliderOrientation.Vertical ? this.Height : this.Width) - this.SliderHeight; } }
		#endregion


		#region Constructors
		/// <summary>
		/// Overrides the field initialisers, giving a vertical track of 350 - 50 = 300 pixels.
		/// </summary>
		public Slider()
		{
			this.Name = "Slider1";
			this.Location = new MPoint(10,10);
			this.Width = 400;
			this.Height = 350;
			this.SliderHeight = 50;
		}

		/// <summary>
		/// Keeps the initialiser values SliderHeight 20 and vertical orientation.
		/// </summary>
		public Slider(string Name, MPoint Location, int Width, int Height)
		{
			this.Name = Name;
			this.Location = Location;
			this.Width = Width;
			this.Height = Height;
		}
		#endregion


		#region Overrides

		public override bool Update()
		{
			return false;
		}

		/// <summary>
		/// Ignores FieldName and returns the knob's pixel offset, not the mapped value.
		/// </summary>
		public override object GetFieldValue(string FieldName)
		{
			return this.SlidePosition;
		}

		public override bool Render(Surface Screen, Surface BackgroundOn, bool Debug)
		{
			Point p = this.Location.GetPoint();
			Point sp = this.Location.GetPoint();
			if(Orientation == SliderOrientation.Vertical)
			{
				sp.Y = sp.Y + this.SlidePosition;
			}
			else
			{
				sp.X = sp.X + this.SlidePosition;
			}
			if(Debug)
			{
				// Green outline for the whole track, red for the knob.
				Screen.DrawBox(new Box(p, new Point(p.X + Width, p.Y + Height)), Color.Green);
				if(Orientation == SliderOrientation.Vertical)
				{
					Screen.DrawBox(new Box(sp, new Point(p.X + Width, sp.Y + SliderHeight)), Color.Red);
				}
				else
				{
					Screen.DrawBox(new Box(sp, new Point(sp.X + SliderHeight, p.Y + Height)), Color.Red);
				}
			}
			else
			{
				if(Orientation == SliderOrientation.Vertical)
				{
					// The knob image is drawn at the knob position.
					Screen.Blit(this.MouseDown? On : Off, new Rectangle(sp,new Size(Width,SliderHeight)));
				}
				else
				{
					Screen.Blit(this.MouseDown? On : Off, new Rectangle(sp,new Size(SliderHeight,Height)));
				}
			}
			return true;
		}

		public override bool SetFieldValue(string FieldName, object Value)
		{
			// The cast unboxes, so Value must be a boxed int; any other type throws
			// InvalidCastException.
			this.SetSlidePosition((int)Value);
			return true;
		}

		/// <summary>
		/// Clamps to 0..Track: 400 on a 300-pixel track becomes 300.
		/// </summary>
		public void SetSlidePosition(int SlideValue)
		{
			this.SlidePosition = SlideValue;
			if(SlidePosition < 0)
			{
				SlidePosition = 0;
			}
			if(SlidePosition > Track)
			{
				SlidePosition = Track;
			}
		}

		public override bool OnClick(MouseButtonEventArgs e)
		{
			bool Clicked = false;

			if(Orientation == SliderOrientation.Vertical)
			{
				// Only a hit on the knob itself counts; strict comparisons exclude its edges.
				Clicked = (e.Position.X > this.Location.X && e.Position.Y > this.Location.Y + this.SlidePosition && e.Position.X < this.Location.X + Width && e.Position.Y < this.Location.Y + this.SlidePosition + this.SliderHeight);
			}
			else
			{
				Clicked =  (e.Position.X > this.Location.X + this.SlidePosition && e.Position.Y > this.Location.Y && e.Position.X < this.Location.X + this.SlidePosition + this.SliderHeight && e.Position.Y < this.Location.Y + this.Height);
			}

			// Any click event that misses the knob, or is a release, ends the drag.
			this.MouseDown = (Clicked && e.ButtonPressed);
			if(this.MouseDown)
			{
				if(Orientation == SliderOrientation.Vertical)
				{
					// A knob at offset 100 grabbed 110 pixels below Location.Y gives an offset of
					// 10.
					MouseCursorOffset = e.Position.Y - (this.Location.Y + this.SlidePosition);
				}
				else
				{
					MouseCursorOffset = e.Position.X - (this.Location.X + this.SlidePosition);
				}
			}
			return false;
		}

		public override bool OnMouseMove(MouseMotionEventArgs e)
		{
			if(this.MouseDown)
			{
				if(Orientation == SliderOrientation.Vertical)
				{
					// Keeps the grab point under the pointer, then clamps to the track.
					SlidePosition = (e.Y - MouseCursorOffset) - this.Location.Y;
					if(this.SlidePosition > this.Height - SliderHeight)
					{
						SlidePosition = this.Height - SliderHeight;
					}
					if(SlidePosition < 0)
					{
						SlidePosition = 0;
					}
					if(LinkToVariable != null && LinkToVariable != "")
					{
						// With range 0 to 100, Height 350 and SliderHeight 50, position 150 gives
						// 0 + 100*150/300 = 50.
						SystemCommandEvent.SetVariable(this.LinkToVariable, this.minValue + ((this.maxValue-this.minValue) * ((double)this.SlidePosition/(double)(this.Height - SliderHeight))));
					}
				}
				else if(Orientation == SliderOrientation.Horizontal)
				{
					SlidePosition = (e.X - MouseCursorOffset) - this.Location.X;
					if(SlidePosition < 0)
					{
						this.SlidePosition = 0;
					}
					if(SlidePosition > this.Width - SliderHeight)
					{
						SlidePosition = this.Width - SliderHeight;
					}
					if(LinkToVariable != null && LinkToVariable != "")
					{
						SystemCommandEvent.SetVariable(LinkToVariable, this.minValue + (this.maxValue-this.minValue) * ((double)this.SlidePosition / (double)(this.Width - SliderHeight)));
					}				
				}
			}
			return false;
		}

		public override void OnHide()
		{
		}

		public override void OnShow()
		{
			try
			{
				// A numeric string is used directly; otherwise it is treated as a variable name.
				this.minValue = double.Parse(this.MinValue);
			}
			catch
			{
				try
				{
					// This cast unboxes, so the variable must hold a boxed double; the max lookup
					// below goes through ToString and accepts any numeric type.
					this.minValue = (double)SystemCommandEvent.GetVariable(this.MinValue);
				}
				catch
				{
					// Failures are only logged.
					Log.Verbose("Could not get minValue; Value: " + this.MinValue);
				}
			}

			try
			{
				this.maxValue = double.Parse(this.MaxValue);
			}
			catch
			{
				try
				{
					this.maxValue = double.Parse(SystemCommandEvent.GetVariable(this.MaxValue).ToString());
				}
				catch
				{
					Log.Verbose("Could not get maxValue.. value: " + this.MaxValue);
				}
			}


			if(this.LinkToVariable != null && this.LinkToVariable != "")
			{
				// Inverse of the drag mapping: a variable of 25 in range 0..100 on a 300-pixel
				// track gives 75. This local hides the DefaultValue field.
				int DefaultValue = (int)(((float.Parse(SystemCommandEvent.GetVariable(this.LinkToVariable).ToString()) - minValue) / (maxValue-minValue))*Track);
				Log.Verbose("Setting Default Slider Position: " + DefaultValue + "-" + SystemCommandEvent.GetVariable(LinkToVariable).ToString());
				this.SetSlidePosition(DefaultValue);
			}

			
			// Images already loaded by IntegrityCheck are kept.
			if(this.On == null)
			{
				this.On = new Surface(SkinManager.Current.GetAssetPath(this.SliderOn));
			}

			if(this.Off == null)
			{
				this.Off = new Surface(SkinManager.Current.GetAssetPath(this.SliderOff));
			}
		}
		/// <summary>
		/// Loads both images on every call, replacing any loaded before; a failed load ends the
		/// application.
		/// </summary>
		public override bool IntegrityCheck()
		{
			if(this.Location.Equals(null))
			{
				Location = new MPoint(0,0);
			}
			try
			{
				this.On = new Surface(SkinManager.Current.GetAssetPath(this.SliderOn));
			}
			catch(Exception ex)
			{
				MobilusApp.Die(ex.Message);
			}
			try
			{
				this.Off = new Surface(SkinManager.Current.GetAssetPath(this.SliderOff));
			}
			catch(Exception ex)
			{
				MobilusApp.Die(ex.Message);
			}
			return true;
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			this.On.Dispose();
			this.Off.Dispose();
		}

		#endregion
	}
}
