/*
 * Passes a file only when TagLib reports exactly two audio channels. Mono files and multichannel
 * files, such as six-channel audio, both fail with a message naming the file.
 */
using System;

using ZenLibrary.RuleBase;
using System.IO;

namespace ZenLibrary.Rules
{
	/// <summary>
	/// Music should be recorded in stereo.
	/// </summary>
	class Stereo : Rule
	{
		#region Rule Members

		public override string Name
		{
			get { return "File Is Stereo"; }
		}

		public override TestType TestType
		{
			get { return TestType.FileScan; }
		}

		public override RuleTestResult RunTest(DirectoryInfo directoryInfo, FileInfo fileInfo)
		{
			// One result object is filled in by whichever branch runs; ResultPath and the message
			// are set only on failure.
			RuleTestResult ruleTestResult = new RuleTestResult();

			TagLib.File currentFile = TagLib.File.Create(fileInfo.FullName);
			if (currentFile.Properties.AudioChannels == 2)
			{
				ruleTestResult.TestPassed = true;
			}
			else
			{
				ruleTestResult.TestPassed = false;
				ruleTestResult.ResultPath = fileInfo.FullName;
				ruleTestResult.RuleTestFailedString = String.Format("The file \"{0}\" is not stereo.", ruleTestResult.ResultPath);
			}
			return ruleTestResult;
		}
		#endregion
	}
}
