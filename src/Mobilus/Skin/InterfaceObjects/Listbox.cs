/*
 * Keeps an ordered list of named items, draws the rows that fall inside its box at the current
 * scroll offset, and toggles an item's selection when it is clicked. Every row is FontSize+2
 * pixels tall, and that one figure ties together scrolling, drawing, hit testing and
 * MaxScrollPosition. IntegrityCheck must run before Render, because it loads the font, creates
 * Items when absent and builds the indexed debug surface. Most mutating calls set HasChanged,
 * which Render reads to rebuild that surface and then clears. Selection and scroll state are read
 * and written by key through GetFieldValue and SetFieldValue.
 */
#region Using Directives

using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;
using SdlDotNet;
using Mobilus.Helper;
using Mobilus.XML;
using Font = SdlDotNet.Font;

#endregion

namespace Mobilus.Skin.InterfaceObjects
{
	[XmlInclude(typeof(ListboxItem))]
	public class Listbox : InterfaceObject, IDisposable
	{		
		#region Public Members
		[XmlAttribute("Name")]
		public string Name;

		[XmlAttribute("FontSize")]
		public string FontSize;

		[XmlAttribute("FontName")]
		public string FontName;

		[XmlAttribute("DataSourceCommand")]
		public string DataSourceCommand;

		public MColor ForeColor;

		public MColor BackColor;
		
		public MColor SelectedForeColor;
		
		public MColor SelectedBackColor;

		public MPoint Location;

		[XmlAttribute("Width")]
		public int Width;

		[XmlAttribute("Height")]
		public int Height;

		[XmlAttribute("SingleSelect")]
		public bool SingleSelect;

		[XmlAttribute("OnSelectCommand")]
		public string OnSelectCommand;

		[XmlAttribute("OnTrackChanged")]
		public string OnTrackChangeCommand;

		[XmlAttribute("OnDirectoryChanged")]
		public string OnDirectoryChangeCommand;

		/// <summary>
		/// Holds ListboxItem objects; every cast in this class assumes nothing else is added.
		/// </summary>
		public ArrayList Items;

		[XmlAttribute("Style")]
		public ListboxStyle LayoutStyle;

		public SkinScreen ParentScreen;
		#endregion
		
		#region Private Members
		/// <summary>
		/// Index of the last clicked item; written by OnClick and not read in this class.
		/// </summary>
		private int SelectedIndex;
		private Font Fnt;
		private ListboxItem SelectedItem;
		/// <summary>
		/// Starts true so the first debug render builds IndexedList.
		/// </summary>
		private bool HasChanged = true;
		/// <summary>
		/// Offset in pixels from the top of the list, not a row index.
		/// </summary>
		private int ScrollPosition;
		/// <summary>
		/// Debug surface listing each item as "[index] name", built by IntegrityCheck.
		/// </summary>
		private Surface IndexedList;
		#endregion
		
		#region Constructors
		/// <summary>
		/// Items stays null here; IntegrityCheck creates it.
		/// </summary>
		public Listbox()
		{
			this.LayoutStyle = ListboxStyle.Detailed;
		}

		public Listbox(string Name, MPoint Location, int Width, int Height)
		{
		}
		#endregion

		#region Public Methods

		public void AddItem(string Name, string Value)
		{
			this.AddItem(Name, Value, 0);
		}
		/// <summary>
		/// Depth indents the row by Depth*FontSize pixels in Render.
		/// </summary>
		public void AddItem(string Name, string Value, int Depth)
		{
			this.Items.Add(new ListboxItem(Name, Value, Depth));
			this.HasChanged = true;
		}
		public ListboxItem GetItem(string Name)
		{
			for(int x=0; x<Items.Count; x++)
			{
				if(((ListboxItem)Items[x]).Name == Name)
				{
					return (ListboxItem)Items[x];
				}
			}
			return null;
		}
		/// <summary>
		/// Returns an empty string when no item has the name, so callers can't tell a missing item
		/// from an empty value.
		/// </summary>
		public string GetValue(string Name)
		{
			ListboxItem l = GetItem(Name);
			if(l != null)
			{
				return l.Value;
			}
			return "";
		}
		public override bool Render(Surface Screen, Surface BackgroundOn, bool Debug)
		{
			if(this.Items.Count > 0)
			{
				// The division is integer division, so Math.Floor has nothing left to round:
				// ScrollPosition 50 with FontSize 12 gives row height 14 and BeginIndex 50/14 = 3.
				int BeginIndex = (int)Math.Floor((double)(this.ScrollPosition / (int.Parse(FontSize)+2)));
				// One past the last row to draw: with the same numbers and Height 100, (50+100)/14
				// = 10, clamped to Items.Count for short lists.
				int EndIndex = (int)Math.Floor((double)((this.ScrollPosition+this.Height) / (int.Parse(FontSize)+2)));
				if(EndIndex > Items.Count)
				{
					EndIndex =  Items.Count;
				}

				//Drawing Code
				Color sForeColor = SelectedForeColor.GetColor();
				Color sBackColor = SelectedBackColor.GetColor();

				Color fColor = ForeColor.GetColor();
				
				Surface srfTmp;
				Point CursorPoint = new Point();
				ListboxItem li;
				// Source clip one row tall and Width wide, so long names are cut at the box edge.
				Rectangle cropClip = new Rectangle(Point.Empty, new Size(Width,int.Parse(FontSize)+2));

				for(int x=BeginIndex; x<EndIndex; x++)
				{
					li = (ListboxItem)this.Items[x];
					CursorPoint.X = this.Location.X + (li.Depth * int.Parse(FontSize));
					// Rows are placed on whole-row steps from the box top; the part of
					// ScrollPosition past a row boundary is not applied.
					CursorPoint.Y = this.Location.Y + ((x-BeginIndex) * (int.Parse(FontSize)+2));
					
					// Selected rows get an explicit background colour; the others are rendered
					// with a foreground colour only.
					if(li.Selected)
					{
						srfTmp = this.Fnt.Render(li.Name, sForeColor, sBackColor);
					}
					else
					{
						srfTmp = this.Fnt.Render(li.Name, fColor);
					}
					
					Screen.Blit(srfTmp, CursorPoint, cropClip);
					// Each row is rendered to a new surface every frame and released right after
					// the blit.
					srfTmp.Dispose();
				}
			}
			if(Debug) //the indexed list, built anew when the items change
			{
				// IntegrityCheck re-renders every item, so frames with no change skip it.
				if(this.HasChanged)
				{
					this.IntegrityCheck();
				}
				Screen.Blit(IndexedList, Location.GetPoint());
			}
			this.HasChanged = false;
			return true;
		}

