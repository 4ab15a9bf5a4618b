/*
 * Drives visits, photos, signatures, customer attachments and the order PDF through scripted app
 * runs against the shared ServerFixture. Each test starts from a copy of the loaded phone,
 * sometimes after Pick drops a file into its "pick" folder, and then checks the app output, the
 * server's VISITA and ARQUIVO tables, the files stored beside the server database and the phone's
 * zenrorix.db3. The command arrays spread Entrar and shared step lists, so every run logs in again
 * first. Server rows pile up across tests, so queries find each test's own rows by a note text
 * such as "i5 nova", by hash or by the newest arq_id.
 */
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;

namespace ZenroRix.Tests;

/// <summary>Visits, photos and signatures, attachments and the order PDF, from the app's start.</summary>
[Collection("Servidor")]
public class VisitPhotoTests(ServerFixture server)
{
    /// <summary>
    /// Downloads the visits, confirming both prompts, before any visit step.
    /// </summary>
    static readonly string[] Visitas = [.. ServerFixture.Entrar, "tap Visitas", "tap download.png", "answer SIM", "answer OK"];

    /// <summary>
    /// Saves a visit for the customer found by cli with note obs, adding three DETERGENTE when
    /// produto is true, then switches to A Enviar; the caller taps Enviar.
    /// </summary>
    static string[] Nova(string obs, bool produto, string cli = "MERCADO") => [.. Visitas, "tap NOVO", "type edFIND_CLI " + cli, "pick vis_tipo VISITA COMERCIAL",
        "type vis_obs " + obs, .. produto ? new[] { "tap Produtos", "type edPROD_DESCR DETERGENTE", "type prod_qtde 3", "tap Incluir" } : [],
        "tap Total", "tap SALVAR VISITA", "answer OK", "tap A Enviar"];

    /// <summary>
    /// Visit 2 of JOSE DA SILVA, which the tests treat as already finished.
    /// </summary>
    static readonly string[] Jose = [.. Visitas, "tap filter.png", "type edFIND JOSE"];
    static readonly string[] Cliente = [.. ServerFixture.Entrar, "tap Clientes", "type edCNPJ MERCADO", "tap MERCADO BOA VISTA LTDA"];
    /// <summary>
    /// Downloads the orders and filters from 40 days ago to yesterday before opening the MERCADO
    /// order.
    /// </summary>
    static readonly string[] Pedido = [.. ServerFixture.Entrar, "tap Pedidos", "tap download.png", "answer SIM", "answer OK", "tap filter.png",
        $"date edDTA_INI {DateTime.Now.AddDays(-40):dd/MM/yyyy}", $"date edDTA_FIM {DateTime.Now.AddDays(-1):dd/MM/yyyy}", "tap MERCADO BOA VISTA LTDA"];

    /// <summary>
    /// Prepends nothing: the arrays already start with Entrar.
    /// </summary>
    string Run(string data, IEnumerable<string> cmds) => AppRun.Run(data, server.Prefs(), cmds.ToArray());
    /// <summary>
    /// Uploaded files are stored in a "files" folder next to server.db, under the name in
    /// arq_caminho.
    /// </summary>
    string Files(string f) => Path.Combine(Path.GetDirectoryName(server.Db), "files", f);

    /// <summary>
    /// The hash is a LIKE pattern: "%" counts every visit file, "2" only visit 2's. COUNT comes
    /// back as long.
    /// </summary>
    long Arquivos(string hash) => (long)server.Rows("SELECT COUNT(*) FROM ARQUIVO WHERE arq_origem = 'vis' AND arq_hash LIKE $1", hash)[0][0];

    /// <summary>A loaded phone whose camera and file picker give the file name.</summary>
    string Pick(string name, byte[] bytes)
    {
        var data = server.Carregado();
        File.WriteAllBytes(Directory.CreateDirectory(Path.Combine(data, "pick")).FullName + "/" + name, bytes);
        return data;
    }

    /// <summary>A visit of the other company, which company 1's download leaves out, numbered as the phone's next new
    /// visit, with a note and a product of its own.</summary>
    void OutraVisita()
    {
        // If company 1's highest visit id is 5, the rows below use 6 for company 2, so company 1's
        // download leaves them out.
        var id = server.Rows("SELECT MAX(vis_id) + 1 FROM VISITA WHERE vis_cli_emp_id = $1", 1)[0][0];
        server.Rows("INSERT INTO VISITA (vis_id, vis_vis_id, vis_cli_emp_id) VALUES ($1, $1, $2)", id, 2);
        server.Rows("INSERT INTO VISITA_N (visn_vis_id, visn_nota) VALUES ($1, $2)", id, "OUTRA VISITA");
        server.Rows("INSERT INTO VISITA_P (visp_vis_id, visp_prod_descr, visp_qtde) VALUES ($1, $2, $3)", id, "OUTRA VISITA", 7);
    }

