/*
 * Holds the user-related data types: the tenant API connection settings, the Usuario record with
 * its display helpers, user groups, per-user menu rights and a generic crud request. Usuario is
 * the SQLite-mapped row and also the shape that UsuarioApp fills from SQL aliases. Several of its
 * computed properties have empty setters, so assigning them has no effect and they always reflect
 * the stored fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ZenroRix.Aplicacao;
using SQLite; // Não usar EFGet

namespace ZenroRix.Models
{
    // Classe para acesso ao serviço Tenant API
    public class TenantService
    {
        public string UrlBase { get; set; }
        /// <summary>
        /// Defaults to 300, which the trailing comment marks as seconds.
        /// </summary>
        public int nTimeOut { get; set; } = 300; // Segundos
        public Usuario USR { get; set; }
        public Empresa EMP { get; set; }
        public Filial FIL { get; set; }
        public string AUTH_AUTO { get; set; }
    }

    // Classe para acesso ao Usuario
    public class Usuario
    {
        [PrimaryKey]
        public string usr_id { get; set; }
        public string usr_tenant_id { get; set; }

        public string usr_tipo_login { get; set; }     // 1-Email 2-Telefone

        public string usr_login { get; set; }

        [Required]
        public string usr_nome { get; set; }
        [Required]
        public string usr_email { get; set; }
        /// <summary>
        /// Getter mirrors usr_senha, and the setter discards what is assigned, so writing SenhaOld
        /// never changes the stored password.
        /// </summary>
        public string SenhaOld
        {
            get { return usr_senha; }
            set { }
        }
        [Required]
        public string usr_senha { get; set; }
        public string usr_token_login { get; set; }

        public string usr_emp_default { get; set; }
        public string usr_fil_default { get; set; }

        public string usr_id_ec { get; set; }

        public string usr_role_id { get; set; }
        public string usr_nivel { get; set; }
        /// <summary>
        /// Maps usr_nivel "0" to "4" to a label. Any other value, null included, falls through to
        /// "0.Normal", while "0" itself gives "Normal" without the prefix.
        /// </summary>
        public string NivelDescr
        {
            get
            {
                string _ret = "0.Normal";
                if (usr_nivel == "0") { _ret = "Normal"; }
                if (usr_nivel == "1") { _ret = "Adm"; }
                if (usr_nivel == "2") { _ret = "Coordenador"; }
                if (usr_nivel == "3") { _ret = "Gerente"; }
                if (usr_nivel == "4") { _ret = "Diretor"; }

                return _ret;
            }
            set { }
        }

        public string usr_nivel_ec { get; set; }
        /// <summary>
        /// Same pattern as NivelDescr but based on usr_nivel_ec with levels "1" to "5". For
        /// example, "5" gives "Diretor Nacional", and null or "0" give "0.Normal".
        /// </summary>
        public string EstrDescr
        {
            get
            {
                string _ret = "0.Normal";
                if (usr_nivel_ec == "1") { _ret = "Vendedor"; }
                if (usr_nivel_ec == "2") { _ret = "Supervisor"; }
                if (usr_nivel_ec == "3") { _ret = "Gerente"; }
                if (usr_nivel_ec == "4") { _ret = "Diretor"; }
                if (usr_nivel_ec == "5") { _ret = "Diretor Nacional"; }

                return _ret;
            }
            set { }
        }
        public string usr_nivel_est { get; set; }
        public string usr_nivel_log { get; set; }
        public string usr_nivel_serv { get; set; }
        public string usr_turno { get; set; }

        public double usr_tur_hora_ini { get; set; }
        public double usr_tur_hora_fim { get; set; }

        public string usr_equipe { get; set; }
        public string usr_cargo { get; set; }
        public string usr_telefone { get; set; }
        public string usr_grpu_id { get; set; }
        public string usr_grpu_descr { get; set; }

        /// <summary>
        /// String flags use "S"/"N". A new Usuario starts active with the working-hours flag on and
        /// 2FA, finance, stock and discount off.
        /// </summary>
        public string usr_flg_2fa { get; set; } = "N";
        public string usr_flg_jorn { get; set; } = "S";
        public string usr_flg_fin { get; set; } = "N";
        public string usr_flg_estq { get; set; } = "N";
        public string usr_flg_desc { get; set; } = "N";
        public string usr_flg_ativo { get; set; } = "S";
        public string usr_avatar { get; set; }
        /// <summary>
        /// Returns Utils.TwoLetters of the name. If that call throws, the full usr_nome is returned
        /// instead.
        /// </summary>
        public string Avatar
        {
            get
            {
                string _avt = usr_nome;
                try
                {
                    _avt = Utils.TwoLetters(usr_nome);
                }
                catch (Exception) { }
                return _avt;
            }
            set { }
        }
        /// <summary>
        /// Picks CSS class text from usr_nivel, using the same level codes as NivelDescr. Unknown
        /// levels keep the grey default.
        /// </summary>
        public string COR_AVATAR
        {
            get
            {
                string _cor = "grey white-text";
                try
                {
                    if (usr_nivel == "0") { _cor = "grey white-text"; }
                    if (usr_nivel == "1") { _cor = "orange white-text"; }
                    if (usr_nivel == "2") { _cor = "red white-text"; }
                    if (usr_nivel == "3") { _cor = "blue white-text"; }
                    if (usr_nivel == "4") { _cor = "green white-text"; }
                }
                catch (Exception) { }
                return _cor;
            }
            set { }
        }

        // Controle de Jornada
        public DateTime usr_ult_int { get; set; }

        // Token para o TOTVS
        public string accessTokenTotvs { get; set; } = "";
        public string refreshTokenTotvs { get; set; } = "";

        // Atributos do Usuario Autenticado 
        public string created { get; set; }
        public string expiration { get; set; }
        public string accessToken { get; set; }
        public bool authenticated { get; set; }

        // Clone
        public Usuario Clone()
        {
            // MemberwiseClone makes a shallow copy. Because every property here is a string,
            // number, bool or DateTime, changing a property on the copy does not change the
            // original.
            return (Usuario)MemberwiseClone();
        }
    }

    // Grupo de usuarios
    public class GrupoUsr
    {
       public int grpu_id { get; set; }
       public string grpu_descr { get; set; }
       public string grpu_dta_cad { get; set; } 
    }
    // Classe para acesso a Tabela USUARIO
    public class UsuarioMenuApp
    {
        public int usrm_usr_id { get; set; }
        public string usrm_usr_nome { get; set; }

        public int usrm_mn_id { get; set; }
        public string usrm_mn_descr { get; set; }
        public string usrm_crud { get; set; }
    }
    // Classe crud simples
    public class Crud
    {
        public string table { get; set; }
        public string font { get; set; }
        public string action { get; set; }
        /// <summary>
        /// Initialised to an empty list so callers can add rows without creating the list first.
        /// </summary>
        public List<string> rows { get; set; } = new List<string>();
    }
}
