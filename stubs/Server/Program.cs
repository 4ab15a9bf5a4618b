// Stand-in for the tenant's sync server (ZenroRix), written from the app's calls: every endpoint that
// src/Services/DataService.cs (and Funcoes.Enviar_PosicaoGPS, EditarClienteVis.Get_CNPJ, EmailService,
// UsuarioApp, Integracao, ConsEmpresa ...) calls under {UrlBase}/api/, with the payloads it sends and
// the answers it reads, plus the ERP token call (Parametro API/TOTVS_IP points here) and /Files/{hash}
// (ShareContent opens App.UrlBase + "/Files/" + hash after POST api/sendfile).
// An ASP.NET Core minimal API on 127.0.0.1 over a SQLite file that, when new, is created from
// schema.sql and seed.sql shipped beside this program.
//
//   dotnet run --project stubs/Server -- --port 5099 --db /tmp/zr.db [--files DIR] [--token-hours 12]
//
// Nothing is canned: answers come from the database or are computed from what the app sends.

using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Data.Sqlite;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenroRix.StubServer;

var opcoes = Opcoes.Ler(args);
var banco = new Banco(opcoes.Db);
banco.Preparar(AppContext.BaseDirectory);
Directory.CreateDirectory(opcoes.Files);

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = Array.Empty<string>(), ContentRootPath = AppContext.BaseDirectory });
builder.WebHost.UseUrls($"http://127.0.0.1:{opcoes.Porta}");
builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = 1024L * 1024 * 1024);
builder.Services.Configure<FormOptions>(f => f.MultipartBodyLengthLimit = 1024L * 1024 * 1024);
builder.Logging.ClearProviders();
builder.Logging.AddSimpleConsole(o => o.SingleLine = true);
builder.Logging.SetMinimumLevel(LogLevel.Warning);

var app = builder.Build();
var api = new Api(banco, opcoes);

// The app joins "{UrlBase}/api/" itself: a UrlBase that ends with "/" gives "//api/...". Collapse
// repeated slashes, then log one line per request.
app.Use(async (ctx, next) =>
{
    var p = ctx.Request.Path.Value ?? "";
    if (p.Contains("//")) ctx.Request.Path = new PathString(Regex.Replace(p, "/{2,}", "/"));
    await next();
    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {ctx.Request.Method} {ctx.Request.Path}{Api.Encurtar(ctx.Request.QueryString.Value, 160)} -> {ctx.Response.StatusCode}");
});
app.UseRouting();   // after the slash clean-up, so routes see the cleaned path

// ---- login --------------------------------------------------------------------------------------
app.MapPost("/api/auth", H(c => api.Auth(c, "USER")));
app.MapPost("/api/authcliente", H(c => api.Auth(c, "CUSTOMER")));
app.MapPost("/api/recoverpass", H(api.RecoverPass));

// ---- SQL ----------------------------------------------------------------------------------------
app.MapGet("/api/query", api.GetQuery);
app.MapPost("/api/query", H(api.PostQuery));

// ---- data downloads ---------------------------------------------------------------------------------
app.MapGet("/api/cnpj", api.Cnpj);
app.MapGet("/api/{endpoint}", api.GetData);

// ---- uploads ------------------------------------------------------------------------------------------
app.MapPost("/api/mensagem", H(api.Mensagem));
app.MapPost("/api/uploadpedido", H(api.UploadPedido));
app.MapPost("/api/pedidostatus", H(api.PedidoStatus));
app.MapDelete("/api/orcvda", api.ExcluirPedido);
app.MapPost("/api/pedidoimposto", H(api.PedidoImposto));
app.MapPost("/api/pedidomargem", H(api.PedidoMargem));
app.MapPost("/api/produtoestoque", H(api.ProdutoEstoque));
app.MapPost("/api/pedidocorte", H(api.PedidoCorte));
app.MapPost("/api/clientegps", H(api.ClienteGps));
app.MapPost("/api/clientecont", H(api.ClienteCont));
app.MapPost("/api/clientevis", H(api.ClienteVis));
app.MapPost("/api/uploados", H(api.UploadOS));
app.MapPost("/api/uploadvis", H(api.UploadVis));
app.MapPost("/api/uploadfile", H(api.UploadFile));
app.MapPost("/api/sendfile", H(api.SendFile));
app.MapPost("/api/sendbackup", H(api.SendBackup));
app.MapGet("/Files/{**hash}", api.Arquivo);

// ---- ERP (TOTVS) token: DataService.Totvs_Auth posts to {API/TOTVS_IP}/rest/api/oauth2/v1/token ----
app.MapPost("/rest/api/oauth2/v1/token", api.TotvsToken);

// Handlers that take only the HttpContext and return Task<IResult> must be given as a Delegate,
// or minimal APIs take them for a RequestDelegate and drop the result.
static Delegate H(Func<HttpContext, Task<IResult>> f) => f;

Console.WriteLine($"ZenroRix sync-server stand-in on http://127.0.0.1:{opcoes.Porta}  db={opcoes.Db}  files={opcoes.Files}");
app.Run();

namespace ZenroRix.StubServer
{
    public class Opcoes
    {
        public int Porta = 5099;
        public string Db = Path.Combine(Path.GetTempPath(), "zenrorix-server.db");
        public string Files;
        public double HorasToken = 12;

