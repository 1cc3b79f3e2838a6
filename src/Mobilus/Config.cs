/*
 * Holds the application settings. Startup deserialises them into the shared Config.Current,
 * SaveConfig writes them back as XML under the Config folder, and IsMediaExtension decides whether
 * a path is a playable file. AuxillaryWindowConfig is the nested record for the second window's
 * position, size and docking edge.
 */
namespace Mobilus
{
	using System.Xml.Serialization;
	using Mobilus.Skin;
	using Mobilus.Skin.Absolutes;
	using Mobilus.FMod;
	using Mobilus.Helper;
  using Mobilus.Media;
	
	[XmlRoot("Config", Namespace = "")]
	public class Config
	{
		#region variables

		/// <summary>
		/// Assigned once the XML has been read at startup; command handlers later read StartingSkin
		/// and media extensions through it and save it again.
		/// </summary>
		public static Config Current;

		public MPoint ScreenPosition;
		public bool EnableAuxillaryWindow;
		public AuxillaryWindowConfig AuxWindow;
		public bool EnableRFIDSecurity;
		public bool EnablePhidgetControl;
    public string MediaDirectory;
    public bool UsePhoneControlNET;
    public string StartingSkin;
    public bool EnableEnhancedUIEffects;
    public string TracklistFormat;
		public MediaExtension[] Extensions;
		#endregion

    public Config()
    {
    }

    public Config(string ConfigFile)
    {
    }
  
		#region Setup Methods		
		public void SaveConfig()
		{
			XMLSerialize.SerializeObject(this, "..\\Config\\Config.xml");
		}

		/// <summary>
		/// Fills every top-level field except MediaDirectory, TracklistFormat and Extensions, which
		/// stay null, so IsMediaExtension returns false for every extension until Extensions is
		/// set.
		/// </summary>
		public void SetupDefaultConfig()
		{

			ScreenPosition = new MPoint(0,0);
			EnableAuxillaryWindow = true;
			AuxWindow = new AuxillaryWindowConfig();
			AuxWindow.Docking = DockingType.Right;
      AuxWindow.Height = 480;
      AuxWindow.Width = 640;
      EnableEnhancedUIEffects = false;
			EnablePhidgetControl = true;
			EnableRFIDSecurity = true;
			StartingSkin = "Classic";
			UsePhoneControlNET = false;
		}

		#endregion

    /// <summary>
    /// Compares lower-cased strings, so a stored "MP3" matches a queried "mp3". When Extensions is
    /// null, or no entry matches, the result is false.
    /// </summary>
    public bool IsMediaExtension(string Extension)
    {
			if (Extensions!=null)
			{
				foreach(MediaExtension ext in Extensions)
				{
					// Upper or lower shouldnt really mather
					if(ext.Extension.ToLower() == Extension.ToLower())
						return(true);
				}
			}
			return(false);
    }
    
  }

	public class AuxillaryWindowConfig
	{
		public MPoint ScreenPosition;
		public int Width;
		public int Height;
		public DockingType Docking;
	}
}
