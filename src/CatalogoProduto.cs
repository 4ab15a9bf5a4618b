/*
 * Builds a three-tab sales page. The "CATÁLOGO" tab lists products with line, price-table and text
 * filters. The "CESTA" tab shows details of the tapped product and can add it to a running basket
 * total. The "CHECK-OUT" tab shows that total next to payment and due-date pickers. The
 * constructor reads two rules from the local SQLite parameters, fills the pickers, runs the first
 * query and only then sets lInit. Filter changes go through CONSULTAR into Get_PROD, which
 * rebuilds the SQL and rebinds the list. Sincronizar replaces the local product and document
 * tables from the remote service, refreshes stock balances and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Layouts;
using ZenroRix.Aplicacao;
using ZenroRix.Models;

namespace ZenroRix;

public class CatalogoProduto : TabbedPage
{
    /// <summary>
    /// _db makes every remote call here: the product and document downloads, stock sending and
    /// authentication. btREFRESH is the toolbar button that starts Sincronizar.
    /// </summary>
    private Services.DataService _db; ToolbarItem btREFRESH;
    SearchBar edFIND;
    Label lbTT, lbST;
    CollectionView lstPROD;
    Picker dpTprc;
    Picker dpLin;
    Picker dpCvto;
    Picker dpForma;
    /// <summary>
    /// Holds the rows of the last Get_PROD query. ADD_CESTA looks products up here, so it only
    /// finds items in the list currently shown.
    /// </summary>
    List<Produto> tbPROD;

    Label lblSEL, lblDET;
    Image imgSEL;
    Button btSAVE;
    VerticalStackLayout slDET;

    /// <summary>
    /// The rules stay "" when their parameter row is missing or the read throws. sREGRA_ESTQ "1"
    /// hides balances in the list. sREGRA_TPRC "3" or "4" chooses which price tables the picker
    /// offers.
    /// </summary>
    string sREGRA_ESTQ = "", sREGRA_TPRC = "";

    int _tprc_fil;
    int _lin_fil;

    /// <summary>
    /// Setting SelectedIndex in Get_COMBOS and Get_TPRC raises SelectedIndexChanged during
    /// construction. The handlers ignore those events until this flag turns true at the end of the
    /// constructor.
    /// </summary>
    bool lInit = false;

    /// <summary>
    /// Running basket value. It starts at 0 and only ADD_CESTA changes it, by adding to it.
    /// </summary>
    double nTT_CESTA;

    public CatalogoProduto()
    {
        _db = new Services.DataService();
        edFIND = new SearchBar { Text = "", Placeholder = "Pesquisar" };
        lbTT = new Label { Padding = 10, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Fill, TextColor = Colors.DarkGoldenrod, FontAttributes = FontAttributes.Bold, FontSize = 18, HorizontalTextAlignment = TextAlignment.Center };
        lbST = new Label { Padding =10, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Fill, TextColor = Colors.DarkGoldenrod, FontAttributes = FontAttributes.Bold, FontSize = 16, HorizontalTextAlignment = TextAlignment.Center };
        dpCvto = new Picker();
        dpForma = new Picker();
        tbPROD = new List<Produto>();
        lblSEL = new Label { HorizontalOptions = LayoutOptions.Center, TextColor = Colors.DarkGoldenrod, FontAttributes = FontAttributes.Bold };
        lblDET = new Label { HorizontalOptions = LayoutOptions.Center };
        imgSEL = new Image { Aspect = Aspect.AspectFit };
        btSAVE = new Button { Text = "SALVAR", BackgroundColor = Colors.Transparent, BorderColor = Colors.Transparent, TextColor = Colors.Green };
        slDET = new VerticalStackLayout { Spacing = 10, Padding = 20 };
        Title = "Catálogo";
        sREGRA_ESTQ = "";
        sREGRA_TPRC = "";

        try
        {
            btREFRESH = new ToolbarItem { Text = "Sincronizar", IconImageSource = "download.png" };
            ToolbarItems.Add(btREFRESH);
            // The handler awaits the whole download, so the list is refreshed only after
            // Sincronizar finishes.
            btREFRESH.Clicked += async (s, e) => {await Sincronizar(); };

            dpLin = new Picker { Title = "Linhas", IsVisible = true };
            dpLin.SelectedIndexChanged += dpLin_Select;

            dpTprc = new Picker { Title = "Tabela", IsVisible = true };
            dpTprc.SelectedIndexChanged += dpTprc_Select;

            edFIND.TextChanged += async (s, e) =>
            {
                // One or two typed characters trigger nothing. For example, "ca" is ignored and
                // "cab" queries. Clearing the box to length 0 reloads the unfiltered list.
                if(edFIND.Text.Length >= 3)
                {
                await    CONSULTAR();
                }
                if(edFIND.Text.Length == 0)
                {
                await    CONSULTAR();
                }
            };

            try
            {
            // A missing parameter row makes FirstOrDefault return null, and that rule is then left
            // as "" while the other rule is still read.
            using(SQLite.SQLiteConnection conexao = new SQLite.SQLiteConnection(App.DatabaseLocation, true)){
            // Both rules are compared as strings later: "1" masks the balance in each row, and
            // "3"/"4" choose the price tables Get_TPRC lists.
            sREGRA_ESTQ = conexao.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP!.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_ESTQ")?.sys_valor.Get_Str() ?? "";
            sREGRA_TPRC = conexao.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP!.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_TPRC")?.sys_valor.Get_Str() ?? "";
            }
            }
            catch (Exception)
            {

            
            }

        // Single selection, because the SelectionChanged handler below reads one SelectedItem and
        // opens the detail tab for it.
        lstPROD = new CollectionView
        {
            SelectionMode = SelectionMode.Single,
            ItemTemplate = new DataTemplate(() =>
            {
                var stackLayoutMain = new VerticalStackLayout();
                var lbDESCR = new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Start, FontAttributes = FontAttributes.Bold };
                lbDESCR.SetBinding(Label.TextProperty, new Binding("prod_descr_com"));

                var lbIMG = new Image { Aspect = Aspect.AspectFit, Source = "home.png" };
                // The fixed "home.png" source is replaced by the binding to prod_arq_img. That
                // holds either the placeholder name or the image address written by Sincronizar.
                try { lbIMG.SetBinding(Image.SourceProperty, "prod_arq_img"); }
                catch (Exception) { }

                var IMG = new AvatarView
                {
                    BorderColor = Colors.Grey,
                    Content = lbIMG
                };
                // The avatar's text is bound to prod_badge, while the bound image is its content.
                IMG.SetBinding(AvatarView.TextProperty, new Binding("prod_badge"));
                var grdTT = new Grid();
                grdTT.RowDefinitions.Add(new RowDefinition());
                grdTT.ColumnDefinitions.Add(new ColumnDefinition { Width = 64 });
                grdTT.ColumnDefinitions.Add(new ColumnDefinition());
                grdTT.Add(IMG, 0, 0);
                grdTT.Add(lbDESCR, 1, 0);
                stackLayoutMain.Add(grdTT);

                var lbSALDO = new Label { Margin = 5, HorizontalTextAlignment = TextAlignment.Start };
                // Format "{0: #0}" prints the balance with no decimals. For example, 12.6 is shown
                // after the "Saldo" line as " 13".
                lbSALDO.SetBinding(Label.TextProperty, new Binding("prod_saldo", stringFormat: "Saldo\n{0: #0}"));
                // With rule "1", a masked text is assigned over the bound balance, so every row
                // shows "***" instead of the stock figure.
                if (sREGRA_ESTQ == "1") { lbSALDO.Text = "Saldo\n***"; }
                var lbUND = new Label { Margin = 5, HorizontalTextAlignment = TextAlignment.Center };
                lbUND.SetBinding(Label.TextProperty, new Binding("prod_und_vda", stringFormat: "Und\n{0}"));
                var lbCX = new Label { Margin = 5, HorizontalTextAlignment = TextAlignment.End };
                lbCX.SetBinding(Label.TextProperty, new Binding("prod_fator_cx", stringFormat: "FatorCx\n{0: #0.000}"));
                var lbVDA = new Label { Margin = 5, HorizontalTextAlignment = TextAlignment.End };
                lbVDA.SetBinding(Label.TextProperty, new Binding("prod_preco_tprc", stringFormat: "Preço\n{0: #0.00}"));
                var lbPESO = new Label { Margin = new Thickness(0, 0), HorizontalTextAlignment = TextAlignment.End };
                lbPESO.SetBinding(Label.TextProperty, new Binding("prod_peso_brt", stringFormat: "Peso\n{0: #0.000}Kg"));

                // _tprc_fil is read each time the template builds a row. Rows built while a price
                // table is selected show the price in the fourth column; otherwise that column
                // shows gross weight. Price is 0.00 in the unfiltered query, so it would be
                // meaningless there.
                if (_tprc_fil > 0)
                {
                    var grdPROD = new Grid { Margin = new Thickness(0, 0), HorizontalOptions = LayoutOptions.Fill };
                    grdPROD.RowDefinitions.Add(new RowDefinition());
                    grdPROD.ColumnDefinitions.Add(new ColumnDefinition());
                    grdPROD.ColumnDefinitions.Add(new ColumnDefinition());
                    grdPROD.ColumnDefinitions.Add(new ColumnDefinition());
                    grdPROD.ColumnDefinitions.Add(new ColumnDefinition());
                    grdPROD.Add(lbSALDO, 0, 0);
                    grdPROD.Add(lbUND, 1, 0);
                    grdPROD.Add(lbCX, 2, 0);
                    grdPROD.Add(lbVDA, 3, 0);
                    stackLayoutMain.Add(grdPROD);

                }
                else
                {
                    var grdPROD = new Grid { Margin = new Thickness(0, 0), HorizontalOptions = LayoutOptions.Fill };
                    grdPROD.RowDefinitions.Add(new RowDefinition());
                    grdPROD.ColumnDefinitions.Add(new ColumnDefinition());
                    grdPROD.ColumnDefinitions.Add(new ColumnDefinition());
                    grdPROD.ColumnDefinitions.Add(new ColumnDefinition());
                    grdPROD.ColumnDefinitions.Add(new ColumnDefinition());
                    grdPROD.Add(lbSALDO, 0, 0);
                    grdPROD.Add(lbUND, 1, 0);
                    grdPROD.Add(lbCX, 2, 0);
                    grdPROD.Add(lbPESO, 3, 0);
                    stackLayoutMain.Add(grdPROD);
                }

                var stackLayoutModelo = new VerticalStackLayout { Spacing = 5};
                stackLayoutModelo.Add(new BoxView { HeightRequest = 1 });
                stackLayoutModelo.Add(stackLayoutMain);
                return stackLayoutModelo;
            })
        };
        // Selecting a row fills the CESTA tab and switches to it.
        lstPROD.SelectionChanged += async (s, e) =>
        {
            if ((s as CollectionView).SelectedItem != null)
            {
                App.ProdutoApp = (s as CollectionView).SelectedItem as Produto;
                // The product is read again by company and id instead of using the list row. The
                // detail labels use prod_descr, prod_id_org, NCM and barcode, which are not shown
                // in the list row.
                Produto p1 = DB.GetTable<Produto>().FirstOrDefault(x => x.prod_emp_id == App.EMP.emp_id && x.prod_id == App.ProdutoApp.prod_id);
                if (p1 != null)
                {
                    lblSEL.Text = p1.prod_descr;
                    lblDET.Text = $"Ref: {p1.prod_id_org} NCM: {p1.prod_ncm} EAN: {p1.prod_cod_barra}";
                    try
                    {
                        imgSEL.Source = p1.prod_arq_img;
                    }
                    catch (Exception)
                    {

                    }
                 
                     
                    var btSelItem = new Button 
                    { 
                        Text = "Adicionar", 
                        ImageSource = "add.png", 
                        Margin = 10, 
                        HorizontalOptions=LayoutOptions.Center 
                    };
                    // The product id travels in AutomationId as text. The click handler reads it
                    // back and passes it to ADD_CESTA, so each new button adds only the product it
                    // was built for.
                    btSelItem.AutomationId = p1.prod_id.ToString();
                    btSelItem.Clicked += (f, i) =>
                    {
                        ADD_CESTA((f as Button).AutomationId.Get_Int());
                    };

                    // Clearing first keeps one set of detail controls. The shared labels and image
                    // are moved back in, and the previous button is dropped.
                    slDET.Children.Clear();
                    slDET.Add(lblSEL);
                    slDET.Add(lblDET);
                    slDET.Add(btSelItem);
                    slDET.Add(imgSEL);
                    // Children[1] is the CESTA page, the second page added below.
                    this.CurrentPage = Children[1];
                }
            }
        };

        btSAVE.Clicked += async (s, e) =>
        {
            // A fixed receipt address. On Android it opens inside the app's WebBrowser page; on
            // other platforms it opens in the system launcher.
            string _url = "https://recibo.infinitepay.io/00000000-0000-0000-0000-000000000000";
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                await Aplicacao.Funcoes.NavigateTo(new WebBrowser("Pagamento", _url, "L"));
            }
            else
            {
                await Launcher.OpenAsync(new Uri(_url));
            }
        };
        #region Layouts
        Aplicacao.Funcoes.Get_Int(DeviceDisplay.MainDisplayInfo.Height);
        var pgCATL = new ContentPage
        {
            Title = "CATÁLOGO",
            IconImageSource = "produto.png",
            Content = new ScrollView
            {
                Margin = 0,
                VerticalScrollBarVisibility =ScrollBarVisibility.Always,
                Content = new FlexLayout
                {
                    Direction = FlexDirection.Row,
                    Children =
                    {
                        new VerticalStackLayout
                        {
                            Spacing = 10,
                            Children ={ 
                                new Grid
                                {
                                    // Two-by-two header. The shared Add(view, column, row)
                                    // extension puts the line picker at column 0 row 0 and the
                                    // price-table picker at column 1 row 0, then the search box at
                                    // column 0 row 1 and the subtotal label at column 1 row 1.
                                    RowDefinitions = {
                                        new RowDefinition(),
                                        new RowDefinition (),
                                    },
                                    ColumnDefinitions =
                                    {
                                        new ColumnDefinition { },
                                        new ColumnDefinition { },
                                    },
                                    Children =
                                    {
                                        { dpLin, 0,0 },
                                        { dpTprc, 1, 0},
                                        { edFIND,0,1 },
                                        { lbST,1,1 }
                                    }
                                }
                                
                            }
                        },
                        new Grid 
                        { 
                            HeightRequest = Aplicacao.Funcoes.ResizeWindow(500),
                            Children = 
                            {
                                lstPROD

                            }
                        }
                    }
                }
            }
        };

        var pgCADT = new ContentPage
        {
            Title = "CESTA",
            IconImageSource = "basket.png",
            Content = new ScrollView
            {
                Content = new FlexLayout
                {
                    Direction = FlexDirection.Row,
                    Children ={ 
                        new VerticalStackLayout
                        {
                            Spacing = 10, 
                            Children ={
                                slDET
                            }
                        },
                    }
                }
            }
        };

        var pg3 = new ContentPage
        {
              Title = "CHECK-OUT",
            IconImageSource = "check.png",
            Content = new ScrollView
            {
                Content = new FlexLayout
                {
                    Direction = FlexDirection.Row,
                    Children ={
                        new VerticalStackLayout
                        {
                            Spacing = 10,
                            Children ={
                                lbTT,
                                new Label { Text = "FORMA DE PAGAMENTO"},
                                dpForma,
                                new Label { Text = "CONDIÇÃO DE VENCIMENTO"},
                                dpCvto,
                                btSAVE
                            }
                            
                        },
                    }
                }
            }
        };



        // Add the pages to the TabbedPage in the order you want them to appear
        Children.Clear();
        // The order fixes the tab indexes: 0 is the catalogue, 1 is the basket detail used by the
        // selection handler, and 2 is checkout.
        Children.Add(pgCATL);
        Children.Add(pgCADT);
        Children.Add(pg3);

        #endregion

        Get_COMBOS();
        Get_TPRC();
        CONSULTAR();

        // Set last. If anything above throws, the catch swallows it, the flag stays false and
        // picker changes never filter.
        lInit = true;
        }
        catch (Exception)
        {

            
        }
    }

    private async void dpLin_Select(object sender, EventArgs e)
    {
        try
        {
            if(lInit){
        _lin_fil =(dpLin.SelectedItem as string).Split('.')[0].Get_Int();
       await CONSULTAR();
            }

        }
        catch (Exception)
        {

            
        }

    }

    private void dpTprc_Select(object sender, EventArgs e)
    {
        try
        {
            if(lInit){
        // Same parsing as the line picker. A new table id changes both the query shape in Get_PROD
        // and the column layout of rows built afterwards.
        _tprc_fil =(dpTprc.SelectedItem as string).Split('.')[0].Get_Int();
       CONSULTAR();
            }

        }
        catch (Exception)
        {

            
        }

    }

    private async Task HideKeyboard()
    {
        try
        {
            // The search keyboard is hidden only on iOS. Other platforms skip the call.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                await edFIND.HideSoftInputAsync(CancellationToken.None);
            }

        }
        catch (Exception)
        {

            
        }
    }
    /// <summary>
    /// Clears the basket detail labels, repaints both total labels and re-runs the product query
    /// with the current search text. Every filter change and sync ends here.
    /// </summary>
    public async Task CONSULTAR()
    {
        try{
        lblDET.Text = "";
        lblSEL.Text = "";
        // Format "c2" writes the total as currency with two decimals in the current culture.
        lbST.Text = nTT_CESTA.ToString("c2");
        lbTT.Text = nTT_CESTA.ToString("c2");
        await Get_PROD(edFIND.Text);
        }
        catch (Exception)
        {
            
            
        }
    }

    public void Get_COMBOS()
    {
        try{
        List<LinProd> l2 = DB.GetTable<LinProd>().ToList();
        if (l2 != null)
        {
            l2 = l2.Where(x => x.lin_emp_id == App.EMP!.emp_id).ToList();
            List<string> l1 = new List<string>();
            l1.Add("0.Todos");
            foreach (var item in l2)
            {
                l1.Add($"{item.lin_id}.{item.lin_descr}");
            }
            dpLin.ItemsSource = l1;
            dpLin.SelectedIndex = 0;
        }

        List<FormaPgto>? l3 = DB.GetTable<FormaPgto>().ToList();
        if (l3 != null)
        {
            l3 = l3.Where(x => x.fpg_emp_id == App.EMP!.emp_id).ToList();
            // These two pickers hold the model objects themselves and show the description through
            // ItemDisplayBinding. Index 0 selects the first company entry, and with an empty list
            // no item is selected.
            dpForma.ItemsSource = l3;
            dpForma.ItemDisplayBinding = new Binding("fpg_descr");
            dpForma.SelectedIndex = 0;
        }

        List<CondVcto>? l4 = DB.GetTable<CondVcto>().ToList();
        if (l4 != null)
        {
            l4 = l4.Where(x => x.cvto_emp_id == App.EMP!.emp_id).ToList();
            dpCvto.ItemsSource = l4;
            dpCvto.ItemDisplayBinding = new Binding("cvto_descr");
            dpCvto.SelectedIndex = 0;
        }

        }
        catch (Exception _e)
        {
            
            // Any failure is written to the console only; the pickers filled before it keep their
            // items.
            Console.WriteLine( _e.Message);
        }
    }

    private void ADD_CESTA(int _prod_id)
    {
        try{
        // The product is searched only in tbPROD, the current list. If a later query dropped it,
        // the click adds nothing.
        Produto _item = tbPROD.FirstOrDefault(x => x.prod_emp_id == App.EMP!.emp_id && x.prod_id == _prod_id);
        if(_item != null){
            // Value added is box factor times table price. For example, factor 12 and price 2.50
            // add 30.00. In the unfiltered query the price column is 0.00, so the total does not
            // change.
            nTT_CESTA = nTT_CESTA + (_item.prod_fator_cx * _item.prod_preco_tprc);
        lbST.Text = nTT_CESTA.ToString("c2");
        lbTT.Text = nTT_CESTA.ToString("c2");
        }
        }
        catch (Exception)
        {

            
        }
    }
    public void Get_TPRC()
    {
        try{
        // Price-table ids used by the local clients, with duplicates removed. This set is read
        // from every client row, not only the current company's.
        var l1 = DB.GetTable<Cliente>().ToList().Select( x=> x.cli_tprc_id).Distinct();

        List<TabPreco>? l2 = DB.GetTable<TabPreco>().ToList();
        if (l2 != null)
        {
            l2 = l2.Where(x => x.tprc_emp_id == App.EMP!.emp_id).ToList();
            List<string> l3 = new List<string>();
            l3.Add("0.Todos");
            if(sREGRA_TPRC == "3") {
                foreach (var item in l2)
                {
                    if(l1.Contains(item.tprc_id)){
                   l3.Add($"{item.tprc_id}.{item.tprc_descr}");
                    }
                }
            }
            if(sREGRA_TPRC == "4") {
                foreach (var item in l2)
                {
                   l3.Add($"{item.tprc_id}.{item.tprc_descr}");
                }
            }

            dpTprc.ItemsSource = l3;
            dpTprc.SelectedIndex = 0;
        }
        }
        catch (Exception _e)
        {
            Console.WriteLine( _e.Message);
        }
    }

    /// <summary>
    /// Builds one of two SELECTs that return the same Produto columns. It then replaces tbPROD and
    /// the list source with the result, so the selection and ADD_CESTA both see the new rows.
    /// </summary>
    public async Task Get_PROD(string nome)
    {
        try{
// The text is upper-cased before it goes into the LIKE pattern. For example, "cab" becomes
// "%CAB%".
nome = nome.ToUpper();
bool vTprc = _tprc_fil > 0;
// Only one parameter is passed. It stays "" when there is no search text, because no "?"
// placeholder is added then.
object vArg = "";

        using(SQLite.SQLiteConnection conexao = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
        {
    StringBuilder vSql = new StringBuilder();
    if(vTprc){
    vSql.Clear();
    vSql.AppendLine("SELECT");
    vSql.AppendLine("     p.prod_emp_id");
    vSql.AppendLine("    ,p.prod_id");
    vSql.AppendLine("    ,p.prod_id_org");
    vSql.AppendLine("    ,p.prod_descr");
    vSql.AppendLine("    ,p.prod_abrev");
    vSql.AppendLine("    ,p.prod_descr_com");
    vSql.AppendLine("    ,p.prod_cod_barra");
    vSql.AppendLine("    ,p.prod_ncm");
    vSql.AppendLine("    ,p.prod_und_vda");
    vSql.AppendLine("    ,p.prod_saldo");
    vSql.AppendLine("    ,p.prod_fator_cx");
    vSql.AppendLine("    ,p.prod_peso_liq");
    vSql.AppendLine("    ,p.prod_peso_brt");
    vSql.AppendLine("    ,p.prod_compr");
    vSql.AppendLine("    ,p.prod_altura");
    vSql.AppendLine("    ,p.prod_largura");
    vSql.AppendLine("    ,p.prod_volume");
    vSql.AppendLine("    ,p.prod_dimensoes");
    vSql.AppendLine("    ,p.prod_arq_img");
    vSql.AppendLine("    ,p.prod_badge");
    vSql.AppendLine("    ,p.flag_cor");

    // With a price table, the table's sale price fills prod_preco_tprc.
    vSql.AppendLine("    ,t.tprc_prc_vda as prod_preco_tprc");
    vSql.AppendLine("FROM");
    vSql.AppendLine("      TabPrecoP t");
    // The inner join keeps only products that have a price row in the chosen table, so products
    // without one disappear from the list.
    vSql.AppendLine("Inner Join Produto p on p.prod_emp_id = t.tprc_prod_emp_id and p.prod_id = t.tprc_prod_id");
    vSql.AppendLine("WHERE");
    vSql.AppendLine($"    tprc_tprc_emp_id = {App.EMP!.emp_id}");
    vSql.AppendLine($"And tprc_tprc_id     = {_tprc_fil}");
    vSql.AppendLine($"And tprc_prod_emp_id = {App.EMP!.emp_id}");
        if(_lin_fil > 0){
    vSql.AppendLine($"And prod_lin_id     = {_lin_fil}");
        }
    // Emptiness is tested on the trimmed text, but the untrimmed text is placed in the pattern, so
    // surrounding spaces are kept inside the % wildcards.
    if(!nome.Trim().Vazio()){
    vSql.AppendLine("And prod_descr like ?");
    vArg = $"%{nome}%";
    }
    }
    else{

    vSql.Clear();
    vSql.AppendLine("SELECT");
    vSql.AppendLine("     p.prod_emp_id");
    vSql.AppendLine("    ,p.prod_id");
    vSql.AppendLine("    ,p.prod_id_org");
    vSql.AppendLine("    ,p.prod_descr");
    vSql.AppendLine("    ,p.prod_abrev");
    vSql.AppendLine("    ,p.prod_descr_com");
    vSql.AppendLine("    ,p.prod_cod_barra");
    vSql.AppendLine("    ,p.prod_ncm");
    vSql.AppendLine("    ,p.prod_und_vda");
    vSql.AppendLine("    ,p.prod_saldo");
    vSql.AppendLine("    ,p.prod_fator_cx");
    vSql.AppendLine("    ,p.prod_peso_liq");
    vSql.AppendLine("    ,p.prod_peso_brt");
    vSql.AppendLine("    ,p.prod_compr");
    vSql.AppendLine("    ,p.prod_altura");
    vSql.AppendLine("    ,p.prod_largura");
    vSql.AppendLine("    ,p.prod_volume");
    vSql.AppendLine("    ,p.prod_dimensoes");
    vSql.AppendLine("    ,p.prod_arq_img");
    vSql.AppendLine("    ,p.prod_badge");
    vSql.AppendLine("    ,p.flag_cor");
    // Without a price table, every row gets a price of 0.00. The row template then shows weight
    // instead of price.
    vSql.AppendLine("    ,0.00 as prod_preco_tprc");
    vSql.AppendLine("FROM");
    vSql.AppendLine("      Produto p");
    vSql.AppendLine("WHERE");
    vSql.AppendLine($"    prod_emp_id = {App.EMP!.emp_id}");

if(_lin_fil > 0){
    vSql.AppendLine($"And prod_lin_id     = {_lin_fil}");
}
    if(!nome.Trim().Vazio()){
    vSql.AppendLine("And prod_descr like ?");
    vArg = $"%{nome}%";
    }
}

    // The company id, line id and table id are written into the SQL text. Only the name pattern is
    // bound as a parameter.
    tbPROD = conexao.Query<Produto>(vSql.ToString(), vArg);
    lstPROD.ItemsSource = tbPROD;
        }

await HideKeyboard();

        }
        catch (Exception _e)
        {
            Console.WriteLine(_e.Message);
        }
    }


    /// <summary>
    /// Replaces the local catalogue in stages: products, then product images, then stock balances.
    /// Each stage has its own popup. Whatever happens, CONSULTAR runs at the end so the list
    /// reflects the tables.
    /// </summary>
    public async Task Sincronizar()
    {
        try
        {
            using (SQLite.SQLiteConnection conexao = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {

                Aplicacao.Funcoes.ShowPopup("Sincronizar Produtos", "Aguarde...", true, true);
                var _list = await _db.Get_Data("produto", "");
                var _lista = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Produto>>(_list);
                // A null result ends the sync before any local table is dropped, and the catch
                // shows the message.
                if (_lista == null)
                {
                    throw new Exception("Lista de produtos não recebida.");
                }

                // Dropping and recreating the table removes products the server no longer sends.
                // The downloaded list is then inserted as one batch.
                conexao.DropTable<Produto>();
                conexao.CreateTable<Produto>();
                conexao.InsertAll(_lista, true);

            foreach(var _item in _lista)
            {
                // Every product first gets the placeholder image name. Products that later match a
                // document get a real address below, and the rest keep the placeholder.
                _item.prod_arq_img = "produto.png";
            }
            DB.UpdateAll<Produto>(ref _lista);

                Aplicacao.Funcoes.HidePopup();
                Aplicacao.Funcoes.ShowPopup("Sincronizar Imagens", "Aguarde...", true, true);
                // Only document rows linked to products are fetched. The local DocArq table is
                // replaced the same way as the product table.
                List<DocArq> _doc = Aplicacao.Utils.DatatableToList<DocArq>(await _db.Query($"SELECT * FROM DOC_ARQ WHERE DOC_LNK_TIPO = 'PRODUTO'"));
                conexao.DropTable<DocArq>();
                conexao.CreateTable<DocArq>();
                conexao.InsertAll(_doc, true);


                foreach (var _item in _doc)
                {
                    // doc_lnk_id is converted to the product id. Documents whose product is
                    // missing or belongs to another company are skipped.
                    int _lnk_id = _item.doc_lnk_id.Get_Int();
                    Produto _p = DB.GetTable<Produto>().FirstOrDefault(x => x.prod_emp_id == App.EMP!.emp_id && x.prod_id == _lnk_id);
                    if (_p != null)
                    {
                        if(!_item.doc_arq.Vazio()){
                        // The address is built from the user's tenant id and the document's file
                        // path. Both the address and its downloaded Base64 content are stored on
                        // the product.
                        string _url = "https://" + App.USR!.usr_tenant_id + ".brilera.example/gestor/" + _item.doc_arq;
                        string? _bin = await Aplicacao.Utils.ImageUrlToBase64(_url);
                        _p.prod_arq_img = _url;
                        _p.prod_imagem = _bin;
                        DB.Update<Produto>(ref _p);
                        }
                    }
                }

                var _prod_estq = new List<ProdutoEstoque>();
                foreach(var _prod_item in _lista){
                // Each product goes to the stock request with balance 0 and the current branch's
                // origin id. The reply fills in the real balances.
                _prod_estq.Add(new ProdutoEstoque(){prod_emp_id = _prod_item.prod_emp_id, prod_id = _prod_item.prod_id, prod_id_org = _prod_item.prod_id_org, prod_fil_id_org = App.FIL!.fil_id_org, prod_saldo = 0});
                }

                // A non-empty return is the error text from GET_ESTOQUE_PROD. The products and
                // images are already saved, so only the balance update is reported as failed.
                if(!(await GET_ESTOQUE_PROD(_prod_estq)).Vazio())
                {
                Aplicacao.Funcoes.HidePopup();
                Aplicacao.Funcoes.Aviso("*** ESTOQUE NÃO ATUALIZADO ***");
                }
                else{
                Aplicacao.Funcoes.HidePopup();
                }

            }
        }
        catch (Exception _erro)
        {
        // Any failure hides the open popup and shows the exception text. Tables already replaced
        // before the failure stay replaced.
        Aplicacao.Funcoes.HidePopup();
            Aplicacao.Funcoes.Aviso("Erro na Carga de Produtos. Verifique Conexão !!! " + _erro.Message);
        }

        await CONSULTAR();
    } 

    private async Task<string> GET_ESTOQUE_PROD_TOTVS(List<ProdutoEstoque> _prod_estq)
    {
        string _ret = "";
        try
        {
            if (Aplicacao.Funcoes.IsConnected())
            {
                string _url = "";
                string _tk = "";
                string _user = "";
                string _pass = "";
                string _type = "";
                using (SQLite.SQLiteConnection conexao = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                {
                    // Every parameter is read with FirstOrDefault and no null check. A missing row
                    // throws here, and the catch returns that exception's message.
                    _url = conexao.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP!.emp_id && p.sys_tabela == "API" && p.sys_campo == "TOTVS_IP").sys_valor.Get_Str();
                    _tk = conexao.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP!.emp_id && p.sys_tabela == "API" && p.sys_campo == "TOTVS_TK").sys_valor.Get_Str();
                    _user = conexao.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP!.emp_id && p.sys_tabela == "API" && p.sys_campo == "TOTVS_USER").sys_valor.Get_Str();
                    _pass = conexao.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP!.emp_id && p.sys_tabela == "API" && p.sys_campo == "TOTVS_PASS").sys_valor.Get_Str();
                    _type = conexao.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP!.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_AUTH_ESTOQUE").sys_valor.Get_Str();
                    string _estoque = conexao.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP!.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "URL_ESTOQUE").sys_valor.Get_Str();
                    conexao.Close();
                }

                Models.Totvs.Totvs_Token token = new();
                // The auth type maps "1" to an empty token type, "2" to "basic" and "3" to
                // "bearer". Only "3" calls the authentication service; the other types send the
                // request with an empty access token.
                if (_type == "1")
                {
                    token.token_type = "";
                }
                if (_type == "2")
                {
                    token.token_type = "basic";
                }
                if (_type == "3")
                {
                    token.token_type = "bearer";
                }
                token.access_token = "";

                Aplicacao.Funcoes.Aviso(
                    "Aguarde. Autenticando Servidor ..."
                    );

                if (_type == "3")
                {
                    Aplicacao.Funcoes.ShowPopup("Sincronizar Estoque", "Aguarde...", true, true);
                    token = await _db.Totvs_Auth(_url, _tk, _user, _pass);
                    // A failed login records a message but does not stop. The stock request below
                    // still runs, and a later message or exception replaces this one.
                    if (token.access_token.Vazio())
                    {
                        _ret = "USUÁRIO TOTVS NÃO AUTENTICADO OU SERVIÇO OFF-LINE";
                    }
                }

                Aplicacao.Funcoes.HidePopup();

                Aplicacao.Funcoes.Aviso("Aguarde. Enviando Solicitação ...");

                var estoqueList = await _db.Enviar_ProdutoEstoque(_prod_estq);
                if(estoqueList.produtoestoque.Count == 0)
                {
                _ret = "API DE ESTOQUE NÃO VERIFICADA\nVERIFIQUE SUA INTERNET OU ENTRE EM CONTATO COM O DEPTO DE TI !";
                }
                // Each returned balance is written to the local product with the same company and
                // id. Rows with no local match are ignored.
                foreach(var _item in estoqueList.produtoestoque)
                {
                    using(SQLite.SQLiteConnection conexao = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                    {
                        var _PROD = conexao.Table<Produto>().Where(p => p.prod_emp_id == _item.prod_emp_id && p.prod_id == _item.prod_id).FirstOrDefault();
                        if(_PROD != null){
                            _PROD.prod_saldo = _item.prod_saldo;
                            DB.Update<Produto>(ref _PROD);
                        }
                    }
                }

                Aplicacao.Funcoes.HidePopup();
            }
        }
        catch (Exception ex)
        {
            _ret = ex.Message;
        }

        // The popup is hidden again here so that it also closes when the connection check fails or
        // an exception was thrown.
        Aplicacao.Funcoes.HidePopup();

        return _ret;
    }

    /// <summary>
    /// Sends the stock request and writes each returned balance onto the matching local product. It
    /// returns "" on success or when offline, and returns the message when the server sends no rows,
    /// the call fails or an exception is thrown.
    /// </summary>
    private async Task<string> GET_ESTOQUE_PROD(List<ProdutoEstoque> _prod_estq)
    {
        string _ret = "";
        try
        {
            if (Aplicacao.Funcoes.IsConnected())
            {
                Aplicacao.Funcoes.ShowPopup(
                    "Aguarde. Enviando Solicitação ...",
                    ""
                    , true, true);

                // _prod_estq carries one entry per downloaded product with balance 0. The
                // service's answer holds the balances to store.
                var estoqueList = await _db.Enviar_ProdutoEstoque(_prod_estq);
                if(estoqueList.produtoestoque.Count == 0)
                {
                _ret = "API DE ESTOQUE NÃO VERIFICADA\nVERIFIQUE SUA INTERNET OU ENTRE EM CONTATO COM O DEPTO DE TI !";
                }
                // A new connection is opened for each returned item, only to find its local
                // product. An exception partway leaves the earlier balances already saved.
                foreach(var _item in estoqueList.produtoestoque)
                {
                    using(SQLite.SQLiteConnection conexao = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                    {
                        var _PROD = conexao.Table<Produto>().Where(p => p.prod_emp_id == _item.prod_emp_id && p.prod_id == _item.prod_id).FirstOrDefault();
                        if(_PROD != null){
                            _PROD.prod_saldo = _item.prod_saldo;
                            DB.Update<Produto>(ref _PROD);
                        }
                    }
                }

                // The popup is hidden only on the connected path. Sincronizar hides it again in
                // both of its branches.
                Aplicacao.Funcoes.HidePopup();
            }
        }
        catch (Exception ex)
        {
            _ret = ex.Message;
        }

        return _ret;

    }
}

/// <summary>
/// The (view, column, row) form of a Grid's collection initializer, which MAUI no longer has.
/// </summary>
static class GridChildren
{
    /// <summary>
    /// Attaches the view, then sets its column before its row, matching the { view, column, row }
    /// entries used in the grid initializers above. The cast throws for a view that is not a
    /// BindableObject.
    /// </summary>
    public static void Add(this IList<IView> children, IView view, int column, int row)
    {
        children.Add(view);
        Grid.SetColumn((BindableObject)view, column);
        Grid.SetRow((BindableObject)view, row);
    }
}
