 /*
  * SQLite row type whose _id is the auto-incremented key, while grpc_emp_id and grpc_id are plain
  * unindexed integers.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class GrpCli
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int grpc_emp_id { get; set; }
        public int grpc_id { get; set; }
        public string grpc_descr { get; set; }
    }
}
