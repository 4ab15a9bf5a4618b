/*
 * Fetches the FILIAL rows for one numeric company id through the injected DataService and converts
 * the returned DataTable to Filial objects with Utils.DatatableToList. Each call clears and
 * refills the shared sbSQL builder, then hands its text to Query.
 */
using ZenroRix.Aplicacao;
using ZenroRix;
using ZenroRix.Services;
using ZenroRix.Models;
using System.Text;

namespace ZenroRix.Models
{
    public class FilialApp
    {
        StringBuilder sbSQL = new StringBuilder();
        List<String> ilSQL = new List<String>();

        DataService _db { get; set; }

        public FilialApp(DataService db)
        {
            _db = db;
        }

        public async Task<List<Filial>> GetFilial(String _emp)
        {
            List<Filial> dtRet = new List<Filial>();
            // Any exception from the query or the mapping is swallowed, so the caller gets the
            // list as it stood, normally empty, instead of an error.
            try
            {
                // A non-numeric _emp, such as "abc" or null, returns the empty list with no
                // database call. Otherwise the parsed long, not the raw string, is written into
                // the WHERE clause.
                if (!long.TryParse(_emp, out long empId))
                {
                    return dtRet;
                }
                sbSQL.Clear();
                sbSQL.AppendLine("SELECT");
                sbSQL.AppendLine("    fil_emp_id");
                sbSQL.AppendLine("   ,fil_id");
                sbSQL.AppendLine("   ,fil_id_org");
                sbSQL.AppendLine("   ,fil_nome");
                sbSQL.AppendLine("   ,fil_loce_emp_id");
                sbSQL.AppendLine("   ,fil_loce_id");
                sbSQL.AppendLine("   ,fil_usr_id");
                sbSQL.AppendLine("   ,fil_dta_cad");
                sbSQL.AppendLine("FROM");
                sbSQL.AppendLine("    FILIAL");
                sbSQL.AppendLine("WHERE");
                sbSQL.AppendLine("    FIL_EMP_ID = " + empId);
                sbSQL.AppendLine("ORDER by FIL_ID");
                System.Data.DataTable dt = await _db.Query(sbSQL.ToString());
                dtRet = Utils.DatatableToList<Filial>(dt);
                dt.Dispose();
            }
            catch (Exception)
            {
            }
            return await Task.FromResult(dtRet);
        }

    }
}
