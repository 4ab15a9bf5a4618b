
/*
 * Drives the order editor through scripted screen commands on freshly loaded phone data, then
 * checks the printed output and the rows left in the phone's SQLite file, and for the cut order
 * also the server's tables. Each test calls Run, which loads the data, makes every customer due
 * for a visit today, applies an optional prep that edits parameters or rows, then logs in, opens a
 * customer and replays the commands. Local and the Par-based helpers read the _data path that Run
 * sets, so they only work inside a prep or after Run. The one test that skips Run sets _data
 * itself. InOrder checks that the expected fragments appear in sequence in one output.
 */
namespace ZenroRix.Tests;

/// <summary>The order editor (EditarPedido), from a customer's actions on the seller's loaded phone.</summary>
[Collection("Servidor")]
public class OrderEditorTests(ServerFixture server)
{
    void Frete() => Par("REGRA_FRETE");
    void Prazo() => Par("REGRA_PRAZO");
    /// <summary>
    /// Writes the value "2" into the named parameter row through Local. It therefore needs _data
    /// already set, which is why Frete, Prazo and Par are only called from a prep.
    /// </summary>
    void Par(string campo) => Local("UPDATE Parametro SET sys_valor=$1 WHERE sys_campo=$2", "2", campo);
    /// <summary>A sale of customer 1 issued today, already on the phone: one a new order could refer to.</summary>
    void Anterior() => Local("INSERT INTO Pedido (_token_org,pedf_emp_id,pedf_id,pedf_situacao,pedf_cli_emp_id,pedf_cli_id,pedf_dta_emis,pedf_opft_id,pedf_opft_tipo_fat) " +
        "VALUES ($1,$2,$2,$3,$2,$2,$4,$2,$2)", "ANTERIOR", 1, "P", DateTime.Now.ToString("dd/MM/yyyy"));
    /// <summary>
    /// These are single commands. Run accepts them mixed with string arrays such as Arroz.
    /// </summary>
    const string P = "tap Produtos", Inc = "tap INCLUIR", Ok = "answer OK", Refri = "tap REFRIGERANTE COLA 2L", Novo = "tap Novo Pedido";
    /// <summary>
    /// Arroz is an array, so Run splices its three commands in place: open the product list, tap
    /// rice, include it with the screen's defaults.
    /// </summary>
    static readonly string[] Arroz = { P, "tap ARROZ TIPO 1 5KG", Inc };
    /// <summary>
    /// Holds the data directory of the current test. It is set by Run, or directly in the test that
    /// bypasses Run, and read by Local.
    /// </summary>
    string _data;

    /// <summary>cmds from customer cli's actions; prep first changes the phone's data.</summary>
    string Run(string cli, Action prep, params object[] cmds)
    {
        // A fresh copy of the phone data for every run, so one test's saved orders never reach
        // another.
        _data = server.Carregado();
        // Runs before prep, so a prep that edits Cliente still has the last word.
        Hoje(_data);
        prep?.Invoke();
        // The typed search text picks the customer. "EMPORIO" leads to one customer row, and any
        // other value to the other customer row the tests use.
        var ini = new[] { "tap Clientes", "type edCNPJ " + cli, "tap " + (cli == "EMPORIO" ? "JOSE DA SILVA" : "MERCADO BOA VISTA LTDA") };
        // SelectMany flattens the commands: a string[] is kept as is and a lone string is wrapped.
        // Any other type throws on the cast. ServerFixture.Entrar's login commands come first,
        // then the customer selection. The return value is the whole printed session.
        return AppRun.Run(_data, server.Prefs(), ServerFixture.Entrar.Concat(ini).Concat(cmds.SelectMany(x => x as string[] ?? new[] { (string)x })).ToArray());
    }

    /// <summary>Every customer is visited on today's weekday, so saving an order asks no off-route reason.</summary>
    public static void Hoje(string data) => ServerFixture.Query($"Data Source={data}/zenrorix.db3;Pooling=False", "UPDATE Cliente SET cli_dia_vis=$1", (int)DateTime.Now.DayOfWeek + 1);

    /// <summary>
    /// Pooling=False stops a pooled connection from keeping the database file open between queries
    /// and across runs.
    /// </summary>
    List<object[]> Local(string sql, params object[] args) => ServerFixture.Query($"Data Source={_data}/zenrorix.db3;Pooling=False", sql, args);

