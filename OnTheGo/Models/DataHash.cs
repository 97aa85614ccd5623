/*
 * One row in the SQLite table `DataHash` stores a hash for a table and key pair. The composite
 * primary key allows only one hash per pair.
 */
using SQLite;

namespace OnTheGo.Models
{
    [Table("DataHash")]
    public class DataHash
    {
        public const string CreateSql = @"CREATE TABLE IF NOT EXISTS DataHash(TableName TEXT, Key TEXT, Hash TEXT, PRIMARY KEY (TableName, Key))";

        [Column("TableName")]
        public string TableName { get; set; }

        [Column("Key")]
        public string Key { get; set; }

        [Column("Hash")]
        public string Hash { get; set; }
    }
}
