/*
 * Dialog through which DirectoryArtistImage edits its artist-image names. That rule fills FileList
 * before ShowDialog and reads the items back when it returns true. Typed names are cleaned with a
 * regex class built from the platform's invalid file-name characters, with '*' left allowed, then
 * trimmed and appended only when non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Text.RegularExpressions;
using System.IO;
using ZenLibrary.RuleBase;

namespace ZenLibrary.Rules
{
	/// <summary>
	/// Interaction logic for DirectoryArtistImageConfig.xaml
	/// </summary>
	public partial class DirectoryArtistImageConfig : Window
	{
		/// <summary>
		/// Holds a bracketed class of escaped characters, built once in the constructor and reused
		/// on every add.
		/// </summary>
		string invalidCharacters = String.Empty;

		public DirectoryArtistImageConfig()
		{
			this.InitializeComponent();

			StringBuilder invalidCharacterBuilder = new StringBuilder();
			invalidCharacterBuilder.Append('[');
			char[] invalidCharacterArray = System.IO.Path.GetInvalidFileNameChars();
			foreach (char invalidChar in invalidCharacterArray)
				if (invalidChar != '*')
					invalidCharacterBuilder.Append(Regex.Escape(invalidChar.ToString()));
			invalidCharacterBuilder.Append(']');
			invalidCharacters = invalidCharacterBuilder.ToString();
		}

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		private void addButton_Click(object sender, RoutedEventArgs e)
		{
			string filename = ArtworkFileInput.Text;
			// All matched characters are removed rather than replaced. Where '?' is invalid,
			// "Artist?.png" becomes "Artist.png".
			filename = Regex.Replace(filename, invalidCharacters, String.Empty);
			filename = filename.Trim();
			// Whitespace-only or fully stripped input is ignored. Duplicates are not checked.
			if ( filename.Length > 0 )
				this.FileList.Items.Add(filename);
		}

		private void deleteButton_Click(object sender, RoutedEventArgs e)
		{
			// The remove runs only when an entry is selected.
			if (this.FileList.SelectedItem != null)
				this.FileList.Items.Remove(this.FileList.SelectedItem);
		}
	}
}
