/*
 * Tests of the skin's screens and controls: listbox scrolling and selection, screen switching and
 * the drop-down menu, the skin list and skin activation, night images, command parsing, polygon
 * hit tests, and commands that name unknown objects. Most of them start the program in a fresh
 * MobilusHome directory and click the Classic skin at fixed pixel positions. They then compare
 * listbox fields, active screen names, text-area text or pixels of the saved screen BMP with the
 * skin's own image files. Others build CommandInfo, Mobigon or Listbox objects directly. The
 * helpers read selected item names and the private Text of text areas on the Skins screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Mobilus.Helper;
using Mobilus.Media;
using Mobilus.Skin;
using Mobilus.Skin.InterfaceObjects;
using Xunit;

namespace Mobilus.Tests
{
    public class ScreenTests
    {
        /// <summary>
        /// Only valid after a Start has set SkinManager.Current.
        /// </summary>
        private static SkinDefinition Skin { get { return SkinManager.Current.ActiveSkin; } }
        private static void C(int x, int y) { MobilusHome.Click(x, y); }

        [Fact]
        public void ListboxButtonsScrollSelectAllDeselectAllAndSelectThePlayingTrack()
        {
            MobilusHome.Make();
            var seen = new List<object>();
            MobilusHome.Start(() =>
            {
                // Three ListDown steps reach scroll position 27, so one ListUp, 9 less, leaves 18.
                C(610, 346); C(610, 346); C(610, 346); // ListDown
                seen.Add(Skin.GetListbox("MusicList").GetFieldValue("ScrollPosition"));
                C(610, 120); // ListUp
                seen.Add(Skin.GetListbox("MusicList").GetFieldValue("ScrollPosition"));
                C(747, 440); // Lists
                C(690, 105); // SelectAll
                seen.Add(Selected(Skin.GetListbox("TrackPick")));
                // This button deselects all, leaving an empty selection string.
                C(690, 165);
                seen.Add(Selected(Skin.GetListbox("TrackPick")));
                // Selects the item whose value is the current track's file.
                C(690, 225); // SelectValue(Music.Player.CurrentTrackFile)
                seen.Add(Selected(Skin.GetListbox("TrackPick")));
                // The run ends with the current track's row selected by its name, which the last
                // two assertions check.
                C(690, 165); C(690, 285); // DeselectAll, SelectText(Music.Player.CurrentTrackName)
            });
            Listbox pick = Skin.GetListbox("TrackPick");
            // The current folder holds the two generated Album One tones.
            Assert.Equal(2, pick.Items.Count);
            Assert.Equal(new object[] { 27, 18, Selected(pick, true), "", Selected(pick) }, seen);
            Assert.Equal(MediaManager.Current.CurrentMedia.Items[MediaManager.Current.CurrentTrackID].GetFullPath(), pick.GetValue(Selected(pick)));
            // IntegrityCheck replaces a null Items with an empty list instead of failing.
            pick.Items = null; // as a listbox with no Items element
            Assert.True(pick.IntegrityCheck());
            Assert.Empty(pick.Items);
        }

        [Fact]
        public void ScreenButtonsSwitchScreensAndTheMenuDropsDownAndHides()
        {
            MobilusHome.Make();
            var screens = new List<string>();
            MobilusHome.Start(() =>
            {
                // Each screen button is followed by Back, so every second entry is Main.
                foreach (int x in new[] { 590, 705, 668, 705 }) // Skins, Back, Stereo, Back
                {
                    C(x, 440);
                    screens.Add(Skin.ActiveScreen.Name);
                }
                // The menu slides down over frames, so the clicks wait for it to finish.
                C(752, 320); // Menu drops down and takes the clicks
                Thread.Sleep(1000);
                C(500, 130); // the menu's Lists; the menu slides away
                screens.Add(Skin.ActiveScreen.Name);
                Thread.Sleep(1500);
                C(705, 440); // Lists' Back
                screens.Add(Skin.ActiveScreen.Name);
                C(752, 320);
                Thread.Sleep(1000);
                // Once Hide has finished, the Main screen's buttons take clicks again, which the
                // final Skins entry shows.
                C(695, 130); // Hide
                Thread.Sleep(1500);
                C(590, 440); // Main's Skins
            });
            screens.Add(Skin.ActiveScreen.Name);
            Assert.Equal(new[] { "Skins", "Main", "Stereo", "Main", "Lists", "Main", "Skins" }, screens);
        }

        [Fact]
        public void SkinListShowsInfoAndActivatesNightForThisAndTheNextStart()
        {
            string dir = MobilusHome.Make(), skin = dir + "/Skins/Classic/skin.xml";
            // Writes a stale item into the listbox of the screen before Stereo in skin.xml, which
            // the program must replace when it fills the list.
            File.WriteAllText(skin, File.ReadAllText(skin).Replace("<Items />\n        </Listbox>\n      </ListBoxes>\n    </SkinScreen>\n    <SkinScreen DayImage=\"stereo",
                "<Items xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><anyType xsi:type=\"ListboxItem\"><Name>An old item of the skin</Name><Value>x</Value></anyType></Items></Listbox></ListBoxes></SkinScreen><SkinScreen DayImage=\"stereo"));
            var seen = new List<object>();
            MobilusHome.Start(() =>
            {
                C(590, 440); C(705, 440); C(590, 440); // Skins, Back, Skins: the list is filled anew
                Listbox list = Skin.GetListbox("SkinList");
                // The list holds two entries, with no trace of the stale one.
                seen.Add(list.Items.Count);
                seen.Add(MobilusHome.Pixel(290, 90) == MobilusHome.ImagePixel("Classic/skins_day.png", 290, 90)); // the old item is not drawn
                // Rows start at y 91 and are 22 px apart, so the click lands on the Night row
                // wherever it is in the list.
                C(100, 91 + 22 * list.Items.IndexOf(list.GetItem("Night")));
                seen.Add(Text("Name"));
                seen.Add(Text("Description"));
                C(430, 440); // Activate
            });
            Assert.Equal(new object[] { 2, true, "Night", "Dark red placeholder skin" }, seen);
            Assert.Equal("Night", Skin.Name);
            Assert.Equal("Skins", Skin.ActiveScreen.Name);
            // Activation writes StartingSkin to config.xml, which is what the second start below
            // reads.
            Assert.Contains("<StartingSkin>Night</StartingSkin>", File.ReadAllText(dir + "/Config/config.xml"));
            MobilusHome.Start();
            Assert.Equal("Night", Skin.Name);
        }

        [Fact]
        public void AtLightZeroEveryScreenAndTheMenuShowTheirNightImages()
        {
            MobilusHome.Make();
            // Set before Start so the program reads it at startup; the finally block undoes it,
            // and AmbientLightLevel keeps no leftover level for later tests.
            System.Environment.SetEnvironmentVariable("PHIDGET_SENSORS", "0=0");
            try
            {
                MobilusHome.Start(() => C(590, 440)); // Skins
                Assert.Equal(MobilusHome.ImagePixel("Classic/skins_night.png", 400, 395), MobilusHome.Pixel(400, 395));
                Skin.DropDownScreen("Menu");
                // The drop-down slides over several frames, so twenty renders leave it fully shown
                // before its pixel is read.
                for (int i = 0; i < 20; i++) Skin.Render(SdlDotNet.Video.Screen, false);
                Assert.Equal(MobilusHome.ImagePixel("Classic/menu_night.png", 400, 200), MobilusHome.Pixel(400, 200));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("PHIDGET_SENSORS", null);
                Mobilus.Environment.AmbientLightLevel = 1000;
            }
        }

        [Fact]
        public void CommandsSplitIntoScreenNamespaceObjectCommandArgumentAndSubCommand()
        {
            CommandInfo c = new CommandInfo("Screen.Main.ShowScreen(Skins)");
            // Without a screen prefix the first part is the namespace; the text in parentheses is
            // the argument.
            Assert.Equal(new[] { null, "Screen", "Main", "ShowScreen", "Skins" }, new[] { c.Screen, c.NameSpace, c.Object, c.Command, c.Argument });
            Assert.Null(c.SubCommand);
            c = new CommandInfo("Main.Listbox.MusicList.Scroll(-1)");
            Assert.Equal(new[] { "Main", "Listbox", "MusicList", "Scroll", "-1" }, new[] { c.Screen, c.NameSpace, c.Object, c.Command, c.Argument });
            c = new CommandInfo("Screen.Menu.HideDropDown");
            // A command without parentheses gets an empty argument rather than null.
            Assert.Equal(new[] { "HideDropDown", "" }, new[] { c.Command, c.Argument });
            // An argument that is itself a command is parsed into a SubCommand with its own parts.
            c = new CommandInfo("Skin.SkinList.ActivateSkin(Listbox.SkinList.SelectedValue)").SubCommand;
            Assert.Equal(new[] { "Listbox", "SkinList", "SelectedValue", "" }, new[] { c.NameSpace, c.Object, c.Command, c.Argument });
        }

        [Fact]
        public void PolygonButtonsTakeOnlyPointsInsideTheirOutline()
        {
            Mobigon l = new Mobigon(new[] { 0, 0, 100, 0, 100, 100, 60, 100, 60, 40, 0, 40 }); // a mirrored L
            // (20, 20) is in the top bar and (80, 80) in the right leg; (20, 80) lies in the notch
            // and (150, 20) beyond the right edge, so exactly the points with X == Y are inside.
            foreach (var p in new[] { new Point(20, 20), new Point(80, 80), new Point(20, 80), new Point(150, 20) }) // (20, 80): in the notch
                Assert.Equal(p.X == p.Y, Geometry.PolygonContainsPoint(l, p));
        }

        [Fact]
        public void SingleSelectListsKeepOneItemAndMultiSelectListsGather()
        {
            // Items a and c share the value v1 and b has v2.
            Listbox lb = List(true);
            // A single-select list keeps only the first match, a.
            lb.SelectValue("v1");
            Assert.Equal("a", Selected(lb));
            lb.SelectText("b");
            lb.SelectAll(); // ignored by a single-select list
            Assert.Equal("b", Selected(lb));

            lb = List(false);
            lb.SelectValue("v1");
            // A multi-select list selects every item with the value, a and c.
            Assert.Equal("a,c", Selected(lb));
            lb.SelectText("b");
            Assert.Equal("a,b,c", Selected(lb));
            lb.DeSelectAll();
            Assert.Equal("", Selected(lb));
            // The command names the listbox Pick, which is the sender passed in here.
            SystemCommandEvent.ExecuteCommand("Listbox.Pick.SelectAll", lb); // the sending listbox itself
            Assert.Equal("a,b,c", Selected(lb));
        }

        [Fact]
        public void AnUnknownSkinListboxOrVariableChangesNothing()
        {
            string dir = MobilusHome.Make();
            MobilusHome.Start(() => C(590, 440)); // Skins
            foreach (string screen in new[] { "Skins", "Stereo" }) // the Stereo screen has no listbox
            {
                Skin.ShowScreen(screen);
                // Each command names either a listbox or a variable that does not exist.
                foreach (string c in new[] { "Listbox.SkinList.SelectValue(Music.Player.Nothing)", "Listbox.Nowhere.Scroll(1)", "Listbox.Nowhere.SelectAll",
                    "Skin.SkinList.ShowSkinInfo(Listbox.Nowhere.SelectedValue)", "Music.Player.Play(Listbox.Nowhere.SelectedValue)" })
                    SystemCommandEvent.ExecuteCommand(c, null);
            }
            // Neither an unknown skin name for activation nor one for info switches the skin.
            SystemCommandEvent.ExecuteCommand("Skin.SkinList.ActivateSkin(Nowhere)", null);
            SkinManager.Current.ShowSkinInfo("Nowhere");
            Assert.Equal("Classic", Skin.Name);
            // Skin info for an unknown name shows --Invalid-- in the Name area.
            Assert.Equal("--Invalid--", Text("Name"));
            // The Play with an unknown listbox is logged as failed once in each of the two passes.
            Assert.Equal(2, Regex.Matches(MobilusHome.Log(), "Play command failed").Count);
            Assert.Contains("<StartingSkin>Classic</StartingSkin>", File.ReadAllText(dir + "/Config/config.xml"));
            Assert.Contains("skin does not exist! [Nowhere]", MobilusHome.Log());
        }

        [Fact]
        public void TheDropDownSlidesItsBottomEdgeDownToHalfHeightAndBackUp()
        {
            MobilusHome.Make();
            MobilusHome.Start();
            // With an unknown screen name nothing drops down, so the single frame finds no border.
            Skin.DropDownScreen("Nowhere");
            Assert.Equal(new[] { -1 }, Frames(e => false));
            Skin.DropDownScreen("Menu");
            // Frames are rendered while the border is above row 239, the border's row in the menu
            // image.
            var down = Frames(e => e < 239);
            Skin.HideDropDown();
            // Frames are rendered while the border is visible at all.
            var up = Frames(e => e >= 0);
            string all = string.Join(",", down.Concat(up));
            // The first frame already shows the edge, the slide stops at 239, and the last up
            // frame no longer shows the menu.
            Assert.True(down[0] > 0 && down.Last() == 239 && up.Last() == -1, all);
            for (int i = 1; i < down.Count; i++) Assert.True(down[i] > down[i - 1], all);
            for (int i = 1; i < up.Count; i++) Assert.True(up[i] < up[i - 1], all);
        }

        // Renders frames while `more` holds for the row (column 400) of the menu's bottom border, -1 if not shown
        private static List<int> Frames(System.Func<int, bool> more)
        {
            // The border's colour is taken from row 239 of the menu image, and the lighter colour
            // two rows above it.
            Color border = MobilusHome.ImagePixel("Classic/menu_day.png", 400, 239), light = MobilusHome.ImagePixel("Classic/menu_day.png", 400, 237);
            var edges = new List<int>();
            do
            {
                Skin.Render(SdlDotNet.Video.Screen, false);
                MobilusHome.Pixel(0, 0); // saves the screen to screen.bmp
                // The edge is the lowest row at column 400 with two border-coloured pixels below a
                // light one; starting at row 2 keeps y − 2 inside the bitmap, and -1 means none
                // was found.
                using (Bitmap b = new Bitmap(MobilusHome.Dir + "/screen.bmp"))
                    edges.Add(Enumerable.Range(2, b.Height - 2).Where(y => b.GetPixel(400, y) == border && b.GetPixel(400, y - 1) == border && b.GetPixel(400, y - 2) == light).DefaultIfEmpty(-1).Last());
            } while (more(edges.Last()) && edges.Count < 60);
            return edges;
        }

        private static Listbox List(bool single)
        {
            // Items must be a list before AddItem is called.
            Listbox lb = new Listbox { Name = "Pick", SingleSelect = single, Items = new ArrayList() };
            foreach (string n in new[] { "a", "b", "c" }) lb.AddItem(n, n == "b" ? "v2" : "v1");
            return lb;
        }

        private static string Selected(Listbox lb, bool all = false)
        {
            // With all set, every item's name is listed whether or not it is selected.
            return string.Join(",", lb.Items.Cast<ListboxItem>().Where(i => i.Selected || all).Select(i => i.Name));
        }

        private static string Text(string area)
        {
            // Reads from the Skins screen whatever screen is active, by reflection on TextArea's
            // private Text field.
            TextArea t = Skin.Screens.First(s => s.Name == "Skins").TextAreas.First(a => a.Name == area);
            return (string) typeof(TextArea).GetField("Text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(t);
        }
    }
}
