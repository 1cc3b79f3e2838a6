/*
 * Tests of media indexing, tag reading, track-string formatting and playback. Most of them build a
 * fresh MobilusHome directory, start the program in it, click through the Classic skin with pushed
 * SDL events, and then check the state left after Escape ends the run: MediaManager's items and
 * current track, listbox contents, the log's "Playing" lines and SDL_mixer's state. Sample points
 * MediaDirectory at the repository's Music folder. The other program tests use the four generated
 * tones: two tagged ones in Album One, and two untagged ones plus a text file in Album Two. A few
 * tests call Config, MediaTag and MediaManager directly without starting the program.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Mobilus.FMod;
using Mobilus.Media;
using Mobilus.Skin;
using Mobilus.Skin.InterfaceObjects;
using Tao.Sdl;
using Xunit;

namespace Mobilus.Tests
{
    public class MusicTests
    {
        // The shipped sample music: 3 to 5 s tracks
        static string Sample() { return MobilusHome.Make("<MediaDirectory>.*</MediaDirectory>", "<MediaDirectory>" + MobilusHome.Root + "/Music</MediaDirectory>"); }
        /// <summary>
        /// Reads the index of the last start, which stays in MediaManager.Current after
        /// MobilusApp.Main returns.
        /// </summary>
        static MediaItem[] Items { get { return MediaManager.Current.CurrentMedia.Items; } }
        /// <summary>
        /// Single throws unless exactly one indexed item has this file name, so a duplicate or a
        /// missing file fails the test here.
        /// </summary>
        static MediaItem Item(string file) { return Items.Single(i => i.Filename == file); }
        static SkinScreen Screen(string name) { return SkinManager.Current.ActiveSkin.Screens.First(s => s.Name == name); }
        /// <summary>
        /// Lists the display names of the first listbox on the named screen of the active skin, in
        /// list order.
        /// </summary>
        static string[] Names(string screen) { return Screen(screen).ListBoxes[0].Items.Cast<ListboxItem>().Select(i => i.Name).ToArray(); }
        /// <summary>
        /// Reads the private Text field of Main's third text area by reflection, as it holds the
        /// current track's display string.
        /// </summary>
        static string CurrentTrackText() { return (string) typeof(TextArea).GetField("Text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Screen("Main").TextAreas[2]); }
        /// <summary>
        /// Collects the absolute paths of the "] Playing /..." log lines in order; MobilusHome.Log
        /// disposes the program's log before reading the file.
        /// </summary>
        static string[] Played() { return Regex.Matches(MobilusHome.Log(), @"\] Playing (/.*)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray(); }

        [Fact]
        public void IndexHoldsMediaFilesWithTagsNamedByTracklistFormatOrFileName()
        {
            Sample();
            string[] first = null;
            // Main's list is read before the NextDirectory click and again after the run, so the
            // two reads together cover both folders.
            MobilusHome.Start(() => { first = Names("Main"); MobilusHome.Click(513, 440); }); // NextDirectory lists the other folder

            Assert.Equal(6, Items.Length); // not notes.txt
            MediaItem m = Item("02-middle-tone.ogg");
            MediaTag t = m.Tag, u = Item("03-untagged-tone.wav").Tag;
            // Directory is stored relative to MediaDirectory with a leading slash, and LengthMS is
            // 5000 for the 5 s middle tone.
            Assert.Equal("/Album One|The Test Tones|Album One|Middle Tone|2|2005|Electronic|Mobilus Records|5000", string.Join("|", m.Directory, t.Artist, t.Album, t.TrackName, t.TrackNumber, t.Year, t.Genre, t.Publisher, t.LengthMS));
            // An untagged file gets empty strings rather than nulls, yet its 3000 ms length is
            // still read.
            Assert.Equal("|||3000", string.Join("|", u.Artist, u.Album, u.TrackName, u.LengthMS));
            // Tagged tracks appear as "track. artist - title" and the untagged one by its file
            // name; sorting makes the check independent of which folder came first.
            Assert.Equal(new[] { "03-untagged-tone.wav", "1. Sine Wave Trio - Square Deal", "1. The Test Tones - Low Tone", "2. Sine Wave Trio - Triangle Song", "2. The Test Tones - Middle Tone", "3. The Test Tones - High Tone" },
                         first.Concat(Names("Main")).OrderBy(n => n));
            Assert.Equal("", SoundManager.Current.GetTagForItem(MobilusHome.Root + "/Music/Album Two/notes.txt").TrackName); // not null
        }

        [Fact]
        public void PlaybackButtonsStepTracksAndFoldersAndAnEndedTrackIsFollowedByTheNext()
        {
            Sample();
            // Both start at the opposite of the expected value, so a user action that never ran
            // fails the assertion.
            int paused = 0, playing = 1;
            MobilusHome.Start(() =>
            {
                MobilusHome.Click(45, 440); // Play
                // Waits up to 8 s for the first track to end and the index to move on to track 1.
                for (int i = 0; i < 80 && MediaManager.Current.CurrentTrackID == 0; i++) Thread.Sleep(100);
                foreach (int x in new[] { 279, 357, 513, 435, 123 }) MobilusHome.Click(x, 440); // Back, Next, NextDirectory, PrevDirectory, Pause
                paused = SdlMixer.Mix_PausedMusic();
                foreach (int y in new[] { 158, 158, 212, 266 }) MobilusHome.Click(752, y); // VolumeDown x2, AdjustVolume(-20), Mute
                MobilusHome.Click(201, 440); // Stop
                playing = SdlMixer.Mix_PlayingMusic();
            });

            // Play gives 0, its end gives 1, Back gives 0, Next gives 1, NextDirectory gives 3
            // (the first item of the next folder) and PrevDirectory gives 0; Pause and Stop log
            // nothing.
            Assert.Equal(new[] { 0, 1, 0, 1, 3, 0 }.Select(i => Items[i].GetFullPath()), Played());
            // Mix_VolumeMusic(-1) only queries the volume, which Mute has set to 0.
            Assert.Equal(new[] { 1, 0, 0 }, new[] { paused, playing, SdlMixer.Mix_VolumeMusic(-1) }); // muted
            // From 1.0, two VolumeDown steps reach 0.9 and AdjustVolume(-20) reaches 0.7; Mute
            // leaves the stored master volume alone.
            Assert.Equal(0.7, SoundManager.Current.GetVariable("Master.Volume"));
            // After Stop, the current-track text still shows the last track played, Items[0].
            Assert.Equal(MediaManager.Current.FormatMediaString(Items[0]), CurrentTrackText());
        }

        [Fact]
        public void MusicListShowsTheCurrentFolderAndAClickedItemPlays()
        {
            Sample();
            string[] picks = null;
            // picks is read on the Lists screen before Back; the row at y 107 is the second row of
            // Main's list.
            MobilusHome.Start(() => { MobilusHome.Click(747, 440); picks = Names("Lists"); MobilusHome.Click(705, 440); MobilusHome.Click(300, 107); }); // Lists, Back, second item

            // Main lists only the current folder, which is the first three items in index order,
            // each formatted by FormatMediaString.
            Assert.Equal(Items.Take(3).Select(MediaManager.Current.FormatMediaString), Names("Main"));
            Assert.Equal(Names("Main"), picks);
            // The clicked row's value, the track's full path, becomes the listbox's SelectedValue.
            Assert.Equal(Items[1].GetFullPath(), Screen("Main").ListBoxes[0].GetFieldValue("SelectedValue"));
            Assert.Equal(new[] { Items[1].GetFullPath() }, Played());
            Assert.Equal(Names("Main")[1], CurrentTrackText());
        }

        [Fact]
        public void AFolderOfOneTrackListsThatTrack()
        {
            // With Album Two and the High tone removed, the index holds the single tone in Album
            // One.
            string dir = MobilusHome.Make();
            Directory.Delete(dir + "/Music/Album Two", true);
            File.Delete(dir + "/Music/Album One/02 High.wav");
            // FromArgb with three arguments is opaque, and row starts at 0, which never equals it.
            int selected = System.Drawing.Color.FromArgb(255, 220, 0).ToArgb(), row = 0; // the list's SelectedBackColor
            MobilusHome.Start(() =>
            {
                MobilusHome.Click(300, 89); // select the one item
                // Polls the row's pixel up to 30 times, 100 ms apart.
                for (int i = 0; i < 30 && row != selected; i++, Thread.Sleep(100)) row = MobilusHome.Pixel(11, 81).ToArgb(); // a slow machine draws it later
            });

            Assert.Equal(selected, row); // its SelectedBackColor is drawn
        }

        [Fact]
        public void ATrackEndingInTheSameFolderKeepsTheListsSelections()
        {
            // The generated tones are 4000 samples at 8000 Hz, i.e. 0.5 s each, so the first track
            // ends within the wait below.
            MobilusHome.Make();
            bool[] selected = null;
            MobilusHome.Start(() =>
            {
                foreach (int x in new[] { 747, 690, 45 }) MobilusHome.Click(x, x == 690 ? 105 : 440); // Lists, Select all, Play
                // Waits up to 5 s for CurrentTrackID to leave 0.
                for (int i = 0; i < 50 && MediaManager.Current.CurrentTrackID == 0; i++) Thread.Sleep(100);
                Thread.Sleep(200);
                selected = Screen("Lists").ListBoxes[0].Items.Cast<ListboxItem>().Select(i => i.Selected).ToArray();
            });

            Assert.Equal(1, MediaManager.Current.CurrentTrackID); // the first track ended, the second of its folder plays
            // Both Lists rows are still selected after the player moved to the second track of the
            // same folder.
            Assert.Equal(new[] { true, true }, selected);
        }

        [Theory]
        [InlineData(false, 0.0, 0.5)]
        [InlineData(true, 0.5, 0.75)] // a horizontal one from 0.5, laid along the top band at x 300
        public void VolumeSliderStartsAtTheVolumeAndDraggingSetsIt(bool across, double min, double half)
        {
            // The theory runs twice: once on the shipped vertical volume slider, and once with it
            // rewritten into a horizontal one.
            string skin = MobilusHome.Make() + "/Skins/Classic/skin.xml";
            if (across) File.WriteAllText(skin, File.ReadAllText(skin).Replace("Width=\"40\" Height=\"290\" SliderHeight=\"30\" Orientation=\"Vertical\"", "Width=\"290\" Height=\"40\" SliderHeight=\"30\" Orientation=\"Horizontal\"")
                .Replace("<Location X=\"660\" Y=\"80\" /><MinValue>0", "<Location X=\"300\" Y=\"0\" /><MinValue>0.5"));
            int start = 0;
            var volumes = new List<object>();
            MobilusHome.Start(() =>
            {
                // x above 720 selects the volume column at y 158; the Stereo and Back clicks
                // return to Main.
                foreach (int x in new[] { 752, 752, 669, 705 }) MobilusHome.Click(x, x > 720 ? 158 : 440); // VolumeDown x2 (0.9), Stereo, Back
                // start is the knob's offset along its track, read from Main's first slider.
                start = (int) Screen("Main").Sliders[0].GetFieldValue("");
                // Each drag presses at its first position, moves through the remaining ones and
                // releases at the last.
                foreach (int[] drag in new[] { new[] { start + 15, 100, 145 }, new[] { 145, 600 } }) // grabbed 15 px into the knob: to half way, to the end
                {
                    Mouse(Sdl.SDL_MOUSEBUTTONDOWN, drag[0], across);
                    foreach (int to in drag.Skip(1)) Mouse(Sdl.SDL_MOUSEMOTION, to, across);
                    Mouse(Sdl.SDL_MOUSEBUTTONUP, drag.Last(), across);
                    volumes.Add(SystemCommandEvent.GetVariable("Sound.Master.Volume"));
                }
            });

            // The track is 290 − 30 = 260 px long; vertically (0.9 − 0) / 1 × 260 = 234, and
            // horizontally (0.9 − 0.5) / 0.5 × 260 = 208, so start must sit at that value or 1 px
            // below it.
            Assert.InRange((0.9 - min) / (1 - min) * 260 - start, 0, 1); // 0.9 along the track, less the knob's 30
            // Grabbed 15 px into the knob and moved to 145, the knob sits at 130, half the track,
            // giving min + 0.5 × (1 − min); the move to 600 passes the end and gives 1.0.
            Assert.Equal(new object[] { half, 1.0 }, volumes); // knob at 130 of 260, then at the end
            // At master volume 1.0 the mixer is at 128, SDL_mixer's maximum.
            Assert.Equal(128, SdlMixer.Mix_VolumeMusic(-1));
            Assert.Equal(0.0, SystemCommandEvent.GetVariable("Sound.Master.Balance"));
        }

        /// <summary>
        /// along is the offset along the slider. The horizontal slider is at (300, 0) and 40 high,
        /// so y 20 is its middle. The vertical one is at (660, 80) and 40 wide, so x 680 is its
        /// middle.
        /// </summary>
        static void Mouse(int type, int along, bool across)
        {
            Sdl.SDL_Event e = new Sdl.SDL_Event();
            e.type = e.button.type = (byte) type; // a motion event holds x and y where a button event does
            e.button.x = (short) (across ? 300 + along : 680); e.button.y = (short) (across ? 20 : 80 + along);
            Sdl.SDL_PushEvent(out e);
            // Gives the program's loop time to handle the event before the next one is pushed.
            Thread.Sleep(200);
        }

        [Fact]
        public void PlayOfAFolderSelectionPlaysItsFirstTrack()
        {
            string dir = Sample(), skin = dir + "/Skins/Classic/skin.xml", item = "<anyType xsi:type=\"ListboxItem\"><Name>{0}</Name><Value>{0}</Value></anyType>";
            // Lists' listbox holds folders (as indexed, a full path, a wrong one) and plays the one clicked
            File.WriteAllText(skin, new Regex("DataSourceCommand=\"Music.TrackPick.GetMusicList\">(.*?)<Items />", RegexOptions.Singleline).Replace(File.ReadAllText(skin),
                "OnSelectCommand=\"Music.TrackPick.Play(Listbox.TrackPick.SelectedValue)\">$1<Items xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" + string.Format(item, "/Album Two") + string.Format(item, MobilusHome.Root + "/Music/Album One") + string.Format(item, "/No Such") + "</Items>"));
            // After Lists is opened, the rows at y 89, 107 and 125 are the three folder items in
            // order.
            MobilusHome.Start(() => { foreach (int y in new[] { 440, 89, 107, 125 }) MobilusHome.Click(y == 440 ? 747 : 200, y); });

            // The first indexed item of each folder is what a folder selection is expected to
            // play.
            string two = Items.First(i => i.Directory == "/Album Two").GetFullPath(), one = Items.First(i => i.Directory == "/Album One").GetFullPath();
            Assert.Equal(new[] { two, one, one }, Played()); // no such folder: the current track again
            // A folder given by its full path still leaves CurrentDirectory in the relative form.
            Assert.Equal("/Album One", MediaManager.Current.CurrentDirectory);
        }

        [Fact]
        public void TrackAndFolderStepsStopAtTheEdgesOfTheIndex()
        {
            MobilusHome.Make();
            // Without a user action, Escape follows as soon as the window is up; the manager keeps
            // its state after Main returns.
            MobilusHome.Start();
            SkinManager.Current.ActiveSkin.ShowScreen("Stereo"); // tracks change on a screen with no listbox
            int[] ids = "Back PrevDirectory NextDirectory NextDirectory Next Next PrevDirectory NextDirectory Back".Split(' ')
                .Select(c => { SystemCommandEvent.ExecuteCommand("Music.Player." + c, null); return MediaManager.Current.CurrentTrackID; }).ToArray();

            // The tones are indexed 0–1 in Album One and 2–3 in Album Two. Back and PrevDirectory
            // stay at 0, NextDirectory moves to 2 and then stays there, Next moves to 3 and then
            // stays there, PrevDirectory goes to 0, NextDirectory goes to 2, and Back crosses the
            // folder edge to 1.
            Assert.Equal(new[] { 0, 0, 2, 2, 3, 3, 0, 2, 1 }, ids);
            Assert.Equal(Items[1].Directory, MediaManager.Current.CurrentDirectory);
            MediaManager.Current.CurrentTrackID = 3; // the index itself stays at its edges
            // At the last item NextTrack returns null and leaves the position unchanged.
            Assert.Null(MediaManager.Current.NextTrack());
            Assert.Equal(3, MediaManager.Current.CurrentTrackID);
            MediaManager.Current.CurrentTrackID = 0;
            Assert.Null(MediaManager.Current.PreviousTrack());
            Assert.Equal(0, MediaManager.Current.CurrentTrackID);
        }

        [Fact]
        public void SecondStartReadsTheMediaCacheInsteadOfIndexing()
        {
            // Make deleted media.xml, so this first start indexes the tones and writes the cache.
            string dir = MobilusHome.Make();
            MobilusHome.Start();
            // Renaming a title only in the cache shows whether the second start read it.
            File.WriteAllText(dir + "/Config/media.xml", File.ReadAllText(dir + "/Config/media.xml").Replace("\"Low Tone\"", "\"Cached Tone\""));
            MobilusHome.Start();

            // Only the first start logged the indexing of the four tones.
            Assert.Single(Regex.Matches(File.ReadAllText(dir + "/bin/mobilus.log"), "Indexing 4 tracks"));
            Assert.Equal("1. The Testers - Cached Tone", MediaManager.Current.FormatMediaString(Item("01 Low.wav")));
            // 4000 samples at 8000 Hz give 500 ms, here taken from the cache.
            Assert.Equal(500, Item("01 Low.wav").Tag.LengthMS);
        }

        [Fact]
        public void MediaExtensionsMatchInAnyCase()
        {
            Config c = (Config) Helper.XMLSerialize.DeSerializeObject(typeof(Config), MobilusHome.Root + "/Config/config.xml");
            // Matching ignores case, and a file with no extension is not media.
            Assert.Equal(new[] { true, true, true, false, false }, new[] { ".ogg", ".OGG", ".Mp3", ".txt", "" }.Select(c.IsMediaExtension));
        }

        [Fact]
        public void TagFieldNamesFillTheirMediaTagFields()
        {
            MediaTag t = new MediaTag();
            // Each of the first eight names fills one field; TXXX fills none of the checked ones.
            foreach (string f in "TIT2 TALB TPE1 YEAR COMMENT GENRE TRCK TPUB TXXX".Split(' ')) t.AssignData(f, f);
            Assert.Equal("TIT2 TALB TPE1 YEAR COMMENT GENRE TRCK TPUB", string.Join(" ", t.TrackName, t.Album, t.Artist, t.Year, t.Comment, t.Genre, t.TrackNumber, t.Publisher));
            // These alternative names overwrite the same four fields.
            foreach (string f in "title Album TPE2 track".Split(' ')) t.AssignData(f, f);
            Assert.Equal("title Album TPE2 track", string.Join(" ", t.TrackName, t.Album, t.Artist, t.TrackNumber));
        }

        [Fact]
        public void TracklistFormatFillsEveryFieldOrFallsBackToTheFileName()
        {
            // Setting Config.Current directly lets a MediaManager format strings without a start.
            Config.Current = new Config { TracklistFormat = "%TRACKNUM%/%ARTIST%/%TRACKNAME%/%ALBUM%/%YEAR%/%GENRE%/%PUBLISHER%/%LENGTH%" };
            MediaManager mm = new MediaManager();
            MediaTag tag = new MediaTag { Artist = "Ar", Album = "Al", TrackName = "Ti", TrackNumber = "7", Year = "2005", Genre = "Ge", Publisher = "Pu", LengthMS = 2500 };
            // 2500 ms is shown as 2.5 seconds with the current culture's N2 format.
            Assert.Equal("7/Ar/Ti/Al/2005/Ge/Pu/" + 2.5m.ToString("N2"), mm.FormatMediaString(new MediaItem { Filename = "a.ogg", Tag = tag }));
            // Any one empty field among artist, album and track name is enough to fall back to the
            // file name.
            foreach (MediaTag part in new[] { new MediaTag { Artist = "", Album = "Al", TrackName = "Ti" }, new MediaTag { Artist = "Ar", Album = "", TrackName = "Ti" }, new MediaTag { Artist = "Ar", Album = "Al", TrackName = "" } })
                Assert.Equal("b.wav", mm.FormatMediaString(new MediaItem { Filename = "b.wav", Tag = part }));
        }
    }
}
