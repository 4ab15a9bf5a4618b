/*
 * A .NET MAUI page for the client currently held in App.CLI. It shows the client's header,
 * collapsible registration details and financial totals, and a menu of action buttons. The
 * constructor reads rule parameters and the client's situation, visit cycle, same-day orders and
 * the user's EC level to decide which order and visit actions are enabled. Each click handler
 * replaces a shared App object (App.PEDF, App.ACO, App.OS, App.CLIP or App.CLIV) before opening
 * the page that edits it. App.CLI must be set before the page is built, and every database read
 * goes to the local SQLite file at App.DatabaseLocation.
 */
using ZalveLio;
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using SQLite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Maui.Graphics;
using System.Linq.Expressions;
using System.Threading.Tasks;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace ZenroRix;

public class AcaoCliente : ContentPage
{
    private Funcoes fx = new();

    /// <summary>
    /// Busy indicator shown above the client header. Only the new-order and meta handlers start and
    /// stop it, and they do so synchronously.
    /// </summary>
    ActivityIndicator aiPROG = new() { IsVisible = false, IsRunning = false };
    ScrollView svMenu = new();
    /// <summary>
    /// Arrow button placed in the header grid. It shows or hides fraAux and swaps its icon between
    /// down.png and up.png.
    /// </summary>
    Button btAux = new()
    {
        Text = "",
        WidthRequest = 32,
        ImageSource = "down.png",
        Margin = new Thickness(0),
        Padding = new Thickness(0),
        BorderColor = Color.Parse("Transparent"),
        HorizontalOptions = LayoutOptions.End,
        VerticalOptions = LayoutOptions.Center,
    };
    /// <summary>
    /// Holds the registration details built in Get_CLI. It starts collapsed and only btAux opens
    /// it.
    /// </summary>
    Frame fraAux = new() { IsVisible = false };
    /// <summary>
    /// Holds the financial summary built in Get_CLI and is always shown.
    /// </summary>
    Frame fraFin = new Frame { IsVisible = true };
    Frame fraMenu = new();
    /// <summary>
    /// Header area that Get_CLI clears and refills with the names, the status grid and btAux.
    /// </summary>
    VerticalStackLayout slCLI = new() { Spacing = 5 };
    /// <summary>
    /// Menu column. Only the buttons added in the constructor appear here, in the order they are
    /// added.
    /// </summary>
    VerticalStackLayout slMENU = new() { Spacing = 5 };

    Button btPEDF = new()
    {
        Text = "Novo Pedido",
        ImageSource = "pedido.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btPEDF",
    };
    Button btPEDF_Esp = new()
    {
        Text = "Pedido Especial",
        ImageSource = "pedido.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btPEDF_Esp",
    };
    Button btPEDF_Sug = new()
    {
        Text = "Sugestão de Pedido",
        ImageSource = "pedido.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btPEDF_Sug",
    };
    Button btPEDF_Corte = new()                                
    {
        Text = "Pedido de Corte",
        ImageSource = "pedido.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btPEDF_Corte",
    };
    Button btNCOM = new()                          
    {
        Text = "Visita Negativa",
        ImageSource = "nao_compra.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btNCOM",
    };
    Button btMETA = new()                          
    {
        Text = "Meta",
        ImageSource = "meta.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btMETA",
    };
    Button btACO = new()                    
    {
        Text = "Novo Acordo",
        ImageSource = "financeiro.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btACO",
    };
    Button btATV = new()
    {
        Text = "Atividades",
        ImageSource = "visita.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btATV",
    };
    Button btOS = new()
    {
        Text = "Ordem de Serviço",
        ImageSource = "financeiro.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btOS",
    };
    Button btHIST = new()
    {
        Text = "Histórico de Vendas",
        ImageSource = "grafico.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btHIST",
    };
    Button btFIN = new()
    {
        Text = "Histórico Financeiro",
        ImageSource = "financeiro.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btFIN",
    };
    Button btGPS = new()
    {
        Text = "Geolocalização",
        ImageSource = "mapa.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btGPS",
    };
    Button btCONT = new()
    {
        Text = "Atualizar Cliente",
        ImageSource = "cliente.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btCONT",
    };
    Button btPESQ = new()
    {
        Text = "Pesquisa",
        ImageSource = "pesquisa.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btPESQ",
    };
    Button btSIGN = new()
    {
        Text = "Documentos",
        ImageSource = "camera.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btSIGN",
    };
    Button btFILE = new()
    {
        Text = "Anexos",
        ImageSource = "camera.png",
        HeightRequest = 80,
        FontSize = 16,
        AutomationId = "btFILE",
    };
    /// <summary>
    /// Hidden container for the survey-group picker. btPESQ toggles it, and choosing an entry hides
    /// it again.
    /// </summary>
    VerticalStackLayout slGRP = new VerticalStackLayout() { IsVisible = false };
    Picker dpGRP = new Picker() { Title = "PESQUISAS DISPONÍVEIS" };
    /// <summary>
    /// Rule flags read from the PMOB parameters in the constructor. They are compared with exact
    /// strings such as "1", "S" and "N", so any other value counts as not matching.
    /// </summary>
    string? sREGRA_SUG_PEDF = "";
    string? sREGRA_PEDF_SUP = "";
    string? sREGRA_MARGEM = "";
    string? sREGRA_PEDF_INAT = "";
    /// <summary>
    /// True only when the client's visit frequency is not 1 and at least one MetaVda row exists for
    /// the client. The new-order button depends on it.
    /// </summary>
    Boolean lTEM_META;                              
    /// <summary>
    /// Client captured when the page is built. The cutting-order handler restores App.CLI from it
    /// before navigating.
    /// </summary>
    Cliente? _cliente_atendimento = new();

