/*
 * Holds a database name and the nullable UTC time it was last synchronised.
 */
using System;
using SQLite;


namespace Lantetec.SelfCheckout.Models
{
    public class LocalTableLastSync
    {
        public string DatabaseName { get; set; }
        public DateTime? LastSynchroniseDateTimeUtc { get; set; }
    }
}
