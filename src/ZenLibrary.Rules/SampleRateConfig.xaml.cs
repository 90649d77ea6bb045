/*
 * Dialog that lists a fixed set of sample rates as "N Hz" strings in SampleRateCombo. SampleRate
 * preselects and parses items in that same format, and reads DialogResult after ShowDialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ZenLibrary.RuleBase;

namespace ZenLibrary.Rules
{
	/// <summary>
	/// Interaction logic for SampleRateConfig.xaml
	/// </summary>
	public partial class SampleRateConfig : Window
	{
		/// <summary>
		/// Only these rates can be chosen as a minimum.
		/// </summary>
		private int[] availableSampleRates = {8000, 11025, 12000, 16000, 22050, 24000, 32000, 44100, 48000 };

		public SampleRateConfig()
		{
			this.InitializeComponent();
			foreach (int rate in availableSampleRates)
				this.SampleRateCombo.Items.Add(String.Format("{0} Hz", rate));
		}

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult closes the window and returns this value from ShowDialog.
			this.DialogResult = true;
		}

		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}
	}
}
