using SQLite;

namespace ZenroRix.Tests;

/// <summary>Customers and prospects (issue 4).</summary>
[Collection("Servidor")]
public class CustomerTests(ServerFixture server)
{
    static readonly string[] Cli1 = { "tap Clientes", "type edCNPJ BOA VISTA", "tap MERCADO BOA VISTA LTDA" };
    static readonly string[] Cli4 = { "tap Clientes", "type edCNPJ JOSE", "tap JOSE DA SILVA" };

    string Run(string d, params string[] c) => AppRun.Run(d, server.Prefs(), ServerFixture.Entrar.Concat(c).ToArray());
    string Run(string d, string[] first, params string[] c) => Run(d, first.Concat(c).ToArray());
    static string After(string o, string cmd) => o.Split("\n> ").First(p => p.StartsWith(cmd + "\n"));
    static SQLiteConnection Db(string d) => new(Path.Combine(d, "zenrorix.db3"));
    static T Local<T>(string d, string sql) { using var db = Db(d); return db.ExecuteScalar<T>(sql); }
    object[] Row(string sql, params object[] a) => server.Rows(sql, a)[0];
    static void Has(string screen, params string[] s) { foreach (var x in s) Assert.Contains(x, screen); }

    [Fact]
    public void FindCustomer_Layout_Counters_Filters_Search_Download()
    {
        var o = Run(server.Carregado(), "tap Preferências", "pick dp04 02.Fantasia", "tap SALVAR PREFERÊNCIAS", "answer OK", "tap Clientes", "tap filter.png",
            "pick cboDIA 0.Todos", "pick cboDIA 5.QUINTA", "pick cboDIA 2.SEGUNDA", "pick cboDIA 0.Todos", "type edCNPJ 11.222.333", "pick cboVEND VENDEDOR PLANTAO", "tap download.png");
        Has(After(o, "pick cboDIA 0.Todos"), "(cvCLI): 5 items", "\"5\" (lbQtCli)", "\"1\" (lbQtAtd)", "\"20,00%\" (lbQtPcAtd)");
        Has(After(o, "pick cboDIA 5.QUINTA"), "(cvCLI): 3 items", "EMPORIO DO JOSE");
        Has(After(o, "pick cboDIA 2.SEGUNDA"), "(cvCLI): 2 items");
        Has(After(o, "type edCNPJ 11.222.333"), "(cvCLI): 1 items", "MERCADO BOA VISTA |");
        Has(After(o, "pick cboVEND VENDEDOR PLANTAO"), "(cvCLI): 0 items");
        Has(AppRun.Last(o), $"{Row("SELECT COUNT(*) FROM CLIENTE WHERE cli_emp_id=1 AND cli_vend_id=10")[0]} CLIENTES SINCRONIZADOS");
    }

    [Fact]
    public void OpenFlaggedCustomer_AsksFirst_ContactUpdateSaved()
    {
        var d = server.Carregado();
        var o = Run(d, "tap Clientes", "type edCNPJ SOL NASCENTE", "tap PADARIA SOL NASCENTE LTDA", "answer NÃO", "tap PADARIA SOL NASCENTE LTDA", "answer SIM",
            "type edCLI_CONTATO I4 CONTATO", "pick cli_dia_vis 6.Sexta", "pick dpFONE_CEL TeleFone Fixo", "type edCLI_FONE_CEL 1932322000", "tap ATUALIZAR CONTATO", "answer SIM");
        Has(After(o, "tap PADARIA SOL NASCENTE LTDA"), "CLIENTE NECESSITA DE ATUALIZAÇÃO CADASTRAL");
        Has(After(o, "answer NÃO"), "(ConsCliente)");
        Has(After(o, "type edCLI_FONE_CEL 1932322000"), "entry \"(19) 3232.2000\" (Informe TeleFone) (edCLI_FONE_CEL)");
        Has(AppRun.Last(o), "CONTATO DO CLIENTE ATUALIZADO");
        Assert.Equal(new object[] { "I4 CONTATO", 6L, "N", "(19) 3232.2000", "(19) 3232.2000", -22.899, -47.07 },
            Row("SELECT cli_contato, cli_dia_vis, cli_flg_cad, cli_fone_com, cli_fone_cel, cli_lat, cli_lng FROM CLIENTE WHERE cli_emp_id=$1 AND cli_id=$2", 1, 2));
        Assert.Equal("I4 CONTATO|N", Local<string>(d, "SELECT cli_contato||'|'||cli_flg_cad FROM Cliente WHERE cli_id=2"));
    }

