/*
 * Loads users, companies, groups and per-user rights from the main database through DataService.
 * Login and password change are passed on to DataService. The other methods build SQL in the
 * shared sbSQL field and run it with _db.Query. Column aliases let Utils.DatatableToList fill
 * model properties directly, and the company and group loaders copy each DataRow by hand with the
 * Funcoes converters. Every method swallows exceptions and returns its starting value (a new
 * object or an empty list). Because each query first clears sbSQL, calls on one instance must not
 * run at the same time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ZenroRix.Aplicacao;
using ZenroRix.Services;

namespace ZenroRix.Models
{
    public class UsuarioApp
    {
        // Classe de acesso a banco de dados
        private DataService _db { get; set; }

        // Lista de SQL(s) a ser executado
        private StringBuilder sbSQL = new StringBuilder();
        private List<string> ilSQL = new List<string>();


        // Instancia a classe de acesso a banco de dados
        public UsuarioApp(DataService service)
        {
            _db = service;
        }
        // Funcao para login do usuario !!!
        public async Task<Usuario> Login(Auth _auth, bool lKeepConnected)
        {
            // This fresh Usuario is returned unchanged if _db.Auth throws, so callers get default
            // flag values and authenticated false instead of an exception.
            Usuario user = new Usuario();

            try
            {
                user = await _db.Auth(_auth, lKeepConnected);
            }
            catch (Exception) { }

            return await Task.FromResult(user); // Não mandar exceção !!! Quem esta fazendo a chamada trata HttpErro.!!!
        }
        // Funcao para mudar senha do usuario
        public async Task<StatusService> ChangePass(Usuario _usr)
        {
            StatusService _status = new StatusService();

            try
            {
                // Any exception leaves _status as a new StatusService, so a failed call is
                // reported only through whatever that default holds.
                _status = await _db.ChangePass(_usr);
            }
            catch (Exception) { }

            return await Task.FromResult(_status);
        }
        // Funcao para ler usuario
        public async Task<Usuario> GetUserById(int _id)
        {
            // A lookup that throws returns this empty Usuario, but a lookup that finds no row
            // returns null (see FirstOrDefault below). Callers need to handle both.
            Usuario usr = new Usuario();

            try
            {

                sbSQL.Clear();
                sbSQL.AppendLine("SELECT");
                sbSQL.AppendLine("    id_usuario            As usr_id");
                sbSQL.AppendLine("   ,u.grpu_id             As usr_grpu_id");
                sbSQL.AppendLine("   ,g.grpu_descr          As usr_grpu_descr");
                sbSQL.AppendLine("   ,role_id               As usr_role_id");
                sbSQL.AppendLine("   ,tenant_id             As usr_tenant_id");
                sbSQL.AppendLine("   ,nome                  As usr_nome");
                sbSQL.AppendLine("   ,login                 As usr_login");
                sbSQL.AppendLine("   ,senha                 As usr_senha");
                sbSQL.AppendLine("   ,token_login           As usr_token_login");
                sbSQL.AppendLine("   ,token_push            As usr_token_push");
                sbSQL.AppendLine("   ,email                 As usr_email");
                // is_administrador is aliased to usr_nivel, which drives Usuario.NivelDescr and
                // COR_AVATAR.
                sbSQL.AppendLine("   ,is_administrador      As usr_nivel");
                sbSQL.AppendLine("   ,nivel_ec              As usr_nivel_ec");
                sbSQL.AppendLine("   ,nivel_est             As usr_nivel_est");
                sbSQL.AppendLine("   ,nivel_log             As usr_nivel_log");
                sbSQL.AppendLine("   ,nivel_serv            As usr_nivel_serv");
                sbSQL.AppendLine("   ,emp_default           As usr_emp_default");
                sbSQL.AppendLine("   ,fil_default           As usr_fil_default");
                sbSQL.AppendLine("   ,turno                 As usr_turno");
                sbSQL.AppendLine("   ,tur_descr             As usr_tur_descr");
                sbSQL.AppendLine("   ,tur_hora_ini          As usr_tur_hora_ini");
                sbSQL.AppendLine("   ,tur_hora_fim          As usr_tur_hora_fim");
                sbSQL.AppendLine("   ,usr_flg_jorn          As usr_flg_jorn");
                sbSQL.AppendLine("   ,usr_flg_fin           As usr_flg_fin");
                sbSQL.AppendLine("   ,usr_flg_estq          As usr_flg_estq");
                sbSQL.AppendLine("   ,usr_flg_desc          As usr_flg_desc");
                // Turns the numeric ativo column into the "S"/"N" text used by usr_flg_ativo. Any
                // value other than 1, null included, becomes 'N'.
                sbSQL.AppendLine("   ,case when ativo = 1 then 'S' else 'N' end As usr_flg_ativo");
                sbSQL.AppendLine("   ,caminho_foto          As usr_caminho_foto");
                sbSQL.AppendLine("FROM");
                sbSQL.AppendLine("     USUARIO u");
                sbSQL.AppendLine("LEFT JOIN GRUPO_USR g On g.GRPU_ID = u.GRPU_ID");
                // Both joins are LEFT, so a user without a group or shift still appears, with null
                // group and shift columns.
                sbSQL.AppendLine("LEFT JOIN TURNO On TUR_ID = Turno");
                // _id is an int, so it is written into the SQL as a plain number.
                sbSQL.AppendLine($"WHERE ID_USUARIO = {_id}");

                var dt = await _db.Query(sbSQL.ToString());

                var users = Utils.DatatableToList<Usuario>(dt);

                // FirstOrDefault returns null when the query yields no rows.
                usr = users.FirstOrDefault();

                dt.Dispose();
            }
            catch (Exception ex) { }

            return await Task.FromResult(usr);
        }
        // Funcao  para ler lista de usuarios
        public async Task<List<Usuario>> GetUsers()
        {
            List<Usuario> users = new List<Usuario>();

            try
            {
                sbSQL.Clear();
                // This column list and its aliases repeat GetUserById's. When a column changes,
                // both must be edited together so the two methods fill the same properties.
                sbSQL.AppendLine("SELECT");
                sbSQL.AppendLine("    id_usuario            As usr_id");
                sbSQL.AppendLine("   ,u.grpu_id             As usr_grpu_id");
                sbSQL.AppendLine("   ,g.grpu_descr          As usr_grpu_descr");
                sbSQL.AppendLine("   ,role_id               As usr_role_id");
                sbSQL.AppendLine("   ,tenant_id             As usr_tenant_id");
                sbSQL.AppendLine("   ,nome                  As usr_nome");
                sbSQL.AppendLine("   ,login                 As usr_login");
                sbSQL.AppendLine("   ,senha                 As usr_senha");
                sbSQL.AppendLine("   ,token_login           As usr_token_login");
                sbSQL.AppendLine("   ,token_push            As usr_token_push");
                sbSQL.AppendLine("   ,email                 As usr_email");
                sbSQL.AppendLine("   ,is_administrador      As usr_nivel");
                sbSQL.AppendLine("   ,nivel_ec              As usr_nivel_ec");
                sbSQL.AppendLine("   ,nivel_est             As usr_nivel_est");
                sbSQL.AppendLine("   ,nivel_log             As usr_nivel_log");
                sbSQL.AppendLine("   ,nivel_serv            As usr_nivel_serv");
                sbSQL.AppendLine("   ,emp_default           As usr_emp_default");
                sbSQL.AppendLine("   ,fil_default           As usr_fil_default");
                sbSQL.AppendLine("   ,turno                 As usr_turno");
                sbSQL.AppendLine("   ,tur_descr             As usr_tur_descr");
                sbSQL.AppendLine("   ,tur_hora_ini          As usr_tur_hora_ini");
                sbSQL.AppendLine("   ,tur_hora_fim          As usr_tur_hora_fim");
                sbSQL.AppendLine("   ,usr_flg_jorn          As usr_flg_jorn");
                sbSQL.AppendLine("   ,usr_flg_fin           As usr_flg_fin");
                sbSQL.AppendLine("   ,usr_flg_estq          As usr_flg_estq");
                sbSQL.AppendLine("   ,usr_flg_desc          As usr_flg_desc");
                sbSQL.AppendLine("   ,case when ativo = 1 then 'S' else 'N' end As usr_flg_ativo");
                sbSQL.AppendLine("   ,caminho_foto          As usr_caminho_foto");
                sbSQL.AppendLine("FROM");
                sbSQL.AppendLine("     USUARIO u");
                sbSQL.AppendLine("LEFT JOIN GRUPO_USR g On g.GRPU_ID = u.GRPU_ID");
                sbSQL.AppendLine("LEFT JOIN TURNO On TUR_ID = Turno");
                // There is no WHERE clause, so all users are returned, sorted by name.
                sbSQL.AppendLine("ORDER BY nome");

                var dt = await _db.Query(sbSQL.ToString());

                users = Utils.DatatableToList<Usuario>(dt);

                dt.Dispose();
            }
            catch (Exception ex) { }

            return await Task.FromResult(users);
        }
        // Funcao para ler lista de empresas
        public async Task<List<Empresa>> GetEmps(int _usr)
        {
            List<Empresa> emps = new List<Empresa>();

            try
            {
                sbSQL.Clear();
                // WHERE 1 = 1 lets the optional rights filter below start with AND whether or not
                // it is added. FANTASIA is read here, and it is the value copied into emp_nome.
                sbSQL.AppendLine("SELECT ID_EMPRESA, FANTASIA, CNPJ, TENANT_ID, IMAGEM FROM EMPRESA WHERE 1 = 1");

                // Usuario nao e Adm e...
                if (_usr != 1)
                {
                    // For any user id other than 1, only companies with a USUARIO_DIREITO row of
                    // NIVEL 1 and TIPO 1 for this user and this company are kept. User id 1 skips
                    // the filter and sees every company.
                    sbSQL.AppendLine("AND EXISTS(SELECT 1");
                    sbSQL.AppendLine("           FROM USUARIO_DIREITO");
                    sbSQL.AppendLine("           WHERE");
                    sbSQL.AppendLine("               NIVEL      =  1");
                    sbSQL.AppendLine("           AND TIPO       =  1");
                    sbSQL.AppendLine($"           AND ID_USUARIO = {_usr}");
                    sbSQL.AppendLine("           AND ID_DIREITO = ID_EMPRESA");
                    sbSQL.AppendLine("           )");
                }
                // Sorting uses the NOME column, although the name shown comes from FANTASIA.
                sbSQL.AppendLine("ORDER BY NOME");

                var dt = await _db.Query(sbSQL.ToString());

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    Empresa _emp = new Empresa();

                    // Rows are copied field by field with the Funcoes converters instead of
                    // DatatableToList, because the selected column names do not match the Empresa
                    // property names.
                    _emp.emp_id = Funcoes.Get_Int(row["ID_EMPRESA"]);
                    _emp.emp_nome = Funcoes.Get_Str(row["FANTASIA"]);
                    _emp.emp_cnpj = Funcoes.Get_Str(row["CNPJ"]);
                    _emp.emp_tenant_id = Funcoes.Get_Str(row["TENANT_ID"]);
                    _emp.emp_imagem = Funcoes.Get_Str(row["IMAGEM"]);

                    emps.Add(_emp);
                }

                dt.Dispose();
            }
            catch (Exception) { }

            return await Task.FromResult(emps);
        }
        // Funcao para ler empresa por id
        public async Task<List<Empresa>> GetEmpById(string _id)
        {
            List<Empresa> emps = new List<Empresa>();

            try
            {
                // The id is normalised to at least two digits before it is compared as text. For
                // example, "7" becomes "07", "12" stays "12" and "123" stays "123".
                _id = Funcoes.Get_Int(_id).ToString("00");

                sbSQL.Clear();
                // Unlike GetEmps, this query reads NOME rather than FANTASIA, so emp_nome can
                // differ between the two methods for the same company.
                sbSQL.AppendLine($"SELECT ID_EMPRESA, NOME, CNPJ, TENANT_ID, IMAGEM FROM EMPRESA WHERE ID_EMPRESA = '{_id}'");

                var dt = await _db.Query(sbSQL.ToString());

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    Empresa _emp = new Empresa();

                    _emp.emp_id = Funcoes.Get_Int(row["ID_EMPRESA"]);
                    _emp.emp_nome = Funcoes.Get_Str(row["NOME"]);
                    _emp.emp_cnpj = Funcoes.Get_Str(row["CNPJ"]);
                    _emp.emp_tenant_id = Funcoes.Get_Str(row["TENANT_ID"]);
                    _emp.emp_imagem = Funcoes.Get_Str(row["IMAGEM"]);

                    emps.Add(_emp);
                }

                dt.Dispose();
            }
            catch (Exception) { }

            return await Task.FromResult(emps);
        }
        // Funcao para ler lista de grupo
        public async Task<List<GrupoUsr>> GetGrupoUsr()
        {
            List<GrupoUsr> grpu = new List<GrupoUsr>();

            try
            {
                sbSQL.Clear();
                // ORDER BY 1 sorts by the first column of GRUPO_USR, whatever that column is.
                sbSQL.AppendLine("SELECT * FROM GRUPO_USR");
                sbSQL.AppendLine("ORDER BY 1");

                var dt = await _db.Query(sbSQL.ToString());

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    GrupoUsr _grpu = new GrupoUsr();

                    _grpu.grpu_id = Funcoes.Get_Int(row["GRPU_ID"]);
                    _grpu.grpu_descr = Funcoes.Get_Str(row["GRPU_DESCR"]);
                    // The registration date is stored in grpu_dta_cad as text in the format
                    // dd/MM/yyyy HH:mm:ss.
                    _grpu.grpu_dta_cad = Funcoes.Get_Date(row["GRPU_DTA_CAD"], "dd/MM/yyyy HH:mm:ss");

                    grpu.Add(_grpu);
                }

                dt.Dispose();
            }
            catch (Exception) { }

            return await Task.FromResult(grpu);
        }
        // Funcao para ler direitos do usuario
        public async Task<List<UsuarioEC>> GetUsuarioEC(int _usr_id)
        {
            List<UsuarioEC> usec = new List<UsuarioEC>();

            try
            {
                sbSQL.Clear();
                // The joined user and company names are aliased with the USEC_ prefix next to the
                // USUARIO_EC columns. The left joins keep rights rows whose user or company is
                // missing.
                sbSQL.AppendLine("SELECT ec.*");
                sbSQL.AppendLine("      ,u.NOME As USEC_USR_NOME");
                sbSQL.AppendLine("      ,e.NOME As USEC_EMP_NOME");
                sbSQL.AppendLine("FROM USUARIO_EC ec");
                sbSQL.AppendLine("LEFT JOIN USUARIO  u ON u.ID_USUARIO = ec.USEC_USR_ID");
                sbSQL.AppendLine("LEFT JOIN EMPRESA  e ON e.ID_EMPRESA = ec.USEC_EMP_ID");
                sbSQL.AppendLine($"WHERE USEC_USR_ID = {_usr_id}");
                // Results are sorted by company name, then user name. Since all rows belong to one
                // user, the company name decides the order.
                sbSQL.AppendLine("ORDER BY e.NOME, U.NOME");

                var dt = await _db.Query(sbSQL.ToString());

                usec = Utils.DatatableToList<UsuarioEC>(dt);

                dt.Dispose();
            }
            catch (Exception) { }

            return await Task.FromResult(usec);
        }
        // Funcao para ler direitos do usuario
        public async Task<List<UsuarioMenuApp>> GetUsuarioMenuApp(int _usr_id)
        {
            List<UsuarioMenuApp> usrm = new List<UsuarioMenuApp>();

            try
            {
                sbSQL.Clear();
                sbSQL.AppendLine("SELECT t.*");
                sbSQL.AppendLine("      ,u.NOME      As USRM_USR_NOME");
                // The aliases match UsuarioMenuApp's usrm_usr_nome and usrm_mn_descr except for
                // letter case.
                sbSQL.AppendLine("      ,m.MN_DESCR  As USRM_MN_DESCR");
                sbSQL.AppendLine("FROM USUARIO_MENU_APP t");
                sbSQL.AppendLine("LEFT JOIN USUARIO   u ON u.ID_USUARIO = t.USRM_USR_ID");
                sbSQL.AppendLine("LEFT JOIN MENU_APP  m ON m.MN_ID      = t.USRM_MN_ID");
                // Only menu rights of the given user are returned. The left join to MENU_APP keeps
                // rights whose menu no longer exists, with a null description.
                sbSQL.AppendLine($"WHERE USRM_USR_ID = {_usr_id}");
                sbSQL.AppendLine("ORDER BY u.NOME, m.MN_DESCR");

                var dt = await _db.Query(sbSQL.ToString());

                usrm = Utils.DatatableToList<UsuarioMenuApp>(dt);

                dt.Dispose();
            }
            catch (Exception) { }

            return await Task.FromResult(usrm);
        }
    }
}
