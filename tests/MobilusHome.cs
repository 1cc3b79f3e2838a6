// Lays out a <MobilusDir> as the program expects it (bin/ as the working directory, the shipped
// Config/ and Skins/, a Music folder of short tones made here) and runs the program's own start in it,
// feeding it clicks and keys through SDL's event queue as a user would.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Mobilus.Skin;
using Tao.Sdl;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mobilus.Tests
{
    static class MobilusHome
    {
        /// <summary>
        /// Four directories up from the test assembly's base directory; Make copies Config, config
        /// and Skins from here, and Sample points the program at this Music folder.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        public static string Dir;

        // A fresh <MobilusDir> with the working directory in its bin/; config.xml edited by the given pattern pairs
        public static string Make(params string[] configEdits)
        {
            // Each test gets a new directory, so one test's cache, log or config edits never reach
            // the next.
            Dir = Path.Combine(Path.GetTempPath(), "mobilus-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir + "/bin");
            // The copy runs from Root so the relative names resolve there, and it finishes before
            // config.xml is read below.
            Process.Start(new ProcessStartInfo("cp", "-a Config config Skins \"" + Dir + "\"") { WorkingDirectory = Root, UseShellExecute = false }).WaitForExit();
            // Without the shipped cache, the first start indexes the tones made here.
            File.Delete(Dir + "/Config/media.xml");
            Tone(Dir + "/Music/Album One/01 Low.wav", 440, "Low Tone", "The Testers", "First Album", 1);
            Tone(Dir + "/Music/Album One/02 High.wav", 880, "High Tone", "The Testers", "First Album", 2);
            // A null title leaves these untagged, so the program names them by file name.
            Tone(Dir + "/Music/Album Two/01 Plain.wav", 660, null, null, null, 0);
            Tone(Dir + "/Music/Album Two/02 Other.wav", 550, null, null, null, 0);
            // This is a non-media file that indexing has to skip.
            File.WriteAllText(Dir + "/Music/Album Two/notes.txt", "not music");
            string config = File.ReadAllText(Dir + "/Config/config.xml");
            // MediaDirectory is set before the caller's edits, so an edit can point it elsewhere,
            // as Sample does.
            config = Regex.Replace(config, "<MediaDirectory>.*</MediaDirectory>", "<MediaDirectory>" + Dir + "/Music</MediaDirectory>");
            // Edits come as pattern and replacement pairs; a pattern left without a partner is
            // ignored.
            for (int i = 0; i + 1 < configEdits.Length; i += 2)
                config = Regex.Replace(config, configEdits[i], configEdits[i + 1]);
            File.WriteAllText(Dir + "/Config/config.xml", config);
            // The program's log lands in bin/mobilus.log, which Log and the timer below read.
            System.Environment.CurrentDirectory = Dir + "/bin";
            // The dummy drivers let SDL run without opening a window or a sound device.
            System.Environment.SetEnvironmentVariable("SDL_VIDEODRIVER", "dummy");
            System.Environment.SetEnvironmentVariable("SDL_AUDIODRIVER", "dummy");
            return Dir;
        }

        // A short 16-bit mono tone, tagged when a title is given
        public static void Tone(string path, int hz, string title, string artist, string album, uint track)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // 4000 samples at 8000 Hz make half a second, the 500 ms a cached tone is checked for.
            const int rate = 8000, samples = 4000;
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                // The RIFF size counts everything after its first 8 bytes: 36 header bytes plus
                // 8000 data bytes gives 8036.
                w.Write("RIFF".ToCharArray()); w.Write(36 + samples * 2); w.Write("WAVEfmt ".ToCharArray());
                // This is a 16-byte fmt chunk: PCM, one channel, 8000 Hz, 16000 bytes/s, 2-byte
                // blocks, 16 bits.
                w.Write(16); w.Write((short) 1); w.Write((short) 1); w.Write(rate); w.Write(rate * 2); w.Write((short) 2); w.Write((short) 16);
                w.Write("data".ToCharArray()); w.Write(samples * 2);
                // An amplitude of 8000 keeps every sample well inside the range of a short.
                for (int i = 0; i < samples; i++) w.Write((short) (8000 * Math.Sin(2 * Math.PI * hz * i / rate)));
            }
            // Tags are written only after the writer has closed the file.
            if (title == null) return;
            TagLib.File f = TagLib.File.Create(path);
            f.Tag.Title = title; f.Tag.Performers = new[] { artist }; f.Tag.Album = album; f.Tag.Track = track;
            f.Save();
        }

        // Runs MobilusApp.Main; once the skin's window is up, `user` runs on another thread
        // (clicking and waiting), then Escape ends the program.
        public static void Start(Action user = null)
        {
            // As in a new process: no log, skins or static event handlers (which would act too) of an earlier start
            Mobilus.Helper.Log.Dispose();
            SkinManager.Current = null;
            // Handlers left on these static delegate fields by an earlier start would otherwise
            // fire again alongside the new ones.
            foreach (Type c in new[] { typeof(SdlDotNet.Events), typeof(Mobilus.Media.MediaManager), typeof(Environment) })
                foreach (FieldInfo f in c.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
            Exception failure = null;
            Thread t = new Thread(() =>
            {
                try
                {
                    // This waits up to 30 s for the skin's window, then gives it 300 ms more to
                    // settle.
                    for (int i = 0; i < 300 && !Running(); i++) Thread.Sleep(100);
                    Thread.Sleep(300);
                    if (user != null) user();
                }
                catch (Exception e) { failure = e; }
                // Escape is pushed even after a failure, so Main returns and the failure is
                // rethrown after Join.
                Key(Sdl.SDLK_ESCAPE);
            });
            t.Start();
            // Die() waits on a message box: a start that has not ended in time fails the run instead
            using (new Timer(_ => { Console.Error.WriteLine(File.ReadAllText(Dir + "/bin/mobilus.log")); System.Environment.Exit(2); }, null, 120000, Timeout.Infinite))
                MobilusApp.Main();
            t.Join();
            if (failure != null) throw failure;
        }

        private static bool Running()
        {
            // A screen as wide as the active skin is the sign that the skin's window is up.
            return SkinManager.Current != null && SkinManager.Current.ActiveSkin != null && SdlDotNet.Video.Screen != null
                && SdlDotNet.Video.Screen.Width == SkinManager.Current.ActiveSkin.Width;
        }

        public static void Key(int sym)
        {
            Sdl.SDL_Event e = new Sdl.SDL_Event();
            // Type is set both on the event and on its key member so the two agree.
            e.type = e.key.type = Sdl.SDL_KEYDOWN;
            e.key.keysym.sym = sym;
            Sdl.SDL_PushEvent(out e);
        }

        // A left click at (x, y), then a few frames' time
        public static void Click(int x, int y)
        {
            foreach (byte type in new[] { (byte) Sdl.SDL_MOUSEBUTTONDOWN, (byte) Sdl.SDL_MOUSEBUTTONUP })
            {
                Sdl.SDL_Event e = new Sdl.SDL_Event();
                e.type = e.button.type = type;
                e.button.button = (byte) Sdl.SDL_BUTTON_LEFT;
                e.button.state = (byte) (type == Sdl.SDL_MOUSEBUTTONDOWN ? Sdl.SDL_PRESSED : Sdl.SDL_RELEASED);
                e.button.x = (short) x;
                e.button.y = (short) y;
                Sdl.SDL_PushEvent(out e);
            }
            // This gives the program 300 ms to handle the click and redraw.
            Thread.Sleep(300);
        }

        public static string Log()
        {
            // The program's log is closed first, so its file holds every line written so far.
            Mobilus.Helper.Log.Dispose();
            return File.ReadAllText(Dir + "/bin/mobilus.log");
        }

        // The screen's pixel at (x, y), read from a BMP of it
        public static System.Drawing.Color Pixel(int x, int y)
        {
            string file = Dir + "/screen.bmp";
            IntPtr screen = Sdl.SDL_GetVideoSurface();
            Sdl.SDL_SetAlpha(screen, 0, 255); //the program sets alpha 128 on its screen, which the copy would blend in
            Sdl.SDL_SaveBMP(screen, file);
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(file))
                return b.GetPixel(x, y);
        }

        /// <summary>
        /// Reads a pixel from a skin's image file, to compare against the screen.
        /// </summary>
        public static System.Drawing.Color ImagePixel(string skinFile, int x, int y)
        {
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(Dir + "/Skins/" + skinFile))
                return b.GetPixel(x, y);
        }
    }
}
