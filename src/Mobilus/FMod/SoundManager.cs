using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

using Tao.Sdl;

using Mobilus.Helper;
using Mobilus.Media;
using Mobilus.Skin.Absolutes;


namespace Mobilus.FMod {
    // Music and sound effects on SDL_mixer, tags on TagLib#: takes the place of the original FMOD wrapper
    public class SoundManager {
        /// <summary>
        /// The single instance other classes reach the sound manager through.
        /// </summary>
        public static SoundManager Current;

        private const int TestChannel = 0; // mixer channel kept for the speaker test sounds
        private bool AudioOpen; // false on a machine without sound: every call then stays silent
        private IntPtr Music = IntPtr.Zero;
        private IntPtr TestChunk = IntPtr.Zero;
        private bool Playing; // a track was started and not stopped by the user
        private bool Paused;
        private bool Muted;
        private double Volume = 1.0; // 0 to 1

        /// <summary>
        /// Any failure while opening leaves AudioOpen false and is only logged, so the program goes
        /// on without sound. The SDL audio subsystem has to be up before the mixer is opened on it.
        /// </summary>
        public SoundManager()
        {
            try {
                if (Sdl.SDL_InitSubSystem(Sdl.SDL_INIT_AUDIO) != 0)
                    throw new Exception("SDL_InitSubSystem(SDL_INIT_AUDIO): " + Sdl.SDL_GetError());

                // Opens 44100 Hz, signed 16-bit samples in the machine's byte order, 2 channels,
                // and a 2048-sample buffer.
                if (SdlMixer.Mix_OpenAudio(44100, (short)Sdl.AUDIO_S16SYS, 2, 2048) != 0)
                    throw new Exception("Mix_OpenAudio: " + SdlMixer.Mix_GetError());

                // Set only once both calls have succeeded, so the exit hook below is registered
                // only when there is audio to close.
                this.AudioOpen = true;
                AppDomain.CurrentDomain.ProcessExit += delegate { SdlMixer.Mix_CloseAudio(); }; // ends SDL's audio thread before the libraries unload
                // Volume is 0 to 1 and the mixer takes 0 to MIX_MAX_VOLUME. With the usual maximum
                // of 128, 1.0 becomes 128 and 0.5 becomes 64.
                SdlMixer.Mix_VolumeMusic((int)Math.Round(this.Volume * SdlMixer.MIX_MAX_VOLUME));
                Log.Info("Audio opened: 44100 Hz, 16 bit, stereo");
            } catch (Exception e) {
                Log.Exception("Could not open audio, Mobilus will run without sound: " + e.Message);
            }
        }

        /// <summary>
        /// Any other name reads as 0.0.
        /// </summary>
        public object GetVariable(string name) {
            // A double either way: Slider parses its text and may also unbox it
            return (name == "Master.Volume") ? this.Volume : 0.0;
        }

        public void SetVariable(string name, string value) {
            switch (name) {
                case "Master.Volume":
                    double v;
                    // Invariant culture comes first, so "0.5" parses under any locale. The current
                    // culture is the fallback, so "0,5" also parses where a comma is the decimal
                    // mark.
                    if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out v)
                        && !double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out v)) {
                        Log.Exception("Sound." + name + ": \"" + value + "\" is not a number");
                        return;
                    }
                    // Passing the difference lets AdjustVolume clamp and round. The rounding to 3
                    // decimals also absorbs the float cast. With Volume 0.8 and value "0.25", the
                    // delta is -0.55 and Volume ends at 0.25.
                    this.AdjustVolume((float)(v - this.Volume)); // clamps, and ends a mute
                    break;

