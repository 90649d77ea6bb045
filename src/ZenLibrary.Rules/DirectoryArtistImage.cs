/*
 * Directory-scan rule that passes when the directory holds at least one file matching any of a
 * semicolon-separated set of names or wildcard patterns. The set lives in one string. Configure
 * splits it into the DirectoryArtistImageConfig list and joins the edited list back, and the
 * config attribute methods persist it as "ArtistImageFiles". RunTest splits the same string and
 * asks the directory for matching files.
 */
using System;
using System.IO;
using System.Xml;

using ZenLibrary.RuleBase;
namespace ZenLibrary.Rules
{
	/// <summary>
	/// Directories should contain an image that represents the artist.
	/// </summary>
	class DirectoryArtistImage : ConfigurableRule
	{
		/// <summary>
		/// Entries are separated by ';'. After Configure, the string also ends with a ';'.
		/// </summary>
		string artistImageFileCombinedString = "Artist.JPG;Artist.JPEG;Artist.PNG";

		#region Rule Members

		public override string Name
		{
			get { return "Directory Has Artist Image"; }
		}

		public override void Configure()
		{
			char[] tokenArray = { ';' };
			DirectoryArtistImageConfig directoryArtistImageConfig = new DirectoryArtistImageConfig();
			// Each ';'-separated piece becomes one list item the user can edit or delete.
			string[] splitArtistImageFileArray = artistImageFileCombinedString.Split(tokenArray);
			foreach (string splitArtistImageFile in splitArtistImageFileArray)
				directoryArtistImageConfig.FileList.Items.Add(splitArtistImageFile);
			if (directoryArtistImageConfig.ShowDialog() == true)
			{
				// Create combined artist filename string.
				this.artistImageFileCombinedString = String.Empty;
				// For example, the items "Artist.jpg" and "Band.png" join to
				// "Artist.jpg;Band.png;".
				foreach (string filename in directoryArtistImageConfig.FileList.Items)
					this.artistImageFileCombinedString += filename + ";";
			}
			// The configuration is saved whether the dialog was accepted or cancelled.
			Config.Instance.SaveConfig();
		}

		public override TestType TestType
		{
			// For a directory scan only directoryInfo is used; RunTest ignores fileInfo.
			get { return TestType.DirectoryScan; }
		}

		protected override void WriteCustomConfigAttributes(XmlWriter writer)
		{
			writer.WriteAttributeString("ArtistImageFiles", artistImageFileCombinedString);
			base.WriteCustomConfigAttributes(writer);
		}

		protected override void ReadCustomConfigAttributes(XmlReader reader)
		{
			// The value is taken as stored; Configure and RunTest both split it, so the attribute
			// must be present.
			artistImageFileCombinedString = reader["ArtistImageFiles"];
			base.ReadCustomConfigAttributes(reader);
		}

		public override RuleTestResult RunTest(DirectoryInfo directoryInfo, FileInfo fileInfo)
		{
			bool directoryHasArtistImage = false;


			char[] tokenArray = { ';' };
			string[] splitArtistImageFileArray = this.artistImageFileCombinedString.Split(tokenArray);
			foreach (string filenameString in splitArtistImageFileArray)
			{
				// GetFiles matches the pattern against this directory only, not subdirectories.
				// The loop keeps checking after a match, but the outcome stays true.
				FileInfo[] namedHopefullyArtistImageFiles = directoryInfo.GetFiles(filenameString);
				if (namedHopefullyArtistImageFiles.Length > 0)
					directoryHasArtistImage = true;
			}
			if (directoryHasArtistImage)
			{
				RuleTestResult ruleTestResult = new RuleTestResult();
				ruleTestResult.TestPassed = true;
				return ruleTestResult;
			}
			else
			{
				RuleTestResult ruleTextResult = new RuleTestResult();
				ruleTextResult.TestPassed = false;
				// The failure points at the directory rather than at any file.
				ruleTextResult.ResultPath = directoryInfo.FullName;
				ruleTextResult.RuleTestFailedString = String.Format("Directory \"{0}\" does not contain an artist image.", ruleTextResult.ResultPath);
				return ruleTextResult;
			}
		}
		#endregion
	}
}
