/*
 * Maps a SQLite row indexed on ose_os_id that pairs an ose_eqpt_id with eqpt_* descriptive text.
 * It adds two computed display strings, id_sel and cor_conf, whose setters ignore input so they
 * always follow the stored fields.
 */
using System;

namespace ZenroRix.Models
{
    public class OrdemServE
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        public bool _flag { get; set; }

        public bool _flag_conf { get; set; }

        [SQLite.Indexed]
        public int ose_os_id { get; set; }

        public int ose_eqpt_id { get; set; }

        public string eqpt_descr { get; set; }

        public string eqpt_nr_pat { get; set; }

        public string eqpt_placa { get; set; }

        public string eqpt_chassi { get; set; }

        public int ose_usr_id { get; set; }

        public string ose_dta_cad { get; set; }

        /// <summary>
        /// Formats ose_eqpt_id with int.ToString, so 7 gives "7". Writes are discarded.
        /// </summary>
        public string id_sel { get { return ose_eqpt_id.ToString(); } set { } }

        /// <summary>
        /// Because _flag_conf is a bool, exactly one branch runs: true returns DarkRed and false
        /// returns DarkGreen.
        /// </summary>
        public string cor_conf { get
            {
                string _ret = "DarkGray";

                try
                {
                    if (_flag_conf )
                    {
                        _ret = "DarkRed";
                    }
                    if ( !_flag_conf )
                    {
                        _ret = "DarkGreen";
                    }
                }
                catch (Exception)
                {
                }

                return _ret;
            } 
            set { } }
        
    }
}