                default:
                    Log.Verbose("Sound variable " + name + " is unknown");
                    break;
            }
        }

        /// <summary>
        /// Plays the item at CurrentTrackID of the current media, then calls
        /// MediaManager.FirstTrack.
        /// </summary>
        public void PlayTrack() {
            MediaManager mm = MediaManager.Current;
            this.PlayTrack(mm.CurrentMedia.Items[mm.CurrentTrackID].GetFullPath());
            mm.FirstTrack();
        }

        /// <summary>
        /// A null or empty name returns before anything is halted, so the current track keeps
        /// playing.
        /// </summary>
        public void PlayTrack(string file) {
            if (!this.AudioOpen || file == null || file == "")
                return;

            // MONO_IOMAP mends managed IO only: SDL_mixer opens the file itself
            string native = (Path.DirectorySeparatorChar == '/') ? file.Replace('\\', '/') : file;

            // The old music is halted before it is freed so that it is not in use while it is
            // released.
            SdlMixer.Mix_HaltMusic();
            if (this.Music != IntPtr.Zero)
                SdlMixer.Mix_FreeMusic(this.Music);
            // Cleared before loading, so a load or play that fails leaves Playing false. Update
            // relies on that to skip the file.
            this.Playing = false;
            this.Paused = false;

            // If the load fails, Music stays Zero. If only Mix_PlayMusic fails, the loaded handle
            // is freed on the next call.
            this.Music = SdlMixer.Mix_LoadMUS(native);
            if (this.Music == IntPtr.Zero || SdlMixer.Mix_PlayMusic(this.Music, 1) != 0) {
                Log.Exception("Could not play " + file + ": " + SdlMixer.Mix_GetError());
                return;
            }

            this.Playing = true;
            Log.Verbose("Playing " + file);
        }

        /// <summary>
        /// Toggles between pause and resume. It does nothing unless a track is playing.
        /// </summary>
        public void PauseTrack() {
            if (!this.AudioOpen || !this.Playing)
                return;

            if (this.Paused)
                SdlMixer.Mix_ResumeMusic();
            else
                SdlMixer.Mix_PauseMusic();
            this.Paused = !this.Paused;
        }

        /// <summary>
        /// The music stays loaded and is freed on the next PlayTrack. Clearing Playing stops Update
        /// from moving on.
        /// </summary>
        public void StopTrack() {
            if (!this.AudioOpen)
                return;

            SdlMixer.Mix_HaltMusic();
            this.Playing = false;
            this.Paused = false;
        }

        public void PreviousTrack() {
            this.PlayTrack(MediaManager.Current.PreviousTrack());
        }

        public void NextTrack() {
            this.PlayTrack(MediaManager.Current.NextTrack());
        }

        public void FirstTrack() {
            // MediaManager has moved to a directory: its first track is the current one
            this.PlayTrack();
        }

        /// <summary>
        /// Clamps the volume to 0 to 1 and rounds it to 3 decimals: 0.95 + 0.1 gives 1.0, and
        /// 0.3333 gives 0.333. Volume is stored even without audio, and any adjustment ends a mute.
        /// </summary>
        public void AdjustVolume(float delta) {
            this.Volume = Math.Round(Math.Max(0.0, Math.Min(1.0, this.Volume + delta)), 3);
            this.Muted = false;
            if (this.AudioOpen)
                SdlMixer.Mix_VolumeMusic((int)Math.Round(this.Volume * SdlMixer.MIX_MAX_VOLUME));
        }

        /// <summary>
        /// Volume itself is kept, so unmuting restores the level that was set before.
        /// </summary>
        public void MuteVolume() {
            this.Muted = !this.Muted;
            if (this.AudioOpen)
                SdlMixer.Mix_VolumeMusic(this.Muted ? 0 : (int)Math.Round(this.Volume * SdlMixer.MIX_MAX_VOLUME));
        }

        public void Update(bool debug) {
            // Only a track that ran out by itself moves on: Stop and Pause keep it where it is
            if (!this.Playing || this.Paused || SdlMixer.Mix_PlayingMusic() != 0)
                return;

            // Cleared before NextTrack, so Playing is true afterwards only if the next file
            // actually started.
            this.Playing = false;
            Log.Verbose("Track finished, playing the next one");
            // If the next file failed and items remain after it, Playing is set again so the next
            // frame skips once more. With 5 items, a failure at ID 3 goes on to 4; a failure at ID
            // 4 ends playback.
            this.NextTrack();

            // A file SDL_mixer could not play is skipped on the next frame
            if (!this.Playing && MediaManager.Current.CurrentTrackID + 1 < MediaManager.Current.CurrentMedia.Items.Length)
                this.Playing = true;
        }

        /// <summary>
        /// Channel 0 is reserved for speaker tests and holds one chunk at a time.
        /// </summary>
        public void PlayTrackTest(string file, SpeakerComponentType position) {
            if (!this.AudioOpen)
                return;

            // The channel must be halted before its chunk is freed, since the chunk may still be
            // playing.
            SdlMixer.Mix_HaltChannel(TestChannel); // also drops the channel's old panning
            if (this.TestChunk != IntPtr.Zero)
                SdlMixer.Mix_FreeChunk(this.TestChunk);
            this.TestChunk = IntPtr.Zero;

            try {
                // Read through managed IO (MONO_IOMAP mends '\' and the case of skin asset names)
                byte[] data = File.ReadAllBytes(file);
                // The array is pinned so the collector cannot move it while SDL reads it. The
                // chunk keeps its own decoded copy, so the pin is released once loading returns.
                GCHandle pin = GCHandle.Alloc(data, GCHandleType.Pinned);
                try {
                    this.TestChunk = SdlMixer.Mix_LoadWAV_RW(Sdl.SDL_RWFromMem(pin.AddrOfPinnedObject(), data.Length), 1);
                } finally {
                    pin.Free();
                }
            } catch (Exception e) {
                Log.Exception("Could not read test sound " + file + ": " + e.Message);
                return;
            }
            // Zero means the data could not be decoded, and nothing is played.
            if (this.TestChunk == IntPtr.Zero) {
                Log.Exception("Could not load test sound " + file + ": " + SdlMixer.Mix_GetError());
                return;
            }

            // Output is stereo: a left speaker sounds from the left channel only, a right one from the right
            bool left = (position == SpeakerComponentType.FrontLeft || position == SpeakerComponentType.RearLeft);
            // Set on the idle channel before it plays, so not one buffer goes out unplaced
            if (SdlMixer.Mix_SetPanning(TestChannel, (byte)(left ? 255 : 0), (byte)(left ? 0 : 255)) == 0)
                Log.Exception("Mix_SetPanning: " + SdlMixer.Mix_GetError());
            // Loops 0 plays the sound once. Every position other than FrontLeft and RearLeft is
            // panned fully right.
            if (SdlMixer.Mix_PlayChannel(TestChannel, this.TestChunk, 0) == -1)
                Log.Exception("Could not play test sound " + file + ": " + SdlMixer.Mix_GetError());
            else
                Log.Verbose("Testing speaker " + position + " with " + file);
        }

        /// <summary>
        /// Always returns a MediaTag. If the file cannot be read, every field is "" and LengthMS
        /// keeps its default.
        /// </summary>
        public MediaTag GetTagForItem(string path) {
            string[] names = { "TITLE", "ALBUM", "ARTIST", "YEAR", "COMMENT", "GENRE", "TRACK", "TPUB" };
            // All null when TagLib throws, so each field later becomes "".
            string[] values = new string[names.Length];
            MediaTag result = new MediaTag();

            try {
                using (TagLib.File file = TagLib.File.Create(path)) {
                    TagLib.Tag t = file.Tag;
                    // The order must match names. The artist falls back to the first album artist.
                    // A Year or Track of 0 becomes "".
                    values = new string[] { t.Title, t.Album, t.FirstPerformer ?? t.FirstAlbumArtist,
                                            t.Year > 0 ? t.Year.ToString() : "", t.Comment, t.FirstGenre,
                                            t.Track > 0 ? t.Track.ToString() : "", t.Publisher };
                    TagLib.Tag xiph = file.GetTag(TagLib.TagTypes.Xiph, false); // Ogg's grouped tag hides Publisher
                    // Xiph Publisher is used only when the generic tag gives none.
                    if (values[7] == null && xiph != null)
                        values[7] = xiph.Publisher;
                    // Duration is rounded to whole milliseconds.
                    if (file.Properties != null)
                        result.LengthMS = (int)Math.Round(file.Properties.Duration.TotalMilliseconds);
                }
            } catch (Exception e) {
                Log.Exception("Could not read the tags of " + path + ": " + e.Message);
            }

            for (int i = 0; i < names.Length; i++)
                result.AssignData(names[i], values[i] ?? "");
            result.Dimensions = "";

            return result;
        }
    }
}
