
namespace ZenroRix.Tests;

/// <summary>Products (ConsProduto) and the catalogue (CatalogoProduto), from the Menu against the server stand-in.</summary>
[Collection("Servidor")]
public class CatalogueTests(ServerFixture server)
{
    /// <summary>
    /// Every run starts with the ServerFixture.Entrar commands, so each test's own commands begin
    /// from a logged-in Menu.
    /// </summary>
    string Run(string data, string[] prefs, params string[] cmds) => AppRun.Run(data, prefs, ServerFixture.Entrar.Concat(cmds).ToArray());
    string Run(string data, params string[] cmds) => Run(data, server.Prefs(), cmds);

    /// <summary>
    /// This is the server's product count for company 1. It is the length the unfiltered list is
    /// expected to show.
    /// </summary>
    int Produtos => Convert.ToInt32(server.Rows("SELECT COUNT(*) FROM PRODUTO WHERE prod_emp_id = 1")[0][0]);

    /// <summary>The stock of a product in the server's stock table for the seed seller's default branch of company 1.</summary>
    double Estoque(string prod) => Convert.ToDouble(server.Rows("SELECT e.est_saldo FROM ESTOQUE e JOIN FILIAL f ON f.fil_emp_id = e.est_emp_id AND f.fil_id_org = e.est_fil_id_org " +
        "JOIN USUARIO u ON f.fil_id = u.FIL_DEFAULT WHERE e.est_emp_id = 1 AND e.est_prod_id_org = $1 AND u.EMAIL = $2", prod, "vendedor@demo.example")[0][0]);

    /// <summary>
    /// Pooling is off so that each query's connection releases the app's SQLite file when it is
    /// done.
    /// </summary>
    static List<object[]> Local(string data, string sql, params object[] args) =>
        ServerFixture.Query("Data Source=" + Path.Combine(data, "zenrorix.db3") + ";Pooling=False", sql, args);

    [Fact]
    public void Produtos_TableLineAndSearch_ShowPrice_TapShowsReferences()
    {
        var outp = Run(server.Carregado(), "tap Produtos", "pick Tabela 2.TABELA ATACADO SP", "pick Linhas 2.MERCEARIA", "type Pesquisar arroz", "tap ARROZ TIPO 1 5KG");
        var screen = AppRun.Last(outp);
        Assert.Contains("(lstPROD): 1 items", screen);
        Assert.Contains("* ARROZ TIPO 1 5KG", screen);
        Assert.Contains("Preço\n 142,00", screen);
        Assert.Contains("\"Ref: P0003 NCM: 10063021 EAN: 7890000000035\" (lblDET)", screen);

        // Without a table: the weight, and every product of the line.
        screen = AppRun.Last(Run(server.Carregado(), "tap Produtos", "pick Linhas 2.MERCEARIA"));
        Assert.Contains("(lstPROD): 2 items", screen);
        Assert.Contains("Peso\n 30,300Kg", screen);
    }

    [Fact]
    public void Produtos_Sincronizar_LoadsProductsAndTheStockOfTheUsersBranch()
    {
        var data = server.Carregado();
        var estoque = Estoque("P0001");
        // This precondition makes the later equality meaningful. The local balance must differ
        // from the server's before syncing, otherwise a sync that skipped the stock would still
        // pass.
        Assert.NotEqual(estoque, Convert.ToDouble(Local(data, "SELECT prod_saldo FROM Produto WHERE prod_emp_id = 1 AND prod_id_org = $1", "P0001")[0][0]));

        var outp = Run(data, "tap Produtos", "tap Sincronizar", "wait 3", "show");
        Assert.DoesNotContain("ESTOQUE NÃO ATUALIZADO", outp);
        // The "#0" format matches the list, which shows the balance without decimals.
        Assert.Contains($"garrafa PET 2 litros | REFRI COLA 2L | Saldo\n {estoque:#0}", AppRun.Last(outp));
        Assert.Equal(estoque, Convert.ToDouble(Local(data, "SELECT prod_saldo FROM Produto WHERE prod_emp_id = 1 AND prod_id_org = $1", "P0001")[0][0]));
    }

