/*
 * Reads the device position into the page's _lat and _lng fields and shows the user two kinds of
 * sales history for a client and product. Get_MVDA reads the local SQLite MovVda table for this
 * client's past purchases of the product. When there are none, it widens the search to the
 * product's group and keeps the five newest rows. Get_MVDA_PM builds an average-price and
 * average-discount query for the client's city and state since a cutoff date set by
 * sREGRA_ESTAT_VDA. It sends that query through _db.Get_Query and reads the JSON reply. Both
 * history methods end in a dialog, and each catches and logs its own exceptions.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ZenroRix;
public partial class EditarPedido : TabbedPage
{
     /// <summary>
     /// Returns true only when a location came back. A null result, a timeout or any exception
     /// (such as a denied permission) returns false, and the exception is only written to the
     /// console.
     /// </summary>
     public async Task<bool> GravarPosicaoGPS()
    {
        bool _ret = false;
        try
        {
            // The fields are zeroed before the await, so after a false return the caller reads 0,0
            // rather than the previous position.
            _lat = 0;
            _lng = 0;
            
            // Medium accuracy and a 5-second timeout limit how long the caller waits for a fix.
            var location = await Geolocation.GetLocationAsync(new GeolocationRequest
            {
                DesiredAccuracy = GeolocationAccuracy.Medium,
                Timeout = TimeSpan.FromSeconds(5)
            });

            if (location != null)
            {
                _lat = location.Latitude;
                _lng = location.Longitude;
                _ret = true;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }

        return _ret;
    }
    
    
    /// <summary>
    /// Shows the client's purchase history for the product from the local database, or a "no sale"
    /// warning when neither query finds rows.
    /// </summary>
    public async Task Get_MVDA(Models.Cliente _cli, Models.Produto _prod)
    {
        try
        {
            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                    
                StringBuilder sql = new StringBuilder();
                sql.Clear();
                sql.AppendLine("SELECT");
                sql.AppendLine("   m.*");
                sql.AppendLine("   ,fpg_descr          as mvda_forma_descr");
                sql.AppendLine("   ,cvto_descr         as mvda_cvto_descr");
                sql.AppendLine("FROM");
                sql.AppendLine("    MovVda m");
                sql.AppendLine("Left Join FormaPgto On fpg_emp_id = mvda_pedf_emp_id and fpg_id = mvda_forma");
                sql.AppendLine("Left Join CondVcto On cvto_emp_id = mvda_pedf_emp_id and cvto_id = mvda_cvto_id");
                sql.AppendLine("WHERE");
                // The company, client and product ids are numbers, so they are written straight
                // into the SQL text.
                sql.AppendLine($"    mvda_pedf_emp_id = {App.EMP.emp_id}");
                sql.AppendLine($"and mvda_cli_id      = {_cli.cli_id}");
                sql.AppendLine($"and mvda_prod_id     = {_prod.prod_id}");
                // Newest order first, so the dialog lists the most recent purchases at the top.
                sql.AppendLine("order by mvda_pedf_id desc");
                    
                var result =  conexao.Query<MovVda>(sql.ToString() , "");

                // No sale of this exact product: the second query joins Produto and takes sales of
                // any product in the same prod_grp_id.
                if (result.Count == 0)
                {
                    sql.Clear();

                    sql.AppendLine("SELECT");
                    sql.AppendLine("     m.*");
                    sql.AppendLine("    ,f.fpg_descr as mvda_forma_descr");
                    sql.AppendLine("    ,c.cvto_descr as mvda_cvto_descr");
                    sql.AppendLine("FROM");
                    sql.AppendLine("    MovVda m");
                    sql.AppendLine("Join Produto p On p.prod_emp_id = m.mvda_pedf_emp_id and p.prod_id = m.mvda_prod_id");
                    sql.AppendLine("Left Join FormaPgto f On f.fpg_emp_id = m.mvda_pedf_emp_id and f.fpg_id = m.mvda_forma");
                    sql.AppendLine("Left Join CondVcto c On c.cvto_emp_id = m.mvda_pedf_emp_id and c.cvto_id = m.mvda_cvto_id");
                    sql.AppendLine("Where");
                    sql.AppendLine($"    m.mvda_pedf_emp_id = {App.EMP.emp_id} and m.mvda_cli_id = {_cli.cli_id}");
                    sql.AppendLine($"and p.prod_grp_id = {_prod.prod_grp_id}");
                    sql.AppendLine("order by mvda_pedf_id desc");
                
                    result =  conexao.Query<MovVda>(sql.ToString() , "");

                    if (result.Count > 0)
                    {
                        // The five-row cap applies only to the group fallback; a match on the
                        // exact product lists every row found.
                        result = result.Take(5).ToList();
                    }
                }

                if (result.Count > 0)
                {
                    String msg = "";
                    foreach (MovVda m in result)
                    {
                        // The unit price is derived from the line total rather than stored. For
                        // example, mvda_vlr_item 150 over mvda_qtde 4 gives 37.5, shown as
                        // "37.50".
                        var mx_pc_desc  = Math.Round(m.mvda_vlr_item /  m.mvda_qtde, 2);
                        msg += "\n" + m.mvda_dta_emis;
                        msg += "\n" + m.mvda_forma_descr;
                        msg += "\n" + m.mvda_cvto_descr;
                        
                        msg += "\n" + m.mvda_prod_descr + "\n" + m.mvda_qtde + " x R$ " + mx_pc_desc.ToString("#0.00") + " = " + m.mvda_vlr_item.ToString("R$ ###,###,##0.00") + "\nDesconto: " + m.mvda_pc_desc.ToString("#0.00") + "%"; 
                        msg += "\n"; 
                    }

                    await Funcoes.Mensagem(msg, "Últimas Compras");
                    
                    // Returning here skips the "no sale" warning below.
                    return;
                }
                
                await Funcoes.Mensagem("VENDA DO PRODUTO INEXISTENTE!!!", "ATENÇÃO");
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }

    public async Task Get_MVDA_PM(ZenroRix.Models.Cliente _cli, ZenroRix.Models.Produto _prod)
    {
        try
        {
            // The cutoff date starts as today. Rule codes "1" to "6" move it back 30, 60, 90, 120,
            // 180 or 360 days, and any other code leaves it at today.
            DateTime dt = DateTime.Now.Date;
            // When Funcoes.Vazio holds for the rule, the rule becomes "1" (30 days). The field
            // keeps that value for later calls.
            if (Funcoes.Vazio(sREGRA_ESTAT_VDA))
            {
                sREGRA_ESTAT_VDA = "1";
            }
     
            if (sREGRA_ESTAT_VDA == "1") {dt = DateTime.Now.AddDays(-30);}
            if (sREGRA_ESTAT_VDA == "2") {dt = DateTime.Now.AddDays(-60);}
            if (sREGRA_ESTAT_VDA == "3") {dt = DateTime.Now.AddDays(-90);}
            if (sREGRA_ESTAT_VDA == "4") {dt = DateTime.Now.AddDays(-120);}
            if (sREGRA_ESTAT_VDA == "5") {dt = DateTime.Now.AddDays(-180);}
            if (sREGRA_ESTAT_VDA == "6") {dt = DateTime.Now.AddDays(-360);}

            
            StringBuilder sql = new StringBuilder();
            sql.Clear();
            sql.AppendLine("SELECT");
            sql.AppendLine("    Avg(mvda_vlr_unit) as mvda_preco_medio");
            sql.AppendLine("   ,Avg(mvda_pc_desc) as mvda_pc_desc");
            sql.AppendLine("FROM");
            sql.AppendLine("      Mov_Vda m");
            sql.AppendLine("Inner Join Cliente On cli_emp_id = mvda_pedf_emp_id and cli_id = mvda_cli_id");
            sql.AppendLine("WHERE");
            sql.AppendLine($"    mvda_pedf_emp_id = {App.EMP.emp_id}");
            // The cutoff is written as yyyyMMdd text inside quotes, so mvda_dta_emis is compared
            // against that text.
            sql.AppendLine($"and mvda_dta_emis   >= '{dt.ToString("yyyyMMdd")}'");
            sql.AppendLine($"and mvda_prod_id     = {_prod.prod_id}");
            // Single quotes in the city and state are doubled so they stay inside the SQL literal.
            // A null value becomes an empty literal.
            sql.AppendLine($"and cli_cidade       = '{_cli.cli_cidade?.Replace("'", "''")}'");
            sql.AppendLine($"and cli_uf           = '{_cli.cli_uf?.Replace("'", "''")}'");
            // With HAVING Count(*) > 0, no match returns no row instead of one row of null
            // averages. That lets the Count check below detect "no data".
            sql.AppendLine("HAVING Count(*) > 0");
                    
            // The SQL text is sent with a "qry=" prefix, and the reply is read as a JSON list of
            // MovVda rows.
            var json = await _db.Get_Query("query", "movvda", "qry=" + sql.ToString());
            
            List<MovVda> response = JsonConvert.DeserializeObject<List<MovVda>>(json);

            if (response.Count > 0)
            {
                // The aggregate returns at most one row, so only the first row is read.
                Double preco = response.FirstOrDefault().mvda_preco_medio;
                Double desconto = response.FirstOrDefault().mvda_pc_desc;
                String msg =  _cli.cli_cidade + "-" + _cli.cli_uf;
                msg +=  "\n" + _prod.prod_id + "." + _prod.prod_descr;
                msg +=  "\nPreço Médio" + "\n" + preco.ToString("c2");
                msg +=  "\nDesconto Médio" + "\n" + desconto.ToString("#0.00") + "%";
                
                // The popup call is not awaited, so the method returns while the popup is still
                // showing.
                Funcoes.ShowPopup("Preço Médio da Praça", msg, false, true);
                return;
            }
                
            await Funcoes.Mensagem("VENDA DO PRODUTO INEXISTENTE!!!", "ATENÇÃO");
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }
}
