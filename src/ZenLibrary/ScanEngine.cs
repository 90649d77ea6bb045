/*
 * Walks a folder tree on a background thread, finds audio files by extension and runs the enabled
 * directory and file rules on them. Every result, error and status change is queued to the main
 * window's dispatcher, so the UI code runs on its own thread while the scan goes on. StartScan
 * must store the rules and the window before the thread starts, because Scan reads them from
 * fields. A stop flag, guarded by a lock, is shared between StopScan and the scanning thread, and
 * it is cleared once the scan unwinds, just before ScanCompleted is raised.
 */
namespace ZenLibrary
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Windows.Threading;
    using ZenLibrary.RuleBase;

    public class ScanEngine
    {
        /// <summary>
        /// Raised on the window's dispatcher thread, and only when a handler is attached at the
        /// moment the scan finishes.
        /// </summary>
        public event EventHandler ScanCompleted;

        /// <summary>
        /// Read and written only while lockObject is held, since StopScan and the scan run on
        /// different threads.
        /// </summary>
        private bool abortScan;
        private object lockObject = new object();

        private List<Rule> directoryRules;
        private List<Rule> fileRules;
        private MainWindow mainWindow;

        public ScanEngine() {}

        public void StartScan(string directoryToScan, List<Rule> directoryRules, List<Rule> fileRules, MainWindow mainWindow)
        {
            this.directoryRules = directoryRules;
            this.fileRules = fileRules;
            this.mainWindow = mainWindow;

            DirectoryInfo dir = new DirectoryInfo(directoryToScan);

            // The DirectoryInfo is passed as the thread's object argument, which is why
            // ScanFirstDirectory and Scan take object.
            Thread thread = new Thread(ScanFirstDirectory);
            thread.Start(dir);
        }

        public void ScanFirstDirectory(object directory)
        {
            Scan(directory);

            // Clearing the flag after a stopped or finished scan lets the next StartScan begin
            // without aborting at once.
            while (!Monitor.TryEnter(lockObject)) {}
            abortScan = false;
            Monitor.Exit(lockObject);

            OnScanCompleted();
        }

        protected virtual void OnScanCompleted()
        {
            if (ScanCompleted != null)
            {
                // BeginInvoke queues the handlers and returns, so the scanning thread ends without
                // waiting for them.
                mainWindow.Dispatcher.BeginInvoke(new ScanCompleteDelegate(delegate()
                {
                    ScanCompleted(this, EventArgs.Empty);
                }));
            }
        }

        /// <summary>
        /// Depth-first: a folder's own files are checked before any subfolder. The check at entry
        /// makes each remaining sibling return at once after StopScan.
        /// </summary>
        public void Scan(object directory)
        {
            if (ShouldAbort)
                return;

            DirectoryInfo dir = (DirectoryInfo)directory;

            // The status update is queued, not awaited, so the scan does not pause for the UI.
            mainWindow.Dispatcher.BeginInvoke(new StatusUpdateDelegate(mainWindow.UpdateDirectory), DispatcherPriority.Normal, dir.FullName);

            // GetFiles runs once per pattern, so validFiles holds all the .mp3 matches first, then
            // .m4a, and so on.
            string[] validExtensions = new string[4];
            validExtensions[0] = "*.mp3";
            validExtensions[1] = "*.m4a";
            validExtensions[2] = "*.ogg";
            validExtensions[3] = "*.flac";

            List<FileInfo> validFiles = new List<FileInfo>();
            DirectoryInfo[] directoryInfos;

            try
            {
                foreach (string extension in validExtensions)
                {
                    validFiles.AddRange(dir.GetFiles(extension));
                }

                // This is assigned only inside the try, and the catch returns, so it always has a
                // value below.
                directoryInfos = dir.GetDirectories();
            }
            catch (UnauthorizedAccessException ex)
            {
                // A folder the user may not read is reported as an error and skipped with its
                // subfolders; the scan goes on.
                string error = string.Format("Folder \"{0}\" could not be read", dir.FullName);
                mainWindow.Dispatcher.BeginInvoke(new ErrorDelegate(mainWindow.ReportError), DispatcherPriority.Normal, error, ex.Message);
                return;
            }

            // Directory rules run only in folders holding at least one matching file; a folder
            // with only subfolders is just descended into.
            if (validFiles.Count > 0)
            {
                if (ShouldAbort)
                    return;

                PerformDirectoryRules(dir);

                foreach (FileInfo file in validFiles)
                {
                    if (ShouldAbort)
                        return;

                    PerformFileRules(file);
                }
            }

            foreach (DirectoryInfo nextDirectory in directoryInfos)
            {
                Scan(nextDirectory);
            }
        }

        /// <summary>
        /// An exception from one rule is reported and the loop goes on with the next rule, so one
        /// failing rule cannot stop the scan.
        /// </summary>
        private void PerformFileRules(FileInfo fileInfo)
        {
            if (ShouldAbort)
                return;

            foreach (Rule rule in fileRules)
            {
                try
                {
                    if (rule.IsEnabled)
                    {
                        RuleTestResult result = rule.RunTest(fileInfo.Directory, fileInfo);

                        if (!result.TestPassed)
                        {
                            // A failure is reported against the file's folder path, not the file's
                            // own path.
                            mainWindow.Dispatcher.BeginInvoke(new ReportDelegate(mainWindow.ReportNonCompliance), DispatcherPriority.Normal, result.RuleTestFailedString, fileInfo.Directory.FullName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    string error = string.Format("Rule \"{0}\" failed to run on \"{1}\"", rule.Name, fileInfo.FullName);
                    // The stack trace is kept with the message so the error report shows where the
                    // rule threw.
                    string exceptionMessage = string.Format("{0}\n{1}", ex.Message, ex.StackTrace);

                    mainWindow.Dispatcher.BeginInvoke(new ErrorDelegate(mainWindow.ReportError), DispatcherPriority.Normal, error, exceptionMessage);
                }
            }
        }

        private void PerformDirectoryRules(DirectoryInfo directoryInfo)
        {
            if (ShouldAbort)
                return;

            foreach (Rule rule in directoryRules)
            {
                try
                {
                    if (rule.IsEnabled)
                    {
                        // Directory rules receive null in place of a file.
                        RuleTestResult result = rule.RunTest(directoryInfo, null);

                        if (!result.TestPassed)
                        {
                            mainWindow.Dispatcher.BeginInvoke(new ReportDelegate(mainWindow.ReportNonCompliance), DispatcherPriority.Normal, result.RuleTestFailedString, directoryInfo.FullName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    string error = string.Format("Rule \"{0}\" failed to run on \"{1}\"", rule.Name, directoryInfo.FullName);
                    string exceptionMessage = string.Format("{0}\n{1}", ex.Message, ex.StackTrace);

                    mainWindow.Dispatcher.BeginInvoke(new ErrorDelegate(mainWindow.ReportError), DispatcherPriority.Normal, error, exceptionMessage);
                }
            }
        }

        private bool ShouldAbort
        {
            get
            {
                // The lock is taken by retrying TryEnter rather than a blocking Enter, and it is
                // released on both branches before returning.
                while (!Monitor.TryEnter(lockObject)) {}
                if (abortScan)
                {
                    Monitor.Exit(lockObject);
                    return true;
                }
                else
                {
                    Monitor.Exit(lockObject);
                    return false;
                }
            }
        }

        /// <summary>
        /// BeginInvoke needs a concrete delegate type, so each one matches the signature of the
        /// window method it wraps.
        /// </summary>
        private delegate void StatusUpdateDelegate(string path);
        private delegate void ReportDelegate(string result, string path);
        private delegate void ErrorDelegate(string error, string exceptionMessage);
        private delegate void ScanCompleteDelegate();

        /// <summary>
        /// This only sets the flag; the rule already running finishes, and ScanCompleted is still
        /// raised after the thread unwinds.
        /// </summary>
        public void StopScan()
        {
            while (!Monitor.TryEnter(lockObject)) {}
            abortScan = true;
            Monitor.Exit(lockObject);
        }
    }
}
