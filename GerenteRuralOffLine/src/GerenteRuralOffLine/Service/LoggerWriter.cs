/*
 * Appends one timestamped line per call to a log file in the application data folder.
 */
using Presentation.Infra.Context;
using System;
using System.IO;
using System.Text;

namespace GerenteRuralOffLine.Service
{
    public class LoggerWriter
    {
        private const string fileName = "gerenteRural.log";

        public static void Write(string message)
        {
            // Any exception, including a missing folder, is swallowed so callers never see logging
            // failures.
            try
            {
                StreamWriter writer = new StreamWriter(Context.AppDataFolder + "\\" + fileName, true, Encoding.UTF8);
                writer.WriteLine(string.Format("{0:dd/MM/yyyy HH:mm:ss}: {1}", System.DateTime.Now, message));
                writer.Close();
            }
            catch
            {

            }
        }
    }
}
