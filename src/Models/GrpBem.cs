 /*
  * SQLite row type with an auto-incremented _id key beside a plain grpb_id column.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class GrpBem
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int grpb_id { get; set; }
        public string grpb_descr { get; set; }
    }
}
