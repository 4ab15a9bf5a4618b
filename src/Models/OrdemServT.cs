/*
 * Maps a SQLite row indexed on ost_id. Its creation date is a DateTime, so the library chooses how
 * it is stored.
 */
using System;

namespace ZenroRix.Models
{
    public class OrdemServT
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        [SQLite.Indexed]
        public int ost_id { get; set; }

        public string ost_descr { get; set; }

        public string ost_flg_ativo { get; set; }

        public int ost_usr_id { get; set; }

        public DateTime ost_dta_cad { get; set; }
    }
}
