using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace ZenLibrary.RuleBase.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// Puts Config back in the state it has at the program's start, before ReadConfig.
        /// </summary>
        private static void Restart()
        {
            typeof(Config).GetField("suppressWrite", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Config.Instance, true);
        }

        [Fact]
        public void SaveConfigAndReadConfigKeepTheSettingsThroughRuleSet()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Mono takes ApplicationData from XDG_CONFIG_HOME. The rule add-in lies in the program's
            // folder, beside a native library, and the program starts from another, empty folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(root, "config")).FullName);
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(root, "run")).FullName;
            File.Copy("/usr/lib/libgdiplus.so", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "native.dll"), true);
            string tagEditor = Path.Combine(root, "tageditor.exe");
            File.WriteAllText(tagEditor, "");

            // Under Mono the add-in's WPF dialogs do not load; its rules still do.
            Assert.Equal(new[] { "ZenLibrary.Rules.DirectoryAlbumArtwork", "ZenLibrary.Rules.DirectoryArtistImage" },
                RuleSet.Instance.DirectoryRules.Select(rule => rule.GetType().FullName).OrderBy(name => name));
            Assert.Equal(6, RuleSet.Instance.FileRules.Count);
            Rule directoryRule = RuleSet.Instance.DirectoryRules[0];
            Rule fileRule = RuleSet.Instance.FileRules[0];

            Config.Instance.ReadConfig();
            Config.Instance.BrowsePath = "/music";
            Config.Instance.MP3TagPath = tagEditor;
            directoryRule.IsEnabled = false;

            Restart();
            Config.Instance.BrowsePath = "/elsewhere";
            Config.Instance.MP3TagPath = "";
            directoryRule.IsEnabled = true;
            fileRule.IsEnabled = false;
            Config.Instance.ReadConfig();
            Assert.Equal("/music", Config.Instance.BrowsePath);
            Assert.Equal(tagEditor, Config.Instance.MP3TagPath);
            Assert.False(directoryRule.IsEnabled);
            Assert.True(fileRule.IsEnabled);

            File.Delete(tagEditor);
            Restart();
            Config.Instance.ReadConfig();
            Assert.Equal("/music", Config.Instance.BrowsePath);
            Assert.Equal("", Config.Instance.MP3TagPath);
        }
    }
}