    /// <summary>
    /// Reads the first column of every row as strings.
    /// </summary>
    static List<string> Local(string data, string sql) => new SQLite.SQLiteConnection(Path.Combine(data, "zenrorix.db3")).QueryScalars<string>(sql);

    /// <summary>The PDF's content streams, inflated (the text stands in them as "(...) Tj").</summary>
    static string Pdf(byte[] pdf) => string.Concat(Regex.Matches(Encoding.Latin1.GetString(pdf), "stream\r?\n").Select(m =>
    {
        // Latin1 maps each byte to one char, so a match index is also a byte offset. Two bytes
        // past the keyword, the zlib header that FlateDecode data starts with, the raw deflate
        // data begins; a stream that isn't deflate data throws InvalidDataException and adds
        // nothing.
        try { return new StreamReader(new DeflateStream(new MemoryStream(pdf[(m.Index + m.Length + 2)..]), CompressionMode.Decompress), Encoding.Latin1).ReadToEnd(); }
        catch (InvalidDataException) { return ""; }
    }));

    [Fact]
    public void VisitList_DownloadsAndFiltersByDateAndStatus()
    {
        var outp = Run(server.Carregado(), [.. Visitas, "tap filter.png",
            $"date edDTA_INI {DateTime.Now.AddDays(-11):dd/MM/yyyy}", $"date edDTA_FIM {DateTime.Now.AddDays(-1):dd/MM/yyyy}", "tap A Enviar", "tap Enviadas"]);
        Assert.Contains("VISITAS SINCRONIZADAS !!!", outp);
        // [^2] is the A Enviar step's output, because Enviadas comes last.
        Assert.Contains("REGISTROS NÃO LOCALIZADOS", outp.Split("\n> ")[^2]);
        // [^>] keeps the match inside the last step's output, since the output parts are joined by
        // "> ".
        Assert.Matches("\"Reg 002\"[^>]*JOSE DA SILVA \\| Número 000002[^>]*MERCADO BOA VISTA LTDA \\| Número 000001", AppRun.Last(outp));
    }

    [Fact]
    public void NewVisit_IsSavedAndSent()
    {
        OutraVisita();
        var outp = Run(server.Carregado(), [.. Nova("i5 nova", true), "tap Enviar", "answer OK"]);
        Assert.Contains("1 VISITAS ENVIADAS", outp);
        Assert.Equal(new object[] { "1", 1L, "P", "DETERGENTE NEUTRO 500ML", 3.0 }, server.Rows("SELECT vis_cli_id, vis_tipo, vis_status, visp_prod_descr, visp_qtde" +
            " FROM VISITA JOIN VISITA_P ON visp_vis_id = vis_id WHERE vis_obs = $1", "i5 nova").Single());
        // None of the note rows OutraVisita stored may be joined to the visit the phone sent.
        Assert.Empty(server.Rows("SELECT visn_nota FROM VISITA_N JOIN VISITA ON visn_vis_id = vis_id WHERE vis_obs = $1", "i5 nova"));
    }

    [Fact]
    public void SendVisit_WithoutProducts_SendsNothing()
    {
        var outp = Run(server.Carregado(), [.. Nova("i5 vazia", false), "tap Enviar"]);
        Assert.Contains("0 VISITAS ENVIADAS", outp);
        Assert.Empty(server.Rows("SELECT vis_id FROM VISITA WHERE vis_obs = 'i5 vazia'"));
    }

    [Fact]
    public void CheckOut_FinishesAndSends()
    {
        var data = server.Carregado();
        // Written as "lat;lng"; the finished visit must reach the server with exactly these
        // coordinates.
        File.WriteAllText(Path.Combine(data, "gps.txt"), "-21.4321;-48.8765");
        var outp = Run(data, [.. Nova("i5 checkout", true), "tap FINALIZAR", "answer SIM", "answer OK"]);
        Assert.Contains("1 VISITAS ENVIADAS", outp);
        Assert.Equal(new object[] { "F", "S", 2L, -21.4321, -48.8765 },
            server.Rows("SELECT vis_status, vis_flg_send, vis_usr_id_fin, vis_lat, vis_lng FROM VISITA WHERE vis_obs = $1", "i5 checkout").Single());
    }