    static void InOrder(string outp, params string[] texts)
    {
        // at moves past each match, so the next fragment must start after the previous one ends.
        // For example, in "b a b", "a" is found at 2 and "b" is then searched from 3, matching at
        // 4. The assert message names the fragment that was missing.
        var at = 0;
        foreach (var t in texts) { at = outp.IndexOf(t, at, StringComparison.Ordinal); Assert.True(at >= 0, t); at += t.Length; }
    }

    [Fact]
    public void NovoPedido_DefaultsItemTotals_LeavingKeepsADraft()
    {
        // The second "Novo" starts another order and leaves it at once with "back". Only that
        // empty order should raise the no-items notice.
        var o = Run("MERCADO", null, Novo, Arroz, "tap Total", "back", Novo, "back");
        InOrder(o, "\"NOVO\" (pedf_id)", "[Cesta]  #5 [ENTREGA]  #6 [Impostos]", "873,00\" (pedf_vlr_tot)", "\"181,800\" (pedf_peso_brt)",
            "BOLETO BANCARIO\" (pedf_fpg_id)", "(pedf_cvto_id)  {1:30 DIAS}", "> back", "> back", "*** PEDIDO SEM ITENS ***");
        // Splitting on the notice gives one part more than it has occurrences. After the first
        // part is skipped, Single requires exactly one notice.
        Assert.Single(o.Split("PEDIDO SEM ITENS").Skip(1));
        // The FROM clause is a cross join of items and orders, and only its first row is checked.
        Assert.Equal(new object[] { 6.0, 145.5, 145.5, "P", "N" }, // a box of 6, 150,00 less the term's 3 %; a draft
            Local("SELECT pedi_qtde, pedi_vlr_tprc, pedi_vlr_unit, pedf_situacao, pedf_flg_end FROM PedidoItem, Pedido")[0]);
    }

    [Fact]
    public void PedidoEspecial_ServerMargin_RedBlocks_OrangeAsks()
    {
        // Rice at 120 is blocked at save. After soda is added, the first warning is answered NÃO,
        // which keeps the order open, and the second is answered SIM, which saves it.
        var o = Run("MERCADO", null, "tap Pedido Especial", P, "tap ARROZ TIPO 1 5KG", "type pedi_vlr_unit 120", Inc, "tap Total", "tap GRAVAR PEDIDO", Ok,
            P, Refri, Inc, "tap Total", "tap GRAVAR PEDIDO", "answer NÃO", "tap GRAVAR PEDIDO", "answer SIM", Ok);
        InOrder(o, "MELHORE A MARGEM DO PEDIDO", "PEDIDO PODE NÃO SER APROVADO", "PEDIDO PODE NÃO SER APROVADO", "*** PEDIDO SALVO ***");
        Assert.Equal(new object[] { "#FF9800", "S", "S" }, Local("SELECT pedf_margem_cor, pedf_flg_esp, pedf_flg_end FROM Pedido")[0]);
        // Sorting by descending product id fixes which line's colour comes first.
        Assert.Equal(new[] { "#F00C14", "#2E7D32" }, Local("SELECT pedi_margem_cor FROM PedidoItem ORDER BY pedi_prod_id DESC").Select(r => r[0]));
    }

