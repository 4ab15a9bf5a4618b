using System;
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.Maui.Controls;
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using Microsoft.Maui.Layouts;


#pragma warning disable CS8600, CS8602, CS8604, CS8618, CS4014, CS0612, CS8625

namespace ZenroRix
{
    public partial class ConsPedido : ContentPage
    {
        /// <summary>
        /// The three situation filter buttons. The constructor assigns new instances to these
        /// fields before wiring Clicked and adding them to the layout, so the handlers and the grid
        /// use those later instances.
        /// </summary>
        Button btAll = new Button { Text = "Todos", Margin = new Thickness(5, 5) };
        Button btPend = new Button { Text = "Pendentes", Margin = new Thickness(5, 5) };
        Button btEnv = new Button { Text = "Enviados", Margin = new Thickness(5,5) };

        Button btNextPage = new Button{ImageSource = "next.png", Margin = new Thickness(5), BorderColor = Color.Parse("Transparent")};
        Button btPrevPage = new Button { ImageSource = "back.png", Margin = new Thickness(5), BorderColor= Color.Parse("Transparent"), Text = "" };

        /// <summary>
        /// Client search box in the filter panel; its TextChanged is routed to EdFIND_TextChanged.
        /// </summary>
        SearchBar edFIND = new SearchBar{Text="", Placeholder = "Pesquisar Cliente"};
        Grid grdData;
        /// <summary>
        /// Both dates default to today. The constructor may move the start date back to the first
        /// day of the month, depending on the pedf_dta_fil preference.
        /// </summary>
        DatePicker edDTA_INI = new DatePicker { Date = DateTime.Now, Format = "dd/MM/yyyy" };
        DatePicker edDTA_FIM = new DatePicker { Date = DateTime.Now, Format = "dd/MM/yyyy", HorizontalOptions = LayoutOptions.End };

        /// <summary>
        /// Root scroll container that becomes the page Content; it holds the whole stack of panels
        /// and the list.
        /// </summary>
        ScrollView svPagina = new ScrollView{Margin = new Thickness(10), VerticalScrollBarVisibility = ScrollBarVisibility.Never};
        VerticalStackLayout vsPEDF = new VerticalStackLayout();
        /// <summary>
        /// The order list, created in the constructor with a code-built item template.
        /// </summary>
        CollectionView lstPEDF;
        /// <summary>
        /// Labels placed side by side in the totals grid, the quantity label on the left and the
        /// total on the right; both start with empty text.
        /// </summary>
        Label lbQT;
        Label lbTT;

        /// <summary>
        /// Filter frame holding the seller picker, client search and period; it starts hidden and
        /// btFILTER toggles it.
        /// </summary>
        Frame fraFIL = new Frame();
        VerticalStackLayout pnFIL = new VerticalStackLayout();
        /// <summary>
        /// Seller picker, hidden here. Its selection reruns CONSULTAR only once lInit is true.
        /// </summary>
        Picker dpEC;

        /// <summary>
        /// Both grids are replaced by new instances in the constructor. pnSIT holds the three
        /// situation buttons, and pnStatus holds the detailed status buttons that are shown only
        /// for "Enviados".
        /// </summary>
        Grid pnSIT = new Grid();
        Grid pnStatus = new Grid();

        /// <summary>
        /// Panel with a warning image, message and an "Incluir Pedido" button, placed between the
        /// filters and the totals.
        /// </summary>
        Frame fraNOT_FOUND = new Frame();
        VerticalStackLayout pnNOT_FOUND = new VerticalStackLayout();

        /// <summary>
        /// Preference codes. Only their first two characters are compared, so stored values must
        /// have at least two characters or Substring(0,2) throws.
        /// </summary>
        string sREGRA_PREF_VIEW;
        string sREGRA_PREF_DTA_FIL;
        string sREGRA_PEDF_VIEW_CANC;
        string sREGRA_SITUACAO = "F";