    [Fact]
    public void PhotoOfASentVisit_GoesUnderTheServersVisitId()
    {
        OutraVisita();
        var outp = Run(Pick("foto.jpg", [0xFF, 0xD8, 4]), [.. Nova("i13 foto", true, "SÃO JOÃO"), "tap Enviar", "answer OK",
            "tap filter.png", "type edFIND JOÃO", "tap Todas", "tap Docs", "tap camera_add.png", "tap ENVIAR", "answer SIM"]);
        Assert.Contains("1 Arquivos Enviados !!!", outp);
        // The photo's ARQUIVO hash must be the server's vis_id of the visit just sent, not a
        // number taken from the phone.
        Assert.Equal(1L, Arquivos(server.Rows("SELECT vis_id FROM VISITA WHERE vis_obs = $1", "i13 foto").Single()[0].ToString()));
    }

    [Fact]
    public void CheckOut_OfAFinishedVisit_IsRefused()
    {
        var outp = Run(server.Carregado(), [.. Jose, "tap FINALIZAR"]);
        Assert.Contains("*** VISITA JÁ FOI ENCERRADA ***", outp);
    }

    [Fact]
    public void EditVisit_KeepsClient_SignatureOpensFoto()
    {
        var data = server.Carregado();
        // "show" prints the screen, so the customer picker can be checked after Editar.
        var outp = Run(data, [.. Jose, "tap Editar", "show", "tap Total", "tap OBTER ASSINATURA", "answer OK", "back", "tap SALVAR VISITA", "answer OK"]);
        // [1] is everything after the show command.
        Assert.Contains("picker  = \"JOSE DA SILVA\" (dpCli)", outp.Split("\n> show\n")[1]);
        Assert.Contains("\"JOSE DA SILVA\" (lbTIT)", outp.Split("\n> tap OBTER ASSINATURA\n")[1]);
        Assert.Contains("*** VISITA SALVA ***", outp);
        // Saving must keep the customer id and the manager's note the row already had.
        Assert.Equal("4", Local(data, "SELECT vis_cli_id FROM Visita WHERE vis_id = 2").Single());
        Assert.Equal("OK", Local(data, "SELECT vis_obs_gestor FROM Visita WHERE vis_id = 2").Single());
    }

    [Fact]
    public void VisitPhotoAndSignature_AreSent()
    {
        var data = Pick("foto.jpg", [0xFF, 0xD8, 1]);
        var antes = Arquivos("2");
        var outp = Run(data, [.. Jose, "tap Docs", "tap camera_add.png", "tap edit.png", "draw oSIGN", "tap Obter Assinatura", "tap ENVIAR", "answer SIM"]);
        Assert.Contains("2 Arquivos Enviados !!!", outp);
        Assert.Equal(antes + 2, Arquivos("2"));
        var files = server.Rows("SELECT arq_caminho, arq_descr, arq_tipo FROM ARQUIVO WHERE arq_origem = 'vis' AND arq_hash = '2' ORDER BY arq_id DESC LIMIT 2");
        // f[1..] drops arq_caminho and compares the description and type.
        Assert.All(files, f => Assert.Equal(new object[] { "ANEXOS", "jpeg" }, f[1..]));
        // The picked photo starts with 0xFF, so only the drawn signature can carry PNG's
        // signature, the letters "PNG" at bytes 1 to 3.
        Assert.Contains(files, f => File.ReadAllBytes(Files((string)f[0]))[1..4].SequenceEqual("PNG"u8.ToArray()));
        Assert.Empty(Local(data, "SELECT fsto_arq FROM FileStorage"));
    }

    [Fact]
    public void Foto_SendsAndClearsOnlyItsRecord()
    {
        var data = Pick("foto.jpg", [0xFF, 0xD8, 2]);
        var antes = Arquivos("%");
        // Adds a photo to MERCADO's visit and one to JOSE's, sends only JOSE's, then clears the
        // screen's list.
        var outp = Run(data, [.. Visitas, "tap filter.png", "type edFIND MERCADO", "tap Docs", "tap camera_add.png", "back",
            "type edFIND JOSE", "tap Docs", "tap camera_add.png", "tap ENVIAR", "answer SIM", "answer OK", "tap camera_add.png", "tap Limpar", "answer SIM"]);
        Assert.Contains("1 Arquivos Enviados !!!", outp);
        Assert.Equal(antes + 1, Arquivos("%"));
        Assert.DoesNotContain("[Limpar]", AppRun.Last(outp));
        // Single() requires one visit row left, and it must not be visit 2's: sending and clearing
        // touched only JOSE's record.
        Assert.NotEqual("2", Local(data, "SELECT fsto_lnk_id FROM FileStorage WHERE fsto_lnk_tipo = 'vis'").Single());
    }

