/*
 * Reads one audio file's tags through TagLib and passes when the first album artist equals the
 * first performer, or is exactly "Various Artists". Otherwise it returns a failed result with the
 * file path and a message.
 */
using System;
using System.IO;

using ZenLibrary.RuleBase;

namespace ZenLibrary.Rules
{
	/// <summary>
	/// Music should contain an album artist that matches the artist.
	/// </summary>
	class BandTag : Rule
	{
		#region Rule Members

		public override string Name
		{
			get { return "Album Artist Tag Matches Artist Tag"; }
		}

		public override TestType TestType
		{
			get { return TestType.FileScan; }
		}

		public override RuleTestResult RunTest(DirectoryInfo directoryInfo, FileInfo fileInfo)
		{
			TagLib.File currentFile = TagLib.File.Create(fileInfo.FullName);
			// Both tag lists must have at least one entry. A file missing either tag skips the
			// comparison and fails.
			if (currentFile.Tag.AlbumArtists.Length > 0 && currentFile.Tag.Performers.Length > 0)
			{
				// Only the first entry of each list is compared. CompareTo is case-sensitive, so
				// "various artists" does not count as the literal.
				if (currentFile.Tag.AlbumArtists[0].CompareTo(currentFile.Tag.Performers[0]) == 0 ||
					currentFile.Tag.AlbumArtists[0].CompareTo("Various Artists") == 0 )
				{
					RuleTestResult ruleTestResult = new RuleTestResult();
					ruleTestResult.TestPassed = true;
					return ruleTestResult;
				}
			}

			RuleTestResult ruleTextResult = new RuleTestResult();
			ruleTextResult.TestPassed = false;
			ruleTextResult.ResultPath = fileInfo.FullName;
			ruleTextResult.RuleTestFailedString = String.Format("The \"Album Artist\" tag does not match \"Artist\" tag in \"{0}\"", ruleTextResult.ResultPath);
			return ruleTextResult;
		}
		#endregion
	}
}
