/*
 * Exercises the order list and each order's menu. Every test loads phone data and seeds orders
 * straight into the phone's SQLite file with Ped, and server rows with Servidor or server.Rows. It
 * then replays commands from the Pedidos screen and checks the printed screens, local rows and
 * server rows. Apos cuts out the screen shown after one command, and Tot builds the
 * count-and-total label that the list prints.
 */
namespace ZenroRix.Tests;

// The order list (Menu → Pedidos) and its per-order menu, against the server stand-in.
[Collection("Servidor")]
public class OrderListTests(ServerFixture server)
{
    string Run(string data, params string[] cmds) => AppRun.Run(data, server.Prefs(), ServerFixture.Entrar.Concat(cmds).ToArray());
    string Pedidos(string data, params string[] cmds) => Run(data, cmds.Prepend("tap Pedidos").ToArray());

    /// <summary>
    /// Opens a new sqlite-net connection per call, which the using statement closes. ExecuteScalar
    /// returns the first column of the first row, and the inserts pass T = int only to run the
    /// statement.
    /// </summary>
    static T Local<T>(string data, string sql, params object[] a)
    {
        using var db = new SQLite.SQLiteConnection(Path.Combine(data, "zenrorix.db3"));
        return db.ExecuteScalar<T>(sql, a);
    }

    // A local order of company 1 issued today, worth qtde x 10, with one item (none when qtde is 0).
    static void Ped(string data, int id, int cli, string env, string sit = "P", long srv = 0, int prod = 1, double qtde = 2,
                    double imp = 1, int tipo = 1, string vda = "", string idInt = "", string flgInt = "1")
    {
        // Parameters ?1 to ?10 are reused by number. The id feeds the token 'I6TK'||id, pedf_id
        // and the names "… id". The order total is qtde × 10, matching the item's unit price of
        // 10. srv goes into pedf_pedf_id, which the tracking link later carries as orc.
        Local<int>(data, "INSERT INTO Pedido (_token_org,pedf_emp_id,pedf_id,pedf_situacao,pedf_pedf_id,pedf_cli_emp_id,pedf_cli_id,pedf_cli_nome,pedf_cli_fant,pedf_dta_emis,pedf_opft_id," +
            "pedf_opft_tipo_fat,pedf_vend_descr,pedf_vlr_tot,pedf_flg_send,pedf_nr_ctrl_vda,pedf_id_int,pedf_flg_int) VALUES ('I6TK'||?1,1,?1,?2,?3,1,?4,'CLIENTE '||?1,'LOJA '||?1," +
            "strftime('%d/%m/%Y','now','localtime'),1,?5,'VENDEDOR DEMO',?6*10,?7,?8,?9,?10)", id, sit, srv, cli, tipo, qtde, env, vda, idInt, flgInt);
        // INSERT … SELECT adds no item when product prod does not exist for company 1. When qtde
        // is 0, no item is inserted at all.
        if (qtde > 0) Local<int>(data, "INSERT INTO PedidoItem (pedi_pedf_emp_id,pedi_pedf_id,pedi_prod_emp_id,pedi_prod_id,pedi_prod_descr,pedi_und_vda,pedi_qtde,pedi_vlr_unit," +
            "pedi_vlr_imposto) SELECT 1,?1,1,prod_id,prod_descr,'CX',?2,10,?3 FROM Produto WHERE prod_emp_id=1 AND prod_id=?4", id, qtde, imp, prod);
    }

    /// <summary>
    /// Adds a server order for customer 4 with the next orc_id. IFNULL makes the first id 1 on an
    /// empty table. The new id is returned so that a local order can point at it.
    /// </summary>
    long Servidor() => (long)server.Rows("INSERT INTO ORC_VDA (orc_emp_id,orc_id,orc_cli_emp_id,orc_cli_id,orc_situacao) " +
        "SELECT 1,IFNULL(MAX(orc_id),0)+1,1,4,'P' FROM ORC_VDA WHERE orc_emp_id=1 RETURNING orc_id")[0][0];

