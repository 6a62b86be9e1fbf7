using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CalnoRen.DataFiles
{
    /// <summary>
    /// The method file: plain text, one NAME=VALUE a line, the method filename among them.
    /// </summary>
    public static class MethodFile2
    {
        private const string MethodFilenameName = "METHOD_FILENAME";
        private const string ApplicationName = "APPLICATION";

        /// <summary>
        /// Reads a method; an empty file, or a line that is not NAME=VALUE, throws an InvalidDataException.
        /// </summary>
        public static Method FromStream(StreamReader reader)
        {
            string line = reader.ReadLine();
            if (line == null)
                throw new InvalidDataException("The method file is empty");

            Method method = new Method();
            for (; line != null; line = reader.ReadLine())
                ReadSetting(method, line);
            return method;
        }

        /// <summary>
        /// Adds one NAME=VALUE line to the method; the line naming the app that saved it is skipped.
        /// </summary>
        internal static void ReadSetting(Method method, string line)
        {
            int separator = line.IndexOf('=');
            if (separator < 1)
                throw new InvalidDataException("Not a NAME=VALUE line in the method: " + line);

            string name = line.Substring(0, separator);
            string value = line.Substring(separator + 1);
            if (name == MethodFilenameName)
                method.MethodFilename = value;
            else if (name != ApplicationName)
                method.Settings.Add(new KeyValuePair<string, string>(name, value));
        }

        public static void Save(StreamWriter writer, Method method)
        {
            writer.WriteLine(MethodFilenameName + "=" + method.MethodFilename);
            foreach (KeyValuePair<string, string> setting in method.Settings)
                writer.WriteLine(setting.Key + "=" + setting.Value);
        }

        /// <summary>
        /// Writes the method as UTF-16 with its byte order mark, after a line that names the app and its version.
        /// </summary>
        public static void Save(Method method, Stream stream, string filename, bool leaveOpen, string appNameAndVersion)
        {
            using (StreamWriter writer = new StreamWriter(stream, Encoding.Unicode, 1024, leaveOpen))
            {
                writer.WriteLine(ApplicationName + "=" + appNameAndVersion);
                Save(writer, method);
            }
        }
    }
}