		public void Scroll(int Steps)
		{
			// Step size is FontSize/2+1 pixels; FontSize 12 gives 7 pixels per step.
			int kick = Steps * ((int.Parse(FontSize)/2)+1);
			// A step is applied only if the result exceeds 5: at 7, a step of -7 would give 0 and
			// is ignored, so reaching 0 takes JumpToTop.
			if(ScrollPosition + kick > 5)
			{
				this.ScrollPosition += kick;
			}
			this.HasChanged = true;
		}
		public void JumpToTop()
		{
			this.ScrollPosition = 0;
			this.HasChanged = true;
		}
		/// <summary>
		/// Moves one box height per page with no clamping at either end.
		/// </summary>
		public void MovePage(int Pages)
		{
			this.ScrollPosition += (Pages * this.Height);
			this.HasChanged = true;
		}

		public override bool OnClick(MouseButtonEventArgs e)
		{
			// Strict comparisons, so clicks on the box border are ignored.
			if(e.Position.X > Location.X && e.Position.Y > Location.Y && e.Position.X < Location.X + Width && e.Position.Y < Location.Y + Height)
			{
				MPoint p = new MPoint(e.Position);
				// Integer division again leaves Math.Ceiling nothing to do: a click 30 pixels
				// below the top with ScrollPosition 0 and FontSize 12 gives row 30/14 = 2.
				int index = (int)Math.Ceiling((double)(((p.Y-Location.Y) + ScrollPosition) / (int.Parse(FontSize)+2)));
				if(index >= 0 && index < this.Items.Count)
				{
					if(this.SingleSelect)
					{
						this.DeSelectAll();
					}
					// With SingleSelect everything was just cleared, so the toggle below always
					// selects; otherwise clicking a selected item deselects it yet still makes it
					// SelectedItem.
					this.SelectedIndex =index;
					this.SelectedItem = (ListboxItem)this.Items[index];
					((ListboxItem)Items[index]).Selected = !((ListboxItem)Items[index]).Selected;
					if(this.OnSelectCommand != null && this.OnSelectCommand != "")
					{
						SystemCommandEvent.ExecuteCommand(OnSelectCommand, this);
					}
					this.HasChanged = true;
				}
			}
			// Returns false whether or not a row was hit.
			return false;
		}

		public void DeSelectAll()
		{
			for(int x=0; x<Items.Count; x++)
			{
				((ListboxItem)Items[x]).Selected = false;
			}
			this.HasChanged = true;
		}



		#endregion

		#region Overrides

		public override object GetFieldValue(string FieldName)
		{
			switch(FieldName)
			{
				case "SelectedValue":
					if(this.SelectedItem == null)
					{
						return "";
					}
					else
					{
						return this.SelectedItem.Value;
					}
				
				case "SelectedText":
					if(this.SelectedItem == null)
					{
						return "";
					}
					else
					{
						return this.SelectedItem.Name;
					}
				case "ScrollPosition":
					return this.ScrollPosition;
				case "MaxScrollPosition":
					// Full list height in pixels: 20 items at FontSize 12 give 280.
					return (this.Items.Count * (int.Parse(FontSize)+2));
			}
			return "";
		}

		/// <summary>
		/// Only ScrollPosition is writable; other keys are ignored, and true is returned for every
		/// key.
		/// </summary>
		public override bool SetFieldValue(string FieldName, object Value)
		{
			switch(FieldName)
			{
				case "SelectedValue":
					break;
				case "SelectedText":
					break;
					
				case "ScrollPosition":
					try
					{
						this.ScrollPosition = int.Parse(Value.ToString());
					}
					catch
					{
						// Fallback for decimal input, truncated toward zero: "42.7" becomes 42.
						this.ScrollPosition = (int)double.Parse(Value.ToString());
					}
					this.HasChanged = true;
					break;
				case "MaxScrollPosition":
					break;
			}
			return true;
		}

