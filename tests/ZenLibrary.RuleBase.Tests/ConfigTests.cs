using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace ZenLibrary.RuleBase.Tests
{
    /// <summary>
    /// Rules of this test library, found by RuleSet as it finds an add-in's.
    /// </summary>
    public class TestDirectoryRule : Rule
    {
        public override string Name { get { return "Directory rule"; } }
        public override TestType TestType { get { return TestType.DirectoryScan; } }
        public override RuleTestResult RunTest(DirectoryInfo directoryInfo, FileInfo fileInfo) { return new RuleTestResult(); }
    }

    public class TestBothRule : TestDirectoryRule
    {
        public override TestType TestType { get { return TestType.BothFileAndDirTest; } }
    }

    public class TestFileRule : TestDirectoryRule
    {
        public override TestType TestType { get { return TestType.FileScan; } }
    }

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
            // Mono takes ApplicationData from XDG_CONFIG_HOME; the empty current folder holds no DLL
            // for RuleSet to load.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(root, "config")).FullName);
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(root, "run")).FullName;
            string tagEditor = Path.Combine(root, "tageditor.exe");
            File.WriteAllText(tagEditor, "");

            Rule directoryRule = Assert.Single(RuleSet.Instance.DirectoryRules, rule => rule is TestDirectoryRule && !(rule is TestBothRule));
            Assert.Single(RuleSet.Instance.DirectoryRules, rule => rule is TestBothRule);
            Rule fileRule = Assert.Single(RuleSet.Instance.FileRules);
            Assert.IsType<TestFileRule>(fileRule);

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
