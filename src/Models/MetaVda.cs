 /*
  * SQLite row type holding numeric totals as doubles, with two computed display properties derived
  * from venda_tot, meta and flag_sel.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class MetaVda
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int vendedor_cod { get; set; }
        public string vendedor { get; set; }
        public string rota { get; set; }
        public int cliente_cod { get; set; }
        public string cliente { get; set; }
        public string linha { get; set; }
        public int produto_cod { get; set; }
        public string produto_nome { get; set; }
        public double venda { get; set; }
        public double devolucao { get; set; }
        public double venda_liq { get; set; }
        public double carteira { get; set; }
        public double lacuna { get; set; }
        public double venda_tot { get; set; }
        public double meta { get; set; }
        public double pc_meta { get; set; }
        public string flag_sel { get; set; }
        /// <summary>
        /// Reaching or passing meta gives "#d6e0f5", e.g. venda_tot 1000 against meta 1000. Falling
        /// short, e.g. 999.5 against 1000, keeps "#ffe6e6". The setter discards assigned values.
        /// </summary>
        public string flag_cor
        {
            get
            {
                string _ret = "#ffe6e6";
                try
                {
                    if (venda_tot >= meta)
                    {
                        _ret = "#d6e0f5";
                    }
                }
                catch (Exception)
                {
                }
                return _ret;
            }
            set { }
        }
        /// <summary>
        /// True only when flag_sel is exactly "S"; null, "s" and "N" all give false. Because the
        /// setter is empty, a two-way checkbox binding cannot change flag_sel through this
        /// property.
        /// </summary>
        public bool isChecked
        {
            get
            {
                bool _ret = false;
                try
                {
                    if (flag_sel == "S")
                    {
                        _ret = true;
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
