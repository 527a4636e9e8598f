namespace Valvavel.MelnoZa
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    ///     Die FairuseReader-Klasse bietet Methoden, um Duorun Lizenzierungs informationen
    ///     aus der XML-Datei für Duorun Seriennummern auszuwerten.
    /// </summary>
    public class FairuseReader
    {
        /// <summary>
        ///     Holt Seriennummern aus der Datei für Duorun/Fairuse-Arbeitsplätze.
        /// </summary>
        /// <param name="dataPath">Datendirektory, von dem aus durch /stpconfig/lxseriennummern_[Jahr].xml der Dateiname gebildet wird</param>
        /// <param name="year">Jahr, für das die Datei gelesen wird</param>
        /// <returns>Alle Seriennummern, die lt. Duorun zugeordnet sind, in umgekehrter Reihenfolge der Datei</returns>
        public List<string> Read(string dataPath, string year)
        {
            // Serial elements are found at any depth under the root and reversed, so the most
            // recently appended serial comes first. A root with no serials gives an empty list. A
            // missing file throws FileNotFoundException, and a malformed file is renamed and then
            // throws XmlException.
            return FairuseXmlFile.LoadXml(FairuseXmlFile.GenerateFilename(dataPath, year))
                .Root
                .Descendants("seriennummer")
                .Reverse()
                .Select(node => node.Value)
                .ToList();
        }
    }
}
