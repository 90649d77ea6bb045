/*
 * Dialog with height and width text boxes that MissingEmbeddedArtwork fills before ShowDialog and
 * parses afterwards. OK and Cancel only set DialogResult, and the text is not validated here.
 */
using System.Windows;
using System.Windows.Controls;

using ZenLibrary.RuleBase;

namespace ZenLibrary.Rules
{
	/// <summary>
	/// Interaction logic for MissingEmbeddedArtworkConfig.xaml
	/// </summary>
	public partial class MissingEmbeddedArtworkConfig : Window
	{
		public MissingEmbeddedArtworkConfig()
		{
			this.InitializeComponent();
		}

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			// A true result is what makes MissingEmbeddedArtwork read the text boxes.
			this.DialogResult = true;
		}

		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}
	}
}
