namespace Valvavel.MelnoZa
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    ///     Die FairuseWriter-Klasse bietet Methoden, um Elemente der XML-Datei für Duorun Seriennummern zu schreiben.
    /// </summary>
    public class FairuseWriter
    {
        /// <summary>
        ///     Schreibt die Daten in die Fairuse-XML-Datei
        /// </summary>
        /// <param name="datapath">Datenpfad</param>
        /// <param name="year">Lizenzjahr</param>
        /// <param name="serial">Seriennummer</param>
        /// <param name="shortVersion">Produktversion</param>
        /// <param name="productname">Produktname</param>
        public void Write(string datapath, string year, string serial, string shortVersion, string productname)
        {
            var filename = FairuseXmlFile.GenerateFilename(datapath, year);
            if (File.Exists(filename))
            {
                // A malformed file is renamed inside LoadXml and the XmlException propagates. The
                // next call then finds no file and starts a new one.
                var document = FairuseXmlFile.LoadXml(filename);
                // Exact, case-sensitive match against every serial in the file. If the serial is
                // already present, the file is left untouched and its timestamp is not refreshed.
                if (!document.Root.Descendants("seriennummer").Any(node => node.Value == serial))
                {
                    var productNode = GenerateProductNode(year, serial, shortVersion, productname, DateTime.Now);
                    // New products are appended at the end, which is why the reader reverses the
                    // order to put the newest first.
                    document.Root.Add(productNode);
                    document.Save(filename);
                }
            }
            else
            {
                // The stpconfig folder may not exist yet on first use. CreateDirectory also
                // creates any missing parent folders.
                var folder = Path.GetDirectoryName(filename);
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                // The root element must be "produkte". The reader only looks below the root, so
                // its name is not checked on load.
                var document = new XDocument(new XElement("produkte"));
                var productNode = GenerateProductNode(year, serial, shortVersion, productname, DateTime.Now);
                document.Root.Add(productNode);
                document.Save(filename);
            }
        }

        /// <summary>
        ///     Erzeugt den XML-Knoten für die Lizenzierung.
        /// </summary>
        /// <example>
        ///     &lt;produkt name="Lohn+Gehalt" version="0x0300"&gt;
        ///     &lt;seriennummer&gt;S__00000000&lt;/seriennummer&gt;
        ///     &lt;jahr&gt;2011&lt;/jahr&gt;
        ///     &lt;zeitstempel&gt;07.11.2011 14:12:12&lt;/zeitstempel&gt;
        ///     &lt;/produkt&gt;
        /// </example>
        /// <param name="year">Lizenzjahr</param>
        /// <param name="serial">Seriennummer</param>
        /// <param name="version">Produktversion</param>
        /// <param name="productname">Produktname</param>
        /// <param name="timeStamp">der aktuelle Zeitstempel</param>
        /// <returns>der Knoten der für die Lizenzdatei relevanten Daten</returns>
        internal XElement GenerateProductNode(string year, string serial, string version, string productname,
                                              DateTime timeStamp)
        {
            var productNode = new XElement("produkt",
                                           new XAttribute("name", productname),
                                           new XAttribute("version", version));
            var serialNode = GenerateSerialNode(serial);
            var yearNode = new XElement("jahr", year);
            // The fixed German culture keeps the text independent of the machine culture, in the
            // form dd.MM.yyyy HH:mm:ss.
            var timeNode = new XElement("zeitstempel", timeStamp.ToString("G", new CultureInfo("de-DE")));
            productNode.Add(serialNode, yearNode, timeNode);
            return productNode;
        }

        /// <summary>
        /// Erzeugt den Seriennummern-Knoten.
        /// </summary>
        /// <param name="serial">Seriennummer</param>
        /// <returns>der Knoten mit der Seriennummer</returns>
        internal XElement GenerateSerialNode(string serial)
        {
            return new XElement("seriennummer", serial);
        }
    }
}
