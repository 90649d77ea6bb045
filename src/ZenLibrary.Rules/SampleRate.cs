/*
 * Fails a file whose audio sample rate is below a configurable minimum in Hz. Configure edits the
 * minimum through the SampleRateConfig dialog, the config attribute methods persist it as
 * "MinSampleRate", and RunTest compares it against TagLib's reported rate for each file.
 */
using System;
using System.IO;
using System.Xml;

using ZenLibrary.RuleBase;
namespace ZenLibrary.Rules
{
	/// <summary>
	/// Music should have at least a minimum sample rate.
	/// </summary>
	class SampleRate : ConfigurableRule
	{
		/// <summary>
		/// The default of 44100 is one of the dialog's items, so Configure can preselect it.
		/// </summary>
		private int minSampleRate = 44100;

		#region Rule Members

		public override string Name
		{
			get { return "Minimum Sample Rate"; }
		}

		public override TestType TestType
		{
			get { return TestType.FileScan; }
		}

		public override void Configure()
		{
			SampleRateConfig sampleRateConfig = new SampleRateConfig();
			// Selection works by string equality, so this must match the dialog's "N Hz" format.
			sampleRateConfig.SampleRateCombo.SelectedItem = String.Format("{0} Hz", minSampleRate);
			if (sampleRateConfig.ShowDialog() == true)
			{
				// For example, "48000 Hz" becomes "48000 ", which Int32.Parse reads as 48000.
				string selectedSampleRateString = sampleRateConfig.SampleRateCombo.SelectedItem.ToString().Replace("Hz", "");
				minSampleRate = Int32.Parse(selectedSampleRateString);
			}
			// The configuration is saved whether the dialog was accepted or cancelled.
			Config.Instance.SaveConfig();
		}

		protected override void WriteCustomConfigAttributes(XmlWriter writer)
		{
			writer.WriteAttributeString("MinSampleRate", minSampleRate.ToString());
			base.WriteCustomConfigAttributes(writer);
		}

		protected override void ReadCustomConfigAttributes(XmlReader reader)
		{
			// The attribute must be present and numeric, or Int32.Parse throws.
			minSampleRate = Int32.Parse(reader["MinSampleRate"]);
			base.ReadCustomConfigAttributes(reader);
		}

		public override RuleTestResult RunTest(DirectoryInfo directoryInfo, FileInfo fileInfo)
		{
			TagLib.File currentFile = TagLib.File.Create(fileInfo.FullName);
			int currentFileSampleRate = currentFile.Properties.AudioSampleRate;
			// Against the default minimum, 48000 and 44100 pass and 22050 fails, with 22050
			// reported in the message.
			if (currentFileSampleRate >= minSampleRate)
			{
				RuleTestResult ruleTestResult = new RuleTestResult();
				ruleTestResult.TestPassed = true;
				return ruleTestResult;
			}

			RuleTestResult ruleTextResult = new RuleTestResult();
			ruleTextResult.TestPassed = false;
			ruleTextResult.ResultPath = fileInfo.FullName;
			ruleTextResult.RuleTestFailedString = String.Format("File \"{0}\" only has a sample rate of {1} Hz", ruleTextResult.ResultPath, currentFileSampleRate);
			return ruleTextResult;
		}
		#endregion
	}
}
