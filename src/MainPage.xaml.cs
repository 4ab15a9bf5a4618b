/*
 * Runs the login screen. The constructor sets app-wide paths and version text, wires the buttons,
 * and restores the last tenant, user, login type and password. Login checks the three entries and
 * saves them. It then reuses the locally stored Usuario row when tenant, user and saved password
 * all match; otherwise it authenticates against the server and rebuilds the local user, company
 * and branch data. Both paths persist the shared _tenant through Funcoes.SetAmbiente, then go to
 * LoginBiometria on Android and iOS, or straight to ConsEmpresa elsewhere.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using CommunityToolkit.Maui.Core;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Authentication;
using ZenroRix.Services;
using Microsoft.Maui.Graphics;
using Plugin.Fingerprint.Abstractions;
using Newtonsoft.Json;

namespace ZenroRix;

public partial class MainPage : ContentPage
{
    /// <summary>
    /// Injected fingerprint service, used only by LoginBiometria.
    /// </summary>
    private readonly IFingerprint fingerprint;
    DataService _db = new DataService();
    /// <summary>
    /// Replaced in RecuperarLogin by the stored ambiente, filled during Login, and re-serialized
    /// with SetAmbiente after each change.
    /// </summary>
    TenantService _tenant = new TenantService();

    List<Empresa> _emps = new List<Empresa>();
    /// <summary>
    /// Holds "USER", "CUSTOMER" or "ECOM". It sets the user label text, is sent as Auth.Tipo, and
    /// is saved to Preferences only when Login runs.
    /// </summary>
    string TipoLogin = "USER";

    public MainPage(IFingerprint fingerprint)
    {
        InitializeComponent();

        this.fingerprint = fingerprint;

        try
        {
            Title = "Login";

            var __databaseName = "zenrorix.db3";
            // DatabaseLocation is set here because RecuperarLogin, at the end of the constructor,
            // reads the Usuario and Empresa tables.
            App.DatabaseLocation = Path.Combine(FileSystem.AppDataDirectory, __databaseName);

            var __buildVersion = AppInfo.Current.BuildString;
            // With platform Android and build string "15", this gives "ZenroRix_Android_206 -
            // Build [15]".
            App.Versao = $"ZenroRix_{DeviceInfo.Platform}_206 - Build [{__buildVersion}]";
            lblVERSAO.Text = App.Versao;

            App.Device_IMEI = Utils.GetMacAddress();

            // Each button sets the type before AlteraTipoLogin so the label matches the new
            // choice.
            btUser.Clicked += (s, e) => { TipoLogin = "USER"; AlteraTipoLogin(); };
            btCustomer.Clicked += (s, e) => { TipoLogin = "CUSTOMER"; AlteraTipoLogin(); };
            btEcom.Clicked += (s, e) => { TipoLogin = "ECOM"; AlteraTipoLogin(); };

            btLogin.Clicked += async (s, e) => { await Login(); };
            btRecoverPass.Clicked += async (s, e) =>
            {

                // Recovery needs tenant and user but not the password; the request carries the
                // current login type.
                if (Funcoes.Vazio(edTenant.Text))
                {
                    await Funcoes.Mensagem("INFORME HOSPEDAGEM!", "ATENÇÃO");
                    return;
                }

                if (Funcoes.Vazio(edUser.Text))
                {
                    await Funcoes.Mensagem("INFORME LOGIN OU E-MAIL!", "ATENÇÃO");
                    return;
                }


                if (!await Funcoes.Sn($"Confirma o Envio do Email de Recuperação de Senha", ""))
                    return;


                var __auth = new Auth();
                __auth.TenantId = edTenant.Text;
                __auth.Email = edUser.Text;
                __auth.Tipo = TipoLogin;
                __auth.Hash = "RECOVER_PASS_HASH_PLACEHOLDER";

                Funcoes.ShowPopup("Aguarde. Enviando e-mail...", "", true);

                var __auth_response = await _db.RecoverPass(__auth);
                // Status is compared as the text "true". Any other value shows the server message
                // unchanged.
                if (__auth_response.status == "true")
                {
                    await Funcoes.Mensagem($"{__auth_response.message}.Verifique sua caixa de entrada ou spam do email!", "ATENÇÃO");
                    // The popup is hidden only after the user dismisses the message.
                    Funcoes.HidePopup();
                }
                else
                {
                    await Funcoes.Mensagem(__auth_response.message, "ATENÇÃO");
                    Funcoes.HidePopup();
                }
            };

            btCFG.Clicked += async (s, e) => { await Navigation.PushAsync(new Config()); };
            btHOME.Clicked += async (s, e) =>
            {

                // After confirmation, drops the Usuario table and creates Empresa and Parametro.
                // It also removes the stored tenant, type, user and password (both the Preferences
                // and SecureStorage copies) and clears the entries.
                if (await Funcoes.Sn("RESETAR USUÁRIO", "ATENÇÃO\nESSA FUNCÃO RESETA O ACESSO AO APP.\nCONFIRMA ?"))
                {
                    DB.DropTable<Usuario>();
                    DB.CreateTable<Empresa>();
                    DB.CreateTable<Parametro>();

                    Preferences.Default.Remove("ZenroRix:Tenant", "");
                    Preferences.Default.Remove("ZenroRix:TipoLogin", "");
                    Preferences.Default.Remove("ZenroRix:User", "");
                    Preferences.Default.Remove("ZenroRix:Pass", "");
                    SecureStorage.Default.Remove("ZenroRix:Pass");

                    edTenant.Text = "";
                    edUser.Text = "";
                    edPass.Text = "";

                    Funcoes.Aviso("USUÁRIO RESETADO");
                }
            };

            // Runs last, after the handlers are wired, so the restored type can update the label.
            RecuperarLogin();
        }
        catch (Exception ex)
        {
            // A failure anywhere above is only logged, and the page is still shown.
            Console.WriteLine(ex.Message);
        }

    }

    /// <summary>
    /// USER and ECOM both show the email/login label and CUSTOMER shows CNPJ/CPF. Any other value
    /// leaves the label unchanged.
    /// </summary>
    private void AlteraTipoLogin()
    {
        try
        {
            if (TipoLogin == "USER")
            {
                lbUser.Text = "EMAIL / LOGIN";
            }

            if (TipoLogin == "ECOM")
            {
                lbUser.Text = "EMAIL / LOGIN";
            }

            if (TipoLogin == "CUSTOMER")
            {
                lbUser.Text = "CNPJ / CPF";
            }
        }
        catch (Exception ex) { }
    }


    private void RecuperarLogin()
    {
        try
        {
            // An empty saved type falls back to USER, so a first run starts in user mode.
            TipoLogin = Preferences.Default.Get<string>("ZenroRix:TipoLogin", "");
            if (Funcoes.Vazio(TipoLogin)) TipoLogin = "USER";
            AlteraTipoLogin();

            edTenant.Text = Preferences.Default.Get<string>("ZenroRix:Tenant", "");
            edUser.Text = Preferences.Default.Get<string>("ZenroRix:User", "");
            // Not awaited, so the password entry fills in later, when CarregarSenha completes.
            _ = CarregarSenha();


            // UrlBase and timeout from Preferences overwrite those in the stored ambiente. The
            // timeout defaults to 300 when it was never saved.
            _tenant = Funcoes.GetAmbiente();
            _tenant.UrlBase = Preferences.Default.Get<string>("ZenroRix:UrlBase", "");
            _tenant.nTimeOut = Preferences.Default.Get<int>("ZenroRix:TimeOut", 300);

            App.TenantId = edTenant.Text.ToUpper();
            App.UrlBase = _tenant.UrlBase;

            // An expired stored user shows a notice and returns early. The restored fields stay
            // filled, but the company logo is not loaded.
            var __user = DB.GetTable<Usuario>().FirstOrDefault();
            if (__user != null)
            {
                if (Convert.ToDateTime(__user.expiration) < DateTime.Now)
                {
                    Funcoes.Aviso("LOGIN EXPIRADO");
                    return;
                }
            }

            var __empresa = DB.GetTable<Empresa>().FirstOrDefault();
            if (__empresa != null)
            {
                var __imgBase64 = __empresa.emp_imagem;
                if (!Funcoes.Vazio(__imgBase64))
                {
                    // The base64 logo is decoded once, and the stream factory returns that same
                    // MemoryStream.
                    var stream = new MemoryStream(Convert.FromBase64String(__imgBase64));
                    imgLogo.Source = ImageSource.FromStream(() => stream);
                }
            }

        }
        catch (Exception ex) { }
    }

    /// <summary>
    /// Moves the password into SecureStorage. If SecureStorage has none, the Preferences copy is
    /// read and written there.
    /// </summary>
    private async Task CarregarSenha()
    {
        try
        {
            var __pass = await SecureStorage.Default.GetAsync("ZenroRix:Pass");
            if (Funcoes.Vazio(__pass))
            {
                __pass = Preferences.Default.Get<string>("ZenroRix:Pass", "");
                if (!Funcoes.Vazio(__pass))
                    await SecureStorage.Default.SetAsync("ZenroRix:Pass", __pass);
            }
            // The Preferences copy is removed whether or not one was found, so afterwards the
            // password lives only in SecureStorage.
            Preferences.Default.Remove("ZenroRix:Pass");

            // Code after the await may not run on the UI thread, so the entry is set through
            // MainThread. A null password becomes an empty string.
            MainThread.BeginInvokeOnMainThread(() => edPass.Text = __pass ?? "");
        }
        catch (Exception ex) { }
    }

    /// <summary>
    /// Called only after a successful server authentication. Errors are swallowed so the login flow
    /// continues.
    /// </summary>
    private async Task GuardarSenha(string senha)
    {
        try
        {
            await SecureStorage.Default.SetAsync("ZenroRix:Pass", senha);
            Preferences.Default.Remove("ZenroRix:Pass");
        }
        catch (Exception ex) { }
    }

    private async Task Login()
    {
        try
        {
            // Any empty field ends the attempt without a message.
            if (Funcoes.Vazio(edTenant.Text))
            {
                return;
            }

            if (Funcoes.Vazio(edUser.Text))
            {
                return;
            }

            if (Funcoes.Vazio(edPass.Text))
            {
                return;
            }

            // Saved before authentication, so even a failed attempt keeps the tenant
            // (upper-cased), user and type for the next start.
            Preferences.Default.Set<string>("ZenroRix:TipoLogin", TipoLogin);
            Preferences.Default.Set<string>("ZenroRix:Tenant", edTenant.Text.ToUpper());
            Preferences.Default.Set<string>("ZenroRix:User", edUser.Text);
            string __senhaSalva = null;
            // If the read fails, the saved password stays null, which can never equal a non-empty
            // entry, so the server path is taken.
            try { __senhaSalva = await SecureStorage.Default.GetAsync("ZenroRix:Pass"); } catch (Exception) { }

            Funcoes.ShowPopup("Verificando Credenciais...", "", true);

            // An empty UrlBase gets a default before it is copied to App and persisted.
            if (Funcoes.Vazio(_tenant.UrlBase)) _tenant.UrlBase = "https://service.example";

            App.TenantId = edTenant.Text.ToUpper();
            App.UrlBase = _tenant.UrlBase;

            Funcoes.SetAmbiente(JsonConvert.SerializeObject(_tenant));

            var __auth = new Auth
            {
                TenantId = edTenant.Text.ToUpper(),
                Email = edUser.Text,
                Senha = edPass.Text,
                Tipo = TipoLogin
            };

            var __user = DB.GetTable<Usuario>().FirstOrDefault();
            // The server is skipped only when a stored user exists, the tenant matches ignoring
            // case, and the entry matches usr_email or usr_login ignoring case. The entered
            // password must also equal the saved one exactly. For a stored tenant "ACME" with
            // email "a@b" and saved password "x", entering "A@B" and "x" reuses the row; entering
            // "X" goes to the server.
            if (__user == null
                || !string.Equals(__user.usr_tenant_id, __auth.TenantId, StringComparison.OrdinalIgnoreCase)
                || !(string.Equals(__user.usr_email, __auth.Email, StringComparison.OrdinalIgnoreCase) || string.Equals(__user.usr_login, __auth.Email, StringComparison.OrdinalIgnoreCase))
                || __senhaSalva != __auth.Senha)
            {
                __user = await _db.Auth(__auth, true);
                if (__user.authenticated)
                {
                    await GuardarSenha(edPass.Text);
                    __user.usr_tipo_login = TipoLogin;

                    // For customers, the role, team and shift become "CLIENTE". The entered
                    // CNPJ/CPF goes into usr_email and the password into usr_token_login.
                    if (TipoLogin == "CUSTOMER")
                    {
                        __user.usr_cargo = "CLIENTE";
                        __user.usr_email = edUser.Text;
                        __user.usr_token_login = edPass.Text;

                        __user.usr_equipe = "CLIENTE";
                        __user.usr_turno = "CLIENTE";

                        __user.usr_flg_ativo = "S";
                    }

                    _tenant.USR = __user;
                    // Placeholder company with id 1, named after the tenant, kept unless a default
                    // company is found below.
                    var __empresa = new Empresa { emp_id = 1, emp_nome = _tenant.USR.usr_tenant_id, emp_tenant_id = _tenant.USR.usr_tenant_id };
                    _tenant.EMP = __empresa;

                    if (TipoLogin == "USER")
                    {
                        // USER loads companies by the user's id and CUSTOMER by id 1. ECOM loads
                        // none here, and the results are not kept by this method.
                        await new UsuarioApp(_db).GetEmps(Funcoes.Get_Int(_tenant.USR.usr_id));
                    }

                    if (TipoLogin == "CUSTOMER")
                    {
                        await new UsuarioApp(_db).GetEmps(Funcoes.Get_Int("1"));
                    }

                    // The table is dropped and recreated so it holds only this row, which
                    // FirstOrDefault reads on the next start.
                    DB.DropTable<Usuario>();
                    DB.CreateTable<Usuario>();
                    DB.Insert<Usuario>(ref __user);

                    App.USR = __user;
                    Funcoes.SetAmbiente(JsonConvert.SerializeObject(_tenant));

                    // A non-empty default company replaces the placeholder and its rows are
                    // inserted into the local Empresa table.
                    if (!Funcoes.Vazio(_tenant.USR.usr_emp_default))
                    {
                        var __emps_default = await new UsuarioApp(_db).GetEmpById(_tenant.USR.usr_emp_default);
                        if (__emps_default.Any())
                        {
                            _tenant.EMP = __emps_default.FirstOrDefault();
                            DB.InsertAll<Empresa>(ref __emps_default);
                        }
                    }

                    var __filial = new Filial { fil_id = 1, fil_nome = _tenant.USR.usr_tenant_id };
                    _tenant.FIL = __filial;
                    // Serialized again so the stored ambiente now holds user, company and branch
                    // together.
                    Funcoes.SetAmbiente(JsonConvert.SerializeObject(_tenant));

                    Funcoes.HidePopup();

                    if (DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        await LoginBiometria();
                    }
                    else
                    {
                        await Navigation.PushAsync(new ConsEmpresa());
                    }
                }
                else
                {
                    Funcoes.HidePopup();
                    await Funcoes.Mensagem("ACESSO NEGADO. VERIRIQUE SUAS CREDENCIAIS !", "ATENÇÃO");
                }
            }
            else
            {
                // The cached path refreshes only the user. Company and branch stay as they were in
                // the ambiente loaded by RecuperarLogin.
                App.USR = __user;
                _tenant.USR = __user;

                Funcoes.SetAmbiente(JsonConvert.SerializeObject(_tenant));

                Funcoes.HidePopup();

                if (DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    await LoginBiometria();
                }
                else
                {
                    await Navigation.PushAsync(new ConsEmpresa());
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure in the flow hides the popup and shows the exception text.
            Funcoes.HidePopup();
            await Funcoes.Mensagem(ex.Message, "ERRO");
        }
    }

    /// <summary>
    /// Asks for the fingerprint only when a sensor is available and usr_flg_2fa is "S"; otherwise
    /// it moves on directly. In both cases the page opens ConsEmpresa only when
    /// App.USR.authenticated is true, which on the cached path is the value read from the stored
    /// row.
    /// </summary>
    private async Task LoginBiometria()
    {
        try
        {
            var __fingerprintAvailableAsync = await fingerprint.IsAvailableAsync();
            if (__fingerprintAvailableAsync && App.USR.usr_flg_2fa == "S")
            {
                var request = new AuthenticationRequestConfiguration("Autenticação 2FA", "Aplicação necessita de autenticação por biometria!");
                var authResult = await fingerprint.AuthenticateAsync(request);

                if (authResult.Authenticated)
                {
                    if(App.USR.authenticated)
                    {
                        await Navigation.PushAsync(new ConsEmpresa());
                    }
                }
                else
                {
                    // A failed or cancelled prompt shows its status in a popup and leaves the user
                    // on the login page.
                    Funcoes.ShowPopup("NÃO AUTORIZADO !!!", $"{authResult.Status}");
                    return;
                }
            }
            else
            {
                if(App.USR.authenticated)
                {
                    await Navigation.PushAsync(new ConsEmpresa());
                }
            }
            
        }
        catch(Exception ex)
        {

        }

        
    }

}