    /// <summary>
    /// Returns the matching ids joined with commas, or null when no row matches.
    /// </summary>
    static string Ids(string data, string where, params object[] a) => Local<string>(data, "SELECT group_concat(pedf_id) FROM Pedido WHERE " + where, a);

    // The screen printed after the (first) command given.
    static string Apos(string o, string cmd) => o.Split("\n> ").First(t => t.StartsWith(cmd + "\n"));

    /// <summary>
    /// "000" + id fits the three-digit ids used here, for example 681 gives "Orçamento 000681".
    /// </summary>
    static string T(int id) => "tap Orçamento 000" + id;
    static string Tot(int qt, string tt) => $"\"{qt} Pedidos\" (lbQT)\n  \"R$ {tt}\"";

    [Fact]
    public void Lista_FiltrosContagemTotalELayout()
    {
        var data = server.Carregado();
        // Order 681 is pending and worth 100. Order 682 is sent with integration status 5 and
        // worth 250. Order 683 is cancelled and worth 40.
        Ped(data, 681, 1, "N", qtde: 10);
        Ped(data, 682, 4, "S", srv: 1, qtde: 25, flgInt: "5");
        Ped(data, 683, 4, "S", sit: "C", srv: 1, qtde: 4);
        var o = Pedidos(data, "tap Pendentes", "tap Enviados", "tap Integrado OK", "tap Cancelado", "tap Todos", "tap filter.png",
            "type edFIND CLIENTE 682", "pick dpEC VENDEDOR PLANTAO");
        // 100 + 250 = 350, with the cancelled 40 left out of the default list.
        Assert.Contains(Tot(2, "350,00"), Apos(o, "tap Pedidos"));   // the cancelled one is hidden
        Assert.Contains(Tot(1, "100,00"), Apos(o, "tap Pendentes"));
        Assert.Contains(Tot(1, "250,00"), Apos(o, "tap Enviados"));
        Assert.Contains("Orçamento 000682", Apos(o, "tap Integrado OK"));
        Assert.Contains(Tot(1, "40,00"), Apos(o, "tap Cancelado"));
        Assert.Contains(Tot(1, "250,00"), Apos(o, "type edFIND CLIENTE 682"));
        // The last screen comes after the seller pick, which finds nothing.
        Assert.Contains("REGISTROS NÃO LOCALIZADOS", AppRun.Last(o));
        // The preference changes how the customer appears in rows. With details on, the seed
        // customer's row also shows its CNPJ.
        o = AppRun.Run(data, server.Prefs("cli_nome=03.Detalhes"), ServerFixture.Entrar.Append("tap Pedidos").ToArray());
        Assert.Contains("· JOSE DA SILVA\nCNPJ: 123.456.789-09", AppRun.Last(o));
        o = AppRun.Run(data, server.Prefs("cli_nome=02.Fantasia"), ServerFixture.Entrar.Concat(new[] { "tap Pedidos", "tap filter.png", "type edFIND LOJA 682" }).ToArray());
        Assert.Contains(Tot(1, "250,00"), AppRun.Last(o));   // found by the trade name the rows show
    }

    [Fact]
    public void NovoPedido_ClienteEditor_ListaComOPedidoSalvo()
    {
        var data = server.Carregado();
        OrderEditorTests.Hoje(data);
        var o = Pedidos(data, "tap NOVO", "type edCNPJ MERCADO", "tap MERCADO BOA VISTA LTDA", "tap Novo Pedido", "tap Produtos",
            "tap ARROZ TIPO 1 5KG", "tap INCLUIR", "tap Total", "tap GRAVAR PEDIDO", "answer OK", "back", "back");
        Assert.Contains("=== Pedidos", AppRun.Last(o));
        Assert.Contains(Tot(1, "873,00"), AppRun.Last(o));
        Assert.Contains("MERCADO BOA VISTA LTDA | Orçamento 000001", AppRun.Last(o));
    }