    [Fact]
    public void Sincronizar_StockCallFails_WarnsAndKeepsProducts()
    {
        // This is a second, separate server with the ESTOQUE table dropped. The stock call fails
        // there while the product call still succeeds, and the shared collection server is left
        // intact.
        using var outro = new ServerFixture();
        outro.Rows("DROP TABLE ESTOQUE");
        var data = server.Carregado();
        var outp = Run(data, outro.Prefs(), "tap Produtos", "tap Sincronizar", "wait 3", "show");
        Assert.Contains("snackbar: *** ESTOQUE NÃO ATUALIZADO ***", outp);
        // The count comes from the other server. The list length proves its products were loaded
        // even though the stock update failed.
        Assert.Contains($"(lstPROD): {outro.Rows("SELECT COUNT(*) FROM PRODUTO WHERE prod_emp_id = 1")[0][0]} items", AppRun.Last(outp));
    }

    [Fact]
    public void Catalogo_Browse_ShowsImageBadge_SelectionOpensBasketTab()
    {
        var outp = Run(server.Carregado(), "tap Catálogo", "pick Linhas 3.LIMPEZA", "tap Detergente líquido");
        Assert.Contains("[avatar DN produto.png] | Detergente líquido neutro 500 ml", outp);
        var screen = AppRun.Last(outp);
        Assert.Contains("[CESTA]*", screen);
        Assert.Contains("\"DETERGENTE NEUTRO 500ML\" (lblSEL)", screen);
        Assert.Contains("\"Ref: P0005 NCM: 34022000 EAN: 7890000000059\" (lblDET)", screen);
        Assert.Contains("[Adicionar]", screen);
        Assert.Contains("[image produto.png] (imgSEL)", screen);
    }

    [Fact]
    public void Catalogo_Adicionar_AddsBoxFactorTimesPriceOnBothTabs()
    {
        var outp = Run(server.Carregado(), "tap Catálogo", "pick Tabela 1.TABELA VAREJO SP", "tap Água mineral", "tap Adicionar",
            "tap CATÁLOGO", "tap Refrigerante", "tap Adicionar", "tap CATÁLOGO", "show", "tap CHECK-OUT");
        // 12 x 18,00 + 6 x 48,00
        var parts = outp.Split("\n> ");
        // Output is split per command. [^2] is the catalogue tab after "show" and [^1] is the
        // check-out tab. Both must carry the same 216 + 288 total.
        Assert.Contains("\"R$ 504,00\" (lbST)", parts[^2]);
        Assert.Contains("\"R$ 504,00\" (lbTT)", parts[^1]);
    }

    [Fact]
    public void Catalogo_CheckOut_PickersAndSalvarOpensThePayment()
    {
        var outp = Run(server.Carregado(), "tap Catálogo", "tap CHECK-OUT", "pick dpForma BOLETO BANCARIO", "pick dpCvto 30 DIAS", "tap SALVAR");
        var screen = AppRun.Last(outp);
        var formas = screen.Split('\n').Single(l => l.Contains("(dpForma)"));
        Assert.Contains("= \"BOLETO BANCARIO\" (dpForma)", formas);
        // Every payment form of company 1 must be offered in the picker, not only the chosen one.
        foreach (var f in server.Rows("SELECT fpg_descr FROM FORMA_PGTO WHERE fpg_emp_id = 1")) Assert.Contains(":" + f[0], formas);
        Assert.Contains("= \"30 DIAS\" (dpCvto)", screen);
        Assert.Contains("would open https://recibo.infinitepay.io/00000000-0000-0000-0000-000000000000", outp);
    }