    [Fact]
    public void PedidoDeCorte_CheckedLinesOnly_Prefills_RaisesToTheBox_RefusesAFraction()
    {
        // PC0002 also holds 8 rice, unchecked below: its order and its product are each on a checked line
        var cols = "pedc_emp_id,pedc_dta_emis,pedc_descr,pedc_cli_emp_id,pedc_cli_id,pedc_cli_ref_id,pedc_opft_emp_id,pedc_opft_id,pedc_tprc_emp_id,pedc_tprc_id,pedc_prod_emp_id," +
            "pedc_prod_id,pedc_prod_id_org,pedc_prod_descr,pedc_vlr_unit,pedc_pc_desc,pedc_usr_id,pedc_dta_cad,pedc_ind_corte";
        // The query copies PC0001's P0003 row as a new row of PC0002 with quantity 8, using the
        // next pedc_id. RETURNING rowid returns the key that the finally block later deletes.
        var row = server.Rows($"INSERT INTO PED_COL_C (pedc_id,pedc_id_org,pedc_qtde,{cols}) SELECT (SELECT MAX(pedc_id)+1 FROM PED_COL_C),$1,$2,{cols} FROM PED_COL_C " +
            "WHERE pedc_id_org=$3 AND pedc_prod_id_org=$4 RETURNING rowid", "PC0002", 8, "PC0001", "P0003")[0][0];
        string o;
        // The finally block removes the extra server row even when the run throws. Without it,
        // later tests in the shared "Servidor" collection would see the extra row.
        try { o = Run("MERCADO", null, "tap Pedido de Corte", "wait 3", "check 6", "tap GERAR PEDIDO", "answer SIM", "wait 3", Ok, "tap Cesta"); }
        finally { server.Rows("DELETE FROM PED_COL_C WHERE rowid=$1", row); }
        // The added row appears as list entry #6, unchecked.
        Assert.Contains("PC0002 | P0003 | ARROZ TIPO 1 5KG | Qtde 8,000 | Preço R$ 150,00\n      #6 [ ]", o);
        InOrder(o, "VENDA FRACIONADA INVÁLIDA", "> tap Cesta", "AGUA MINERAL 500ML |", "VlUnit | 24,00 | R$  17,46", "ARROZ TIPO 1 5KG |", "VlUnit | 6,00");
        Assert.DoesNotContain("REFRIGERANTE", AppRun.Last(o)); // 10 of a box of 6
        // Only the four newest rows are read, and Order() sorts them. The comparison therefore
        // does not depend on insertion order. The unchecked PC0002/P0003 line is the only one
        // flagged N.
        var corte = server.Rows("SELECT pedi_pedf_id_org||pedi_prod_id_org||pedi_ind_corte FROM PEDIDO_CORTE ORDER BY rowid DESC LIMIT 4");
        Assert.Equal("PC0001P0001S PC0001P0003S PC0002P0002S PC0002P0003N", string.Join(" ", corte.Select(r => r[0]).Order()));
    }

    [Fact]
    public void Frete_TipoCidadeTransportadora_PriceWithTermAndFreight()
    {
        // The prep turns on the freight and term rules, sets freight type 3 for SAO PAULO and
        // gives term 1 a 10 % surcharge.
        var o = Run("EMPORIO", () => { Frete(); Prazo(); Local("UPDATE TabFreteLoc SET tflo_tipo_frete=$1 WHERE tflo_cidade=$2; UPDATE TabPrazo SET tprz_pc_acresc=$3 WHERE tprz_id=$4", 3, "SAO PAULO", 10, 1); },
            Novo, "pick pedf_tprc_id TABELA VAREJO SP", "pick pedf_cidade SAO PAULO", P, Refri, "tap Pedido", "pick pedf_tfre_id CIF TERCEIRO", P, Refri,
            "tap Pedido", "pick pedf_tfre_id FOB", "pick dpPrazo 30 DIAS", P, Refri);
        // Worked through: 48 × 0,97 × 1,10 = 51,216. At 0,25 per kg, 12,6 kg adds 3,15, giving
        // 54,366, shown as 54,37. At 0,30 per kg the freight is 3,78 and the price 54,996, shown
        // as 55,00. FOB with the 30-day term drops both the freight and the surcharge, so the
        // price returns to 48,00.
        InOrder(o, "(pedf_cidade)  {}", "(pedf_cidade)  {1:CAMPINAS | 2:SAO PAULO}", "{1:CIF PRÓPRIO | 2:CIF TERCEIRO | 3:FOB | 4:FOB RETIRA}",
            "\"54,37\" () (pedi_vlr_tprc)", "{1:RETIRA NO LOCAL}", "\"55,00\" () (pedi_vlr_tprc)", // 48 -3 % +10 %, + 12,6 kg x 0,25 | 0,30
            "{1:RETIRA NO LOCAL}", "\"48,00\" () (pedi_vlr_tprc)");
    }

