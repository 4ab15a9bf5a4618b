/*
 * Builds the daily sales report for the order query page as one HTML string and opens it in a
 * browser page. It uses the chosen date range, the company, and the page's send and integration
 * filters. Order items are grouped and summed in SQLite per operation, then per product line. With
 * the synthetic flag set, a single total box follows. Otherwise a product table follows, then a
 * per-order listing and totals taken from the page's in-memory order list. All queries share one
 * connection, which stays open until navigation to the finished page has been awaited.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using Microsoft.Maui.Controls;
using System.Data;
using System.Text;
using SQLite;
using System.Linq;

namespace ZenroRix;

public partial class ConsPedido : ContentPage
{
    /// <summary>
    /// Produces the report in one of two shapes, chosen by lSint. When true, it shows operations,
    /// lines and a total box built from the operation sums. When false, it shows operations, lines,
    /// products, every order in range and a totals row computed from _pedf. The method is async
    /// void, so callers cannot await it. Any exception inside is caught at the end and shown as a
    /// message instead.
    /// </summary>
    private async void MONTAR_RDV(Boolean lSint)
    {
        // Everything, including opening the database and navigation, sits inside this try. A
        // failure at any step ends with the message dialog and no report page.
        try
        {
            // The markup is built by plain string concatenation. The style block defines the
            // classes used below: striped shades alternate rows, fs-* set font sizes, red-text
            // marks discount columns and right aligns numbers.
            String sHtml = "<html>";
            sHtml += "<head>";
            sHtml += "  <style>";
            sHtml += "   body {margin:10;padding:0;background-color:#f5f5f5;font-family:sans-serif;font-size:11px; }";
            sHtml += "   .table{ width:100%; border:none; }";
            sHtml += "   .striped {border-bottom: 1px solid #ccc; background-color: #ddd; }";
            sHtml += "   .sp-1{border-bottom:1px solid #999; }";
            sHtml += "   .sp-2{border-bottom:2px solid #999; }";
            sHtml += "   .fs-11{ font-size:11px; }";
            sHtml += "   .fs-12{ font-size:12px; }";
            sHtml += "   .fs-13{ font-size:13px; }";
            sHtml += "   .fs-14{ font-size:14px; }";
            sHtml += "   .fs-18{ font-size:18px; }";
            sHtml += "   .blue-text{ color:blue; }";
            sHtml += "   .red-text{ color:red; }";
            sHtml += "   .green-text{ color:green; }";
            sHtml += "   .white-text{ color:white; }";
            sHtml += "   .grey-text{ color:grey; }";
            sHtml += "   .center{ text-align:center; }";
            sHtml += "   .right{ text-align:right; }";
            sHtml += "   .bold{ font-weight:700;font-size:14px; }";
            sHtml += "  </style>";
            sHtml += "</head>";
            sHtml += "<body>";
            // The company name is concatenated into the heading as-is, with no HTML encoding.
            sHtml += "  <h1 class='blue-text'>" + App.EMP.emp_nome + " - RELATÓRIO DIÁRIO DE VENDAS</h1>";

            // Datas
            sHtml += "<table class='table'>";
            sHtml += "<tbody>";
            sHtml += "  <tr>";
            sHtml += "    <td class='fs-12'>Data Inicial</td>";
            sHtml += "    <td class='fs-12 right'>Data Final</td>";
            sHtml += "  </tr>";
            sHtml += "  <tr>";
            // Date is read through Value, so it is a nullable DateTime. With no date selected,
            // Value throws InvalidOperationException and the catch shows its message.
            sHtml += "    <td class='fs-14 bold'>" + edDTA_INI.Date.Value.ToString("dd/MM/yyyy") + "</td>";
            sHtml += "    <td class='fs-14 bold right'>" + edDTA_FIM.Date.Value.ToString("dd/MM/yyyy") + "</td>";
            sHtml += "  </tr>";
            sHtml += "</tbody>";
            sHtml += "</table>";
            sHtml += "<hr/>";

            // All clients are loaded into memory once. The order listing then looks up each
            // order's client by company and id without a query per order.
            List<Cliente> cli = new List<Cliente>();
            // The second constructor argument is sqlite-net's storeDateTimeAsTicks flag. The using
            // block closes the connection only after the report page has been navigated to.
            using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation, true))
            {
                cli = conn.Table<Cliente>().ToList();

                // The picker dates become yyyyMMdd integers so they can be compared numerically
                // with the emission date rebuilt in SQL below. Larger numbers are later days,
                // because year, month and day appear in that order.
                int iDtaIni = int.Parse(edDTA_INI.Date.Value.ToString("yyyyMMdd"));
                int iDtaFim = int.Parse(edDTA_FIM.Date.Value.ToString("yyyyMMdd"));

                // Operações
                StringBuilder sSQL_OP = new StringBuilder();
                // Positional parameters: the order of args.Add calls must match the order of the ?
                // markers in the SQL text. Here that is company id, start, end, then the optional
                // integration value.
                List<object> args = new List<object>();
                sSQL_OP.Clear();
                sSQL_OP.AppendLine("SELECT");
                sSQL_OP.AppendLine("    opft_descr         as opft_descr");
                sSQL_OP.AppendLine("   ,sum(pedi_qtde)     as total_vol");
                sSQL_OP.AppendLine("   ,sum(pedi_vlr_item) as total_vlr");
                sSQL_OP.AppendLine("   ,sum(pedi_vlr_desc) as total_desc");
                sSQL_OP.AppendLine("FROM");
                sSQL_OP.AppendLine("    Pedido");
                // Inner joins drop any item whose product or operation row is missing, so such
                // items are absent from all sums.
                sSQL_OP.AppendLine("INNER JOIN PedidoItem On pedi_pedf_emp_id = pedf_emp_id And pedi_pedf_id = pedf_id");
                sSQL_OP.AppendLine("INNER JOIN Produto On prod_emp_id = pedi_prod_emp_id and prod_id = pedi_prod_id");
                sSQL_OP.AppendLine("INNER JOIN OperFat On opft_emp_id = pedf_emp_id and opft_id = pedf_opft_id");
                sSQL_OP.AppendLine("WHERE");
                sSQL_OP.AppendLine("    pedf_emp_id = ?"); args.Add(App.EMP.emp_id);
                // pedf_dta_emis is text in dd/MM/yyyy layout. SQLite substr is 1-based, so
                // characters 7–10 give the year, 4–5 the month and 1–2 the day. Concatenated and
                // cast, they give a yyyyMMdd integer comparable with iDtaIni and iDtaFim.
                sSQL_OP.AppendLine("And cast(substr(pedf_dta_emis, 7, 4) || substr(pedf_dta_emis, 4, 2) || substr(pedf_dta_emis, 1, 2) as int) >= ?"); args.Add(iDtaIni);
                sSQL_OP.AppendLine("And cast(substr(pedf_dta_emis, 7, 4) || substr(pedf_dta_emis, 4, 2) || substr(pedf_dta_emis, 1, 2) as int) <= ?"); args.Add(iDtaFim);
                // Send-state filter: 1 keeps only orders with flag 'N', 2 only 'S', and any other
                // value adds no condition. These literals are inlined, so no argument is added.
                if (_situacao_fil == 1) { sSQL_OP.AppendLine("And pedf_flg_send = 'N'"); }
                if (_situacao_fil == 2) { sSQL_OP.AppendLine("And pedf_flg_send = 'S'"); }
                // The integration filter is applied only for positive values. It is the only
                // optional clause that adds a parameter, so it must stay after the date arguments.
                if (_situacao_int > 0) { sSQL_OP.AppendLine("And pedf_flg_int = ?"); args.Add(_situacao_int); }
                sSQL_OP.AppendLine("GROUP BY");
                // Grouping is by description text, so different operations sharing a description
                // are merged into one row.
                sSQL_OP.AppendLine("    opft_descr");
                sSQL_OP.AppendLine("ORDER BY");
                sSQL_OP.AppendLine("   total_vlr DESC");

                // sqlite-net maps result columns to TotalPedidoOperacao properties by name, which
                // is why every column is aliased. Renaming an alias breaks that mapping.
                List<TotalPedidoOperacao> tops = conn.Query<TotalPedidoOperacao>(sSQL_OP.ToString(), args.ToArray());

                sHtml += "<h2>OPERAÇÕES</h2>";

                sHtml += "<table class='table'>";
                sHtml += "<tbody>";
                sHtml += "  <tr>";
                sHtml += "   <td>Operação</td>";
                sHtml += "   <td class='right'>Qtde</td>";
                sHtml += "   <td class='right'>Valor</td>";
                sHtml += "   <td class='right'>Desconto</td>";
                sHtml += "  </tr>";

                // i drives the row striping and is reset before each table. Even indexes give a
                // plain row and odd indexes a striped one, so the first data row is never shaded.
                int i = 0;
                // These running totals are filled only from the operation rows. They are printed
                // only in the synthetic total box.
                Double dTotVol = 0; Double dTotVlr = 0; Double dTotDesc = 0;
                foreach (TotalPedidoOperacao op in tops)
                {
                    if (i % 2 == 0) { sHtml += "<tr>"; } else { sHtml += "<tr class='striped'>"; }
                    sHtml += "  <td class='fs-18'>" + op.opft_descr.Trim() + "</td>";
                    // Volume uses one decimal place, while money uses two. With comma grouping,
                    // 1234.5 prints as "1,234.5", and 0 prints as "0.0" because of the trailing 0
                    // placeholder. Separators follow the current culture.
                    sHtml += "  <td class='fs-18 right'>" + op.total_vol.ToString("###,###,##0.0") + "</td>";
                    sHtml += "  <td class='fs-18 right'>" + op.total_vlr.ToString("###,###,##0.00") + "</td>";
                    sHtml += "  <td class='fs-18 red-text right'>" + op.total_desc.ToString("###,###,##0.00") + "</td>";
                    sHtml += "</tr>";
                    i++;
                    // Sums are accumulated after the row is written. Each operation contributes
                    // exactly once, because the query already grouped by operation.
                    dTotVol += op.total_vol; dTotVlr += op.total_vlr; dTotDesc += op.total_desc;
                }
                sHtml += "</tbody>";
                sHtml += "</table>";

                // Linhas
                sSQL_OP = new StringBuilder();
                // A fresh parameter list is required, since each query binds its own full set of
                // arguments.
                args = new List<object>();
                sSQL_OP.Clear();
                sSQL_OP.AppendLine("SELECT");
                sSQL_OP.AppendLine("    lin_descr_pai      as lin_descr_pai");
                sSQL_OP.AppendLine("   ,prod_und_vda       as lin_und_vda");
                sSQL_OP.AppendLine("   ,sum(pedi_qtde)     as total_vol");
                sSQL_OP.AppendLine("   ,sum(pedi_vlr_item) as total_vlr");
                sSQL_OP.AppendLine("   ,sum(pedi_vlr_desc) as total_desc");
                sSQL_OP.AppendLine("FROM");
                sSQL_OP.AppendLine("    Pedido");
                sSQL_OP.AppendLine("INNER JOIN PedidoItem On pedi_pedf_emp_id = pedf_emp_id And pedi_pedf_id = pedf_id");
                sSQL_OP.AppendLine("INNER JOIN Produto On prod_emp_id = pedi_prod_emp_id and prod_id = pedi_prod_id");
                // Items whose product has no matching LinProd row are dropped by this inner join.
                // That means this table's totals can be smaller than the operation totals.
                sSQL_OP.AppendLine("INNER JOIN LinProd On lin_emp_id = prod_emp_id and lin_id = prod_lin_id");
                sSQL_OP.AppendLine("WHERE");
                sSQL_OP.AppendLine("    pedf_emp_id = ?"); args.Add(App.EMP.emp_id);
                sSQL_OP.AppendLine("And cast(substr(pedf_dta_emis, 7, 4) || substr(pedf_dta_emis, 4, 2) || substr(pedf_dta_emis, 1, 2) as int) >= ?"); args.Add(iDtaIni);
                sSQL_OP.AppendLine("And cast(substr(pedf_dta_emis, 7, 4) || substr(pedf_dta_emis, 4, 2) || substr(pedf_dta_emis, 1, 2) as int) <= ?"); args.Add(iDtaFim);
                if (_situacao_fil == 1) { sSQL_OP.AppendLine("And pedf_flg_send = 'N'"); }
                if (_situacao_fil == 2) { sSQL_OP.AppendLine("And pedf_flg_send = 'S'"); }
                if (_situacao_int > 0) { sSQL_OP.AppendLine("And pedf_flg_int = ?"); args.Add(_situacao_int); }
                sSQL_OP.AppendLine("GROUP BY");
                // The group key is line plus sales unit. A line sold in two units therefore yields
                // two rows, for example one in each unit.
                sSQL_OP.AppendLine("    lin_descr_pai");
                sSQL_OP.AppendLine("   ,prod_und_vda");
                sSQL_OP.AppendLine("ORDER BY");
                sSQL_OP.AppendLine("   total_vlr DESC");

                // Line results are only displayed; they do not feed the running totals.
                List<TotalPedidoLinha> tlins = conn.Query<TotalPedidoLinha>(sSQL_OP.ToString(), args.ToArray());

                sHtml += "<h2>LINHAS</h2>";
                sHtml += "<table class='table'>";
                sHtml += "<tbody>";
                sHtml += "  <tr>";
                sHtml += "   <td>Linha</td>";
                sHtml += "   <td class='right'>Qtde</td>";
                sHtml += "   <td>Und</td>";
                sHtml += "   <td class='right'>Valor</td>";
                sHtml += "   <td class='right'>Desconto</td>";
                sHtml += "  </tr>";
                i = 0;
                foreach (TotalPedidoLinha lin in tlins)
                {
                    if (i % 2 == 0) { sHtml += "<tr>"; } else { sHtml += "<tr class='striped'>"; }
                    sHtml += "  <td class='fs-18'>" + lin.lin_descr_pai.Trim() + "</td>";
                    // The line volume uses two decimals, unlike the one decimal used in the
                    // operations table.
                    sHtml += "  <td class='fs-18 right'>" + lin.total_vol.ToString("###,###,##0.00") + "</td>";
                    sHtml += "  <td class='fs-18'>" + lin.lin_und_vda + "</td>";
                    sHtml += "  <td class='fs-18 right'>" + lin.total_vlr.ToString("###,###,##0.00") + "</td>";
                    sHtml += "  <td class='fs-18 red-text right'>" + lin.total_desc.ToString("###,###,##0.00") + "</td>";
                    sHtml += "</tr>";
                    i++;
                }
                sHtml += "</tbody>";
                sHtml += "</table>";

                // In synthetic mode, the only summary is this box built from the operation totals.
                if (lSint)
                {
                    // Quadro total
                    sHtml += "<table class='table'>";
                    sHtml += "<tbody>";
                    sHtml += "  <tr>";
                    // "#0.00" has no group separator, so 1234.5 prints as "1234.50". The money
                    // fields use grouping instead, giving "1,234.50".
                    sHtml += "   <td class='fs-14 bold blue-text'>VOLUMES<br/>" + dTotVol.ToString("#0.00") + " </td>";
                    sHtml += "   <td class='fs-14 bold blue-text right'>TOTAL<br/>R$ " + dTotVlr.ToString("###,###,###,##0.00") + " </td>";
                    sHtml += "   <td class='fs-14 bold red-text right'>DESC<br/>R$ " + dTotDesc.ToString("###,###,###,##0.00") + " </td>";
                    sHtml += "  </tr>";
                    sHtml += "</tbody>";
                    sHtml += "</table>";
                }

                // The detailed mode adds the product table, the order listing and a totals row
                // computed separately from the page's order list.
                if (!lSint)
                {
                    // Produtos
                    sSQL_OP = new StringBuilder();
                    args = new List<object>();
                    sSQL_OP.Clear();
                    sSQL_OP.AppendLine("SELECT");
                    sSQL_OP.AppendLine("    pedi_prod_id       as pedi_prod_id");
                    sSQL_OP.AppendLine("   ,pedi_prod_descr    as pedi_prod_descr");
                    // The product abbreviation and full description are both fetched. sREGRA_ABREV
                    // decides which one is shown, so the query does not change with that setting.
                    sSQL_OP.AppendLine("   ,prod_abrev         as pedi_prod_abrev");
                    sSQL_OP.AppendLine("   ,prod_und_vda       as pedi_prod_und_vda");
                    sSQL_OP.AppendLine("   ,sum(pedi_qtde)     as pedi_qtde");
                    sSQL_OP.AppendLine("   ,sum(pedi_vlr_item) as pedi_vlr_item");
                    sSQL_OP.AppendLine("   ,sum(pedi_vlr_desc) as pedi_vlr_desc");
                    sSQL_OP.AppendLine("FROM");
                    sSQL_OP.AppendLine("    Pedido");
                    sSQL_OP.AppendLine("INNER JOIN PedidoItem On pedi_pedf_emp_id = pedf_emp_id And pedi_pedf_id = pedf_id");
                    sSQL_OP.AppendLine("INNER JOIN Produto On prod_emp_id = pedi_prod_emp_id and prod_id = pedi_prod_id");
                    sSQL_OP.AppendLine("WHERE");
                    sSQL_OP.AppendLine("    pedf_emp_id = ?"); args.Add(App.EMP.emp_id);
                    sSQL_OP.AppendLine("And cast(substr(pedf_dta_emis, 7, 4) || substr(pedf_dta_emis, 4, 2) || substr(pedf_dta_emis, 1, 2) as int) >= ?"); args.Add(iDtaIni);
                    sSQL_OP.AppendLine("And cast(substr(pedf_dta_emis, 7, 4) || substr(pedf_dta_emis, 4, 2) || substr(pedf_dta_emis, 1, 2) as int) <= ?"); args.Add(iDtaFim);
                    if (_situacao_fil == 1) { sSQL_OP.AppendLine("And pedf_flg_send = 'N'"); }
                    if (_situacao_fil == 2) { sSQL_OP.AppendLine("And pedf_flg_send = 'S'"); }
                    if (_situacao_int > 0) { sSQL_OP.AppendLine("And pedf_flg_int = ?"); args.Add(_situacao_int); }
                    sSQL_OP.AppendLine("GROUP BY");
                    sSQL_OP.AppendLine("    pedi_prod_id");
                    sSQL_OP.AppendLine("   ,pedi_prod_descr");
                    sSQL_OP.AppendLine("   ,prod_abrev");
                    // This key refers to the output alias of prod_und_vda. SQLite resolves SELECT
                    // aliases in GROUP BY.
                    sSQL_OP.AppendLine("   ,pedi_prod_und_vda");
                    sSQL_OP.AppendLine("ORDER BY");
                    sSQL_OP.AppendLine("   pedi_vlr_item DESC");

                    // Product rows map by alias onto TotalPedidoProduto. The aggregated quantities
                    // and values reuse the item column names pedi_qtde, pedi_vlr_item and
                    // pedi_vlr_desc.
                    List<TotalPedidoProduto> tplans = conn.Query<TotalPedidoProduto>(sSQL_OP.ToString(), args.ToArray());

                    sHtml += "<h2>PRODUTOS</h2>";
                    sHtml += "<table class='table'>";
                    sHtml += "<tbody>";
                    sHtml += "  <tr>";
                    sHtml += "   <td>Código</td>";
                    sHtml += "   <td>Descrição do Produto</td>";
                    sHtml += "   <td class='right'>Qtde</td>";
                    sHtml += "   <td class='right'>Un</td>";
                    sHtml += "   <td class='right'>Valor</td>";
                    sHtml += "   <td class='right'>Desconto</td>";
                    sHtml += "  </tr>";

                    i = 0;
                    foreach (TotalPedidoProduto lin in tplans)
                    {
                        if (i % 2 == 0) { sHtml += "<tr>"; } else { sHtml += "<tr class='striped'>"; }
                        sHtml += "  <td class='fs-13'>" + lin.pedi_prod_id + "</td>";
                        // When the setting equals "S", the abbreviation is shown; any other value
                        // shows the full description.
                        if (sREGRA_ABREV == "S")
                        {
                            sHtml += "  <td class='fs-13'>" + lin.pedi_prod_abrev.Trim() + "</td>";
                        }
                        else
                        {
                            sHtml += "  <td class='fs-13'>" + lin.pedi_prod_descr.Trim() + "</td>";
                        }
                        sHtml += "  <td class='fs-13 right'>" + lin.pedi_qtde.ToString("###,###,##0.00") + "</td>";
                        // Trim runs on the unit, abbreviation and description text, so these
                        // columns are expected to be non-null here.
                        sHtml += "  <td class='fs-13'>" + lin.pedi_prod_und_vda.Trim() + "</td>";
                        sHtml += "  <td class='fs-13 right'>" + lin.pedi_vlr_item.ToString("###,###,##0.00") + "</td>";
                        sHtml += "  <td class='fs-13 red-text right'>" + lin.pedi_vlr_desc.ToString("###,###,##0.00") + "</td>";
                        sHtml += "</tr>";
                        i++;
                    }
                    sHtml += "</tbody>";
                    sHtml += "</table>";

                    // Pedidos
                    sHtml += "<h2>PEDIDOS</h2>";

                    sHtml += "<table class='table'>";
                    sHtml += "<tbody>";

                    // The order listing comes from the in-memory _pedf list, not from SQL. It is
                    // filtered by company and by emission text parsed with DateTime.Parse under
                    // the current culture, compared with the pickers' dates, and sorted by client
                    // name. The projection copies only the fields this listing uses.
                    foreach (var _p in _pedf.Where(p => p.pedf_emp_id == App.EMP.emp_id && DateTime.Parse(p.pedf_dta_emis) >= edDTA_INI.Date && DateTime.Parse(p.pedf_dta_emis) <= edDTA_FIM.Date)
                        .Select(p => new
                        {
                            p.pedf_cli_emp_id,
                            p.pedf_cli_id,
                            p.pedf_id,
                            p.pedf_dta_emis,
                            p.pedf_cli_nome,
                            p.pedf_opft_descr,
                            p.pedf_fpg_descr,
                            p.pedf_cvto_descr,
                            p.pedf_vlr_tot,
                            p.pedf_vlr_desc,
                            p.pedf_flg_send,
                            p.flag_cor,
                            p.pedf_obs,
                            p.pedf_obs_nf,
                            p.pedf_obs_entr
                        })
                        .OrderBy(o => o.pedf_cli_nome).ToList())
                    {
                        // The client is matched by company and cli_id, taking the first client
                        // with that key.
                        Cliente? clie = cli.FirstOrDefault(c => c.cli_emp_id == _p.pedf_cli_emp_id && c.cli_id == _p.pedf_cli_id);
                        // Each order takes two label-and-value row pairs, then optional note rows
                        // and a separator. All rows span three columns.
                        sHtml += "<tr>";
                        sHtml += "    <td>Número</td>";
                        sHtml += "    <td>Cliente</td>";
                        sHtml += "    <td class='right'>Operação</td>";
                        sHtml += "</tr>";
                        sHtml += "<tr>";
                        // The order number is zero-padded to six digits, so 123 prints as
                        // "000123".
                        sHtml += "   <td class='bold'>" + _p.pedf_id.ToString("000000") + "</td>";
                        // When a client is found, its id is padded to eight digits and joined with
                        // its trade name, so 42 gives "00000042.<fantasia>". When none matches,
                        // the order's own client id and stored name are used.
                        sHtml += "   <td class='bold'>" + (clie != null ? clie.cli_id.ToString("00000000") + "." + clie.cli_fantasia : _p.pedf_cli_id.ToString("00000000") + "." + _p.pedf_cli_nome) + "</td>";
                        sHtml += "   <td class='bold right'>" + _p.pedf_opft_descr + "</td>";
                        sHtml += "</tr>";
                        sHtml += "<tr>";
                        sHtml += "    <td>Emissão</td>";
                        sHtml += "    <td>Entrega</td>";
                        sHtml += "    <td class='right'>Valor</td>";
                        sHtml += "</tr>";
                        sHtml += "<tr>";
                        // The stored emission text is printed unformatted, in whatever layout it
                        // was saved.
                        sHtml += "   <td class='bold'>" + _p.pedf_dta_emis + "</td>";
                        sHtml += "   <td class='bold'>" + _p.pedf_dta_emis + "</td>";
                        sHtml += "   <td class='bold right'>R$ " + _p.pedf_vlr_tot.ToString("###,###,###,##0.00") + "</td>";
                        sHtml += "</tr>";
                        // A note row is written only when Funcoes.Vazio reports the field as not
                        // empty. The notes are inserted without HTML encoding.
                        if (!Funcoes.Vazio(_p.pedf_obs))
                        {
                            sHtml += "<tr><td class='red-text fs-11' colspan='3'>" + _p.pedf_obs + "</td></tr>";
                        }
                        if (!Funcoes.Vazio(_p.pedf_obs_nf))
                        {
                            sHtml += "<tr><td class='red-text fs-11' colspan='3'>" + _p.pedf_obs_nf + "</td></tr>";
                        }
                        sHtml += "<tr><td colspan='3'><hr/></td></tr>";
                    }

                    sHtml += "</tbody>";
                    sHtml += "</table>";

                    // Quadro total
                    Double dTotal = _pedf.Where(f => f.pedf_opft_tipo_fat != 18).Sum(x => x.pedf_vlr_tot);
                    Double dTotDescPed = _pedf.Where(f => f.pedf_opft_tipo_fat != 18).Sum(x => x.pedf_vlr_desc);
                    Double dTotVolPed = _pedf.Where(f => f.pedf_opft_tipo_fat != 18).Sum(x => x.pedf_vol_tot);
                    // The order count covers all of _pedf, with no type exclusion, so it can
                    // differ from the set behind the sums.
                    int iQtd = _pedf.Count();

                    sHtml += "<table class='table'>";
                    sHtml += "<tbody>";
                    sHtml += "  <tr>";
                    sHtml += "   <td class='fs-14'>Pedidos<br/>" + iQtd + "</td>";
                    sHtml += "   <td class='fs-14 center'>Desconto<br/>R$ " + dTotDescPed.ToString("#0.00") + "</td>";
                    // The freight cell is fixed text and takes no value from the data.
                    sHtml += "   <td class='fs-14 center'>Frete<br/>R$ 0.00</td>";
                    sHtml += "   <td class='fs-14 bold blue-text right'>VOLUMES<br/>" + dTotVolPed.ToString("#0.00") + " </td>";
                    sHtml += "   <td class='fs-14 bold blue-text right'>TOTAL<br/>R$ " + dTotal.ToString("###,###,###,##0.00") + " </td>";
                    sHtml += "  </tr>";
                    sHtml += "</tbody>";
                    sHtml += "</table>";
                }

                // Final
                sHtml += "</body>";
                sHtml += "</html";

                // The finished markup is handed to a new WebBrowser page with the report title and
                // "H". Because the call is awaited inside the using block, the database connection
                // stays open until navigation returns.
                await Funcoes.NavigateTo(new WebBrowser("RELÁTÓRIO DIÁRIO DE VENDAS", sHtml, "H"));
            }
        }
        catch (Exception ex)
        {
            // Only the exception message is shown, under the "ATENÇÃO" caption, and nothing is
            // rethrown.
            await Funcoes.Mensagem(ex.Message, "ATENÇÃO");
        }
    }

}
