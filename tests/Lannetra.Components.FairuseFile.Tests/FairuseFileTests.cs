/*
 * Tests that serial numbers written by FairuseWriter come back through FairuseReader, using the
 * year file under stpconfig inside each test's data folder. xUnit builds a new instance for every
 * test, so the field gives each test its own folder, and Dispose deletes that folder afterwards.
 */
namespace Valvavel.MelnoZa.Tests
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;
    using Xunit;

    /// <summary>
    ///     Tests für FairuseWriter und FairuseReader, jeder in einem eigenen temporären Datenverzeichnis.
    /// </summary>
    public class FairuseFileTests : IDisposable
    {
        /// <summary>
        /// The "N" format yields 32 hex digits with no hyphens, so every test gets its own folder
        /// name.
        /// </summary>
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "fairuse-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // A test can fail before anything creates the folder, and deleting a missing directory
            // would throw.
            if (Directory.Exists(dataPath))
                Directory.Delete(dataPath, true);
        }

        [Fact]
        public void WrittenSerialsAreReadBackNewestFirst()
        {
            new FairuseWriter().Write(dataPath, "2026", "S__00000001", "0x0300", "Lohn+Gehalt");
            new FairuseWriter().Write(dataPath, "2026", "S__00000002", "0x0300", "Lohn+Gehalt");

            Assert.Equal(new[] { "S__00000002", "S__00000001" }, new FairuseReader().Read(dataPath, "2026"));
            var product = XDocument.Load(Path.Combine(dataPath, "stpconfig", "lxseriennummern_2026.xml")).Root.Element("produkt");
            Assert.Equal("Lohn+Gehalt", (string)product.Attribute("name"));
            Assert.Equal("0x0300", (string)product.Attribute("version"));
            Assert.Equal("2026", (string)product.Element("jahr"));
            // The timestamp must be two digits, two digits, four digits and then a time, for
            // example 05.03.2026 14:07:09.
            Assert.Matches(@"^\d{2}\.\d{2}\.\d{4} \d{2}:\d{2}:\d{2}$", (string)product.Element("zeitstempel"));
        }

        [Fact]
        public void SerialAlreadyInFileIsNotWrittenAgain()
        {
            new FairuseWriter().Write(dataPath, "2026", "S__00000001", "0x0300", "Lohn+Gehalt");
            // Only the version differs here, yet one entry is read back, so a repeated serial is
            // not written again.
            new FairuseWriter().Write(dataPath, "2026", "S__00000001", "0x0400", "Lohn+Gehalt");

            Assert.Equal(new[] { "S__00000001" }, new FairuseReader().Read(dataPath, "2026"));
        }

        [Fact]
        public void ReadingYearWithoutFileNamesTheFile()
        {
            new FairuseWriter().Write(dataPath, "2026", "S__00000001", "0x0300", "Lohn+Gehalt");

            var e = Assert.Throws<FileNotFoundException>(() => new FairuseReader().Read(dataPath, "2025"));
            // The message must contain the full path of the missing year's file.
            Assert.Contains(Path.Combine(dataPath, "stpconfig", "lxseriennummern_2025.xml"), e.Message);
        }

        [Fact]
        public void MalformedFileIsRenamedAndThrows()
        {
            var folder = Path.Combine(dataPath, "stpconfig");
            Directory.CreateDirectory(folder);
            var filename = Path.Combine(folder, "lxseriennummern_2026.xml");
            // The unclosed elements make this file ill-formed XML.
            File.WriteAllText(filename, "<produkte><produkt>");

            Assert.Throws<XmlException>(() => new FairuseReader().Read(dataPath, "2026"));
            Assert.False(File.Exists(filename));
            // The bad file must be renamed in the same folder rather than deleted.
            Assert.Single(Directory.GetFiles(folder, "lxsnr_badformat_*.xml"));
        }

        [Fact]
        public void EmptyYearThrowsArgumentNullException()
        {
            // An empty year, not null, must raise ArgumentNullException in both classes.
            Assert.Throws<ArgumentNullException>(() => new FairuseReader().Read(dataPath, ""));
            Assert.Throws<ArgumentNullException>(() => new FairuseWriter().Write(dataPath, "", "S__00000001", "0x0300", "Lohn+Gehalt"));
        }
    }
}
