/*
 * Maps a flat SQLite table row with an auto-assigned _id and no other indexes, so lookups on
 * pes_id or pes_emp_id scan the table. Date columns such as pes_dta_nasc and the pes_cnh dates are
 * strings with no format enforced, and numeric amounts are doubles. The only computed member,
 * pes_endereco, builds one line of text from pes_logradouro, pes_compl, pes_bairro, pes_cidade and
 * pes_uf.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class Pessoa
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        /// <summary>
        /// Unlike _id, these ids are plain columns with no uniqueness rule, so duplicate values are
        /// possible.
        /// </summary>
        public int pes_emp_id { get; set; }
        public int pes_fil_id { get; set; }
        public int pes_id { get; set; }
        public string pes_id_org { get; set; }
        public string pes_nome { get; set; }
        public string pes_mae { get; set; }
        public string pes_pai { get; set; }
        public string pes_matr { get; set; }
        public string pes_senha { get; set; }
        public double pes_pc_comis { get; set; }
        public int pes_tipo_comis { get; set; }
        public double pes_vlr_ded_comis { get; set; }
        public int pes_tipo { get; set; }
        public string pes_flg_ativo { get; set; }
        public int pes_fun_id { get; set; }
        public string pes_cpf { get; set; }
        public string pes_dta_nasc { get; set; }
        public string pes_sexo { get; set; }
        public string pes_rg { get; set; }
        public string pes_rg_orgao_exp { get; set; }
        public string pes_ctps { get; set; }
        public string pes_pis_pasep { get; set; }
        public string pes_cnh { get; set; }
        public string pes_cnh_dta_exp { get; set; }
        public string pes_cnh_dta_val { get; set; }
        public string pes_cnh_cat { get; set; }
        public string pes_dta_adm { get; set; }
        public string pes_dta_dem { get; set; }
        public string pes_est_civil { get; set; }
        public string pes_cep { get; set; }
        public string pes_logradouro { get; set; }
        public string pes_compl { get; set; }
        public string pes_bairro { get; set; }
        public string pes_cidade { get; set; }
        public string pes_uf { get; set; }
        public string pes_fone_com { get; set; }
        public string pes_fone_cel { get; set; }
        public string pes_email { get; set; }
        public double pes_hora_mes { get; set; }
        public double pes_hora_sem { get; set; }
        public double pes_hora_dia { get; set; }
        public double pes_vlr_sal { get; set; }
        public double pes_pc_adto { get; set; }
        public string pes_tipo_pgto { get; set; }
        public string pes_imagem { get; set; }
        public int pes_usr_id { get; set; }
        public string pes_dta_cad { get; set; }
        /// <summary>
        /// Rebuilt on each read by joining the five columns with single spaces and no trimming. A
        /// null or empty part leaves two adjacent spaces, and all five empty give a string of four
        /// spaces. The empty setter drops any assigned value.
        /// </summary>
        public string pes_endereco
        {
            get { return $"{pes_logradouro} {pes_compl} {pes_bairro} {pes_cidade} {pes_uf}"; }
            set { }
        }
    }
}
