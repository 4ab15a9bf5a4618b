/*
 * Drives the app's service-order screens end to end against the shared ServerFixture. Each test
 * gets its own data folder, copied from a phone that has loaded its data and downloaded the
 * orders, and runs a scripted command list through AppRun.Run; Run always puts the Entrar login
 * steps first. The tests then check the printed screens through After and AppRun.Last, the phone's
 * zenrorix.db3 through Local, and the server's database through server.Rows. Because every test
 * works on a copy, changes on one phone never reach another test, while rows sent to the server
 * stay there for later tests.
 */
using SQLite;

namespace ZenroRix.Tests;

/// <summary>Service orders (ConsOrdemServ, EditarOrdemServ), run from the app's start.</summary>
[Collection("Servidor")]
public class ServiceOrderTests(ServerFixture server)
{
    /// <summary>
    /// Static so it outlives the per-test instances of the class; it is set only inside Baixado's
    /// lock, and only after the download succeeded.
    /// </summary>
    static string _baixado;
    /// <summary>
    /// Yesterday's date in the dd/MM/yyyy form that the date commands expect.
    /// </summary>
    static readonly string Ontem = DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy");
    /// <summary>
    /// Opens a new order for the customer found by typing MERCADO and lands on its Ordem de Serviço
    /// tab.
    /// </summary>
    static readonly string[] Nova = { "tap Ordens de Serviço", "tap NOVO", "type edCNPJ MERCADO", "tap MERCADO BOA VISTA", "tap Ordem de Serviço" };
    // The seed's order 2 is company 1's only order issued before today.
    static readonly string[] Os2 = { "tap Ordens de Serviço", "tap filter.png", "date edDTA_FIM " + Ontem };
    /// <summary>
    /// Save_Validations shows that an equipment can't be added before this payment form is picked.
    /// </summary>
    static readonly string[] Forma = { "tap Total", "pick os_fpg_id FATURA DE SERVICO" };
    /// <summary>
    /// Only opens the product search under this price table; callers add the found product with
    /// their own "tap Incluir".
    /// </summary>
    static readonly string[] Arroz = { "tap Produtos", "pick dpTprc TABELA ATACADO SP", "type edPROD_DESCR ARROZ" };

    /// <summary>
    /// Flattens the command groups in order after Entrar, so each run starts by logging in and
    /// opening company 1.
    /// </summary>
    string Run(string data, params string[][] c) => AppRun.Run(data, server.Prefs(), ServerFixture.Entrar.Concat(c.SelectMany(x => x)).ToArray());
    static string[] A(params string[] c) => c;
    /// <summary>
    /// Output parts are split at each "\n&gt; " prompt, so a part starts with its command and a
    /// newline; n counts exact matches from zero, e.g. After(o, "tap Incluir", 3) is the fourth
    /// Incluir. ElementAt throws, and so fails the test, when there are fewer matches.
    /// </summary>
    static string After(string o, string cmd, int n = 0) => o.Split("\n> ").Where(p => p.StartsWith(cmd + "\n")).ElementAt(n);
    /// <summary>
    /// Opens and disposes a connection on each call, so the file isn't held open while the next app
    /// run uses it.
    /// </summary>
    static T Local<T>(string data, string sql, params object[] a) { using var db = new SQLiteConnection(Path.Combine(data, "zenrorix.db3")); return db.ExecuteScalar<T>(sql, a); }

    /// <summary>A copy of a loaded phone that also downloaded the service orders (made once).</summary>
    string Baixado()
    {
        // Locks on the type because _baixado is static and shared by every instance.
        lock (typeof(ServiceOrderTests))
        {
            if (_baixado == null)
            {
                var d = server.Carregado();
                // If this assertion throws, _baixado stays null and the next call downloads again.
                Assert.Contains("SINCRONIZADAS", Run(d, A("tap Ordens de Serviço", "tap download.png", "answer SIM", "answer OK")));
                _baixado = d;
            }
            var copy = AppRun.NewData();
            foreach (var f in Directory.GetFiles(_baixado, "*", SearchOption.AllDirectories))
                File.Copy(f, Path.Combine(Directory.CreateDirectory(Path.GetDirectoryName(f)!.Replace(_baixado, copy)).FullName, Path.GetFileName(f)));
            return copy;
        }
    }

