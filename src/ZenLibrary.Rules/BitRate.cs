/*
 * Fails a file whose audio bit rate is below a configurable minimum, with VBR files optionally
 * exempt. The two settings are fields that Configure edits through the BitRateConfig dialog.
 * WriteCustomConfigAttributes and ReadCustomConfigAttributes persist them as XML attributes, and
 * RunTest reads them for each scanned file.
 */
using System;
using System.IO;
using System.Xml;

using ZenLibrary.RuleBase;
namespace ZenLibrary.Rules
{
	/// <summary>
	/// Music should have at least a minimum bit rate.
	/// </summary>
	class BitRate : ConfigurableRule
	{
		/// <summary>
		/// Minimum in kbps. The default of 160 appears in the dialog's list, so Configure can
		/// preselect it.
		/// </summary>
		private int minBitRate = 160;
		/// <summary>
		/// When true, a file whose TagLib description contains "VBR" passes whatever its reported
		/// bit rate.
		/// </summary>
		private bool allowVBR = true;

		#region Rule Members

		public override string Name
		{
			get { return "Has Minimum Bit Rate"; }
		}

		public override TestType TestType
		{
			get { return TestType.FileScan; }
		}

		public override void Configure()
		{
			BitRateConfig bitRateConfig = new BitRateConfig();
			// Selection works by string equality, so this format must match the "N kbps" items the
			// dialog adds.
			bitRateConfig.MinimumBitRateCombo.SelectedItem = String.Format("{0} kbps", minBitRate);
			bitRateConfig.AllowVBRCheck.IsChecked = allowVBR;
			if (bitRateConfig.ShowDialog() == true)
			{
				// For example, "192 kbps" becomes "192 " after the replace; Int32.Parse accepts
				// the trailing space and yields 192.
				string selectedBitRateString = bitRateConfig.MinimumBitRateCombo.SelectedItem.ToString().Replace("kbps", "");
				minBitRate = Int32.Parse(selectedBitRateString);
				allowVBR = bitRateConfig.AllowVBRCheck.IsChecked.Value;
			}
			// The configuration is saved whether the dialog was accepted or cancelled.
			Config.Instance.SaveConfig();
		}

		protected override void WriteCustomConfigAttributes(XmlWriter writer)
		{
			// These attribute names must match the ones ReadCustomConfigAttributes looks up.
			writer.WriteAttributeString("MinBitRate", minBitRate.ToString());
			writer.WriteAttributeString("AllowVBR", allowVBR.ToString());
			base.WriteCustomConfigAttributes(writer);
		}

		protected override void ReadCustomConfigAttributes(XmlReader reader)
		{
			// Both attributes must be present and parseable, since Int32.Parse and Boolean.Parse
			// throw otherwise. Boolean.Parse accepts the "True"/"False" text that bool.ToString
			// writes.
			minBitRate = Int32.Parse(reader["MinBitRate"]);
			allowVBR = Boolean.Parse(reader["AllowVBR"]);
			base.ReadCustomConfigAttributes(reader);
		}

		public override RuleTestResult RunTest(DirectoryInfo directoryInfo, FileInfo fileInfo)
		{
			TagLib.File currentFile = TagLib.File.Create(fileInfo.FullName);
			int currentFileBitRate = currentFile.Properties.AudioBitrate;
			// With allowVBR false this is always false, so only the numeric bit rate decides.
			bool fileIsVBR = (allowVBR && currentFile.Properties.Description.Contains("VBR") == true);
			// For example, a 128 kbps constant-rate file against the default 160 fails, and the
			// message reports 128.
			if (fileIsVBR || currentFileBitRate >= minBitRate)
			{
				RuleTestResult ruleTestResult = new RuleTestResult();
				ruleTestResult.TestPassed = true;
				return ruleTestResult;
			}

			RuleTestResult ruleTextResult = new RuleTestResult();
			ruleTextResult.TestPassed = false;
			ruleTextResult.ResultPath = fileInfo.FullName;
			ruleTextResult.RuleTestFailedString = String.Format("File \"{0}\" only has a bit rate of {1} kbps", ruleTextResult.ResultPath, currentFileBitRate);
			return ruleTextResult;
		}
		#endregion
	}
}