    [Fact]
    public void AcaoCliente_HeaderFinances_ButtonsOpenTheirPages()
    {
        var pages = new[] { ("tap Visita Negativa", "(MotivoCliente)"), ("tap Histórico de Vendas", "(ConsMovVda)"), ("tap Histórico Financeiro", "(ConsCrec)"),
            ("tap Ordem de Serviço", "=== NOVA OS"), ("tap Anexos", "(FilePicker)"), ("tap Documentos", "(Foto)"),
            ("tap Pedido Especial", "=== NOVO PEDIDO") };
        var o = Run(server.Carregado(), Cli1, pages.SelectMany(p => new[] { p.Item1, "back", "answer OK", "answer OK" }).Append("tap Pedido de Corte").ToArray());
        Has(After(o, "tap MERCADO BOA VISTA LTDA"), "\"MERCADO BOA VISTA\"", "\"FISCAL LIBERADO\"",
            "\"R$ 15.000,00\"", "\"R$ 2.230,50\"", "\"R$ 1.250,50\"", "\"R$ 150,00\"", "(btNCOM)\n");
        foreach (var (tap, page) in pages) Has(After(o, tap), page);
        Has(AppRun.Last(o), "(ConsPedCorte)");
    }

    [Fact]
    public void AcaoCliente_ButtonRules()
    {
        var d = server.Carregado();
        using (var db = Db(d))
        {
            db.Execute("UPDATE AppMenu SET appm_ativo='N' WHERE appm_obj='btCONT'");
            db.Execute("UPDATE AppMenu SET appm_visivel='N' WHERE appm_obj='btGPS'");
            db.Execute("INSERT INTO Pedido (pedf_emp_id, pedf_cli_id, pedf_dta_emis) VALUES (1, 4, strftime('%d/%m/%Y', 'now', 'localtime'))");
            // a supervisor (EC level 2) whose company keeps him to his portfolio: customer 1 is of another seller
            db.Execute("UPDATE Usuario SET usr_nivel_ec = '2'");
            db.Execute("UPDATE Cliente SET cli_vend_id = 11 WHERE cli_id = 1");
            db.Execute("INSERT INTO Parametro (sys_emp_id, sys_tabela, sys_campo, sys_valor) VALUES (1, 'PMOB', 'REGRA_PEDF_SUP', 'N')");
        }
        var o = Run(d, Cli4, "back", "type edCNPJ ESTRELA", "tap COMERCIAL ESTRELA LTDA", "back", "type edCNPJ BOA VISTA", "tap MERCADO BOA VISTA LTDA");
        var jose = After(o, "tap JOSE DA SILVA");
        Has(jose, "(btPEDF)\n", "(btNCOM) (disabled)", "(btCONT) (disabled)");
        Assert.DoesNotContain("btGPS", jose);
        foreach (var b in "btPEDF btPEDF_Corte btPEDF_Esp btNCOM btHIST btFIN btOS".Split()) Has(After(o, "tap COMERCIAL ESTRELA LTDA"), $"({b}) (disabled)");
        Has(AppRun.Last(o), "(btPEDF) (disabled)", "(btOS) (disabled)", "AÇÕES BLOQUEADAS");
    }

    [Fact]
    public void GpsPosition_ReachesLocalCustomerAndServer()
    {
        var d = server.Carregado();
        File.WriteAllText(Path.Combine(d, "gps.txt"), "-21.4321;-48.8765");
        Run(d, Cli4, "tap Geolocalização", "answer SIM", "wait 2");
        Assert.Equal(new object[] { -21.4321, -48.8765 }, Row("SELECT cli_lat, cli_lng FROM CLIENTE WHERE cli_emp_id=1 AND cli_id=4"));
        Assert.Equal(-48.8765, Local<double>(d, "SELECT cli_lng FROM Cliente WHERE cli_id=4"));
    }

    [Fact]
    public void FailedVisit_NoReasonRefused_ReasonStored()
    {
        var d = server.Carregado();
        var o = Run(d, Cli1, "tap Visita Negativa", "pick dpMOTV <none>", "tap CONFIRMAR", "pick dpMOTV CLIENTE FECHADO", "tap CONFIRMAR");
        Has(After(o, "pick dpMOTV CLIENTE FECHADO"), "(MotivoCliente)");
        Assert.Equal("1MOTVNC2CLIENTE FECHADO", Local<string>(d, "SELECT group_concat(clio_tipo||clio_nr_doc||clio_motv_id||clio_descr) FROM ClienteOco"));
        Assert.Equal("S2", Local<string>(d, "SELECT cli_flg_nc||cli_motv_id FROM Cliente WHERE cli_id=1"));
    }

    [Fact]
    public void Receivables_TotalsOverdueFilterDownload()
    {
        var o = Run(server.Carregado(), Cli1, "tap Histórico Financeiro", "tap filter.png", "pick dpSit 1.Atrasados", "tap download.png", "answer SIM");
        Has(After(o, "tap Histórico Financeiro"), "(cvCREC): 3 items", "\"R$ 2.230,50\" (lbTT_TIT)", "\"R$ 1.250,50\" (lbTT_PEND)", "\"R$ 150,00\" (lbTT_CRED)");
        Has(After(o, "pick dpSit 1.Atrasados"), "(cvCREC): 1 items", "Título 000123");
        Assert.Contains($"{Row("SELECT COUNT(*) FROM CREC WHERE crec_emp_id=1 AND crec_vend_id=10")[0]} TÍTULOS SINCRONIZADOS", o);
    }

