using System.IO;

namespace Mobilus.Helper
{
    public class Application
    {
        //<MobilusDir> is the parent of the working directory (<MobilusDir>\bin)
        public static string GetDirectory(string SubDirectory)
        {
            return Directory.GetParent(System.Environment.CurrentDirectory).FullName + SubDirectory;
        }
    }
}
