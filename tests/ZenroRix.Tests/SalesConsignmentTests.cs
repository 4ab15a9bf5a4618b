/*
 * Drives the sales history, invoice detail and consignment collection screens. It checks the
 * printed screens, server tables and the mail delivered to the SMTP directory. Historico and
 * Coleta are fixed command prefixes that already include the login. Tela cuts out the screen after
 * one exact command, and Nfs reads the invoice numbers in the order a screen lists them.
 */
using System.Text.RegularExpressions;

namespace ZenroRix.Tests;

/// <summary>Sales history (ConsMovVda), invoice detail (DetMovVda) and consignment collection
/// (ColetaConsignado), run from the app's start in the host against the server stand-in.</summary>
[Collection("Servidor")]
public class SalesConsignmentTests(ServerFixture server)
{
    static readonly string[] Historico = ServerFixture.Entrar.Concat(new[] {
        "tap Clientes", "type edCNPJ MERCADO", "tap MERCADO BOA VISTA LTDA", "tap Histórico de Vendas" }).ToArray();

    /// <summary>
    /// Opening a customer and backing twice to the menu comes before the collection's stock query.
    /// </summary>
    static readonly string[] Coleta = ServerFixture.Entrar.Concat(new[] {
        "tap Clientes", "type edCNPJ MERCADO", "tap MERCADO BOA VISTA LTDA", "back", "back",
        "tap Coleta Consignado", "tap CONSULTAR ESTOQUE" }).ToArray();

    /// <summary>
    /// Unlike the other files' Run, this one adds no login, because both prefixes already contain
    /// it.
    /// </summary>
    string Run(string data, params string[] cmds) => AppRun.Run(data, server.Prefs(), cmds);

    /// <summary>The screen printed after the (first) command cmd.</summary>
    static string Tela(string outp, string cmd) => outp.Split("\n> " + cmd + "\n")[1].Split("\n> ")[0];

    /// <summary>
    /// Captures the digits between "| NF " and " |", so "| NF 123 |" yields "123".
    /// </summary>
    static string[] Nfs(string screen) => Regex.Matches(screen, @"\| NF (\d+) \|").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>The HTML bodies of the messages that reached the SMTP server.</summary>
    string[] Mensagens()
    {
        // Delivered messages sit in the "new" subfolder. When that folder does not exist, the
        // result is an empty array rather than an exception.
        var dir = Path.Combine(server.Mail, "new");
        return Directory.Exists(dir) ? Directory.GetFiles(dir).Select(f => MimeKit.MimeMessage.Load(f)).Select(m => m.Subject + "\n" + m.HtmlBody).ToArray() : [];
    }

    [Fact]
    public void SalesHistory_ListsTheCustomersInvoicesOneCardPerNf()
    {
        var screen = AppRun.Last(Run(server.Carregado(), Historico));
        Assert.Contains("(ConsMovVda)", screen);
        // Invoice 123's two lines fold into one card, so four invoices give four cards.
        Assert.Equal(new[] { "123", "124", "125", "126" }, Nfs(screen));
        // NF 123 has two lines (460 + 725, 10 + 5 units): one card with their sums.
        Assert.Matches(@"NF 123 \| Emissão \d\d/\d\d/\d{4} \| Vols 15\s+(.*\n){4}\s+""Valor R\$ 1\.185,00""", screen);
        // This is the sum over every card shown.
        Assert.Contains("\"R$ 2.195,00\" (lbTT)", screen);
    }

    [Fact]
    public void SalesHistory_Download_RefillsTheLocalSales()
    {
        var data = server.Carregado();
        // Emptying the phone's MovVda makes the screen before the download show no invoices.
        using (var db = new SQLite.SQLiteConnection(Path.Combine(data, "zenrorix.db3"))) db.Execute("DELETE FROM MovVda");
        var outp = Run(data, Historico.Concat(new[] { "show", "tap download.png", "answer SIM", "answer OK" }).ToArray());
        Assert.Empty(Nfs(Tela(outp, "show")));
        // The sync message must report exactly the server rows for company 1 and seller 10.
        var n = server.Rows("SELECT COUNT(*) FROM MOV_VDA WHERE mvda_pedf_emp_id = 1 AND mvda_vend_id = 10")[0][0];
        Assert.Contains($"{n} MOVIMENTOS SINCRONIZADOS !!!", outp);
        Assert.Equal(new[] { "123", "124", "125", "126" }, Nfs(AppRun.Last(outp)));
    }

