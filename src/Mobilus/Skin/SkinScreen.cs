/*
 * Holds one screen of a skin: four background image names from XML attributes, plus arrays of
 * buttons, text areas, list boxes, sliders and embedded windows. UpdateInterfaceSurfaces builds
 * two full-size surfaces, the normal background and an "over" background handed to every child
 * when drawing. Each is made by blending a night image under a day image whose opacity follows the
 * ambient light level. IntegrityCheck, run with ParentSkin already set, builds these surfaces the
 * first time and checks the children; OnShow rebuilds them when the light level has changed, and
 * Render draws the background and then each kind of child in turn.
 */
#region

using System;
using System.Xml.Serialization;
using Mobilus.Helper;
using Mobilus.Skin.InterfaceObjects;

#endregion

namespace Mobilus.Skin
{
    [XmlRoot("SkinScreen")]
    public class SkinScreen : IDisposable
    {
        /// <summary>
        /// Set by SkinDefinition.IntegrityCheck; UpdateInterfaceSurfaces needs it for the surface
        /// size and the asset folder.
        /// </summary>
        public SkinDefinition ParentSkin;
        public string Name;
        /// <summary>
        /// Image names are relative to the skin's folder and are resolved through
        /// SkinManager.GetAssetPath.
        /// </summary>
        [XmlAttribute("DayImage")] public string BackgroundImageDay;

        [XmlAttribute("DayImageOver")] public string BackgroundImageDayOver;

        [XmlAttribute("NightImage")] public string BackgroundImageNight;

        [XmlAttribute("NightImageOver")] public string BackgroundImageNightOver;

        [XmlAttribute("IsAuxillary")] public bool IsAuxillary;

        [XmlAttribute("IsDropDown")] public bool IsDropdown;

        public CommandButton[] Buttons;

        public TextArea[] TextAreas;

        public Listbox[] ListBoxes;
        public Slider[] Sliders;
        public EmbeddedWindow[] Embeds;
        private SdlDotNet.Surface Background;

        private SdlDotNet.Surface BackgroundOver;
        /// <summary>
        /// -1 matches no real level, so the first OnShow always rebuilds the backgrounds.
        /// </summary>
        private int RenderedLightLevel = -1;

        /// <summary>
        /// Contains all of the interface elements of a Screen, propogating events down into the screen objects
        /// which handle their own events.
        /// </summary>
        public SkinScreen()
        {
        }

        public void MouseClickEvent(SdlDotNet.MouseButtonEventArgs e)
        {
            // Buttons and sliders see every button event, press or release, from any button; list
            // boxes see only primary-button presses.
            if (Buttons != null)
                foreach (CommandButton b in Buttons) b.OnClick(e);
            if (Sliders != null)
                foreach (Slider slider in Sliders) slider.OnClick(e);
            if (e.ButtonPressed && e.Button == SdlDotNet.MouseButton.PrimaryButton)
            {
                if (ListBoxes != null)
                    foreach (Listbox Lb in ListBoxes) Lb.OnClick(e);
            }
        }

        public void MouseMoveEvent(SdlDotNet.MouseMotionEventArgs e)
        {
            if (Sliders != null)
                foreach (Slider slider in Sliders) slider.OnMouseMove(e);
        }

        public void SetTextArea(string Name, string Text)
        {
            // Only the first text area with exactly this name, compared case-sensitively, is set.
            if (TextAreas != null)
                foreach (TextArea t in TextAreas)
                    if (t.Name == Name)
                    {
                        t.SetText(Text);
                        return;
                    }
        }

        public void Render(SdlDotNet.Surface sfc, bool Debug)
        {
            // Before the backgrounds are built nothing is drawn at all, not even the children.
            if (Background == null) return;
            // Children are drawn after the background in a fixed order (buttons, text areas, list
            // boxes, sliders, embeds), so later kinds paint over earlier ones where they overlap.
            sfc.Blit(Background);
            if (Buttons != null)
                foreach (CommandButton b in Buttons)
                    b.Render(sfc, BackgroundOver, Debug);

            if (TextAreas != null)
                foreach (TextArea t in TextAreas)
                    if (t != null) t.Render(sfc, BackgroundOver, Debug);
            if (ListBoxes != null)
                foreach (Listbox Lb in ListBoxes)
                    if (Lb != null) Lb.Render(sfc, BackgroundOver, Debug);
            if (Sliders != null)
                foreach (Slider slider in Sliders)
                    if (slider != null) slider.Render(sfc, BackgroundOver, Debug);
            if (Embeds != null)
                foreach (EmbeddedWindow embed in Embeds)
                    embed.Render(sfc, BackgroundOver, Debug);
        }

