/*
 * Holds one deserialized skin: its pixel size, its metadata and its array of screens. It tracks
 * which screen is shown in the main window, which in the auxiliary window, and which slides down
 * as a drop-down overlay. Render is the per-frame entry point: it runs IntegrityCheck on each
 * frame until one succeeds, stamps date and time into the active screen, draws it, advances the
 * drop-down animation and redraws the auxiliary window when its text changed. Mouse input goes to
 * the drop-down while it is visible and to the active screen otherwise. Track and directory change
 * events from MediaManager are subscribed in the constructor and removed in Dispose.
 */
#region

using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Mobilus.Helper;
using Mobilus.Media;
using Mobilus.Skin.InterfaceObjects;

#endregion

namespace Mobilus.Skin
{
    [XmlRoot(ElementName = "Skin", IsNullable = false)]
    public class SkinDefinition : IDisposable
    {
        public string Author = "Altevex";

        public string DefaultScreen;
        public string Description = "Default Skin";
        public int Height;
        public string Name = "Skin";
        public SkinScreen[] Screens;
        public string SkinDirectoryName;

        public string SkinLogoFile = "defaultskinlogo.png";
        public string Version = "1.0";
        public string Website = "mp3car.com";
        public int Width;
        private Auxillary auxWindow;
        private int AuxHeight;
        /// <summary>
        /// Starts true so the first Render also paints the auxiliary window; SetTextArea raises it
        /// again whenever an auxiliary screen is updated.
        /// </summary>
        private bool AuxillaryChanged = true;
        private int AuxWidth;
        /// <summary>
        /// Stays 0 unless IntegrityCheck finds an auxiliary screen or ShowScreen picks one;
        /// ActiveAuxillaryScreen yields null when the screen at this index is not auxiliary.
        /// </summary>
        protected int ActiveAuxillaryScreenIndex;
        /// <summary>
        /// Set to -1 when the drop-down has fully collapsed; Render checks for a non-negative index
        /// before drawing with it.
        /// </summary>
        protected int ActiveDropdownScreenIndex;

        //Index of the currently active screen
        protected int ActiveScreenIndex;
        /// <summary>
        /// Off-screen surface, Width by Height/2, created in IntegrityCheck; the drop-down screen
        /// is drawn into it each frame before a slice is copied to the display.
        /// </summary>
        private SdlDotNet.Surface DropDownOverlay;

        private DropDownStatus DDStatus = DropDownStatus.Hidden;
        /// <summary>
        /// Number of pixel rows of the drop-down currently visible, kept between 0 and Height/2 by
        /// Render.
        /// </summary>
        private int DropDownPosition;
        /// <summary>
        /// Set only after a fully successful IntegrityCheck, so a failing check is retried on every
        /// Render.
        /// </summary>
        private bool IntegrityCheckDone;


        //Initiate any first-time routines like links to events
        public SkinDefinition()
        {
            MediaManager.OnTrackChange += Skin_TrackChanged;
            MediaManager.OnDirectoryChange += Skin_DirectoryChanged;
        }

        public SkinScreen ActiveScreen
        {
            get
            {
                return Screens[ActiveScreenIndex];
            }
        }

        public SkinScreen ActiveAuxillaryScreen
        {
            get
            {
                // Returns null rather than a non-auxiliary screen, which RenderAuxillary treats as
                // nothing to draw.
                return Screens[ActiveAuxillaryScreenIndex].IsAuxillary ? Screens[ActiveAuxillaryScreenIndex] : null;
            }
        }

        public SkinScreen ActiveDropdownScreen
        {
            get
            {
                return Screens[ActiveDropdownScreenIndex];
            }
        }

        //Mouse click forwarder
        public void MouseClickEvent(SdlDotNet.MouseButtonEventArgs e)
        {
            // While the drop-down is expanding, expanded or contracting, it takes all mouse input
            // and the screen beneath gets none.
            if (DDStatus != DropDownStatus.Hidden)
            {
                ActiveDropdownScreen.MouseClickEvent(e);
                return;
            }
            ActiveScreen.MouseClickEvent(e);
        }

        public void MouseMoveEvent(SdlDotNet.MouseMotionEventArgs e)
        {
            if (DDStatus != DropDownStatus.Hidden)
            {
                ActiveDropdownScreen.MouseMoveEvent(e);
                return;
            }
            ActiveScreen.MouseMoveEvent(e);
        }

