/*
 * Program entry point and main loop. Main builds the form, whose constructor opens a 1x1 SDL
 * window and wires SDL input and environment events. Run then loads the config, media, skin, sound
 * and stereo managers in that order behind a splash screen. It resizes the SDL window to the
 * active skin, pins it topmost at the configured position, and loops until Escape or an SDL quit.
 * Each pass polls events, renders the skin, updates sound and pushes only the skin's changed
 * rectangles to the screen. Die is the shared fatal exit used during startup and by the Exit
 * command.
 */
namespace Mobilus
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using SdlDotNet;
	using Tao.Sdl;
	using Mobilus.Helper;
	using Mobilus.Skin;
	using Mobilus.Skin.InterfaceObjects;
	using Mobilus.Skin.Absolutes;
	using Mobilus.Media;
	using Mobilus.FMod;
	using Microsoft.Win32;
  
	#region enums
	
	/// <summary>
	/// Edge the auxiliary window attaches to; the default config picks Right.
	/// </summary>
	public enum DockingType
  {
    Left,
    Right,
    Top,
    Bottom
  }

	#endregion

  class MobilusApp : System.Windows.Forms.Form
  {
	/// <summary>
	/// Refreshed at the start of every loop pass, so all code running within one frame reads the
	/// same time.
	/// </summary>
	public static DateTime DT = DateTime.Now;

	public static string VersionString = "V0.7.1";
	public static string VersionDate = "16th September 2005";
    private const int width = 800;
    private const int height = 600;
    private const int bpp = 32;
    /// <summary>
    /// Set by Escape or an SDL quit event. It is tested only at the top of the loop, so the pass in
    /// progress finishes first.
    /// </summary>
    private bool quit = false;
    private SdlDotNet.Surface screen;
    /// <summary>
    /// Flipped by Space and handed to both skin rendering and the sound manager update on every
    /// pass.
    /// </summary>
    private bool DebugRender = false;
		/// <summary>
		/// Filled in Run only on NT-family platforms; elsewhere its window field stays zero when
		/// handed to SetWindowPos.
		/// </summary>
		public static Tao.Sdl.Sdl.SDL_SysWMinfo_Windows winInfo;
    public static MobilusApp Current;

		public MobilusApp()
    {
			#region setup Current Video
			try
			{
				// A 1x1 window brings SDL video up before the skin size is known; Run resets the
				// mode to the active skin's dimensions later.
				this.screen = Video.SetVideoModeWindow(1, 1, bpp, false);
			}
			catch (Exception e)
			{
				Log.Exception(e);
				MobilusApp.Die("Video Init Failed, reason:\n"+e.Message+"\n\nPlease email <MobilusDir>\\bin\\mobilus.log to support@carpc.example");
			}
			#endregion

      #region register event handlers
			SdlDotNet.Events.KeyboardDown += new KeyboardEventHandler(this.SDL_KeyDown);
			SdlDotNet.Events.Quit += new QuitEventHandler(this.SDL_Quit);
			// Press and release both go to the same handler, so the active skin receives every
			// button transition through MouseClickEvent.
			SdlDotNet.Events.MouseButtonDown +=new MouseButtonEventHandler(Events_MouseButtonDown);
			SdlDotNet.Events.MouseButtonUp +=new MouseButtonEventHandler(Events_MouseButtonDown);
			SdlDotNet.Events.MouseMotion += new MouseMotionEventHandler(Events_MouseMotion);
			#endregion

			#region register environment event handlers
			// A light level change redraws the active screen's interface surfaces; temperature and
			// voltage changes are only logged.
			Environment.OnLightLevelChange += new EnvironmentLightLevelChangeEventHandler(Environment_OnLightLevelChange);
			Environment.OnTemperatureChange += new EnvironmentTemperatureChangeEventHandler(Environment_OnTemperatureChange);
			Environment.OnVoltageChange += new EnvironmentVoltageChangeEventHandler(Environment_OnVoltageChange);
			#endregion
		}

    private void SDL_KeyDown(object sender, KeyboardEventArgs e)
    {
			// Escape stops the loop after the current pass; Space toggles debug rendering.
			if (e.Key == SdlDotNet.Key.Escape)
				this.quit = true;
			if (e.Key == SdlDotNet.Key.Space)
				this.DebugRender = !this.DebugRender;
		}

    private void SDL_Quit(object sender, QuitEventArgs e)
    {
      this.quit = true;
    }

    /// <summary>
    /// Each step needs the ones before it. The media directory and starting skin are read from the
    /// config, and the window can only be sized once skin definitions are loaded and a skin is
    /// active. Any caught failure ends the process through Die, so the later steps never see a
    /// missing config or media directory.
    /// </summary>
    public void Run()
    {
			#region Write Log Header
			Log.Info(@"--------------------------------------------------------------------------");
			Log.Info(@"Mobilus CarPC System");
			Log.Info(@"Version: " + MobilusApp.VersionString + @" Date: " + MobilusApp.VersionDate);
			Log.Info(@"Written by Sam Carter (scarter) http://www.carpc.example/");
			Log.Info(@"--------------------------------------------------------------------------");
			Log.Info(String.Format(@"Current Date: {0}", DateTime.Now.ToLongDateString()));
			Log.Info(String.Format(@"Current Time: {0}", DateTime.Now.ToLongTimeString()));
			Log.Info(@"--------------------------------------------------------------------------");
			Log.Info(@"CLR Version: " + System.Environment.Version);
			#endregion

			Log.SystemInfo();
    
			#region Setup Splash Screen

			Splash sp = new Splash();
			sp.VersionLabel.Text = String.Format("Version {0} - {1}",  MobilusApp.VersionString, MobilusApp.VersionDate);
			sp.Show();

			#endregion

      #region deserialise config file
			try
			{
				// Both a thrown exception and a null result end in Die, so everything after this
				// block can use Config.Current without checking it.
				Config.Current = (Config)XMLSerialize.DeSerializeObject(typeof(Config), "..\\Config\\config.xml");
			}
			catch(Exception e)
			{
				Log.Exception(e);
				Die("Could not load Config File, reason:\n"+e.Message+"\n\nPlease email <MobilusDir>\\bin\\mobilus.log to support@carpc.example");
			}

			if(Config.Current == null)
			{
				Die("Could not get Config File!\nPlease check <MobilusDir>\\Config\\Config.XML exists");
			}
			#endregion
		  
      #region Setup MediaManager
			MediaManager.Current = new MediaManager();
		  // Repaints the splash between the blocking setup steps so it stays drawn while they run.
		  sp.Update();
			#endregion
		  
      #region Setup Skin Manager
			SkinManager.Current = new SkinManager();
		  sp.Update();
			#endregion
	  
			#region Setup Sound Manager

			SoundManager.Current = new SoundManager();
		  sp.Update();
			#endregion

			#region Setup Stereo
			// Fills StereoManager.Current, which the Sound PlayTestSound command uses to find
			// components by name.
			Stereo.StereoManager.Current = (Stereo.StereoManager)XMLSerialize.DeSerializeObject(typeof(Stereo.StereoManager), "..\\config\\stereo.xml");
			#endregion

			#region Setup Current Media Directory

			// A false return is fatal. On success the first directory is selected, so music
			// commands start with a current directory.
			if(!MediaManager.Current.SetMediaDirectory(Config.Current.MediaDirectory))
			{
				Die("Could not set Media Directory from config file\n\nCheck the <MediaDirectory></MediaDirectory> Entry in Config.XML is correctly set");
			}
			MediaManager.Current.SetFirstDirectory();

		  sp.Update();
			#endregion

			#region Setup Skin Definitions
			SkinManager.Current.GetSkinDefinitions();
			// StartingSkin is the value the ActivateSkin command saves, so the last chosen skin
			// comes up at the next start.
			SkinManager.Current.SetActiveSkin(Config.Current.StartingSkin);
      sp.Update();
			#endregion

			#region Setup Phidget Manager
			// When Phidget control is disabled, PhidgetManager.Current is never assigned here.
			if (Config.Current.EnablePhidgetControl)
				Phidget.PhidgetManager.Current = new Phidget.PhidgetManager();
			#endregion

			#region Close Splash Screen
			// The splash is closed and released before the main window takes the skin's size.
			sp.Close();
      sp.Dispose();
      sp = null;
			#endregion

			#region Create MainWindow

			try
			{
				this.screen = Video.SetVideoModeWindow(SkinManager.Current.ActiveSkin.Width,SkinManager.Current.ActiveSkin.Height, bpp, false);
				// Turns on source alpha with a per-surface value of 128, about half opacity on the
				// 0-255 scale.
				this.screen.SetAlpha(Alphas.SourceAlpha, 128);
				this.screen.Transparent = true;
				this.screen.AlphaValue = 128;
				Sdl.SDL_WM_SetCaption("Mobilus "+MobilusApp.VersionString, @"Mobilus.ico");
			}
			catch (Exception e)
			{
				Log.Exception(e);
				Die("Video Setting Failed, reason:\n"+e.Message+"\n\nPlease email <MobilusDir>\\bin\\mobilus.log to support@carpc.example");
			}
			#endregion

			#region Register Window 'AlwaysOnTop'
			winInfo = new Sdl.SDL_SysWMinfo_Windows ();
			if (System.Environment.OSVersion.Platform == PlatformID.Win32NT) //SDL writes a larger X11 record elsewhere
				Sdl.SDL_GetWMInfo ( out winInfo );

			// Places the window at Config.ScreenPosition with the skin's width and height and
			// keeps it above ordinary windows.
			Win32.SetWindowPos(new System.IntPtr(winInfo.window), new System.IntPtr(-1) /*HWND_TOPMOST*/, Config.Current.ScreenPosition.X, Config.Current.ScreenPosition.Y, SkinManager.Current.ActiveSkin.Width, SkinManager.Current.ActiveSkin.Height, 0);
			#endregion

			#region Run SDL Main Render Loop
	  while (!this.quit)
      {
				DT = DateTime.Now;
        while (SdlDotNet.Events.Poll());
        SkinManager.Current.ActiveSkin.Render(this.screen, this.DebugRender);
        SoundManager.Current.Update(this.DebugRender);
				this.screen.Update(SkinManager.Current.ActiveSkin.GetUpdateRectangles());
        // A 33 ms sleep limits the loop to roughly 1000 / 33 ≈ 30 passes per second, less the time
        // each pass itself takes.
        System.Threading.Thread.Sleep(33);
      }
			#endregion
    }

    public static void Main()
    {
      MobilusApp m = new MobilusApp();
      // Current is set before Run so Die can parent its message box to this form.
      MobilusApp.Current = m;
      m.Run();
			// Reached only when the loop ends normally; Die closes the log itself before exiting.
			Log.Dispose();
    }

		private void Events_MouseButtonDown(object sender, MouseButtonEventArgs e)
		{
			SkinManager.Current.ActiveSkin.MouseClickEvent(e);
		}
		
		#region Environment events
		private void Environment_OnLightLevelChange(object sender, LightLevelChangedEventArgs e)
		{
			SkinManager.Current.ActiveSkin.ActiveScreen.UpdateInterfaceSurfaces();
			Log.Verbose("Environment Light Level Changed ["+e.LightLevel+"]");
		}

		private void Environment_OnTemperatureChange(object sender, TempChangedEventArgs e)
		{
			Log.Verbose("Environment Temperature Changed ["+e.Sensor.ToString()+","+e.Temperature+"degc]");
		}

		private void Environment_OnVoltageChange(object sender, VoltageChangedEventArgs e)
		{
			Log.Verbose("Environment Voltage Changed ["+e.Sensor.ToString()+","+e.Voltage+"V]");
		}

		#endregion

    /// <summary>
    /// Shows the reason in a message box, logs it, closes the log and ends the process with exit
    /// code -666. It never returns, so code after a Die call runs only when no failure happened.
    /// </summary>
    public static void Die(string Reason)
    {
      MessageBox.Show(MobilusApp.Current, "Mobilus "+MobilusApp.VersionString+" Encounted an error it cannot recover from..\n\n"+Reason);
			Log.Verbose("[WE DIED]: "+Reason);
			Log.Dispose();
      System.Environment.Exit(-666);
    }

		private void Events_MouseMotion(object sender, MouseMotionEventArgs e)
		{
			// Every motion event goes to the active skin without filtering.
			SkinManager.Current.ActiveSkin.MouseMoveEvent(e);
		}
  }
}
