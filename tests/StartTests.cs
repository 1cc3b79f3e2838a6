/*
 * Runs one full start-up against a home directory from MobilusHome, then checks the start-up log,
 * the media config file, the active screen, the window width and one drawn pixel.
 */
using System.IO;
using Mobilus.Skin;
using Xunit;

namespace Mobilus.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartLoadsConfigMediaAndSkinsAndDrawsTheDefaultScreen()
        {
            // The returned directory is kept so that the media config written during start-up can
            // be checked beneath it afterwards.
            string dir = MobilusHome.Make();
            MobilusHome.Start();

            string log = MobilusHome.Log();
            Assert.Contains("Version: V0.7.1", log);
            Assert.Contains("Found skin:Classic by", log);
            Assert.Contains("Found skin:Night by", log);
            Assert.Contains("Indexing 4 tracks", log);
            Assert.True(File.Exists(dir + "/Config/media.xml"));
            Assert.Equal("Main", SkinManager.Current.ActiveSkin.ActiveScreen.Name);
            Assert.Equal(800, SdlDotNet.Video.Screen.Width);
            // the day image (light level 1000) fills the background away from every object
            Assert.Equal(MobilusHome.ImagePixel("Classic/main_day.png", 400, 395), MobilusHome.Pixel(400, 395));
        }
    }
}
