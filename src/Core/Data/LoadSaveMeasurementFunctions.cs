using CalnoRen.DataFiles;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace CalnoRen.Data
{
    /// <summary>
    /// A measurement: its method and its measured values. Its text form is a METHOD line, the
    /// method's lines, a VALUES line, a line of numbers for each row, and an END line.
    /// </summary>
    public class LoadSaveMeasurementFunctions
    {
        private const string MethodStart = "METHOD";
        private const string ValuesStart = "VALUES";
        private const string End = "END";

        public Method MethodForEditor { get; set; } = new Method();

        internal List<double[]> Values { get; } = new List<double[]>();

        /// <summary>
        /// Writes the measurement as UTF-16 with its byte order mark, and leaves the stream open.
        /// </summary>
        public void Save(Stream stream, string filename)
        {
            using (StreamWriter writer = new StreamWriter(stream, Encoding.Unicode, 1024, true))
                Save(writer);
        }

        internal void Save(StreamWriter writer)
        {
            writer.WriteLine(MethodStart);
            MethodFile2.Save(writer, MethodForEditor);
            writer.WriteLine(ValuesStart);
            foreach (double[] row in Values)
                writer.WriteLine(string.Join(";", row.Select(value => value.ToString(CultureInfo.InvariantCulture))));
            writer.WriteLine(End);
        }

        /// <summary>
        /// Reads the next measurement; null at the end of the reader.
        /// </summary>
        internal static LoadSaveMeasurementFunctions Load(StreamReader reader)
        {
            string line = reader.ReadLine();
            if (line == null)
                return null;
            if (line != MethodStart)
                throw new InvalidDataException("A measurement starts with " + MethodStart + ", not: " + line);

            LoadSaveMeasurementFunctions measurement = new LoadSaveMeasurementFunctions();
            while ((line = ReadLine(reader)) != ValuesStart)
                MethodFile2.ReadSetting(measurement.MethodForEditor, line);
            while ((line = ReadLine(reader)) != End)
                measurement.Values.Add(line.Split(';').Select(value => double.Parse(value, CultureInfo.InvariantCulture)).ToArray());
            return measurement;
        }

        private static string ReadLine(StreamReader reader)
        {
            return reader.ReadLine() ?? throw new InvalidDataException("The measurement has no " + End + " line");
        }
    }
}