    [Fact]
    public void Produtos_SearchPick_LastPurchases_CityAverage_ServerTaxes()
    {
        // The search runs as follows: the BEBIDAS line filter with "2" lists two products, and
        // Enter narrows them to one. "arroz" inside BEBIDAS finds nothing, but after the filter is
        // reset it finds rice.
        var o = Run("MERCADO", null, Novo, P, "pick dpLin BEBIDAS", "type edPROD_DESCR 2", "enter edPROD_DESCR", "type edPROD_DESCR arroz",
            "pick dpLin -- TODAS --", "type edPROD_DESCR refri", Refri, "tap Compras", Ok, "tap Preço Médio", "show", "back", "type pedi_qtde 12", Inc, "tap Impostos");
        // The 2 % discount is traced as 46,56 × 0,98 = 45,6288, shown as 45,63. Twelve units make
        // 547,56, and 16 % of that is 87,61.
        InOrder(o, "(lstPROD): 2 items", "1 items\n    #14 · AGUA", "(lstPROD): 0 items", "1 items\n    #14 · ARROZ", "#14 · REFRIGERANTE",
            "\"45,63\" () (pedi_vlr_unit)\n  #14 entry \"46,56\"", "\"2,00\" () (pedi_pc_desc)",
            "Últimas Compras", "10 x R$ 46,00 = R$ 460,00", "Preço Médio\\nR$ 46,00",
            "> tap Impostos", "Mercadoria\"", "\"R$ 547,56\"", "Impostos\"", "\"R$ 87,61\"", "Total Pedido\"", "\"R$ 635,17\""); // IPI 4 % + ST 12 %
        // 547,56 × 0,18 = 98,5608 gives the ICMS value. The rounded pedi_vlr_imposto holds the
        // total with taxes.
        Assert.Equal(new object[] { 18.0, 98.56, 635.17 }, Local("SELECT pedi_aliq_icms, pedi_vlr_icms, round(pedi_vlr_imposto,2) FROM PedidoItem")[0]);
    }

    [Fact]
    public void Itens_BoxesPriceDiscountLimits_EditALine_RemoveAnother()
    {
        // Each rejected "INCLUIR" is followed by an OK. The order of attempts is: no product, a 10
        // % discount cut to 5 %, a price under the 140 block, 7 and 3 units against a box of 6,
        // then zero. After that, 12 units are accepted and edited to 18 with "SIM". Finally a soda
        // line is checked and removed.
        var o = Run("MERCADO", () => { Prazo(); Local("UPDATE Produto SET prod_preco_bloq=$1 WHERE prod_id=$2", 140, 3); }, Novo, "tap Cesta", Inc, Ok, P, "tap ARROZ TIPO 1 5KG",
            "type pedi_qtde_st 3", "type pedi_pc_desc 10", Inc, Ok, "type pedi_vlr_unit 138,23", Inc, Ok, "type pedi_vlr_unit 142",
            "type pedi_qtde 7", Inc, Ok, "type pedi_qtde 3", Inc, Ok, "type pedi_qtde 0", Inc, Ok, "type pedi_qtde 12", Inc,
            "select ARROZ TIPO 1 5KG", "type pedi_qtde 18", Inc, "answer SIM", P, Refri, Inc, "check 26", "tap Excluir");
        // Three boxes typed in the box field become 18 units. 145,50 less 10 % is 130,95.
        InOrder(o, "SELECIONE PRODUTO", "\"18,00\" () (pedi_qtde)", "\"130,95\" () (pedi_vlr_unit)", "DESCONTO PERMITIDO 5,00 %",
            "\"5,00\" () (pedi_pc_desc)", "MAIOR QUE VALOR DE BLOQUEIO 140,00", "FRACIONADA INVÁLIDA", "[Fator Caixa: 6]", "QUANTIDADE MAIOR QUE ZERO",
            "> select", "\"12,00\" () (pedi_qtde)\n  #13 entry \"142,00\"", "ITEM JÁ EXISTE NO PEDIDO", "> tap Excluir", "(lstPEDI): 1 items");
        // The stored discount follows from the typed price: (145,50 − 142) / 145,50 = 2,405 %,
        // which rounds to 2,41.
        Assert.Equal(new object[] { 18.0, 142.0, 2.41 }, Assert.Single(Local("SELECT pedi_qtde, pedi_vlr_unit, round(pedi_pc_desc,2) FROM PedidoItem")));
    }