        public void UpdateInterfaceSurfaces()
        {
            // Light levels 0 to 1000 map to a day-image alpha of 0 to 255; level 500 gives 0.5 and
            // alpha 127, since the byte cast drops the fraction.
            double AmbientLightModifier = Environment.AmbientLightLevel/1000.0;
            RenderedLightLevel = Environment.AmbientLightLevel;
            string skinsPath = SkinManager.Current.GetSkinPath(ParentSkin.Name);
            SdlDotNet.Surface ImageSurface = null;
            SdlDotNet.Surface DayImageSurface = null;

            // The surfaces are created once at the skin size and reused, and each rebuild fills
            // them black before painting.
            if (Function.IsNull(Background))
                Background = new SdlDotNet.Surface(ParentSkin.Width, ParentSkin.Height);
            if (Function.IsNull(BackgroundOver))
                BackgroundOver = new SdlDotNet.Surface(ParentSkin.Width, ParentSkin.Height);
            //Do night takes the back seat... it only paints a background overlay if day is enabled so it doesn't 
            //affected "night" rendering



            Background.Lock();
            Background.Fill(System.Drawing.Color.Black);
            BackgroundOver.Lock();
            BackgroundOver.Fill(System.Drawing.Color.Black);

            //NIGHT BLOCK
            //No night background image
            if (BackgroundImageNight == null || BackgroundImageNight == "")
            {
                Log.Verbose("No Night Background Image (Off)");
                // Without a night image the main background stays black. The OVER block below
                // writes BackgroundOver again in every branch: fully for the red fill, and only
                // where the image covers for the blits.
                BackgroundOver.Fill(System.Drawing.Color.Blue);
            }
            else if (BackgroundImageDay == null || BackgroundImageDay == "")
            {
                //No day background, load only night background
                //like 24-7
                try
                {
                    ImageSurface =
                        new SdlDotNet.Surface(SkinManager.Current.GetAssetPath(ParentSkin.Name,
                                                                               BackgroundImageNight));
                }
                catch (Exception ex)
                {
                    MobilusApp.Die(ex.Message);
                }
                // With only a night image, the light level has no effect on this background.
                Background.Blit(ImageSurface);
                ImageSurface.Dispose();
                Log.Verbose("No Background Image Day, Loading" +
                            SkinManager.Current.GetAssetPath(ParentSkin.Name,
                                                             BackgroundImageNight));
            }
            else
            {
                //Draw Night Screen
                try
                {
                    ImageSurface =
                        new SdlDotNet.Surface(SkinManager.Current.GetAssetPath(ParentSkin.Name,
                                                                               BackgroundImageNight));
                }
                catch (Exception ex)
                {
                    MobilusApp.Die(ex.Message);
                }
                SdlDotNet.Surface LoadedSurface = ImageSurface;
                // The converted copy replaces the loaded surface, which is disposed at once.
                ImageSurface = ImageSurface.Convert(ImageSurface, false, true);
                LoadedSurface.Dispose();
                //Draw Day Screen
                try
                {
                    DayImageSurface =
                        new SdlDotNet.Surface(SkinManager.Current.GetAssetPath(ParentSkin.Name,
                                                                               BackgroundImageDay));
                }
                catch (Exception ex)
                {
                    MobilusApp.Die(ex.Message);
                }
                // Night is blitted first and the day image on top with light-dependent alpha, so
                // high levels show mostly the day image and low levels mostly the night one.
                DayImageSurface.SetAlpha(SdlDotNet.Alphas.SourceAlphaBlending, (byte) (255 * AmbientLightModifier));
                Background.Blit(ImageSurface);
                Background.Blit(DayImageSurface);
                ImageSurface.Dispose();
                DayImageSurface.Dispose();
            }

            //OVER BLOCK
            //No over, night only
            if (BackgroundImageNightOver == null || BackgroundImageNightOver == "")
            {
                // Without a night "over" image the over surface is solid red, whatever day "over"
                // image is set.
                BackgroundOver.Fill(System.Drawing.Color.Red);
            }
            else if (BackgroundImageDayOver == null || BackgroundImageDayOver == "")
            {
                //Night over only
                try
                {
                    ImageSurface =
                        new SdlDotNet.Surface(SkinManager.Current.GetAssetPath(ParentSkin.Name,
                                                                               BackgroundImageNightOver));
                }
                catch (Exception ex)
                {
                    MobilusApp.Die(ex.Message);
                }
                BackgroundOver.Blit(ImageSurface);
                ImageSurface.Dispose();
            }
            else
            {
                //Draw Night Screen
                try
                {
                    ImageSurface =
                        new SdlDotNet.Surface(SkinManager.Current.GetAssetPath(ParentSkin.Name,
                                                                               BackgroundImageNightOver));
                }
                catch (Exception ex)
                {
                    MobilusApp.Die(ex.Message);
                }
                SdlDotNet.Surface LoadedSurface = ImageSurface;
                ImageSurface = ImageSurface.Convert(ImageSurface, false, true);
                LoadedSurface.Dispose();
                //Draw Day Screen
                try
                {
                    DayImageSurface =
                        new SdlDotNet.Surface(SkinManager.Current.GetAssetPath(ParentSkin.Name,
                                                                               BackgroundImageDayOver));
                }
                catch (Exception ex)
                {
                    MobilusApp.Die(ex.Message);
                }
                // Same blend as the main background, with the same alpha.
                DayImageSurface.SetAlpha(SdlDotNet.Alphas.SourceAlphaBlending, (byte) (255 * AmbientLightModifier));

                BackgroundOver.Blit(ImageSurface);
                BackgroundOver.Blit(DayImageSurface);
                ImageSurface.Dispose();
                DayImageSurface.Dispose();
            }
            // The surfaces are unlocked in the reverse of the order they were locked.
            BackgroundOver.Unlock();
            Background.Unlock();
        }