    [Fact]
    public void List_FiltersByCustomerUploadStateAndDates()
    {
        // Os2[..2] leaves out the end-date step. The search "ltda" finds order 2 (R$ 120,00); A
        // Enviar finds nothing, because downloaded orders are already sent; Enviadas lists it; a
        // start date of tomorrow then excludes it.
        var o = Run(Baixado(), Os2[..2], A("type edFIND ltda", "tap A Enviar", "tap Enviadas", "date edDTA_INI " + DateTime.Today.AddDays(1).ToString("dd/MM/yyyy")));
        Assert.Contains("\"R$ 120,00\" (lbTT)\n  list (lsOS): 1 rows\n    #10 · MERCADO BOA VISTA LTDA | Número 000002", After(o, "type edFIND ltda"));
        Assert.Contains("REGISTROS NÃO LOCALIZADOS", After(o, "tap A Enviar"));
        Assert.Contains("Número 000002", After(o, "tap Enviadas"));
        Assert.Contains("REGISTROS NÃO LOCALIZADOS", AppRun.Last(o));
    }

    [Fact]
    public void Download_ReplacesTheOrdersAndTheirTables()
    {
        var data = server.Carregado();
        // Both order tables must already exist on a phone that has only loaded its data.
        Assert.Equal(2, Local<int>(data, "SELECT COUNT(*) FROM sqlite_master WHERE name IN ('OrdemServT', 'OrdemServP')"));
        var o = Run(data, A("tap Ordens de Serviço", "tap download.png", "answer SIM", "answer OK"));
        Assert.Contains("SINCRONIZADAS !!!", o);
        Assert.Equal(3, Local<int>(data, "SELECT COUNT(*) FROM OrdemServT"));
        // After the download, order 2 is flagged sent and ended and carries equipment 3.
        Assert.Equal("S|S|3", Local<string>(data, "SELECT os_flg_send || '|' || os_flg_end || '|' || ose_eqpt_id FROM OrdemServ JOIN OrdemServE ON ose_os_id = os_id WHERE os_id = 2"));
    }

    [Fact]
    public void Download_WithTheServerDown_KeepsTheLocalOrders()
    {
        var data = Baixado();
        // A fresh free port where nothing listens, so every request of this run fails.
        var o = AppRun.Run(data, new[] { "ZenroRix:UrlBase=http://127.0.0.1:" + AppRun.FreePort() },
            ServerFixture.Entrar.Concat(A("tap Ordens de Serviço", "tap download.png", "answer SIM")).ToArray());
        Assert.Contains("ERRO DE CARGA DE OS", AppRun.Last(o)); // the first request that fails, the query of the types, stops the download
        Assert.DoesNotContain("Carregando Dados", AppRun.Last(o));
        // Order 2, from Baixado's earlier download, must still be on the phone.
        Assert.Equal(1, Local<int>(data, "SELECT COUNT(*) FROM OrdemServ WHERE os_id = 2"));
    }

    [Fact]
    public void NewOrder_ThroughTheCustomerList_SavesItsTabsAndTotal()
    {
        var data = Baixado();
        // One equipment with actions 9 and 13, two units of labour, three rice and one water,
        // adding up to R$ 682,50.
        var o = Run(data, Nova, A("pick os_tipo INSTALACAO", "type os_obs i9 nova"), Forma,
            A("tap Equipamentos", "type edEQPT_DESCR COMPRESSOR", "tap COMPRESSOR PARAFUSO 20HP", "tap Incluir", "tap Ações", "check 9", "check 13", "tap Confirmar",
              "tap Mão-Obra", "pick dpMaob TECNICO MECANICO", "type maob_qtde 2", "tap Incluir"), Arroz,
            A("type prod_qtde 3", "tap Incluir", "type edPROD_DESCR AGUA", "tap Incluir", "tap Total", "tap SALVAR OS", "answer OK"));
        Assert.Contains("AGUA MINERAL 500ML | Qt 1 | Un 16,50", After(o, "tap Incluir", 3));   // each product searched takes its own price
        // Index 1 is the second Total, since Forma taps Total first.
        Assert.Contains("\"R$ 682,50\" (os_vlr_tot)", After(o, "tap Total", 1));
        // CAST truncates the total, so 682,50 reads as 682.
        Assert.Equal("INSTALACAO|682|S|2", Local<string>(data, "SELECT os_tipo_descr || '|' || CAST(os_vlr_tot AS INT) || '|' || os_flg_end || '|' || "
            + "(SELECT COUNT(*) FROM OrdemServD WHERE osd_os_id = os_id) FROM OrdemServ WHERE os_obs = 'i9 nova'"));
    }