    [Fact]
    public void Prospects_Search_Download_Actions_Update()
    {
        var d = server.Carregado();
        var o = Run(d, "tap Prospecção", "tap filter.png", "type edFIND TOURO", "tap download.png", "answer SIM", "answer OK",
            "tap CASA DE CARNES TOURO LTDA", "tap Editar", "type cli_contato I4 RICARDO", "tap SALVAR", "answer OK");
        Has(After(o, "type edFIND TOURO"), "(lstCLI): 1 rows");
        Assert.Contains($"{Row("SELECT COUNT(*) FROM CLIENTE_VIS WHERE cli_emp_id=1 AND cli_vend_id=10")[0]} CLIENTES SINCRONIZADOS !!!", o);
        var acao = After(o, "tap CASA DE CARNES TOURO LTDA");
        Has(acao, "(AcaoClienteVis)", "(btPEDC) (disabled)", "[CONTRATO SOCIAL]");
        Assert.DoesNotContain("btCHECK", acao);
        Assert.Equal("I4 RICARDO", Row("SELECT cli_contato FROM CLIENTE_VIS WHERE cli_guid='PRSP0001'")[0]);
        Assert.Equal(1, Local<int>(d, "SELECT COUNT(*) FROM ClienteVis WHERE cli_guid='PRSP0001' AND cli_contato='I4 RICARDO'"));
    }

    [Fact]
    public void Prospects_VisitFilters_DayAndNotVisited()
    {
        var d = server.Carregado();
        using (var db = Db(d)) db.Execute("INSERT INTO ClienteJornada (clij_cli_emp_id, clij_cli_id, clij_tipo, clij_data) VALUES (1, 'PRSP0001', 'S', ?)", DateTime.Now.ToString("dd/MM/yyyy"));
        var o = Run(d, "tap Prospecção", "tap filter.png", "pick dpSit 1.Visitas do Dia", "pick dpSit 3.Não Visitados Mês");
        Has(After(o, "pick dpSit 1.Visitas do Dia"), "(lstCLI): 1 rows", "CASA DE CARNES TOURO LTDA");
        Has(After(o, "pick dpSit 3.Não Visitados Mês"), "(lstCLI): 1 rows", "ANTONIO FERREIRA");
    }

    [Fact]
    public void NewProspect_InvalidCnpjRefused_LookupInsertSend()
    {
        var d = server.Carregado();
        var o = Run(d, "tap Prospecção", "tap add.png", "type cli_cnpj 11222333000182", "answer OK", "type cli_nome I4 TESTE", "type cli_email i4@t.example",
            "type cli_fone_com 1932321111", "tap SALVAR", "answer OK", "type cli_cnpj 12345678000195", "answer OK", "tap SALVAR", "answer OK");
        Has(After(o, "tap SALVAR"), "Informe CNPJ Válido");
        var guid = Local<string>(d, "SELECT group_concat(cli_guid) FROM ClienteVis WHERE cli_cnpj='12.345.678/0001-95' AND cli_flg_send='S'");
        Assert.Equal(new object[] { "MERCADINHO PRIMAVERA LTDA", "244123456789", 2L }, Row("SELECT cli_nome, cli_ie, cli_tipo FROM CLIENTE_VIS WHERE cli_guid=$1", guid));
    }

    [Fact]
    public void SendProspect_SavedWhileServerDown_SentFromList()
    {
        var d = server.Carregado();
        const string q = "SELECT cli_id||'|'||cli_guid||'|'||cli_flg_send FROM ClienteVis WHERE cli_nome='I4 OFFLINE'";
        AppRun.Run(d, new[] { "ZenroRix:UrlBase=http://127.0.0.1:" + AppRun.FreePort() }, ServerFixture.Entrar.Concat(new[] { "tap Prospecção", "tap add.png",
            "tap cli_tipo", "type cli_cpf 52998224725", "type cli_nome I4 OFFLINE", "type cli_email o@i4.example", "type cli_fone_com 1933334444", "tap SALVAR", "wait 3" }).ToArray());
        Assert.Matches(@"^0\|\w+\|N$", Local<string>(d, q));
        Has(After(Run(d, "tap Prospecção", "tap upload.png", "answer OK"), "tap upload.png"), "CADASTRADO");
        var r = Row("SELECT cli_id, cli_guid FROM CLIENTE_VIS WHERE cli_nome='I4 OFFLINE' AND cli_cpf='529.982.247-25'");
        Assert.Equal($"{r[0]}|{r[1]}|S", Local<string>(d, q));
    }

    [Fact]
    public void UpdateCustomer_FromAcaoCliente_StoredAndSent()
    {
        var d = server.Carregado();
        Run(d, Cli4, "tap Atualizar Cliente", "type cli_contato I4 JOSE", "tap SALVAR", "answer OK");
        var guid = Local<string>(d, "SELECT group_concat(cli_guid) FROM ClienteVis WHERE cli_nome='JOSE DA SILVA' AND cli_flg_send='S'");
        Assert.Equal(new object[] { "123.456.789-09", "I4 JOSE", 1L }, Row("SELECT cli_cpf, cli_contato, cli_tipo FROM CLIENTE_VIS WHERE cli_guid=$1", guid));
    }
}
