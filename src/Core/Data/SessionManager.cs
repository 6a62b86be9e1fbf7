using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CalnoRen.Data
{
    /// <summary>
    /// The measurements of a session. A session file is UTF-8 text holding them one after the other.
    /// </summary>
    public class SessionManager
    {
        public List<LoadSaveMeasurementFunctions> Measurements { get; } = new List<LoadSaveMeasurementFunctions>();

        public void Load(Stream stream, string filename, bool option)
        {
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, false, 1024, true))
            {
                LoadSaveMeasurementFunctions measurement;
                while ((measurement = LoadSaveMeasurementFunctions.Load(reader)) != null)
                    Measurements.Add(measurement);
            }
        }

        public void Save(StreamWriter writer)
        {
            foreach (LoadSaveMeasurementFunctions measurement in Measurements)
                measurement.Save(writer);
        }
    }
}
