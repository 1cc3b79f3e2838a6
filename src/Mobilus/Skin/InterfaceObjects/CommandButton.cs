/*
 * Implements a polygon-shaped skin button loaded from XML. IntegrityCheck parses PointList into a
 * Mobigon when needed and caches the SDL polygon, its bounding box and a mask surface. It must
 * therefore run before Render and Dispose, and before OnClick for a button loaded from XML. A
 * press inside the polygon runs a command through SystemCommandEvent, with toggle buttons
 * alternating between Command and ToggleCommand. An active button is drawn from BackgroundOn.
 */
using System;
using SdlDotNet;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;
using Mobilus.Helper;


namespace Mobilus.Skin.InterfaceObjects
{

    [XmlRootAttribute(ElementName="CommandButton", IsNullable=false)]
    public class CommandButton: InterfaceObject , IDisposable
    {

        [XmlAttributeAttribute("Name")]
        public string Name;

        [XmlAttributeAttribute("Command")]
        public string Command;

        [XmlAttributeAttribute("ToggleCommand")]
        public string ToggleCommand;

        [XmlAttributeAttribute("IsToggleButton")]
        public bool ToggleSwitch;

        private SdlDotNet.Polygon SDLPolyCache;
                
        private Mobigon ButtonPoly;

        [XmlAttributeAttribute("PointList")]
        public string PolyCoordsForXML; //Mostly for Xml serialization.. cant be fucked writing a custom serializer 

        //The following are cached, It probably doesnt pay off to calculate it every damn time
        private Surface alpha;
        private Polygon AreaOrigin;
        private Rectangle BoundingRect;

        /// <summary>
        /// Plain buttons turn active on press and inactive on the next release or outside click.
        /// Toggle buttons keep their state until pressed again.
        /// </summary>
        private bool IsActive = false;

        public CommandButton()
        {}

        /// <summary>
        /// Builds the polygon and bounding box directly, so IntegrityCheck will not reparse
        /// PolyCoordsForXML. SDLPolyCache and the mask still come only from IntegrityCheck.
        /// </summary>
        public CommandButton(string Name, string Command, int[] Pointlist)
        {
            this.Name = Name;
            this.Command = Command;
            this.IsActive = false;
            
            this.ButtonPoly = new Mobigon(Pointlist);
            this.BoundingRect = Geometry.GetBoundingRect(ButtonPoly.GetSDLPolygon());
            this.AreaOrigin = Geometry.OffsetPolygonPosition(ButtonPoly.GetSDLPolygon(), this.BoundingRect);
            this.PolyCoordsForXML = this.ButtonPoly.ToString();
        }

        public override object GetFieldValue(string FieldName)
        {
             return null;
        }

        public override bool SetFieldValue(string FieldName, Object Value)
        {
            return false;
        }

        public override bool Update() {
            return false;
        }

        /// <summary>
        /// Returns true only when the position lies inside the polygon, and only a press there runs
        /// the action.
        /// </summary>
        public override bool OnClick(MouseButtonEventArgs e) {
            if (Geometry.PolygonContainsPoint(ButtonPoly, e.Position)) {

                if (e.ButtonPressed) {
                    this.ExecuteAction();
                } else {
                    if (!ToggleSwitch)  //Usually, When we are on click, we set the button to Active.. except when its a toggleswitch
                        this.IsActive = false;
                }
                return true;
            } else { 
                if (!ToggleSwitch)  //Usually, When we are on click, we set the button to Active.. except when its a toggleswitch
                    this.IsActive = false; 
            }
            return false;

        }

        public override bool OnMouseMove(MouseMotionEventArgs e) {
            return false;
        }

        /// <summary>
        /// A toggle button's first press sets it active and runs Command; the next press clears it
        /// and runs ToggleCommand. Empty commands are skipped, and IntegrityCheck turns missing
        /// ones into empty strings so these checks cover them.
        /// </summary>
        public void ExecuteAction()
        {
            Log.Info("Executing Action For Button:" + Name);
            if (ToggleSwitch) {
                if (IsActive) {
                    IsActive = false;
                    
                    if (ToggleCommand != "")
                        SystemCommandEvent.ExecuteCommand(ToggleCommand, this);
                } else {

                    IsActive = true;
                    if (Command != "") 
                        SystemCommandEvent.ExecuteCommand(Command, this);
                }
            } else {
            
                IsActive = true;

                if(Command != "")
                    SystemCommandEvent.ExecuteCommand(Command, this);
            }
        }
        
        /// <summary>
        /// Debug mode outlines the polygon, red when active and blue otherwise. Outside debug mode
        /// only an active button draws, copying the BoundingRect area of BackgroundOn onto the same
        /// area of Screen. False means the button was active with no background.
        /// </summary>
        public override bool Render(Surface Screen, Surface BackgroundOn, bool Debug)
        {

            if (Debug) {
                if (IsActive)
                    Screen.DrawPolygon(this.SDLPolyCache, Color.Red);
                else
                    Screen.DrawPolygon(this.SDLPolyCache, Color.Blue);
            } else {
                if (IsActive) {
                    if (BackgroundOn == null)
                        return false;

                    Screen.Blit(BackgroundOn, BoundingRect, BoundingRect);
                }
            }
            return true;
        }

        public override bool IntegrityCheck()
        {
            if (ButtonPoly == null){
                string[] Coords = PolyCoordsForXML.Split(",".ToCharArray());
                if (Coords == null)
                    throw new Exception("Coords is null in Integrity check.. cant do anything");

                int[] Pts = new int[Coords.Length];

                for (int i = 0; i < Coords.Length; i++) 
                    Pts[i] = int.Parse(Coords[i]);
                
                this.ButtonPoly = new Mobigon(Pts);
            }
            
            this.SDLPolyCache = this.ButtonPoly.GetSDLPolygon();
            this.BoundingRect = Geometry.GetBoundingRect(this.SDLPolyCache);
            this.AreaOrigin = Geometry.OffsetPolygonPosition(this.SDLPolyCache, this.BoundingRect.Location);

            // The mask is a black surface the size of the bounding box, with the polygon, shifted
            // to the box's origin, filled in white.
            this.alpha = new Surface(this.BoundingRect.Width,this.BoundingRect.Height);
            this.alpha.Fill(Color.Black);
            
            this.alpha.DrawFilledPolygon(this.AreaOrigin, Color.White);

            if (Command == null)
                Command = "";

            if (this.ToggleCommand == null)
                this.ToggleCommand = "";

            return true;
        }

        public override void OnShow() 
        {}

        public override void OnHide()
        {}

        /// <summary>
        /// alpha is created only in IntegrityCheck.
        /// </summary>
        public void Dispose() {
            this.ButtonPoly = null;
            this.alpha.Dispose();
            this.alpha = null;
        }


    }
}