        /// <summary>
        /// Every screen receives the text, not only the active one, so a screen already shows
        /// current values when it is switched to later.
        /// </summary>
        public void SetTextArea(string AreaName, string Text)
        {
            foreach (SkinScreen s in Screens)
            {
                s.SetTextArea(AreaName, Text);
                // The flag is raised for any auxiliary screen whether or not it has an area of
                // that name, which costs at most one extra auxiliary redraw.
                if (s.IsAuxillary) AuxillaryChanged = true;
            }
        }

        /// <summary>
        /// Picks the step size from how far the drop-down has travelled toward Height/2 + 10. With
        /// Height 480 the reference is 250, so position 100 (0.4) moves 40 pixels, 150 (0.6) moves
        /// 20, 200 (0.8) moves 15 and 240 (0.96) moves 2; a negative position gives 1. Expanding
        /// therefore starts fast and eases into place, while contracting starts slowly from full
        /// height and then speeds up.
        /// </summary>
        private int GetMovementStep(int position)
        {
            int HalfHeight = Height/2 + 10;
            double a = (double) position/HalfHeight;
            if (a >= 0 && a < 0.5)
                return 40;
            if (a >= 0.5 && a < 0.75)
                return 20;
            if (a >= 0.75 && a < 0.9)
                return 15;
            if (a >= 0.9)
                return 2;
            return 1;
        }

        //Overall drawing routine: renders the active screen, animates the drop-down screen
        //and refreshes the auxillary window
        public void Render(SdlDotNet.Surface sfc, bool Debug)
        {
            if (!IntegrityCheckDone)
                IntegrityCheck();
            if (Screens != null && ActiveScreen != null)
            {
                // Date and time are refreshed on every frame, and only in the active screen's
                // areas.
                ActiveScreen.SetTextArea("Date", MobilusApp.DT.ToLongDateString());
                ActiveScreen.SetTextArea("Time", MobilusApp.DT.ToLongTimeString());
                ActiveScreen.Render(sfc, Debug);
            }
            if (DDStatus != DropDownStatus.Hidden)
            {
                switch (DDStatus)
                {
                    case DropDownStatus.Contracting:

                        // Hidden and the -1 index are set together, so neither mouse forwarding
                        // nor the index check below uses a screen that has been dropped.
                        DropDownPosition -= GetMovementStep(DropDownPosition);
                        if (DropDownPosition <= 0)
                        {
                            DDStatus = DropDownStatus.Hidden;
                            ActiveDropdownScreenIndex = -1;
                            DropDownPosition = 0;
                        }
                        break;
                    case DropDownStatus.Expanding:
                        DropDownPosition += GetMovementStep(DropDownPosition);
                        // Switching to Expanded ends the growth; the clamp below trims any
                        // overshoot from the last step back to Height/2.
                        if (DropDownPosition >= Height/2) DDStatus = DropDownStatus.Expanded;
                        break;
                }
                if (DropDownPosition > Height/2) DropDownPosition = Height/2;
                if (ActiveDropdownScreenIndex >= 0)
                {
                    DropDownOverlay.Fill(Color.Empty);
                    ActiveDropdownScreen.Render(DropDownOverlay, Debug);
                    // The bottom DropDownPosition rows of the overlay are copied to the top of the
                    // display, so the screen appears to slide down from above. With an overlay of
                    // 240 rows and position 100, the source starts at row 140 and is 100 rows
                    // tall.
                    sfc.Blit(DropDownOverlay, new Point(0, 0),
                             new Rectangle(new Point(0, DropDownOverlay.Height - DropDownPosition),
                                           new Size(Width, DropDownPosition)));
                }
            }
            // The auxiliary window is redrawn only when marked changed, not on every frame.
            if (AuxillaryChanged)
                RenderAuxillary(Debug);
        }

        public void HideDropDown()
        {
            DDStatus = DropDownStatus.Contracting;
        }

