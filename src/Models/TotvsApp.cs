/*
 * Reads data from a second database, addressed by a font id passed to DataService.Query, through
 * hand-built SQL. GetSYS_USR returns a user id as a string, and GetSA2 and GetZ23 return typed
 * lists built with Utils.DatatableToList. Every method catches and drops all exceptions and
 * returns its starting value: an empty string or an empty list. The list queries share one
 * StringBuilder field and clear it first, so calls on the same instance must not overlap. Rows
 * whose D_E_L_E_T_ column is not blank are left out.
 */
using ZenroRix.Services;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace ZenroRix.Models
{
    public class TotvsApp
    {
        // Classe de acesso a banco de dados
        private DataService _db { get; set; }

        // Lista de SQL(s) a ser executado
        private StringBuilder sbSQL = new StringBuilder();
        private List<string> ilSQL = new List<string>();

        // Instancia a classe de acesso a banco de dados
        public TotvsApp(DataService db)
        {
            _db = db;
        }
        public async Task<string> GetSYS_USR(int nFONT_ID = 1, string _usr_login = "")
        {
            // An empty string is returned when the login is not found, when the query fails, or when
            // the exception is swallowed, so callers can tell a real match from the fallback.
            string _user = string.Empty;
            try
            {
                // The login is written into the SQL literal with each single quote doubled, and a
                // null login becomes an empty string. For example, O'Neil becomes 'O''Neil'.
                var dt = await _db.Query(nFONT_ID, $"SELECT USR_ID, USR_CODIGO FROM SYS_USR WHERE USR_CODIGO = '{(_usr_login ?? "").Replace("'", "''")}'");
                // If several rows match, the loop overwrites _user each time, so the USR_ID of the
                // last row read is returned, not the login.
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    _user = Aplicacao.Funcoes.Get_Str(dr["USR_ID"]);
                }
                dt.Dispose();
            }
            catch (Exception) { }
            return _user;
        }
        // Consulta Fornecedores
        public async Task<List<Totvs.SA2>> GetSA2(string _fil = "", string _cgc = "", string _search = "")
        {
            List<Totvs.SA2> oRet = new List<Totvs.SA2>();

            try
            {
                // sbSQL is an instance field shared with GetZ23, so it must be cleared here or the
                // previous method's query text would be sent along with this one.
                sbSQL.Clear();
                sbSQL.AppendLine("SELECT");
                sbSQL.AppendLine("    t.*");
                sbSQL.AppendLine("FROM");
                sbSQL.AppendLine("    SA2010 t");
                sbSQL.AppendLine("WHERE");
                // The base filter keeps only rows whose deletion flag is a single blank. Each
                // optional filter below is added with And only when Funcoes.Vazio returns false
                // for it.
                sbSQL.AppendLine("    t.D_E_L_E_T_ = ' '");
                if (!Aplicacao.Funcoes.Vazio(_fil)) { sbSQL.AppendLine($"And (A2_FILIAL = '{_fil.Replace("'", "''")}')"); }
                if (!Aplicacao.Funcoes.Vazio(_cgc)) { sbSQL.AppendLine($"And (A2_CGC    = '{_cgc.Replace("'", "''")}')"); }
                // For example, _fil "01" and _search "ACME" give: And (A2_FILIAL = '01') And
                // (A2_NOME LIKE '%ACME%'). A value of _search is matched anywhere inside the
                // supplier name.
                if (!Aplicacao.Funcoes.Vazio(_search)) { sbSQL.AppendLine($"And (A2_NOME LIKE '%{_search.Replace("'", "''")}%')"); }
                sbSQL.AppendLine($"ORDER BY A2_NOME");

                // Font id 1 is hard-coded here, which matches the default of GetSYS_USR's
                // nFONT_ID.
                var dt = await _db.Query(1, sbSQL.ToString());

                oRet = Aplicacao.Utils.DatatableToList<Totvs.SA2>(dt);

                dt.Dispose();
            }
            catch (Exception) { }

            // Task.FromResult wraps a value that is already complete, so awaiting it just hands
            // back oRet: the mapped list, or the empty list if anything above threw.
            return await Task.FromResult(oRet);
        }
        // Consulta Cond Espec Cli
        public async Task<List<Totvs.Z23>> GetZ23(string _fil = "", string _cgc = "", string _search = "")
        {
            List<Totvs.Z23> oRet = new List<Totvs.Z23>();

            try
            {
                sbSQL.Clear();
                sbSQL.AppendLine("SELECT");
                sbSQL.AppendLine("    t.*");
                // The joined supplier document and payment-term description are given Z23_ names,
                // so they come back in the same row shape as Z23010's own columns.
                sbSQL.AppendLine("   ,f.A2_CGC As Z23_CGC");
                sbSQL.AppendLine("   ,E4_DESCRI As Z23_CODPAG_DESCR");
                sbSQL.AppendLine("FROM");
                sbSQL.AppendLine("    Z23010 t");
                // The inner join drops any Z23 row that has no live supplier with the same code
                // and store. The _cgc filter below acts on this joined supplier, not on a Z23
                // column.
                sbSQL.AppendLine("Inner Join SA2010 f On f.A2_COD = t.Z23_FORNEC And f.A2_LOJA = t.Z23_FLOJA And f.D_E_L_E_T_ = ' '");
                // A left join is used here so that rows without a payment term stay in the result
                // with a null description. Note that this join tests D_E_L_E_T_ <> '*', while the
                // other tables test for a blank.
                sbSQL.AppendLine("LEFT JOIN SE4010 E4 On E4.E4_CODIGO = t.Z23_CODPAG And E4.D_E_L_E_T_ <> '*'");
                sbSQL.AppendLine("WHERE");
                sbSQL.AppendLine("    t.D_E_L_E_T_ = ' '");
                if (!Aplicacao.Funcoes.Vazio(_fil)) { sbSQL.AppendLine($"And (t.Z23_FILIAL   = '{_fil.Replace("'", "''")}')"); }
                if (!Aplicacao.Funcoes.Vazio(_cgc)) { sbSQL.AppendLine($"And (f.A2_CGC       = '{_cgc.Replace("'", "''")}')"); }
                if (!Aplicacao.Funcoes.Vazio(_search)) { sbSQL.AppendLine($"And (t.Z23_NOME LIKE '%{_search.Replace("'", "''")}%')"); }
                sbSQL.AppendLine($"ORDER BY t.Z23_NOME");

                var dt = await _db.Query(1, sbSQL.ToString());

                oRet = Aplicacao.Utils.DatatableToList<Totvs.Z23>(dt);

                dt.Dispose();
            }
            catch (Exception) { }

            return await Task.FromResult(oRet);
        }
    }

}
