/*
 * Creates or removes Windows shell shortcut files in a plain folder or a special folder. The
 * shortcut's name is the file-name part of LinkPathName followed by ".lnk", and Exists checks the
 * same path. Update creates a shortcut through the Windows Script Host COM object only when none
 * exists, or deletes an existing one. Failures in either case are swallowed.
 */
using System;

namespace CyreZo
{
    #region Using Directives
    using IWshRuntimeLibrary;
    using System.IO;
    #endregion

    public class Link
    {
        public Link()
        {
        }

        public static bool Exists(string DirectoryPath, string LinkPathName)
        {
            DirectoryInfo DirInfo = new DirectoryInfo(DirectoryPath);
            FileInfo LinkInfo = new FileInfo(LinkPathName);

            // FileInfo.Name drops any directory and keeps any extension, so "C:\x\App.exe" gives
            // "App.exe.lnk".
            string LinkPath = DirInfo.FullName + @"\" + LinkInfo.Name + ".lnk";
            FileInfo LinkFilePath = new FileInfo(LinkPath);

            return LinkFilePath.Exists;
        }

        public static bool Exists(Environment.SpecialFolder folder, string LinkPathName)
        {
            return Link.Exists(Environment.GetFolderPath(folder), LinkPathName);
        }

        public static void Update(Environment.SpecialFolder folder, string TargetPathName, string LinkPathName, bool install)
        {
            Link.Update(Environment.GetFolderPath(folder), TargetPathName, LinkPathName, install);
        }

        public static void Update(string DirectoryPath, string TargetPathName, string LinkPathName, bool Create)
        {
            DirectoryInfo DirInfo = new DirectoryInfo(DirectoryPath);
            FileInfo LinkInfo = new FileInfo(LinkPathName);

            string LinkPath = DirInfo.FullName + @"\" + LinkInfo.Name + ".lnk";
            FileInfo LinkFilePath = new FileInfo(LinkPath);

            if (Create)
            {
                // If we already have one, things are done

                if (LinkFilePath.Exists)
                    return;

                try
                { // available on win2000+
                    WshShell shell = new WshShellClass();
                    // Nothing is written until Save. An existing shortcut is never rewritten, so a
                    // changed target is not picked up.
                    IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(LinkFilePath.FullName);
                    shortcut.TargetPath = TargetPathName;
                    shortcut.Save();
                }
                catch
                {
                }

            }
            else
            {
                // Ensure that it doesn't exist

                if (!LinkFilePath.Exists)
                    return;
                try
                {
                    LinkFilePath.Delete();
                }
                catch {}
            }
        }

    }
}