    [Fact]
    public void SalesList_FiltersByTypeTopAndSearch()
    {
        var outp = Run(server.Carregado(), Historico.Concat(new[] {
            "pick dpSit 1.Vendas", "pick dpSit 3.Devoluções", "pick dpSit 0.Todos",
            "pick dpTop 1.Top 10 Maiores Vendas", "pick dpTop 2.Top 10 Menores Vendas", "pick dpTop 0.Todos",
            "type edFIND BOA", "type edFIND XYZ" }).ToArray());
        Assert.Equal(new[] { "123", "124" }, Nfs(Tela(outp, "pick dpSit 1.Vendas")));
        // Sales 123 and 124 total 2.149,00. The returns filter shows only 126, at 46,00.
        Assert.Contains("\"R$ 2.149,00\" (lbTT)", Tela(outp, "pick dpSit 1.Vendas"));
        Assert.Equal(new[] { "126" }, Nfs(Tela(outp, "pick dpSit 3.Devoluções")));
        Assert.Contains("\"R$ 46,00\" (lbTT)", Tela(outp, "pick dpSit 3.Devoluções"));
        // Largest first lists 123, 124, 126, 125, and smallest first is the exact reverse.
        Assert.Equal(new[] { "123", "124", "126", "125" }, Nfs(Tela(outp, "pick dpTop 1.Top 10 Maiores Vendas")));
        Assert.Equal(new[] { "125", "126", "124", "123" }, Nfs(Tela(outp, "pick dpTop 2.Top 10 Menores Vendas")));
        Assert.Equal(new[] { "123", "124", "125", "126" }, Nfs(Tela(outp, "type edFIND BOA")));
        Assert.Empty(Nfs(Tela(outp, "type edFIND XYZ")));
        Assert.Contains("\"R$ 0,00\" (lbTT)", Tela(outp, "type edFIND XYZ"));
    }

    [Fact]
    public void InvoiceDetail_ShowsTheLinesAndOpensDanfeXmlAndTracking()
    {
        var outp = Run(server.Carregado(), Historico.Concat(new[] { "tap NF 123", "show", "tap DANFE", "tap XML", "back", "tap RASTREAR" }).ToArray());
        var det = Tela(outp, "show");
        Assert.Contains("Detalhes NF 123 (DetMovVda)", det);
        // The discount is traced as (150 − 145) / 150 = 3,33 %, and 5 × 145 = 725.
        Assert.Contains("ARROZ TIPO 1 5KG | Qtde 5,000 | Preço R$ 145,00 | % Desc 3,33 | Total R$ 725,00", det);
        Assert.Contains("REFRIGERANTE COLA 2L | Qtde 10,000", det);
        Assert.Contains("\"15,000\" (lbVOL)", det);
        // 460 + 725 = 1.185, the same sum the history card shows.
        Assert.Contains("\"R$ 1.185,00\" (lbVLR)", det);
        const string chave = "chave=35250111111111000191550010000001231000001230&serie=1&nota=123";
        Assert.Contains($"[device] would open https://erp.portal.example/gestor/portal/DEMO/danfe.aspx?db=DEMO&emp=01&tk=1234&{chave}&tipo=link", outp);
        Assert.Contains("XML DA NFE 123 (WebBrowser)", outp);
        Assert.Contains($"{chave}&tipo=xml]", outp);
        // The tracking link ends with a six-digit random value, so the pattern matches any six
        // digits.
        Assert.Matches(@"Pedido 1 \(WebBrowser\)[^\n]*\n\s+\[web https://DEMO\.portal\.example/gestor/orc_vda_rastreio\.aspx\?db=DEMO&tk=1234&id=1&emp=01&rand=\d{6}\]", AppRun.Last(outp));
    }

    [Fact]
    public void InvoiceDetail_EmailXml_FailsWhenTheXmlCannotBeFetched()
    {
        // The 30-second wait gives the send attempt time to fail and show its alert.
        var outp = Run(server.Carregado(), Historico.Concat(new[] { "tap NF 124", "tap Email XML", "wait 30" }).ToArray());
        Assert.Contains("--- alert: ATENÇÃO ---\n  EMAIL NÃO ENVIADO ", AppRun.Last(outp));
        // No delivered message may carry invoice 124's key.
        Assert.DoesNotContain(Mensagens(), m => m.Contains("35250111111111000191550010000001241000001240"));
    }

