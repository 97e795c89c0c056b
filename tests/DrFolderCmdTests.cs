/*
 * xUnit tests that call the command-line tool's Main in process and check its exit codes and
 * effects: folder icons applied down a tree and reset, the machine-wide default folder icon set
 * and cleared, and refused arguments leaving no desktop.ini behind. Each test instance builds its
 * own temporary folder, subfolder and icon file, and Dispose removes them.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace DrFolder.Tests
{
    public class DrFolderCmdTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance, so tests never share a tree.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "DrFolderCmdTests." + Guid.NewGuid().ToString("N"));
        private readonly string folder, below, ico;

        public DrFolderCmdTests()
        {
            folder = Path.Combine(root, "folder");
            below = Path.Combine(folder, "below");
            Directory.CreateDirectory(below);
            ico = Path.Combine(root, "folder.ico");
            // Only the file's existence matters: the tool checks it with File.Exists and stores
            // its path without reading it.
            File.WriteAllBytes(ico, new byte[] { 0, 0, 1, 0 });
        }

        public void Dispose()
        {
            // Setting Directory alone clears the ReadOnly flag the tool may have set, so the
            // recursive delete is not refused.
            foreach (string d in new string[] { below, folder })
                new DirectoryInfo(d).Attributes = FileAttributes.Directory;
            Directory.Delete(root, true);
        }

        [Fact]
        public void ApplyWithSubfoldersThenReset()
        {
            string ini = Path.Combine(folder, "desktop.ini"), belowIni = Path.Combine(below, "desktop.ini");
            File.WriteAllLines(ini, new string[] { "[.ShellClassInfo]", "IconIndex=3", "InfoTip=kept", "[ViewState]", "Mode=1" });

            Assert.Equal(0, DrFolderCmd.Program.Main(new string[] { "-folder", folder, "-ico", ico, "-subdir", "yes" }));
            Assert.Equal(new string[] { "[.ShellClassInfo]", "IconResource=" + ico + ",0", "InfoTip=kept", "[ViewState]", "Mode=1" },
                File.ReadAllLines(ini));
            Assert.Contains("IconResource=" + ico + ",0", File.ReadAllLines(belowIni));
            Assert.True((new DirectoryInfo(below).Attributes & FileAttributes.ReadOnly) != 0);

            // Without -ico this is a reset: InfoTip keeps the section, while the subfolder's file
            // held only the icon and is deleted.
            Assert.Equal(0, DrFolderCmd.Program.Main(new string[] { "-folder", folder, "-subdir", "yes" }));
            Assert.Equal(new string[] { "[.ShellClassInfo]", "InfoTip=kept", "[ViewState]", "Mode=1" }, File.ReadAllLines(ini));
            Assert.False(File.Exists(belowIni));
            Assert.True((new DirectoryInfo(below).Attributes & FileAttributes.ReadOnly) == 0);
        }

        [Fact]
        public void SetThenResetTheSystemDefaultFolderIcon()
        {
            // This writes under HKEY_LOCAL_MACHINE, so it needs an elevated run; otherwise Main
            // returns 2.
            const string keyPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Icons";
            Assert.Equal(0, DrFolderCmd.Program.Main(new string[] { "-ico", ico, "-set_sysdefault_folder", "yes" }));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                Assert.Equal(ico + ",0", key.GetValue("3"));
                Assert.Equal(ico + ",0", key.GetValue("4"));
            }

            Assert.Equal(0, DrFolderCmd.Program.Main(new string[] { "-reset_sysdefault_folder", "yes" }));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                Assert.Null(key.GetValue("3"));
                Assert.Null(key.GetValue("4"));
            }
        }

        /// <summary>
        /// Rows: a missing second folder, a missing icon, a missing icon for the system default, an
        /// unknown name, and no folder. Each exits with 1 before any folder is written, the first
        /// even though its first folder exists.
        /// </summary>
        [Theory]
        [InlineData("-folder", "{folder}", "-folder", "{missing}", "-ico", "{ico}")]
        [InlineData("-folder", "{folder}", "-ico", "{missing}")]
        [InlineData("-ico", "{missing}", "-set_sysdefault_folder", "yes")]
        [InlineData("-folder", "{folder}", "-colour", "red")]
        [InlineData("-subdir", "yes", "-ico", "{ico}")]
        public void UnusableArgumentsAreRefusedAndChangeNothing(params string[] args)
        {
            for (int i = 0; i < args.Length; i++)
                args[i] = args[i].Replace("{missing}", Path.Combine(root, "missing")).Replace("{ico}", ico).Replace("{folder}", folder);

            Assert.Equal(1, DrFolderCmd.Program.Main(args));
            Assert.False(File.Exists(Path.Combine(folder, "desktop.ini")));
            Assert.False(File.Exists(Path.Combine(below, "desktop.ini")));
        }
    }
}
