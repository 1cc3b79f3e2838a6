/*
 * Runs Mobilus end to end for each test: MobilusHome.Make builds a home directory, optionally
 * rewriting config text, and Start runs the program with a callback of clicks. Results are read
 * back from SDL_mixer, Environment, screen pixels, /proc and the log. Two tests instead run
 * bin/Mobilus.exe as a child under Xvfb to check its exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Tao.Sdl;
using Xunit;

namespace Mobilus.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void SpeakerTestSoundsFromItsOwnSideAndAnUnknownSpeakerPlaysNothing()
        {
            // The disk driver writes the mixer's 16-bit stereo output to out.raw as 4 bytes per
            // frame, left sample first.
            string dir = MobilusHome.Make();
            Reopen("disk", dir + "/out.raw"); // a recording of what the mixer plays
            try
            {
                MobilusHome.Start(() =>
                {
                    MobilusHome.Click(669, 440); // Stereo
                    MobilusHome.Click(225, 140); // FrontLeft
                    Thread.Sleep(400);
                    MobilusHome.Click(575, 140); // FrontRight
                    Thread.Sleep(400);
                });
                // Halting channel 0 first ends the FrontRight sound still playing, so Mix_Playing
                // sees only what the Centre command started.
                SdlMixer.Mix_HaltChannel(0);
                SystemCommandEvent.ExecuteCommand("Sound.Stereo.PlayTestSound(Centre)", null);
                Assert.Equal(0, SdlMixer.Mix_Playing(0));
            }
            finally { Reopen("dummy", null); }

            // left-only frames until the right speaker's test starts, then right-only
            byte[] raw = File.ReadAllBytes(dir + "/out.raw");
            int firstRight = -1, leftBefore = 0, leftAfter = 0;
            // Each 4-byte frame holds a 16-bit left sample at i and a right sample at i+2.
            // firstRight marks the first frame with any right sound, and nonzero left samples are
            // counted before and after it.
            for (int i = 0; i + 3 < raw.Length; i += 4)
            {
                if (firstRight < 0 && BitConverter.ToInt16(raw, i + 2) != 0) firstRight = i;
                if (BitConverter.ToInt16(raw, i) != 0) { if (firstRight < 0) leftBefore++; else leftAfter++; }
            }
            // FrontLeft plays alone for about 400 ms, roughly 17600 frames at 44100 Hz, so more
            // than 10000 is expected. A leftAfter of 0 shows that starting FrontRight cut the left
            // sound off.
            Assert.True(leftBefore > 10000, "left frames " + leftBefore);
            Assert.True(firstRight > 0);
            Assert.Equal(0, leftAfter);
        }

        [Fact]
        public void SensorReadingsSetTheEnvironmentScaledAndTheLightRedrawsTheBackground()
        {
            MobilusHome.Make();
            // 4 and 5 are no sensor of the manager's: they change nothing
            System.Environment.SetEnvironmentVariable("PHIDGET_SENSORS", "0=0 1=300 2=197 3=240 6=700 7=450 4=1000 5=900");
            try
            {
                MobilusHome.Start();
                Assert.Equal(0, Environment.AmbientLightLevel);
                Assert.Equal(25, Environment.CabinTemperature);
                Assert.Equal(0, Environment.BootTemperature); // (197-200)/4 in whole degrees
                Assert.Equal(10, Environment.OutsideTemperature);
                Assert.Equal(12.0, Environment.MainVoltage, 6);
                Assert.Equal(-3.0, Environment.AuxillaryVoltage, 6);
                Assert.Contains("Environment Light Level Changed [0]", MobilusHome.Log());
                // A light level of 0 must leave the night background on screen, checked at one
                // pixel.
                Assert.Equal(MobilusHome.ImagePixel("Classic/main_night.png", 400, 395), MobilusHome.Pixel(400, 395));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("PHIDGET_SENSORS", null);
                Environment.AmbientLightLevel = 1000; // the default other tests start with
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AuxillaryWindowOpensRightOfTheMainWindowWhenEnabled(bool enabled)
        {
            // Make swaps the config's EnableAuxillaryWindow value, so both theory cases start from
            // the same home.
            MobilusHome.Make("<EnableAuxillaryWindow>false", "<EnableAuxillaryWindow>" + enabled.ToString().ToLower());
            // Forms open before this run are excluded, so only an auxiliary window this run opened
            // is counted.
            var before = Application.OpenForms.OfType<Auxillary>().ToList();
            System.Drawing.Bitmap atStart = null, afterPlay = null;
            MobilusHome.Start(() => { atStart = Shot(); MobilusHome.Click(45, 440); afterPlay = Shot(); }); // Play
            var aux = Application.OpenForms.OfType<Auxillary>().Except(before).ToList();
            try
            {
                Assert.Equal(enabled ? 1 : 0, aux.Count);
                if (!enabled) return;
                Assert.True(aux[0].Visible);
                Assert.Equal(FormBorderStyle.None, aux[0].FormBorderStyle);
                // The main window is 800 wide, so the 320x240 window sits just right of it at the
                // top.
                Assert.Equal(new System.Drawing.Rectangle(800, 0, 320, 240), aux[0].Bounds);
                foreach (int y in new[] { 20, 100, 200 }) // the Aux screen's background is drawn in it
                    Assert.Equal(MobilusHome.ImagePixel("Classic/aux_day.png", 300, y), atStart.GetPixel(300, y));
                Assert.Contains(Enumerable.Range(10, 200), x => atStart.GetPixel(x, 118) != afterPlay.GetPixel(x, 118)); // and redrawn with the track's name
            }
            finally { aux.ForEach(f => f.Close()); }
        }

        // What the screen shows where the auxiliary window stands
        static System.Drawing.Bitmap Shot()
        {
            var shot = new System.Drawing.Bitmap(320, 240);
            using (var g = System.Drawing.Graphics.FromImage(shot)) g.CopyFromScreen(800, 0, 0, 0, shot.Size);
            return shot;
        }

        [Fact]
        public void EmbeddedProgramRunsWhileItsScreenShowsEachTime()
        {
            string dir = MobilusHome.Make();
            // exec keeps the shell's PID for sleep, so the PID appended to pids belongs to the
            // process that must live and then end.
            File.WriteAllText(dir + "/run.sh", "#!/bin/sh\necho $$ >> \"" + dir + "/pids\"\nexec sleep 60\n");
            File.WriteAllText(dir + "/end.sh", "#!/bin/sh\nexit 0\n"); // a program that ends by itself
            Process.Start("chmod", "+x \"" + dir + "/run.sh\" \"" + dir + "/end.sh\"").WaitForExit();
            string skin = dir + "/Skins/Classic/skin.xml", xml = File.ReadAllText(skin);
            // Retargets Main's button whose point list starts at 712 so that it shows the new
            // Embed screen.
            xml = xml.Replace("ShowScreen(Lists)\" PointList=\"712", "ShowScreen(Embed)\" PointList=\"712");
            // The Embed screen holds a long-running program, one that exits at once and one with
            // no file; only run.sh writes a PID.
            xml = xml.Replace("  </Screens>", "<SkinScreen DayImage=\"lists_day.png\" NightImage=\"lists_night.png\"><Name>Embed</Name><Buttons>"
                + "<CommandButton Name=\"Back\" Command=\"Screen.Embed.ShowScreen(Main)\" PointList=\"620,410,790,410,790,470,620,470\" /></Buttons><Embeds>"
                + Embed("E1", dir + "/run.sh") + Embed("E2", dir + "/end.sh") + Embed("E3", "") + "</Embeds></SkinScreen></Screens>");
            File.WriteAllText(skin, xml);

            var alive = new List<bool>();
            MobilusHome.Start(() =>
            {
                for (int n = 1; n <= 2; n++)
                {
                    MobilusHome.Click(747, 440); // Main's Lists button, here showing Embed
                    // The n-th showing must add an n-th line. If none comes within Wait's 5 s, pid
                    // stays 0 and Alive gives false.
                    int pid = Wait(() => File.Exists(dir + "/pids") && File.ReadAllLines(dir + "/pids").Length == n) ? int.Parse(File.ReadAllLines(dir + "/pids")[n - 1]) : 0;
                    alive.Add(Alive(pid));
                    Thread.Sleep(500);
                    MobilusHome.Click(705, 440); // Back
                    alive.Add(!Wait(() => !Alive(pid)));
                }
            });
            // In each round the program is alive while Embed shows and gone within 5 s after Back;
            // the second showing starts a new process.
            Assert.Equal(new[] { true, false, true, false }, alive);
        }

        [Fact]
        public void ExitButtonShowsTheReasonAndEndsTheProgram()
        {
            string dir = MobilusHome.Make();
            string log;
            // Unix exit codes keep only the low 8 bits, so -666 reads back as 102.
            Assert.Equal(-666 & 0xFF, RunChild(dir, "xdotool mousemove 752 374 click 1;", out log)); // App.Main.Exit
            Assert.Contains("[WE DIED]: User Requested an Exit", log);
        }

        [Theory]
        [InlineData("config", "[WE DIED]: Could not get Config File!")]
        [InlineData("media", "[WE DIED]: Media Path \"/nonexistent/Music\" is Invalid")]
        public void StartUpMistakeShowsItsReasonAndEnds(string mistake, string died)
        {
            string dir = mistake == "media" ? MobilusHome.Make("<MediaDirectory>.*</MediaDirectory>", "<MediaDirectory>/nonexistent/Music</MediaDirectory>") : MobilusHome.Make();
            if (mistake == "config") File.Delete(dir + "/Config/config.xml");
            string log;
            Assert.Equal(-666 & 0xFF, RunChild(dir, "", out log));
            Assert.Contains(died, log);
            Assert.DoesNotContain("Found skin", log);
        }

        private static string Embed(string name, string file)
        {
            return "<EmbeddedWindow Name=\"" + name + "\" Width=\"400\" Height=\"300\"><Location X=\"10\" Y=\"80\" /><ApplicationFile>" + file + "</ApplicationFile></EmbeddedWindow>";
        }

        /// <summary>
        /// Polls up to 50 times at 100 ms (about 5 s) and returns a final check, so a condition met
        /// on the last try still counts.
        /// </summary>
        private static bool Wait(Func<bool> done)
        {
            for (int i = 0; i < 50 && !done(); i++) Thread.Sleep(100);
            return done();
        }

        private static bool Alive(int pid)
        {
            // The third field of /proc/<pid>/stat is the state, and a zombie (Z) counts as ended.
            // A missing file, as for pid 0, throws and gives false.
            try { return File.ReadAllText("/proc/" + pid + "/stat").Split(' ')[2] != "Z"; }
            catch (Exception) { return false; }
        }

        // Closes every open of the mixer, so that the next SoundManager opens SDL's audio anew with this driver
        private static void Reopen(string driver, string file)
        {
            int rate, channels; short format;
            while (SdlMixer.Mix_QuerySpec(out rate, out format, out channels) > 0) SdlMixer.Mix_CloseAudio();
            Sdl.SDL_QuitSubSystem(Sdl.SDL_INIT_AUDIO);
            System.Environment.SetEnvironmentVariable("SDL_AUDIODRIVER", driver);
            System.Environment.SetEnvironmentVariable("SDL_DISKAUDIOFILE", file);
            // This is the disk driver's wait in ms per buffer. SoundManager's 2048-sample buffer
            // at 44100 Hz lasts about 46 ms, so the recording keeps real time.
            System.Environment.SetEnvironmentVariable("SDL_DISKAUDIODELAY", "46");
        }

        // Runs bin/Mobilus.exe in dir on its own X display (800x480 fits) and, each second, presses OK on Die's
        // message box if it is up, else runs `click` on the skin's window; gives the exit code and the log
        private static int RunChild(string dir, string click, out string log)
        {
            // timeout stops mono after 60 s and kills it 5 s later if needed. The loop checks each
            // second for up to 80 s and breaks once the process is gone. The appended "true" keeps
            // the then-branch valid when click is empty.
            string script = "cd \"" + dir + "/bin\"; SDL_VIDEODRIVER=x11 SDL_AUDIODRIVER=dummy timeout -k 5 60 mono \"" + MobilusHome.Root + "/bin/Mobilus.exe\" & P=$!\n"
                + "for i in $(seq 80); do sleep 1; kill -0 $P 2>/dev/null || break; W=$(xdotool search --name '^OK$' | head -1)\n"
                + "if [ -n \"$W\" ]; then xdotool mousemove --window $W 20 10 click 1; elif xdotool search --name '^Mobilus V'; then " + click + " true; fi; done\nwait $P\n";
            File.WriteAllText(dir + "/child.sh", script);
            var psi = new ProcessStartInfo("xvfb-run", "-a -s \"-screen 0 1024x768x24\" bash \"" + dir + "/child.sh\"") { UseShellExecute = false };
            using (Process p = Process.Start(psi))
            {
                // 100 s leaves room beyond the script's 80-second loop before the run is killed.
                if (!p.WaitForExit(100000)) { p.Kill(); throw new TimeoutException("Mobilus did not end"); }
                log = File.ReadAllText(dir + "/bin/mobilus.log");
                // The script ends with wait $P, so the exit code xvfb-run passes on is Mobilus's
                // own.
                return p.ExitCode;
            }
        }
    }
}

