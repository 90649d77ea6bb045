/*
 * Checks each rule's RunTest against MP3 files and folders that Media builds in fresh temporary
 * folders. Each test asserts the pass flag and, for failures, the reported path and the exact
 * message. File rules get the file and its folder; directory rules get the folder and a null file.
 * ReadSettings feeds a saved element to a rule's ReadXml. That lets a test change a rule's
 * settings, and it lets the last test check that WriteXml gives back exactly what ReadXml took.
 */
using System.IO;
using System.Xml;
using Xunit;
using ZenLibrary.RuleBase;

namespace ZenLibrary.Rules.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Reads settings as Config does, from the element that Rule.WriteXml writes.
        /// </summary>
        private static void ReadSettings(Rule rule, string saved)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(saved)))
            {
                // XmlReader starts before the first node; Read moves it onto the rule's element so
                // that ReadXml sees its attributes.
                reader.Read();
                rule.ReadXml(reader);
            }
        }

        private static void AssertFails(RuleTestResult result, string path, string text)
        {
            // A failing result must name the tested file or folder and match the message text
            // character for character.
            Assert.False(result.TestPassed);
            Assert.Equal(path, result.ResultPath);
            Assert.Equal(text, result.RuleTestFailedString);
        }

        [Fact]
        public void BandTagPassesMatchingArtistsAndVariousArtists()
        {
            BandTag rule = new BandTag();
            FileInfo matching = Media.Mp3(setTags: tag => { tag.Performers = new[] { "The Band" }; tag.AlbumArtists = new[] { "The Band" }; });
            FileInfo various = Media.Mp3(setTags: tag => { tag.Performers = new[] { "The Band" }; tag.AlbumArtists = new[] { "Various Artists" }; });
            // "the band" differs from "The Band" only in case, and the test expects it to fail, so
            // the match is case-sensitive.
            FileInfo other = Media.Mp3(setTags: tag => { tag.Performers = new[] { "The Band" }; tag.AlbumArtists = new[] { "the band" }; });

            Assert.True(rule.RunTest(matching.Directory, matching).TestPassed);
            Assert.True(rule.RunTest(various.Directory, various).TestPassed);
            AssertFails(rule.RunTest(other.Directory, other), other.FullName,
                "The \"Album Artist\" tag does not match \"Artist\" tag in \"" + other.FullName + "\"");
            // A file with neither tag also fails; its message is not checked.
            FileInfo untagged = Media.Mp3();
            Assert.False(rule.RunTest(untagged.Directory, untagged).TestPassed);
        }

        [Fact]
        public void BitRateHoldsFilesToTheMinimumUnlessVBRIsAllowed()
        {
            BitRate rule = new BitRate();
            FileInfo high = Media.Mp3(kbps: 160);
            FileInfo low = Media.Mp3(kbps: 64);
            // This file has the same 64 kbps frames as low, but with a Xing header in the first
            // frame; under the default settings it passes.
            FileInfo lowVBR = Media.Mp3(kbps: 64, vbr: true);

            Assert.True(rule.RunTest(high.Directory, high).TestPassed);
            AssertFails(rule.RunTest(low.Directory, low), low.FullName, "File \"" + low.FullName + "\" only has a bit rate of 64 kbps");
            Assert.True(rule.RunTest(lowVBR.Directory, lowVBR).TestPassed);

            // Turning AllowVBR off makes that same file fail, so the VBR exemption comes from this
            // setting.
            ReadSettings(rule, "<ZenLibrary.Rules.BitRate IsEnabled=\"True\" MinBitRate=\"160\" AllowVBR=\"False\" />");
            Assert.False(rule.RunTest(lowVBR.Directory, lowVBR).TestPassed);
        }

        [Fact]
        public void SampleRatePassesAtExactlyTheMinimum()
        {
            SampleRate rule = new SampleRate();
            // Under the default settings, 44100 Hz passes and 32000 Hz fails.
            FileInfo atMinimum = Media.Mp3(sampleRate: 44100);
            FileInfo below = Media.Mp3(sampleRate: 32000);

            Assert.True(rule.RunTest(atMinimum.Directory, atMinimum).TestPassed);
            AssertFails(rule.RunTest(below.Directory, below), below.FullName, "File \"" + below.FullName + "\" only has a sample rate of 32000 Hz");
        }

        [Fact]
        public void StereoFailsMonoFiles()
        {
            Stereo rule = new Stereo();
            FileInfo stereo = Media.Mp3();
            // Media sets the channel-mode bits of each frame header for mono.
            FileInfo mono = Media.Mp3(mono: true);

            Assert.True(rule.RunTest(stereo.Directory, stereo).TestPassed);
            AssertFails(rule.RunTest(mono.Directory, mono), mono.FullName, "The file \"" + mono.FullName + "\" is not stereo.");
        }

        [Fact]
        public void LyricsNeedsEmbeddedLyrics()
        {
            Lyrics rule = new Lyrics();
            FileInfo withLyrics = Media.Mp3(setTags: tag => tag.Lyrics = "la la la");
            FileInfo without = Media.Mp3();

            Assert.True(rule.RunTest(withLyrics.Directory, withLyrics).TestPassed);
            AssertFails(rule.RunTest(without.Directory, without), without.FullName, "The file \"" + without.FullName + "\" does not contain lyrics.");
        }

        [Fact]
        public void MissingEmbeddedArtworkTellsTooSmallFromMissing()
        {
            MissingEmbeddedArtwork rule = new MissingEmbeddedArtwork();
            FileInfo large = Media.Mp3(setTags: tag => tag.Pictures = new[] { new TagLib.Picture(new TagLib.ByteVector(Media.Png(500, 500))) { Type = TagLib.PictureType.FrontCover } });
            // A 300 x 600 picture fails even though its height is larger, so one short side is
            // enough; the message gives width by height.
            FileInfo small = Media.Mp3(setTags: tag => tag.Pictures = new[] { new TagLib.Picture(new TagLib.ByteVector(Media.Png(300, 600))) { Type = TagLib.PictureType.FrontCover } });
            // A large picture typed BackCover still yields the missing-artwork message, not the
            // size message.
            FileInfo backOnly = Media.Mp3(setTags: tag => tag.Pictures = new[] { new TagLib.Picture(new TagLib.ByteVector(Media.Png(500, 500))) { Type = TagLib.PictureType.BackCover } });

            Assert.True(rule.RunTest(large.Directory, large).TestPassed);
            AssertFails(rule.RunTest(small.Directory, small), small.FullName, "File \"" + small.FullName + "\" contains embedded artwork, but it is only 300 x 600 pixels in size.");
            AssertFails(rule.RunTest(backOnly.Directory, backOnly), backOnly.FullName, "File \"" + backOnly.FullName + "\" does not contain embedded album artwork.");
        }

        [Fact]
        public void DirectoryAlbumArtworkTellsTooSmallFromMissing()
        {
            DirectoryAlbumArtwork rule = new DirectoryAlbumArtwork();
            DirectoryInfo large = Media.NewFolder();
            // The name is the upper-case Folder.PNG, and the rule is expected to find it.
            File.WriteAllBytes(Path.Combine(large.FullName, "Folder.PNG"), Media.Png(500, 500));
            DirectoryInfo small = Media.NewFolder();
            // A .JPG name holding PNG bytes still gets its size read, so the size comes from the
            // image data rather than the extension; 600 x 300 fails.
            File.WriteAllBytes(Path.Combine(small.FullName, "Folder.JPG"), Media.Png(600, 300));
            DirectoryInfo empty = Media.NewFolder();

            Assert.True(rule.RunTest(large, null).TestPassed);
            AssertFails(rule.RunTest(small, null), small.FullName, "Directory \"" + small.FullName + "\" contains album artwork, but is only 600 x 300 pixels in size.");
            AssertFails(rule.RunTest(empty, null), empty.FullName, "Directory \"" + empty.FullName + "\" does not contain album artwork.");
        }

        [Fact]
        public void DirectoryArtistImageLooksForEachConfiguredName()
        {
            DirectoryArtistImage rule = new DirectoryArtistImage();
            DirectoryInfo withImage = Media.NewFolder();
            File.WriteAllBytes(Path.Combine(withImage.FullName, "Artist.PNG"), Media.Png(10, 10));
            DirectoryInfo without = Media.NewFolder();

            // A 10 x 10 Artist.PNG passes, so this rule checks that an image is present, not its
            // size.
            Assert.True(rule.RunTest(withImage, null).TestPassed);
            AssertFails(rule.RunTest(without, null), without.FullName, "Directory \"" + without.FullName + "\" does not contain an artist image.");
        }

        [Fact]
        public void ConfigurableRulesKeepTheirSettingsThroughWriteXmlAndReadXml()
        {
            // rules and settings pair up by index, so both arrays must stay in the same order.
            Rule[] rules = { new BitRate(), new SampleRate(), new MissingEmbeddedArtwork(), new DirectoryAlbumArtwork(), new DirectoryArtistImage() };
            string[] settings =
            {
                "MinBitRate=\"192\" AllowVBR=\"False\"",
                "MinSampleRate=\"48000\"",
                "ArtHeight=\"300\" ArtWidth=\"200\"",
                "ArtHeight=\"300\" ArtWidth=\"200\" ArtFiles=\"Cover.png;\"",
                "ArtistImageFiles=\"Band.jpg;\"",
            };
            for (int i = 0; i < rules.Length; i++)
            {
                // The type formats as its full name, which becomes the element name.
                string saved = string.Format("<{0} IsEnabled=\"False\" {1} />", rules[i].GetType(), settings[i]);
                ReadSettings(rules[i], saved);
                StringWriter written = new StringWriter();
                // OmitXmlDeclaration keeps the output to the single element so that it can be
                // compared with saved.
                using (XmlWriter writer = XmlWriter.Create(written, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    rules[i].WriteXml(writer);
                }
                // The writer is disposed before this line, which flushes it. The match must be
                // exact, so attribute order, value formatting and the trailing ";" in list
                // settings must all come through unchanged.
                Assert.Equal(saved, written.ToString());
            }
        }
    }
}
