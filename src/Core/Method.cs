using System.Collections.Generic;

namespace CalnoRen
{
    /// <summary>
    /// The settings of a measurement, as kept in a method file.
    /// </summary>
    public class Method
    {
        public string MethodFilename { get; set; }

        /// <summary>
        /// The settings as name/value pairs, in file order.
        /// </summary>
        internal List<KeyValuePair<string, string>> Settings { get; } = new List<KeyValuePair<string, string>>();
    }
}