		public override bool IntegrityCheck()
		{
			// A failed font load ends the application through MobilusApp.Die.
			if(this.Fnt == null || this.IndexedList == null)
			{
				try
				{
					this.Fnt = new Font(SkinManager.Current.GetAssetPath(ParentScreen.ParentSkin.Name, this.FontName),int.Parse(this.FontSize));
				}
				catch(Exception ex)
				{
					MobilusApp.Die(ex.Message);
				}
			}
			if(this.Location.Equals(null))
			{
				Location = new MPoint(0,0);
			}
			if(this.Items == null)
			{
				this.Items = new ArrayList();
			}
			if(this.IndexedList != null)
			{
				this.IndexedList.Dispose();
			}
			this.IndexedList = new Surface(this.Width, (this.Items.Count*(int.Parse(this.FontSize)+2)));
			IndexedList.TransparentColor = Color.Black;
			for(int x=0; x<this.Items.Count; x++)
			{
				ListboxItem li = (ListboxItem)this.Items[x];
				Surface text;
				if(li.Selected)
				{
					text = this.Fnt.Render("[" + x + "] " + li.Name, this.SelectedForeColor.GetColor(), this.SelectedBackColor.GetColor());
				}
				else
				{
					text = this.Fnt.Render("[" + x + "] " + li.Name, this.ForeColor.GetColor(), this.BackColor.GetColor());
				}
				// Debug rows are indented 10 pixels per depth level, not FontSize as in Render.
				IndexedList.Blit(text, new Point(li.Depth*10,x*(int.Parse(this.FontSize)+2)));
				text.Dispose();
			}
			// After drawing, BackColor becomes the transparent key, so only the text shows over
			// the screen.
			IndexedList.TransparentColor = this.BackColor.GetColor();
			IndexedList.Transparent = true;
			this.HasChanged = true;
			return true;
		}

		/// <summary>
		/// Runs whenever DataSourceCommand is non-null, even when empty, unlike the other command
		/// hooks, which skip empty strings.
		/// </summary>
		public override void OnShow()
		{
			if(this.DataSourceCommand != null)
			{
				SystemCommandEvent.ExecuteCommand(DataSourceCommand, this);
			}
		}
		
		public override void OnHide()
		{

		}

		public override bool OnMouseMove(MouseMotionEventArgs e)
		{
			return false;
		}

		public override bool Update()
		{
			return false;
		}

		public override void OnTrackChange(Mobilus.Media.ChangedEventArgs e)
		{
			if(this.OnTrackChangeCommand != null && this.OnTrackChangeCommand != "")
			{
				SystemCommandEvent.ExecuteCommand(this.OnTrackChangeCommand, this);
			}
		}

		public override void OnDirectoryChange(Mobilus.Media.ChangedEventArgs e)
		{
			if(this.OnDirectoryChangeCommand != null && this.OnDirectoryChangeCommand != "")
			{
				SystemCommandEvent.ExecuteCommand(this.OnDirectoryChangeCommand, this);
			}
		}


		/// <summary>
		/// With SingleSelect only the first matching item is selected, otherwise every match.
		/// SelectedItem is not changed, so SelectedValue still reports the last clicked item.
		/// </summary>
		public void SelectValue(string Value)
		{
			Log.Verbose("Attempting to select value: " + Value);
			foreach(ListboxItem i in this.Items)
			{
				Log.Verbose("[LISTBOX] Comping " + i.Value + " to " + Value);
				if(i.Value == Value)
				{
					if(this.SingleSelect)
					{
						this.DeSelectAll();
						i.Selected = true;
						return;
					}
					else
					{
						i.Selected = true;
					}
				}
			}
		}
		/// <summary>
		/// Same as SelectValue but matches on Name.
		/// </summary>
		public void SelectText(string Text)
		{
			foreach(ListboxItem i in this.Items)
			{
				if(i.Name == Text)
				{
					if(this.SingleSelect)
					{
						this.DeSelectAll();
						i.Selected = true;
						return;
					}
					else
					{
						i.Selected = true;
					}
				}
			}
		}

		public void SelectItem(string ItemData)
		{
		}

		/// <summary>
		/// Does nothing in single-select mode.
		/// </summary>
		public void SelectAll()
		{
			if(this.SingleSelect)
			{
				return;
			}

			foreach(ListboxItem i in this.Items)
			{
				i.Selected = true;
			}

		}
		/// <summary>
		/// Replaces the list; SelectedItem, SelectedIndex and HasChanged are left as they were.
		/// </summary>
		public void ClearItems()
		{
			this.Items = new ArrayList();
		}
		#endregion


		#region IDisposable Members

		/// <summary>
		/// Releases only the debug surface; the font is not disposed here.
		/// </summary>
		public void Dispose()
		{
			this.IndexedList.Dispose();
		}

		#endregion
	}
}