    [Fact]
    public void BaixarPedidos_EStatus()
    {
        var data = server.Carregado();
        var o = Pedidos(data, "tap download.png", "answer SIM", "wait 5", "answer OK", "tap download_refresh.png", "wait 5", "answer OK");
        // The backreference \1 requires the two counts in the progress line to be equal.
        Assert.Matches(@"Registros (\d+) de \1 PEDIDOS SINCRONIZADOS", o);
        Assert.Matches(@"\n  [1-9]\d* PEDIDOS SINCRONIZADOS !!!", o);
        // After the download, seed order 1 carries integration id 123 and status 5.
        Assert.Equal("1", Ids(data, "pedf_id_int=? AND pedf_flg_int=?", "123", "5"));   // seed order 1
    }

    [Fact]
    public void RelatorioDiario()
    {
        var data = server.Carregado();
        Ped(data, 691, 4, "N", qtde: 3);
        var o = Pedidos(data, "tap more_v.png", "pick dpMore 2", "back", "tap more_v.png", "pick dpMore 1");
        // Report 2 lists order 691's three sodas and the order itself, while report 1 does not
        // show it.
        Assert.Contains("REFRIGERANTE COLA 2L</td>  <td class='fs-13 right'>3,00", Apos(o, "pick dpMore 2"));
        Assert.Contains("000691", Apos(o, "pick dpMore 2"));   // its list of orders
        Assert.DoesNotContain("000691", AppRun.Last(o));
    }

    [Fact]
    public void Menu_VisualizarRastrearAgendar()
    {
        var data = server.Carregado();
        Ped(data, 631, 4, "S", srv: 5, idInt: "77");
        Ped(data, 632, 4, "S", srv: 8);
        // Order 632 is tracked. Scheduling is then tried on 631, which has an integration id, and
        // on 632, which has none. Finally 632 is viewed.
        var o = Pedidos(data, T(632), "tap Rastrear", "back", T(631), "tap Agendar", T(632), "tap Agendar", "answer OK", T(632), "tap Visualizar");
        Assert.Contains("=== Editar Pedido", Apos(o, "tap Visualizar"));
        // The tracking link carries 632's srv value 8 as orc.
        Assert.Contains("orc_vda_rastreio.aspx?db=DEMO&tk=1234&orc=8&emp=01", Apos(o, "tap Rastrear"));
        // Apos takes the first "tap Agendar", which belongs to order 631.
        Assert.Contains("would open https://portal.erp-cloud.example/login/", Apos(o, "tap Agendar"));
        // Counting back from the end, the chunks are Visualizar, the 632 tap, "answer OK", then
        // the second "tap Agendar". [^4] is therefore the screen of 632's refused scheduling.
        Assert.Contains("PEDIDO NÃO PODE SER AGENDADO!", o.Split("\n> ")[^4]);
    }

    [Fact]
    public void Enviar_ComBonificacaoERecusas()
    {
        var data = server.Carregado();
        Ped(data, 601, 4, "N");
        Ped(data, 602, 4, "N", tipo: 2, vda: "I6TK601", imp: 0);
        Ped(data, 611, 4, "N", qtde: 0);  // no items
        Ped(data, 612, 4, "N", tipo: 2, vda: "I6TK613");  // bonus of an unsent sale
        Ped(data, 613, 4, "N", imp: 0);  // no taxes
        Ped(data, 604, 4, "N");
        Local<int>(data, "UPDATE Pedido SET pedf_cli_emp_id = 2, pedf_cli_id = 1 WHERE pedf_id = 604");  // a customer of company 2
        // Each of the four orders gets the same tap-send-confirm-wait-OK sequence. The extra
        // wait/OK pairs that follow step through the remaining dialogs before order 604 is sent.
        var o = Pedidos(data, new[] { 611, 612, 613, 601 }.SelectMany(id => new[] { T(id), "tap Enviar", "answer SIM", "wait 5", "answer OK" })
            .Concat(new[] { "wait 5", "answer OK", "wait 2", "answer OK", T(604), "tap Enviar", "answer SIM", "wait 5", "answer OK", "wait 2", "answer OK" }).ToArray());
        Assert.Contains("PEDIDO DE VENDA SEM ITENS", o);
        Assert.Contains("PEDIDO DE VENDA VINCULADO NÃO FOI ENVIADO", o);
        Assert.Contains("IMPOSTO DO PEDIDO NÃO CALCULADO", o);
        Assert.Contains("2 PEDIDOS ENVIADOS", o);
        // LIKE 'I6TK60_' matches exactly one more character, so it covers 601, 602 and 604 but not
        // 611–613. Three rows means 602 went with its sale and 604 went for company 2's customer.
        Assert.Equal(3, server.Rows("SELECT 1 FROM ORC_VDA JOIN ORC_VDA_P ON orcp_orc_id=orc_id WHERE orc_emp_id=1 AND orc_nr_ctrl LIKE $1", "I6TK60_").Count);
        // pedf_pedf_id > 0 means the server returned an id to the phone order.
        Assert.Equal("601,602,604", Ids(data, "pedf_flg_send=? AND pedf_pedf_id>0", "S"));
    }

