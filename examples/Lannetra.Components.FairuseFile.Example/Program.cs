namespace Valvavel.MelnoZa.Example
{
    using System;

    /// <summary>
    ///     Beispiel: schreibt optional eine Seriennummer und gibt alle Seriennummern des Jahres aus.
    /// </summary>
    public static class Program
    {
        /// <summary>
        ///     Aufruf: &lt;dataPath&gt; &lt;year&gt; [&lt;serial&gt; &lt;version&gt; &lt;productname&gt;]
        /// </summary>
        /// <param name="args">Kommandozeilenargumente</param>
        /// <returns>0 bei Erfolg, 1 bei einem Fehler der Bibliothek</returns>
        public static int Main(string[] args)
        {
            // Both positional arguments are read before the try block, so they are required.
            var dataPath = args[0];
            var year = args[1];
            try
            {
                // Writing needs all three optional arguments; extra arguments are ignored.
                if (args.Length >= 5)
                    new FairuseWriter().Write(dataPath, year, args[2], args[3], args[4]);
                // Reading runs after writing, so a newly written serial is listed too.
                foreach (var serial in new FairuseReader().Read(dataPath, year))
                    Console.WriteLine(serial);
                return 0;
            }
            catch (Exception e)
            {
                // Every exception from writing or reading only prints its message.
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
