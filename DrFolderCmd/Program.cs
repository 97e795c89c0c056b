/*
 * Command-line tool that points folders' desktop.ini files at an icon or takes that icon out
 * again, and sets or clears the machine-wide Shell Icons values for the default folder icon. Main
 * reads name/value argument pairs and checks that every named folder and the icon exist before
 * changing anything. It then runs SetFolderIcon on each folder and, with -subdir yes, on every
 * folder below it: giving -ico sets the icon, leaving it out resets it. Registry work comes after
 * all folder work, and changes made before an access error are not undone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using Microsoft.Win32;

namespace DrFolderCmd
{
    /// <summary>
    /// Sets or resets folder icons (desktop.ini) and the system default folder icon, as DrFolder asks.
    /// Exit codes: 0 done, 1 missing folder or icon or unusable arguments, 2 access denied.
    /// </summary>
    public static class Program
    {
        private const string ShellIconsKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Icons";
        private const string Section = "[.ShellClassInfo]";

        public static int Main(string[] args)
        {
            List<string> folders = new List<string>();
            string ico = null;
            bool subdir = false, setSysDefault = false, resetSysDefault = false;

            // Name/value pairs, read like DrFolder reads its own command line.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                // Arguments are read two at a time, so a trailing name without a value is never
                // looked at; dashes are stripped and case ignored, so --Folder and -folder both
                // match.
                string value = args[i + 1];
                switch (args[i].Replace("-", "").ToLower())
                {
                    case "folder": folders.Add(value); break;
                    case "ico": ico = value; break;
                    case "subdir": subdir = value == "yes"; break;
                    case "set_sysdefault_folder": setSysDefault = value == "yes"; break;
                    case "reset_sysdefault_folder": resetSysDefault = value == "yes"; break;
                    default: return Fail("unknown argument " + args[i]);
                }
            }

            // A run with nothing to do is refused: at least one folder or one system default
            // option is needed, so "-subdir yes -ico x" alone exits with 1.
            if (folders.Count == 0 && !setSysDefault && !resetSysDefault)
                return Fail("usage: DrFolderCmd -folder <dir> [-folder <dir> ...] [-ico <file.ico>] [-subdir yes|no]"
                    + " | -ico <file.ico> -set_sysdefault_folder yes | -reset_sysdefault_folder yes");
            // Setting the system default needs an icon: without -ico, ico is null,
            // File.Exists(null) is false, and this fails too.
            if ((ico != null || setSysDefault) && !File.Exists(ico))
                return Fail("icon file not found: " + ico);
            foreach (string folder in folders)
            {
                if (!Directory.Exists(folder))
                    return Fail("folder not found: " + folder);
            }

            try
            {
                // Full path plus ",0", the first icon in the file, in the "path,index" form; null
                // here means reset.
                string iconResource = ico == null ? null : Path.GetFullPath(ico) + ",0";
                foreach (string folder in folders)
                {
                    SetFolderIcon(new DirectoryInfo(folder), iconResource);
                    if (subdir)
                    {
                        foreach (DirectoryInfo below in new DirectoryInfo(folder).GetDirectories("*", SearchOption.AllDirectories))
                            SetFolderIcon(below, iconResource);
                    }
                }
                if (setSysDefault || resetSysDefault)
                {
                    // Writing under HKEY_LOCAL_MACHINE usually needs administrator rights; the
                    // catch below turns a refused write into exit code 2.
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ShellIconsKey))
                    {
                        foreach (string name in new string[] { "3", "4" })
                        {
                            if (setSysDefault)
                                key.SetValue(name, iconResource);
                            else
                                key.DeleteValue(name, false);
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is SecurityException)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
            return 0;
        }

        private static int Fail(string message)
        {
            Console.Error.WriteLine(message);
            return 1;
        }

        /// <summary>
        /// Writes IconResource into the folder's desktop.ini (iconResource given) or takes the icon lines out
        /// of it (null), keeping its other lines.
        /// </summary>
        private static void SetFolderIcon(DirectoryInfo folder, string iconResource)
        {
            string ini = Path.Combine(folder.FullName, "desktop.ini");
            List<string> lines = new List<string>();
            if (File.Exists(ini))
            {
                // Clears Hidden and System from the last write, and any ReadOnly, so the file can
                // be rewritten or deleted below.
                File.SetAttributes(ini, FileAttributes.Normal);
                lines.AddRange(File.ReadAllLines(ini));
            }

            int section = lines.FindIndex(l => l.Trim().Equals(Section, StringComparison.OrdinalIgnoreCase));
            if (section < 0)
            {
                section = lines.Count;
                lines.Add(Section);
            }
            // Scans up to the next line starting with '[', removing icon keys in place and
            // advancing end only past kept lines. E.g. [.ShellClassInfo], IconIndex=3,
            // InfoTip=kept, [ViewState] ends with end = 2, only InfoTip kept.
            int end = section + 1;
            while (end < lines.Count && !lines[end].Trim().StartsWith("["))
            {
                string name = lines[end].Split('=')[0].Trim();
                if (name.Equals("IconResource", StringComparison.OrdinalIgnoreCase)
                    || name.Equals("IconFile", StringComparison.OrdinalIgnoreCase)
                    || name.Equals("IconIndex", StringComparison.OrdinalIgnoreCase))
                    lines.RemoveAt(end);
                else
                    end++;
            }

            // A reset drops an icon section left empty, and a desktop.ini with nothing else in it.
            if (iconResource != null)
                lines.Insert(section + 1, "IconResource=" + iconResource);
            else if (lines.GetRange(section + 1, end - section - 1).TrueForAll(l => l.Trim().Length == 0))
                lines.RemoveRange(section, end - section);

            // A reset of a file that held only the icon leaves lines empty here, so the file is
            // deleted; File.Delete does nothing if it never existed.
            if (lines.TrueForAll(l => l.Trim().Length == 0))
                File.Delete(ini);
            else
            {
                File.WriteAllLines(ini, lines.ToArray(), System.Text.Encoding.Unicode);
                File.SetAttributes(ini, FileAttributes.Hidden | FileAttributes.System);
            }
            // The Windows shell reads a folder's desktop.ini only when the folder is read-only or
            // system, so this flag follows the icon.
            if (iconResource != null)
                folder.Attributes |= FileAttributes.ReadOnly;
            else
                folder.Attributes &= ~FileAttributes.ReadOnly;
        }
    }
}
