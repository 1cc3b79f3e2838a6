/*
 * Describes the parts of the car stereo as they are read from stereo.xml. Each component carries a
 * name, enabled flag, relay output, test audio file and speaker position as XML attributes, and
 * the subclasses implement Enable, Disable and Test. Of these overrides, only StereoSpeaker's Test
 * has an effect: it plays its test file through the sound manager. Every override returns false.
 */
namespace Mobilus.Stereo
{
	using Mobilus.Helper;
  using System.Xml.Serialization;
  using Mobilus.FMod;
  using Mobilus.Skin;
	using Mobilus.Skin.Absolutes;

  public abstract class StereoComponent
  {
		[XmlAttribute("Name")]
    public string Name;
    
		[XmlAttribute("Enabled")]
    public bool Enabled;
    
    [XmlAttribute("RelayControlOutput")]
    public int RelayControlOutput;
    
		[XmlAttribute("TestAudioFile")]
    public string TestAudioFile;
    
		[XmlAttribute("Position")]
    public SpeakerComponentType Position;

    abstract public bool Enable();
		abstract public bool Disable();
    abstract public bool Test();
		
    protected StereoComponent()
    {
    }
  }

  public class StereoAmplifier : StereoComponent
  {
    public StereoAmplifier()
    {
    }
   
    public override bool Enable()
    {
			return(false);
    }

    public override bool Disable()
    {
			return(false);
    }

    public override bool Test()
    {
			return(false);
    }
  }

  public class StereoSpeaker : StereoComponent
  {
    public StereoSpeaker()
    {
    }
   
		public override bool Enable()
    {
			return(false);
    }

    public override bool Disable()
    {
			return(false);
    }

    public override bool Test()
    {
			// TestAudioFile is resolved through the active skin's asset path, and Position is
			// passed along so the test sound plays for this speaker's position.
			SoundManager.Current.PlayTrackTest(SkinManager.Current.GetAssetPath(this.TestAudioFile), this.Position);
			return(false);
    }
  }

  public class StereoSubwoofer : StereoComponent
  {
    public StereoSubwoofer()
    {
    }
   
		public override bool Enable()
    {
			return(false);
    }

    public override bool Disable()
    {
			return(false);
    }

    public override bool Test()
    {
			return(false);
    }
  }
}