    [Fact]
    public void CustomerPhoto_HashIsCnpjAndTime_DescriptionWithoutAccents()
    {
        var data = Pick("cli.jpg", [0xFF, 0xD8, 3]);
        var outp = Run(data, [.. ServerFixture.Entrar, "tap Clientes", "type edCNPJ SÃO JOÃO", "tap COMERCIAL SÃO JOÃO LTDA",
            "tap Documentos", "tap camera_add.png", "tap ENVIAR", "answer SIM"]);
        Assert.Contains("1 Arquivos Enviados !!!", outp);
        var f = server.Rows("SELECT arq_descr, arq_hash FROM ARQUIVO WHERE arq_origem = $1 ORDER BY arq_id DESC LIMIT 1", "cli").Single();
        Assert.Equal("COMERCIAL SAO JOAO LTDA", f[0]);
        // The hash is the CNPJ, an underscore, an 8-digit date, a space and a 6-digit time.
        Assert.Matches(@"^77\.888\.999/0001-81_\d{8} \d{6}$", (string)f[1]);

        // A stored photo whose file is gone is reported, and the photos after it are still sent.
        ServerFixture.Query($"Data Source={data}/zenrorix.db3;Pooling=False", "INSERT INTO FileStorage (fsto_hash, fsto_arq, fsto_lnk_tipo, fsto_lnk_id) VALUES ($1, $2, $3, $4)",
            "x", Path.Combine(data, "gone.jpg"), "cli", "77.888.999/0001-81");
        outp = Run(data, [.. ServerFixture.Entrar, "tap Clientes", "type edCNPJ SÃO JOÃO", "tap COMERCIAL SÃO JOÃO LTDA",
            "tap Documentos", "tap camera_add.png", "tap ENVIAR", "answer SIM", "answer OK"]);
        Assert.Contains("Could not find file", outp);
        Assert.Contains("1 Arquivos Enviados !!!", outp);
    }

    [Fact]
    public void CustomerAttachment_IsSentAndListed()
    {
        var bytes = "%PDF-1.4 i5"u8.ToArray();
        var data = Pick("i5 anéxo.pdf", bytes);
        var outp = Run(data, [.. Cliente, "tap Anexos", "tap ENVIAR DOCUMENTOS", "answer SIM", "answer OK"]);
        // The name "i5 anéxo.pdf" reaches the prompt as i5anexo.pdf, with the space and the accent
        // removed.
        Assert.Contains("CONFIRMA O ENVIO DO ANEXO i5anexo.pdf ?", outp);
        Assert.Contains("[image pdf.png]", AppRun.Last(outp));
        // Last() takes the newest match when earlier runs left rows with this description.
        var f = server.Rows("SELECT arq_caminho, arq_tipo, arq_hash FROM ARQUIVO WHERE arq_origem = 'CLI' AND arq_descr = 'Anexos i5anexo.pdf'").Last();
        Assert.Equal(new object[] { "pdf", "1" }, f[1..]);
        // The stored file must match the picked bytes exactly.
        Assert.Equal(bytes, File.ReadAllBytes(Files((string)f[0])));
        var off = AppRun.Run(Pick("i5.pdf", bytes), new[] { "ZenroRix:UrlBase=http://127.0.0.1:" + AppRun.FreePort() }, [.. Cliente, "tap Anexos", "tap ENVIAR DOCUMENTOS", "answer SIM"]);
        Assert.Contains("SISTEMA EM MANUTENÇÃO", AppRun.Last(off)); // the server is unreachable: the failure is shown
    }

    [Fact]
    public void OrderPdf_IsShared()
    {
        var data = server.Carregado();
        var outp = Run(data, [.. Pedido, "tap Compartilhar", "answer COMPARTILHAR"]);
        Assert.Contains("share \"PEDIDO DE VENDA\"", outp);
        var texto = Pdf(File.ReadAllBytes(Directory.GetFiles(Path.Combine(data, "shared"), "*.pdf").Single()));
        // PDF string literals escape parentheses, hence \( and \) in the order number; 977,20 is
        // the order's total.
        foreach (var s in new[] { @"(000001 \(123\))", "(MERCADO BOA VISTA LTDA)", "(AGUA MINERAL 500ML)", "(DETERGENTE NEUTRO 500ML)", "(977,20)",
                                    "(DOCUMENTO GERADO COM UMA CÓPIA SEM LICENÇA DA BIBLIOTECA DE PDF)" })   // the PDF library is unlicensed
            Assert.Contains(s, texto);
    }

    [Fact]
    public void OrderPdf_ForPrinting_IsUploaded()
    {
        var outp = Run(server.Carregado(), [.. Pedido, "tap Imprimir", "answer IMPRIMIR"]);
        // The URL holds a space before its six digits; it is encoded as %20 before the download.
        var url = Regex.Match(outp, @"would open (http\S+/Files/\S+ \d{6}\.pdf)").Groups[1].Value;
        Assert.StartsWith(server.Url + "/Files/", url);
        Assert.Contains("977,20", Pdf(new HttpClient().GetByteArrayAsync(url.Replace(" ", "%20")).Result));
    }
}
