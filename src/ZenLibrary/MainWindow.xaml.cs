/*
 * Shows the scan window. It lists the loaded rules and hands a chosen folder, with the directory
 * and file rules, to a ScanEngine. The engine reports back through the three public methods and
 * raises ScanCompleted when it is done. The scan and stop buttons swap state when a scan starts,
 * and the ScanCompleted handler swaps them back. Double-clicking a failed result opens its path in
 * the program chosen with the tag editor button.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using ZenLibrary.RuleBase;

namespace ZenLibrary
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml. ScanEngine calls UpdateDirectory, ReportNonCompliance
    /// and ReportError through this window's Dispatcher.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// One engine is kept for the window's life, so StopScan acts on the scan that StartScan
        /// began.
        /// </summary>
        private ScanEngine scanEngine = new ScanEngine();

        public MainWindow()
        {
            this.InitializeComponent();
            // Settings are read before anything reads or writes one; until then Config saves nothing.
            Config.Instance.ReadConfig();
            this.FolderText.Text = Config.Instance.BrowsePath;
            // One list holds both kinds of rule, directory rules first, so any of them can be
            // selected for configuring.
            this.RuleList.ItemsSource = RuleSet.Instance.DirectoryRules.Concat(RuleSet.Instance.FileRules).ToList();
            scanEngine.ScanCompleted += scanEngine_ScanCompleted;
        }

        public void UpdateDirectory(string path)
        {
            this.StatusText.Text = String.Format("Scanning \"{0}\"", path);
        }

        public void ReportNonCompliance(string result, string path)
        {
            this.ResultList.Items.Add(new KeyValuePair<string, string>(result, path));
        }

        public void ReportError(string error, string exceptionMessage)
        {
            this.ErrorList.Items.Add(String.Format("{0}: {1}", error, exceptionMessage));
        }

        private void scanButton_Click(object sender, RoutedEventArgs e)
        {
            string folder = this.FolderText.Text;
            // A missing folder stops here, leaving the earlier results, the saved path and the
            // button states untouched.
            if (!Directory.Exists(folder))
            {
                this.StatusText.Text = String.Format("Folder \"{0}\" does not exist.", folder);
                return;
            }
            // Only a folder that exists is saved as BrowsePath, which the constructor shows on the
            // next start.
            Config.Instance.BrowsePath = folder;
            this.ResultList.Items.Clear();
            this.ErrorList.Items.Clear();
            // Scan stays disabled until scanEngine_ScanCompleted turns it back on, so a second
            // scan cannot start over a running one.
            this.scanButton.IsEnabled = false;
            this.stopButton.IsEnabled = true;
            scanEngine.StartScan(folder, RuleSet.Instance.DirectoryRules, RuleSet.Instance.FileRules, this);
        }

        private void stopButton_Click(object sender, RoutedEventArgs e)
        {
            scanEngine.StopScan();
        }

        private void scanEngine_ScanCompleted(object sender, EventArgs e)
        {
            this.scanButton.IsEnabled = true;
            this.stopButton.IsEnabled = false;
            this.StatusText.Text = "Scan ended.";
        }

        private void configureButton_Click(object sender, RoutedEventArgs e)
        {
            // A rule that is not a ConfigurableRule, or no selection at all, gives null, and the
            // click does nothing.
            ConfigurableRule rule = this.RuleList.SelectedItem as ConfigurableRule;
            if (rule != null)
                rule.Configure();
        }

        private void tagEditorButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Programs (*.exe)|*.exe";
            // ShowDialog returns a nullable bool; cancelling gives false and keeps the old path.
            if (dialog.ShowDialog(this) == true)
                Config.Instance.MP3TagPath = dialog.FileName;
        }

        private void ResultList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Without a selection or a chosen program there is nothing to open.
            if (this.ResultList.SelectedItem == null || String.IsNullOrEmpty(Config.Instance.MP3TagPath))
                return;
            // Items are the pairs added by ReportNonCompliance, so Value is the reported path, not
            // the message.
            string folder = ((KeyValuePair<string, string>)this.ResultList.SelectedItem).Value;
            Process.Start(Config.Instance.MP3TagPath, "/fp:\"" + folder + "\"");
        }
    }
}