    [Fact]
    public void Consignment_ScanClearAndFinish_EmailsTheCollectedLines()
    {
        var outp = Run(server.Carregado(), Coleta.Concat(new[] {
            "type edScan P0001L2025001", "type edScan P0099L2025099", "type edScan P0002L2025", "tap Limpar COLETA",
            "type edScan P0002L2025002", "tap FINALIZAR COLETA", "answer 2-Api", "tap FINALIZAR COLETA", "answer 1-Email", "answer OK" }).ToArray());
        Assert.Contains(@"""P0002L2025002\nAGUA MINERAL 500ML""", Tela(outp, "answer 2-Api")); // nothing sent: the collection stays
        Assert.Contains("\"PRODUTO OK\" (lbPROD)", Tela(outp, "type edScan P0001L2025001"));
        Assert.Contains(@"""P0001L2025001\nREFRIGERANTE COLA 2L""", Tela(outp, "type edScan P0001L2025001"));
        // An unknown code is reported but not added to the list.
        Assert.Contains("\"NÃO LOCALIZADO BASE BRILERA\" (lbPROD)", Tela(outp, "type edScan P0099L2025099"));
        Assert.DoesNotContain(@"P0099L2025099\n", Tela(outp, "type edScan P0099L2025099"));
        Assert.Contains("#2 entry \"P0002L2025\"", Tela(outp, "type edScan P0002L2025"));
        Assert.Contains("#2 entry \"\" (código + lote) (edScan)", Tela(outp, "tap Limpar COLETA"));
        Assert.Contains("OK EMAIL ENVIADO COM SUCESSO", outp);
        Assert.Contains("(Menu) stack 3", AppRun.Last(outp));
        var mail = Assert.Single(Mensagens(), m => m.StartsWith("COLETA CONSIGNADO\n"));
        // The mail holds one line per collected item, numbered in scan order.
        Assert.Contains("<p>1;00000101;P0001;REFRIGERANTE COLA 2L;L2025001;1</p><p>2;00000101;P0002;AGUA MINERAL 500ML;L2025002;1</p>", mail);
        Assert.DoesNotContain("P0099", mail);
    }

    [Fact]
    public void Consignment_ScanAddsOnlyExactCodesWithABalance()
    {
        // The consignment query lists P0004/L2025004 (sent on consignment), not P0003/L2025013 (sold,
        // not sent on consignment) nor P0003/L2025003 (sent on a deleted line).
        var outp = Run(server.Carregado(), Coleta.Concat(new[] {
            "type edScan P0004L2025004", "type edScan P0003L2025013", "type edScan P0003L2025003", "type edScan P0001L202500" }).ToArray());
        Assert.Contains(@"""P0004L2025004\nFEIJAO CARIOCA 1KG""", Tela(outp, "type edScan P0004L2025004"));
        // No match: the code stays in the entry and nothing is added.
        foreach (var code in new[] { "P0003L2025013", "P0003L2025003", "P0001L202500" })
            Assert.Contains($"#2 entry \"{code}\"", Tela(outp, "type edScan " + code));
        // Only the consignment line is in the list, because each non-matching code was left in the
        // entry.
        Assert.Single(Regex.Matches(AppRun.Last(outp), @"""P\d{4}L\d{7}\\n"));
    }

    [Fact]
    public void Consignment_FullyReturnedLotIsNotCollected()
    {
        // A second server gets an extra SD1060 row entering 4 units of P0004/L2025004. This leaves
        // that lot with no balance, while the shared server's data stays unchanged. The using
        // statement disposes it at the end.
        using var outro = new ServerFixture();
        outro.Rows("INSERT INTO SD1060 (D1_FILIAL,D1_DOC,D1_SERIE,D1_FORNECE,D1_LOJA,D1_COD,D1_LOTECTL,D1_DTVALID,D1_QUANT,D1_TES,D1_EMISSAO,D_E_L_E_T_,R_E_C_N_O_) " +
            "VALUES ('01','000051','1','000001','01','P0004','L2025004','20271231',4,'001','20250101',' ',2)");
        // The phone data still comes from the shared server, but the preferences point at the
        // second one.
        var outp = AppRun.Run(server.Carregado(), outro.Prefs(), Coleta.Concat(new[] { "type edScan P0004L2025004", "type edScan P0005L2025005" }).ToArray());
        Assert.Contains("#2 entry \"P0004L2025004\"", Tela(outp, "type edScan P0004L2025004"));
        // Lot P0005/L2025005 is still collected, so only the fully returned lot is excluded.
        Assert.Contains(@"""P0005L2025005\n", Tela(outp, "type edScan P0005L2025005"));
    }
}
