using System.Diagnostics;
using Microsoft.Data.Sqlite;

namespace ZenroRix.Tests;

/// <summary>
/// The sync-server stand-in on a free port of 127.0.0.1 over a new database made from its seed,
/// started once for the tests of the "Servidor" collection.
/// </summary>
public sealed class ServerFixture : IDisposable
{
    readonly Process _server;
    readonly Process _smtp;
    public int Port { get; } = AppRun.FreePort();
    public string Db { get; } = Path.Combine(AppRun.NewData(), "server.db");
    public string Url => $"http://127.0.0.1:{Port}";

    /// <summary>Maildir of the SMTP server (Debian's python3-aiosmtpd) that the server's EMPRESA rows
    /// are pointed at: each message that arrived is a file in Mail/new.</summary>
    public string Mail { get; } = Path.Combine(AppRun.NewData(), "mail");

    /// <summary>Preferences that point the app at this server.</summary>
    public string[] Prefs(params string[] more) => new[] { "ZenroRix:UrlBase=" + Url }.Concat(more).ToArray();

    public ServerFixture()
    {
        var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var a in new[] { AppRun.Dll("Server", "ZenroRix.StubServer"), "--port", Port.ToString(), "--db", Db }) psi.ArgumentList.Add(a);
        _server = Process.Start(psi)!;
        _server.OutputDataReceived += (s, e) => { };
        _server.ErrorDataReceived += (s, e) => { };
        _server.BeginOutputReadLine();
        _server.BeginErrorReadLine();
        var smtpPort = AppRun.FreePort();
        _smtp = Process.Start("/usr/bin/python3", new[] { "-m", "aiosmtpd", "-n", "-l", $"127.0.0.1:{smtpPort}", "-c", "aiosmtpd.handlers.Mailbox", Mail })!;
        using var http = new HttpClient();
        for (var i = 0; i < 100; i++)
        {
            try { http.GetAsync(Url + "/api/parametro").Wait(); Rows("UPDATE EMPRESA SET SMTP_PORT = $1", smtpPort); return; }
            catch { Thread.Sleep(200); }
        }
        throw new Exception("the server stand-in did not start");
    }

    /// <summary>The commands that log the seed's seller in again and open company 1's Menu.</summary>
    public static readonly string[] Entrar = { "tap LOGIN", "tap DEMO DISTRIBUIDORA" };

    string _carregado;

    /// <summary>
    /// A new data folder of a phone that created its database (Config), logged in as the seed's
    /// seller, synced the companies and downloaded all data (Integracao "Receber") for company 1.
    /// Made once through the app itself, then copied for each test.
    /// </summary>
    public string Carregado()
    {
        lock (this)
        {
            if (_carregado == null)
            {
                var data = AppRun.NewData();
                var outp = AppRun.Run(data, Prefs(), "tap config", "tap CRIAR REPOSITÓRIO", "answer SIM", "answer OK", "back",
                    "type edTenant demo", "type edUser vendedor@demo.example", "type edPass 1234", "tap LOGIN",
                    "tap download", "tap DEMO DISTRIBUIDORA", "tap Sincronização", "tap Receber", "wait 60", "answer OK");
                if (!outp.Contains("CARGA FINALIZADA")) throw new Exception("the download failed:\n" + outp);
                _carregado = data;
            }
            var copy = AppRun.NewData();
            foreach (var f in Directory.GetFiles(_carregado, "*", SearchOption.AllDirectories))
            {
                var dest = Path.Combine(copy, Path.GetRelativePath(_carregado, f));
                Directory.CreateDirectory(Path.GetDirectoryName(dest)!);
                File.Copy(f, dest);
            }
            return copy;
        }
    }

    /// <summary>Rows of a query run on the server's own database.</summary>
    public List<object[]> Rows(string sql, params object[] args) => Query("Data Source=" + Db, sql, args);

    /// <summary>Rows of a query with $1, $2… parameters, on the SQLite database of a connection string.</summary>
    public static List<object[]> Query(string connection, string sql, params object[] args)
    {
        using var db = new SqliteConnection(connection);
        db.Open();
        var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        for (var i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("$" + (i + 1), args[i]);
        using var r = cmd.ExecuteReader();
        var rows = new List<object[]>();
        while (r.Read()) { var v = new object[r.FieldCount]; r.GetValues(v); rows.Add(v); }
        return rows;
    }

    public void Dispose()
    {
        try { _server.Kill(true); } catch { }
        try { _smtp.Kill(true); } catch { }
    }
}

[CollectionDefinition("Servidor")]
public class ServidorCollection : ICollectionFixture<ServerFixture> { }
