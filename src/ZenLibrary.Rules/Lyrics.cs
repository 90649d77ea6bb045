/*
 * Passes a file whose TagLib tag carries a non-null, non-empty lyrics string; otherwise it returns
 * a failed result naming the file.
 */
using System;
using System.IO;

using ZenLibrary.RuleBase;

namespace ZenLibrary.Rules
{
	/// <summary>
	/// Music files should contain embedded lyrics.  These are probably visible on some 
	/// form of media player.
	/// </summary>
	class Lyrics : Rule
	{
		#region Rule Members

		public override string Name
		{
			get { return "Contains Lyrics"; }
		}

		public override TestType TestType
		{
			get { return TestType.FileScan; }
		}

		public override RuleTestResult RunTest(DirectoryInfo directoryInfo, FileInfo fileInfo)
		{
			TagLib.File currentFile = TagLib.File.Create(fileInfo.FullName);
			// IsNullOrEmpty does not trim, so lyrics made only of whitespace still pass.
			if (!String.IsNullOrEmpty(currentFile.Tag.Lyrics))
			{
				RuleTestResult ruleTestResult = new RuleTestResult();
				ruleTestResult.TestPassed = true;
				return ruleTestResult;
			}

			RuleTestResult ruleTextResult = new RuleTestResult();
			ruleTextResult.TestPassed = false;
			ruleTextResult.ResultPath = fileInfo.FullName;
			ruleTextResult.RuleTestFailedString = String.Format("The file \"{0}\" does not contain lyrics.", ruleTextResult.ResultPath);
			return ruleTextResult;
		}
		#endregion
	}
}
