/*
 * Holds application-wide static state that pages read and write directly: connection settings, the
 * signed-in company, branch and user, and one slot per record type being worked on. The
 * constructor loads the XAML, applies the saved theme, installs MainPage inside a NavigationPage
 * with the injected fingerprint service, then registers the Syncfusion license.
 */
using CommunityToolkit.Maui.Views;
using Plugin.Fingerprint.Abstractions;
using Syncfusion.Licensing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using ZenroRix.Models;

namespace ZenroRix
{
    public partial class App : Application
    {
        public static string TenantId = "BRILERA";
        public static string UrlBase = "https://sync.example/api";
        public static int TimeOut = 30000; //30 segundos
        public static string Versao = "";
        public static string DatabaseLocation = string.Empty;
        public static string AccessToken = string.Empty;
        public static string MessageReceive = string.Empty; //Mensagem de notificação push
        public static string Device_IMEI = string.Empty; //IMEI do Dispositivo
        public static bool lSincronizando = false;
        public static CommunityToolkit.Maui.Views.Popup popMSG = new CommunityToolkit.Maui.Views.Popup();

        /// <summary>
        /// These start as empty instances rather than null, so their members can be read before any
        /// data is loaded.
        /// </summary>
        public static List<AppMenu> APPM = new List<AppMenu>();
        public static Empresa EMP = new Empresa();
        public static Filial FIL = new Filial();
        public static Usuario USR = new Usuario();
        public static Cliente CLI = new Cliente();
        public static ClienteVis CLIV = new ClienteVis();
        public static TabPreco TabPrecoApp = new TabPreco();
        public static Produto ProdutoApp = new Produto();
        public static Pedido PEDF = new Pedido();
        public static PedCol PEDC = new PedCol();

        /// <summary>
        /// These stay null until some code assigns them.
        /// </summary>
        public static ClientePesq CLIP;
        public static Pesq PESQ;
        public static PesqC PESQC;
        public static PesqCont PESC;
        public static PesqSKU PSKU;
        public static PesqArea PESA;
        public static PesqPOC PPOC;
        public static Visita VIS;
        public static OrdemServ OS;
        public static OrdemProd OP;
        public static Comodato COM;
        public static Acordo ACO;
        public static Models.Bem Bem;
        public static Frota FRO;

        private readonly IFingerprint fingerprint;

        public App(IFingerprint fingerprint)
        {
            try
            {
                InitializeComponent();
                this.fingerprint = fingerprint;
                /* Tema do Aplicativo */
                if (Preferences.Default.Get("ZenroRix:AppTheme", "") == "Modo Escuro")
                {
                    // Only the exact stored text "Modo Escuro" selects dark; a missing key, which
                    // yields the empty default, or any other value gives light.
                    Current.UserAppTheme = AppTheme.Dark;
                }
                else
                {
                    Current.UserAppTheme = AppTheme.Light;
                }
                // The NavigationPage root gives MainPage a navigation stack, and MainPage receives
                // the same fingerprint service injected here.
                MainPage = new NavigationPage(new MainPage(fingerprint));
                SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            }
            catch (Exception ex)
            {
                // Exceptions are only written to debug output, so the app keeps running and any
                // later step, such as license registration, is skipped.
                System.Diagnostics.Debug.WriteLine(ex);
            }
        }
    }
}