        public void RenderAuxillary(bool Debug)
        {
            // Cleared before the early return, so a missing window or auxiliary screen causes no
            // retry until the next change.
            AuxillaryChanged = false;
            if (auxWindow == null || ActiveAuxillaryScreen == null) return;
            using (var sfc = new SdlDotNet.Surface(AuxWidth, AuxHeight))
            {
                // The auxiliary screen is rendered into a temporary SDL surface of the configured
                // auxiliary size, then copied as a bitmap through GDI+ onto the Windows Forms
                // window.
                ActiveAuxillaryScreen.Render(sfc, Debug);
                //No message loop runs: draw straight onto the window
                using (Bitmap image = sfc.Bitmap)
                using (Graphics g = auxWindow.CreateGraphics())
                    g.DrawImage(image, 0, 0);
            }
        }

        //This event is fired whenever the current track changes, the Skin forwards the event to all the child
        //listboxes currently active to let them know of the update.  The whole purpose is to let a listbox
        //know if a track ahead in the currentdir is now playing, and need to redraw highlighting.
        private void Skin_TrackChanged(object sender, ChangedEventArgs e)
        {
            //Update current track
            SetTextArea("CurrentTrack", Path.GetFileName(e.Text));
            // Only the active screen's list boxes hear of the change; list boxes on other screens
            // refresh through their own OnShow when shown.
            if (ActiveScreen.ListBoxes != null) foreach (Listbox l in ActiveScreen.ListBoxes)
                l.OnTrackChange(e);
        }

        //This event is fired whenever the current directory changes, the Skin tells all the child
        //listboxes currently active to refresh themselves.
        private void Skin_DirectoryChanged(object sender, ChangedEventArgs e)
        {
            if (ActiveScreen.ListBoxes != null) foreach (Listbox l in ActiveScreen.ListBoxes)
                l.OnShow();
        }

        //Goes over the skin looking to see if there are any errors in the defined interface, current
        //mostly just loads the surface cache

        public bool IntegrityCheck()
        {
            bool _integritystatus = true;
            if (Function.IsNull(Screens) || Screens.Length == 0)
                return false; //no screens: nothing below can run

            if (Function.IsNull(ActiveScreen))
                _integritystatus = false;

            //Integrity check all the screens and all their contained objects
            for (int i = 0; i < Screens.Length; i++)
            {
                Screens[i].ParentSkin = this; //Set Parent Skin
                // ParentSkin must be set before each screen's own check, which builds that
                // screen's backgrounds from the skin's size and name. The auxiliary index stays 0
                // until an auxiliary screen is met, so it ends at the first one in the array.
                _integritystatus = Screens[i].IntegrityCheck();
                //allow for auxillary window
                if (Screens[i].IsAuxillary && ActiveAuxillaryScreenIndex == 0)
                    ActiveAuxillaryScreenIndex = i;
                // The first failing screen stops the loop, leaving later screens unchecked,
                // IntegrityCheckDone false and no overlay created.
                if (!_integritystatus)
                    return _integritystatus;
            }
            if (_integritystatus)
                IntegrityCheckDone = true;
            // Reached only once all screens pass; it makes the default screen active through the
            // normal hide and show calls, which also rebuild its background if the light level
            // changed.
            ShowScreen(DefaultScreen);

            // Half the skin height, the most that DropDownPosition can reach.
            DropDownOverlay = new SdlDotNet.Surface(Width, Height/2);
            return _integritystatus;
        }

        //Changes the active screen
        public void ShowScreen(string ScreenName)
        {
            //Activate only the selected screen
            if (ScreenName == ActiveScreen.Name)
            {
                // Showing the screen that is already active re-runs its hide and show to refresh
                // it, and returns before the drop-down is touched.
                ActiveScreen.OnHide();
                ActiveScreen.OnShow();
                return;
            }

            // Every screen with a matching name is processed, so with duplicate names the last one
            // wins. Auxiliary screens replace the auxiliary window's screen and leave the main
            // screen as it is. An unknown name changes nothing except closing an open drop-down.
            for (int i = 0; i < Screens.Length; i++)
            {
                if (Screens[i].Name == ScreenName)
                {
                    if (Screens[i].IsAuxillary)
                    {
                        ActiveAuxillaryScreen.OnHide();
                        ActiveAuxillaryScreenIndex = i;
                        ActiveAuxillaryScreen.OnShow();
                    }
                    else
                    {
                        ActiveScreen.OnHide();
                        ActiveScreenIndex = i;
                        ActiveScreen.OnShow();
                    }
                }
            }
            if (DDStatus == DropDownStatus.Expanded || DDStatus == DropDownStatus.Expanding)
                DDStatus = DropDownStatus.Contracting;
        }