        public SdlDotNet.Surface GetBackgroundSurface()
        {
            return Background;
        }

        //Returns integrity status, if whole screen is good, otherwise returns false
        public bool IntegrityCheck()
        {
            bool _integritystatus = true;
            Log.Debug("Initating SkinScreen Integrity Check");
            try
            {
                //Check essential interface pieces
                if (Function.IsNull(BackgroundImageDay)) Log.Debug("[" + Name + "] Background Image (Day) location is null/empty");
                if (Function.IsNull(BackgroundImageDayOver)) Log.Debug("[" + Name + "] Background Over Image (Day) location is null/empty");
                if (Function.IsNull(BackgroundImageNight)) Log.Debug("[" + Name + "] Background Image (Night) location is null/empty");
                if (Function.IsNull(BackgroundImageNightOver)) Log.Debug("[" + Name + "] Background Over Image (Night) location is null/empty");
                // The first check builds the backgrounds, so the image files are loaded here
                // rather than at first display.
                if (Function.IsNull(Background))
                {
                    Log.Debug("[" + Name + "] Background Surface is null, attempting to set to " + BackgroundImageDay);

                    UpdateInterfaceSurfaces();
                }

                if (Buttons != null)
                {
                    foreach (CommandButton Button in Buttons)
                    {
                        // The first failing button, text area or list box stops the check and
                        // returns false. Buttons get no ParentScreen here, unlike text areas and
                        // list boxes.
                        _integritystatus = Button.IntegrityCheck();
                        if (!_integritystatus)
                        {
                            Log.Exception("A Button reported a failed Integrity Test");
                            return _integritystatus;
                        }
                    }
                }
                else
                    Log.Debug("Button Collection is null");
                if (TextAreas != null)
                {
                    foreach (TextArea TA in TextAreas)
                    {
                        TA.ParentScreen = this; //Setup parent screen for object
                        _integritystatus = TA.IntegrityCheck();
                        if (!_integritystatus)
                        {
                            Log.Exception("A Text Area reported a failed Integrity Test");
                            return _integritystatus;
                        }
                    }
                }
                else
                    Log.Debug("Text Area Collection is null");
                if (ListBoxes != null)
                {
                    foreach (Listbox LB in ListBoxes)
                    {
                        LB.ParentScreen = this; //Setup parent screen for object
                        _integritystatus = LB.IntegrityCheck();
                        if (!_integritystatus)
                        {
                            Log.Exception("A Listbox reported a failed Integrity Test");
                            return _integritystatus;
                        }
                    }
                }
                else
                    Log.Debug("ListBoxes Collection is null");

                // Every embedded window is checked, and a failure among them is folded into the
                // result instead of returning early.
                if (Embeds != null)
                    foreach (EmbeddedWindow embed in Embeds)
                        _integritystatus &= embed.IntegrityCheck();
            }
            catch (Exception ex)
            {
                // Any exception from the children or from image loading is logged and handed to
                // MobilusApp.Die.
                Log.Exception(ex);
                MobilusApp.Die(ex.Message);
            }
            return _integritystatus;
        }

        #region Events

        /// <summary>
        /// Backgrounds are rebuilt only when the ambient light level differs from the one they were
        /// built for; then every child is told it is shown.
        /// </summary>
        public void OnShow()
        {
            //Trigger Background rendering
            if (RenderedLightLevel != Environment.AmbientLightLevel) UpdateInterfaceSurfaces();
            if (ListBoxes != null)
                foreach (Listbox l in ListBoxes)
                    l.OnShow();
            if (Buttons != null)
                foreach (CommandButton b in Buttons)
                    b.OnShow();
            if (TextAreas != null)
                foreach (TextArea t in TextAreas)
                    t.OnShow();
            if (Sliders != null)
                foreach (Slider s in Sliders)
                    s.OnShow();
            if (Embeds != null)
                foreach (EmbeddedWindow e in Embeds)
                    e.OnShow();
        }

        /// <summary>
        /// Only the embedded windows are told that the screen is hidden.
        /// </summary>
        public void OnHide()
        {
            if (Embeds != null)
                foreach (EmbeddedWindow e in Embeds)
                    e.OnHide();
        }

        #endregion

        /// <summary>
        /// Only the two background surfaces are released; the children are not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (Background != null) Background.Dispose();
            if (BackgroundOver != null) BackgroundOver.Dispose();
        }
    } //End class
} //End Namespace
