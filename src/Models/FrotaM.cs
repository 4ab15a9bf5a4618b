 /*
  * SQLite row type keyed by an auto-incremented _id. from_data, from_hora and from_dta_cad are
  * stored as strings, and from_tipo_descr turns the one-letter from_tipo code into a label.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class FrotaM
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int from_id { get; set; }
        public int from_fro_emp_id { get; set; }
        public int from_fro_id { get; set; }
        public int from_pes_emp_id { get; set; }
        public int from_pes_id { get; set; }
        public string from_data { get; set; }
        public string from_hora { get; set; }
        public string from_tipo { get; set; }
        public double from_km { get; set; }
        public string from_obs { get; set; }
        public int from_usr_id { get; set; }
        public string from_dta_cad { get; set; }
        /// <summary>
        /// Maps "E", "S", "M" and "O" to the fixed labels below. Any other code, including
        /// lowercase letters or null, yields an empty string. The checks are separate ifs, but the
        /// codes differ, so at most one matches. The setter ignores assignments.
        /// </summary>
        public string from_tipo_descr
        {
            get
            {
                string _ret = "";
                try
                {
                    if (from_tipo == "E")
                    {
                        _ret = "Entrada";
                    }
                    if (from_tipo == "S")
                    {
                        _ret = "Saída";
                    }
                    if (from_tipo == "M")
                    {
                        _ret = "Manutenção";

                    }
                    if (from_tipo == "O")
                    {
                        _ret = "Outros";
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
