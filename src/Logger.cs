using System;
using System.IO;

namespace Gallefen.Apps
{
    /// <summary>
    /// Appends timestamped entries to one text file per day under Dir.
    /// </summary>
    class Logger
    {
        static Logger _instance;

        public Logger(string dir)
        {
            this.Dir = dir;
        }

        public string Dir { get; private set; }

        public void Write(string message)
        {
            // Serialises writers on this instance so entries from several threads do not
            // interleave.
            lock (this)
            {
                // Any I/O failure is swallowed, so logging never throws to the caller.
                try
                {
                    if (!Directory.Exists(this.Dir)) Directory.CreateDirectory(this.Dir);
                    // The file name follows today's date, so a new file starts after midnight.
                    using (StreamWriter writer = new StreamWriter(this.Dir + "\\" + DateTime.Today.ToString("yy-MM-dd") + ".txt", true))
                    {
                        writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        writer.WriteLine(message);
                        writer.WriteLine();
                    }
                }
                catch
                {
                }
            }
        }

        public void Write(Exception e)
        {
            this.Write(e.ToString());
        }

        public static Logger Instance
        {
            get
            {
                lock (typeof(Logger))
                {
                    if (_instance == null)
                    {
                        _instance = new Logger(AppDomain.CurrentDomain.BaseDirectory + "\\data\\log");
                    }
                }

                return _instance;
            }
        }
    }
}