    [Fact]
    public void Catalogo_Sincronizar_LoadsProductsImagesAndStock()
    {
        var data = server.Carregado();
        var outp = Run(data, "tap Catálogo", "tap Sincronizar", "wait 5", "show");
        var screen = AppRun.Last(outp);
        Assert.DoesNotContain("ESTOQUE NÃO ATUALIZADO", outp);
        Assert.DoesNotContain("popup", screen);
        // A product with a server document shows its image URL. One without falls back to
        // produto.png.
        Assert.Contains("[avatar RC https://demo.brilera.example/gestor/arquivos/produtos/P0001.jpg] | Refrigerante", screen);
        Assert.Contains("[avatar AT produto.png] | Arroz", screen);
        var docs = server.Rows("SELECT COUNT(*) FROM DOC_ARQ WHERE DOC_LNK_TIPO = 'PRODUTO'")[0][0];
        // All of the server's product documents, and only those, end up in the local DocArq table.
        Assert.Equal(docs, Local(data, "SELECT COUNT(*) FROM DocArq")[0][0]);
        Assert.Equal(Estoque("P0001"), Convert.ToDouble(Local(data, "SELECT prod_saldo FROM Produto WHERE prod_emp_id = 1 AND prod_id_org = $1", "P0001")[0][0]));
    }

    [Fact]
    public void RegraTprc_ChoosesTheTablesOffered_RegraEstqHidesTheStock()
    {
        string Tabelas(string regra, string estq, string sqlCli = null)
        {
            var data = server.Carregado();
            // The rules are read from the local Parametro table, so they are changed before the
            // app starts.
            Local(data, "UPDATE Parametro SET sys_valor = $1 WHERE sys_emp_id = 1 AND sys_tabela = 'PMOB' AND sys_campo = 'REGRA_TPRC'", regra);
            Local(data, "UPDATE Parametro SET sys_valor = $1 WHERE sys_emp_id = 1 AND sys_tabela = 'PMOB' AND sys_campo = 'REGRA_ESTQ'", estq);
            if (sqlCli != null) Local(data, sqlCli);
            return AppRun.Last(Run(data, "tap Produtos"));
        }
        // "3": only the tables some customer uses.
        var s = Tabelas("3", "2", "UPDATE Cliente SET cli_tprc_id = 1");
        Assert.Contains("(dpTprc)  {1:0.Todos | 2:1.TABELA VAREJO SP}", s);
        Assert.Contains("Saldo\n 300", s);
        // "4": all tables of the company; REGRA_ESTQ "1" masks the balance.
        s = Tabelas("4", "1");
        var todas = server.Rows("SELECT tprc_id, tprc_descr FROM TAB_PRECO WHERE tprc_emp_id = 1 ORDER BY tprc_id").Select((r, i) => $" | {i + 2}:{r[0]}.{r[1]}");
        Assert.Contains("(dpTprc)  {1:0.Todos" + string.Concat(todas) + "}", s);
        Assert.Contains("Saldo\n***", s);
        Assert.DoesNotContain("Saldo\n 300", s);
        // Any other value: no table.
        Assert.Contains("(dpTprc)  {1:0.Todos}", Tabelas("", "2"));
    }

    [Fact]
    public void Catalogo_Search_ThreeLettersFilter_ClearingListsAllAgain()
    {
        // "de" has fewer than three letters and leaves the full list. "deter" filters it, and
        // clearing the field lists everything again.
        var outp = Run(server.Carregado(), "tap Catálogo", "type edFIND de", "type edFIND deter", "type edFIND");
        var parts = outp.Split("\n> ");
        Assert.Contains($"(lstPROD): {Produtos} items", parts[^3]);
        Assert.Contains("(lstPROD): 1 items", parts[^2]);
        Assert.Contains("Detergente", parts[^2]);
        Assert.Contains($"(lstPROD): {Produtos} items", parts[^1]);
    }

    [Fact]
    public void Catalogo_Sincronizar_ProductCallFails_KeepsProducts()
    {
        using var outro = new ServerFixture();
        outro.Rows("DROP TABLE PRODUTO");
        var data = server.Carregado();
        // Taken before the failing sync, so that a product call that fails is shown to leave the
        // local products untouched.
        var antes = Local(data, "SELECT COUNT(*) FROM Produto")[0][0];
        Run(data, outro.Prefs(), "tap Catálogo", "tap Sincronizar");
        Assert.Equal(antes, Local(data, "SELECT COUNT(*) FROM Produto")[0][0]);
    }
}
