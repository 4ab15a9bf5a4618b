/*
 * Builds the whole order-editing screen inside the EditarPedido constructor: it creates the
 * controls, wires their event handlers, arranges them into the tabs of the TabbedPage, and then
 * loads the order. The handlers share state held on the page and on App: App.PEDF (the order),
 * App.CLI (the client), App.ProdutoApp (the product being edited), the lEdicaoItem and
 * lInjecaoItem flags, and objHASH_ALT, which collects the current header choices. Order matters
 * throughout. Every handler is attached before Get_REGRAS, and the sREGRA_* flags that Get_REGRAS
 * reads shape the item templates and decide whether the Impostos tab exists. MONTAR_CUSTOM_FIELDS,
 * Get_COMBOS and Get_PEDF run last, so any values they set on the controls fire the handlers that
 * are already attached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

using SQLite;
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using ZalveLio;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Microsoft.Maui.ApplicationModel;
using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json;
using MailKit.Security;
using Microsoft.Maui.Graphics;
using System.Threading.Channels;
using Microsoft.Maui.Controls.Internals;
using static System.Net.WebRequestMethods;
using Microsoft.Maui.Storage;
using System.Web;
using System.Collections.Immutable;
using Microsoft.Maui.Devices;

namespace ZenroRix
{
    public partial class EditarPedido : TabbedPage
    {
        public EditarPedido(List<PedidoItem> oRef, bool lPedfEspecial, bool lAlterarCorte = true)
        {
            // The data service and all controls are created before the try block, so every handler
            // wired inside it can refer to any of them without checking whether they exist yet.
            _db = new DataService();

            // Each scroll view later holds the content of one tab: header, details, product
            // search, basket, totals and taxes. The content is assigned only after all the layouts
            // are built.
            scCapa = new ScrollView();
            scDet = new ScrollView();
            scItem = new ScrollView() { Margin = 0 };
            scCesta = new ScrollView();
            scFecha = new ScrollView();
            scImposto = new ScrollView();

            pedf_cli_nome = new Label() { Text = "", FontAttributes = FontAttributes.Bold, Padding = new Thickness(0, 5) };

            pedf_id = new Label() { Text = "", FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End };
            // These pickers are created empty. Inside this constructor, only the freight-type,
            // payment-form, due-condition and motive pickers get an ItemsSource. The rest are not
            // filled by anything shown here.
            pedf_fil_id = new Picker() { IsVisible = true, IsEnabled = true, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Start };
            pedf_vend_id = new Picker() { IsVisible = true, IsEnabled = true, FontAttributes = FontAttributes.Bold };

            pedf_opft_id = new Picker() { IsVisible = true, IsEnabled = true, FontAttributes = FontAttributes.Bold };
            pedf_nr_ctrl_vda = new Picker() { IsVisible = true, IsEnabled = true, FontAttributes = FontAttributes.Bold };
            pedf_tprc_id = new Picker() { IsVisible = true, IsEnabled = true, FontAttributes = FontAttributes.Bold };
            pedf_cidade = new Picker() { IsVisible = true, IsEnabled = true, FontAttributes = FontAttributes.Bold };

            // The refresh button shows only an icon and sits in a 40-unit column beside the
            // price-table picker. Its click recalculates the order, but only when PEDF_TEM_ALT()
            // reports a change.
            btRefresh = new Button() { Text = "", ImageSource = "refresh.png", HorizontalOptions = LayoutOptions.End };
            // The reprocess button starts hidden and is turned on only for iOS further down. On
            // every other platform, taxes are calculated only when the Impostos tab is opened.
            btImposto = new Button() { Text = "Reprocessar", ImageSource = "refresh.png" };

            pedf_fpg_id = new Picker() { IsVisible = true, IsEnabled = true, FontAttributes = FontAttributes.Bold };
            // Typing in this search bar re-runs REGRA_FORMA_CVTO for the selected payment form. A
            // payment form must therefore be selected before anything is typed here.
            edCVTO_DESCR = new SearchBar() { Placeholder = "Pesquisar Condição" };
            pedf_cvto_id = new Picker() { IsVisible = true, IsEnabled = true, FontAttributes = FontAttributes.Bold };

            pedf_tra_id = new Picker() { Margin = 0, FontAttributes = FontAttributes.Bold };
            dpCliRef = new Picker() { Margin = 0, FontAttributes = FontAttributes.Bold };
            fraTabela = new Frame();
            fraFrete = new Frame();
            fraCidade = new Frame();
            fraTotal = new Frame();
            fraPrazo = new Frame();
            dpPrazo = new Picker() { IsVisible = true, IsEnabled = true, FontAttributes = FontAttributes.Bold, Margin = 0 };
            dpLin = new Picker() { Title = "LINHAS", IsVisible = true, IsEnabled = true, FontAttributes = FontAttributes.Bold, Margin = 0 };

            lbFrete = new Label() { Text = "Frete CIF" };
            pedf_tfre_id = new Picker() { IsVisible = true, IsEnabled = true, FontAttributes = FontAttributes.Bold, Margin = 0 };
            // The three freight switches start disabled. Their PropertyChanged handlers update the
            // labels and objHASH_ALT only while a switch is enabled. The freight-type picker still
            // sets their IsToggled values directly.
            pedf_flg_frete = new Switch { IsEnabled = false };
            lbTipoFrete = new Label() { Text = "Frota PRÓPRIA" };
            pedf_tipo_frete = new Switch { IsEnabled = false };
            pedf_flg_retira = new Switch { IsEnabled = false };
            lbRetira = new Label() { Text = "RETIRA?" };

            // The emission date is fixed to the current date and cannot be edited. The invoicing
            // date starts at the current date but stays editable. Both use the dd/MM/yyyy format.
            pedf_dta_emis = new DatePicker() { Date = DateTime.Now, IsEnabled = false, Format = "dd/MM/yyyy", FontAttributes = FontAttributes.Bold };
            pedf_dta_entr = new DatePicker() { Date = DateTime.Now, Format = "dd/MM/yyyy", FontAttributes = FontAttributes.Bold };
            // The purchase-order field accepts at most 15 characters and the invoice observation
            // at most 254. The other observation editors have no length limit set here.
            pedf_oc_id = new Entry() { Text = "", IsEnabled = true, FontAttributes = FontAttributes.Bold, MaxLength = 15 };
            pedf_obs = new Editor() { Text = "", IsEnabled = true, FontAttributes = FontAttributes.Bold };
            pedf_obs_nf = new Editor() { Text = "", IsEnabled = true, MaxLength = 254, FontAttributes = FontAttributes.Bold };
            pedf_obs_entr = new Editor() { Text = "", IsEnabled = true, FontAttributes = FontAttributes.Bold };
            pedf_token = new Label() { Text = "", IsVisible = true, FontAttributes = FontAttributes.Bold };
            pedf_pedf_id = new Label() { Text = "", IsVisible = true, FontAttributes = FontAttributes.Bold };
            pedf_id_int = new Label() { Text = "", IsVisible = true, FontAttributes = FontAttributes.Bold };
            pedf_msg_int = new Editor() { Text = "", IsEnabled = true, HeightRequest = 150, FontAttributes = FontAttributes.Bold };

            lbPROD_DESCR = new Label() { Text = "PRODUTO", FontAttributes = FontAttributes.Bold, Margin = new Thickness(5, 5), HorizontalOptions = LayoutOptions.Start };
            lbPROD_DESCR_IMP = new Label() { Text = "PRODUTO", TextColor = Color.Parse("RoyalBlue"), Margin = new Thickness(0, 5) };
            lbTPRC_PRC_VDA = new Label() { Text = "", TextColor = Color.Parse("RoyalBlue"), Margin = new Thickness(0, 5), HorizontalTextAlignment = TextAlignment.End };

            lbVLR_ICMS = new Label() { Text = "", TextColor = Color.Parse("RoyalBlue"), Margin = new Thickness(0, 0), HorizontalTextAlignment = TextAlignment.End };
            lbVLR_SUBS = new Label() { Text = "", TextColor = Color.Parse("RoyalBlue"), Margin = new Thickness(0, 0), HorizontalTextAlignment = TextAlignment.End };
            lbVLR_IPI = new Label() { Text = "", TextColor = Color.Parse("RoyalBlue"), Margin = new Thickness(0, 0), HorizontalTextAlignment = TextAlignment.End };

            lbVLR_PIS = new Label() { Text = "", TextColor = Color.Parse("RoyalBlue"), Margin = new Thickness(0, 0), HorizontalTextAlignment = TextAlignment.End };
            lbVLR_COFINS = new Label() { Text = "", TextColor = Color.Parse("RoyalBlue"), Margin = new Thickness(0, 0), HorizontalTextAlignment = TextAlignment.End };

            lbVLR_IMP = new Label() { Text = "", TextColor = Color.Parse("RoyalBlue"), Margin = new Thickness(0, 0), HorizontalTextAlignment = TextAlignment.End };
            edTRA_DESCR = new SearchBar() { Placeholder = "Pesquisar Transportadora" };
            fraARVORE_BUSCA = new Frame();
            edPROD_DESCR = new SearchBar() { Placeholder = "PESQUISAR POR CÓDIGO OU DESCRIÇÃO" };

            // The default quantity and discount texts are written with a comma as the decimal
            // separator. The price and discount handlers read every entry back through
            // Funcoes.Get_Number.
            pedi_qtde = new Entry() { Text = "1,00", Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Fill };
            pedi_pc_desc = new Entry() { Text = "0,00", Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Fill };
            // The "_h" entries are disabled and show history values. They are placed in the item
            // grid only when the page is built for a special order.
            pedi_pc_desc_h = new Entry() { Text = "0,00", HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Fill, IsEnabled = false };

            // The stepper moves in steps of 1. Its ValueChanged handler multiplies the new value
            // by the product's box factor before writing the quantity.
            pedi_qtde_st = new Stepper() { Increment = 1, HorizontalOptions = LayoutOptions.Center };

            // The table price is display-only. Both the unit-price handler and the discount
            // handler read it as the base from which the discount percentage or price is derived.
            pedi_vlr_tprc = new Entry() { Text = "", Keyboard = Keyboard.Telephone, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Fill, IsEnabled = false };
            pedi_vlr_unit = new Entry() { Text = "", Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Fill };
            // The item total is disabled because it is always recalculated as unit price ×
            // quantity whenever the quantity, price or discount changes.
            pedi_vlr_item = new Entry() { Text = "", Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Fill, IsEnabled = false };
            pedi_vlr_tprc_h = new Entry() { Text = "", HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Fill, IsEnabled = false, FontAttributes = FontAttributes.Bold };
            pedi_vlr_unit_h = new Entry() { Text = "", HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Fill, IsEnabled = false };

            pedi_motv_id_troca = new Picker() { IsVisible = true, IsEnabled = true, FontAttributes = FontAttributes.Bold };
            pedf_motv_id_rota = new Picker() { IsVisible = true, IsEnabled = true, FontAttributes = FontAttributes.Bold };

            btPROD = new Button() { Text = "Produtos", ImageSource = "produto.png", Margin = new Thickness(0, 0, 0, 0), BorderColor = Microsoft.Maui.Graphics.Colors.Transparent };
            btMVDA = new Button() { Text = "Compras", Margin = 2, BorderColor = Microsoft.Maui.Graphics.Colors.Transparent, ImageSource = "status_8.png" };
            btPM = new Button() { Text = "Preço Médio", Margin = 2, BorderColor = Microsoft.Maui.Graphics.Colors.Transparent, ImageSource = "crec.png" };
            btSALVAR_ITEM = new Button() { Text = "INCLUIR", ImageSource = "add.png", Margin = new Thickness(0, 0), BorderColor = Microsoft.Maui.Graphics.Colors.Transparent, TextColor = Colors.ForestGreen };
            btEXCLUIR_ITEM = new Button() { Text = "Excluir", ImageSource = "delete.png", Margin = new Thickness(0, 0), BorderColor = Microsoft.Maui.Graphics.Colors.Transparent, TextColor = Colors.Red };

            pedf_vlr_merc = new Label() { Text = "R$ 0.00", Margin = 0, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Start };
            pedf_vlr_frete = new Label() { Text = "R$ 0.00", Margin = 0, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center };
            pedf_vlr_tot = new Label() { Text = "R$ 0.00", Margin = 0, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End };
            pedf_vlr_desc_medio = new Label() { Text = "R$ 0.00", Margin = 0, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Start };
            pedf_peso_liq = new Label() { Text = "0.000", Margin = 0, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center };
            pedf_peso_brt = new Label() { Text = "0.000", Margin = 0, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End };
            pedf_peso_tot_i = new Label() { Text = "Peso 0.000 Kg", FontSize = 14, Margin = 0, FontAttributes = FontAttributes.Bold, TextColor = Color.Parse("RoyalBlue"), HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Start };
            pedf_vlr_tot_i = new Label() { Text = "TOTAL R$ 0.00", FontSize = 14, Margin = 0, FontAttributes = FontAttributes.Bold, TextColor = Color.Parse("RoyalBlue"), HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.End };
            pedf_pc_mix = new Label() { Text = "0.00 %", Margin = 0, FontAttributes = FontAttributes.Bold, TextColor = Color.Parse("RoyalBlue"), HorizontalTextAlignment = TextAlignment.Start };
            pedf_pc_ent = new Label() { Text = "0.00 %", Margin = 0, FontAttributes = FontAttributes.Bold, TextColor = Color.Parse("RoyalBlue"), HorizontalTextAlignment = TextAlignment.Center };
            pedf_preco_medio = new Label() { Text = "R$ 0.00", Margin = 0, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End };

            // The save button on the closing tab runs the margin and mix checks and then
            // SALVAR_PEDF. Its handler is wired further down.
            btSALVAR = new Button() { Text = "GRAVAR PEDIDO", HeightRequest = 60, ImageSource = "check.png", Margin = new Thickness(0, 30, 0, 0), HorizontalOptions = LayoutOptions.Fill, TextColor = Colors.SeaGreen };
            btEXCLUIR = new Button() { Text = "EXCLUIR PEDIDO", ImageSource = "delete.png", Margin = new Thickness(0, 30, 0, 0), BackgroundColor = Colors.Transparent, BorderColor = Colors.Transparent, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center };

            // The troca-motive and route-motive panels start hidden. The page-change handler shows
            // the first for operations with billing type 18, and shows the second on the last tab
            // when today is not the client's visit day.
            slMOTV_TROCA = new VerticalStackLayout { Margin = new Thickness(5), BackgroundColor = Color.Parse("LightYellow"), IsVisible = false, HorizontalOptions = LayoutOptions.Fill };
            slMOTV_ROTA = new VerticalStackLayout { Margin = new Thickness(5), BackgroundColor = Color.Parse("LightYellow"), IsVisible = false, HorizontalOptions = LayoutOptions.Fill };
            slIMPOSTO = new VerticalStackLayout { Margin = 0, HorizontalOptions = LayoutOptions.Fill };
            slFRETE_SIMULADO = new VerticalStackLayout { Margin = 0, HorizontalOptions = LayoutOptions.Fill };
            // objHASH_ALT receives the selected prazo, city and freight flags from the handlers
            // below. PEDF_TEM_ALT() is checked before each recalculation.
            objHASH_ALT = new HASH_ALT();

            try
            {
                base.Title = "Editar Pedido";
                // Connectivity is read once, when the page is built, and stored in isConnected. It
                // is not refreshed by anything in this constructor.
                isConnected = Aplicacao.Funcoes.IsConnected();

                lFinalizado = false;

                // lInjecaoItem is true only when oRef is non-null and holds at least one item. A
                // null or empty list leaves it false. While it is true, the unit-price, discount
                // and prazo handlers return at once.
                lPedidoEspecial = lPedfEspecial;
                lPodeAlterar = lAlterarCorte;
                _pedi_ref = oRef;
                lInjecaoItem = false;
                if (_pedi_ref != null)
                {
                    lInjecaoItem = _pedi_ref.Count > 0;
                }

                lbEMP = new Label() { Text = App.TenantId, Margin = new Thickness(10, 5, 10, 5), FontAttributes = FontAttributes.Bold };
                // App.CLI and App.PEDF are read directly here and in many handlers. Both must
                // therefore be set before this page is constructed.
                pedf_cli_nome.Text = App.CLI.cli_fantasia;

                // A pedf_id of 0 is treated as a new order, and only the page title changes
                // because of it.
                if (App.PEDF.pedf_id == 0)
                {
                    base.Title = "NOVO PEDIDO";
                }

                slMOTV_TROCA.Add(new Label() { Text = "SELECIONE MOTIVO DE TROCA" });
                slMOTV_TROCA.Add(pedi_motv_id_troca);

                // Whether the camera item is enabled is decided once, from pedf_pedf_id > 0 at
                // construction time. Its click opens the Foto page with the "orc" argument and the
                // client name taken from App.PEDF.
                btFoto = new ToolbarItem
                {
                    Text = "",
                    IconImageSource = "camera.png",
                    IsEnabled=App.PEDF.pedf_pedf_id>0,
                };
                btFoto.Clicked +=(async (sender, e) =>
                {
                    await Funcoes.NavigateTo(new Foto("orc",App.PEDF.pedf_cli_nome));
                });

                slMOTV_ROTA.Add(new Label() { Text = "*** PEDIDO FORA DE ROTA ***", TextColor = Color.Parse("Red"), FontAttributes = FontAttributes.Bold });
                slMOTV_ROTA.Add(new Label() { Text = "Selecione Motivo" });
                slMOTV_ROTA.Add(pedf_motv_id_rota);

                // The financial and history toolbar items only navigate. ConsCrec receives the
                // constant 1, and ConsMovVda is created with no arguments.
                btFIN = new ToolbarItem
                {
                    Text = "",
                    IconImageSource = "crec.png",
                };
                btFIN.Clicked += (async (sender, e) =>
                {
                    await Funcoes.NavigateTo(new ConsCrec(1));
                });

                btHIST = new ToolbarItem
                {
                    Text = "",
                    IconImageSource = "mvda.png",
                };
                btHIST.Clicked += (async (sender, e) =>
                {
                    await Funcoes.NavigateTo(new ConsMovVda() { });
                });

                btExpand = new ToolbarItem
                {
                    Text = "",
                    IconImageSource = "more_v.png",
                };

                btExpand.Clicked += ((sender, e) =>
                {
                });

                // The toolbar items are added in this order: camera, financial, history, expand.
                ToolbarItems.Add(btFoto);
                ToolbarItems.Add(btFIN);
                ToolbarItems.Add(btHIST);
                ToolbarItems.Add(btExpand);

                /*
                 * CONFIG LISTA ITENS PEDIDO
                 * 
                */
                // A line is picked for editing through SelectionChanged, which fires only when
                // the list selects (CollectionView's default is SelectionMode.None).
                lstPEDI = new CollectionView() { SelectionMode = SelectionMode.Single };
                // Each basket row is built as a stack with four parts. The first is a header
                // holding the product description, whose colour comes from pedi_corte_cor, and a
                // switch bound to _flag. Next come a price grid, a totals grid, a tax/history
                // grid, and finally the line's observation in orange.
                lstPEDI.ItemTemplate = new DataTemplate(() =>
                {
                    var _stk_item = new VerticalStackLayout();

                    var _lblPROD_DESCR = new Label() { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Fill };
                    // The description colour is bound to pedi_corte_cor on the item, so each line
                    // can show its cut status without code in the template.
                    _lblPROD_DESCR.SetBinding(Label.TextProperty, new Binding("pedi_prod_descr"));
                    _lblPROD_DESCR.SetBinding(Label.TextColorProperty, new Binding("pedi_corte_cor"));

                    var _swTROCA = new Switch() { HorizontalOptions = LayoutOptions.End, WidthRequest = 50 };
                    _swTROCA.SetBinding(Switch.IsToggledProperty, "_flag");

                    var _grd_HEADER = new Grid { HorizontalOptions = LayoutOptions.Fill };
                    _grd_HEADER.RowDefinitions.Add(new RowDefinition());
                    _grd_HEADER.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    _grd_HEADER.ColumnDefinitions.Add(new ColumnDefinition() { Width = 50 });
                    _grd_HEADER.Add(_lblPROD_DESCR, 0, 0);
                    _grd_HEADER.Add(_swTROCA, 1, 0);

                    _stk_item.Add(_grd_HEADER);

                    var _grd_FMT = new Grid() { HorizontalOptions = LayoutOptions.Fill };
                    _grd_FMT.RowDefinitions.Add(new RowDefinition());
                    _grd_FMT.RowDefinitions.Add(new RowDefinition());
                    _grd_FMT.ColumnDefinitions.Add(new ColumnDefinition());
                    _grd_FMT.ColumnDefinitions.Add(new ColumnDefinition());
                    _grd_FMT.ColumnDefinitions.Add(new ColumnDefinition());
                    _grd_FMT.ColumnDefinitions.Add(new ColumnDefinition());

                    var _lblLBL_QTDE = new Label() { Text = "Qtde" };
                    _lblLBL_QTDE.HorizontalOptions = LayoutOptions.Start;
                    _grd_FMT.Add(_lblLBL_QTDE, 0, 0);

                    var _lblLBL_PRECO = new Label() { Text = "Preço" };
                    _lblLBL_PRECO.HorizontalOptions = LayoutOptions.Center;
                    _grd_FMT.Add(_lblLBL_PRECO, 1, 0);

                    var _lblLBL_FRETE = new Label() { Text = "Frete" };
                    _lblLBL_FRETE.HorizontalOptions = LayoutOptions.Center;
                    _grd_FMT.Add(_lblLBL_FRETE, 2, 0);

                    var _lblLBL_VLR_UNIT = new Label() { Text = "VlUnit" };
                    _lblLBL_VLR_UNIT.HorizontalOptions = LayoutOptions.End;
                    _grd_FMT.Add(_lblLBL_VLR_UNIT, 3, 0);

                    var _lblPEDI_QTDE = new Label() { Margin = 0, HorizontalOptions = LayoutOptions.Start };
                    // Quantities use "{0:##0.00}", so 36 is shown as 36.00, with the decimal
                    // separator taken from the current culture.
                    _lblPEDI_QTDE.SetBinding(Label.TextProperty, new Binding("pedi_qtde", stringFormat: "{0:##0.00}"));
                    _grd_FMT.Add(_lblPEDI_QTDE, 0, 1);

                    var _lblPEDI_VLR_UNIT = new Label() { Margin = 0, HorizontalOptions = LayoutOptions.Center };
                    // The "Preço" column binds pedi_vlr_unit, "Frete" binds pedi_vlr_frete, and
                    // "VlUnit" binds pedi_vlr_unit_frete. The headings and the bound values are
                    // paired by column index.
                    _lblPEDI_VLR_UNIT.SetBinding(Label.TextProperty, new Binding("pedi_vlr_unit", stringFormat: "R$ {0: ###,###,###,##0.00}"));
                    _grd_FMT.Add(_lblPEDI_VLR_UNIT, 1, 1);

                    var _lblVLR_FRETE = new Label() { Margin = 0, HorizontalOptions = LayoutOptions.Center };
                    _lblVLR_FRETE.SetBinding(Label.TextProperty, new Binding("pedi_vlr_frete", stringFormat: "R$ {0: ###,###,###,##0.00}"));
                    _grd_FMT.Add(_lblVLR_FRETE, 2, 1);

                    var _lblPEDI_VLR_FRETE = new Label() { Margin = 0, HorizontalOptions = LayoutOptions.End };
                    _lblPEDI_VLR_FRETE.SetBinding(Label.TextProperty, new Binding("pedi_vlr_unit_frete", stringFormat: "R$ {0: ###,###,###,##0.00}"));
                    _grd_FMT.Add(_lblPEDI_VLR_FRETE, 3, 1);

                    _stk_item.Add(_grd_FMT);


                    var _lblTOT_PC_DESC = new Label() { Margin = 0, HorizontalOptions = LayoutOptions.Start };
                    // The totals row shows the table price (pedi_vlr_tprc), the discount
                    // percentage (pedi_pc_desc), the discount amount (pedi_vlr_desc, in red) and
                    // the line total (pedi_vlr_item).
                    _lblTOT_PC_DESC.SetBinding(Label.TextProperty, new Binding("pedi_vlr_tprc", stringFormat: "R$ {0:##0.00}"));

                    var _lblTOT_DESC = new Label() { Margin = 0, HorizontalOptions = LayoutOptions.Center };
                    _lblTOT_DESC.SetBinding(Label.TextProperty, new Binding("pedi_pc_desc", stringFormat: "{0:##0.00}%"));

                    var _lblTOT_VLR_DESCONTO = new Label() { Margin = 0, HorizontalOptions = LayoutOptions.Center, TextColor = Color.Parse("Red") };
                    _lblTOT_VLR_DESCONTO.SetBinding(Label.TextProperty, new Binding("pedi_vlr_desc", stringFormat: "R$ {0:##0.00}"));

                    var _lblTOT_VLR_ITEM = new Label() { Margin = 0, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End };
                    _lblTOT_VLR_ITEM.SetBinding(Label.TextProperty, new Binding("pedi_vlr_item", stringFormat: "R$ {0: ###,###,###,##0.00}"));

                    var _grd_TOT = new Grid() { HorizontalOptions = LayoutOptions.Fill };
                    _grd_TOT.RowDefinitions.Add(new RowDefinition());
                    _grd_TOT.RowDefinitions.Add(new RowDefinition());
                    _grd_TOT.ColumnDefinitions.Add(new ColumnDefinition());
                    _grd_TOT.ColumnDefinitions.Add(new ColumnDefinition());
                    _grd_TOT.ColumnDefinitions.Add(new ColumnDefinition());
                    _grd_TOT.ColumnDefinitions.Add(new ColumnDefinition());

                    var _lbl_TOT_PC_DESC = new Label() { Text = "Tabela" };
                    _lbl_TOT_PC_DESC.HorizontalOptions = LayoutOptions.Start;
                    _grd_TOT.Add(_lbl_TOT_PC_DESC, 0, 0);

                    var _lbl_TOT_DESC = new Label() { Text = "% Desc" };
                    _lbl_TOT_DESC.HorizontalOptions = LayoutOptions.Center;
                    _grd_TOT.Add(_lbl_TOT_DESC, 1, 0);

                    var _lbl_TOT_VLR_DESCONTO = new Label() { Text = "Desconto" };
                    _lbl_TOT_VLR_DESCONTO.HorizontalOptions = LayoutOptions.Center;
                    _grd_TOT.Add(_lbl_TOT_VLR_DESCONTO, 2, 0);

                    var _lbl_TOT_VLR_ITEM = new Label() { Text = "Total" };
                    _lbl_TOT_VLR_ITEM.HorizontalOptions = LayoutOptions.End;
                    _grd_TOT.Add(_lbl_TOT_VLR_ITEM, 3, 0);

                    _grd_TOT.Add(_lblTOT_PC_DESC, 0, 1);
                    _grd_TOT.Add(_lblTOT_DESC, 1, 1);
                    _grd_TOT.Add(_lblTOT_VLR_DESCONTO, 2, 1);
                    _grd_TOT.Add(_lblTOT_VLR_ITEM, 3, 1);

                    _stk_item.Add(_grd_TOT);

                    var _grd_TOT_IMP = new Grid() { HorizontalOptions = LayoutOptions.Fill };
                    _grd_TOT_IMP.RowDefinitions.Add(new RowDefinition());
                    _grd_TOT_IMP.RowDefinitions.Add(new RowDefinition());
                    _grd_TOT_IMP.ColumnDefinitions.Add(new ColumnDefinition());
                    _grd_TOT_IMP.ColumnDefinitions.Add(new ColumnDefinition());
                    _grd_TOT_IMP.ColumnDefinitions.Add(new ColumnDefinition());
                    _grd_TOT_IMP.ColumnDefinitions.Add(new ColumnDefinition());

                    // The "Tot+Imp" heading and its value are added only when sREGRA_IMPOSTO is
                    // "S". The template runs when rows are created, which is after Get_REGRAS has
                    // set this flag.
                    if (sREGRA_IMPOSTO == "S")
                    {
                        var _lbl_IMP = new Label() { Text = "Tot+Imp" };
                        _lbl_IMP.HorizontalOptions = LayoutOptions.Start;
                        _grd_TOT_IMP.Add(_lbl_IMP, 0, 0);
                    }

                    // The history columns bind pedi_vlr_tprc_h, pedi_pc_desc_h and
                    // pedi_vlr_unit_h. They are shown under the headings "Ult Tab", "Ult % Desc"
                    // and "Ult Desc".
                    var _lbl_IMP_HIS = new Label() { Text = "Ult Tab" };
                    _lbl_IMP_HIS.HorizontalOptions = LayoutOptions.Center;
                    _grd_TOT_IMP.Add(_lbl_IMP_HIS, 1, 0);

                    var _lbl_IMP_HIS_DESC = new Label() { Text = "Ult % Desc" };
                    _lbl_IMP_HIS_DESC.HorizontalOptions = LayoutOptions.Center;
                    _grd_TOT_IMP.Add(_lbl_IMP_HIS_DESC, 2, 0);

                    var _lbl_IPM_HIS_VLR_DESC = new Label() { Text = "Ult Desc" };
                    _lbl_IPM_HIS_VLR_DESC.HorizontalOptions = LayoutOptions.End;
                    _grd_TOT_IMP.Add(_lbl_IPM_HIS_VLR_DESC, 3, 0);

                    var _lblTOT_IMP = new Label() { Margin = 0, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Start };
                    _lblTOT_IMP.SetBinding(Label.TextProperty, new Binding("pedi_vlr_imposto", stringFormat: "R$ {0: ###,###,###,##0.00}"));

                    var _lblTOT_VLR_TPRC = new Label() { Margin = 0, HorizontalOptions = LayoutOptions.Center };
                    _lblTOT_VLR_TPRC.SetBinding(Label.TextProperty, new Binding("pedi_vlr_tprc_h", stringFormat: "R$ {0:##0.00}"));

                    var _lblTOT_PC_DESC_HIS = new Label() { Margin = 0, HorizontalOptions = LayoutOptions.Center };
                    _lblTOT_PC_DESC_HIS.SetBinding(Label.TextProperty, new Binding("pedi_pc_desc_h", stringFormat: "{0:##0.00}%"));

                    var _lblTOT_VLR_UNIT_HIS = new Label() { Margin = 0, HorizontalOptions = LayoutOptions.End };
                    _lblTOT_VLR_UNIT_HIS.SetBinding(Label.TextProperty, new Binding("pedi_vlr_unit_h", stringFormat: "R$ {0:##0.00}"));

                    if (sREGRA_IMPOSTO == "S")
                    {
                        _grd_TOT_IMP.Add(_lblTOT_IMP, 0, 1);
                    }
                    _grd_TOT_IMP.Add(_lblTOT_VLR_TPRC, 1, 1);
                    _grd_TOT_IMP.Add(_lblTOT_PC_DESC_HIS, 2, 1);
                    _grd_TOT_IMP.Add(_lblTOT_VLR_UNIT_HIS, 3, 1);

                    _stk_item.Add(_grd_TOT_IMP);

                    var _lblOBS = new Label() { Margin = 0, TextColor = Color.Parse("Orange") };
                    _lblOBS.SetBinding(Label.TextProperty, new Binding("pedi_obs"));

                    // The Border takes the stack as its content. The observation label is added to
                    // the same stack afterwards, so it still appears inside the border.
                    Border _brdfmt = new Border()
                    {
                        Content = _stk_item
                    };

                    _stk_item.Add(_lblOBS);

                    return _brdfmt;
                });

                // Selecting a basket line loads that line back into the item editor. The product
                // is looked up again, and the entries are filled with the saved line's figures.
                lstPEDI.SelectionChanged += (async (s, e) => {

                    // lEdicaoItem is cleared so that the entry texts set at the end of this
                    // handler can fire the price and discount handlers normally.
                    lEdicaoItem = false;
                    await HideKeyboard();

                    lstPEDI.SelectedItem = (s as CollectionView).SelectedItem;

                    if (lstPEDI.SelectedItem != null)
                    {
                        PedidoItem _pedi = (lstPEDI.SelectedItem) as PedidoItem;

                        // The line's values are copied into locals before ATUALIZAR_ITEM runs. The
                        // displayed unit price includes freight: a unit of 8.00 with 0.20 freight
                        // shows as 8.20.
                        double _qtde = _pedi.pedi_qtde;
                        double _preco_tprc = _pedi.pedi_vlr_tprc;
                        double _preco_unit = _pedi.pedi_vlr_unit + _pedi.pedi_vlr_frete;
                        double _preco_total = _pedi.pedi_vlr_item;
                        double _pc_desc = _pedi.pedi_pc_desc;

                        // A separate SQLite connection on App.DatabaseLocation is opened only for
                        // this lookup and disposed by the using block. The product is matched on
                        // both the company and the product id.
                        using (var _dados = new SQLiteConnection(App.DatabaseLocation))
                        {
                            App.ProdutoApp = _dados.Table<Produto>().Where(p => p.prod_emp_id == _pedi.pedi_prod_emp_id && p.prod_id == _pedi.pedi_prod_id).FirstOrDefault();
                        };
                        // If the product no longer exists locally, the handler stops and the
                        // editor entries keep whatever they held before.
                        if (App.ProdutoApp == null)
                            return;

                        // The line's cut indicator is copied onto the product before
                        // ATUALIZAR_ITEM, so that the product's own flag does not replace the
                        // line's setting.
                        App.ProdutoApp.prod_ind_corte = _pedi.pedi_ind_corte;

                        // ATUALIZAR_ITEM runs first. The saved quantity, discount and prices are
                        // then written over the entries, so they show the line as stored.
                        await ATUALIZAR_ITEM();

                        pedi_qtde.Text = _qtde.ToString("#0.00");
                        pedi_pc_desc.Text = _pc_desc.ToString("#0.00");
                        // The discount entry can be edited only when the sREGRA_DESC rule is "S".
                        // Otherwise the discount can change only through the unit-price handler.
                        pedi_pc_desc.IsEnabled = sREGRA_DESC == "S";

                        pedi_vlr_tprc.Text = _preco_tprc.ToString("#0.00");
                        pedi_vlr_unit.Text = _preco_unit.ToString("#0.00");
                        // The total is formatted with "c2", the currency format of the current
                        // culture with two decimals.
                        pedi_vlr_item.Text = _preco_total.ToString("c2");
                    }
                });

                // The product list has no selection mode. A product is picked through a tap
                // gesture on each row instead.
                lstPROD = new CollectionView();
                lstPROD.ItemTemplate = new DataTemplate(() =>
                {
                    var _lstprod = new VerticalStackLayout();

                    // The row's AutomationId carries the product id as text. The tap handler reads
                    // it back to find which product was tapped.
                    _lstprod.SetBinding(AutomationIdProperty, "prod_id");

                    var _tapProd = new TapGestureRecognizer();
                    _tapProd.Tapped += (async (s, e) =>
                    {
                        string _id = ((s as VerticalStackLayout).AutomationId);

                        // The id is matched by comparing prod_id.ToString() with the AutomationId
                        // text, and the first match is used.
                        var _LST_PROD = from x in DB.GetTable<Produto>()
                                        where x.prod_id.ToString() == _id
                                        select x;

                        // App.ProdutoApp is cleared before the lookup. If nothing matches, it
                        // stays null and the price, discount and stepper handlers return early.
                        lEdicaoItem = false;
                        App.ProdutoApp = null;
                        Produto _prod = _LST_PROD.FirstOrDefault();

                        if (_prod != null)
                        {
                            App.ProdutoApp = _prod;
                            
                            // Qualification codes "4", "5" and "6" show a warning but do not stop
                            // the product from being loaded into the editor.
                            if (App.ProdutoApp.prod_flg_qualif == "4")
                            {
                                await Funcoes.Mensagem("Produto fora de linha", "ATENÇÃO");
                            }
                            if (App.ProdutoApp.prod_flg_qualif == "5")
                            {
                                await Funcoes.Mensagem("Produto sob encomenda", "ATENÇÃO");
                            }
                            if (App.ProdutoApp.prod_flg_qualif == "6")
                            {
                                await Funcoes.Mensagem("Produto fora de linha ou sob encomenda sem estoque", "ATENÇÃO");
                            }

                            await ATUALIZAR_ITEM();

                            // Children[3] is the Cesta tab. The index does not depend on the tax
                            // rule, because the optional Impostos tab is added after Cesta.
                            CurrentPage = base.Children[3];
                        }
                    });
                    _lstprod.GestureRecognizers.Add(_tapProd);

                    Label _lblPROD_DESCR = new Label() { FontAttributes = FontAttributes.Bold, Margin = new Thickness(2, 0), HorizontalTextAlignment = TextAlignment.Start };
                    // With sREGRA_ABREV "N" the full description is shown, and with "S" the
                    // abbreviation. Any other value leaves the label unbound and empty.
                    if (sREGRA_ABREV == "N")
                    {
                        _lblPROD_DESCR.SetBinding(Label.TextProperty, new Binding("prod_descr"));
                    }
                    if (sREGRA_ABREV == "S")
                    {
                        _lblPROD_DESCR.SetBinding(Label.TextProperty, new Binding("prod_abrev"));
                    }

                    var _lbl_descr_com = new Label() { TextColor = Color.Parse("RoyalBlue"), Margin = new Thickness(2, 0), HorizontalTextAlignment = TextAlignment.Start };
                    _lbl_descr_com.SetBinding(Label.TextProperty, new Binding("prod_descr_com"));

                    var _lbl_preco = new Label() { Margin = new Thickness(2, 0), HorizontalTextAlignment = TextAlignment.Start };
                    _lbl_preco.SetBinding(Label.TextProperty, new Binding("prod_preco_tprc", stringFormat: "{0:c2}"));

                    // With sREGRA_ESTQ "2" each row shows description, commercial description,
                    // price, stock, sale unit, box factor and both weights. Any other value shows
                    // only the description and the price.
                    if (sREGRA_ESTQ == "2")
                    {
                        var _lblprod_sldo = new Label() { Margin = new Thickness(0, 0), HorizontalTextAlignment = TextAlignment.Center };
                        // Stock is shown with "Estq {0:###,###,##0}", so 1500 appears as "Estq
                        // 1,500", with the group separator taken from the culture.
                        _lblprod_sldo.SetBinding(Label.TextProperty, new Binding("prod_saldo", stringFormat: "Estq {0:###,###,##0}"));

                        var _lblprod_und = new Label() { Margin = new Thickness(0, 0), HorizontalTextAlignment = TextAlignment.Center };
                        _lblprod_und.SetBinding(Label.TextProperty, new Binding("prod_und_vda", stringFormat: "Und {0}"));

                        var _lblprod_cx = new Label() { Margin = new Thickness(2, 0, 2, 0), HorizontalTextAlignment = TextAlignment.End };
                        _lblprod_cx.SetBinding(Label.TextProperty, new Binding("prod_fator_cx", stringFormat: "Cx {0: #0.000}"));

                        var _grd_preco = new Grid() { Margin = new Thickness(0, 0), HorizontalOptions = LayoutOptions.Fill };
                        _grd_preco.RowDefinitions.Add(new RowDefinition());
                        _grd_preco.RowDefinitions.Add(new RowDefinition());
                        _grd_preco.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                        _grd_preco.Add(_lblPROD_DESCR, 0, 0);
                        _grd_preco.Add(_lbl_descr_com, 0, 1);

                        _lstprod.Add(_grd_preco);

                        var _grd_camp = new Grid() { Margin = new Thickness(2, 0), HorizontalOptions = LayoutOptions.Fill };
                        _grd_camp.RowDefinitions.Add(new RowDefinition());
                        _grd_camp.ColumnDefinitions.Add(new ColumnDefinition());
                        _grd_camp.ColumnDefinitions.Add(new ColumnDefinition());
                        _grd_camp.ColumnDefinitions.Add(new ColumnDefinition());
                        _grd_camp.ColumnDefinitions.Add(new ColumnDefinition());

                        _grd_camp.Add(_lbl_preco, 0, 0);
                        _grd_camp.Add(_lblprod_sldo, 1, 0);
                        _grd_camp.Add(_lblprod_und, 2, 0);
                        _grd_camp.Add(_lblprod_cx, 3, 0);

                        _lstprod.Add(_grd_camp);

                        var _lblprod_peso_liq = new Label() { Margin = new Thickness(2, 0, 2, 0), HorizontalTextAlignment = TextAlignment.Start };
                        _lblprod_peso_liq.SetBinding(Label.TextProperty, new Binding("prod_peso_liq", stringFormat: "Peso Liq {0: #0.000}"));
                        var _lblprod_peso_brt = new Label() { Margin = new Thickness(2, 0, 2, 0), HorizontalTextAlignment = TextAlignment.End };
                        _lblprod_peso_brt.SetBinding(Label.TextProperty, new Binding("prod_peso_brt", stringFormat: "Peso Brt {0: #0.000}"));

                        var _grd_peso = new Grid() { Margin = new Thickness(2, 0), HorizontalOptions = LayoutOptions.Fill };
                        _grd_peso.RowDefinitions.Add(new RowDefinition());
                        _grd_peso.ColumnDefinitions.Add(new ColumnDefinition());
                        _grd_peso.ColumnDefinitions.Add(new ColumnDefinition());

                        _grd_peso.Add(_lblprod_peso_liq, 0, 0);
                        _grd_peso.Add(_lblprod_peso_brt, 1, 0);

                        _lstprod.Add(_grd_peso);
                    }
                    else
                    {
                        var _grd1 = new Grid() { Margin = new Thickness(0, 0), HorizontalOptions = LayoutOptions.Fill };
                        _grd1.RowDefinitions.Add(new RowDefinition());
                        _grd1.RowDefinitions.Add(new RowDefinition());
                        _grd1.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });

                        _grd1.Add(_lblPROD_DESCR, 0, 0);
                        _grd1.Add(_lbl_preco, 0, 1);

                        _lstprod.Add(_grd1);
                    }
                    return new Border()
                    {
                        Content = _lstprod,
                    };
                });

                /*
                 * BUSCA PRODUTOS
                 * 
                */
                edPROD_DESCR.SearchButtonPressed += ((s, e) => {
                    // The search button reads the selected price table, so a table must be
                    // selected before searching. The search itself is done by Get_PROD with that
                    // table id.
                    string tprc_id = (pedf_tprc_id.SelectedItem as TabPreco).tprc_id.ToString();
                    Get_PROD(tprc_id);
                });

                edPROD_DESCR.TextChanged += ((s, e) => {

                    string tprc_id = (pedf_tprc_id.SelectedItem as TabPreco).tprc_id.ToString();

                    // A search runs only for three or more characters, or when the text is
                    // cleared. Typing "ab" does nothing, "abc" searches, and deleting everything
                    // calls Get_PROD again with empty text.
                    if (edPROD_DESCR.Text.Length >= 3)
                    {
                        Get_PROD(tprc_id);
                        // Focus is put back on the search bar after each search, so the user can
                        // keep typing.
                        edPROD_DESCR.Focus();
                    }

                    if (edPROD_DESCR.Text.Length == 0)
                    {
                        Get_PROD(tprc_id);
                        edPROD_DESCR.Focus();
                    }
                });

                // The line picker is created anew here, and this is the instance that gets the
                // handler and is placed on the Produtos tab. Changing the line re-runs Get_PROD
                // for the selected table.
                dpLin = new Picker() { Title = "Linhas", IsVisible = true };
                dpLin.SelectedIndexChanged += ((s, e) => {
                    string tprc_id = (pedf_tprc_id.SelectedItem as TabPreco).tprc_id.ToString();
                    Get_PROD(tprc_id);
                });

                /* ALTERAÇÕES DE QUANTIDADE E PREÇOS
                 * 
                */
                pedi_qtde.TextChanged += ((s, e) => {
                    // Changing the quantity recomputes the total as unit price × quantity. For
                    // example, 8.20 × 36 gives 295.20, formatted as currency.
                    double _pedi_tot_item = Funcoes.Get_Number(pedi_vlr_unit.Text) * Funcoes.Get_Number(pedi_qtde.Text);
                    pedi_vlr_item.Text = _pedi_tot_item.ToString("c2");
                });

                pedi_qtde_st.ValueChanged += ((s, e) => {
                    // The stepper is ignored until a product is loaded into the editor.
                    if (App.ProdutoApp == null) return;

                    var _qtd = e.NewValue;
                    // With a box factor of 12, a stepper value of 3 writes 36.00 to the quantity.
                    // A factor of 0 writes the stepper value unchanged.
                    if (App.ProdutoApp.prod_fator_cx != 0)
                    {
                        _qtd = e.NewValue * App.ProdutoApp.prod_fator_cx;
                    }

                    pedi_qtde.Text = _qtd.ToString("#0.00");
                });

                Utils.AddMask(pedi_vlr_unit, "currency");
                Utils.AddMask(pedi_pc_desc, "percent");

                pedi_vlr_unit.TextChanged += ((s, e) => {

                    // While lInjecaoItem is set, price edits are not turned into discounts.
                    if (lInjecaoItem) return;

                    if (App.ProdutoApp == null) return;

                    // The product's freight from ObterFrete is subtracted from both the typed
                    // price and the table price. The discount is therefore measured on prices
                    // without freight.
                    double _vlr_frete = ObterFrete(App.ProdutoApp.prod_id, false);
                    double _pedi_preco = Funcoes.Get_Number((s as Entry).Text);
                    double _pedi_preco_tprc = Funcoes.Get_Number(pedi_vlr_tprc.Text);

                    // lEdicaoItem prevents a loop. Writing the discount here fires the discount
                    // handler, which sees the flag and does nothing. Writing the unit price from
                    // the discount handler is ignored here for the same reason.
                    if (!lEdicaoItem)
                    {
                        if (_pedi_preco != _pedi_preco_tprc)
                        {
                            lEdicaoItem = true;
                            _pedi_preco_tprc -= _vlr_frete;
                            _pedi_preco -= _vlr_frete;

                            // Example: table 10.00, freight 1.00, typed 8.20. Both prices minus
                            // freight give 9 and 7.2, and 100 − 720/9 = 20, so the discount shows
                            // 20.00. A table price equal to the freight would give a zero divisor,
                            // so 1 is used instead.
                            double _desc = Math.Round(100 - ((_pedi_preco * 100) / ((_pedi_preco_tprc == 0) ? 1 : _pedi_preco_tprc)), 6);
                            pedi_pc_desc.Text = _desc.ToString("#0.00");
                            // The total is recomputed from the unit-price text as typed, which
                            // still includes freight.
                            double _pedi_tot_item = Funcoes.Get_Number(pedi_vlr_unit.Text) * Funcoes.Get_Number(pedi_qtde.Text);
                            pedi_vlr_item.Text = _pedi_tot_item.ToString("c2");

                            lEdicaoItem = false;
                        }
                        else
                        {
                            // When the typed price equals the table price, the discount is written
                            // as "0,00". The flag is raised so this write does not change the unit
                            // price.
                            lEdicaoItem = true;
                            pedi_pc_desc.Text = "0,00";
                            lEdicaoItem = false;
                        } 
                    }
                });

                pedi_pc_desc.TextChanged += ((s, e) => {

                    // While lInjecaoItem is set, discount edits are not turned into prices.
                    if (lInjecaoItem) return;

                    if (App.ProdutoApp == null) return;

                    double _vlr_frete = ObterFrete(App.ProdutoApp.prod_id, false);
                    double _pedi_desc = Funcoes.Get_Number((s as Entry).Text);
                    double _pedi_preco_tprc = Funcoes.Get_Number(pedi_vlr_tprc.Text) - _vlr_frete;

                    // Discounts above 100 are ignored, leaving the unit price unchanged. A
                    // discount of exactly 100 brings the price down to the freight alone.
                    if (_pedi_desc <= 100 && !lEdicaoItem)
                    {
                        lEdicaoItem = true;

                        // Example: table 10.00, freight 1.00, discount 20. This gives 9 − 9×20/100
                        // = 7.2, plus freight = 8.20, which is written to the unit price and
                        // multiplied by the quantity for the total.
                        double _pedi_preco = Math.Round(_pedi_preco_tprc - ((_pedi_preco_tprc * _pedi_desc) / 100), 6);
                        _pedi_preco += _vlr_frete;
                        pedi_vlr_unit.Text = _pedi_preco.ToString("#0.00");
                        double _pedi_tot_item = Funcoes.Get_Number(pedi_vlr_unit.Text) * Funcoes.Get_Number(pedi_qtde.Text);
                        pedi_vlr_item.Text = _pedi_tot_item.ToString("c2");

                        lEdicaoItem = false;
                    }
                });

                // A new prazo reloads the due-condition picker from tbCondVcto, selects its first
                // entry, and applies REGRA_FORMA_CVTO for the selected payment form. Without a
                // selected payment form, only objHASH_ALT is updated.
                dpPrazo.SelectedIndexChanged += ((s, e) => {

                    if (lInjecaoItem) return;

                    var _selecionado = dpPrazo.SelectedItem as TabPrazo;

                    if (_selecionado != null)
                    {
                        var _fpg = pedf_fpg_id.SelectedItem as FormaPgto;

                        if (_fpg != null)
                        {
                            int _fpg_id = _fpg.fpg_id;

                            pedf_cvto_id.ItemsSource = tbCondVcto;
                            pedf_cvto_id.ItemDisplayBinding = new Binding("cvto_descr");

                            pedf_cvto_id.SelectedIndex = 0;

                            REGRA_FORMA_CVTO(_fpg_id);
                        }
                        // The prazo id is stored as text in objHASH_ALT whenever a prazo is
                        // selected, even if no payment form is chosen yet.
                        objHASH_ALT.pedf_flg_prazo = _selecionado.tprz_id.ToString();
                    }
                });

                // Payment-form and price-table changes use named handlers. The payment-form
                // handler also fires when the closing tab reselects index 0.
                pedf_fpg_id.SelectedIndexChanged += Pedf_fpg_id_SelectedIndexChanged;
                pedf_tprc_id.SelectedIndexChanged += Pedf_tprc_id_SelectedIndexChanged;

                // Every change of operation runs REGRA_OPERACAO.
                pedf_opft_id.SelectedIndexChanged += ((sender, e) =>
                {
                    REGRA_OPERACAO();
                });

                pedf_cidade.SelectedIndexChanged += ((sender, e) => {
                    if ((pedf_cidade.SelectedItem as TabFreteLoc) != null)
                    {
                        // The chosen city is stored in objHASH_ALT, and ObterTipoFrete runs only
                        // when the selected item is a TabFreteLoc.
                        objHASH_ALT.pedf_cidade = (sender as Picker).SelectedItem as TabFreteLoc != null ? ((sender as Picker).SelectedItem as TabFreteLoc).tflo_cidade : null;
                        ObterTipoFrete();
                    }
                });

                // PropertyChanged fires for every property of the switch. The handler uses
                // IsToggled only while the switch is enabled: FOB when on, CIF when off, stored as
                // "S" or "N".
                pedf_flg_frete.PropertyChanged += ((s, e) => {
                    if (pedf_flg_frete.IsEnabled)
                    {
                        lbFrete.Text = "Frete CIF";
                        if (pedf_flg_frete.IsToggled)
                        {
                            lbFrete.Text = "Frete FOB";
                        }
                        objHASH_ALT.pedf_flg_frete = pedf_flg_frete.IsToggled ? "S" : "N";
                    }
                });

                pedf_tipo_frete.PropertyChanged += ((s, e) => {
                    if (pedf_tipo_frete.IsEnabled)
                    {
                        lbTipoFrete.Text = "Frota PRÓPRIA";
                        if (pedf_tipo_frete.IsToggled)
                        {
                            lbTipoFrete.Text = "Frota TERCEIROS";
                        }
                        // The fleet type is stored as 2 for third-party and 1 for own fleet.
                        objHASH_ALT.pedf_tipo_frete = pedf_tipo_frete.IsToggled ? 2 : 1;
                    }
                });

                pedf_flg_retira.PropertyChanged += ((s, e) => {
                    if (pedf_flg_retira.IsEnabled)
                    {
                        lbRetira.Text = "Retira NÃO";
                        if (pedf_flg_retira.IsToggled)
                        {
                            lbRetira.Text = "Retira SIM";
                        }
                        // Pickup is stored as "S" or "N", and the label text changes to match.
                        objHASH_ALT.pedf_flg_retira = pedf_flg_retira.IsToggled ? "S" : "N";
                    }
                });

                // The prazo picker is placed in its own frame under the "CONDIÇÃO" label, on the
                // header tab.
                VerticalStackLayout slPRAZO = new VerticalStackLayout() { HorizontalOptions = LayoutOptions.Fill, IsVisible = true };
                slPRAZO.Children.Clear();
                slPRAZO.Add(new Label() { Text = "CONDIÇÃO", Margin = 0 });
                slPRAZO.Add(dpPrazo);

                fraPrazo.Content = slPRAZO;

                // The sales-order reference panel and the consignee-client panel start hidden,
                // with a yellow background. Nothing in this constructor makes them visible.
                slVdaRef = new VerticalStackLayout() { HorizontalOptions = LayoutOptions.Fill, BackgroundColor = Color.Parse("LightYellow"), IsVisible = false };
                slVdaRef.Add(new Label() { Text = "PEDIDO DE VENDA", Margin = 0 });
                slVdaRef.Add(pedf_nr_ctrl_vda);

                slCliRef = new VerticalStackLayout() { BackgroundColor = Color.Parse("LightYellow"), IsVisible = false, HorizontalOptions = LayoutOptions.Fill };
                slCliRef.Children.Clear();
                slCliRef.Add(new Label() { Text = "CLIENTE REMESSA CONTA E ORDEM", Margin = 0 });
                slCliRef.Add(dpCliRef);

                VerticalStackLayout slFRETE = new VerticalStackLayout() { HorizontalOptions = LayoutOptions.Fill, IsVisible = true };
                slFRETE.Children.Clear();
                slFRETE.Add(new Label() { Text = "FRETE", Margin = 0 });
                slFRETE.Add(pedf_tfre_id);

                // Four fixed freight types with ids 1 to 4. The picker's handler maps each id onto
                // the three switches.
                List<TipoFrete> _lsFRETE = new List<TipoFrete>();
                _lsFRETE.Add(new TipoFrete { tfre_id = 1, tfre_descr = "CIF PRÓPRIO" });
                _lsFRETE.Add(new TipoFrete { tfre_id = 2, tfre_descr = "CIF TERCEIRO" });
                _lsFRETE.Add(new TipoFrete { tfre_id = 3, tfre_descr = "FOB" });
                _lsFRETE.Add(new TipoFrete { tfre_id = 4, tfre_descr = "FOB RETIRA" });
                pedf_tfre_id.ItemsSource = _lsFRETE;
                pedf_tfre_id.ItemDisplayBinding = new Binding("tfre_descr");

                pedf_tfre_id.SelectedIndexChanged += ((s, e) => {
                    if ((s as Picker).SelectedItem != null)
                    {
                        // All three switches are reset before the case sets them. The mapping is:
                        // 1 all off; 2 fleet only; 3 FOB only; 4 all three on.
                        pedf_flg_retira.IsToggled = false;
                        pedf_flg_frete.IsToggled = false;
                        pedf_tipo_frete.IsToggled = false;

                        switch ((pedf_tfre_id.SelectedItem as TipoFrete).tfre_id)
                        {
                            case 1:
                                pedf_flg_frete.IsToggled = false;
                                pedf_flg_retira.IsToggled = false;
                                pedf_tipo_frete.IsToggled = false;
                                break;
                            case 2:
                                pedf_flg_frete.IsToggled = false;
                                pedf_flg_retira.IsToggled = false;
                                pedf_tipo_frete.IsToggled = true;
                                break;
                            case 3:
                                pedf_flg_frete.IsToggled = true;
                                pedf_flg_retira.IsToggled = false;
                                pedf_tipo_frete.IsToggled = false;
                                break;
                            case 4:
                                pedf_flg_frete.IsToggled = true;
                                pedf_flg_retira.IsToggled = true;
                                pedf_tipo_frete.IsToggled = true;
                                break;
                        }
                        // PosicionarTransp runs after every freight-type change, so the carrier
                        // selection follows the new switch values.
                        PosicionarTransp();
                    }
                });
                // The handler is already attached, so selecting index 0 here fires it during
                // construction. This sets CIF PRÓPRIO, turns all switches off and calls
                // PosicionarTransp before Get_REGRAS runs.
                pedf_tfre_id.SelectedIndex = 0;

                var _grd_tipo_frete = new Grid() { HorizontalOptions = LayoutOptions.Fill, IsVisible = true };
                _grd_tipo_frete.RowDefinitions.Add(new RowDefinition());
                _grd_tipo_frete.RowDefinitions.Add(new RowDefinition());
                _grd_tipo_frete.RowDefinitions.Add(new RowDefinition());

                _grd_tipo_frete.ColumnDefinitions.Add(new ColumnDefinition());
                _grd_tipo_frete.ColumnDefinitions.Add(new ColumnDefinition() { Width = 50 });

                _grd_tipo_frete.Add(lbFrete, 0, 0);
                _grd_tipo_frete.Add(pedf_flg_frete, 1, 0);
                _grd_tipo_frete.Add(lbTipoFrete, 0, 1);
                _grd_tipo_frete.Add(pedf_tipo_frete, 1, 1);
                _grd_tipo_frete.Add(lbRetira, 0, 2);
                _grd_tipo_frete.Add(pedf_flg_retira, 1, 2);

                // The totals panel on the closing tab has three grids. The first shows subtotal,
                // freight and total; the second shows average discount and the two weights; the
                // third shows mix and entry percentages and price per kg.
                var _grdvlrHEAD = new Grid() { HorizontalOptions = LayoutOptions.Fill, IsVisible = true };
                _grdvlrHEAD.RowDefinitions.Add(new RowDefinition());
                _grdvlrHEAD.RowDefinitions.Add(new RowDefinition());
                _grdvlrHEAD.ColumnDefinitions.Add(new ColumnDefinition());
                _grdvlrHEAD.ColumnDefinitions.Add(new ColumnDefinition());
                _grdvlrHEAD.ColumnDefinitions.Add(new ColumnDefinition());
                _grdvlrHEAD.Add(new Label() { Text = "SUB-TOTAL", Margin = 0, TextColor = Color.Parse("RoyalBlue"), HorizontalTextAlignment = TextAlignment.Start }, 0, 0);
                _grdvlrHEAD.Add(new Label() { Text = "FRETE", Margin = 0, TextColor = Color.Parse("RoyalBlue"), HorizontalTextAlignment = TextAlignment.Center }, 1, 0);
                _grdvlrHEAD.Add(new Label() { Text = "TOTAL", Margin = 0, TextColor = Color.Parse("RoyalBlue"), HorizontalTextAlignment = TextAlignment.End }, 2, 0);
                _grdvlrHEAD.Add(pedf_vlr_merc, 0, 1);
                _grdvlrHEAD.Add(pedf_vlr_frete, 1, 1);
                _grdvlrHEAD.Add(pedf_vlr_tot, 2, 1);
                
                var _grdPesoHead = new Grid() { HorizontalOptions = LayoutOptions.Fill, IsVisible = true };
                _grdPesoHead.RowDefinitions.Add(new RowDefinition());
                _grdPesoHead.RowDefinitions.Add(new RowDefinition());
                _grdPesoHead.ColumnDefinitions.Add(new ColumnDefinition());
                _grdPesoHead.ColumnDefinitions.Add(new ColumnDefinition());
                _grdPesoHead.ColumnDefinitions.Add(new ColumnDefinition());
                _grdPesoHead.Add(new Label() { Text = "DESCONTO MÉDIO", Margin = 0, TextColor = Color.Parse("RoyalBlue"), HorizontalTextAlignment = TextAlignment.Start }, 0, 0);
                _grdPesoHead.Add(new Label() { Text = "PESO LIQ", Margin = 0, TextColor = Color.Parse("RoyalBlue"), HorizontalTextAlignment = TextAlignment.Center }, 1, 0);
                _grdPesoHead.Add(new Label() { Text = "PESO BRT", Margin = 0, TextColor = Color.Parse("RoyalBlue"), HorizontalTextAlignment = TextAlignment.End }, 2, 0);
                _grdPesoHead.Add(pedf_vlr_desc_medio, 0, 1);
                _grdPesoHead.Add(pedf_peso_liq, 1, 1);
                _grdPesoHead.Add(pedf_peso_brt, 2, 1);

                var _grdMixHead = new Grid() { HorizontalOptions = LayoutOptions.Fill, IsVisible = true };
                _grdMixHead.RowDefinitions.Add(new RowDefinition());
                _grdMixHead.RowDefinitions.Add(new RowDefinition());
                _grdMixHead.ColumnDefinitions.Add(new ColumnDefinition());
                _grdMixHead.ColumnDefinitions.Add(new ColumnDefinition());
                _grdMixHead.ColumnDefinitions.Add(new ColumnDefinition());
                _grdMixHead.Add(new Label() { Text = "% MIX QUALIFICADO", Margin = 0, TextColor = Color.Parse("RoyalBlue"), HorizontalTextAlignment = TextAlignment.Start }, 0, 0);
                _grdMixHead.Add(new Label() { Text = "% ITENS ENTRADA", Margin = 0, TextColor = Color.Parse("RoyalBlue"), HorizontalTextAlignment = TextAlignment.Center }, 1, 0);
                _grdMixHead.Add(new Label() { Text = "PREÇO MÉDIO / Kg", Margin = 0, TextColor = Color.Parse("RoyalBlue"), HorizontalTextAlignment = TextAlignment.End }, 2, 0);
                _grdMixHead.Add(pedf_pc_mix, 0, 1);
                _grdMixHead.Add(pedf_pc_ent, 1, 1);
                _grdMixHead.Add(pedf_preco_medio, 2, 1);

                var _sl_Vlr = new VerticalStackLayout();
                _sl_Vlr.Add(_grdvlrHEAD);
                _sl_Vlr.Add(_grdPesoHead);
                _sl_Vlr.Add(_grdMixHead);

                fraTotal = new Frame() { Content = _sl_Vlr };

                // Searching conditions reads the selected payment form. If none is selected, the
                // cast gives null and the handler throws on fpg_id.
                edCVTO_DESCR.TextChanged += ((s, e) => {
                    int _fpg_id = (pedf_fpg_id.SelectedItem as FormaPgto).fpg_id;
                    REGRA_FORMA_CVTO(_fpg_id);
                });

                // Every keystroke in the carrier search re-runs PosicionarTransp.
                edTRA_DESCR.TextChanged += ((s, e) => {
                    PosicionarTransp();
                });

                // Get_REGRAS runs after the handlers are wired but before the tab list is built.
                // The Impostos tab and the row templates therefore see the rule values it sets.
                Get_REGRAS();

                var _fraCard = new VerticalStackLayout();
                _fraCard.Children.Clear();
                _fraCard.Add(slFRETE);
                _fraCard.Add(new Label() { Text = "TRANSPORTADORA", Margin = 0 });
                _fraCard.Add(pedf_tra_id);
                _fraCard.Add(edTRA_DESCR);
                fraFrete = new Frame() { Content = _fraCard };

                // The refresh button recalculates with the price table currently selected in the
                // picker, and only when PEDF_TEM_ALT() returns true.
                btRefresh.Clicked += (async (sender, e) => {
                    /*RECALCULO DE PREÇO
                     * 
                     * 
                    */
                    int tprc_id = (pedf_tprc_id.SelectedItem as ZenroRix.Models.TabPreco).tprc_id;

                    if (PEDF_TEM_ALT())
                    {
                        await RECALCULAR_PEDF(tprc_id);
                    }
                });

                var _hpFrete = new Grid();
                _hpFrete.RowDefinitions.Add(new RowDefinition());
                _hpFrete.ColumnDefinitions.Add(new ColumnDefinition());
                _hpFrete.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
                _hpFrete.Add(pedf_tprc_id, 0, 0);
                _hpFrete.Add(btRefresh, 1, 0);

                var _hpTabela = new VerticalStackLayout() { HorizontalOptions = LayoutOptions.Fill };
                _hpTabela.Add(new Label() { Text = "TABELA DE PREÇOS", Margin = 0 });
                _hpTabela.Add(_hpFrete);

                fraTabela.Content = _hpTabela;

                var _slCID = new VerticalStackLayout() { HorizontalOptions = LayoutOptions.Fill, IsVisible = true };
                var _grd_pedf_cidade = new Grid() { HorizontalOptions = LayoutOptions.Fill, IsVisible = true };
                _grd_pedf_cidade.RowDefinitions.Add(new RowDefinition());
                _grd_pedf_cidade.ColumnDefinitions.Add(new ColumnDefinition());
                _grd_pedf_cidade.Add(pedf_cidade, 0, 0);

                _slCID.Children.Clear();
                _slCID.Add(new Label() { Text = "PRAÇA DE ATENDIMENTO", Margin = 0 });
                _slCID.Add(_grd_pedf_cidade);
                fraCidade.Content = _slCID;

                // The branch picker and the order number share a two-column grid under the
                // "FILIAL" and "NÚMERO" headings.
                var _grdNumFilial = new Grid() { HorizontalOptions = LayoutOptions.Fill };
                _grdNumFilial.RowDefinitions.Add(new RowDefinition());
                _grdNumFilial.RowDefinitions.Add(new RowDefinition());
                _grdNumFilial.ColumnDefinitions.Add(new ColumnDefinition());
                _grdNumFilial.ColumnDefinitions.Add(new ColumnDefinition());
                _grdNumFilial.Add(new Label() { Text = "FILIAL", HorizontalOptions= LayoutOptions.Start }, 0, 0);
                _grdNumFilial.Add(new Label() { Text = "NÚMERO", HorizontalOptions = LayoutOptions.End }, 1, 0);
                _grdNumFilial.Add(pedf_fil_id, 0, 1);
                _grdNumFilial.Add(pedf_id, 1, 1);

                // The header tab stacks the client name, branch and number, seller, operation, the
                // two hidden reference panels, the price table, prazo, city and freight frames, in
                // that order.
                var _vl = new VerticalStackLayout() { Padding = new Thickness(5) };
                _vl.Children.Add(pedf_cli_nome);
                _vl.Children.Add(new BoxView() { HeightRequest = 1 });
                _vl.Children.Add(_grdNumFilial);
                _vl.Children.Add(new Label() { Text = "VENDEDOR" });
                _vl.Children.Add(pedf_vend_id);
                _vl.Children.Add(new Label() { Text = "OPERAÇÃO" });
                _vl.Children.Add(pedf_opft_id);
                _vl.Children.Add(slVdaRef);
                _vl.Children.Add(slCliRef);
                _vl.Children.Add(fraTabela);
                _vl.Children.Add(fraPrazo);
                _vl.Children.Add(fraCidade);
                _vl.Children.Add(fraFrete);

                // The details tab holds the purchase order, the three observations, both dates,
                // the token, the reference numbers and the integration message editor.
                var _slDETALHE = new VerticalStackLayout() { Padding = new Thickness(5), Spacing = 10 };
                _slDETALHE.Children.Add(new Label() { Text = "ORDEM DE COMPRA" });
                _slDETALHE.Children.Add(pedf_oc_id);
                _slDETALHE.Children.Add(new Label() { Text = "OBSERVAÇÕES - PEDIDO" });
                _slDETALHE.Children.Add(pedf_obs);
                _slDETALHE.Children.Add(new Label() { Text = "OBSERVAÇÕES - NF" });
                _slDETALHE.Children.Add(pedf_obs_nf);
                _slDETALHE.Children.Add(new Label() { Text = "OBSERVAÇÕES - ENTREGA" });
                _slDETALHE.Children.Add(pedf_obs_entr);
                _slDETALHE.Children.Add(new Label() { Text = "DATA DE EMISSÃO" });
                _slDETALHE.Children.Add(pedf_dta_emis);
                _slDETALHE.Children.Add(new Label() { Text = "DATA FATURAMENTO" });
                _slDETALHE.Children.Add(pedf_dta_entr);
                _slDETALHE.Children.Add(new Label() { Text = "TOKEN INTEGRAÇÃO" });
                _slDETALHE.Children.Add(pedf_token);
                _slDETALHE.Children.Add(new Label() { Text = "PEDIDO BRILERA" });
                _slDETALHE.Children.Add(pedf_pedf_id);
                _slDETALHE.Children.Add(new Label() { Text = "PEDIDO INTEGRAÇÃO" });
                _slDETALHE.Children.Add(pedf_id_int);
                _slDETALHE.Children.Add(pedf_msg_int);

                // The products tab holds the search-tree frame, the line picker, the search bar
                // and the product list. The list's height comes from Funcoes.ResizeWindow(570).
                var _vlProd = new VerticalStackLayout() { Padding = new Thickness(5), Spacing = 10, HorizontalOptions = LayoutOptions.Fill };
                _vlProd.Children.Add(fraARVORE_BUSCA);
                _vlProd.Children.Add(dpLin);
                _vlProd.Children.Add(edPROD_DESCR);

                _vlProd.Children.Add(new Grid() { HeightRequest = Funcoes.ResizeWindow(570), Children = { lstPROD } });

                var _grdItem = new Grid() { HorizontalOptions = LayoutOptions.Fill };
                _grdItem.RowDefinitions.Add(new RowDefinition());
                _grdItem.RowDefinitions.Add(new RowDefinition());
                _grdItem.RowDefinitions.Add(new RowDefinition());
                _grdItem.RowDefinitions.Add(new RowDefinition());
                // Special orders get two extra grid rows, which hold the history headings and the
                // disabled history entries.
                if (lPedfEspecial)
                {
                    _grdItem.RowDefinitions.Add(new RowDefinition());
                    _grdItem.RowDefinitions.Add(new RowDefinition());
                }
                _grdItem.ColumnDefinitions.Add(new ColumnDefinition());
                _grdItem.ColumnDefinitions.Add(new ColumnDefinition());
                _grdItem.ColumnDefinitions.Add(new ColumnDefinition());
                _grdItem.Add(new Label() { Text = "QUANTIDADE", Margin = 0, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center }, 0, 0);
                _grdItem.Add(new Label() { Text = "PREÇO UNITÁRIO", Margin = 0, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center }, 1, 0);
                _grdItem.Add(new Label() { Text = "PREÇO TABELA", Margin = 0, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center }, 2, 0);
                _grdItem.Add(pedi_qtde, 0, 1);
                _grdItem.Add(pedi_vlr_unit, 1, 1);
                _grdItem.Add(pedi_vlr_tprc, 2, 1);

                var _grdItemDesc = new Grid() { HorizontalOptions = LayoutOptions.Fill };
                _grdItemDesc.RowDefinitions.Add(new RowDefinition());
                _grdItemDesc.RowDefinitions.Add(new RowDefinition());
                _grdItemDesc.RowDefinitions.Add(new RowDefinition());
                _grdItemDesc.Add(pedi_qtde_st, 0, 0);
                _grdItemDesc.Add(new Label() { Text = "% DESCONTO", Margin = 0, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center }, 1, 0);
                _grdItemDesc.Add(new Label() { Text = "TOTAL", Margin = 0, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center }, 2, 0);
                _grdItemDesc.Add(pedi_pc_desc, 1, 1);
                _grdItemDesc.Add(pedi_vlr_item, 2, 1);

                if (lPedfEspecial)
                {
                    _grdItem.Add(new Label() { Text = "Histórico", Margin = 0, HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.Fill }, 0, 2);
                    _grdItem.Add(new Label() { Text = "Vlr Desc", Margin = 0, HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.Fill }, 1, 2);
                    _grdItem.Add(new Label() { Text = "Vlr Tab", Margin = 0, HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.Fill }, 2, 2);
                    _grdItem.Add(new Label() { Text = "% Desc", Margin = 0, HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.Fill }, 3, 2);
                    _grdItem.Add(new Label() { Text = " ", Margin = 0, HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.Fill }, 0, 3);
                    _grdItem.Add(pedi_vlr_unit_h, 1, 3);
                    _grdItem.Add(pedi_vlr_tprc_h, 2, 3);
                    _grdItem.Add(pedi_pc_desc_h, 3, 3);
                }

                // The five item buttons sit in one row, in this order: products tab, average
                // price, include, purchases, delete.
                var _grdItemBotoes = new Grid() { Padding = new Thickness(10, 0) };
                _grdItemBotoes.RowDefinitions.Add(new RowDefinition());
                _grdItemBotoes.ColumnDefinitions.Add(new ColumnDefinition());
                _grdItemBotoes.ColumnDefinitions.Add(new ColumnDefinition());
                _grdItemBotoes.ColumnDefinitions.Add(new ColumnDefinition());
                _grdItemBotoes.ColumnDefinitions.Add(new ColumnDefinition());
                _grdItemBotoes.ColumnDefinitions.Add(new ColumnDefinition());
                _grdItemBotoes.Add(btPROD, 0, 0);
                _grdItemBotoes.Add(btPM, 1, 0);
                _grdItemBotoes.Add(btSALVAR_ITEM, 2, 0);
                _grdItemBotoes.Add(btMVDA, 3, 0);
                _grdItemBotoes.Add(btEXCLUIR_ITEM, 4, 0);

                var _slItem = new VerticalStackLayout() { Spacing = 10, Margin = new Thickness(0, 0), Padding = new Thickness(2, 2), HorizontalOptions = LayoutOptions.Fill };
                _slItem.Add(slMOTV_TROCA);
                _slItem.Add(_grdItem);
                _slItem.Add(_grdItemDesc);
                _slItem.Add(_grdItemBotoes);

                // The basket tab shows weight and total at the top, then the product being edited,
                // the item editor, and the basket list sized by Funcoes.ResizeWindow(500).
                var _tlbPROD = new VerticalStackLayout() { Padding = new Thickness(5), HorizontalOptions = LayoutOptions.Fill };
                _tlbPROD.Add(new Grid() { Padding = 5, Children = { pedf_peso_tot_i, pedf_vlr_tot_i } });
                _tlbPROD.Add(new Grid() { HorizontalOptions = LayoutOptions.Fill, Children = { lbPROD_DESCR } });
                _tlbPROD.Add(new BoxView() { HeightRequest = 1 });
                _tlbPROD.Add(_slItem);
                _tlbPROD.Add(new Grid() { HeightRequest = Funcoes.ResizeWindow(500), Children = { lstPEDI } });

                var _slIMP = new VerticalStackLayout() { Padding = new Thickness(5), HorizontalOptions = LayoutOptions.Fill };

                btImposto.IsVisible = false;
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    btImposto.IsVisible = true;
                }
                btImposto.Clicked += ( async (s, e) =>
                {
                    // Tenant names are compared in upper case. EVMEZA and DORVEVIO use their own
                    // freight and tax routines; all other tenants use Get_Impostos.
                    if (App.TenantId.ToUpper() == "EVMEZA")
                    {
                        // The freight routines take the price table stored on App.PEDF, not the
                        // one selected in pedf_tprc_id. They are called without await, before the
                        // tax routine.
                        Get_FreteSimulado(App.PEDF.pedf_tprc_id);
                        await Get_ImpostosEvmeZa();
                    }
                    else if (App.TenantId.ToUpper() == "DORVEVIO")
                    {
                        Get_FreteEmbalagem(App.PEDF.pedf_tprc_id);
                        await Get_ImpostosDorveVio();
                    }
                    else
                    {
                        await Get_Impostos();
                    }
                });

                // The tax tab stacks the reprocess button, the simulated-freight panel, a title,
                // and the tax list in a 750-high scroll view.
                var _lbl_imp = new Label() { Text = "IMPOSTOS DO PEDIDO", HorizontalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold };
                _slIMP.Add(btImposto);
                _slIMP.Add(new ScrollView() { Content = slFRETE_SIMULADO });
                _slIMP.Add(_lbl_imp);
                _slIMP.Add(new ScrollView() { Content = slIMPOSTO, HeightRequest = 750 });

                // The closing tab stacks the totals, payment form, due condition with its search,
                // the route-motive panel, the save button and the delete button.
                var _vlCalc = new VerticalStackLayout() { Padding = 5 };
                _vlCalc.Add(fraTotal);
                var _lbl_FORMA = new Label() { Text = "FORMA DE PAGAMENTO", TextColor = Color.Parse("RoyalBlue") };
                _vlCalc.Add(_lbl_FORMA);
                _vlCalc.Add(pedf_fpg_id);
                var _lbl_CVTO = new Label() { Text = "CONDIÇÃO DE VENCIMENTO" };
                _vlCalc.Add(_lbl_CVTO);
                _vlCalc.Add(pedf_cvto_id);
                _vlCalc.Add(edCVTO_DESCR);
                _vlCalc.Add(slMOTV_ROTA);
                _vlCalc.Add(btSALVAR);

                var _hpButton = new VerticalStackLayout() { VerticalOptions = LayoutOptions.End };
                _hpButton.Add(btEXCLUIR);
                _vlCalc.Add(_hpButton);

                scCapa.Content = _vl;
                scDet.Content = _slDETALHE;
                scItem.Content = _vlProd;
                scCesta.Content = _tlbPROD;
                scImposto.Content = _slIMP;
                scFecha.Content = _vlCalc;

                // The tabs are rebuilt from scratch in this order: 0 Pedido, 1 Detalhes, 2
                // Produtos, 3 Cesta, then Impostos if enabled, with Total always last. The fixed
                // indices 2 and 3 used by the buttons rely on this order.
                base.Children.Clear();
                base.Children.Add(new ContentPage() { Title = "Pedido", IconImageSource = "invoice.png", Content = new Frame() { Content = scCapa } });
                base.Children.Add(new ContentPage() { Title = "Detalhes", IconImageSource = "imagem.png", Content = new Frame() { Content = scDet } });
                base.Children.Add(new ContentPage() { Title = "Produtos", IconImageSource = "produto.png", Content = scItem });
                base.Children.Add(new ContentPage() { Title = "Cesta", IconImageSource = "basket.png", Content = scCesta });
                // The Impostos tab exists only when sREGRA_IMPOSTO is "S". The page-change handler
                // therefore finds the last tab by count, not by a fixed index.
                if (sREGRA_IMPOSTO == "S")
                {
                    base.Children.Add(new ContentPage() { Title = "Impostos", IconImageSource = "financeiro.png", Content = new Frame() { Content = scImposto } });
                }
                base.Children.Add(new ContentPage() { Title = "Total", IconImageSource = "check.png", Content = new Frame() { Content = scFecha } });

                btSALVAR.Clicked += (async (s, e) =>
                {
                    string _msg_pc = "";
                    try
                    {
                        // When the margin rule is on, the order's margin colour decides what
                        // happens. The red value blocks saving; the orange value asks for
                        // confirmation and stops if the user declines.
                        if (sREGRA_MARGEM == "S")
                        {
                            if (Color.FromHex(App.PEDF.pedf_margem_cor).Equals(Color.FromHex("#F00C14")))
                            {
                                await Funcoes.Mensagem("AÇÃO INVÁLIDA\n*** MELHORE A MARGEM DO PEDIDO *** ", "ATENÇÃO");
                                return;
                            }
                            if (Color.FromHex(App.PEDF.pedf_margem_cor).Equals(Color.FromHex("#FF9800")))
                            {
                                if (!await Funcoes.Sn("ATENÇÃO", "PEDIDO PODE NÃO SER APROVADO\nConfirma o Envio assim mesmo?"))
                                {
                                    return;
                                }
                            }
                        }

                        // The mix checks run only when both thresholds are positive. A mix below
                        // nPC_MIX_QUAL, or an entry-item share above nPC_ITEM_ENTR, adds a warning
                        // line but does not block saving.
                        if (nPC_MIX_QUAL > 0 && nPC_ITEM_ENTR > 0)
                        {
                            if (Funcoes.Get_Number(pedf_pc_mix.Text.Replace("%", "")) < nPC_MIX_QUAL)
                            {
                                _msg_pc += "\nMIX QUALIFICADO INFERIOR A " + nPC_MIX_QUAL.ToString() + "%";
                            }
                            if (Funcoes.Get_Number(pedf_pc_ent.Text.Replace("%", "")) > nPC_ITEM_ENTR)
                            {
                                _msg_pc += "\nITENS DE ENTRADA SUPERIOR A " + nPC_ITEM_ENTR.ToString() + "%";
                            }
                        }
                    }
                    catch(Exception _x)
                    {
                        Console.WriteLine(_x);
                    }

                    // SALVAR_PEDF(true) decides whether the order was saved. If it returns false,
                    // the page stays open and nothing below runs.
                    if (await SALVAR_PEDF(true))
                    {
                        lFinalizado = true;
                        // After a successful save, the client is marked with cli_flg_pos "S" and
                        // written back through DB.Update by reference.
                        App.CLI.cli_flg_pos = "S";
                        DB.Update(ref App.CLI);

                        bool _retorno = false;
                        // Combos are checked only for billing types 1 and 21. For every other
                        // type, _retorno stays false and the plain message is shown.
                        if (App.PEDF.pedf_opft_tipo_fat == 1 || App.PEDF.pedf_opft_tipo_fat == 21)
                        {
                            _retorno = VER_COMBO();
                        }

                        if (_retorno)
                        {
                            // The combo notice uses Funcoes.Aviso without await, while the plain
                            // message is awaited before the page is popped.
                            Funcoes.Aviso("ATENÇÃO\n*** PEDIDO SALVO E COMBOS CRIADOS ***\n" + _msg_pc);
                        }else
                        {
                            await Funcoes.Mensagem("*** PEDIDO SALVO ***\n" + _msg_pc, "ATENÇÃO");
                        }

                        await Navigation.PopAsync();
                    }
                });

                // Whether delete is enabled is decided once, from the order's situation when the
                // page is built.
                btEXCLUIR.IsEnabled = App.PEDF.pedf_situacao == "P";

                btEXCLUIR.Clicked += (async (s, e) =>
                {
                    bool x = await Funcoes.Sn("ATENÇÃO !!!", "Confirma a Exclusão do Pedido?");

                    if (x)
                    {
                        // The situation is checked again after confirmation. Only orders in
                        // situation "P" are deleted, and the page then closes.
                        if (App.PEDF.pedf_situacao == "P")
                        {
                            await EXCLUIR_PEDF();

                            await Navigation.PopAsync();
                        }
                        else
                        {
                            await Funcoes.Mensagem("*** PEDIDO JÁ INTEGRADO. AÇÃO INVÁLIDA ***", "ATENÇÃO");
                        }
                    }
                });

                btPROD.Clicked += ((s, e) =>
                {
                    // Index 2 is the Produtos tab.
                    CurrentPage = base.Children[2];
                });

                btPM.Clicked += (async (s, e) =>
                {
                    // The average-price and purchases buttons do nothing until a product is loaded
                    // into the editor. Both pass App.CLI and App.ProdutoApp.
                    var _prod = App.ProdutoApp;

                    if (_prod != null)
                    {

                        await Get_MVDA_PM(App.CLI, App.ProdutoApp);
                    }
                });

                btSALVAR_ITEM.Clicked += (async (s, e) =>
                {
                    await SALVAR_ITEM();
                });

                btEXCLUIR_ITEM.Clicked += (async (s, e) =>
                {
                    // The delete-item button passes the order's pedf_id to EXCLUIR_PEDI.
                    int id = App.PEDF.pedf_id;
                    await EXCLUIR_PEDI(id);
                });

                btMVDA.Clicked += (async (s, e) =>
                {
                    var _prod = App.ProdutoApp;

                    if (_prod != null)
                    {
                        await Get_MVDA(App.CLI, App.ProdutoApp);
                    }
                });

                /*
                 * Navegação para troca de página
                 * 
                */
                base.CurrentPageChanged += (async (s, e) =>
                {
                    try
                    {
                        // The selected operation is read first. If no operation is selected, the
                        // cast gives null, the exception is logged, and nothing else in this
                        // handler runs.
                        int opft_id = (pedf_opft_id.SelectedItem as OperFat).opft_id;
                        string opft_flg_frt = (pedf_opft_id.SelectedItem as OperFat).opft_flg_vda;
                        int opft_tipo_fat = (pedf_opft_id.SelectedItem as OperFat).opft_tipo_fat;

                        // The troca-motive panel is shown only for operations with billing type
                        // 18. Both motive pickers are rebound on every tab change.
                        slMOTV_TROCA.IsVisible = opft_tipo_fat == 18;

                        pedi_motv_id_troca.ItemsSource = tbMotvTroca;
                        pedi_motv_id_troca.ItemDisplayBinding = new Binding("tb_descr");

                        pedf_motv_id_rota.ItemsSource = tbMotvRota;
                        pedf_motv_id_rota.ItemDisplayBinding = new Binding("tb_descr");

                        // Tabs are recognised by title, and the last tab by comparing its index
                        // with Children.Count − 1. This works whether or not the Impostos tab
                        // exists.
                        int _page = Children.IndexOf(CurrentPage);
                        string _page_name = CurrentPage.Title;
                        int _ult_page = Children.Count;

                        if (_page_name == "Produtos")
                        {
                            string tprc_id = Funcoes.Get_Str((pedf_tprc_id.SelectedItem as TabPreco).tprc_id);

                            Get_PROD(tprc_id);
                            // Opening Produtos reloads the list for the selected price table and
                            // scrolls back to the top.
                            await scItem.ScrollToAsync(0, 0, true);
                        }

                        if (_page_name == "Cesta")
                        {
                            lstPEDI.IsVisible = true;
                            string tprc_id = Funcoes.Get_Str((pedf_tprc_id.SelectedItem as TabPreco).tprc_id);

                            // Opening Cesta recalculates the order only when PEDF_TEM_ALT()
                            // reports a change.
                            if (PEDF_TEM_ALT())
                            {
                                await RECALCULAR_PEDF(Funcoes.Get_Int(tprc_id));
                            }
                        }

                        if(_page_name == "Impostos")
                        {
                            // A prazo whose description contains "A VISTA ESPECIAL" runs
                            // VERIFICAR_PEDIDO_VISTA before taxes are calculated.
                            if ((dpPrazo.SelectedItem as TabPrazo).tprz_descr.Contains("A VISTA ESPECIAL"))
                            {
                                VERIFICAR_PEDIDO_VISTA();
                            }

                            // A waiting popup covers the calculation. The tenant-specific freight
                            // and tax routines run as with the reprocess button, and the popup is
                            // hidden afterwards.
                            Funcoes.ShowPopup("Aguarde. Calculando...");

                            if (App.TenantId.ToUpper() == "EVMEZA")
                            {
                                Get_FreteSimulado(App.PEDF.pedf_tprc_id);
                                await Get_ImpostosEvmeZa();
                            }
                            else if (App.TenantId.ToUpper() == "DORVEVIO")
                            {
                                Get_FreteEmbalagem(App.PEDF.pedf_tprc_id);
                                await Get_ImpostosDorveVio();
                            }
                            else
                            {
                                await Get_Impostos();
                            }

                            Funcoes.HidePopup();
                        }

                        if (_page == _ult_page - 1)
                        {
                            // The route panel compares the client's visit day with DayOfWeek + 1,
                            // where Sunday is 1. With a visit day of 3, it stays hidden on Tuesday
                            // (2 + 1) and shows on Wednesday. A visit day of 0 or less always
                            // hides it.
                            if (App.CLI.cli_dia_vis > 0)
                            {
                                slMOTV_ROTA.IsVisible = !(App.CLI.cli_dia_vis == ((int)DateTime.Now.DayOfWeek) + 1);
                            }
                            else
                            {
                                slMOTV_ROTA.IsVisible = false;
                            }

                            // With the prazo rule "2", the payment-form picker is narrowed to the
                            // forms whose id equals the prazo's tprz_fpg_id. The matching forms
                            // are copied into new FormaPgto objects.
                            if (sREGRA_PRAZO == "2")
                            {
                                var _tprz = dpPrazo.SelectedItem as TabPrazo;
                                int _fpg = _tprz.tprz_fpg_id;

                                List<FormaPgto> _l_fpg = new List<FormaPgto>();
                                foreach (var _f in tbFormaPgto)
                                {
                                    if (_f.fpg_id == _fpg)
                                    {
                                        _l_fpg.Add(new FormaPgto
                                        {
                                            fpg_emp_id = _f.fpg_emp_id,
                                            fpg_id = _f.fpg_id,
                                            fpg_descr = _f.fpg_descr,
                                            fpg_usr_id = _f.fpg_usr_id,
                                            fpg_dta_cad = _f.fpg_dta_cad,
                                        });
                                    }
                                }

                                pedf_fpg_id.ItemsSource = _l_fpg;

                                if (_l_fpg.Count > 0)
                                {
                                    // Selecting index 0 fires Pedf_fpg_id_SelectedIndexChanged. If
                                    // no form matches, the picker is left empty and nothing is
                                    // selected.
                                    pedf_fpg_id.SelectedIndex = 0;
                                }
                            }

                            string tprc_id = (pedf_tprc_id.SelectedItem as TabPreco).tprc_id.ToString();
                            // Reaching the last tab recalculates the order if PEDF_TEM_ALT()
                            // reports a change. Special orders under the margin rule then fetch
                            // the margin used by the save checks.
                            if (PEDF_TEM_ALT())
                            {
                                await RECALCULAR_PEDF(Funcoes.Get_Int(tprc_id));
                            }

                            if (lPedidoEspecial && sREGRA_MARGEM == "S")
                            {
                                await Get_Margem();
                            }
                        }
                    }
                    catch(Exception _x)
                    {
                        Console.WriteLine(_x);
                    }
                });

                // The loading calls come last, after every handler is attached. Values they set on
                // the pickers and entries therefore run the same rules as user edits.
                MONTAR_CUSTOM_FIELDS();
                Get_COMBOS();
                Get_PEDF();
            }
            catch (Exception _x)
            {
                // An exception anywhere in construction is written to the console, and the
                // constructor returns with the controls and tabs built up to that point.
                Console.WriteLine(_x);
            }
        }
    }
}