    public AcaoCliente()
    {
        // App.CLI is read here outside any try block, so building the page without a current
        // client throws at this point.
        this.Title = $"Ação Clientes [{App.CLI.cli_id}]";
        _cliente_atendimento = App.CLI;
        // Builds the header and the financial frames first, because the rule checks below only
        // change the state of the menu buttons.
        Get_CLI();

        #region "Frames"
        // Defaults that stay in effect if reading the parameters throws. The reads run in order,
        // so a failure keeps the defaults for the later ones only.
        sREGRA_SUG_PEDF = "1";
        sREGRA_MARGEM = "N";
        sREGRA_PEDF_INAT = "N";
        try
        {
            sREGRA_SUG_PEDF = Funcoes.Get_Str(Funcoes.Get_Parametro("PMOB","REGRA_SUG_PEDF"));
            sREGRA_MARGEM = Funcoes.Get_Str(Funcoes.Get_Parametro("PMOB", "REGRA_MARGEM"));
            sREGRA_PEDF_INAT = Funcoes.Get_Str(Funcoes.Get_Parametro("PMOB", "REGRA_PEDF_INAT"));
            sREGRA_PEDF_SUP = Funcoes.Get_Str(Funcoes.Get_Parametro("PMOB", "REGRA_PEDF_SUP"));
        }
        catch (Exception)
        {
        }

        // Order actions start enabled only for situation 1. For example, a client with situation 2
        // starts with them disabled until the inactive-client rule below applies.
        btPEDF.IsEnabled = (App.CLI.cli_situacao == 1);
        btPEDF_Esp.IsEnabled = (App.CLI.cli_situacao == 1);
        btPEDF_Sug.IsEnabled = (App.CLI.cli_situacao == 1);
        btPEDF_Corte.IsEnabled = (App.CLI.cli_situacao == 1);

        //Se a regra permitir pedido para cliente inativo, habilita as ações de pedido
        if (sREGRA_PEDF_INAT == "S" && App.CLI.cli_situacao == 2)
        {
            btPEDF.IsEnabled = true;
            btPEDF_Esp.IsEnabled = true;
            btPEDF_Sug.IsEnabled = true;
            btPEDF_Corte.IsEnabled = true;
        }

        //Específico para uma empresa
        if(App.USR.usr_tenant_id.ToUpper() == "PELTETO")
        {
            btPEDF_Corte.Text = "Novo Pedido";
        }

        // The no-purchase button gets its final value a few lines below. This assignment is
        // overwritten there.
        btNCOM.IsEnabled = (App.CLI.cli_situacao == 1);
        btMETA.IsEnabled = (App.CLI.cli_situacao == 1);
        btATV.IsEnabled = (App.CLI.cli_situacao == 1);
        btOS.IsEnabled = (App.CLI.cli_situacao == 1);
        btACO.IsEnabled = (App.CLI.cli_situacao == 1);
        btHIST.IsEnabled = (App.CLI.cli_situacao == 1);
        btFIN.IsEnabled = (App.CLI.cli_situacao == 1);

        // A visit without purchase is allowed only when the client has no order issued today and
        // is in situation 1. For example, an active client with one order dated today gets the
        // button disabled. CLIENTE_TEM_PEDIDO runs outside any try block, so a database error
        // escapes from the constructor.
        btNCOM.IsEnabled = CLIENTE_TEM_PEDIDO() ? false : true;
        if (btNCOM.IsEnabled)
        {
            btNCOM.IsEnabled = (App.CLI.cli_situacao == 1);
        }

        //se ciclo for FX somente, não tem meta.
        if (App.CLI.cli_freq_vis != 1)
        {
            //verifica se cliente tem meta disponível
            var _cnt_meta = Funcoes.Get_Int(DB.GetTable<MetaVda>().Where(c => c.cliente_cod == App.CLI.cli_id).ToList().Count);
            // When the visit frequency is 1 this line is skipped, so lTEM_META keeps its default
            // of false.
            lTEM_META = (_cnt_meta > 0);
        }

        //Verifica se o EC tem acesso à lista de clientes da carteira do vendedor! #805
        try
        {
            // Applies only when new orders are still enabled and the user's EC level is "2". An
            // error anywhere in this block is swallowed and leaves the buttons as they are.
            if (btPEDF.IsEnabled && App.USR.usr_nivel_ec == "2")
            {
                using var db = new SQLiteConnection(App.DatabaseLocation);

                // An empty REGRA_PEDF_SUP counts as "S", which skips the portfolio check entirely.
                if (Funcoes.Vazio(sREGRA_PEDF_SUP))
                    sREGRA_PEDF_SUP = "S";

                //Habilidade S => Gestor tem acesso a pedidos de todos os vendedores subordinados;
                if (sREGRA_PEDF_SUP == "N")
                {
                    var _vend_id = Funcoes.Get_Str(App.CLI.cli_vend_id);
                    // Looks for UsuarioEC rows of type 1 whose EC id equals the client's seller id
                    // and whose active flag is "N".
                    var _vou_ec = DB.GetTable<UsuarioEC>().Where(x => x.usec_ec_tipo == 1 && x.usec_ec == _vend_id && x.usec_ativo == "N").ToList();

                    //Se não encontrar o vendedor do cliente na carteira do EC, desabilita as ações de pedido
                    if (_vou_ec.Count <= 0 && _vend_id != App.USR.usr_id_ec)
                    {
                        btPEDF.IsEnabled = false;
                        btPEDF_Esp.IsEnabled = false; btPEDF_Esp.IsVisible = false;
                        btPEDF_Sug.IsEnabled = false; btPEDF_Sug.IsVisible = false;
                        btPEDF_Corte.IsEnabled = false; btPEDF_Corte.IsVisible = false;
                        btNCOM.IsEnabled = false;
                        btATV.IsEnabled = false;
                        btOS.IsEnabled = false;
                        btACO.IsEnabled = false;

                        btCONT.IsEnabled = false;
                        btGPS.IsEnabled = false;
                        Funcoes.ShowPopup("AÇÕES BLOQUEADAS", "", true, true);
                    }
                }
            }
        }
        catch (Exception)
        {
        }

        // This runs after the EC block, so it decides whether the special-order button is visible
        // even when that block hid it. The button's enabled state set earlier is kept.
        btPEDF_Esp.IsVisible = sREGRA_MARGEM == "S";

        slMENU.Add(btPEDF);
        slMENU.Add(btPEDF_Corte);
        slMENU.Add(btPEDF_Esp);
        slMENU.Add(btNCOM);
        slMENU.Add(btHIST);
        slMENU.Add(btFIN);
        slMENU.Add(btOS);
        slMENU.Add(btCONT);
        slMENU.Add(btGPS);
        slMENU.Add(btFILE);
        slMENU.Add(btSIGN);
        slMENU.Add(btPESQ);
        slGRP.Add(dpGRP);
        slMENU.Add(slGRP);

        fraMenu.Content = slMENU;
        svMenu.Content = fraMenu;


        #endregion Frames

        #region "Buttons"
        // Called after every enable rule above and before the handlers are attached. It receives
        // the whole menu together with the page's name.
        Funcoes.DisableButtons(this.slMENU, "AcaoCliente");

        btAux.Clicked += (s, e) =>
        {
            fraAux.IsVisible = !fraAux.IsVisible;
            if (fraAux.IsVisible)
            {
                btAux.ImageSource = "up.png";
            }
            else
            {
                btAux.ImageSource = "down.png";
            }
        };

        btPEDF.Clicked += (sender, e) =>
        {
            // The indicator is set and cleared in the same synchronous pass, and PushAsync is not
            // awaited.
            aiPROG.IsRunning = true;

            //Cria Pedido Novo
            App.PEDF = new Pedido();

            //Não abre o pedido quando a regra do pedido sugerido não é 1 e o cliente tem meta disponível
            if (sREGRA_SUG_PEDF == "1" || !lTEM_META)
            {
                var pag = new EditarPedido(new List<PedidoItem>(), false, true);
                Navigation.PushAsync(pag);
            }
            aiPROG.IsRunning = false;
        };

        btPEDF_Esp.Clicked += (sender, e) =>
        {
            //Cria Pedido Novo
            App.PEDF = new Pedido();

            // Same editor as a new order, but the second argument is true for the special (margin)
            // order.
            var pag = new EditarPedido(new List<PedidoItem>(), true, true);
            Navigation.PushAsync(pag);
        };

        btPEDF_Sug.Clicked += (sender, e) =>
        {
            App.PEDF = new Pedido();
        };

        //Corte sem margem (TNF/DNF)
        btPEDF_Corte.Clicked += async (sender, e) =>
        {
            #region "validações para Filial TNF/DNF"
            //Cria Pedido Novo
            App.PEDF = new Pedido();
            #endregion "validações para Filial TNF/DNF"

            // This page is popped before the cutting-order list opens, so going back from that
            // list does not return here.
            await Navigation.PopAsync();
            // Restores the client captured at construction, so ConsPedCorte gets that client even
            // if App.CLI was replaced while this page was open.
            App.CLI = _cliente_atendimento;
            await Funcoes.NavigateTo(new ConsPedCorte(App.CLI.cli_id));
        };

        btMETA.Clicked += (sender, e) =>
        {
            aiPROG.IsRunning = true;
            aiPROG.IsRunning = false;
        };

        btACO.Clicked += (sender, e) =>
        {
            App.ACO = new Acordo();
        };

        btNCOM.Clicked += async (sender, e) =>
        {
            // Opens the reason selection for a visit without purchase.
            await Funcoes.NavigateTo(new MotivoCliente());
        };

        btATV.Clicked += (sender, e) =>
        {
        };

        btOS.Clicked += async (sender, e) =>
        {
            // A fresh App.OS is created before the editor opens, so the editor starts from an
            // empty service order.
            App.OS = new OrdemServ();
            var pag = new EditarOrdemServ();
            await Navigation.PushAsync(pag);
        };

        btGPS.Clicked += async (sender, e) =>
        {
            // The GPS write happens only after the user confirms. Cancelling leaves the stored
            // coordinates unchanged.
            if (await Funcoes.Sn("GEOLOCALIZAÇÃO", "Confirma a Atualização do Cliente?"))
            {
                await GravarPosicaoGPS();
            }
        };

        btCONT.Clicked += async (sender, e) =>
        {
            // ALTERAR_CLIENTE chooses between the contact review and the visit-edit flow,
            // depending on the client's registration flag.
            await ALTERAR_CLIENTE();
        };

        btFIN.Clicked += async (sender, e) =>
        {
            // Opens the receivables history with argument 2.
            await Navigation.PushAsync(new ConsCrec(2));
        };

        btHIST.Clicked += async (sender, e) =>
        {
            await Navigation.PushAsync(new ConsMovVda());
        };

        btPESQ.Clicked += (s, e) =>
        {
            // Each tap toggles the picker area. Opening it resets the selection to the blank first
            // entry and focuses the picker.
            slGRP.IsVisible = !slGRP.IsVisible;
            if (slGRP.IsVisible)
            {
                dpGRP.SelectedIndex = 0;
                dpGRP.Focus();
            }
        };
        dpGRP.SelectedIndexChanged += async (s, e) =>
        {
            //Esconde a seleção
            slGRP.IsVisible = false;
            // Index 0 is the blank entry added by Get_GRP_PESQ, so choosing it only hides the
            // picker.
            if (dpGRP.SelectedIndex > 0)
            {
                // Entries are built as a two-digit id followed by a space and the description, so
                // the first two characters give the group id back. For example, "07 Estoque" gives
                // 7.
                var _grp = Funcoes.Get_Int(dpGRP.SelectedItem.ToString().Substring(0, 2));
                using (SQLiteConnection db = new SQLiteConnection(App.DatabaseLocation))
                {
                    var item = db.Table<GrpPesq>().Where(x => (x.grp_id == _grp)).FirstOrDefault();
                    db.Close();

                    // Starts a survey record for today: the start and end dates are both today's
                    // "dd/MM/yyyy", the day field is today's day of the month, and the done flag
                    // is "N". Client data is copied from App.CLI.
                    App.CLIP = new ClientePesq()
                    {
                        _id = App.CLI.cli_id,
                        clip_dia_pesq = DateTime.Now.Day,
                        clip_dta_ini = DateTime.Now.ToString("dd/MM/yyyy"),
                        clip_dta_fim = DateTime.Now.ToString("dd/MM/yyyy"),
                        clip_usr_id_pesq = Funcoes.Get_Int(App.USR.usr_id),
                        cli_flg_pesq = "N",
                        cli_emp_id = App.CLI.cli_emp_id,
                        cli_id = App.CLI.cli_id,
                        cli_email = App.CLI.cli_email,
                        cli_nome = App.CLI.cli_nome,
                        cli_fantasia = App.CLI.cli_fantasia,
                        cli_cidade = App.CLI.cli_cidade,
                        cli_uf = App.CLI.cli_uf,
                        cli_seg_descr = App.CLI.cli_seg_descr,
                        cli_ratv_descr = App.CLI.cli_ratv_descr
                    };
                }

            }
        };

        btFILE.Clicked += async (s, e) =>
        {
            // Opens the attachment picker for the "cli" context.
            await Funcoes.NavigateTo(new FilePicker("cli"));
        };

        btSIGN.Clicked += async (s, e) =>
        {
            // Opens the photo/document capture for the "cli" context, labelled with the client's
            // name.
            await Funcoes.NavigateTo(new Foto("cli", App.CLI.cli_nome));
        };
        #endregion "Buttons"
        // The page scrolls as a whole. Its children are, top to bottom, the busy indicator, the
        // header, the collapsible details, the finance frame and the menu.
        var sc = new ScrollView();
        Content = sc;
        var vs = new VerticalStackLayout
        {
            Margin = 5,
            Spacing = 10,
            Children =
            {
                aiPROG, slCLI, fraAux, fraFin, svMenu
            }
        };
        sc.Content = vs;

        // Runs last, so the survey button's visibility chosen there is the final one, set after
        // DisableButtons.
        Get_GRP_PESQ();
    }