    [Fact]
    public void Edit_LeavingAsksToSave_ReopenShowsProducts()
    {
        var data = Baixado();
        // The rice (142,00) added to order 2 (120,00) gives 262,00. Leaving asks to save, and SIM
        // keeps the change; after reopening, the product is still listed, and removing it (check
        // 16) brings the total back to 120,00.
        var o = Run(data, Os2, A("tap Editar"), Arroz, A("tap Incluir", "tap Total", "back", "answer SIM",
            "tap Editar", "tap Produtos", "check 16", "tap Excluir", "tap Total", "tap SALVAR OS", "answer OK"));
        Assert.Contains("\"R$ 262,00\" (os_vlr_tot)", After(o, "tap Total"));
        Assert.Contains("ORDEM DE SERVIÇO NÃO SALVA AINDA", After(o, "back"));
        Assert.Contains("ARROZ TIPO 1 5KG | Qt 1 | Un 142,00 | Tot 142,00", After(o, "tap Produtos", 1));
        Assert.Contains("\"R$ 120,00\" (os_vlr_tot)", After(o, "tap Total", 1));
    }

    [Fact]
    public void Signature_OfASentOrder_IsSentToTheServer()
    {
        // Order 2 is already sent, so the signature goes without asking to save; the server files
        // it under hash '2', the order id as text.
        var o = Run(Baixado(), Os2, A("tap Editar", "tap Total", "tap OBTER ASSINATURA", "tap imgSIGN", "draw oSIGN", "tap Obter Assinatura", "tap ENVIAR", "answer SIM"));
        Assert.DoesNotContain("NÃO SALVA", o);
        Assert.Contains("1 Arquivos Enviados !!!", AppRun.Last(o));
        Assert.NotEmpty(server.Rows("SELECT 1 FROM ARQUIVO WHERE arq_origem = 'os' AND arq_descr = 'ASSINATURA OS' AND arq_hash = '2'"));
    }

    [Fact]
    public void Upload_SendsTheOrderWithItsRowsAndMarksItSent()
    {
        var data = Baixado();
        var o = Run(data, Nova, A("type os_obs i9 envio"), Forma, A("tap Equipamentos", "tap PAINEL ELETRICO CCM", "tap Incluir", "tap Ações", "check 11", "tap Confirmar",
            "tap Mão-Obra", "pick dpMaob AJUDANTE", "tap Incluir"), Arroz, A("tap Incluir", "tap Total", "tap SALVAR OS", "answer OK", "back", "back", "tap A Enviar", "tap Enviar"));
        Assert.Contains("1 ORDENS DE SERVIÇO ENVIADAS", AppRun.Last(o));
        // The token links the phone's row to the server's; os_os_id holds the id the server gave
        // it.
        var tk = Local<string>(data, "SELECT _token_org || '|' || os_os_id FROM OrdemServ WHERE os_obs = 'i9 envio' AND os_flg_send = 'S'").Split('|');
        var srv = server.Rows("SELECT os_id, os_vlr_tot FROM ORDEM_SERV WHERE _token_org = $1", tk[0]).Single();
        // SQLite hands back integers as long and reals as double, hence long.Parse and 202.0.
        Assert.Equal(new object[] { long.Parse(tk[1]), 202.0 }, srv);
        // Each letter names a child table and its lowercased column prefix, e.g. ORDEM_SERV_E with
        // ose_os_id; each must hold exactly one row.
        foreach (var t in "EDMP")
            Assert.Single(server.Rows($"SELECT 1 FROM ORDEM_SERV_{t} WHERE os{char.ToLower(t)}_os_id = $1", srv[0]));
    }

    [Fact]
    public void Close_TakesAStatusUploadsAndIsRefusedOnceClosed()
    {
        // Closing asks for confirmation and a status, then uploads; a second ENCERRAR is refused.
        var o = Run(Baixado(), Os2, A("tap ENCERRAR OS", "answer SIM", "answer CONCLUIDA", "answer OK", "tap ENCERRAR OS"));
        Assert.Contains("1 ORDENS DE SERVIÇO ENVIADAS", o);
        Assert.Contains("*** OS JÁ FOI ENCERRADA ***", AppRun.Last(o));
        Assert.Equal(new object[] { "E", 3L, "CONCLUIDA", 2L }, server.Rows("SELECT os_situacao, os_status, os_status_descr, os_usr_id_enc FROM ORDEM_SERV WHERE os_id = 2").Single());
    }

