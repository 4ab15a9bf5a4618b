/*
 * These tests run the app in the host against a new data folder, with preferences given as
 * "key=value" strings, or none with null. They check the printed screens and the preferences.json
 * the app writes. None of them uses the shared server: the login test opens its own local listener
 * so that a refused connection can be exercised.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.Json;

namespace ZenroRix.Tests;

/// <summary>Start, login page, login type, Config and reset user, run from the app's start in the host.</summary>
public class StartTests
{
    /// <summary>
    /// Reads preferences.json as a flat string dictionary, so it expects the file to exist.
    /// </summary>
    static Dictionary<string, string> Prefs(string data) =>
        JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(data, "preferences.json")));

    [Fact]
    public void Start_ShowsLoginPageInTheStoredTheme()
    {
        var outp = AppRun.Run(AppRun.NewData(), new[] { "ZenroRix:AppTheme=Modo Escuro" }, "show");
        var screen = AppRun.Last(outp);
        Assert.Contains("(MainPage)", screen);
        Assert.Contains("theme Dark", screen);
        foreach (var name in new[] { "(edTenant)", "(edUser)", "(edPass)", "[LOGIN]", "[Recuperar Senha]", "ZenroRix_Linux_206" })
            Assert.Contains(name, screen);

        // With no stored theme, the app starts in Light.
        Assert.Contains("theme Light", AppRun.Run(AppRun.NewData(), null, "show"));
    }

    [Fact]
    public void LoginType_ChangesTheUserLabel()
    {
        // Screen n is the one after the n-th tap: Cliente, Portal, then Usuário.
        var outp = AppRun.Run(AppRun.NewData(), null, "tap Cliente", "tap Portal", "tap Usuário");
        var parts = outp.Split("\n> ");
        Assert.Contains("\"CNPJ / CPF\" (lbUser)", parts[1]);
        Assert.Contains("\"EMAIL / LOGIN\" (lbUser)", parts[2]);
        Assert.Contains("\"EMAIL / LOGIN\" (lbUser)", parts[3]);
    }

    [Fact]
    public void Config_SavesUrlTimeoutAndTheme()
    {
        var data = AppRun.NewData();
        var outp = AppRun.Run(data, null, "tap config", "pick cboURL 2", "type edTIMEOUT 45", "pick cboTEMA Modo Escuro", "tap SALVAR", "answer OK");
        Assert.Contains("AMBIENTE SALVO !", outp);
        Assert.Contains("(MainPage)", AppRun.Last(outp));
        var prefs = Prefs(data);
        Assert.Equal("http://service.example", prefs["ZenroRix:UrlBase"]);
        Assert.Equal("45", prefs["ZenroRix:TimeOut"]);
        Assert.Equal("Modo Escuro", prefs["ZenroRix:AppTheme"]);
        Assert.Contains("theme Dark", AppRun.Last(outp));
    }

    [Fact]
    public void Config_WithoutUrl_IsRefused()
    {
        var data = AppRun.NewData();
        var outp = AppRun.Run(data, null, "tap config", "pick cboURL <none>", "tap SALVAR");
        Assert.Contains("SELECIONE URL !", outp);
        // This passes when the file is absent or lacks the URL key.
        Assert.False(File.Exists(Path.Combine(data, "preferences.json")) && Prefs(data).ContainsKey("ZenroRix:UrlBase"));
    }

    [Fact]
    public void Config_CreateRepository_RecreatesTheDatabaseAfterConfirmation()
    {
        var data = AppRun.NewData();
        // Answering NÃO must leave the database uncreated.
        var outp = AppRun.Run(data, null, "tap config", "tap CRIAR REPOSITÓRIO", "answer NÃO");
        Assert.DoesNotContain("BANCO DE DADOS CRIADO", outp);

        outp = AppRun.Run(data, null, "tap config", "tap CRIAR REPOSITÓRIO", "answer SIM");
        Assert.Contains("BANCO DE DADOS CRIADO COM SUCESSO !!!", outp);
        using var db = new SQLite.SQLiteConnection(Path.Combine(data, "zenrorix.db3"));
        var tables = db.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table'");
        Assert.Contains("Pedido", tables);
        Assert.Contains("Cliente", tables);
    }

    [Fact]
    public void ResetUser_ClearsStoredLoginAfterConfirmation()
    {
        var data = AppRun.NewData();
        // A stored tenant, user and login type for the reset to clear.
        var prefs = new[] { "ZenroRix:Tenant=DEMO", "ZenroRix:User=vendedor@demo.example", "ZenroRix:TipoLogin=USER" };
        var outp = AppRun.Run(data, prefs, "tap home", "answer SIM");
        Assert.Contains("snackbar: USUÁRIO RESETADO", outp);
        // The login page's field #6 comes back empty after the reset.
        Assert.Contains("#6 entry \"\"", AppRun.Last(outp));
        var stored = Prefs(data);
        Assert.False(stored.ContainsKey("ZenroRix:Tenant"));
        Assert.False(stored.ContainsKey("ZenroRix:User"));
    }

    [Fact]
    public void Login_WithEmptyField_DoesNothing_AndWithNoServer_ShowsTheAppsError()
    {
        // Port 0 picks a free loopback port; the listener never accepts a connection.
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        var prefs = new[] { $"ZenroRix:UrlBase=http://127.0.0.1:{((IPEndPoint)server.LocalEndpoint).Port}" };
        var outp = AppRun.Run(AppRun.NewData(), prefs, "type edTenant demo", "type edUser vendedor@demo.example", "tap LOGIN");
        // Without a password, LOGIN shows no alert and stays on MainPage.
        Assert.DoesNotContain("---", AppRun.Last(outp));
        Assert.Contains("(MainPage)", AppRun.Last(outp));
        // No pending client shows that the app never tried to connect.
        Assert.False(server.Pending());
        server.Stop();

        // After Stop the port refuses connections, and the app answers with ACESSO NEGADO.
        outp = AppRun.Run(AppRun.NewData(), prefs, "type edTenant demo", "type edUser vendedor@demo.example", "type edPass 1234", "tap LOGIN");
        Assert.Contains("ACESSO NEGADO", AppRun.Last(outp));
        Assert.Contains("(MainPage)", AppRun.Last(outp));
    }
}