        /// <summary>
        /// Toolbar actions, created and added in the constructor in this order: new, filter, sync,
        /// status refresh, more options.
        /// </summary>
        ToolbarItem btNEW;
        ToolbarItem btFILTER;
        ToolbarItem btSYNC;
        ToolbarItem btSTATUS;
        ToolbarItem btMORE;

        /// <summary>
        /// Hidden options picker opened by btMORE; choosing an entry builds one of the two RDV
        /// reports.
        /// </summary>
        Picker dpMore;

        DataService _db = new DataService();
        List<Pedido> _pedf = new List<Pedido>();
        /// <summary>
        /// Guard raised at the end of the constructor so the dpEC handler skips CONSULTAR during
        /// construction.
        /// </summary>
        Boolean lInit = false;
        /// <summary>
        /// Connectivity captured once, when the page is created; it decides whether the sync and
        /// status toolbar items are enabled.
        /// </summary>
        Boolean isConnected = false;
        Boolean _load = false;

        public ConsPedido()
        {
            Title = "Pedidos";
            try
            {

                // Read only here, so the sync buttons keep this enabled state for the life of the
                // page.
                isConnected = ZenroRix.Aplicacao.Funcoes.IsConnected();

                // Defaults apply when a key was never saved: "01" shows the client name, "01"
                // keeps today as the start date, and "02" is the default for pedf_view_canc.
                sREGRA_PREF_VIEW = Preferences.Get("cli_nome", "01");
                sREGRA_PREF_DTA_FIL = Preferences.Get("pedf_dta_fil", "01");
                sREGRA_PEDF_VIEW_CANC = Preferences.Get("pedf_view_canc", "02");

                DateTime dtfil = DateTime.Now;
                // Code "02" moves the start date to the first day of the current month. For
                // example, on day 17 it computes (17-1)*-1 = -16 and AddDays(-16) lands on day 1.
                // Any other code leaves the start date at today.
                if(sREGRA_PREF_DTA_FIL.Substring(0,2)== "02")
                {
                    dtfil =dtfil.AddDays((dtfil.Day-1)* -1);
                }

                edDTA_INI.Date = dtfil;

                App.ProdutoApp = null;

                btNEW = new ToolbarItem { Text = "NOVO", IconImageSource = "add.png" };
                ToolbarItems.Add(btNEW);
                // New order action; NEW_PEDF is awaited inside the async handler.
                btNEW.Clicked += async (s, e) => { await NEW_PEDF(); };

                btFILTER = new ToolbarItem { Text = "", IconImageSource = "filter.png" };
                // Shows or hides the filter frame without running a query; filter values take
                // effect through their own change handlers.
                btFILTER.Clicked += (sender, e) =>
                {

                    fraFIL.IsVisible = !fraFIL.IsVisible;

                };
                ToolbarItems.Add(btFILTER);


                btSYNC = new ToolbarItem { Text = "", IconImageSource = "download.png" };
                // When there was no connection at construction, both download actions stay
                // disabled.
                btSYNC.IsEnabled = isConnected;
                btSYNC.Clicked += async (sender, e) =>
                {
                    await CARGA_PEDF();
                };
                ToolbarItems.Add(btSYNC);

                btSTATUS = new ToolbarItem { Text = "", IconImageSource = "download_refresh.png" };
                btSTATUS.IsEnabled = isConnected;
                btSTATUS.Clicked += async (sender, e) =>
                {
                    // The status refresh passes true to CARGA_PEDF_STATUS, while the sync action
                    // calls CARGA_PEDF with no arguments.
                    await CARGA_PEDF_STATUS(true);
                };
                ToolbarItems.Add(btSTATUS);

                btMORE = new ToolbarItem { Text = "", IconImageSource = "more_v.png" };
                // Resetting SelectedIndex to -1 before showing the picker lets the same option be
                // picked twice in a row and still raise SelectedIndexChanged. The reset can itself
                // fire the handler, which only hides the picker because -1 matches neither branch,
                // and the picker is then made visible again. dpMore is created further down, but
                // this lambda reads the field at click time, by which point it has been assigned.
                btMORE.Clicked += (sender, e) =>
                {
                    dpMore.SelectedIndex = -1;
                    dpMore.IsVisible = true;
                    dpMore.Focus();
                };
                ToolbarItems.Add(btMORE);

                dpMore = new Picker { Title = "Opções", IsVisible = false };
                dpMore.Items.Add("01.RDV-Diário de Vendas Sintético");
                dpMore.Items.Add("02.RDV-Diário de Vendas Analítico");
                // The picker hides itself on any change. Index 0 calls MONTAR_RDV(true) for the
                // synthetic report, index 1 calls MONTAR_RDV(false) for the analytic one, and -1
                // does nothing else.
                dpMore.SelectedIndexChanged += (sender, e) =>
                {
                    (sender as Picker).IsVisible = false;
                    if ((sender as Picker).SelectedIndex == 0)
                    {
                        MONTAR_RDV(true);
                    }
                    if ((sender as Picker).SelectedIndex == 1)
                    {
                        MONTAR_RDV(false);
                    }
                };

                dpEC = new Picker { Title = "VENDEDOR", IsVisible = false };
                dpEC.SelectedIndexChanged += (sender, e) =>
                {
                    // Changes raised before lInit is set, for example while the picker is being
                    // filled, do not trigger a query.
                    if(lInit)
                    {
                        CONSULTAR();
                    }

                };

                // Search text and both date pickers have their own handlers; the dates use
                // DateSelected, which is raised only when the chosen date changes.
                edFIND.TextChanged += EdFIND_TextChanged;
                edDTA_INI.DateSelected += EdDTA_INI_DateSelected;
                edDTA_FIM.DateSelected += EdDTA_FIM_DateSelected;

                grdData = new Grid { Padding = new Thickness(0) };
                grdData.RowDefinitions.Add(new RowDefinition());
                grdData.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                grdData.Add(edDTA_INI, 0, 0);
                grdData.Add(edDTA_FIM, 1, 0);

                
                // Filter panel order, top to bottom: seller picker, client label and search,
                // period label and the two date pickers.
                pnFIL.Add(dpEC);
                pnFIL.Add(new Label { Text = "CLIENTE" });
                pnFIL.Add(edFIND);
                pnFIL.Add(new Label { Text = "PERÍODO" });
                pnFIL.Add(grdData);
                fraFIL.Content = pnFIL;
                fraFIL.IsVisible = false;

                // Gives the empty-result panel the same new-order action as the toolbar NOVO item.
                Button btNewPEDF = new Button { ImageSource = "add.png", Text = "Incluir Pedido" };
                btNewPEDF.Clicked += async (s, e) => { 
                    await NEW_PEDF(); 
                };

                // Three stacked rows in one column: the warning icon, the "REGISTROS NÃO
                // LOCALIZADOS" message and the new-order button.
                Grid grdNOT_FOUND = new Grid { Padding = new Thickness(20, 50) };
                grdNOT_FOUND.RowDefinitions.Add(new RowDefinition());
                grdNOT_FOUND.RowDefinitions.Add(new RowDefinition());
                grdNOT_FOUND.RowDefinitions.Add(new RowDefinition());
                grdNOT_FOUND.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grdNOT_FOUND.Add(new Image { Source = "aviso.png", HeightRequest = 32, WidthRequest = 32, HorizontalOptions = LayoutOptions.Center }, 0, 0);
                grdNOT_FOUND.Add(new Label { Text = "REGISTROS NÃO LOCALIZADOS", Padding = new Thickness(20, 20), HorizontalTextAlignment = TextAlignment.Center }, 0, 1);
                grdNOT_FOUND.Add(btNewPEDF, 0, 2);
                pnNOT_FOUND.Add(grdNOT_FOUND);
                fraNOT_FOUND.Content = pnNOT_FOUND;


                // These new instances replace the field initializers; only these carry the Clicked
                // handlers and are placed in pnSIT.
                btAll = new Button { Text = "Todos", Margin = new Thickness(5, 5) };
                btPend = new Button { Text = "Pendentes", Margin = new Thickness(5, 5) };
                btEnv = new Button { Text = "Enviados", Margin = new Thickness(5, 5) };

                btAll.Clicked += (sender, e) => {
                    ResetButtonFilter();
                    btAll.FontAttributes = FontAttributes.Bold;
                    btAll.FontSize = 16;
                    _situacao_fil = 0;
                    _situacao_int = 0;

                    pnStatus.IsVisible = false;

                    CONSULTAR();
                };
                btPend.Clicked += (sender, e) => {
                    ResetButtonFilter();
                    btPend.FontAttributes = FontAttributes.Bold;
                    btPend.FontSize = 16;
                    _situacao_fil = 1;
                    _situacao_int = 0;

                    pnStatus.IsVisible = false;

                    CONSULTAR();
                };
                btEnv.Clicked += (sender, e) => {
                    ResetButtonFilter();
                    btEnv.FontAttributes = FontAttributes.Bold;
                    btEnv.FontSize = 16;
                    _situacao_fil = 2;
                    _situacao_int = 0;

                    // Only "Enviados" shows the detailed status grid, because those statuses
                    // refine orders that were already sent.
                    pnStatus.IsVisible = true;

                    CONSULTAR();
                };

                // Each status button sets _situacao_int to its code (1, 2, 4, 5, 6, 7, 8, 9, 10;
                // no button sets 3) and requeries. It keeps the current _situacao_fil and does not
                // change the button styling.
                Button btS1 = new Button { ImageSource = "status_1.png", Margin = new Thickness(5, 5), Text = "Orçamento" , ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left,0) };
                btS1.Clicked += (sender, e) => {
                    _situacao_int = 1;
                    CONSULTAR();
                };

                Button btS2 = new Button { ImageSource = "status_2.png", Margin = new Thickness(5, 5), Text = "Em Aprovação", ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0) };
                btS2.Clicked += (sender, e) => {
                    _situacao_int = 2;
                    CONSULTAR();
                };