    [Fact]
    public void Confirmar_EstoqueERecusas()
    {
        var data = server.Carregado();
        var id = Servidor();
        // The token count is taken before the run, so a later increase shows that confirming
        // called the server.
        var tk = server.Rows("SELECT * FROM ERP_TOKEN").Count;
        Ped(data, 621, 4, "S", srv: id);
        Ped(data, 622, 3, "S", srv: 1);  // inactive customer
        Ped(data, 623, 4, "S", srv: 1, prod: 3, qtde: 99);  // 40 in stock
        // The inactive customer is refused and acknowledged. The stock shortfall is answered NÃO,
        // which does not confirm. Only 621, linked to the new server order, is confirmed.
        var o = Pedidos(data, T(622), "tap Confirmar", "answer SIM", "answer OK", T(623), "tap Confirmar",
            "answer SIM", "wait 5", "answer NÃO", T(621), "tap Confirmar", "answer SIM", "wait 5", "answer OK");
        Assert.Contains("CLIENTE COMERCIAL ESTRELA LTDA ESTÁ INATIVO", o);
        Assert.Contains("ARROZ TIPO 1 5KG\n  ESTOQUE INSUFICIENTE: DISPONÍVEL 40, SOLICITADO 99", o);
        Assert.Contains($"PEDIDO {id} CONFIRMADO", o);
        // Situation F is set on 621 alone.
        Assert.Equal("621", Ids(data, "pedf_situacao=?", "F"));
        Assert.True(server.Rows("SELECT * FROM ERP_TOKEN").Count > tk);
    }

    [Fact]
    public void ClonarEExcluir()
    {
        var data = server.Carregado();
        var id = Servidor();
        Ped(data, 661, 4, "S", srv: id);
        Ped(data, 672, 1, "N");
        Ped(data, 673, 1, "N", tipo: 2);  // a bonus of the same customer
        // Order 661 is cloned. 672 is refused because bonus 673 is linked to it, and then 661 is
        // deleted on the server and locally.
        var o = Pedidos(data, T(661), "tap Clonar", "answer SIM", "answer OK", T(672), "tap Excluir", "answer OK",
            T(661), "tap Excluir", "answer SIM", "wait 3", "answer OK");
        // The clone is unsent and pending, with 661 as its parent.
        Assert.Equal("674", Ids(data, "pedf_flg_send=? AND pedf_situacao=? AND pedf_id_pai=?", "N", "P", 661));
        Assert.Equal(1, Local<int>(data, "SELECT COUNT(*) FROM PedidoItem WHERE pedi_pedf_id=?", 674));
        Assert.Contains("EXCLUSÃO INVÁLIDA. PEDIDO TEM BONIFICAÇÃO VINCULADA", o);
        Assert.Contains($"PEDIDO {id} EXCLUÍDO", o);
        Assert.Equal("672", Ids(data, "pedf_id IN (?,?)", 661, 672));
        Assert.Equal(0, Local<int>(data, "SELECT COUNT(*) FROM PedidoItem WHERE pedi_pedf_id=?", 661));
    }
}
