/*
 * Maps a SQLite row with indexed id columns and adds computed properties that turn code letters
 * into display values. op_situacao drives flag_cor, a color name, and isPending. op_flg_send
 * drives isSend and isNotSend. The computed setters discard their input, so those values are
 * always recomputed from the current fields.
 */
using System;

namespace ZenroRix.Models
{
    public class OrdemProd
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        [SQLite.Indexed]
        public int op_emp_id { get; set; }

        [SQLite.Indexed]
        public int op_id { get; set; }

        public string op_id_org { get; set; }

        public string op_situacao { get; set; }

        public string op_origem { get; set; }

        public string op_dta_emis { get; set; }

        /// <summary>
        /// Hours are doubles kept in columns separate from the date strings, so a full moment needs
        /// both.
        /// </summary>
        public double op_hora_emis { get; set; }

        public string op_dta_ent { get; set; }

        public string op_dta_prog { get; set; }

        public double op_hora_ent { get; set; }

        public string op_dta_baixa { get; set; }

        public double op_hora_baixa { get; set; }

        [SQLite.Indexed]
        public int op_prod_emp_id { get; set; }

        [SQLite.Indexed]
        public int op_prod_id { get; set; }

        public string op_prod_descr { get; set; }

        public string op_prod_und_vda { get; set; }

        public int op_opst_id { get; set; }

        public int op_loce_emp_id { get; set; }

        public int op_loce_id { get; set; }

        public double op_qtde { get; set; }

        public double op_qtde_prod { get; set; }

        public double op_qtde_perda { get; set; }

        public string op_obs { get; set; }

        public int op_pedc_emp_id { get; set; }

        public int op_pedc_id { get; set; }

        public string op_nr_lote { get; set; }

        public string op_dta_fab { get; set; }

        public string op_dta_val { get; set; }

        public int op_usr_id { get; set; }

        public string op_dta_cad { get; set; }

        public string op_flg_send { get; set; }

        public string op_flg_end { get; set; } 


        /// <summary>
        /// The checks are independent ifs with no else, so the last match wins, and since the codes
        /// differ at most one matches. For example, B gives Green, C gives Red and A gives Blue. P
        /// maps to DarkGray, the same as the default, so null or any other value also yields
        /// DarkGray.
        /// </summary>
        public string flag_cor {
            get
            {
                string _ret = "DarkGray";

                try
                {
                    if (op_situacao == "P")
                    {
                        _ret = "DarkGray";
                    }

                    if (op_situacao == "C")
                    {
                        _ret = "Red";
                    }

                    if (op_situacao == "A")
                    {
                        _ret = "Blue";
                    }

                    if (op_situacao == "B")
                    {
                        _ret = "Green";
                    }
                }
                catch (Exception )
                {
                }

                return _ret;
            }
            set { }
        }


        /// <summary>
        /// isSend and isNotSend are not complements: null, empty or any value other than an exact S
        /// or N makes both false.
        /// </summary>
        public bool isSend
        {
            get { return (op_flg_send == "S") ? true : false; }
            set { }
        }
        public bool isNotSend
        {
            get { return (op_flg_send == "N") ? true : false; }
            set { }
        }
        /// <summary>
        /// Only an exact, case-sensitive "P" counts as pending, so lowercase p or null give false.
        /// </summary>
        public bool isPending
        {
            get { return (op_situacao == "P") ? true : false; }
            set { }
        }
    }
}
