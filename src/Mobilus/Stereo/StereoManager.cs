/*
 * Root of stereo.xml. The XmlInclude attributes let the serializer read the three concrete
 * component types into Components. TestComponent runs Test on every component whose Name matches
 * exactly, so duplicate names are all tested.
 */
namespace Mobilus.Stereo
{
	using System.Xml.Serialization;
	using Mobilus.Skin;
  using Mobilus.Skin.Absolutes;

	[XmlInclude(typeof(StereoAmplifier))]
	[XmlInclude(typeof(StereoSpeaker))]
	[XmlInclude(typeof(StereoSubwoofer))]

	[XmlRootAttribute("Stereo")]
  public class StereoManager
  {
    public static StereoManager Current;
    
		public StereoComponent[] Components;

    public StereoManager()
    {
    }

		public void TestComponent(string ComponentName)
		{
			Helper.Log.Verbose("Performing test for " + ComponentName);

			for(int i = 0; i < Components.Length; i++)
			{
				if(Components[i].Name == ComponentName)
				{
					Helper.Log.Verbose("Performing test on " + Components[i].GetType());
					Components[i].Test();
				}
			}
		}
  }
}
