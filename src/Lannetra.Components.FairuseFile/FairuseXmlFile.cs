namespace Valvavel.MelnoZa
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;

    internal static class FairuseXmlFile
    {
        /// <summary>
        /// Erzeugt einen XML-Dateinamen auf Basis des Datenverzeichnisses und des Jahres.
        /// </summary>
        /// <param name="dataPath">Datenverzeichnis</param>
        /// <param name="year">Lizenzjahr</param>
        /// <returns>Dateiname der lizenzjahr-spezifischen XML-Datei die für die Lizensierung im Duorun-Modus verwendet wird</returns>
        internal static string GenerateFilename(string dataPath, string year)
        {
            // An empty year is rejected too, still as ArgumentNullException. Otherwise the name
            // would end in "lxseriennummern_.xml".
            if (string.IsNullOrEmpty(year))
                throw new ArgumentNullException("year");
            // For example, dataPath "D:\data" and year "2011" give
            // "D:\data\stpconfig\lxseriennummern_2011.xml".
            return Path.Combine(dataPath, "stpconfig", "lxseriennummern_" + year + ".xml");
        }

        /// <summary>
        /// Benennt die Fairuse-XML-Datei um.
        /// </summary>
        /// <param name="filename">Dateiname der Fairuse-XML-Datei</param>
        internal static void RenameToBadFile(string filename)
        {
            // Any failure is swallowed so that the caller still receives the format XmlException.
            // The file then keeps its original name.
            try
            {
                // Datei umbenennen
                var badName = GenerateBadName(Path.GetDirectoryName(filename), DateTime.Now);
                File.Move(filename, badName);
            }
            catch (Exception)
            {
                // egal, dann nicht
            }
        }

        /// <summary>
        /// Erzeugt den neuen Namen für die umzubenennende Fairuse.xml 
        /// </summary>
        /// <param name="dataPath">Datenpfad</param>
        /// <param name="timestamp">Zeitstempel</param>
        /// <returns>neuer Name</returns>
        internal static string GenerateBadName(string dataPath, DateTime timestamp)
        {
            // The file stays in the same folder and the name has second resolution. A second
            // rename in the same second fails because the target exists, and that failure is
            // swallowed.
            return Path.Combine(dataPath, "lxsnr_badformat_" + timestamp.ToString("yyyy-MM-dd_HH-mm-ss") + ".xml");
        }

        /// <summary>
        /// Lädt die Fairuse-XML-Datei.
        /// </summary>
        /// <param name="filename">Dateiname der Fairuse-XML-Datei</param>
        /// <returns>Fairuse-XML-Dokument</returns>
        internal static XDocument LoadXml(string filename)
        {
            try
            {
                // A DTD is refused, so a file that contains one raises XmlException and is handled
                // as a bad format.
                var settings = new XmlReaderSettings
                    {
                        DtdProcessing = DtdProcessing.Prohibit,
                        XmlResolver = null,
                        IgnoreWhitespace = true
                    };
                using (var reader = XmlReader.Create(filename, settings))
                    return XDocument.Load(reader);
            }
            catch (FileNotFoundException e)
            {
                throw new FileNotFoundException("Fairuse xml file \"" + filename + "\" not found", e);
            }
            catch (XmlException e)
            {
                // The rename happens before the throw so that later writes start a fresh file
                // instead of failing on the same content.
                RenameToBadFile(filename);
                throw new XmlException("The fairuse xml file \"" + filename + "\" has a faulty format and cannot be used", e);
            }
        }
    }
}