    [Fact]
    public void Gravar_Validates_CustomFields_Combo_FlagsTheCustomer()
    {
        // The first save has no items and is refused. The second goes through the customer action
        // screen and then creates the bonus combo.
        var o = Run("MERCADO", () => { Frete(); Anterior(); }, Novo, "tap Total", "tap GRAVAR PEDIDO", Ok, "tap Pedido", "pick pedf_opft_id VENDA", Arroz, P, "tap FEIJAO CARIOCA 1KG", Inc,
            "tap ENTREGA", "type Contato JOANA", "pick 1-NORMAL 2-URGENTE", "tap Total", "tap GRAVAR PEDIDO");
        InOrder(o, "PEDIDO ZERADO OU SEM ITENS", "(AcaoCliente)", "PEDIDO SALVO E COMBOS CRIADOS");
        // pedf_id > 1 leaves out the earlier sale that Anterior inserted with id 1.
        var p = Local("SELECT pedf_id, pedf_opft_descr, pedf_flg_end, pedf_custom_fields, pedf_nr_ctrl_vda, _token_org, pedf_id_pai, pedf_vol_tot FROM Pedido WHERE pedf_id>$1 ORDER BY pedf_id", 1);
        Assert.Equal(new object[] { "VENDA DE MERCADORIA", "S", "CONTATO_REC:JOANA;TIPO_ENTREGA:2;", "" }, p[0][1..5]); // a sale, linked to no other
        // The bonus stores the sale's _token_org as its sale control number and the sale's id as
        // its parent.
        Assert.Equal(new[] { "BONIFICACAO", p[0][5], p[0][0], 3.0 }, new[] { p[1][1], p[1][4], p[1][6], p[1][7] }); // linked to the sale, its own volume
        Assert.Equal(new object[] { 2L, 3.0, 18.0, 0.96 }, // min(6/2, 10/2) at 18,00, freight 6,4 kg x 0,15 apart
            Local("SELECT pedi_prod_id, pedi_qtde, round(pedi_vlr_unit,2), round(pedi_vlr_frete,2) FROM PedidoItem WHERE pedi_pedf_id=$1", p[1][0])[0]);
        // Saving the order sets the customer's cli_flg_pos to S.
        Assert.Equal("S", Local("SELECT cli_flg_pos FROM Cliente WHERE cli_id=$1", 1)[0][0]);
    }

    [Fact]
    public void Descontos_ByGroup_VolumeBandsOnSave()
    {
        const string Agua = "tap AGUA MINERAL 500ML";
        // The prep sets each band's discount to its start divided by 48, so a band starting at 24
        // gives 0,50 and one starting at 48 gives 1,00. The second include of the same product is
        // confirmed with "SIM".
        var o = Run("MERCADO", () => { Par("TABELA_DESC"); Local("UPDATE TabDescFX SET tdfx_vlr_desc=tdfx_fx_ini/$1", 48.0); }, Novo, P, Agua, "type pedi_qtde 24", Inc, P, Agua, "type pedi_qtde 48", Inc, "answer SIM");
        Assert.Contains("\"1,50\" () (pedi_pc_desc)", o); // by group; bands 24-47 take 0,50, 48- take 1,00
        InOrder(o, "VlUnit | 24,00 | R$  16,70", "> answer SIM", "VlUnit | 48,00 | R$  16,20");
        // Only one line remains, so confirming the duplicate replaced the 24-unit line rather than
        // adding a second one.
        Assert.Equal(16.2, Assert.Single(Local("SELECT round(pedi_vlr_unit,2) FROM PedidoItem"))[0]);
    }

    [Fact]
    public void TabelaFormaOperacao_NarrowConditions_TableChangeReprices_FreightOnce()
    {
        // The payment starts as DINHEIRO. Picking BOLETO BANCARIO enables the conditions. Rice is
        // priced on the first table, then the table is changed to VAREJO SP, and finally the
        // operation is switched to BONIFICACAO.
        var o = Run("EMPORIO", Frete, Novo, "pick pedf_cidade SAO PAULO", "tap Total", "pick pedf_fpg_id BOLETO BANCARIO", P, "tap ARROZ TIPO 1 5KG", Inc,
            "tap Pedido", "pick pedf_tprc_id TABELA VAREJO SP", "pick pedf_cidade SAO PAULO", "tap Cesta", "tap Pedido", "pick pedf_opft_id BONIFICACAO", "tap Total");
        // The table change reprices 137,75 to 145,50, while the 7,58 freight stays the same and is
        // added once.
        InOrder(o, "\"DINHEIRO\" (pedf_fpg_id)", "(pedf_cvto_id) (disabled)  {}", "(pedf_cvto_id)  {1:30/60 DIAS}", // ATACADO takes 30/60
            "R$  137,75 | R$  7,58", "R$  145,50 | R$  7,58 | R$  153,08", "PEDIDO RECALCULADO", "{1:DINHEIRO}", "{1:30 DIAS}");
        // 6 × (145,50 + 7,575) = 918,45.
        Assert.Equal(new object[] { 1L, 145.5, 7.575, 918.45 }, Local("SELECT pedi_tprc_id, pedi_vlr_unit, pedi_vlr_frete, round(pedi_qtde*(pedi_vlr_unit+pedi_vlr_frete),2) FROM PedidoItem")[0]);
    }