    /// <summary>
    /// Writes log code "03" with the client id each time the page appears. A logging failure is
    /// swallowed and does not affect the page.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        try
        {
            await Funcoes.GravarLog("03", $"{App.CLI.cli_id.ToString()}");
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Writes log code "04" with the client id each time the page disappears. A logging failure is
    /// ignored here as well.
    /// </summary>
    protected override async void OnDisappearing()
    {
        base.OnDisappearing();
        try
        {
            await Funcoes.GravarLog("04", $"{App.CLI.cli_id.ToString()}");
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Sums crec_saldo over the receivables of the current company, narrowed to App.CLI when one is
    /// set. "P" keeps every non-credit title, "V" keeps non-credit titles due before today, and "C"
    /// keeps only credit titles. Any other code sums all rows, and an error returns 0. For example,
    /// NCC 100, a title due yesterday of 50 and one due tomorrow of 30 give P=80, V=50 and C=100.
    /// </summary>
    double Get_CREC(string _tipo)
    {
        double _ret = 0;

        try
        {
            // Credit types are matched exactly against this list, so only "NCC" and "RA" count
            // as credits.
            string[] _cred = { "NCC", "RA" };
            using (var db = new SQLiteConnection(App.DatabaseLocation))
            {
                // Loads the whole table and filters it in memory, so every filter below runs on
                // the list rather than in SQL.
                var rows = db.Table<Crec>().ToList();
                rows = rows.Where(x => x.crec_emp_id == App.EMP.emp_id).ToList();
                if (App.CLI != null)
                {
                    rows = rows.Where(x => x.crec_cli_id == App.CLI.cli_id).ToList();
                }
                if (_tipo == "P")
                {
                    rows = rows.Where(x => _cred.Contains(x.crec_tipo) == false).ToList();
                }
                if (_tipo == "V")
                {
                    // Due dates are parsed with the current culture's DateTime.Parse. One
                    // unparsable date throws, and the method then returns 0 for this code.
                    rows = rows.Where(x => DateTime.Parse(x.crec_dta_vcto).Date < DateTime.Now.Date && _cred.Contains(x.crec_tipo) == false).ToList();
                }
                if (_tipo == "C")
                {
                    rows = rows.Where(x => _cred.Contains(x.crec_tipo)).ToList();
                }

                _ret = rows.Sum(x => x.crec_saldo);
            };
        }
        catch (Exception e)
        {
        }

        return _ret;
    }

    /// <summary>
    /// Rebuilds the header, the details frame and the finance frame from App.CLI. Any exception
    /// stops the build where it happened and is swallowed, which can leave a partial header.
    /// </summary>
    private void Get_CLI()
    {
        try
        {
            slCLI.Children.Clear();
            // The trade-name colour shows the client's flags: dark green when cli_flg_pos is "S",
            // otherwise dark red when cli_flg_nc is "S", otherwise the default colour.
            if (App.CLI.cli_flg_pos == "S")
            {
                slCLI.Add(new Label() { Text = $"{App.CLI.cli_fantasia}" ?? "", FontSize = 16, FontAttributes = FontAttributes.Bold, TextColor = Color.Parse("DarkGreen"), });
            }
            else if (App.CLI.cli_flg_nc == "S")
            {
                slCLI.Add(new Label() { Text = $"{App.CLI.cli_fantasia}" ?? "", FontSize = 16, FontAttributes = FontAttributes.Bold, TextColor = Color.Parse("DarkRed"), });
            }
            else
            {
                slCLI.Add(new Label() { Text = $"{App.CLI.cli_fantasia}" ?? "", FontSize = 16, FontAttributes = FontAttributes.Bold, });
            }
            slCLI.Add(new Label() { Text = $"{App.CLI.cli_nome}", FontSize = 13, });

            // One row with three columns: enablement status, fiscal status, and the btAux toggle.
            Grid g = new Grid();
            //Definir as linhas
            g.RowDefinitions.Add(new RowDefinition());

            //Definir as colunas
            g.ColumnDefinitions.Add(new ColumnDefinition());
            g.ColumnDefinitions.Add(new ColumnDefinition());
            g.ColumnDefinitions.Add(new ColumnDefinition());
            // Only an exact "N" shows the red NOT ENABLED label. Any other value, including empty,
            // shows ENABLED.
            if (App.CLI.cli_flg_habil == "N")
            {
                Label l0 = new Label { Text = "NÃO HABILITADO", TextColor = Color.Parse("Red"), HorizontalOptions = LayoutOptions.Start, FontSize = 16 };
                g.Add(l0, 0, 0);
            }
            else
            {
                Label l0 = new Label { Text = "HABILITADO", TextColor = Color.Parse("RoyalBlue"), HorizontalOptions = LayoutOptions.Start, FontSize = 16 };
                g.Add(l0, 0, 0);
            }

            if (App.CLI.cli_flg_fis == "N")
            {
                Label l1 = new Label { Text = "FISCAL PENDENTE", TextColor = Color.Parse("Red"), HorizontalOptions = LayoutOptions.Center, FontSize = 16 };
                g.Add(l1, 1, 0);
            }
            else
            {
                Label l1 = new Label { Text = "FISCAL LIBERADO", TextColor = Color.Parse("RoyalBlue"), HorizontalOptions = LayoutOptions.Center, FontSize = 16 };
                g.Add(l1, 1, 0);
            }

            // btAux is a field, so the same button instance is placed in the new grid each time
            // the header is rebuilt.
            g.Add(btAux, 2, 0);

            slCLI.Add(g);
            //Dados Básicos
            VerticalStackLayout v1 = new VerticalStackLayout { Spacing = 5 };
            v1.Children.Add(new Label() { Text = $"RAZÃO SOCIAL" });
            v1.Children.Add(new Label() { Text = $"{App.CLI.cli_nome}" ?? "", FontAttributes = FontAttributes.Bold, });

            v1.Children.Add(new Label() { Text = $"FANTASIA" });
            v1.Children.Add(new Label() { Text = $"{App.CLI.cli_fantasia}" ?? "", FontAttributes = FontAttributes.Bold, });

            v1.Children.Add(new Label() { Text = $"EMAIL" });
            v1.Children.Add(new Label() { Text = $"{App.CLI.cli_email}" ?? "", FontAttributes = FontAttributes.Bold, });

            // The CNPJ is shown when it is present, and the CPF otherwise.
            if (!Funcoes.Vazio(App.CLI.cli_cnpj))
            {
                v1.Children.Add(new Label() { Text = $"CNPJ" });
                v1.Children.Add(new Label() { Text = $"{App.CLI.cli_cnpj}" ?? "", FontAttributes = FontAttributes.Bold, });
            }
            else
            {
                v1.Children.Add(new Label() { Text = $"CPF" });
                v1.Children.Add(new Label() { Text = $"{App.CLI.cli_cpf}" ?? "", FontAttributes = FontAttributes.Bold, });
            }

            v1.Children.Add(new Label() { Text = $"ENDEREÇO" });
            v1.Children.Add(new Label() { Text = $"{App.CLI.cli_logradouro} {App.CLI.cli_nr}", FontAttributes = FontAttributes.Bold, });

            v1.Children.Add(new Label() { Text = $"BAIRRO" });
            v1.Children.Add(new Label() { Text = $"{App.CLI.cli_bairro}" ?? "", FontAttributes = FontAttributes.Bold, });

            v1.Children.Add(new Label() { Text = $"CEP / CIDADE / UF" });
            v1.Children.Add(new Label() { Text = $"{App.CLI.cli_cep} {App.CLI.cli_cidade} {App.CLI.cli_uf}", FontAttributes = FontAttributes.Bold, });

            v1.Children.Add(new Label() { Text = $"TELEFONE-1" });
            v1.Children.Add(new Label() { Text = $"{App.CLI.cli_fone_com}" ?? "", FontAttributes = FontAttributes.Bold, });

            v1.Children.Add(new Label() { Text = $"TELEFONE-2" });
            v1.Children.Add(new Label() { Text = $"{App.CLI.cli_fone_cel}" ?? "", FontAttributes = FontAttributes.Bold, });

            v1.Children.Add(new Label() { Text = $"CONTATO" });
            v1.Children.Add(new Label() { Text = $"{App.CLI.cli_contato}" ?? "", FontAttributes = FontAttributes.Bold, });

            v1.Children.Add(new Label() { Text = $"SEGMENTO", FontSize = 13, });
            v1.Children.Add(new Label() { Text = $"{App.CLI.cli_seg_descr}" ?? "", FontAttributes = FontAttributes.Bold, });

            v1.Children.Add(new Label() { Text = $"CANAL", FontSize = 13, });
            v1.Children.Add(new Label() { Text = $"{App.CLI.cli_ratv_descr}" ?? "", FontAttributes = FontAttributes.Bold, });

            fraAux.Content = v1;

            //Dados Financeiros
            var _cred_pend = Get_CREC("P");
            var _cred_venc = Get_CREC("V");
            var _cred_cred = Get_CREC("C");
            // The custom format prints the literal "R$ " followed by the amount, with group and
            // decimal separators from the current culture. For example, 1234.5 prints "R$
            // 1.234,50" under pt-BR.
            Label l2 = new Label { Text = $"{App.CLI.cli_lim_cred:R$ ###,###,###,##0.00}", HorizontalOptions = LayoutOptions.Start, TextColor = Color.Parse("Green"), }; ;
            Label l3 = new Label { Text = $"{_cred_pend:R$ ###,###,###,##0.00}", HorizontalOptions = LayoutOptions.End, TextColor = Color.Parse("Green"), }; ;
            Label l4 = new Label { Text = $"{_cred_venc:R$ ###,###,###,##0.00}", HorizontalOptions = LayoutOptions.Start, TextColor = Color.Parse("Red"), }; ; ;
            Label l5 = new Label { Text = $"{_cred_cred:R$ ###,###,###,##0.00}", HorizontalOptions = LayoutOptions.End, TextColor = Color.Parse("RoyalBlue"), }; ; ;

            // These grids have no column definitions, so all their labels share one cell and are
            // separated only by their Start, Center and End alignment.
            Grid g0 = new Grid();
            g0.Add(new Label() { Text = $"Ult.Compra", FontSize = 13, HorizontalOptions = LayoutOptions.Start, });
            g0.Add(new Label() { Text = $"Ult.Atualização", FontSize = 13, HorizontalOptions = LayoutOptions.Center, });
            g0.Add(new Label() { Text = $"Ult.Inativação", FontSize = 13, HorizontalOptions = LayoutOptions.End, });
            Grid g1 = new Grid();
            g1.Add(new Label() { Text = $"{App.CLI.cli_dta_ult_compra}", HorizontalOptions = LayoutOptions.Start, });
            g1.Add(new Label() { Text = $"{App.CLI.cli_dta_ult_atu}", HorizontalOptions = LayoutOptions.Center, });
            g1.Add(new Label() { Text = $"{App.CLI.cli_dta_inat}", HorizontalOptions = LayoutOptions.End, });
            Grid g2 = new Grid();
            g2.Add(new Label() { Text = $"Limite de Crédito", FontSize = 13, HorizontalOptions = LayoutOptions.Start, });
            g2.Add(new Label() { Text = $"Títulos Pendentes", FontSize = 13, HorizontalOptions = LayoutOptions.End, });
            Grid g3 = new Grid();
            g3.Add(l2);
            g3.Add(l3);
            Grid g5 = new Grid();
            g5.Add(new Label() { Text = $"Títulos Vencidos", FontSize = 13, HorizontalOptions = LayoutOptions.Start, });
            g5.Add(new Label() { Text = $"Títulos de Crédito", FontSize = 13, HorizontalOptions = LayoutOptions.End, });
            Grid g6 = new Grid();
            g6.Add(l4);
            g6.Add(l5);

            VerticalStackLayout v2 = new VerticalStackLayout { HorizontalOptions = LayoutOptions.Fill, };
            v2.Children.Add(g0);
            v2.Children.Add(g1);
            v2.Children.Add(g2);
            v2.Children.Add(g3);
            v2.Children.Add(g5);
            v2.Children.Add(g6);

            fraFin.Content = v2;
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Reads a medium-accuracy position with a 5-second timeout, stores latitude and longitude on
    /// App.CLI, saves them locally and then sends them. Any exception, including one raised while
    /// sending, shows the GPS-not-enabled message. The return value is false on every path.
    /// </summary>
    public async Task<bool> GravarPosicaoGPS()
    {
        bool _ret = false;
        try
        {
            var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(5));
            Location? location = await Geolocation.GetLocationAsync(request);
            if (location != null)
            {
                var l1 = location.Latitude;
                var l2 = location.Longitude;

                // The coordinates are written to the object taken from App.CLI before the update
                // and the send.
                var entity = App.CLI;
                entity.cli_lat = l1;
                entity.cli_lng = l2;
                DB.Update(ref entity);

                //Envia GPS do cliente
                StatusService ret = new StatusService();
                // The popup stays up while Enviar_PosicaoGPS is awaited and is hidden only after
                // it finishes.
                Funcoes.ShowPopup("Enviando GPS... ", "", true, true);
                await Funcoes.Enviar_PosicaoGPS(entity);
                Funcoes.HidePopup();
            }
            else
            {
                await Funcoes.Mensagem("POSIÇÃO GPS NÃO COLETADA !!!", "ATENÇÃO");
            }
        }
        catch (Exception e)
        {
            await Funcoes.Mensagem("GPS NÃO HABILITADO !!!", "ATENÇÃO");
        }
        return _ret;
    }

    /// <summary>
    /// True when the local Pedido table has at least one order for the client's company and id with
    /// today's issue date. The date is compared as an exact "dd/MM/yyyy" string, so a date stored
    /// in another format never matches. Errors are rethrown to the caller.
    /// </summary>
    public bool CLIENTE_TEM_PEDIDO()
    {
        bool lRet = false;

        try
        {
            using (var db = new SQLiteConnection(App.DatabaseLocation))
            {
                var rows = db.Table<Pedido>().ToList();
                var rsPedf = rows.Where(c => c.pedf_emp_id == App.CLI.cli_emp_id && c.pedf_cli_id == App.CLI.cli_id
                && c.pedf_dta_emis == DateTime.Now.ToString("dd/MM/yyyy")).ToList();
                lRet = (rsPedf.Count > 0);
            }
        }
        catch (Exception e)
        {
            throw;
        }

        return lRet;
    }

    /// <summary>
    /// Fills the survey picker with a blank first entry followed by each group, in grp_ordem order,
    /// that has at least one Pesq row. The survey button is shown only if such a group exists.
    /// Errors appear in a popup.
    /// </summary>
    public void Get_GRP_PESQ()
    {
        try
        {
            using (var db = new SQLiteConnection(App.DatabaseLocation))
            {
                var rows = db.Table<GrpPesq>().ToList();
                rows = rows.OrderBy(o => o.grp_ordem).ToList();

                var gr_pesq = db.Table<Pesq>().ToList();

                btPESQ.IsVisible = false;
                dpGRP.Items.Clear();
                dpGRP.Items.Add("");
                foreach (GrpPesq item in rows)
                {
                    //Procurar algum registro disponível de Pesquisa para esse grupo. Caso encontre, então mostra o botão
                    int _cnt = gr_pesq.Where(f => f.pesq_grp_id == item.grp_id).ToList().Count;
                    if (_cnt > 0)
                    {
                        // The id is padded to two digits so the picker handler can read it back
                        // from the first two characters.
                        dpGRP.Items.Add(item.grp_id.ToString("00") + " " + item.grp_descr);
                        btPESQ.IsVisible = true;
                    }
                }
                db.Close();
                dpGRP.IsVisible = true;
            }
        }
        catch (Exception e)
        {
            Funcoes.ShowPopup("ATENÇÃO" + '\n' + $"{e.Message}", "", true, true);
        }
    }

    /// <summary>
    /// When cli_flg_cad is "S", asks for confirmation, opens the contact review if confirmed, and
    /// returns either way. Otherwise it builds a new ClienteVis with id 0, situation 2 and an
    /// 8-character token, copies the registration and visit fields from App.CLI, and opens
    /// EditarClienteVis. Errors are swallowed.
    /// </summary>
    public async Task ALTERAR_CLIENTE()
    {
        try
        {
            if (App.CLI.cli_flg_cad == "S")
            {
                bool _confirma = await Funcoes.Sn("ATUALIZAR CADASTRO", "CLIENTE NECESSITA DE ATUALIZAÇÃO CADASTRAL." + '\n' + "Confirma ?");
                if (_confirma)
                {
                    var pag = new ConsContato(App.CLI);
                    await Funcoes.NavigateTo(pag);
                }
                return;
            }

            App.CLIV = new ClienteVis();
            // _id stays 0, so EditarClienteVis.SALVAR inserts the new local row.
            App.CLIV.cli_emp_id = App.CLI.cli_emp_id;
            App.CLIV.cli_id = 0;
            // The copy is marked with situation 2 rather than the client's current situation.
            App.CLIV.cli_situacao = 2;
            // Gives the copy its own 8-character token, separate from the client's identifiers.
            App.CLIV.cli_guid = Funcoes.GerarToken(8);

            App.CLIV.cli_nome = App.CLI.cli_nome;
            App.CLIV.cli_fantasia = App.CLI.cli_fantasia;
            App.CLIV.cli_tipo = App.CLI.cli_tipo;
            App.CLIV.cli_cpf = App.CLI.cli_cpf;
            App.CLIV.cli_cnpj = App.CLI.cli_cnpj;
            App.CLIV.cli_ie = App.CLI.cli_ie;
            App.CLIV.cli_email = App.CLI.cli_email;
            App.CLIV.cli_fone_com = App.CLI.cli_fone_com;
            App.CLIV.cli_fone_cel = App.CLI.cli_fone_cel;
            App.CLIV.cli_cep = App.CLI.cli_cep;
            App.CLIV.cli_logradouro = App.CLI.cli_logradouro;
            App.CLIV.cli_compl = App.CLI.cli_compl;
            App.CLIV.cli_bairro = App.CLI.cli_bairro;
            App.CLIV.cli_cidade = App.CLI.cli_cidade;
            App.CLIV.cli_uf = App.CLI.cli_uf;
            App.CLIV.cli_vend_id = App.CLI.cli_vend_id;
            App.CLIV.cli_rot_id = App.CLI.cli_rot_id;
            App.CLIV.cli_seg_id = App.CLI.cli_seg_id;
            App.CLIV.cli_ratv_id = App.CLI.cli_ratv_id;
            App.CLIV.cli_freq_vis = App.CLI.cli_freq_vis;
            App.CLIV.cli_dia_vis = App.CLI.cli_dia_vis;
            App.CLIV.cli_sem_vis = App.CLI.cli_sem_vis;
            App.CLIV.cli_seq_vis = App.CLI.cli_seq_vis;
            App.CLIV.cli_contato = App.CLI.cli_contato;

            var pag1 = new EditarClienteVis("CLI");
            await Funcoes.NavigateTo(pag1);

        }
        catch (Exception e)
        {
        }
    }
}
