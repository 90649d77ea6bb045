/*
 * File-scan rule that requires an embedded front-cover picture of at least a configured width and
 * height. Configure edits the two thresholds through MissingEmbeddedArtworkConfig text boxes, and
 * the config attribute methods persist them as "ArtHeight" and "ArtWidth". RunTest decodes each
 * front cover with System.Drawing to measure it and stops at the first one large enough. The
 * result is one of three outcomes: pass, cover too small, or no cover at all.
 */
using System;
using System.IO;
using System.Xml;

using ZenLibrary.RuleBase;
using System.Drawing;

namespace ZenLibrary.Rules
{
	class MissingEmbeddedArtwork : ConfigurableRule
	{
		/// <summary>
		/// Thresholds in pixels. A single picture must meet both at once.
		/// </summary>
		int artHeight = 500;
		int artWidth = 500;

		#region Rule Members

		public override string Name
		{
			get { return "Has Embedded Artwork"; }
		}

		public override void Configure()
		{
			MissingEmbeddedArtworkConfig missingEmbeddedArtworkConfig = new MissingEmbeddedArtworkConfig();
			missingEmbeddedArtworkConfig.ArtHeightText.Text = artHeight.ToString();
			missingEmbeddedArtworkConfig.ArtWidthText.Text = artWidth.ToString();
			if (missingEmbeddedArtworkConfig.ShowDialog() == true)
			{
				// The text boxes must hold integers, because Int32.Parse throws on anything else.
				this.artHeight = Int32.Parse(missingEmbeddedArtworkConfig.ArtHeightText.Text);
				this.artWidth = Int32.Parse(missingEmbeddedArtworkConfig.ArtWidthText.Text);
			}
			Config.Instance.SaveConfig();
		}

		public override TestType TestType
		{
			get { return TestType.FileScan; }
		}

		protected override void WriteCustomConfigAttributes(XmlWriter writer)
		{
			writer.WriteAttributeString("ArtHeight", artHeight.ToString());
			writer.WriteAttributeString("ArtWidth", artWidth.ToString());
			base.WriteCustomConfigAttributes(writer);
		}

		protected override void ReadCustomConfigAttributes(XmlReader reader)
		{
			artHeight = Int32.Parse(reader["ArtHeight"]);
			artWidth = Int32.Parse(reader["ArtWidth"]);
			base.ReadCustomConfigAttributes(reader);
		}

		public override RuleTestResult RunTest(DirectoryInfo directoryInfo, FileInfo fileInfo)
		{
			Boolean artworkExists = false;
			Boolean artworkIsBigEnough = false;
			int artworkHeight = 0;
			int artworkWidth = 0;

			TagLib.File currentFile = TagLib.File.Create(fileInfo.FullName);
			foreach (TagLib.IPicture picture in currentFile.Tag.Pictures)
			{
				// Only front-cover pictures are considered. Other picture types are ignored
				// however large they are.
				if (picture.Type == TagLib.PictureType.FrontCover)
				{
					artworkExists = true;

					// The picture bytes are decoded only to measure them. Image.FromStream throws
					// when the data is not a readable image.
					using (MemoryStream memoryStream = new MemoryStream(picture.Data.Data))
					using (Image image = Image.FromStream(memoryStream))
					{
						// The maxima are tracked per dimension, so the failure message may mix
						// pictures. With 600x300 and 300x600 covers and a 500x500 threshold,
						// neither passes, yet the message reports 600 x 600.
						artworkHeight = Math.Max(artworkHeight, image.Height);
						artworkWidth = Math.Max(artworkWidth, image.Width);

						if (image.Width >= artWidth && image.Height >= artHeight)
						{
							artworkIsBigEnough = true;
							// The first qualifying cover ends the search, so later pictures are
							// never decoded.
							break;
						}
					}
				}
			}

			if (artworkExists)
			{
				if (artworkIsBigEnough)
				{
					RuleTestResult testResult = new RuleTestResult();
					testResult.TestPassed = true;
					return testResult;
				}
			}

			// At least one front cover was found, but none met both thresholds.
			if (artworkExists && !artworkIsBigEnough)
			{
				RuleTestResult ruleTextResult = new RuleTestResult();
				ruleTextResult.TestPassed = false;
				ruleTextResult.ResultPath = fileInfo.FullName;
				ruleTextResult.RuleTestFailedString = String.Format("File \"{0}\" contains embedded artwork, but it is only {1} x {2} pixels in size.", ruleTextResult.ResultPath, artworkWidth, artworkHeight);
				return ruleTextResult;
			}

			// Reached only when no front-cover picture exists, including files with no pictures at
			// all.
			RuleTestResult ruleTextResult2 = new RuleTestResult();
			ruleTextResult2.TestPassed = false;
			ruleTextResult2.ResultPath = fileInfo.FullName;
			ruleTextResult2.RuleTestFailedString = String.Format("File \"{0}\" does not contain embedded album artwork.", ruleTextResult2.ResultPath);
			return ruleTextResult2;
		}
		#endregion
	}
}
