/*
 * Dialog that offers a fixed set of bit rates as "N kbps" strings in MinimumBitRateCombo. BitRate
 * preselects and parses items in that same format, and reads DialogResult after ShowDialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZenLibrary.RuleBase;

namespace ZenLibrary.Rules
{
	/// <summary>
	/// Interaction logic for BitRateConfig.xaml
	/// </summary>
	public partial class BitRateConfig : Window
	{
		/// <summary>
		/// Only these values can be chosen as a minimum.
		/// </summary>
		private int[] availableBitRates = { 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 192, 224, 256, 320 };

		public BitRateConfig()
		{
			this.InitializeComponent();
			foreach (int rate in availableBitRates)
				this.MinimumBitRateCombo.Items.Add(String.Format("{0} kbps", rate));
		}

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult closes the window and makes ShowDialog return this value.
			this.DialogResult = true;
		}

		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}
	}
}
