/*
 * Tests that RegSettings stores and reads string values under a registry key, and that Lang reads
 * text from the XML files in the lang folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;
using YLLibs;

namespace DrFolder.Tests
{
    public class YLLibsTests : IDisposable
    {
        /// <summary>
        /// Static, so all tests in this class share one key per run; Dispose clears it after each
        /// test.
        /// </summary>
        internal static readonly string AppKey = "DrFolder.Tests." + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree("Software\\" + AppKey, false);
        }

        [Fact]
        public void RegSettingsGivesBackWhatWasStoredAndTheDefaultWhereNothingIs()
        {
            RegSettings settings = new RegSettings(AppKey);
            Assert.Equal("no", settings["ApplyToSubDirs", "no"]);
            settings["ApplyToSubDirs"] = "yes";
            // A fresh instance on the same key must return the value, so it outlives its writer.
            Assert.Equal("yes", new RegSettings(AppKey)["ApplyToSubDirs", "no"]);
        }

        [Fact]
        public void LangAnswersFromTheShippedFileAndGivesMissingKeysBack()
        {
            Lang lang = new Lang(Path.Combine(Global.ModulePath, "lang", "Deutsch.xml"));
            Assert.Equal("Sprache", lang["MainWindow.LangMenu"]);
            // A key absent from the file comes back as itself.
            Assert.Equal("NoSuchKey", lang["NoSuchKey"]);
        }

        [Fact]
        public void BothLanguageFilesHoldTheSameMessageKeys()
        {
            var keys = Directory.GetFiles(Path.Combine(Global.ModulePath, "lang"), "*.xml")
                .Select(f => XDocument.Load(f).Root.Elements("item").Select(i => (string)i.Attribute("key"))
                    .Where(k => !k.Contains(".")).OrderBy(k => k).ToArray())
                .ToArray();
            Assert.Equal(2, keys.Length);
            Assert.Equal(keys[0], keys[1]);
        }
    }
}
