/*
 * Plain settable data for one log entry: several text fields and a timestamp, with no behavior of
 * its own.
 */
using System;

namespace FleetServerManager
{
    public class LogRecord
    {
        public LogRecord()
        {

        }
        public string  level { get; set; }
        public string  logtype { get; set; }
        public string server { get; set; }
        public string network { get; set; }
        public DateTime dt { get; set; }
        public string description { get; set; }
    }
}