        //Searches the interface for the requested Listbox
        public Listbox GetListbox(string Name)
        {
            // A blank name, or a screen without list boxes, yields a fresh empty Listbox instead
            // of null, so callers can use the result directly. The match ignores case and searches
            // only the active screen.
            if (Name == "" || ActiveScreen.ListBoxes == null) return new Listbox();
            foreach (Listbox l in ActiveScreen.ListBoxes)
            {
                if (l.Name.ToLower() == Name.ToLower())
                    return l;
            }
            return new Listbox();
        }

        public SkinScreen FindAuxillaryScreen()
        {
            foreach (SkinScreen s in Screens)
            {
                if (s.IsAuxillary) return s;
            }
            return null;
        }

        public void DropDownScreen(string ScreenName)
        {
            // Zero doubles as "not found", so a name matching no screen, or matching the screen at
            // index 0, leaves the drop-down as it was.
            int _screenindex = 0;
            for (int i = 0; i < Screens.Length; i++)
            {
                if (Screens[i].Name == ScreenName)
                {
                    _screenindex = i;
                    break;
                }
            }
            if (_screenindex <= 0) return;
            ActiveDropdownScreenIndex = _screenindex;
            // OnShow prepares the screen before it starts expanding from the current
            // DropDownPosition.
            ActiveDropdownScreen.OnShow();
            DDStatus = DropDownStatus.Expanding;
        }

        public void SetupAuxillary()
        {
            if (Config.Current.EnableAuxillaryWindow)
            {
                SkinScreen screen = FindAuxillaryScreen();
                if (screen != null)
                {
                    AuxWidth = Config.Current.AuxWindow.Width;
                    AuxHeight = Config.Current.AuxWindow.Height;
                    //Get handle to the window
                    auxWindow = new Auxillary();
                    auxWindow.Show();
                    // SetActiveSkin assigns ActiveSkin before calling this, so the window is
                    // placed directly to the right of the main skin area, at the same top edge, at
                    // the configured auxiliary size.
                    auxWindow.SetParameters(Config.Current.ScreenPosition.X + SkinManager.Current.ActiveSkin.Width,
                                            Config.Current.ScreenPosition.Y,
                                            AuxWidth, AuxHeight);
                    
                      
                    Win32.BringWindowToTop(auxWindow.Handle);
                }
            }
        }

        public SdlDotNet.RectangleCollection GetUpdateRectangles()
        {
            var col = new SdlDotNet.RectangleCollection();
            EmbeddedWindow embedded = null;
            if (ActiveScreen.Embeds != null)
                embedded = ActiveScreen.Embeds[0];
            // Only the first embedded window is considered. Without one, the whole skin area is
            // updated; with one, the four strips around it are updated and the window's own
            // rectangle is left alone. Example: Width 800, Height 480 and an embed at (100, 50)
            // sized 400 by 300 give top (100,0,400,50), bottom (100,350,400,130), left
            // (0,0,100,480) and right (500,0,300,480).
            if (embedded == null || ActiveScreen.Embeds == null)
            {
                col.Add(new Rectangle(new Point(0, 0), new Size(Width, Height)));
            }
            else
            {
                Point EL = embedded.Location.GetPoint();
                col.Add(new Rectangle(new Point(EL.X, 0), new Size(embedded.Width, EL.Y)));
                //Bottom strip
                col.Add(new Rectangle(new Point(EL.X, EL.Y + embedded.Height),
                                      new Size(embedded.Width, Height - (EL.Y + embedded.Height))));
                //Left strip
                col.Add(new Rectangle(new Point(0, 0), new Size(EL.X, Height)));
                //Right strip
                col.Add(new Rectangle(new Point(EL.X + embedded.Width, 0),
                                      new Size(Width - (EL.X + embedded.Width), Height)));
            }
            return col;
        }

        public void Dispose()
        {
            foreach (SkinScreen screen in Screens)
            {
                screen.Dispose();
            }
            if (auxWindow != null) auxWindow.Close();
            if (DropDownOverlay != null) DropDownOverlay.Dispose();
            // Unsubscribing from the static MediaManager events stops them from reaching this skin
            // after its screens and surfaces are gone.
            MediaManager.OnTrackChange -= Skin_TrackChanged;
            MediaManager.OnDirectoryChange -= Skin_DirectoryChanged;
        }
    } //End class
} //End Namespace
