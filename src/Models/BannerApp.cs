/*
 * Loads the banners of one company from the database through DataService. GetBanners parses the
 * company id and builds a SELECT on BANNER filtered by BAN_EMP_ID and ordered by BAN_ID. It runs
 * the query and converts the DataTable rows into Banner objects with Utils.DatatableToList. Any
 * failure, including a non-numeric id, yields an empty list rather than an exception.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Data;
using System.Net.Http;
using Newtonsoft.Json;
using System.Text.Json;
using SQLite;

using ZenroRix.Aplicacao;
using ZenroRix.Services;
using System.Data.Common;

namespace ZenroRix.Models
{
    public class BannerApp
    {

        DataService _db { get; set; }
        /// <summary>
        /// The builder is kept on the instance and cleared at the start of each call, so text from
        /// an earlier query never leaks into the next.
        /// </summary>
        StringBuilder sbSQL = new StringBuilder();
        List<String> ilSQL = new List<String>();

        public BannerApp(DataService db)
        {
            this._db = db;
        }

        public async Task<List<Banner>> GetBanners(string _emp)
        {
            List<Banner> dtRet = new List<Banner>();

            try
            {
                // int.Parse throws for null or non-numeric text, and the catch then returns the
                // still-empty list, e.g. "abc" gives no banners.
                int empId = int.Parse(_emp);

                sbSQL.Clear();
                sbSQL.AppendLine("SELECT");
                sbSQL.AppendLine("    t.*");
                sbSQL.AppendLine("FROM");
                sbSQL.AppendLine("    BANNER t");
                sbSQL.AppendLine("WHERE");
                sbSQL.AppendLine($"    BAN_EMP_ID = {empId}");
                sbSQL.AppendLine("ORDER by BAN_ID");
               
                DataTable dtTemp1 = await _db.Query(sbSQL.ToString());
                dtRet = Utils.DatatableToList<Banner>(dtTemp1);
                // The table is disposed only on success; on a failure before this point the list
                // stays empty.
                dtTemp1.Dispose();


            }
            catch (Exception ex)
            {

            }


            return await Task.FromResult(dtRet);



        }




    }

}