    [Fact]
    public void Existente_DaLista_AbreEAltera()
    {
        // The order is saved with DINHEIRO and reopened from the list. Twelve sodas are added and
        // the payment is changed before saving again.
        var o = Run("MERCADO", null, Novo, Arroz, "tap Total", "pick pedf_fpg_id DINHEIRO", "tap GRAVAR PEDIDO", Ok, "back", "back", "tap Pedidos", "tap Orçamento 000001",
            "tap Visualizar", P, Refri, "type pedi_qtde 12", Inc, "tap Total", "pick pedf_fpg_id BOLETO BANCARIO", "tap GRAVAR PEDIDO", Ok);
        InOrder(o, "\"000001\" (pedf_id)", "(lstPEDI): 1 items", "(lstPEDI): 2 items", "= \"DINHEIRO\" (pedf_fpg_id)", "PEDIDO SALVO");
        Assert.Equal(new object[] { "BOLETO BANCARIO", "N", 1420.56, 2L }, // 873,00 + 12 x 45,63
            Assert.Single(Local("SELECT pedf_fpg_descr, pedf_flg_send, round(pedf_vlr_tot,2), (SELECT COUNT(*) FROM PedidoItem) FROM Pedido")));
    }

    [Fact]
    public void Existente_EnviadoBloqueado_PendenteExcluido()
    {
        // This test skips Run, so Hoje is not applied and no customer is opened.
        _data = server.Carregado(); // 71 integrated and sent, 72 unsent; a line each
        // Order 71 is inserted as integrated (F) and sent, and order 72 as pending and unsent.
        // Each gets one line of product 1 × 6. pedf_pedf_id is 72 − n, which gives 1 and 0.
        Local("INSERT INTO Pedido (_token_org,pedf_emp_id,pedf_id,pedf_situacao,pedf_flg_send,pedf_flg_end,pedf_pedf_id,pedf_cli_id,pedf_dta_emis,pedf_dta_entr,pedf_opft_id," +
            "pedf_tprc_descr) SELECT 'I7B'||n,1,n,s,e,'S',72-n,1,d,d,1,'TABELA VAREJO SP' FROM (SELECT 71 n,'F' s,'S' e UNION SELECT 72,'P','N'), (SELECT strftime('%d/%m/%Y'," +
            "'now','localtime') d); INSERT INTO PedidoItem (pedi_pedf_emp_id,pedi_pedf_id,pedi_prod_emp_id,pedi_prod_id,pedi_qtde) SELECT 1,pedf_id,1,1,6 FROM Pedido");
        var o = AppRun.Run(_data, server.Prefs(), ServerFixture.Entrar.Concat(new[] { "tap Pedidos", "tap Orçamento 000071", "tap Visualizar", P, Refri, Inc, Ok,
            "tap Total", "back", "tap Orçamento 000072", "tap Visualizar", "tap Total", "tap EXCLUIR PEDIDO", "answer SIM" }).ToArray());
        // Order 71 refuses any change and disables delete. Order 72's delete is enabled, and
        // confirming it returns to the list.
        InOrder(o, "PEDIDO JÁ INTEGRADO", "(btEXCLUIR) (disabled)", "> tap Orçamento 000072", "(btEXCLUIR)\n", "> answer SIM\n=== Pedidos");
        // Only order 71 and its own line remain, so deleting order 72 also removed its item.
        Assert.Equal(new object[] { 71L, 1L }, Assert.Single(Local("SELECT pedf_id, (SELECT COUNT(*) FROM PedidoItem) FROM Pedido")));
    }
}
