/*
 * Maps a SQLite row indexed on osd_os_id, holding a typed id with its description, two bool flags
 * and two computed display strings whose setters ignore input.
 */
using System;

namespace ZenroRix.Models
{
    public class OrdemServD
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        public bool _flag { get; set; }

        public bool _flag_conf { get; set; }

        [SQLite.Indexed]
        public int osd_os_id { get; set; }

        public string osd_tb_tipo { get; set; }

        public int osd_tb_id { get; set; }

        public string osd_tb_descr { get; set; }

        public int osd_usr_id { get; set; }

        public string osd_dta_cad { get; set; }

        /// <summary>
        /// Formats osd_tb_id as text with int.ToString, for example 42 gives "42". Assigning to
        /// id_sel has no effect.
        /// </summary>
        public string id_sel { get { return osd_tb_id.ToString(); } set { } }

        /// <summary>
        /// _flag_conf is a bool, so exactly one test passes: true gives DarkRed and false gives
        /// DarkGreen.
        /// </summary>
        public string cor_conf
        {
            get
            {
                string _ret = "DarkGray";

                try
                {
                    if (_flag_conf)
                    {
                        _ret = "DarkRed";
                    }
                    if (!_flag_conf)
                    {
                        _ret = "DarkGreen";
                    }
                }
                catch (Exception)
                {
                }

                return _ret;
            }
            set { }
        }
    }
}
