// Stand-in for the Windows Script Host's COM library (IWshRuntimeLibrary), which this host does
// not have: a shortcut is saved as a file that holds the path of its target.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        void Save();
    }

    public interface WshShell
    {
        object CreateShortcut(string pathLink);
    }

    public class WshShellClass : WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        private readonly string pathLink;

        public WshShortcut(string pathLink)
        {
            this.pathLink = pathLink.Replace('\\', Path.DirectorySeparatorChar);
        }

        public string TargetPath { get; set; }

        /// <summary>
        /// Creates the folder of the shortcut where it is missing, as Windows always has one.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(pathLink));
            File.WriteAllText(pathLink, TargetPath);
        }
    }
}