    [Fact]
    public void LevelOne_CannotChangeASentOrder()
    {
        // Calls AppRun.Run directly, without Entrar: the script logs out through home and logs in
        // as the technician.
        var o = AppRun.Run(Baixado(), server.Prefs(), new[] { "tap home", "answer SIM", "type edTenant demo", "type edUser tecnico@demo.example", "type edPass 1234", "tap LOGIN", "tap DEMO DISTRIBUIDORA" }
            .Concat(Os2).Append("tap Editar").Concat(Arroz).Concat(A("tap Incluir", "answer OK", "tap Total", "tap SALVAR OS", "answer OK", "answer OK", "tap CANCELAR EDIÇÃO", "answer SIM")).ToArray());
        Assert.DoesNotContain("ENCERRAR OS", After(o, "date edDTA_FIM " + Ontem));
        Assert.DoesNotContain("Mão-Obra", After(o, "tap Editar"));
        Assert.Contains("ALTERAÇÃO INVÁLIDA. ORDEM DE SERVIÇO JÁ", After(o, "tap Incluir"));
        Assert.Contains("ALTERAÇÃO INVÁLIDA. OS JÁ INTEGRADA", After(o, "tap SALVAR OS"));
        Assert.Contains("JÁ INTEGRADA. AÇÃO INVÁLIDA", AppRun.Last(o));
    }

    [Fact]
    public void Save_Validations_AndCancelDropsAZeroOrder()
    {
        var data = Baixado();
        string[] eqpt = { "tap Equipamentos", "tap PAINEL ELETRICO CCM", "tap Incluir" };
        // The same equipment steps run three times: first without a payment form, which is
        // reported before the past forecast date; then with a form, when the date is reported;
        // then with today's date, after which saving finds a zero total.
        var o = Run(data, Nova, A("date os_dta_prev " + Ontem), eqpt, A("answer OK"), Forma, eqpt, A("answer OK", "tap OS", "date os_dta_prev " + DateTime.Today.ToString("dd/MM/yyyy")), eqpt,
            A("tap Total", "tap SALVAR OS", "answer OK", "answer OK", "tap OBTER ASSINATURA", "answer OK", "tap CANCELAR EDIÇÃO", "answer SIM"));
        Assert.Contains("FORMAS DE PAGAMENTO INDISPONÍVEIS", After(o, "tap Incluir"));
        Assert.Contains("INFORME DATA DE PREVISÃO MAIOR", After(o, "tap Incluir", 1));
        Assert.Contains("ZERADO OU SEM ITENS", After(o, "tap SALVAR OS"));
        Assert.Contains("OS AINDA NÃO FOI ENVIADA !", After(o, "tap OBTER ASSINATURA"));
        Assert.Contains("(AcaoCliente)", AppRun.Last(o));
        // The sum is zero only if no unsent order and no OrdemServE row for equipment 2 remain
        // after the cancel.
        Assert.Equal(0, Local<int>(data, "SELECT (SELECT COUNT(*) FROM OrdemServ WHERE os_flg_send = 'N') + (SELECT COUNT(*) FROM OrdemServE WHERE ose_eqpt_id = 2)"));
    }

    [Fact]
    public void Upload_SkipsProductOnlyOrders_AndDownloadWarns()
    {
        var data = Baixado();
        // An order with products and no equipment is saved but not uploaded, and the next download
        // warns about it.
        var o = Run(data, Nova, A("type os_obs i9 produto"), Forma, Arroz, A("tap Incluir", "tap Total", "tap SALVAR OS", "answer OK", "back", "back",
            "tap A Enviar", "tap Enviar", "answer OK", "tap download.png"));
        Assert.Contains("0 ORDENS DE SERVIÇO ENVIADAS", After(o, "tap Enviar"));
        Assert.Contains("Existem 1 ordens de serviço pendentes de envio", AppRun.Last(o));
        var tk = Local<string>(data, "SELECT _token_org FROM OrdemServ WHERE os_obs = 'i9 produto'");
        Assert.Empty(server.Rows("SELECT 1 FROM ORDEM_SERV WHERE _token_org = $1", tk));
    }
}