        public static Opcoes Ler(string[] args)
        {
            var o = new Opcoes();
            for (int i = 0; i < args.Length; i++)
            {
                string v = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port": o.Porta = int.Parse(v); i++; break;
                    case "--db": o.Db = Path.GetFullPath(v); i++; break;
                    case "--files": o.Files = Path.GetFullPath(v); i++; break;
                    case "--token-hours": o.HorasToken = double.Parse(v, CultureInfo.InvariantCulture); i++; break;
                    default: throw new ArgumentException($"unknown argument {args[i]} (use --port N --db FILE [--files DIR] [--token-hours H])");
                }
            }
            o.Files ??= Path.Combine(Path.GetDirectoryName(o.Db) ?? ".", "files");
            return o;
        }
    }

    /// <summary>The SQLite file: created from schema.sql + seed.sql when new; runs SQL and returns rows.</summary>
    public class Banco
    {
        private readonly string _cs;
        private readonly string _arquivo;
        public readonly object Trava = new();

        public Banco(string arquivo)
        {
            _arquivo = arquivo;
            _cs = new SqliteConnectionStringBuilder { DataSource = arquivo, Mode = SqliteOpenMode.ReadWriteCreate, DefaultTimeout = 30 }.ToString();
        }

        public void Preparar(string pasta)
        {
            if (File.Exists(_arquivo) && new FileInfo(_arquivo).Length > 0) return;
            Directory.CreateDirectory(Path.GetDirectoryName(_arquivo) ?? ".");
            using var c = Abrir();
            using var tx = c.BeginTransaction();
            foreach (var f in new[] { "schema.sql", "seed.sql" })
            {
                using var cmd = c.CreateCommand();
                cmd.Transaction = tx;
                cmd.CommandText = File.ReadAllText(Path.Combine(pasta, f));
                cmd.ExecuteNonQuery();
            }
            tx.Commit();
            Console.WriteLine($"created {_arquivo} from schema.sql and seed.sql");
        }

        public SqliteConnection Abrir()
        {
            var c = new SqliteConnection(_cs);
            c.Open();
            return c;
        }

        public static SqliteCommand Cmd(SqliteConnection c, string sql, params (string, object)[] ps)
        {
            var cmd = c.CreateCommand();
            cmd.CommandText = sql;
            foreach (var (n, v) in ps) cmd.Parameters.AddWithValue(n, v ?? DBNull.Value);
            return cmd;
        }

        /// <summary>Rows as ordered (column, value) lists, with the column names as the SQL gives them.
        /// A name repeated in one row (t.* plus an alias of the same name) keeps its last value.</summary>
        public static List<List<KeyValuePair<string, object>>> Linhas(SqliteConnection c, string sql, params (string, object)[] ps)
        {
            var ret = new List<List<KeyValuePair<string, object>>>();
            using var cmd = Cmd(c, sql, ps);
            using var r = cmd.ExecuteReader();
            while (r.Read())
            {
                var row = new List<KeyValuePair<string, object>>();
                for (int i = 0; i < r.FieldCount; i++)
                {
                    var v = r.IsDBNull(i) ? null : r.GetValue(i);
                    if (v is byte[] b) v = Convert.ToBase64String(b);
                    var name = r.GetName(i);
                    int k = row.FindIndex(x => string.Equals(x.Key, name, StringComparison.OrdinalIgnoreCase));
                    if (k >= 0) row[k] = new(row[k].Key, v); else row.Add(new(name, v));
                }
                ret.Add(row);
            }
            return ret;
        }

        public static object Valor(SqliteConnection c, string sql, params (string, object)[] ps)
        {
            using var cmd = Cmd(c, sql, ps);
            var v = cmd.ExecuteScalar();
            return v is DBNull ? null : v;
        }

        public static int Exec(SqliteConnection c, string sql, params (string, object)[] ps)
        {
            using var cmd = Cmd(c, sql, ps);
            return cmd.ExecuteNonQuery();
        }

        public static HashSet<string> Colunas(SqliteConnection c, string tabela)
        {
            var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var row in Linhas(c, $"PRAGMA table_info(\"{tabela}\")"))
                set.Add(Convert.ToString(row.First(x => x.Key == "name").Value));
            return set;
        }

        /// <summary>Inserts the properties of a JSON object whose names are columns of the table
        /// (case-insensitive); nested arrays/objects are left out. Values are parameters.</summary>
        public static void Inserir(SqliteConnection c, string tabela, JObject obj, IDictionary<string, object> fixos = null)
        {
            var cols = Colunas(c, tabela);
            var vals = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var p in obj.Properties())
                if (cols.Contains(p.Name) && p.Value is JValue jv) vals[p.Name] = Simples(jv);
            if (fixos != null)
                foreach (var kv in fixos) if (cols.Contains(kv.Key)) vals[kv.Key] = kv.Value;
            if (vals.Count == 0) return;
            var nomes = vals.Keys.ToList();
            var sql = $"INSERT INTO {tabela} ({string.Join(",", nomes)}) VALUES ({string.Join(",", nomes.Select((_, i) => "@p" + i))})";
            Exec(c, sql, nomes.Select((n, i) => ("@p" + i, vals[n])).ToArray());
        }

        public static object Simples(JValue v) => v.Type switch
        {
            JTokenType.Null or JTokenType.Undefined => null,
            JTokenType.Boolean => (bool)v ? 1L : 0L,
            JTokenType.Integer => Convert.ToInt64(v.Value, CultureInfo.InvariantCulture),
            JTokenType.Float => Convert.ToDouble(v.Value, CultureInfo.InvariantCulture),
            JTokenType.Date => ((DateTime)v.Value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
            _ => Convert.ToString(v.Value, CultureInfo.InvariantCulture),
        };
    }

    /// <summary>The few SQL Server forms the app's SQL uses, turned into SQLite before running.</summary>
    public static class Dialeto
    {
        // "date" of a text column whichever way it is stored: 'dd/MM/yyyy[ ...]' or ISO 'yyyy-MM-dd[T...]'.
        public static string DataIso(string col) =>
            $"(CASE WHEN {col} LIKE '__/__/____%' THEN substr({col},7,4)||'-'||substr({col},4,2)||'-'||substr({col},1,2) ELSE substr({col},1,10) END)";

        private static readonly Regex CastDate = new(@"\bCAST\s*\(\s*([A-Za-z_][\w\.]*)\s+AS\s+DATE\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex Literal8 = new(@"(>=|<=|>|<)\s*'(\d{4})(\d{2})(\d{2})'");

        /// <summary>1. CAST(col AS DATE) -> the column's date as 'yyyy-MM-dd' text;
        /// 2. a 'yyyyMMdd' literal after >=, <=, >, < -> 'yyyy-MM-dd' (SQL Server reads it as a date).</summary>
        public static string Traduzir(string sql)
        {
            // Only these two forms are rewritten. Any other SQL Server syntax in qry, such as
            // SELECT TOP n or GETDATE(), reaches SQLite unchanged and fails there as a
            // SqliteException. GetQuery and PostQuery answer that with a 400, where SQL Server
            // would run the query.
            sql = CastDate.Replace(sql, m => DataIso(m.Groups[1].Value));
            // A 'yyyyMMdd' literal after = or inside BETWEEN is left as it is. SQLite then
            // compares it as plain text with the stored 'yyyy-MM-dd' or 'dd/MM/yyyy' text, whereas
            // SQL Server converts such a literal to a date when it is compared with a date column.
            sql = Literal8.Replace(sql, m =>
            {
                var s = $"{m.Groups[2].Value}-{m.Groups[3].Value}-{m.Groups[4].Value}";
                return DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _)
                    ? $"{m.Groups[1].Value} '{s}'" : m.Value;
            });
            return sql;
        }

        /// <summary>Wrapper name the app strips from a GET api/query answer: the first FROM table,
        /// lower case, without underscores (FORM_CFG -> formcfg, Mov_Vda -> movvda).</summary>
        public static string NomeTabela(string sql)
        {
            var m = Regex.Match(sql, @"\bFROM\s+\[?([A-Za-z_][\w\.]*)\]?", RegexOptions.IgnoreCase);
            if (!m.Success) return "query";
            var t = m.Groups[1].Value;
            if (t.Contains('.')) t = t[(t.LastIndexOf('.') + 1)..];
            return t.Replace("_", "").ToLowerInvariant();
        }
    }

    /// <summary>A GET data endpoint: its table and the columns the query-string filters apply to.</summary>
    public record Ep(string Nome, string Tabela, string Emp = null, string Vend = null, string Cli = null,
        string Data = null, string Sit = null, string Usr = null, string Pai = null, string[] Chave = null, string[] ChavePai = null);

    public class Api
    {
        private readonly Banco _db;
        private readonly Opcoes _op;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public Api(Banco db, Opcoes op) { _db = db; _op = op; }

        // ============================================================================================
        // GET data endpoints (DataService.Get_Data): the app strips {"<endpoint>": and "]}".
        // ============================================================================================
        private static readonly Dictionary<string, Ep> Endpoints = new Ep[]
        {
            new("parametro", "PAR_SYS"),
            new("tabgen", "TAB_GEN"),
            new("turno", "TURNO"),
            new("userobjs", "USER_OBJ"),
            new("usuarioec", "USUARIO_EC", Emp: "usec_emp_id", Usr: "usec_usr_id"),
            new("appmenu", "APP_MENU"),
            new("grpcli", "GRP_CLI", Emp: "grpc_emp_id"),
            new("operfat", "OPER_FAT", Emp: "opft_emp_id"),
            new("operfatf", "OPER_FAT_F", Emp: "opfp_opft_emp_id"),
            new("operfatc", "OPER_FAT_C", Emp: "opcv_opft_emp_id"),
            new("operfattp", "OPER_FAT_TP", Emp: "optp_opft_emp_id"),
            new("formapgto", "FORMA_PGTO", Emp: "fpg_emp_id"),
            new("condvcto", "COND_VCTO", Emp: "cvto_emp_id"),
            new("condvctof", "COND_VCTO_F", Emp: "cvfp_cvto_emp_id"),
            new("formacvto", "FORMA_CVTO", Emp: "fpcv_emp_id"),
            new("rederegra", "REDE_REGRA", Emp: "redr_rede_emp_id"),
            new("estrcom", "ESTR_COM", Emp: "ec_emp_id"),
            new("rota", "ROTA", Emp: "rot_emp_id"),
            new("segmento", "SEGMENTO", Emp: "seg_emp_id"),
            new("ramoatv", "RAMO_ATV", Emp: "ratv_emp_id"),
            new("transp", "TRANSP", Emp: "tra_emp_id"),
            new("cliente", "CLIENTE", Emp: "cli_emp_id", Vend: "cli_vend_id", Cli: "cli_id"),
            new("clientevis", "CLIENTE_VIS", Emp: "cli_emp_id", Vend: "cli_vend_id"),
            new("clientedesc", "CLIENTE_DESC", Emp: "cdes_cli_emp_id", Cli: "cdes_cli_id"),
            new("clientedescgrp", "CLIENTE_DESC_GRP", Emp: "cdes_cli_emp_id", Cli: "cdes_cli_id"),
            new("clientejornada", "CLIENTE_JORNADA", Emp: "clij_cli_emp_id", Cli: "clij_cli_id"),
            new("linprod", "LIN_PROD", Emp: "lin_emp_id"),
            new("produto", "PRODUTO", Emp: "prod_emp_id"),
            new("tabpreco", "TAB_PRECO", Emp: "tprc_emp_id"),
            new("tabprecop", "TAB_PRECO_P", Emp: "tprc_tprc_emp_id"),
            new("tabprecofx", "TAB_PRECO_FX", Emp: "tpfx_tprc_emp_id"),
            new("tabdesc", "TAB_DESC", Emp: "tdes_emp_id"),
            new("tabdescfx", "TAB_DESC_FX", Emp: "tdfx_tdes_emp_id"),
            new("tabfrete", "TAB_FRETE", Emp: "tfre_emp_id"),
            new("tabfreteloc", "TAB_FRETE_LOC", Emp: "tflo_tfre_emp_id"),
            new("crec", "CREC", Emp: "crec_emp_id", Vend: "crec_vend_id", Cli: "crec_cli_id"),
            new("movvda", "MOV_VDA", Emp: "mvda_pedf_emp_id", Vend: "mvda_vend_id", Cli: "mvda_cli_id"),
            new("metavda", "META_VDA", Vend: "vendedor_cod", Cli: "cliente_cod"),
            new("maoobra", "MAO_OBRA"),
            new("grpbem", "GRP_BEM"),
            new("bem", "BEM"),
            new("equipamento", "EQUIPAMENTO", Cli: "eqpt_cli_id"),
            new("grppesq", "GRP_PESQ"),
            new("pesq", "PESQ", Emp: "pesq_emp_id"),
            new("pesqc", "PESQ_C", Emp: "pesc_pesq_emp_id"),
            new("pesqp", "PESQ_P", Emp: "pesp_pesq_emp_id"),
            new("orcvda", "ORC_VDA", Emp: "orc_emp_id", Vend: "orc_vend_id", Cli: "orc_cli_id", Data: "orc_dta_emis", Sit: "orc_situacao"),
            new("orcvdap", "ORC_VDA_P", Pai: "orcvda", Chave: new[] { "orcp_orc_emp_id", "orcp_orc_id" }, ChavePai: new[] { "orc_emp_id", "orc_id" }),
            new("pedidostatus", "ORC_VDA_S", Sit: "orcs_situacao", Pai: "orcvda", Chave: new[] { "orcs_orc_emp_id", "orcs_orc_id" }, ChavePai: new[] { "orc_emp_id", "orc_id" }),
            new("ordemserv", "ORDEM_SERV", Emp: "os_emp_id", Vend: "os_vend_id", Cli: "os_cli_id", Data: "os_dta_emis", Sit: "os_status"),
            new("ordemservb", "ORDEM_SERV_B", Pai: "ordemserv", Chave: new[] { "osb_os_id" }, ChavePai: new[] { "os_id" }),
            new("ordemservd", "ORDEM_SERV_D", Pai: "ordemserv", Chave: new[] { "osd_os_id" }, ChavePai: new[] { "os_id" }),
            new("ordemserve", "ORDEM_SERV_E", Pai: "ordemserv", Chave: new[] { "ose_os_id" }, ChavePai: new[] { "os_id" }),
            new("ordemservm", "ORDEM_SERV_M", Pai: "ordemserv", Chave: new[] { "osm_os_id" }, ChavePai: new[] { "os_id" }),
            new("ordemservp", "ORDEM_SERV_P", Pai: "ordemserv", Chave: new[] { "osp_os_id" }, ChavePai: new[] { "os_id" }),
        }.ToDictionary(e => e.Nome, StringComparer.OrdinalIgnoreCase);

        /// <summary>Who `usuario=` is: a USER (USUARIO; a seller — NIVEL_EC 1 with ID_EC — sees his own
        /// customers' data) or a CUSTOMER login (USUARIO_CLIENTE; sees his own customer's data).</summary>
        private class Chamador { public long? Vend; public long? CliEmp; public long? Cli; }

        private static Chamador Resolver(SqliteConnection c, string usuario)
        {
            var ch = new Chamador();
            if (!long.TryParse(usuario, out var id)) return ch;
            var u = Banco.Linhas(c, "SELECT NIVEL_EC, ID_EC FROM USUARIO WHERE ID_USUARIO = @id", ("@id", id)).FirstOrDefault();
            if (u != null)
            {
                var nivel = Convert.ToString(u[0].Value);
                if (nivel == "1" && u[1].Value != null) ch.Vend = Convert.ToInt64(u[1].Value);
                return ch;
            }
            var k = Banco.Linhas(c, "SELECT CLI_EMP_ID, CLI_ID FROM USUARIO_CLIENTE WHERE ID_USUARIO_CLI = @id", ("@id", id)).FirstOrDefault();
            if (k != null) { ch.CliEmp = Convert.ToInt64(k[0].Value); ch.Cli = Convert.ToInt64(k[1].Value); }
            return ch;
        }

        private static string DataParam(string ddMMyyyy)
        {
            if (string.IsNullOrWhiteSpace(ddMMyyyy)) return null;
            foreach (var f in new[] { "dd/MM/yyyy", "d/M/yyyy", "yyyy-MM-dd", "yyyyMMdd" })
                if (DateTime.TryParseExact(ddMMyyyy.Trim(), f, Inv, DateTimeStyles.None, out var d)) return d.ToString("yyyy-MM-dd", Inv);
            return null;
        }

        /// <summary>WHERE conditions of an endpoint for the query string given (parameters added to ps).</summary>
        private List<string> Filtros(SqliteConnection c, Ep ep, IQueryCollection q, List<(string, object)> ps, string alias)
        {
            var w = new List<string>();
            string col(string x) => alias == null ? x : $"{alias}.{x}";
            string p(object v) { var n = $"@f{ps.Count}"; ps.Add((n, v)); return n; }

            if (ep.Pai != null)
            {
                var pai = Endpoints[ep.Pai];
                var sub = Filtros(c, pai, q, ps, "pai");
                w.Add($"({string.Join(",", ep.Chave.Select(col))}) IN (SELECT {string.Join(",", ep.ChavePai.Select(x => "pai." + x))} FROM {pai.Tabela} pai"
                      + (sub.Count > 0 ? " WHERE " + string.Join(" AND ", sub) : "") + ")");
            }
            if (ep.Emp != null && long.TryParse(q["empresa"], out var emp)) w.Add($"{col(ep.Emp)} = {p(emp)}");
            if (ep.Usr != null && long.TryParse(q["usuario"], out var usr)) w.Add($"{col(ep.Usr)} = {p(usr)}");
            if (ep.Pai == null)
            {
                var ch = Resolver(c, q["usuario"]);
                if (ep.Vend != null && ch.Vend != null) w.Add($"{col(ep.Vend)} = {p(ch.Vend)}");
                if (ep.Cli != null && ch.Cli != null)
                {
                    w.Add($"{col(ep.Cli)} = {p(ch.Cli)}");
                    if (ep.Emp != null) w.Add($"{col(ep.Emp)} = {p(ch.CliEmp)}");
                }
            }
            // cliente&cnpj=: a CUSTOMER login id (what the app sends: App.USR.usr_id) or a CNPJ/CPF.
            if (ep.Nome == "cliente" && !string.IsNullOrWhiteSpace(q["cnpj"]))
            {
                string cnpj = q["cnpj"].ToString().Trim();
                var k = long.TryParse(cnpj, out var idc)
                    ? Banco.Linhas(c, "SELECT CLI_EMP_ID, CLI_ID FROM USUARIO_CLIENTE WHERE ID_USUARIO_CLI = @i", ("@i", idc)).FirstOrDefault() : null;
                if (k != null) w.Add($"{col("cli_emp_id")} = {p(k[0].Value)} AND {col("cli_id")} = {p(k[1].Value)}");
                else
                {
                    var dig = Digitos(cnpj);
                    w.Add($"(replace(replace(replace({col("cli_cnpj")},'.',''),'/',''),'-','') = {p(dig)} OR replace(replace({col("cli_cpf")},'.',''),'-','') = {p(dig)})");
                }
            }
            if (ep.Data != null)
            {
                var ini = DataParam(q["dta_ini"]); var fim = DataParam(q["dta_fim"]);
                if (ini != null) w.Add($"{Dialeto.DataIso(col(ep.Data))} >= {p(ini)}");
                if (fim != null) w.Add($"{Dialeto.DataIso(col(ep.Data))} <= {p(fim)}");
            }
            if (ep.Sit != null && !string.IsNullOrWhiteSpace(q["situacao"])) w.Add($"{col(ep.Sit)} = {p(q["situacao"].ToString())}");
            return w;
        }

        public IResult GetData(string endpoint, HttpContext ctx)
        {
            endpoint = endpoint.ToLowerInvariant();
            var q = ctx.Request.Query;
            using var c = _db.Abrir();
            List<List<KeyValuePair<string, object>>> linhas;
            if (endpoint == "empresa")
                linhas = Empresas(c, q["usuario"]);
            else if (Endpoints.TryGetValue(endpoint, out var ep))
            {
                var ps = new List<(string, object)>();
                var w = Filtros(c, ep, q, ps, null);
                linhas = Banco.Linhas(c, $"SELECT * FROM {ep.Tabela}" + (w.Count > 0 ? " WHERE " + string.Join(" AND ", w) : "") + " ORDER BY rowid", ps.ToArray());
                if (endpoint == "parametro")
                {
                    var url = $"{ctx.Request.Scheme}://{ctx.Request.Host}";
                    foreach (var l in linhas)
                        for (int i = 0; i < l.Count; i++)
                            if (l[i].Value is string s && s.Contains("{{SERVER_URL}}")) l[i] = new(l[i].Key, s.Replace("{{SERVER_URL}}", url));
                }
            }
            else
                return Json(new { status = "false", message = $"ENDPOINT {endpoint} NÃO DISPONÍVEL" }, 404);

            return Texto("{\"" + endpoint + "\":" + JsonLinhas(linhas, omitirNulos: true) + "}");
        }

        /// <summary>GET api/empresa: EMPRESA in the Empresa model's names. usuario=1 (the app's admin id,
        /// also what it sends for non-USER logins) or an administrator sees every company; another user
        /// the companies of his USUARIO_DIREITO rows.</summary>
        private static List<List<KeyValuePair<string, object>>> Empresas(SqliteConnection c, string usuario)
        {
            const string sel = "SELECT ID_EMPRESA AS emp_id, TENANT_ID AS emp_tenant_id, FANTASIA AS emp_nome, CNPJ AS emp_cnpj, IMAGEM AS emp_imagem, " +
                               "SMTP_SERVER AS emp_smtp_server, SMTP_PORT AS emp_smtp_port, SMTP_TIMEOUT AS emp_smtp_timeout, SMTP_AUTH AS emp_smtp_auth, " +
                               "SMTP_SSL AS emp_smtp_ssl, SMTP_USER AS emp_smtp_user, SMTP_PASS AS emp_smtp_pass FROM EMPRESA e";
            long.TryParse(usuario, out var id);
            var adm = id == 1 || Convert.ToString(Banco.Valor(c, "SELECT IS_ADMINISTRADOR FROM USUARIO WHERE ID_USUARIO = @u", ("@u", id))) == "1";
            if (adm) return Banco.Linhas(c, sel + " ORDER BY ID_EMPRESA");
            var cliEmp = Banco.Valor(c, "SELECT CLI_EMP_ID FROM USUARIO_CLIENTE WHERE ID_USUARIO_CLI = @u", ("@u", id));
            if (cliEmp != null) return Banco.Linhas(c, sel + " WHERE ID_EMPRESA = @e ORDER BY ID_EMPRESA", ("@e", cliEmp));
            return Banco.Linhas(c, sel + " WHERE EXISTS (SELECT 1 FROM USUARIO_DIREITO d WHERE d.NIVEL = 1 AND d.TIPO = 1 AND d.ID_USUARIO = @u AND d.ID_DIREITO = e.ID_EMPRESA) ORDER BY ID_EMPRESA", ("@u", id));
        }

        // ============================================================================================
        // SQL: GET api/query?qry=<raw SQL>[&usuario=] and POST api/query {qry, font, name, pageNumber, limit}
        // ============================================================================================

        /// <summary>The app puts the SQL in the query string without encoding it: read the raw string,
        /// split only at "&name=" of a plain parameter name, and unescape %xx (a '+' stays a '+').</summary>
        private static Dictionary<string, string> QueryBruta(HttpRequest req)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var raw = req.QueryString.Value ?? "";
            if (raw.StartsWith("?")) raw = raw[1..];
            foreach (var parte in Regex.Split(raw, @"&(?=[A-Za-z_]+=)"))
            {
                int i = parte.IndexOf('=');
                if (i <= 0) continue;
                d[parte[..i]] = Uri.UnescapeDataString(parte[(i + 1)..]);
            }
            return d;
        }

        public IResult GetQuery(HttpContext ctx)
        {
            var q = QueryBruta(ctx.Request);
            if (!q.TryGetValue("qry", out var sql) || string.IsNullOrWhiteSpace(sql))
                return Json(new { status = "erro", message = "qry VAZIO" }, 400);
            try
            {
                using var c = _db.Abrir();
                var linhas = Banco.Linhas(c, Dialeto.Traduzir(sql));
                return Texto("{\"" + Dialeto.NomeTabela(sql) + "\":" + JsonLinhas(linhas, omitirNulos: true) + "}");
            }
            catch (SqliteException ex)
            {
                Console.WriteLine($"  SQL error: {ex.Message}\n  SQL: {sql}");
                return Json(new { status = "erro", message = ex.Message }, 400);
            }
        }

        public async Task<IResult> PostQuery(HttpContext ctx)
        {
            var corpo = await Corpo(ctx);
            string sql;
            try { sql = (string)JObject.Parse(corpo)["qry"]; }
            catch (Exception) { return Json(new { status = "erro", message = "CORPO INVÁLIDO: esperado {qry, font}" }, 400); }
            if (string.IsNullOrWhiteSpace(sql)) return Json(new { status = "erro", message = "qry VAZIO" }, 400);
            try
            {
                using var c = _db.Abrir();
                return Texto(JsonLinhas(Banco.Linhas(c, Dialeto.Traduzir(sql)), omitirNulos: false));
            }
            catch (SqliteException ex)
            {
                Console.WriteLine($"  SQL error: {ex.Message}\n  SQL: {sql}");
                return Json(new { status = "erro", message = ex.Message }, 400);
            }
        }

        /// <summary>Rows as a JSON array of objects. Numbers of a column that holds both integers and
        /// reals are all written as reals, so a reader that types a column from its first row holds.</summary>
        public static string JsonLinhas(List<List<KeyValuePair<string, object>>> linhas, bool omitirNulos)
        {
            var reais = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var l in linhas) foreach (var kv in l) if (kv.Value is double) reais.Add(kv.Key);
            var sb = new StringBuilder();
            using (var sw = new StringWriter(sb, Inv))
            using (var w = new JsonTextWriter(sw))
            {
                w.WriteStartArray();
                foreach (var l in linhas)
                {
                    w.WriteStartObject();
                    foreach (var kv in l)
                    {
                        if (kv.Value == null && omitirNulos) continue;
                        w.WritePropertyName(kv.Key);
                        if (kv.Value is long n && reais.Contains(kv.Key)) w.WriteValue((double)n);
                        else w.WriteValue(kv.Value);
                    }
                    w.WriteEndObject();
                }
                w.WriteEndArray();
            }
            return sb.ToString();
        }

        // ============================================================================================
        // Login
        // ============================================================================================
        public static string Sha256(string s) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(s ?? ""))).ToLowerInvariant();
        public static string Digitos(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
        private static string Agora() => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", Inv);
        private static string Token(int bytes = 32) => Convert.ToBase64String(RandomNumberGenerator.GetBytes(bytes)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        public async Task<IResult> Auth(HttpContext ctx, string tipo)
        {
            var corpo = await Corpo(ctx);
            JObject a;
            try { a = JObject.Parse(corpo); } catch (Exception) { return Json(new { authenticated = false }, 400); }
            string tenant = (string)a["TenantId"] ?? "", email = ((string)a["Email"] ?? "").Trim(), senha = (string)a["Senha"] ?? "";
            var negado = Json(new { authenticated = false, accessToken = (string)null, expiration = (string)null });

            using var c = _db.Abrir();
            var criado = DateTime.Now;
            var expira = criado.AddHours(_op.HorasToken);
            var tk = Token();
            JObject u;
            if (tipo == "USER")
            {
                var r = Banco.Linhas(c, @"SELECT u.*, g.GRPU_DESCR, t.tur_hora_ini, t.tur_hora_fim FROM USUARIO u
                                          LEFT JOIN GRUPO_USR g ON g.GRPU_ID = u.GRPU_ID LEFT JOIN TURNO t ON t.tur_id = u.TURNO
                                          WHERE upper(u.TENANT_ID) = upper(@t) AND (lower(u.EMAIL) = lower(@e) OR lower(u.LOGIN) = lower(@e))",
                                     ("@t", tenant), ("@e", email)).FirstOrDefault();
                if (r == null) return negado;
                var v = r.ToDictionary(x => x.Key, x => x.Value, StringComparer.OrdinalIgnoreCase);
                if (Convert.ToInt64(v["ATIVO"] ?? 0L) != 1 || !string.Equals(Convert.ToString(v["SENHA"]), Sha256(senha), StringComparison.OrdinalIgnoreCase)) return negado;
                string s(string k) => v.TryGetValue(k, out var x) && x != null ? Convert.ToString(x, Inv) : "";
                u = new JObject
                {
                    ["usr_id"] = s("ID_USUARIO"), ["usr_tenant_id"] = s("TENANT_ID"), ["usr_tipo_login"] = "USER", ["usr_login"] = s("LOGIN"),
                    ["usr_nome"] = s("NOME"), ["usr_email"] = s("EMAIL"), ["usr_token_login"] = s("TOKEN_LOGIN"),
                    ["usr_emp_default"] = s("EMP_DEFAULT"), ["usr_fil_default"] = s("FIL_DEFAULT"), ["usr_id_ec"] = s("ID_EC"),
                    ["usr_role_id"] = s("ROLE_ID"), ["usr_nivel"] = s("IS_ADMINISTRADOR"), ["usr_nivel_ec"] = s("NIVEL_EC"),
                    ["usr_nivel_est"] = s("NIVEL_EST"), ["usr_nivel_log"] = s("NIVEL_LOG"), ["usr_nivel_serv"] = s("NIVEL_SERV"),
                    ["usr_turno"] = s("TURNO"), ["usr_tur_hora_ini"] = Convert.ToDouble(v["tur_hora_ini"] ?? 0.0, Inv), ["usr_tur_hora_fim"] = Convert.ToDouble(v["tur_hora_fim"] ?? 0.0, Inv),
                    ["usr_equipe"] = s("EQUIPE"), ["usr_cargo"] = s("CARGO"), ["usr_telefone"] = s("TELEFONE"), ["usr_grpu_id"] = s("GRPU_ID"),
                    ["usr_grpu_descr"] = s("GRPU_DESCR"), ["usr_flg_2fa"] = s("USR_FLG_2FA"), ["usr_flg_jorn"] = s("USR_FLG_JORN"),
                    ["usr_flg_fin"] = s("USR_FLG_FIN"), ["usr_flg_estq"] = s("USR_FLG_ESTQ"), ["usr_flg_desc"] = s("USR_FLG_DESC"),
                    ["usr_flg_ativo"] = "S", ["usr_avatar"] = s("CAMINHO_FOTO"),
                };
            }
            else
            {
                var dig = Digitos(email);
                var r = Banco.Linhas(c, "SELECT * FROM USUARIO_CLIENTE WHERE upper(TENANT_ID) = upper(@t) AND CNPJ_CPF = @d", ("@t", tenant), ("@d", dig)).FirstOrDefault();
                if (r == null || dig.Length == 0) return negado;
                var v = r.ToDictionary(x => x.Key, x => x.Value, StringComparer.OrdinalIgnoreCase);
                if (Convert.ToInt64(v["ATIVO"] ?? 0L) != 1 || !string.Equals(Convert.ToString(v["SENHA"]), Sha256(senha), StringComparison.OrdinalIgnoreCase)) return negado;
                string s(string k) => v.TryGetValue(k, out var x) && x != null ? Convert.ToString(x, Inv) : "";
                u = new JObject
                {
                    ["usr_id"] = s("ID_USUARIO_CLI"), ["usr_tenant_id"] = s("TENANT_ID"), ["usr_tipo_login"] = "CUSTOMER", ["usr_login"] = s("CNPJ_CPF"),
                    ["usr_nome"] = s("NOME"), ["usr_email"] = s("EMAIL"), ["usr_emp_default"] = s("CLI_EMP_ID"), ["usr_fil_default"] = "1",
                    ["usr_nivel"] = "0", ["usr_nivel_ec"] = "0", ["usr_nivel_serv"] = "0", ["usr_flg_2fa"] = "N", ["usr_flg_jorn"] = "N", ["usr_flg_ativo"] = "S",
                };
            }
            u["accessTokenTotvs"] = ""; u["refreshTokenTotvs"] = "";
            u["created"] = criado.ToString("yyyy-MM-ddTHH:mm:ss", Inv);
            u["expiration"] = expira.ToString("yyyy-MM-ddTHH:mm:ss", Inv);
            u["accessToken"] = tk;
            u["authenticated"] = true;
            Banco.Exec(c, "INSERT INTO AUTH_TOKEN (TOKEN, TIPO, ID_USUARIO, CREATED, EXPIRATION) VALUES (@k,@t,@u,@c,@e)",
                ("@k", tk), ("@t", tipo), ("@u", (string)u["usr_id"]), ("@c", (string)u["created"]), ("@e", (string)u["expiration"]));
            return Texto(u.ToString(Formatting.None));
        }

        public async Task<IResult> RecoverPass(HttpContext ctx)
        {
            var corpo = await Corpo(ctx);
            JObject a;
            try { a = JObject.Parse(corpo); } catch (Exception) { return Status("false", "DADOS INVÁLIDOS"); }
            string tenant = (string)a["TenantId"] ?? "", email = ((string)a["Email"] ?? "").Trim(), tipo = (string)a["Tipo"] ?? "USER";
            using var c = _db.Abrir();
            List<KeyValuePair<string, object>> r = tipo == "CUSTOMER"
                ? Banco.Linhas(c, "SELECT ID_USUARIO_CLI, EMAIL FROM USUARIO_CLIENTE WHERE upper(TENANT_ID)=upper(@t) AND CNPJ_CPF=@d AND ATIVO=1", ("@t", tenant), ("@d", Digitos(email))).FirstOrDefault()
                : Banco.Linhas(c, "SELECT ID_USUARIO, EMAIL FROM USUARIO WHERE upper(TENANT_ID)=upper(@t) AND (lower(EMAIL)=lower(@e) OR lower(LOGIN)=lower(@e)) AND ATIVO=1", ("@t", tenant), ("@e", email)).FirstOrDefault();
            if (r == null) return Status("false", "USUÁRIO NÃO LOCALIZADO PARA A HOSPEDAGEM " + tenant.ToUpperInvariant());
            var destino = Convert.ToString(r[1].Value) ?? "";
            var tk = Token(12);
            Banco.Exec(c, "INSERT INTO SENHA_RECUPERACAO (TIPO, ID_USUARIO, EMAIL, HASH, TOKEN, DTA_CAD) VALUES (@t,@u,@e,@h,@k,@d)",
                ("@t", tipo), ("@u", r[0].Value), ("@e", destino), ("@h", (string)a["Hash"]), ("@k", tk), ("@d", Agora()));
            int at = destino.IndexOf('@');
            var mascarado = at > 1 ? destino[0] + new string('*', at - 1) + destino[at..] : destino;
            try   // through the SMTP server of the tenant's first company, as its EMPRESA row names it
            {
                var smtp = Banco.Linhas(c, "SELECT SMTP_SERVER, SMTP_PORT, SMTP_SSL, SMTP_AUTH, SMTP_USER, SMTP_PASS FROM EMPRESA WHERE upper(TENANT_ID)=upper(@t) ORDER BY ID_EMPRESA",
                    ("@t", tenant)).First().Select(x => Convert.ToString(x.Value, Inv) ?? "").ToArray();
                using var cliente = new System.Net.Mail.SmtpClient(smtp[0], int.Parse(smtp[1], Inv)) { EnableSsl = smtp[2] == "S" };
                if (smtp[3] == "S") cliente.Credentials = new System.Net.NetworkCredential(smtp[4], smtp[5]);
                cliente.Send(smtp[4], destino, "ZenroRix - Recuperação de senha",
                    $"Foi pedida a recuperação da senha de {email} na hospedagem {tenant.ToUpperInvariant()}.\n\nCódigo para redefinir a senha: {tk}\n\nSe não foi você, ignore esta mensagem.");
            }
            catch (Exception ex) { return Status("false", $"FALHA AO ENVIAR O E-MAIL DE RECUPERAÇÃO DE SENHA PARA {mascarado}: {ex.GetBaseException().Message}"); }
            return Status("true", $"E-MAIL DE RECUPERAÇÃO DE SENHA ENVIADO PARA {mascarado}");
        }

        // ============================================================================================
        // Uploads that answer StatusService {status, message, token, id}
        // ============================================================================================
        public async Task<IResult> Mensagem(HttpContext ctx)
        {
            var m = await Objeto(ctx); if (m == null) return Status("false", "MENSAGEM INVÁLIDA");
            using var c = _db.Abrir();
            long id = (long?)m["msg_id"] ?? 0;
            string lida = (string)m["msg_lida"] ?? "S";
            int n = id > 0 ? Banco.Exec(c, "UPDATE MENSAGEM SET msg_lida = @l WHERE msg_id = @i", ("@l", lida), ("@i", id)) : 0;
            if (n == 0)
            {
                id = Convert.ToInt64(Banco.Valor(c, "SELECT IFNULL(MAX(msg_id),0)+1 FROM MENSAGEM"));
                Banco.Inserir(c, "MENSAGEM", m, new Dictionary<string, object> { ["msg_id"] = id, ["msg_dta_cad"] = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", Inv) });
                return Status("true", $"MENSAGEM {id} RECEBIDA", null, id);
            }
            return Status("true", lida == "S" ? $"MENSAGEM {id} MARCADA COMO LIDA" : $"MENSAGEM {id} ATUALIZADA", null, id);
        }

        // Pedido (app) -> ORC_VDA (server) columns: the inverse of ConsPedido.CARGA_PEDF's mapping.
        private static readonly (string orc, string pedf)[] MapaPedido =
        {
            ("orc_emp_id","pedf_emp_id"),("orc_fil_id","pedf_fil_id"),("orc_imei","pedf_imei"),("orc_situacao","pedf_situacao"),
            ("orc_cli_emp_id","pedf_cli_emp_id"),("orc_cli_id","pedf_cli_id"),("orc_cli_ref_id","pedf_cli_ref_id"),("orc_cli_cnpj","pedf_cli_cnpj"),
            ("orc_cli_nome","pedf_cli_nome"),("orc_cli_fant","pedf_cli_fant"),("orc_cidade","pedf_cidade"),("orc_uf","pedf_uf"),
            ("orc_dta_col","pedf_dta_col"),("orc_dta_emis","pedf_dta_emis"),("orc_dta_entr","pedf_dta_entr"),
            ("orc_opft_emp_id","pedf_opft_emp_id"),("orc_opft_id","pedf_opft_id"),("orc_opft_tipo_fat","pedf_opft_tipo_fat"),("orc_opft_descr","pedf_opft_descr"),
            ("orc_tprc_emp_id","pedf_tprc_emp_id"),("orc_tprc_id","pedf_tprc_id"),("orc_tprc_descr","pedf_tprc_descr"),
            ("orc_forma","pedf_fpg_id"),("orc_fpg_descr","pedf_fpg_descr"),("orc_cvto_emp_id","pedf_cvto_emp_id"),("orc_cvto_id","pedf_cvto_id"),("orc_cvto_descr","pedf_cvto_descr"),
            ("orc_vend_id","pedf_vend_id"),("orc_vend_descr","pedf_vend_descr"),("orc_tra_emp_id","pedf_tra_emp_id"),("orc_tra_id","pedf_tra_id"),("orc_tra_descr","pedf_tra_descr"),
            ("orc_vlr_frete","pedf_vlr_frete"),("orc_vlr_tot","pedf_vlr_tot"),("orc_vlr_desc","pedf_vlr_desc"),("orc_vol_tot","pedf_vol_tot"),("orc_peso_tot","pedf_peso_tot"),
            ("orc_oc_id","pedf_oc_id"),("orc_obs","pedf_obs"),("orc_obs_nf","pedf_obs_nf"),("orc_obs_entr","pedf_obs_entr"),("orc_usr_id","pedf_usr_id"),("orc_dta_cad","pedf_dta_cad"),
            ("orc_flg_prazo","pedf_flg_prazo"),("orc_flg_frete","pedf_flg_frete"),("orc_tipo_frete","pedf_tipo_frete"),("orc_tfre_id","pedf_tfre_id"),("orc_tfre_descr","pedf_tfre_descr"),
            ("orc_flg_retira","pedf_flg_retira"),("orc_flg_fis","pedf_flg_fis"),("orc_nr_ctrl","_token_org"),("orc_nr_ctrl_vda","pedf_nr_ctrl_vda"),("orc_id_pai","pedf_id_pai"),
            ("orc_margem_cor","pedf_margem_cor"),("orc_flg_esp","pedf_flg_esp"),("orc_app_ver","pedf_app_ver"),("orc_custom_fields","pedf_custom_fields"),
        };
        private static readonly (string orcp, string pedi)[] MapaItem =
        {
            ("orcp_tprc_emp_id","pedi_tprc_emp_id"),("orcp_tprc_id","pedi_tprc_id"),("orcp_prod_emp_id","pedi_prod_emp_id"),("orcp_prod_id","pedi_prod_id"),
            ("orcp_prod_descr","pedi_prod_descr"),("orcp_prod_peso","pedi_prod_peso"),("orcp_und_vda","pedi_und_vda"),("orcp_qtde","pedi_qtde"),("orcp_qtde_a","pedi_qtde_a"),
            ("orcp_vlr_tprc","pedi_vlr_tprc"),("orcp_vlr_tprc_h","pedi_vlr_tprc_h"),("orcp_vlr_unit","pedi_vlr_unit"),("orcp_vlr_unit_h","pedi_vlr_unit_h"),
            ("orcp_pc_desc","pedi_pc_desc"),("orcp_pc_desc_h","pedi_pc_desc_h"),("orcp_vlr_desc","pedi_vlr_desc"),
            ("orcp_aliq_icms","pedi_aliq_icms"),("orcp_vlr_icms","pedi_vlr_icms"),("orcp_aliq_icmr","pedi_aliq_icmr"),("orcp_vlr_icmr","pedi_vlr_icmr"),
            ("orcp_aliq_subs","pedi_aliq_subs"),("orcp_vlr_subs","pedi_vlr_subs"),("orcp_aliq_ipi","pedi_aliq_ipi"),("orcp_vlr_ipi","pedi_vlr_ipi"),
            ("orcp_aliq_pis","pedi_aliq_pis"),("orcp_vlr_pis","pedi_vlr_pis"),("orcp_aliq_cofins","pedi_aliq_cofins"),("orcp_vlr_cofins","pedi_vlr_cofins"),
            ("orcp_vlr_frete","pedi_vlr_frete"),("orcp_vlr_frete_kg","pedi_vlr_frete_kg"),("orcp_vlr_seguro","pedi_vlr_seguro"),("orcp_vlr_suframa","pedi_vlr_suframa"),
            ("orcp_vlr_item","pedi_vlr_item"),("orcp_obs","pedi_obs"),
        };

        private static JObject Mapear(JObject origem, IEnumerable<(string destino, string origem)> mapa)
        {
            var o = new JObject();
            foreach (var (d, s) in mapa) if (origem[s] is JValue v) o[d] = v;
            return o;
        }

        public async Task<IResult> UploadPedido(HttpContext ctx)
        {
            var up = await Objeto(ctx);
            var cab = up?["cabecalho"] as JObject;
            var itens = up?["itens"] as JArray;
            if (cab == null) return Status("false", "PEDIDO INVÁLIDO");
            if (itens == null || itens.Count == 0) return Status("false", "PEDIDO SEM ITENS");
            lock (_db.Trava)
            {
                using var c = _db.Abrir();
                using var tx = c.BeginTransaction();
                long emp = (long?)cab["pedf_emp_id"] ?? 0;
                long cliEmp = (long?)cab["pedf_cli_emp_id"] ?? emp, cli = (long?)cab["pedf_cli_id"] ?? 0;
                if (Banco.Valor(c, "SELECT 1 FROM CLIENTE WHERE cli_emp_id=@e AND cli_id=@c", ("@e", cliEmp), ("@c", cli)) == null)
                    return Status("false", $"CLIENTE {cli} NÃO LOCALIZADO NA EMPRESA {cliEmp}");
                string tk = (string)cab["_token_org"];
                if (string.IsNullOrWhiteSpace(tk)) tk = Token(12);
                long idServ = (long?)cab["pedf_pedf_id"] ?? 0;
                object existe = idServ > 0 ? Banco.Valor(c, "SELECT orc_id FROM ORC_VDA WHERE orc_emp_id=@e AND orc_id=@i", ("@e", emp), ("@i", idServ)) : null;
                existe ??= Banco.Valor(c, "SELECT orc_id FROM ORC_VDA WHERE orc_emp_id=@e AND orc_nr_ctrl=@k", ("@e", emp), ("@k", tk));
                long id = existe != null ? Convert.ToInt64(existe) : Convert.ToInt64(Banco.Valor(c, "SELECT IFNULL(MAX(orc_id),0)+1 FROM ORC_VDA WHERE orc_emp_id=@e", ("@e", emp)));
                Banco.Exec(c, "DELETE FROM ORC_VDA WHERE orc_emp_id=@e AND orc_id=@i", ("@e", emp), ("@i", id));
                Banco.Exec(c, "DELETE FROM ORC_VDA_P WHERE orcp_orc_emp_id=@e AND orcp_orc_id=@i", ("@e", emp), ("@i", id));
                Banco.Inserir(c, "ORC_VDA", Mapear(cab, MapaPedido), new Dictionary<string, object>
                {
                    ["orc_id"] = id, ["orc_nr_ctrl"] = tk, ["orc_origem"] = "APP", ["orc_flg_int"] = "1", ["orc_id_int"] = "",
                    ["orc_situacao"] = string.IsNullOrWhiteSpace((string)cab["pedf_situacao"]) ? "P" : (string)cab["pedf_situacao"],
                });
                int seq = 0;
                foreach (var it in itens.OfType<JObject>())
                    Banco.Inserir(c, "ORC_VDA_P", Mapear(it, MapaItem), new Dictionary<string, object>
                    {
                        ["orcp_orc_emp_id"] = emp, ["orcp_orc_id"] = id, ["orcp_seq"] = ++seq, ["orcp_usr_id"] = (long?)cab["pedf_usr_id"] ?? 0,
                        ["orcp_dta_cad"] = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", Inv),
                    });
                tx.Commit();
                return Status("true", $"PEDIDO {id} RECEBIDO COM {seq} ITENS", tk, id);
            }
        }

        public async Task<IResult> PedidoStatus(HttpContext ctx)
        {
            var s = await Objeto(ctx); if (s == null) return Status("false", "STATUS INVÁLIDO");
            long emp = (long?)s["orcs_orc_emp_id"] ?? 0, id = (long?)s["orcs_orc_id"] ?? 0;
            using var c = _db.Abrir();
            if (Banco.Valor(c, "SELECT 1 FROM ORC_VDA WHERE orc_emp_id=@e AND orc_id=@i", ("@e", emp), ("@i", id)) == null)
                return Status("false", $"PEDIDO {id} NÃO LOCALIZADO");
            var sitPedido = string.IsNullOrWhiteSpace((string)s["orcs_orc_situacao"]) ? "F" : (string)s["orcs_orc_situacao"];
            Banco.Inserir(c, "ORC_VDA_S", s, new Dictionary<string, object> { ["orcs_orc_situacao"] = sitPedido });
            Banco.Exec(c, "UPDATE ORC_VDA SET orc_situacao=@s, orc_flg_int=IFNULL(@f, orc_flg_int), orc_dta_fin=@d WHERE orc_emp_id=@e AND orc_id=@i",
                ("@s", sitPedido), ("@f", (string)s["orcs_situacao"]), ("@d", DateTime.Now.ToString("dd/MM/yyyy", Inv)), ("@e", emp), ("@i", id));
            return Status("true", $"PEDIDO {id} CONFIRMADO", null, id);
        }

        public IResult ExcluirPedido(HttpContext ctx)
        {
            var q = ctx.Request.Query;
            if (!long.TryParse(q["empresa"], out var emp) || !long.TryParse(q["id"], out var id)) return Status("false", "INFORME EMPRESA E ID");
            lock (_db.Trava)
            {
                using var c = _db.Abrir();
                int n = Banco.Exec(c, "DELETE FROM ORC_VDA WHERE orc_emp_id=@e AND orc_id=@i", ("@e", emp), ("@i", id));
                if (n == 0) return Status("false", $"PEDIDO {id} NÃO LOCALIZADO");
                Banco.Exec(c, "DELETE FROM ORC_VDA_P WHERE orcp_orc_emp_id=@e AND orcp_orc_id=@i", ("@e", emp), ("@i", id));
                Banco.Exec(c, "DELETE FROM ORC_VDA_S WHERE orcs_orc_emp_id=@e AND orcs_orc_id=@i", ("@e", emp), ("@i", id));
                return Status("true", $"PEDIDO {id} EXCLUÍDO", null, id);
            }
        }

        public async Task<IResult> ClienteGps(HttpContext ctx)
        {
            var o = await Objeto(ctx); if (o == null) return Status("false", "CLIENTE INVÁLIDO");
            using var c = _db.Abrir();
            int n = Banco.Exec(c, "UPDATE CLIENTE SET cli_lat=@a, cli_lng=@o, cli_dta_ult_atu=@d WHERE cli_emp_id=@e AND cli_id=@i",
                ("@a", (double?)o["cli_lat"] ?? 0), ("@o", (double?)o["cli_lng"] ?? 0), ("@d", DateTime.Now.ToString("dd/MM/yyyy", Inv)),
                ("@e", (long?)o["cli_emp_id"] ?? 0), ("@i", (long?)o["cli_id"] ?? 0));
            return n == 0 ? Status("false", "CLIENTE NÃO LOCALIZADO") : Status("true", "POSIÇÃO GPS DO CLIENTE ATUALIZADA", null, (long?)o["cli_id"] ?? 0);
        }

        public async Task<IResult> ClienteCont(HttpContext ctx)
        {
            var o = await Objeto(ctx); if (o == null) return Status("false", "CLIENTE INVÁLIDO");
            using var c = _db.Abrir();
            var campos = new[] { "cli_contato", "cli_email", "cli_fone_com", "cli_fone_cel", "cli_freq_vis", "cli_sem_vis", "cli_dia_vis", "cli_seq_vis", "cli_lat", "cli_lng", "cli_usr_id" };
            var ps = campos.Where(f => o[f] is JValue).Select(f => ("@" + f, Banco.Simples((JValue)o[f]))).ToList();
            ps.Add(("@d", DateTime.Now.ToString("dd/MM/yyyy", Inv))); ps.Add(("@e", (long?)o["cli_emp_id"] ?? 0)); ps.Add(("@i", (long?)o["cli_id"] ?? 0));
            var set = string.Join(", ", campos.Where(f => o[f] is JValue).Select(f => $"{f}=@{f}").Append("cli_flg_cad='N'").Append("cli_dta_ult_atu=@d"));
            int n = Banco.Exec(c, $"UPDATE CLIENTE SET {set} WHERE cli_emp_id=@e AND cli_id=@i", ps.ToArray());
            return n == 0 ? Status("false", "CLIENTE NÃO LOCALIZADO") : Status("true", "CONTATO DO CLIENTE ATUALIZADO", null, (long?)o["cli_id"] ?? 0);
        }

        public async Task<IResult> ClienteVis(HttpContext ctx)
        {
            var o = await Objeto(ctx); if (o == null) return Status("false", "CLIENTE INVÁLIDO");
            if (string.IsNullOrWhiteSpace((string)o["cli_nome"])) return Status("false", "INFORME O NOME DO CLIENTE");
            lock (_db.Trava)
            {
                using var c = _db.Abrir();
                long emp = (long?)o["cli_emp_id"] ?? 0, cid = (long?)o["cli_id"] ?? 0;
                string guid = (string)o["cli_guid"];
                object existe = !string.IsNullOrWhiteSpace(guid) ? Banco.Valor(c, "SELECT cli_id FROM CLIENTE_VIS WHERE cli_emp_id=@e AND cli_guid=@g", ("@e", emp), ("@g", guid)) : null;
                if (existe == null && cid > 0) existe = Banco.Valor(c, "SELECT cli_id FROM CLIENTE_VIS WHERE cli_emp_id=@e AND cli_id=@i", ("@e", emp), ("@i", cid));
                long id = existe != null ? Convert.ToInt64(existe) : Convert.ToInt64(Banco.Valor(c, "SELECT IFNULL(MAX(cli_id),0)+1 FROM CLIENTE_VIS WHERE cli_emp_id=@e", ("@e", emp)));
                if (string.IsNullOrWhiteSpace(guid)) guid = Token(6).ToUpperInvariant();
                Banco.Exec(c, "DELETE FROM CLIENTE_VIS WHERE cli_emp_id=@e AND cli_id=@i", ("@e", emp), ("@i", id));
                Banco.Inserir(c, "CLIENTE_VIS", o, new Dictionary<string, object> { ["cli_id"] = id, ["cli_guid"] = guid, ["cli_flg_send"] = "S" });
                return Status("true", existe != null ? $"CLIENTE {id} ATUALIZADO" : $"CLIENTE {id} CADASTRADO", guid, id);
            }
        }

        public async Task<IResult> UploadOS(HttpContext ctx)
        {
            var up = await Objeto(ctx);
            var cab = up?["cabecalho"] as JObject;
            if (cab == null) return Status("false", "ORDEM DE SERVIÇO INVÁLIDA");
            lock (_db.Trava)
            {
                using var c = _db.Abrir();
                using var tx = c.BeginTransaction();
                long emp = (long?)cab["os_emp_id"] ?? 0, idServ = (long?)cab["os_os_id"] ?? 0;
                string tk = (string)cab["_token_org"];
                if (string.IsNullOrWhiteSpace(tk)) tk = Token(12);
                object existe = idServ > 0 ? Banco.Valor(c, "SELECT os_id FROM ORDEM_SERV WHERE os_id=@i", ("@i", idServ)) : null;
                existe ??= Banco.Valor(c, "SELECT os_id FROM ORDEM_SERV WHERE os_emp_id=@e AND _token_org=@k", ("@e", emp), ("@k", tk));
                long id = existe != null ? Convert.ToInt64(existe) : Convert.ToInt64(Banco.Valor(c, "SELECT IFNULL(MAX(os_id),0)+1 FROM ORDEM_SERV"));
                var filhos = new (string lista, string tabela, string chave)[]
                {
                    ("bens", "ORDEM_SERV_B", "osb_os_id"), ("acoes", "ORDEM_SERV_D", "osd_os_id"), ("equipamentos", "ORDEM_SERV_E", "ose_os_id"),
                    ("maos_obra", "ORDEM_SERV_M", "osm_os_id"), ("produtos", "ORDEM_SERV_P", "osp_os_id"),
                };
                Banco.Exec(c, "DELETE FROM ORDEM_SERV WHERE os_id=@i", ("@i", id));
                foreach (var f in filhos) Banco.Exec(c, $"DELETE FROM {f.tabela} WHERE {f.chave}=@i", ("@i", id));
                Banco.Inserir(c, "ORDEM_SERV", cab, new Dictionary<string, object> { ["os_id"] = id, ["os_os_id"] = id, ["_token_org"] = tk, ["_token_ret"] = tk, ["os_flg_send"] = "S" });
                int n = 0;
                foreach (var f in filhos)
                    foreach (var o in (up[f.lista] as JArray ?? new JArray()).OfType<JObject>()) { Banco.Inserir(c, f.tabela, o, new Dictionary<string, object> { [f.chave] = id }); n++; }
                tx.Commit();
                return Status("true", $"ORDEM DE SERVIÇO {id} RECEBIDA ({n} ITENS)", tk, id);
            }
        }

        public async Task<IResult> UploadVis(HttpContext ctx)
        {
            var up = await Objeto(ctx);
            var cab = up?["cabecalho"] as JObject;
            if (cab == null) return Status("false", "VISITA INVÁLIDA");
            lock (_db.Trava)
            {
                using var c = _db.Abrir();
                using var tx = c.BeginTransaction();
                long idServ = (long?)cab["vis_vis_id"] ?? 0;
                object existe = idServ > 0 ? Banco.Valor(c, "SELECT vis_id FROM VISITA WHERE vis_id=@i", ("@i", idServ)) : null;
                string ctrl = (string)cab["vis_nr_ctrl"];
                if (existe == null && !string.IsNullOrWhiteSpace(ctrl)) existe = Banco.Valor(c, "SELECT vis_id FROM VISITA WHERE vis_nr_ctrl=@k", ("@k", ctrl));
                long id = existe != null ? Convert.ToInt64(existe) : Convert.ToInt64(Banco.Valor(c, "SELECT IFNULL(MAX(vis_id),0)+1 FROM VISITA"));
                Banco.Exec(c, "DELETE FROM VISITA WHERE vis_id=@i", ("@i", id));
                Banco.Exec(c, "DELETE FROM VISITA_N WHERE visn_vis_id=@i", ("@i", id));
                Banco.Exec(c, "DELETE FROM VISITA_P WHERE visp_vis_id=@i", ("@i", id));
                Banco.Inserir(c, "VISITA", cab, new Dictionary<string, object> { ["vis_id"] = id, ["vis_vis_id"] = id, ["vis_flg_send"] = "S" });
                foreach (var o in (up["notas"] as JArray ?? new JArray()).OfType<JObject>())
                    Banco.Inserir(c, "VISITA_N", o, new Dictionary<string, object> { ["visn_vis_id"] = id, ["visn_id"] = Convert.ToInt64(Banco.Valor(c, "SELECT IFNULL(MAX(visn_id),0)+1 FROM VISITA_N")) });
                foreach (var o in (up["produtos"] as JArray ?? new JArray()).OfType<JObject>())
                    Banco.Inserir(c, "VISITA_P", o, new Dictionary<string, object> { ["visp_vis_id"] = id, ["visp_id"] = Convert.ToInt64(Banco.Valor(c, "SELECT IFNULL(MAX(visp_id),0)+1 FROM VISITA_P")) });
                tx.Commit();
                return Status("true", $"VISITA {id} RECEBIDA", (string)cab["vis_nr_ctrl"], id);
            }
        }

        // ============================================================================================
        // Computing endpoints: taxes, margin, stock, cut
        // ============================================================================================

        /// <summary>POST pedidoimposto/?usuario=&empresa=  [PedidoImposto] -> {pedidoimposto:[...]}.
        /// Rule: per item, base = pedi_vlr_item (or qty x unit when 0); each tax = base x rate / 100 with
        /// the rates of PRODUTO_IMPOSTO for (company, pedi_prod_id_org); no row -> all rates 0.</summary>
        public async Task<IResult> PedidoImposto(HttpContext ctx)
        {
            var corpo = await Corpo(ctx);
            JArray l; try { l = JArray.Parse(corpo); } catch (Exception) { return Json(new { pedidoimposto = (object)null }, 400); }
            long.TryParse(ctx.Request.Query["empresa"], out var empQ);
            using var c = _db.Abrir();
            foreach (var it in l.OfType<JObject>())
            {
                long emp = (long?)it["pedi_pedf_emp_id"] ?? empQ;
                double baseItem = (double?)it["pedi_vlr_item"] ?? 0;
                if (baseItem == 0) baseItem = Math.Round(((double?)it["pedi_qtde"] ?? 0) * ((double?)it["pedi_vlr_unit"] ?? 0), 2);
                var r = Banco.Linhas(c, "SELECT * FROM PRODUTO_IMPOSTO WHERE pimp_emp_id=@e AND pimp_prod_id_org=@p", ("@e", emp), ("@p", (string)it["pedi_prod_id_org"])).FirstOrDefault();
                double aliq(string n) => r == null ? 0 : Convert.ToDouble(r.First(x => x.Key == "pimp_aliq_" + n).Value ?? 0.0, Inv);
                it["pedi_vlr_item"] = baseItem;
                foreach (var t in new[] { "icms", "icmr", "subs", "ipi", "pis", "cofins", "suframa" })
                {
                    it[$"pedi_base_{t}"] = baseItem;
                    it[$"pedi_aliq_{t}"] = aliq(t);
                    it[$"pedi_vlr_{t}"] = Math.Round(baseItem * aliq(t) / 100.0, 2, MidpointRounding.AwayFromZero);
                }
            }
            return Texto(new JObject { ["pedidoimposto"] = l }.ToString(Formatting.None));
        }

        /// <summary>POST pedidomargem/?usuario=&empresa=  PedidoMargem -> {pedidomargem: PedidoMargem}.
        /// Rule: cost = PRODUTO.prod_custo of (company, prod_id_org); item margin % =
        /// (unit - cost) / unit x 100; order margin = sum qty x (unit - cost) / sum qty x unit x 100;
        /// colour: >= 20 % green #2E7D32, >= 10 % orange #FF9800, below red #F00C14 (the colours the
        /// editor's save gate compares: red blocks, orange asks).</summary>
        public async Task<IResult> PedidoMargem(HttpContext ctx)
        {
            var m = await Objeto(ctx); if (m == null) return Json(new { pedidomargem = (object)null }, 400);
            long emp = (long?)m["pedf_emp_id"] ?? 0;
            if (emp == 0) long.TryParse(ctx.Request.Query["empresa"], out emp);
            using var c = _db.Abrir();
            double venda = 0, lucro = 0;
            foreach (var it in (m["itens"] as JArray ?? new JArray()).OfType<JObject>())
            {
                double qt = (double?)it["pedi_qtde"] ?? 0, un = (double?)it["pedi_vlr_unit"] ?? 0;
                double custo = Convert.ToDouble(Banco.Valor(c, "SELECT prod_custo FROM PRODUTO WHERE prod_emp_id=@e AND prod_id_org=@p", ("@e", emp), ("@p", (string)it["pedi_prod_id_org"])) ?? 0.0, Inv);
                double mg = un > 0 ? Math.Round((un - custo) / un * 100.0, 2) : 0;
                it["pedi_prc_margem"] = mg; it["pedi_margem_color"] = Cor(mg);
                venda += qt * un; lucro += qt * (un - custo);
            }
            double total = venda > 0 ? Math.Round(lucro / venda * 100.0, 2) : 0;
            m["pedf_prc_margem"] = total; m["pedf_margem_color"] = Cor(total);
            return Texto(new JObject { ["pedidomargem"] = m }.ToString(Formatting.None));
        }
        private static string Cor(double margem) => margem >= 20 ? "#2E7D32" : margem >= 10 ? "#FF9800" : "#F00C14";

        /// <summary>POST produtoestoque/?usuario=&empresa=  [ProdutoEstoque] -> {produtoestoque:[...]}:
        /// prod_saldo = stock of ESTOQUE for (company, prod_id_org[, prod_fil_id_org]); the quantity the
        /// app sent in prod_saldo is compared with it in prod_mensagem.</summary>
        public async Task<IResult> ProdutoEstoque(HttpContext ctx)
        {
            var corpo = await Corpo(ctx);
            JArray l; try { l = JArray.Parse(corpo); } catch (Exception) { return Json(new { produtoestoque = new JArray() }, 400); }
            long.TryParse(ctx.Request.Query["empresa"], out var empQ);
            using var c = _db.Abrir();
            foreach (var it in l.OfType<JObject>())
            {
                long emp = (long?)it["prod_emp_id"] ?? 0; if (emp == 0) emp = empQ;
                string prod = (string)it["prod_id_org"], fil = (string)it["prod_fil_id_org"];
                double pedido = (double?)it["prod_saldo"] ?? 0;
                var achou = Banco.Valor(c, "SELECT COUNT(*) FROM ESTOQUE WHERE est_emp_id=@e AND est_prod_id_org=@p", ("@e", emp), ("@p", prod));
                double saldo = Convert.ToDouble(Banco.Valor(c, "SELECT IFNULL(SUM(est_saldo),0) FROM ESTOQUE WHERE est_emp_id=@e AND est_prod_id_org=@p AND (@f IS NULL OR @f = '' OR est_fil_id_org=@f)",
                    ("@e", emp), ("@p", prod), ("@f", fil)), Inv);
                it["prod_emp_id"] = emp;
                it["prod_saldo"] = saldo;
                it["prod_mensagem"] = Convert.ToInt64(achou) == 0 ? $"PRODUTO {prod} SEM ESTOQUE CADASTRADO"
                    : pedido > saldo ? $"ESTOQUE INSUFICIENTE: DISPONÍVEL {saldo.ToString("0.##", Inv)}, SOLICITADO {pedido.ToString("0.##", Inv)}"
                    : $"ESTOQUE DISPONÍVEL: {saldo.ToString("0.##", Inv)}";
            }
            return Texto(new JObject { ["produtoestoque"] = l }.ToString(Formatting.None));
        }

        /// <summary>POST pedidocorte/?usuario=&empresa=  [PedidoCorte] -> {pedidocorte:[...]}: each line is
        /// stored and its cut flag written on the PED_COL_C rows of (company, origin order, product).</summary>
        public async Task<IResult> PedidoCorte(HttpContext ctx)
        {
            var corpo = await Corpo(ctx);
            JArray l; try { l = JArray.Parse(corpo); } catch (Exception) { return Json(new { pedidocorte = (object)null }, 400); }
            lock (_db.Trava)
            {
                using var c = _db.Abrir();
                using var tx = c.BeginTransaction();
                foreach (var it in l.OfType<JObject>())
                {
                    Banco.Inserir(c, "PEDIDO_CORTE", it, new Dictionary<string, object> { ["pcor_usr_id"] = Usuario(ctx), ["pcor_dta_cad"] = Agora() });
                    Banco.Exec(c, "UPDATE PED_COL_C SET pedc_ind_corte=@s WHERE pedc_emp_id=@e AND pedc_id_org=@o AND pedc_prod_id_org=@p",
                        ("@s", (string)it["pedi_ind_corte"]), ("@e", (long?)it["pedi_pedf_emp_id"] ?? 0), ("@o", (string)it["pedi_pedf_id_org"]), ("@p", (string)it["pedi_prod_id_org"]));
                }
                tx.Commit();
            }
            return Texto(new JObject { ["pedidocorte"] = l }.ToString(Formatting.None));
        }

        // ============================================================================================
        // CNPJ look-up (EditarClienteVis.Get_CNPJ: GET {UrlBase}/api/cnpj?token=<API/RFB_API>&cnpj=)
        // ============================================================================================
        public IResult Cnpj(HttpContext ctx)
        {
            string token = ctx.Request.Query["token"], cnpj = Digitos(ctx.Request.Query["cnpj"]);
            using var c = _db.Abrir();
            if (Banco.Valor(c, "SELECT 1 FROM PAR_SYS WHERE sys_tabela='API' AND sys_campo='RFB_API' AND sys_valor=@t AND @t <> ''", ("@t", token ?? "")) == null)
                return Json(new { status = false, message = "TOKEN INVÁLIDO" });
            var r = Banco.Linhas(c, "SELECT * FROM RFB_CNPJ WHERE cnpj=@c", ("@c", cnpj)).FirstOrDefault();
            if (r == null) return Json(new { status = false, message = $"CNPJ {cnpj} NÃO ENCONTRADO" });
            var v = r.ToDictionary(x => x.Key, x => Convert.ToString(x.Value, Inv) ?? "", StringComparer.OrdinalIgnoreCase);
            var res = new JObject();
            foreach (var k in new[] { "nome", "fantasia", "cep", "logradouro", "numero", "complemento", "bairro", "municipio", "uf", "email", "telefone",
                                      "situacao", "dt_situacao_cadastral", "abertura", "natureza_juridica", "capital_social", "porte" })
                res[k] = v[k];
            res["numero_de_inscricao"] = cnpj;
            res["inscricoes_estaduais"] = new JObject { ["ie_uf_origem"] = v["ie_uf_origem"] };
            res["atividade_principal"] = new JObject { ["code"] = v["cnae_code"], ["text"] = v["cnae_text"] };
            res["atividade_secundarias"] = new JArray(v["cnae_sec"].Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(s => { var p = s.Split('|'); return new JObject { ["code"] = p[0], ["text"] = p.Length > 1 ? p[1] : "" }; }));
            res["quadro_socios"] = new JArray(v["socios"].Split(';', StringSplitOptions.RemoveEmptyEntries));
            return Texto(new JObject { ["status"] = true, ["message"] = "CONSULTA REALIZADA", ["result"] = res }.ToString(Formatting.None));
        }

        // ============================================================================================
        // Files: multipart with one unnamed part holding the file as base64
        // ============================================================================================
        private async Task<byte[]> Base64Multipart(HttpContext ctx)
        {
            string texto = null;
            var ct = ctx.Request.ContentType ?? "";
            if (MediaTypeHeaderValue.TryParse(ct, out var mt) && mt.MediaType.Equals("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                var boundary = HeaderUtilities.RemoveQuotes(mt.Boundary).Value;
                var reader = new MultipartReader(boundary, ctx.Request.Body) { BodyLengthLimit = 1024L * 1024 * 1024 };
                var sec = await reader.ReadNextSectionAsync();
                if (sec != null) { using var sr = new StreamReader(sec.Body); texto = await sr.ReadToEndAsync(); }
            }
            else { using var sr = new StreamReader(ctx.Request.Body); texto = await sr.ReadToEndAsync(); }
            texto = (texto ?? "").Trim().Trim('"');
            return Convert.FromBase64String(texto);
        }

        private static string Seguro(string nome)
        {
            nome = (nome ?? "").Trim();
            var s = Regex.Replace(nome, @"[^A-Za-z0-9_\-\.]", "_").Trim('.');
            return string.IsNullOrEmpty(s) ? "arquivo" : s;
        }

        private long GravarArquivo(HttpContext ctx, string endpoint, string origem, string descr, string tipo, string hash, string relativo, byte[] bytes)
        {
            var cheio = Path.Combine(_op.Files, relativo);
            Directory.CreateDirectory(Path.GetDirectoryName(cheio)!);
            File.WriteAllBytes(cheio, bytes);
            using var c = _db.Abrir();
            Banco.Exec(c, "INSERT INTO ARQUIVO (arq_endpoint, arq_origem, arq_descr, arq_tipo, arq_hash, arq_caminho, arq_tamanho, arq_usr_id, arq_dta_cad) VALUES (@a,@b,@c,@d,@e,@f,@g,@h,@i)",
                ("@a", endpoint), ("@b", origem), ("@c", descr), ("@d", tipo), ("@e", hash), ("@f", relativo.Replace('\\', '/')), ("@g", bytes.LongLength), ("@h", Usuario(ctx)), ("@i", Agora()));
            return Convert.ToInt64(Banco.Valor(c, "SELECT last_insert_rowid()"));
        }

        private static string Cab(HttpContext ctx, string nome) => ctx.Request.Headers[nome].FirstOrDefault() ?? "";

        public async Task<IResult> UploadFile(HttpContext ctx)
        {
            byte[] bytes;
            try { bytes = await Base64Multipart(ctx); } catch (Exception) { return Status("false", "ARQUIVO INVÁLIDO (BASE64)"); }
            if (bytes.Length == 0) return Status("false", "ARQUIVO VAZIO");
            string origem = Cab(ctx, "Origem"), descr = Cab(ctx, "Descricao"), tipo = Cab(ctx, "Tipo"), hash = Cab(ctx, "Hash");
            var nome = $"{Seguro(hash)}_{DateTime.Now:yyyyMMddHHmmssfff}.{Seguro(string.IsNullOrEmpty(tipo) ? "bin" : tipo)}";
            var id = GravarArquivo(ctx, "uploadfile", origem, descr, tipo, hash, Path.Combine("uploads", Seguro(string.IsNullOrEmpty(origem) ? "geral" : origem.ToLowerInvariant()), nome), bytes);
            return Status("true", $"ARQUIVO {descr} RECEBIDO", hash, id);
        }

        public async Task<IResult> SendFile(HttpContext ctx)
        {
            byte[] bytes;
            try { bytes = await Base64Multipart(ctx); } catch (Exception) { return Status("false", "ARQUIVO INVÁLIDO (BASE64)"); }
            string hash = Cab(ctx, "Hash");
            if (string.IsNullOrWhiteSpace(hash) || Seguro(hash.Replace(' ', '_')) != hash.Replace(' ', '_')) return Status("false", "HASH INVÁLIDO");   // ShareContent's hash holds a space
            var id = GravarArquivo(ctx, "sendfile", "FILES", "", Path.GetExtension(hash).TrimStart('.'), hash, hash, bytes);
            return Status("true", $"ARQUIVO {hash} DISPONÍVEL EM /Files/{hash}", hash, id);
        }

        public async Task<IResult> SendBackup(HttpContext ctx)
        {
            byte[] bytes;
            try { bytes = await Base64Multipart(ctx); } catch (Exception) { return Status("false", "BACKUP INVÁLIDO (BASE64)"); }
            if (bytes.Length == 0) return Status("false", "BACKUP VAZIO");
            var nome = $"{Seguro(Usuario(ctx))}_{DateTime.Now:yyyyMMdd_HHmmss}.db3";
            var id = GravarArquivo(ctx, "sendbackup", "BACKUP", "Backup do banco do aplicativo", "db3", nome, Path.Combine("backup", nome), bytes);
            return Status("true", $"BACKUP RECEBIDO: {nome} ({bytes.Length} BYTES)", nome, id);
        }

        public IResult Arquivo(string hash)
        {
            if (string.IsNullOrWhiteSpace(hash) || Seguro(hash.Replace(' ', '_')) != hash.Replace(' ', '_')) return Results.NotFound();
            var cheio = Path.Combine(_op.Files, hash);
            if (!File.Exists(cheio)) return Results.NotFound();
            var tipo = Path.GetExtension(hash).ToLowerInvariant() switch
            {
                ".pdf" => "application/pdf", ".png" => "image/png", ".jpg" or ".jpeg" => "image/jpeg", ".xml" => "application/xml", _ => "application/octet-stream",
            };
            return Results.File(cheio, tipo);
        }

        // ============================================================================================
        // ERP token (DataService.Totvs_Auth): POST {ip}/rest/api/oauth2/v1/token?grant_type=&username=&password=
        // ============================================================================================
        public IResult TotvsToken(HttpContext ctx)
        {
            string g(string k) => ctx.Request.Query[k].FirstOrDefault() ?? Cab(ctx, k);
            string grant = g("grant_type"), user = g("username"), pass = g("password");
            if (!string.Equals(grant, "password", StringComparison.OrdinalIgnoreCase))
                return Json(new { code = 400, message = "unsupported_grant_type", detailedMessage = $"grant_type '{grant}' não suportado" }, 400);
            using var c = _db.Abrir();
            var hash = Convert.ToString(Banco.Valor(c, "SELECT USR_SENHA FROM SYS_USR WHERE USR_CODIGO=@u", ("@u", user)));
            if (hash == null || !string.Equals(hash, Sha256(pass), StringComparison.OrdinalIgnoreCase))
                return Json(new { code = 401, message = "invalid_grant", detailedMessage = "usuário ou senha inválidos" }, 401);
            var at = Token(); var rt = Token();
            Banco.Exec(c, "INSERT INTO ERP_TOKEN (ACCESS_TOKEN, REFRESH_TOKEN, USR_CODIGO, CREATED, EXPIRES_IN) VALUES (@a,@r,@u,@c,3600)", ("@a", at), ("@r", rt), ("@u", user), ("@c", Agora()));
            return Json(new { access_token = at, refresh_token = rt, scope = "default", token_type = "Bearer", expires_in = 3600 });
        }

        // ============================================================================================
        // Helpers
        // ============================================================================================
        private static async Task<string> Corpo(HttpContext ctx)
        {
            using var sr = new StreamReader(ctx.Request.Body, Encoding.UTF8);
            return await sr.ReadToEndAsync();
        }

        private async Task<JObject> Objeto(HttpContext ctx)
        {
            var corpo = await Corpo(ctx);
            try { return JObject.Parse(corpo); } catch (Exception) { return null; }
        }

        private static string Usuario(HttpContext ctx) => (ctx.Request.Headers["UsuarioId"].FirstOrDefault() ?? "").Split(',')[0].Trim();

        private static IResult Status(string status, string message, string token = null, long id = 0) =>
            Json(new { status, message, token, id });

        private static IResult Json(object o, int code = 200) =>
            Results.Content(JsonConvert.SerializeObject(o), "application/json; charset=utf-8", Encoding.UTF8, code);

        private static IResult Texto(string json) => Results.Content(json, "application/json; charset=utf-8", Encoding.UTF8);

        public static string Encurtar(string s, int n) => s == null || s.Length <= n ? s : s[..n] + "...";
    }
}
