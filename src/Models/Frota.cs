 /*
  * SQLite row type whose one computed member, fro_descr, joins three stored text columns for
  * display.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class Frota
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int fro_emp_id { get; set; }
        public int fro_id { get; set; }
        public int fro_tipo { get; set; }
        public string fro_nome { get; set; }
        public string fro_marca { get; set; }
        public string fro_modelo { get; set; }
        public string fro_placa { get; set; }
        public double fro_peso_brt { get; set; }
        public int fro_usr_id { get; set; }
        public string fro_dta_cad { get; set; }

        /// <summary>
        /// Built on every read as placa, modelo and marca separated by spaces. For example, "P1",
        /// "M2" and "K3" give "P1 M2 K3". A null part becomes empty text, and the empty setter
        /// discards any assigned value.
        /// </summary>
        public string fro_descr
        {
            get
            {
                string _ret = "";
                try
                {
                    _ret = $"{fro_placa} {fro_modelo} {fro_marca}";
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
