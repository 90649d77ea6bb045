/*
 * Checks that a directory holds a cover image file matching one of a semicolon-separated list of
 * file patterns, and that at least one such image meets a minimum width and height. Configure
 * edits the settings through a dialog, and the XML overrides write and read them as attributes
 * alongside the base rule's own. RunTest splits the pattern list and scans the matching files in
 * order. It stops at the first image large enough, and otherwise reports the largest width and
 * height it saw.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using ZenLibrary.RuleBase;

namespace ZenLibrary.Rules
{
	class DirectoryAlbumArtwork : ConfigurableRule
	{
		private int artMinHeight = 500;
		private int artMinWidth = 500;
		/// <summary>
		/// Each entry is passed to DirectoryInfo.GetFiles as a search pattern, so wildcards are
		/// honoured.
		/// </summary>
		private string artFileCombinedString = "Folder.JPG;Folder.JPEG;Folder.PNG";

		public override string Name
		{
			get
			{
				return "Directory Has Album Artwork";
			}
		}

		public override void Configure()
		{
			char[] splitter = {';'};
			DirectoryAlbumArtworkConfig dlg = new DirectoryAlbumArtworkConfig();
			dlg.ArtHeightText.Text = artMinHeight.ToString();
			dlg.ArtWidthText.Text = artMinWidth.ToString();

			string[] artFiles = artFileCombinedString.Split(splitter);
			foreach (string file in artFiles)
			{
				dlg.FileList.Items.Add(file);
			}

			if (dlg.ShowDialog() == true)
			{
				artMinHeight = int.Parse(dlg.ArtHeightText.Text);
				artMinWidth = int.Parse(dlg.ArtWidthText.Text);

				// The list is rebuilt with a semicolon after every item, so the items "Folder.JPG"
				// and "Cover.png" become "Folder.JPG;Cover.png;".
				artFileCombinedString = string.Empty;
				foreach (string file in dlg.FileList.Items)
				{
					artFileCombinedString = artFileCombinedString + file + ";";
				}
			}
			// This runs whether or not the dialog was accepted.
			Config.Instance.SaveConfig();
		}

		public override TestType TestType
		{
			get { return TestType.BothFileAndDirTest; }
		}

		protected override void WriteCustomConfigAttributes(XmlWriter writer)
		{
			writer.WriteAttributeString("ArtHeight", artMinHeight.ToString());
			writer.WriteAttributeString("ArtWidth", artMinWidth.ToString());
			writer.WriteAttributeString("ArtFiles", artFileCombinedString);

			base.WriteCustomConfigAttributes(writer);
		}

		protected override void ReadCustomConfigAttributes(XmlReader reader)
		{
			// These attribute names must match the ones written in WriteCustomConfigAttributes.
			artMinHeight = int.Parse(reader["ArtHeight"]);
			artMinWidth = int.Parse(reader["ArtWidth"]);
			artFileCombinedString = reader["ArtFiles"];

			base.ReadCustomConfigAttributes(reader);
		}

		public override RuleTestResult RunTest(DirectoryInfo directoryInfo, FileInfo fileInfo)
		{
			// Initialize width and height with failure values.
			bool artworkFound = false;
			bool artLargeEnough = false;
			int maxImageWidth = 0;
			int maxImageHeight = 0;

			char[] splitter = {';'};
			string[] imageFilenames = artFileCombinedString.Split(splitter);
			foreach (string imageFilename in imageFilenames)
			{
				FileInfo[] artworkFiles = directoryInfo.GetFiles(imageFilename);
				if (artworkFiles.Length > 0)
				{
					artworkFound = true;
					foreach (FileInfo info in artworkFiles)
					{
						using (Image coverImage = Image.FromFile(info.FullName))
						{
							// The maxima are tracked separately, so the reported size can combine
							// two images: 600x300 and 400x450 are reported as 600 x 450.
							maxImageWidth = Math.Max(maxImageWidth, coverImage.Width);
							maxImageHeight = Math.Max(maxImageHeight, coverImage.Height);

							//If both width and height match or exceed required, file is high enough quality; abort loop
							if (coverImage.Width >= artMinWidth && coverImage.Height >= artMinHeight)
							{
								artLargeEnough = true;
								break;
							}
						}
					}
					// The inner break only leaves the file loop, so this one ends the pattern loop
					// as well.
					if (artLargeEnough) {break;}
				}
			}

			// There are three outcomes: pass, found but too small, or not found.
			if (artworkFound)
			{
				if (artLargeEnough)
				{
					RuleTestResult result = new RuleTestResult();
					result.TestPassed = true;
					return result;
				}
				else
				{
					RuleTestResult result = new RuleTestResult();
					result.TestPassed = false;
					result.ResultPath = directoryInfo.FullName;
					result.RuleTestFailedString = String.Format("Directory \"{0}\" contains album artwork, but is only {1} x {2} pixels in size.", result.ResultPath, maxImageWidth, maxImageHeight);
					return result;
				}
			}
			else
			{
				RuleTestResult result = new RuleTestResult();
				result.TestPassed = false;
				result.ResultPath = directoryInfo.FullName;
				result.RuleTestFailedString = String.Format("Directory \"{0}\" does not contain album artwork.", result.ResultPath);
				return result;
			}
		}
	}
}
