/*
 * Each test drives the app through AppRun with scripted commands such as "type", "tap", "answer",
 * "pick" and "wait", against the server shared by the "Servidor" collection. It then checks the
 * printed screens, the phone's zenrorix.db3 and the server's own database, read through
 * server.Rows. Carregado hands out a fresh copy of an already synced phone, so a test may change
 * its local data freely. Server rows are shared by every test in the collection, so tests that
 * write there restore them or use unique ids.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using SQLite;
using ZenroRix.Models;
using ZenroRix.Services;

namespace ZenroRix.Tests;

/// <summary>Issue 3's jobs from the app's start, and their rules.</summary>
[Collection("Servidor")]
public class LoginSyncTests(ServerFixture server)
{
    /// <summary>
    /// The seed's seller, whose logins most tests reuse.
    /// </summary>
    const string V = "vendedor@demo.example";
    static string[] A(params string[] c) => c;
    /// <summary>
    /// Login-page commands for the "demo" tenant; the password defaults to the seed's "1234".
    /// </summary>
    static string[] Entra(string user, string pass = "1234") => new[] { "type edTenant demo", "type edUser " + user, "type edPass " + pass, "tap LOGIN" };
    static SQLiteConnection Fone(string data) => new(Path.Combine(data, "zenrorix.db3"));
    /// <summary>
    /// Output is split at each echoed command, so index 0 is the start screen and index n is the
    /// screen after the n-th command; after Menu's two Entrar commands, index 2 is the Menu.
    /// </summary>
    static string[] Telas(string outp) => outp.Split("\n> ");
    /// <summary>
    /// First column of the first row as a long, for the COUNT queries on the server's database.
    /// </summary>
    long Conta(string sql, params object[] a) => Convert.ToInt64(server.Rows(sql, a)[0][0]);
    /// <summary>
    /// Flattens the command groups in their given order into one run, with preferences pointing at
    /// the shared server.
    /// </summary>
    string Run(string data, params string[][] cmds) => AppRun.Run(data, server.Prefs(), cmds.SelectMany(c => c).ToArray());
    /// <summary>
    /// Prepends Entrar, so cmds start on company 1's Menu; it relies on a stored login such as the
    /// one Carregado provides.
    /// </summary>
    string Menu(string data, params string[] cmds) => Run(data, ServerFixture.Entrar, cmds);

    [Fact]
    public void UserLogin_WrongPasswordDenied_RightOneStoredAndCompaniesShown()
    {
        var data = AppRun.NewData();
        // The first try with 9999 is refused, "answer OK" dismisses the alert, and only the
        // password is retyped before the second LOGIN.
        var outp = Run(data, Entra(V, "9999"), A("answer OK", "type edPass 1234", "tap LOGIN"));
        Assert.Contains("ACESSO NEGADO. VERIRIQUE SUAS CREDENCIAIS !", outp);
        Assert.Matches("ConsEmpresa[^>]*\"VD\"[^>]*VENDEDOR DEMO[^>]*vendedor@demo.example[^>]*Vendedor / RCA[^>]*DEMO DISTRIBUIDORA", AppRun.Last(outp));
        // Exactly one Usuario row is kept after the refused and the accepted login.
        Assert.Equal(("2", "USER"), Fone(data).Table<Usuario>().Select(u => (u.usr_id, u.usr_tipo_login)).Single());
    }

    [Fact]
    public void UserLogin_CompanyPageOffersOnlyTheCompaniesOfTheUsersRights()
    {
        var data = AppRun.NewData();
        var tela = AppRun.Last(Run(data, Entra("plantao@demo.example")));
        // The plantao user's rights are read straight from the server, in the server's row order.
        var direitos = server.Rows("SELECT d.ID_DIREITO FROM USUARIO_DIREITO d JOIN USUARIO u ON u.ID_USUARIO = d.ID_USUARIO WHERE u.EMAIL = $1", "plantao@demo.example");
        // Local Empresa ids must match those rights in the same order, with nothing extra.
        Assert.Equal(direitos.Select(r => Convert.ToInt32(r[0])), Fone(data).Table<Empresa>().Select(e => e.emp_id));
        Assert.Contains("(ConsEmpresa)", tela);
        Assert.DoesNotContain("DEMO SERVICOS", tela);
    }

    [Fact]
    public void CustomerLogin_SyncsAndShowsTheCustomerMenu()
    {
        var data = AppRun.NewData();
        // "tap Cliente" switches the login type, so the user field takes a CNPJ instead of an
        // email.
        var outp = Run(data, A("tap Cliente"), Entra("11.222.333/0001-81"), A("tap download", "tap DEMO DISTRIBUIDORA"));
        Assert.Contains("\"MERCADO BOA VISTA LTDA\" (lblUsuario)", outp);
        Assert.Matches(@"\(Menu\)[^>]*Meus Pedidos", AppRun.Last(outp));
        // The customer menu must not offer the seller's Clientes entry.
        Assert.DoesNotContain("Clientes", AppRun.Last(outp));
        Assert.Equal(("CLIENTE", "11.222.333/0001-81"), Fone(data).Table<Usuario>().Select(u => (u.usr_cargo, u.usr_email)).Single());
    }

    [Fact]
    public void SecondLogin_StoredUserWithoutServer_ExpiredIsNoticed()
    {
        var data = server.Carregado();
        // An unchanged AUTH_TOKEN count below shows that the stored user's second login got no
        // token from the server.
        var tokens = Conta("SELECT COUNT(*) FROM AUTH_TOKEN");
        Assert.Contains("(ConsEmpresa)", AppRun.Last(Run(data, A("type edPass 1234", "tap LOGIN"))));
        Assert.Equal(tokens, Conta("SELECT COUNT(*) FROM AUTH_TOKEN"));
        // A wrong password for the stored user is refused as well.
        Assert.Contains("ACESSO NEGADO", Run(data, A("type edPass outra", "tap LOGIN")));
        // Moving the stored expiration into the past is enough for a plain "show" to report the
        // login as expired.
        Fone(data).Execute("UPDATE Usuario SET expiration = '2020-01-01T00:00:00'");
        Assert.Contains("snackbar: LOGIN EXPIRADO", Run(data, A("show")));
    }

    [Fact]
    public void RecoverPassword_NeedsTenantAndUser_ShowsServersMessage()
    {
        // Four attempts in turn: no tenant, tenant without user, unknown user, and known user,
        // each confirmed with SIM where asked.
        var outp = Run(AppRun.NewData(), A("tap Recuperar Senha", "answer OK", "type edTenant demo", "tap Recuperar Senha", "answer OK",
            "type edUser ninguem@demo.example", "tap Recuperar Senha", "answer SIM", "answer OK", "type edUser plantao@demo.example", "tap Recuperar Senha", "answer SIM"));
        foreach (var s in new[] { "INFORME HOSPEDAGEM!", "INFORME LOGIN OU E-MAIL!", "USUÁRIO NÃO LOCALIZADO PARA A HOSPEDAGEM DEMO" })
            Assert.Contains(s, outp);
        Assert.Contains("ENVIADO PARA p******@demo.example.Verifique sua caixa de entrada", AppRun.Last(outp));
    }

    [Fact]
    public void CompanyChoice_SyncFillsTables_CompanyOpensMenu()
    {
        var data = AppRun.NewData();
        Assert.Contains("=== DEMO SERVICOS (Menu)", AppRun.Last(Run(data, Entra(V), A("tap download", "tap DEMO SERVICOS"))));
        var db = Fone(data);
        // Each pair is local=server; Split('=', 2) gives t[0] for the phone and t[1] for the
        // server, e.g. "Turno=TURNO" compares Turno with TURNO.
        foreach (var t in "Parametro=PAR_SYS;Turno=TURNO;Filial=FILIAL;AppMenu=APP_MENU".Split(';').Select(x => x.Split('=', 2)))
            Assert.Equal(Conta("SELECT COUNT(*) FROM " + t[1]), db.ExecuteScalar<long>("SELECT COUNT(*) FROM " + t[0]));
        // Only the server's USER-type menu rows reach the phone.
        Assert.Equal(Conta("SELECT COUNT(*) FROM MENU_APP WHERE MN_TIPO = $1", "USER"), db.ExecuteScalar<long>("SELECT COUNT(*) FROM MenuApp"));
        Assert.Equal(2, db.Table<Empresa>().Count());
    }

    [Fact]
    public void WorkShift_OutsideOrInBreakRefused_InsideOpensMenu()
    {
        // the shift's hours are HH,mm numbers where 0 means none: 00:00 falls in no shift, so start after it
        var agora = DateTime.Now.TimeOfDay;
        // Before 00:01 it sleeps until 00:01; after 23:59:30 it sleeps 1441 minutes minus now,
        // e.g. 23:59:45 waits 1 min 15 s, until 00:01 of the next day.
        if (agora < TimeSpan.FromMinutes(1) || agora > new TimeSpan(23, 59, 30)) Thread.Sleep((TimeSpan.FromMinutes(agora.Hours == 0 ? 1 : 1441) - agora).Duration());
        var m = (int)DateTime.Now.TimeOfDay.TotalMinutes;
        // Minutes after midnight to the HH.mm number, e.g. m = 605 (10:05) and d = 120 give 725,
        // so 12 + 5/100 = 12.05.
        double H(int d) => (m + d) / 60 + (m + d) % 60 / 100.0;
        // A window two to three hours away from now, ahead in the morning and behind in the
        // afternoon, so now falls outside it and the window never leaves the day (minute 540 to
        // 899).
        var (ini, fim) = m < 720 ? (H(120), H(180)) : (H(-180), H(-120));
        var data = server.Carregado();
        string Plantao(double hIni, double hFim, double intIni, params string[] cmds)
        {
            // The break end is 23.59 whenever a break start is given, otherwise 0 for no break.
            server.Rows("UPDATE TURNO SET tur_hora_ini = $1, tur_hora_fim = $2, tur_int_ini = $3, tur_int_fim = $4 WHERE tur_id = 2", hIni, hFim, intIni, intIni > 0 ? 23.59 : 0);
            // Each run syncs the companies again and picks company 1, so the app reads the TURNO
            // just written.
            return AppRun.Last(Run(data, cmds, A("tap download", "tap DEMO DISTRIBUIDORA")));
        }
        try
        {
            // "tap home" with SIM clears the stored seller, and plantao logs in while now is
            // outside the shift.
            Assert.Contains("HORÁRIO INDISPONÍVEL PARA ATENDIMENTO", Plantao(ini, fim, 0, A("tap home", "answer SIM").Concat(Entra("plantao@demo.example")).ToArray()));
            // A whole-day shift with no break lets the login through to the Menu.
            Assert.Contains("(Menu)", Plantao(0.01, 23.59, 0, "tap LOGIN"));
            // A break from 0.01 to 23.59 covers now, so the login is refused again.
            Assert.Contains("HORÁRIO INDISPONÍVEL PARA ATENDIMENTO", Plantao(0.01, 23.59, 0.01, "tap LOGIN"));
        }
        finally { server.Rows("UPDATE TURNO SET tur_hora_ini = 0.01, tur_hora_fim = 0.02, tur_int_ini = 0, tur_int_fim = 0 WHERE tur_id = 2"); }
    }

    [Fact]
    public void Menu_EachEntryOpensItsPage_UnknownOneIsRefused()
    {
        var data = server.Carregado();
        // A local-only entry whose ordem "00" puts it first in the Menu, although the app has no
        // page for it.
        Fone(data).Insert(new MenuApp { mn_id = 990, mn_url = "Relatorio", mn_descr = "Relatórios", mn_ordem = "00" });
        // Links last: it opens on an alert (no local UserLink table)
        var menu = server.Rows("SELECT mn_descr, mn_url FROM MENU_APP WHERE mn_tipo = 'USER' ORDER BY mn_url = 'ConsUserLink', mn_ordem");
        // Every server entry is opened and left with "back", after the refused local one.
        var outp = Menu(data, A("tap Relatórios", "answer OK").Concat(menu.SelectMany(e => A("tap " + e[0], "back"))).ToArray());
        Assert.Matches(@"#1 . Relatórios\s+#2 . Clientes", Telas(outp)[2]);
        Assert.Contains("OPÇÃO NÃO DISPONÍVEL: Relatorio", Telas(outp)[3]);
        // Each entry must open a page named after its mn_url, with CatalogoProduto showing as
        // ContentPage.
        Assert.Equal(menu.Select(e => e[1] is "CatalogoProduto" ? "ContentPage" : e[1]), Regex.Matches(outp, @"\((\w+)\) stack 4").Select(m => m.Groups[1].Value));
    }

    [Fact]
    public void Download_FillsEveryTable_ListsCounts()
    {
        // The 60-second wait gives the download time to finish before the last screen is read.
        var tela = AppRun.Last(Menu(server.Carregado(), "tap Sincronização", "tap Receber", "wait 60"));
        Assert.Contains("alert: INTEGRAÇÃO ---\n  *** CARGA FINALIZADA ***", tela);
        // Each result row "#n . Name | count" becomes a name-to-count entry.
        var linhas = Regex.Matches(tela, @"#\d+ . (.+) \| (\d+)").ToDictionary(m => m.Groups[1].Value, m => long.Parse(m.Groups[2].Value));
        Assert.Equal(46, linhas.Count);
        Assert.DoesNotContain(linhas, l => l.Key.StartsWith("Erro") || l.Value == 0);
        // Clientes must equal the server's customers of company 1 and seller 10.
        Assert.Equal(Conta("SELECT COUNT(*) FROM CLIENTE WHERE cli_emp_id = 1 AND cli_vend_id = 10"), linhas["Clientes"]);
    }

    /// <summary>
    /// With the "--offline" preference, the Receber button is shown disabled.
    /// </summary>
    [Fact]
    public void Download_Offline_ReceberIsDisabled() =>
        Assert.Contains("[Receber] (btDOWNLOAD) (disabled)", AppRun.Last(AppRun.Run(server.Carregado(), server.Prefs("--offline"), ServerFixture.Entrar.Append("tap Sincronização").ToArray())));

    [Fact]
    public void Backup_SendsTheDatabaseFile()
    {
        var data = server.Carregado();
        // The hash is taken from the app's receipt message.
        var m = Regex.Match(Menu(data, "tap Sincronização", "tap BACKUP", "answer SIM", "wait 5"), @"BACKUP RECEBIDO: (\S+) \(");
        // The server's ARQUIVO row under that hash holds the same size as the phone's database
        // file.
        Assert.Equal(new FileInfo(Path.Combine(data, "zenrorix.db3")).Length, Conta("SELECT arq_tamanho FROM ARQUIVO WHERE arq_hash = $1", m.Groups[1].Value));
    }

    [Fact]
    public void Messages_UnreadListed_TapMarksRead()
    {
        var data = server.Carregado();
        // A random id keeps the server row from clashing with rows left in the shared database.
        int id = Random.Shared.Next(100_000, 900_000);
        server.Rows("INSERT INTO MENSAGEM (msg_id, msg_texto, msg_lida, msg_usr_id_d) VALUES ($1, 'AVISO I3', 'N', 2)", id);
        // Locally, the unread message carries the server's id, while the read one keeps the
        // default id.
        Fone(data).InsertAll(new[] { new Mensagem { msg_id = id, msg_texto = "AVISO I3", msg_lida = "N" }, new Mensagem { msg_texto = "LIDA I3", msg_lida = "S" } });
        var outp = Menu(data, "tap Mensagens", "tap AVISO I3", "answer OK");
        // Only the unread message is listed.
        Assert.Matches(@"lstMSG\): 1 rows\s+#1 .*AVISO I3", Telas(outp)[3]);
        Assert.Contains($"MENSAGEM {id} MARCADA COMO LIDA", outp);
        Assert.Equal("S", Fone(data).Table<Mensagem>().Single(x => x.msg_id == id).msg_lida);
        // The server row is marked read too, not just the local one.
        Assert.Equal("S", server.Rows("SELECT msg_lida FROM MENSAGEM WHERE msg_id = $1", id)[0][0]);
    }

    [Fact]
    public void Links_ListSearchAndOpen()
    {
        var data = server.Carregado();
        // Two links inserted only on the phone.
        Fone(data).InsertAll(new[] { new UserLink { lnk_descr = "SUPORTE TECNICO", lnk_url = "https://suporte.example" },
            new UserLink { lnk_descr = "PORTAL DO VENDEDOR", lnk_url = "https://portal.example" } });
        var outp = Menu(data, "tap Links", "type edFIND portal", "tap PORTAL DO VENDEDOR");
        Assert.Matches(@"2 rows\s+#3 . PORTAL", Telas(outp)[3]);
        // The search text narrows the list to the one matching link.
        Assert.Contains("list (lstOBJ): 1 rows", Telas(outp)[4]);
        // The host prints the address instead of opening it.
        Assert.Contains("would open https://portal.example", outp);
    }

    [Fact]
    public void Preferences_LoadSave_PagesFollow()
    {
        var data = server.Carregado();
        // Screens: 3 is the first Preferences page, 4–10 the seven picks, 13 the reopened page,
        // and 16 the order filter.
        var telas = Telas(Menu(data, "tap Preferências", "pick dp01 2", "pick dp01a 2", "pick dp02 3", "pick dp03 2", "pick dp04 2", "pick dp05 1", "pick dp06 2",
            "tap SALVAR PREFERÊNCIAS", "answer OK", "tap Preferências", "back", "tap Pedidos", "tap filter.png"));
        // Before any pick, the loaded values show dp05 as "02.Não" and the last picker as
        // "01.Ficar na Cesta".
        Assert.Matches("\"02.Não\" \\(dp05\\)[^#]*#7 picker  = \"01.Ficar na Cesta\"", telas[3]);
        // The reopened page reads back the picked numbers in picker order.
        Assert.Equal("02 02 03 02 02 01 02", string.Join(" ", Regex.Matches(telas[13], "picker  = \"(\\d\\d)").Select(m => m.Groups[1].Value)));
        // The order filter's start date follows the saved preference: the first day of the current
        // month.
        Assert.Contains($"date 01/{DateTime.Now:MM/yyyy} (edDTA_INI)", telas[16]);
        Assert.Contains("\"cli_nome\": \"02.Fantasia\"", File.ReadAllText(Path.Combine(data, "preferences.json")));
    }

    [Fact]
    public async Task DataService_StripsTheServersNameWrapper()
    {
        // DataService reads the static base URL, so it must be set before use.
        App.UrlBase = server.Url;
        var ds = new DataService();
        var emb = await ds.Get_Query("query", "tabfreteemb", "qry=SELECT * FROM TAB_FRETE_EMB");
        // The query's answer deserializes directly as a list, with no name wrapper around it.
        Assert.Equal(Conta("SELECT COUNT(*) FROM TAB_FRETE_EMB"), JsonConvert.DeserializeObject<List<TabFreteEmb>>(emb).Count);
        // An unknown user's query yields an empty JSON array.
        Assert.Equal("[]", await ds.Get_Data("usuarioec", "usuario=999999"));
        // For the turnos query, the answer is still an object keyed "turno".
        Assert.StartsWith("{\"turno\":[", await ds.Get_Query("query", "turnos", "qry=SELECT * FROM TURNO"));
    }
}