                Button btS4 = new Button { ImageSource = "status_4.png", Margin = new Thickness(5, 5), Text = "Erro Integração", ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0) };
                btS4.Clicked += (sender, e) => {
                    _situacao_int = 4;
                    CONSULTAR();
                };

                Button btS5 = new Button { ImageSource = "status_5.png", Margin = new Thickness(5, 5), Text = "Integrado OK", ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0) };
                btS5.Clicked += (sender, e) => {
                    _situacao_int = 5;
                    CONSULTAR();
                };

                Button btS6 = new Button { ImageSource = "status_6.png", Margin = new Thickness(5, 5), Text = "Cancelado", ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0) };
                btS6.Clicked += (sender, e) => {
                    _situacao_int = 6;
                    CONSULTAR();
                };

                Button btS7 = new Button { ImageSource = "status_7.png", Margin = new Thickness(5, 5), Text = "Separação", ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0) };
                btS7.Clicked += (sender, e) => {
                    _situacao_int = 7;
                    CONSULTAR();
                };

                Button btS8 = new Button { ImageSource = "status_8.png", Margin = new Thickness(5, 5), Text = "CheckOut", ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0) };
                btS8.Clicked += (sender, e) => {
                    _situacao_int = 8;
                    CONSULTAR();
                };

                Button btS9 = new Button { ImageSource = "status_9.png", Margin = new Thickness(5, 5), Text = "Expedição", ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0) };
                btS9.Clicked += (sender, e) => {
                    _situacao_int = 9;
                    CONSULTAR();
                };

                Button btS10 = new Button { ImageSource = "status_10.png", Margin = new Thickness(5, 5), Text = "Entregue", ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0) };
                btS10.Clicked += (sender, e) => {
                    _situacao_int = 10;
                    CONSULTAR();
                };


                VerticalStackLayout vsStatus = new VerticalStackLayout();

                pnSIT = new Grid();
                pnSIT.RowDefinitions.Add(new RowDefinition());
                pnSIT.ColumnDefinitions.Add(new ColumnDefinition());
                pnSIT.ColumnDefinitions.Add(new ColumnDefinition());
                pnSIT.ColumnDefinitions.Add(new ColumnDefinition());

                pnSIT.Add(btAll, 0, 0);
                pnSIT.Add(btPend, 1, 0);
                pnSIT.Add(btEnv, 2, 0);

                // pnStatus is a 3x3 grid filled row by row with the nine status buttons; it starts
                // hidden until "Enviados" is chosen.
                pnStatus = new Grid { IsVisible = false };
                pnStatus.RowDefinitions.Add(new RowDefinition());
                pnStatus.RowDefinitions.Add(new RowDefinition());
                pnStatus.RowDefinitions.Add(new RowDefinition());
                pnStatus.ColumnDefinitions.Add(new ColumnDefinition());
                pnStatus.ColumnDefinitions.Add(new ColumnDefinition());
                pnStatus.ColumnDefinitions.Add(new ColumnDefinition());
                pnStatus.Add(btS1, 0, 0);
                pnStatus.Add(btS2, 1, 0);
                pnStatus.Add(btS4, 2, 0);
                pnStatus.Add(btS5, 0, 1);
                pnStatus.Add(btS6, 1, 1);
                pnStatus.Add(btS7, 2, 1);
                pnStatus.Add(btS8, 0, 2);
                pnStatus.Add(btS9, 1, 2);
                pnStatus.Add(btS10, 2, 2);

                vsStatus.Add(pnSIT);
                vsStatus.Add(pnStatus);

                lbQT = new Label { Text = "", Padding = new Thickness(5, 5), FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Start };
                lbTT = new Label { Text = "", Padding = new Thickness(5, 5), FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End };

                // Two-row, two-column grid. Only the first row is used, with the quantity on the
                // left and the total on the right.
                Grid grdTOTAL = new Grid();
                grdTOTAL.RowDefinitions.Add(new RowDefinition());
                grdTOTAL.RowDefinitions.Add(new RowDefinition());
                grdTOTAL.ColumnDefinitions.Add(new ColumnDefinition());
                grdTOTAL.ColumnDefinitions.Add(new ColumnDefinition());
                grdTOTAL.Add(lbQT, 0, 0);
                grdTOTAL.Add(lbTT, 1, 0);


                lstPEDF = new CollectionView();
                lstPEDF.RemainingItemsThreshold = 0;

                
                // The factory runs once per created item view. It reads sREGRA_PREF_VIEW each
                // time, and every binding path is a property name on the bound order item.
                lstPEDF.ItemTemplate = new DataTemplate(() =>
                {

                    VerticalStackLayout vsPEDF = new VerticalStackLayout { HorizontalOptions = LayoutOptions.Fill, Padding = new Thickness(5), Spacing = 5 };

                    // The order id is stored in AutomationId so the tap handler can recover it
                    // from the tapped layout. Get_Int converts that string back to an int before
                    // MENU_PEDIDO opens the order menu.
                    vsPEDF.SetBinding(Element.AutomationIdProperty, "pedf_id");

                    TapGestureRecognizer tapPEDF = new TapGestureRecognizer();
                    tapPEDF.Tapped += async (s, e) =>
                    {
                        int idPEDF = ZenroRix.Aplicacao.Funcoes.Get_Int((s as VerticalStackLayout).AutomationId);
                        await MENU_PEDIDO(idPEDF);
                    };
                    vsPEDF.GestureRecognizers.Add(tapPEDF);

                    Image imSit = new Image { Source = "" };
                    imSit.SetBinding(Image.SourceProperty, "img_int");

                    Label lbNome = new Label { FontAttributes = FontAttributes.Bold };

                    // Name shown by preference code: "01" binds pedf_cli_nome, "02" pedf_cli_fant,
                    // and both "03" and "04" bind cli_detalhe. Any other code leaves the name
                    // label unbound and empty.
                    if(sREGRA_PREF_VIEW.Substring(0,2) == "01") {
                        lbNome.SetBinding(Label.TextProperty, "pedf_cli_nome");
                    }

                    if (sREGRA_PREF_VIEW.Substring(0, 2) == "02")
                    {
                        lbNome.SetBinding(Label.TextProperty, "pedf_cli_fant");
                    }

                    if (sREGRA_PREF_VIEW.Substring(0, 2) == "03")
                    {
                        lbNome.SetBinding(Label.TextProperty, "cli_detalhe");
                    }

                    if (sREGRA_PREF_VIEW.Substring(0, 2) == "04")
                    {
                        lbNome.SetBinding(Label.TextProperty, "cli_detalhe");
                    }

                    // The name's color comes from the item's flag_cor_sit property, separate from
                    // the situation text color below.
                    lbNome.SetBinding(Label.TextColorProperty, "flag_cor_sit");

                    Grid grdTIT = new Grid
                    {
                        Margin = new Thickness(0),
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };
                    grdTIT.RowDefinitions.Add(new RowDefinition());
                    grdTIT.ColumnDefinitions.Add(new ColumnDefinition());
                    // A fixed 16-unit column on the right holds the situation icon bound to
                    // img_int, and the name takes the remaining width.
                    grdTIT.ColumnDefinitions.Add(new ColumnDefinition { Width = 16 });
                    grdTIT.Add(lbNome, 0, 0);
                    grdTIT.Add(imSit, 1, 0);

                    Label lbfat = new Label();
                    // Zero-padded ids: pedf_id 42 shows "Orçamento 000042", and pedf_id_int 1234
                    // shows "Pedido 001234" in the middle column.
                    lbfat.SetBinding(Label.TextProperty, "pedf_id", stringFormat: "Orçamento {0:000000}");

                    Label lbPedido = new Label { HorizontalOptions = LayoutOptions.Fill, HorizontalTextAlignment = TextAlignment.Center };
                    lbPedido.SetBinding(Label.TextProperty, "pedf_id_int", stringFormat: "Pedido {0:000000}");

                    Label lbData = new Label { HorizontalOptions = LayoutOptions.Fill, HorizontalTextAlignment = TextAlignment.End };
                    lbData.SetBinding(Label.TextProperty, "pedf_dta_emis", stringFormat: "Data {0:dd/MM/yyyy}");

                    Grid grdID = new Grid
                    {
                        Margin = new Thickness(0),
                        HorizontalOptions = LayoutOptions.Fill,
                    };

                    grdID.RowDefinitions.Add(new RowDefinition());
                    grdID.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grdID.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grdID.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grdID.Add(lbfat, 0, 0);
                    grdID.Add(lbPedido, 1, 0);
                    grdID.Add(lbData, 2, 0);

                    Label lbFilial = new Label();

                    lbFilial.SetBinding(Label.TextProperty, "pedf_opft_descr", stringFormat: "Operação {0}");

                    Label lbFatur = new Label { HorizontalTextAlignment = TextAlignment.End };
                    lbFatur.SetBinding(Label.TextProperty, "pedf_fpg_descr", stringFormat: "Forma {0}");

                    Grid grdFILFAT = new Grid
                    {
                        Margin = new Thickness(0),
                        HorizontalOptions = LayoutOptions.Fill,
                    };
                    grdFILFAT.RowDefinitions.Add(new RowDefinition());
                    grdFILFAT.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grdFILFAT.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grdFILFAT.Add(lbFilial, 0, 0);
                    grdFILFAT.Add(lbFatur, 1, 0);

                    Label lbCondPgto = new Label();

                    lbCondPgto.SetBinding(Label.TextProperty, "pedf_cvto_descr", stringFormat: "Condição {0}");

                    Label lbValTot = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End };
                    // The custom format has no leading zero digit, so 1234.5 shows "Valor R$
                    // 1,234.50" (separators follow the current culture) and 0.5 shows "Valor R$
                    // .50".
                    lbValTot.SetBinding(Label.TextProperty, "pedf_vlr_tot", stringFormat: "Valor R$ {0:###,###,###.00}");

                    Grid grdCondPgto = new Grid
                    {
                        Margin = new Thickness(0),
                        HorizontalOptions = LayoutOptions.Fill,
                    };
                    grdCondPgto.RowDefinitions.Add(new RowDefinition());
                    grdCondPgto.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grdCondPgto.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grdCondPgto.Add(lbCondPgto, 0, 0);
                    grdCondPgto.Add(lbValTot, 1, 0);

                    // Situation text and color both come from the item, through situacao_descr and
                    // situacao_cor.
                    Label lbsit = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Start };
                    lbsit.SetBinding(Label.TextProperty, "situacao_descr");
                    lbsit.SetBinding(Label.TextColorProperty, "situacao_cor");

                    Label lbFrete = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End };
                    lbFrete.SetBinding(Label.TextProperty, "frete_descr");

                    Grid grdSit = new Grid
                    {
                        AutomationId = "grdSit",
                        Padding = new Thickness(0),
                        Margin = new Thickness(0),
                        HorizontalOptions = LayoutOptions.Fill,
                    };
                    grdSit.RowDefinitions.Add(new RowDefinition());
                    grdSit.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grdSit.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grdSit.Add(lbsit, 0, 0);
                    grdSit.Add(lbFrete, 1, 0);

                    Label lbTransp = new Label { Margin = new Thickness(0), Padding = new Thickness(0), HorizontalTextAlignment = TextAlignment.Start };
                    lbTransp.SetBinding(Label.TextProperty, "pedf_tra_descr", stringFormat: "Transp {0}");

                    Label lbPeso = new Label { Margin = new Thickness(0), Padding = new Thickness(0), HorizontalTextAlignment = TextAlignment.End };
                    // Weight shows three decimals with rounding, for example 12.3456 becomes "Peso
                    // 12.346 Kg".
                    lbPeso.SetBinding(Label.TextProperty, "pedf_peso_tot", stringFormat: "Peso {0:###,###,###.000} Kg");

                    Grid grdTransp = new Grid
                    {
                        AutomationId = "grdTransp",
                        Padding = new Thickness(0),
                        Margin = new Thickness(0),
                        HorizontalOptions = LayoutOptions.Fill,
                    };
                    grdTransp.RowDefinitions.Add(new RowDefinition());
                    grdTransp.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grdTransp.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grdTransp.Add(lbTransp, 0, 0);
                    grdTransp.Add(lbPeso, 1, 0);

                    // A 2-unit BoxView acts as a separator at the top of each card. Below it come
                    // title, ids, operation/form, condition/value, carrier/weight and
                    // situation/freight.
                    vsPEDF.Add(new BoxView { HeightRequest = 2 });
                    vsPEDF.Add(grdTIT);
                    vsPEDF.Add(grdID);
                    vsPEDF.Add(grdFILFAT);
                    vsPEDF.Add(grdCondPgto);
                    vsPEDF.Add(grdTransp);
                    vsPEDF.Add(grdSit);

                    return vsPEDF;
                });

                // Page order, top to bottom: filter frame, situation and status buttons, not-found
                // panel, options picker, totals, then the list.
                VerticalStackLayout vsPAGE = new VerticalStackLayout
                {
                    VerticalOptions = LayoutOptions.Fill,
                    Children =
                    {
                        fraFIL,
                        vsStatus,
                        fraNOT_FOUND,
                        dpMore,
                        grdTOTAL,
                        new Grid
                        {
                            HeightRequest = ZenroRix.Aplicacao.Funcoes.ResizeWindow(560),
                            Children= { lstPEDF }
                        }
                    }
                };

                svPagina.Content = vsPAGE;
                Content = svPagina;

                ResetButtonFilter();
                btAll.FontAttributes = FontAttributes.Bold;
                btAll.FontSize = 16;
                _situacao_fil = 0;
                _situacao_int = 0;

                pnStatus.IsVisible = false;

                // Raised only after every control exists, so the dpEC handler can query safely.
                // The following CONSULTAR produces the initial list.
                lInit = true;

                CONSULTAR();



            }
            catch (Exception ex)
            {
                // Any exception during construction is only shown as a message. The page then
                // keeps whatever had been built up to the failing step.
                ZenroRix.Aplicacao.Funcoes.Aviso(ex.Message);
            }

        }
    }
}
