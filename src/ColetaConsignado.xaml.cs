/*
 * A page for collecting consigned stock for the current client. Consultar loads the client's
 * positive balance rows into lstESTQ through ConsultaConsignado. Each scanned code that matches a
 * row's PRODUTO_LOTE goes to AdicionaLista, which looks up the description with GetProd, appends
 * an item to lstProd and shows a label in slColeta. FinalizarColeta can e-mail lstProd as HTML
 * lines, and after a successful send it clears everything and closes the page. Scans match nothing
 * until Consultar has filled lstESTQ.
 */
namespace ZenroRix;

using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ColetaConsignado : ContentPage
{
    /// <summary>
    /// Shared by ConsultaConsignado and GetProd; each clears it before appending its own query
    /// text.
    /// </summary>
    StringBuilder sbSQL = new StringBuilder();
    /// <summary>
    /// Items collected on this page; its Count gives the next Id, and FinalizarColeta sends and
    /// then clears it.
    /// </summary>
    List<ProdutoConsignado> lstProd = new List<ProdutoConsignado>();
    /// <summary>
    /// Balance rows that scans are matched against; it is empty until Consultar has run.
    /// </summary>
    List<EstoqueConsignado> lstESTQ = new List<EstoqueConsignado>();

    TenantService _tenant = Funcoes.GetAmbiente();
    DataService _db = new DataService();

    public ColetaConsignado()
	{
		InitializeComponent();

        try
        {
            Title = "Coleta de Consignado";
            // If reading the client throws, the exception is swallowed and the page still opens
            // with the label left as it was.
            Cliente.Text = Funcoes.Get_Str(App.CLI.cli_fantasia);
        }
        catch (Exception)
        {
        }
    }

    async void Consultar(object sender, EventArgs e)
    {
        try
        {
            pbLoading.IsRunning = true;

            // Passing "" as the product adds no product filter, so every product with a balance
            // for the client is loaded; the result replaces the previous list.
            lstESTQ = await ConsultaConsignado(App.CLI.cli_id_org, "");

            // The collection area is shown only when at least one balance row came back.
            slCOL.IsVisible = lstESTQ.Count > 0;
            pbLoading.IsRunning = false;
        }
        catch (Exception)
        {
            // On failure lstESTQ keeps its previous contents, because the assignment never
            // happened.
            pbLoading.IsRunning = false;
        }
    }

    private static string SqlTexto(string _valor)
    {
        // Doubles single quotes so the value stays inside the quoted SQL literal, and turns null
        // into "". For example O'B becomes O''B.
        return (_valor ?? "").Replace("'", "''");
    }

    /// <summary>
    /// Nets outgoing rows (the D2 branch, positive quantities) against returning rows (the D1
    /// branch, negated) per filial, client, store, product and lot. With 5 out and 2 back for one
    /// lot SALDO is 3; with 2 out and 2 back the sum is 0 and HAVING drops the row. Rows flagged
    /// with '*' in D_E_L_E_T_ are excluded on both tables.
    /// </summary>
    private async Task<List<EstoqueConsignado>> ConsultaConsignado(string _cliente, string _produto)
    {
        List<EstoqueConsignado> ret = new List<EstoqueConsignado>();

        try
        {
            sbSQL.Clear();
            sbSQL.AppendLine("SELECT");
            sbSQL.AppendLine("     FILIAL");
            sbSQL.AppendLine("    ,CLIENTE");
            sbSQL.AppendLine("    ,LOJA");
            sbSQL.AppendLine("    ,RTRIM(PRODUTO) As PRODUTO");
            sbSQL.AppendLine("    ,RTRIM(LOTE)    As LOTE");
            sbSQL.AppendLine("    ,SUM(QTDE) As SALDO");
            sbSQL.AppendLine("FROM (");
            sbSQL.AppendLine("    SELECT");
            sbSQL.AppendLine("         D2_FILIAL     As FILIAL");
            sbSQL.AppendLine("        ,D2_CLIENTE    As CLIENTE");
            sbSQL.AppendLine("        ,D2_LOJA       As LOJA");
            sbSQL.AppendLine("        ,D2_COD        As PRODUTO");
            sbSQL.AppendLine("        ,D2_LOTECTL    As LOTE");
            sbSQL.AppendLine("        ,D2_QUANT      As QTDE");
            sbSQL.AppendLine("    FROM ");
            sbSQL.AppendLine("         SD2060 D2");
            sbSQL.AppendLine("    Inner JOIN  SF4060 F4 On F4_FILIAL  = D2_FILIAL ");
            sbSQL.AppendLine("                         And F4_CODIGO  = D2_TES ");
            sbSQL.AppendLine("                         And F4_PODER3  = 'R' ");
            sbSQL.AppendLine("                         And F4_ESTOQUE = 'S'");
            sbSQL.AppendLine("                         And F4.D_E_L_E_T_ <> '*'");
            sbSQL.AppendLine("    WHERE ");
            sbSQL.AppendLine("        D2.D_E_L_E_T_ <> '*'");
            // The client code is compared with client and store concatenated, so the caller must
            // pass both together, as cli_id_org is passed.
            sbSQL.AppendLine($"    And D2_CLIENTE || D2_LOJA = '{SqlTexto(_cliente)}'");
            // An empty product skips this filter and returns all products.
            if (!Funcoes.Vazio(_produto))
            {
                sbSQL.AppendLine($"    And D2_COD                = '{SqlTexto(_produto)}'");
            }
            sbSQL.AppendLine("    And D2_DTVALID IS NOT NULL");
            sbSQL.AppendLine("    ");
            sbSQL.AppendLine("    UNION ALL ");
            sbSQL.AppendLine("    ");
            sbSQL.AppendLine("    SELECT ");
            sbSQL.AppendLine("         D1_FILIAL          AS FILIAL");
            sbSQL.AppendLine("        ,D1_FORNECE         AS CLIENTE");
            sbSQL.AppendLine("        ,D1_LOJA            AS LOJA");
            sbSQL.AppendLine("        ,D1_COD             AS PRODUTO");
            sbSQL.AppendLine("        ,D1_LOTECTL         AS LOTE");
            // Negated so that SUM subtracts these quantities from the outgoing ones.
            sbSQL.AppendLine("        ,(D1_QUANT * -1)    AS QTDE");
            sbSQL.AppendLine("    FROM ");
            sbSQL.AppendLine("        SD1060 D1");
            sbSQL.AppendLine("    Inner JOIN  SF4060 F4 On F4_FILIAL = D1_FILIAL ");
            sbSQL.AppendLine("                         And F4_CODIGO = D1_TES ");
            sbSQL.AppendLine("                         And F4_PODER3 = 'D' ");
            sbSQL.AppendLine("                         And F4_ESTOQUE = 'S'");
            sbSQL.AppendLine("                         And F4.D_E_L_E_T_ <> '*'");
            sbSQL.AppendLine("    WHERE ");
            sbSQL.AppendLine("        D1.D_E_L_E_T_ <> '*'");
            sbSQL.AppendLine($"    And D1_FORNECE || D1_LOJA  = '{SqlTexto(_cliente)}'");
            if (!Funcoes.Vazio(_produto))
            {
                sbSQL.AppendLine($"    And D1_COD       = '{SqlTexto(_produto)}'");
            }
            sbSQL.AppendLine("    And D1_DTVALID IS NOT NULL");
            sbSQL.AppendLine(") EST");
            // Zero-quantity rows are dropped before grouping.
            sbSQL.AppendLine("WHERE EST.QTDE <> 0");
            sbSQL.AppendLine("GROUP BY");
            sbSQL.AppendLine("     FILIAL");
            sbSQL.AppendLine("    ,CLIENTE");
            sbSQL.AppendLine("    ,LOJA");
            sbSQL.AppendLine("    ,PRODUTO");
            sbSQL.AppendLine("    ,LOTE");
            // Only lots with a positive remaining balance are returned.
            sbSQL.AppendLine("HAVING SUM(QTDE) > 0");
            sbSQL.AppendLine("");

            DataTable dt = await _db.Query(1, sbSQL.ToString());
            ret = Utils.DatatableToList<EstoqueConsignado>(dt);
            dt.Dispose();
        }
        catch (Exception)
        {
            // Rethrown so that Consultar's catch stops the spinner.
            throw;
        }

        return ret;
    }

    private async void edScan_TextChanged(object sender, TextChangedEventArgs e)
    {
        try
        {
            string _text = edScan.Text;

            // Shorter text is ignored. When the code is typed one keystroke at a time, the match
            // happens the first time the whole text equals PRODUTO_LOTE.
            if (_text.Length >= 12)
            {
                // Exact comparison with PRODUTO_LOTE; the scanned text is not trimmed.
                List<EstoqueConsignado> lstX = lstESTQ.Where(x => x.PRODUTO_LOTE == _text).ToList();

                if (lstX.Any())
                {
                    // Only the first match is used, so one scan adds exactly one item.
                    string _PROD = lstX.FirstOrDefault().PRODUTO.Trim();
                    string _LOTE = lstX.FirstOrDefault().LOTE.Trim();

                    AdicionaLista(_PROD, _LOTE);

                    // Clearing fires TextChanged again with empty text, which falls below the
                    // length check and does nothing.
                    edScan.Text = "";

                    await edScan.HideSoftInputAsync(CancellationToken.None);
                }
            }
        }
        catch (Exception)
        {
            
        }
    }

    private async Task<string> GetProd(string _prod)
    {
        // Stays "" when no row is found or the query fails; AdicionaLista treats "" as not found.
        string ret = "";

        try
        {
            sbSQL.Clear();
            // The company id is inserted without quotes and the product code inside quotes.
            sbSQL.AppendLine($"SELECT PROD_DESCR FROM PRODUTO WHERE PROD_EMP_ID = {App.EMP.emp_id} And PROD_ID_ORG = '{SqlTexto(_prod)}'");

            DataTable dt = await _db.Query(sbSQL.ToString());

            // If several rows come back, the last description wins.
            foreach (DataRow row in dt.Rows)
            {
                ret = Funcoes.Get_Str(row["PROD_DESCR"]);
            }
            dt.Dispose();
        }
        catch (Exception)
        {
        }

        return ret;
    }

    private async void AdicionaLista(string _prod, string _lote)
    {
        try
        {
            // Ids run 1, 2, 3 as items are appended and start again at 1 after FinalizarColeta
            // clears the list.
            int _id = lstProd.Count();
            _id += 1;

            // Preset to the not-found text, which is replaced only when a description is found.
            lbPROD.Text = "NÃO LOCALIZADO BASE BRILERA";
            lbPROD.TextColor = Color.Parse("Red");

            string _descr = await GetProd(_prod);

            if (!Funcoes.Vazio(_descr))
            {
                lbPROD.Text = "";

                // The query already right-trims PRODUTO and LOTE, so they compare equal to the
                // trimmed values passed in. Scanning the same code twice adds two items of QTDE 1
                // each; it does not raise a quantity.
                List<EstoqueConsignado> lstX = lstESTQ.Where(x => x.PRODUTO == _prod && x.LOTE == _lote).AsQueryable().ToList();

                if (lstX.Count > 0)
                {
                    lstProd.Add(new ProdutoConsignado()
                    {
                        Id = _id,
                        CLIENTE = App.CLI.cli_id_org,
                        PRODUTO = _prod,
                        DESCRICAO = _descr,
                        LOTE = _lote,
                        QTDE = 1
                    });

                    slColeta.Children.Add(new Label()
                    {
                        Text = _prod + _lote + "\n" + _descr,
                        HorizontalTextAlignment = TextAlignment.Center
                    });

                    slColeta.Children.Add(new BoxView
                    {
                        HeightRequest = 1
                    });

                    lbPROD.Text = "PRODUTO OK";
                    lbPROD.TextColor = Color.Parse("Blue");
                }
                else
                {
                    // The item is recorded even without a matching balance row, marked with
                    // DESCRICAO "NAO LOCALIZADO".
                    lstProd.Add(new ProdutoConsignado()
                    {
                        Id = _id,
                        CLIENTE = App.CLI.cli_id_org,
                        PRODUTO = _prod,
                        DESCRICAO = "NAO LOCALIZADO",
                        LOTE = _lote,
                        QTDE = 1
                    });

                    slColeta.Children.Add(new Label()
                    {
                        Text = _prod + _lote + "\n" + _descr,
                        HorizontalTextAlignment = TextAlignment.Center
                    });

                    slColeta.Children.Add(new BoxView
                    {
                        HeightRequest = 1
                    });

                    // The label is updated only after the user dismisses the message.
                    await Funcoes.Mensagem("PRODUTO NÃO LOCALIZADO", "ATENÇÃO");

                    lbPROD.Text += "PRODUTO NÃO LOCALIZADO";
                    lbPROD.TextColor = Color.Parse("Red");
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Clears only the scan field and puts focus back on it; collected items are kept.
    /// </summary>
    void LimparColeta(object sender, EventArgs e)
    {
        try
        {
            edScan.Text = "";
            edScan.Focus();
        }
        catch (Exception)
        {
            throw;
        }
    }

    async void FinalizarColeta(object sender, EventArgs e)
    {
        try
        {
            // Of the three choices only "1-Email" sends anything.
            string method = await Funcoes.Action("Envio de Coleta", new string[] {"1-Email", "2-Api", "3-Mensagem" });

            if (method == "1-Email")
            {
                // The header carries the client id, the client name and the current date and time.
                string body = $"COLETA CONSIGNADO [{App.CLI.cli_id_org} - {App.CLI.cli_nome}-{DateTime.Now.ToString()}]";
                body += "<hr/>";
                body += "<p>SEQ;CLIENTE;PRODUTO;DESCRICAO;LOTE;QUANTIDADE</p>";
                body += "<hr/>";

                foreach (ProdutoConsignado item in lstProd)
                {
                    // One paragraph per item, with fields separated by semicolons in the order of
                    // the header.
                    body += $"<p>{item.Id};{item.CLIENTE};{item.PRODUTO};{item.DESCRICAO};{item.LOTE};{item.QTDE}</p>";
                }

                string result = await EmailService.SendEmail("coleta@empresa.example", "COLETA CONSIGNADO", body, "");
                await Funcoes.Mensagem(result, "ATENÇÃO");
                // Any other result returns here, keeping the list so the send can be tried again.
                if (result != "OK EMAIL ENVIADO COM SUCESSO")
                    return;
            }
            else
                return;

            // The list is cleared and the page closed only once the e-mail went out; the other
            // choices send nothing and keep the collection.
            lstProd.Clear();
            // Removes the labels and separators added by AdicionaLista so the screen matches the
            // emptied list.
            slColeta.Children.Clear();
            edScan.Text = "";
            await edScan.HideSoftInputAsync(CancellationToken.None);

            // Closes the page only after everything has been cleared.
            await Navigation.PopAsync();
        }
        catch (Exception)
        {
        }
    }
}
