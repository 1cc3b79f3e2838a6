/*
 * LoadVis returns false for every name, and GetPluginList leaves the given listbox unchanged.
 */
namespace Mobilus.Vis
{
	using Mobilus.Helper;
	using Mobilus.Skin.InterfaceObjects;
	using Mobilus.Media;

  public class VisManager
  {
    public VisManager()
    {
    }

		public bool LoadVis(string DLLName)
		{
			return(false);
		}

		public void GetPluginList(Listbox lb)
		{
			
		}
  }
}
