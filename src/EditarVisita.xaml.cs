/*
 * Builds and runs a tabbed form for creating or editing one visit, which is held in the shared
 * App.VIS object, and stores it with its product lines in the local SQLite database. The
 * constructor builds three tabs, wires the events and then calls Get_VIS. Get_VIS either loads the
 * current App.VIS into the controls or starts a new one through New_VIS, and it records a GPS fix.
 * Saving copies the control values back into App.VIS and inserts or updates it. Product lines are
 * saved against App.VIS.vis_id, so a new visit is saved first when a product is added before it
 * has an id. Edits by level "1" users are blocked once vis_flg_send is "S".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Devices.Sensors;

using ZenroRix.Models;
using ZenroRix.Services;
using ZenroRix.Aplicacao;

namespace ZenroRix;

/// <summary>
/// Tabbed page with three tabs: visit header, product lines, and the save, signature and cancel
/// actions. All edits go to the shared App.VIS instance, so the caller must set App.VIS (and
/// App.CLI for a new visit) before opening it.
/// </summary>
public class EditarVisita : TabbedPage
{
	private DataService _db;

    Label vis_cli_nome;
    SearchBar edFIND_CLI;
    Picker dpCli;
    Button btSign;

    Label vis_id, vis_vis_id;
	Picker vis_tipo, vis_status;
    DatePicker vis_data, vis_dta_fin;
    Editor vis_obs, vis_obs_gestor;

    SearchBar edPROD_DESCR;
    Picker dpProd;
    Entry prod_qtde;
    Entry prod_id_forn;
    Stepper prod_qtde_st;
    Button btSALVAR_PROD, btEXCLUIR_PROD;

    Button btSALVAR, btCANCELAR;

    Grid gridVda;
    ListView lstVISP;

    /// <summary>
    /// Last GPS fix taken by GravarPosicaoGPS. These stay 0 when no fix was obtained, and
    /// SALVAR_VIS copies them into the visit as they are.
    /// </summary>
    double _lat = 0;
    double _lng = 0;

    public EditarVisita()
    {
        _db = new DataService();

        //TabVendas
        vis_cli_nome = new Label { Text = "", FontSize = 16, FontAttributes = FontAttributes.Bold };
        edFIND_CLI = new SearchBar { Placeholder = "Informe Código ou Descrição" };
        dpCli = new Picker { FontSize = 16, IsVisible = true };
        btSign = new Button { ImageSource = "edit.png", Text = "OBTER ASSINATURA", BorderWidth=0, HorizontalOptions = LayoutOptions.Center }; 
        
        vis_id = new Label { Text = "", FontSize = 20, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End };
        vis_vis_id = new Label { Text = "", FontSize = 20, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End };
        vis_tipo = new Picker { IsVisible = true };
        vis_status = new Picker { IsVisible = true, IsEnabled = false };
        vis_data = new DatePicker { Date = DateTime.Now, IsEnabled = false, Format = "dd/MM/yyyy" };
        vis_dta_fin = new DatePicker { Date = DateTime.Now, IsEnabled = false, Format = "dd/MM/yyyy" };
        vis_obs = new Editor { Text = "", AutoSize = EditorAutoSizeOption.TextChanges };
        vis_obs_gestor = new Editor { Text = "", AutoSize = EditorAutoSizeOption.TextChanges };


        edPROD_DESCR = new SearchBar { Placeholder = "Informe Código ou Descrição" };
        dpProd = new Picker { FontSize = 16, IsVisible = true };
        prod_qtde = new Entry {Keyboard=Keyboard.Numeric, Text="1"};
        prod_id_forn = new Entry { Keyboard = Keyboard.Default, Text = "", Placeholder = "Cod.Cliente" };
        prod_qtde_st = new Stepper { Increment = 1, HorizontalOptions = LayoutOptions.Fill };
		btSALVAR_PROD = new Button { Text = "Incluir", ImageSource="add.png", Margin = new Thickness(0, 0), BorderColor = Color.Parse("Transparent") };
        btEXCLUIR_PROD = new Button { Text = "Excluir", ImageSource = "delete.png", Margin = new Thickness(0, 0), BorderColor = Color.Parse("Transparent") };

        btSALVAR = new Button { Text = "SALVAR VISITA", ImageSource="check.png", Margin = new Thickness(0, 10, 0, 0), BorderColor = Color.Parse("Transparent") };
        btCANCELAR = new Button { Text = "CANCELAR EDIÇÃO", ImageSource = "remove.png", Margin = new Thickness(0, 10, 0, 0), BorderColor = Color.Parse("Transparent") };

        Title = "Editar Visita";

        try
        {
            vis_cli_nome.Text = App.VIS.vis_cli_nome;

            // A vis_id of 0 means the visit has not been stored yet. Get_VIS makes the same test
            // to choose between loading and New_VIS.
            if (App.VIS.vis_id == 0){ Title = "NOVA VISITA"; }

            // Only users whose service level parses to 3 can type manager observations. Other
            // users see the text read-only.
            vis_obs_gestor.IsEnabled = Funcoes.Get_Int(App.USR.usr_nivel_serv) == 3;

            btSALVAR.Clicked += async (s, e) =>
            {
                // Passing true marks the visit as finished (vis_flg_end = "S"), which also stops
                // the warning in OnDisappearing. The page is closed only when the insert or update
                // succeeded.
                if (await SALVAR_VIS(true))
                {
                    await Funcoes.Mensagem("*** VISITA SALVA ***", "ATENÇÃO");
                    await Navigation.PopAsync();
                }
                else { await Funcoes.Mensagem("*** VISITA NÃO SALVA. VERIFIQUE INFORMAÇÕES DAS ABAS ***", "ATENÇÃO"); }
            };

            btCANCELAR.Clicked += async (s, e) =>
            {
                if (await Funcoes.Sn("CANCELAR EDIÇÃO", "Confirma o Cancelamento da Visita"))
                {
                    // Leaving is refused only for a visit already sent (vis_flg_send "S") when the
                    // user level is not "3". Confirming the cancel does not undo product lines
                    // already written by SALVAR_PROD.
                    if (App.VIS.vis_flg_send != "S" || App.USR.usr_nivel_serv == "3"){ await Navigation.PopAsync(); }
                    else{ await Funcoes.Mensagem("*** VISITA JÁ INTEGRADA. AÇÃO INVÁLIDA ***", "ATENÇÃO"); }
                }
            };

            btSign.Clicked += async (s, e) =>
            {
                // The signature page needs a stored visit id, so it opens only after the visit has
                // been saved at least once.
                if (App.VIS.vis_id > 0)
                {
                    await Funcoes.NavigateTo(new Foto("vis", "ASSINATURA VISITA"));
                }
                else{ await Funcoes.Mensagem("VISITA AINDA NÃO FOI ENVIADA !", "ATENÇÃO"); }
            };

            var gridCab = new Grid{ 
                RowDefinitions = { new RowDefinition(), new RowDefinition(), new RowDefinition(), new RowDefinition() },
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
            };
            gridCab.Add(new Label { Text="CLIENTE", HorizontalOptions = LayoutOptions.Start }, 0, 0);
            gridCab.Add(new Label { Text="NÚMERO", HorizontalOptions = LayoutOptions.End}, 1, 0);
            gridCab.Add(vis_cli_nome, 0, 1);
            gridCab.Add(vis_id, 1, 1);
            gridCab.Add(new Label { Text="TIPO", HorizontalOptions = LayoutOptions.Start  }, 0,  2);
            gridCab.Add(new Label { Text="STATUS", HorizontalOptions = LayoutOptions.Start  }, 1,  2);
            gridCab.Add(vis_tipo, 0, 3);
            gridCab.Add(vis_status, 1, 3);

            var MasterVend = new ScrollView
            {
                Content = new VerticalStackLayout
                {
                    Spacing = 5, Padding = new Thickness(5),
                    Children =
                    {
                        gridCab,
                        edFIND_CLI,
                        new Label {Text="Cliente"},
                        dpCli,
                        gridVda,
                        new Grid{ 
                            Children ={ 
                                new Label {Text="CHECK-IN", HorizontalOptions = LayoutOptions.Start},
                                new Label {Text="CHECK-OUT", HorizontalOptions = LayoutOptions.End },
                            }
                        },
                        new Grid{ 
                            Children ={ 
                                vis_data, vis_dta_fin
                            }
                        },
                        new Label {Text="OBSERVAÇÕES"}, 
                        vis_obs,
                        new Label {Text="OBSERVAÇÕES - GESTOR"}, 
                        vis_obs_gestor
                    }
                }
            };

            // The client list reloads once the search text has more than 3 characters, or when it
            // is cleared. For example "Jo" keeps the current list, "Joao" filters it and ""
            // restores the full list. This avoids querying on every one- to three-letter
            // keystroke.
            edFIND_CLI.TextChanged += (s, e) => {
                if (edFIND_CLI.Text.Length > 3) { CarregarCLI(); }
                if (edFIND_CLI.Text.Length == 0) { CarregarCLI(); }
            };

             edPROD_DESCR.TextChanged += (s, e) => {
                if (edPROD_DESCR.Text.Length > 3) { CarregarPROD(); }
                if (edPROD_DESCR.Text.Length == 0) { CarregarPROD(); }
            };

             // Picking another product resets the quantity to 1. The null check skips the event
             // raised when ItemsSource is replaced.
             dpProd.SelectedIndexChanged += (s, e) => {
                 if (dpProd.SelectedItem == null){ return; }
                 prod_qtde.Text = "1";
             };

             Utils.AddMask(prod_qtde, "currency");

             // The stepper only writes into the text entry, formatted with two decimals (2 becomes
             // "2.00" with the culture's separator). Typing in the entry does not move the
             // stepper.
             prod_qtde_st.ValueChanged += (s, e) =>
             {
                 prod_qtde.Text = e.NewValue.ToString("#0.00");
             };

             var line1 = new Grid
             {
                 RowDefinitions = { new RowDefinition() },
                 ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() }
             };
             line1.Add(prod_qtde, 0, 0);
             line1.Add(prod_qtde_st, 1, 0);
             line1.Add(prod_id_forn, 2, 0);

             var line2 = new Grid { HorizontalOptions = LayoutOptions.Fill,
                 RowDefinitions = { new RowDefinition() },
                 ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
             };
             line2.Add(btSALVAR_PROD, 0, 0);
             line2.Add(btEXCLUIR_PROD, 1, 0);

             btSALVAR_PROD.Clicked += async (s, e) =>
             {
                 // Nothing is saved without a product. The unit value is always sent as 0 from
                 // here, and the quantity text is converted with Funcoes.Get_Number.
                 if (dpProd.SelectedItem == null) { await Funcoes.Mensagem("SELECIONE PRODUTO", "ATENÇÃO"); return; }

                 var prod_id = (dpProd.SelectedItem as Produto).prod_id;
                await SALVAR_PROD(prod_id, Funcoes.Get_Number(prod_qtde.Text), 0, prod_id_forn.Text);
             };

             btEXCLUIR_PROD.Clicked += async (s, e) =>
             {
                await EXCLUIR_PROD();
             };

             lstVISP = new ListView
             {
                 HasUnevenRows = true, SeparatorVisibility = SeparatorVisibility.None,
                 ItemTemplate = new DataTemplate(() =>
                 {
                     var labPROD_ID = new Label { FontAttributes = FontAttributes.Bold };
                     labPROD_ID.SetBinding(Label.TextProperty, new Binding("visp_prod_id"));

                     var labPROD_ID_FORN = new Label();
                     labPROD_ID_FORN.SetBinding(Label.TextProperty, new Binding("visp_prod_id_forn"));

                    var FLAG = new CheckBox();
                    FLAG.HorizontalOptions = LayoutOptions.End;
                    FLAG.WidthRequest = 50;
                    // CheckBox.IsChecked binds two-way by default, so ticking a row sets _flag on
                    // that VisitaProd item. EXCLUIR_PROD later reads that flag to decide what to
                    // delete.
                    FLAG.SetBinding(CheckBox.IsCheckedProperty, "_flag");

                    var line1 = new Grid
                    {
                        RowDefinitions = { new RowDefinition() },
                        ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() }
                    };
                    line1.Add(labPROD_ID, 0, 0);
                    line1.Add(labPROD_ID_FORN, 1, 0);
                    line1.Add(FLAG, 2, 0);


                     var labPROD_DESCR = new Label {
                         FontAttributes = FontAttributes.Bold
                     };

                     labPROD_DESCR.SetBinding(Label.TextProperty, new Binding("visp_prod_descr"));

                    var labLINHA = new Label {
                         FontAttributes = FontAttributes.Bold, HorizontalOptions=LayoutOptions.Start
                     };
                     // Shows the quantity without decimals, for example 2 is shown as "Qt 2".
                     labLINHA.SetBinding(Label.TextProperty, "visp_qtde", stringFormat: "Qt {0:#0}");

                    var line2 = new Grid
                    {
                        RowDefinitions = { new RowDefinition(), new RowDefinition() },
                        ColumnDefinitions = { new ColumnDefinition() }
                    };
                    line2.Add(labPROD_DESCR, 0, 0);
                    line2.Add(labLINHA, 0, 1);

                     return new ViewCell
                     {
                         View = new VerticalStackLayout
                         {
                             Children = { line1, line2 , new BoxView { HeightRequest = 1 } }
                         }
                     };
                 })
             };

             var tabSearchProd = new VerticalStackLayout {
                 Spacing = 5,
                 Children = {
                     edPROD_DESCR,
                     new Label {Text="Produtos"},
                     dpProd,
                     new Label {Text="Quantidade"},
                     line1,
                     line2,
                     new Label {Text="PRODUTOS"},
                     lstVISP
                 }
             };

             var tabTotal = new VerticalStackLayout { Spacing = 10, Children = { 
                    btSALVAR, new BoxView { HeightRequest = 1 },
                    btSign, new BoxView { HeightRequest = 1 },
                    btCANCELAR }
            };

            // Add PAGES
            var vendPAGE = new Frame { Content = MasterVend };
            var servPAGE = new Frame { Content = new ScrollView { Content = tabSearchProd } };
            var totaPAGE = new Frame { Content = new ScrollView { Content = tabTotal } };

            this.Children.Add(new ContentPage { Title = "VISITA", IconImageSource= "customer.png", Content = vendPAGE });
            this.Children.Add(new ContentPage { Title = "Produtos", IconImageSource = "draft.png", Content = servPAGE });
            this.Children.Add(new ContentPage { Title = "Total", IconImageSource = "check.png", Content = totaPAGE });

            //Events
            this.CurrentPageChanged += (s, e) => {
                try{
                    // The title test must match the "Produtos" tab title set when the tabs are
                    // added. Selecting that tab reloads the product lines from the database, and
                    // any error is ignored.
                    if (this.CurrentPage.Title == "Produtos"){ ATUALIZAR_PROD(); }
                } catch (Exception){ }
            };

            //CARREGAR DADOS
            CarregarPROD();
            // The type and status pickers are filled before Get_VIS, so PosicionaPicker has items
            // to position when an existing visit is loaded.
            CarregarPICKER();

            // Not awaited. The async method runs synchronously up to its first incomplete await,
            // the GPS read, so the fields are filled before the constructor returns.
            Get_VIS();

        }
        catch (Exception ex)
        {
            Funcoes.Aviso(ex.Message);
        }
    }

    /// <summary>
    /// Shows a warning whenever the page goes away while the visit is not marked finished. Only
    /// SALVAR_VIS(true) sets vis_flg_end to "S".
    /// </summary>
    protected override async void OnDisappearing()
    {
        base.OnDisappearing();
        try
        {
            if (App.VIS.vis_flg_end != "S"){ await Funcoes.Mensagem("VISITA NÃO SALVA!", "ATENÇÃO"); }
        }
        catch (Exception){ }
    }

    /// <summary>
    /// Starts a fresh visit: it replaces App.VIS with a new Visita tied to the current company and
    /// App.CLI, with status "P" and an 8-character control token. The visit keeps vis_id 0 until it
    /// is saved.
    /// </summary>
    private void New_VIS()
    {
        vis_id.Text = "NOVO";
        vis_tipo.SelectedIndex = 2;
        vis_status.SelectedIndex = 0;

        App.VIS = new Visita();
        App.VIS.vis_nr_ctrl = Funcoes.GerarToken(8);
        App.VIS.vis_status = "P";
        App.VIS.vis_cli_emp_id = App.EMP.emp_id;
        App.VIS.vis_cli_id = App.CLI.cli_id.ToString();
        App.VIS.vis_cli_nome = App.CLI.cli_nome;

        vis_data.Date = DateTime.Now.Date;
        vis_obs.Text = "";
        vis_obs_gestor.Text = "";

        // The type picker ends on its first entry and stays editable.
        vis_tipo.SelectedIndex = 0;
        vis_tipo.IsEnabled = true;
    }
    
    /// <summary>
    /// Fills the client picker with at most 100 clients of the current company, sorted by name.
    /// With search text, the list is filtered by case-insensitive name match or by cli_id_org
    /// containing the text as typed. The first client is then selected. Errors are swallowed,
    /// leaving the previous list in place.
    /// </summary>
    private void CarregarCLI()
    {
        try
        {
            var result = DB.GetTable<Cliente>().Where(x => x.cli_emp_id == App.EMP.emp_id).OrderBy(c => c.cli_nome).ToList();

            if (!Funcoes.Vazio(edFIND_CLI.Text)){
                result = result.Where(x => x.cli_nome.ToUpper().Contains(edFIND_CLI.Text.ToUpper()) || x.cli_id_org.Contains(edFIND_CLI.Text)).ToList();
            }

            dpCli.ItemsSource = result.Take(100).ToList();
            dpCli.ItemDisplayBinding = new Binding("cli_nome");
            dpCli.SelectedIndex = 0;
        }
        catch (Exception) { }
    }
    /// <summary>
    /// Same pattern as CarregarCLI for products of the current company, matching only the
    /// description, case-insensitively. At most 100 products are kept and the first is selected.
    /// </summary>
    private void CarregarPROD()
    {
        try
        {
            var result = DB.GetTable<Produto>().Where(x => x.prod_emp_id == App.EMP.emp_id).OrderBy(c => c.prod_descr).ToList();

            if (!Funcoes.Vazio(edPROD_DESCR.Text)){
                result = result.Where(x => x.prod_descr.ToUpper().Contains(edPROD_DESCR.Text.ToUpper())).ToList();
            }

            dpProd.ItemsSource = result.Take(100).ToList();
            dpProd.ItemDisplayBinding = new Binding("prod_descr");
            dpProd.SelectedIndex = 0;
        }
        catch (Exception) { }
    }
    /// <summary>
    /// Loads visit types sorted by description and the fixed status list. Entries use a
    /// "code-description" form, and SALVAR_VIS keeps only the first character as the code. Unlike
    /// the client and product loaders, this rethrows, so the constructor's catch shows the error.
    /// </summary>
    private void CarregarPICKER()
    {
        try
        {
            var result = DB.GetTable<VisitaTipo>().OrderBy(x => x.vist_descr).ToList();

            vis_tipo.ItemsSource = result;
            vis_tipo.ItemDisplayBinding = new Binding("vist_descr");
            vis_tipo.SelectedIndex = 0;

            vis_status.ItemsSource =new List<string> { "P-Pendente", "F-Finalizado", "C-Cancelado", "A-Aprovado", "R-Reprovado", "C-Comercial" }.ToList();
            vis_status.SelectedIndex = 0;
        }
        catch (Exception) { throw; }
    }
    
    /// <summary>
    /// Loads App.VIS into the form, or calls New_VIS when vis_id is 0, then selects the stored
    /// client and reads GPS. Any exception is shown with Funcoes.Aviso instead of being thrown.
    /// </summary>
    public async Task Get_VIS()
    {
        try
        {
            _lat = 0;
            _lng = 0;

            // Users above level 1 get both flags reset to "N", so a finished or sent visit is
            // treated as open and unsent again for them.
            if ( Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1 || (App.VIS.vis_status == "P" && App.VIS.vis_status == "E") )
            { App.VIS.vis_flg_end = "N"; App.VIS.vis_flg_send = "N";}

            if (App.VIS.vis_id > 0)
            {
                // The number is zero-padded to six digits, for example 42 shows as "000042".
                vis_id.Text = App.VIS.vis_id.ToString("000000");
                // Setting the search text raises TextChanged, so a name longer than 3 characters
                // also filters the client list. That keeps the stored client among the 100 loaded
                // by CarregarCLI.
                edFIND_CLI.Text = App.VIS.vis_cli_nome;
                vis_data.Date = App.VIS.vis_data.Date;

                // The check-out date is loaded only for level-3 users and only when the stored
                // value is a valid date. Otherwise the picker keeps today.
                if (Funcoes.Get_Int(App.USR.usr_nivel_serv) == 3 && Funcoes.IsDate(Funcoes.Get_Str(App.VIS.vis_dta_fin)))
                {
                    vis_dta_fin.Date = App.VIS.vis_dta_fin;
                }
                
                vis_obs.Text = App.VIS.vis_obs;
                vis_obs_gestor.Text = App.VIS.vis_obs_gestor;
                
                Funcoes.PosicionaPicker(vis_tipo, App.VIS.vis_tipo_descr);
                // The "-" separator and the one-letter status code are passed to match entries
                // written in the "P-Pendente" form.
                Funcoes.PosicionaPicker(vis_status, "-", App.VIS.vis_status);

                ATUALIZAR_PROD();
            }
            else { New_VIS(); }

            CarregarCLI();
            var _clis = dpCli.ItemsSource as List<Cliente>;
            // Finds the stored client id among the loaded clients. When it is not in the list, or
            // the list is not a List<Cliente>, the index is -1 and the selection is cleared.
            var _idx = _clis == null ? -1 : _clis.FindIndex(x => x.cli_id.ToString() == App.VIS.vis_cli_id);
            dpCli.SelectedIndex = _idx;

            // A failed or empty fix only raises a warning. The visit can still be saved, with
            // coordinates 0.
            if (!await GravarPosicaoGPS()) { 
                await Funcoes.Mensagem("*** HABILITE O GPS DO DISPOSITIVO ***", "ATENÇÃO"); }
        }
        catch (Exception ex)
        {
            Funcoes.Aviso(ex.Message);
        }
    }

    /// <summary>
    /// Validates the form, writes the control values into App.VIS, and inserts or updates it.
    /// lClose true marks it finished. It returns false on a missing type, a blocked edit, or any
    /// exception, and the exception message is shown to the user.
    /// </summary>
    private async Task<bool> SALVAR_VIS(bool lClose)
    {
        var lSave = false;

        try
        {
            if (vis_tipo.SelectedItem == null) { await Funcoes.Mensagem("SELECIONE TIPO DA VISITA !!!", "ATENÇÃO"); return false; }

            var lInsert = false;

            var cli_id = 0; var cli_nome = "CLIENTE PROSPECÇÃO";
            // With no client selected, the visit is saved with client id 0 and the name "CLIENTE
            // PROSPECÇÃO".
            if(dpCli.SelectedItem != null){ cli_id = (dpCli.SelectedItem as Cliente).cli_id; cli_nome = (dpCli.SelectedItem as Cliente).cli_nome; }

            var tipo_id = (vis_tipo.SelectedItem as VisitaTipo).vist_id.ToString();
            var tipo_descr = (vis_tipo.SelectedItem as VisitaTipo).vist_descr;
            // Keeps only the leading code, for example "F-Finalizado" gives "F". "C-Cancelado" and
            // "C-Comercial" both give "C".
            var status = vis_status.SelectedItem.ToString().Substring(0, 1);

            var _id = Funcoes.Get_Int(App.VIS.vis_id);

            if (_id > 0){ lInsert = false;
                // Level "1" users cannot change a visit already marked as sent.
                if (App.VIS.vis_flg_send == "S" && App.USR.usr_nivel_serv == "1"){ await Funcoes.Mensagem("ALTERAÇÃO INVÁLIDA. VISITA JÁ INTEGRADA", "ATENÇÃO"); return false; }
            }
            else { lInsert = true;
                using (var conn = new SQLite.SQLiteConnection(App.DatabaseLocation))
                {
                    // A new id is the local maximum plus one. If the highest stored vis_id is 41
                    // the new visit gets 42, and an empty table gives 1.
                    if (conn.Table<Visita>().Count() > 0)
                    {
                        _id = Funcoes.Get_Int(conn.Table<Visita>().Max(x => x.vis_id));
                    }

                    _id++;
                }
            }

            App.VIS.vis_id = _id;
            App.VIS.vis_cli_emp_id = App.EMP.emp_id;
            App.VIS.vis_cli_id = cli_id.ToString();
            App.VIS.vis_cli_nome = cli_nome;
            App.VIS.vis_tipo = Funcoes.Get_Int(tipo_id);
            App.VIS.vis_tipo_descr = Funcoes.Get_Str(tipo_descr);
            App.VIS.vis_status = Funcoes.Get_Str(status);
            App.VIS.vis_cli_nome = App.VIS.vis_cli_nome;
            App.VIS.vis_data = vis_data.Date.Value;
            App.VIS.vis_obs = Funcoes.RemoverAcentuacao(vis_obs.Text);
            App.VIS.vis_obs_gestor = Funcoes.RemoverAcentuacao(vis_obs_gestor.Text);
            App.VIS.vis_lat = _lat;
            App.VIS.vis_lng = _lng;
            App.VIS.vis_usr_id = Funcoes.Get_Int(App.USR.usr_id);
            // The registration date is set again on every save, not only on insert.
            App.VIS.vis_dta_cad = DateTime.Now;

            // New visits start as not finished and not sent. lClose then overrides vis_flg_end, so
            // a save from SALVAR_PROD (lClose false) leaves the visit open.
            if(lInsert){ 
                App.VIS.vis_flg_end = "N";
                App.VIS.vis_flg_send = "N";
            }
            if (lClose){ App.VIS.vis_flg_end = "S"; }

            if (lInsert) { lSave = DB.Insert<Visita>(ref App.VIS); } 
            else { lSave = DB.Update<Visita>(ref App.VIS); }

        }
        catch (Exception e)
        {
            await Funcoes.Mensagem(e.Message, "ATENÇÃO");
        }

        return lSave;
    }

    /// <summary>
    /// Adds or replaces one product line on the current visit. A visit with no id is saved first,
    /// with lClose false, so the line has a vis_id to point to. _vlr_unit is accepted but not
    /// stored.
    /// </summary>
    private async Task SALVAR_PROD(int _prod_id, double _qtde, double _vlr_unit, string _prod_id_forn = "")
    {
        try
        {
            if (App.VIS.vis_id == 0)
            {
                if (!await SALVAR_VIS(false)) { return; }
            }

            // Uses the same sent-visit rule as SALVAR_VIS, checked after any automatic save.
            if (App.VIS.vis_flg_send == "S" && App.USR.usr_nivel_serv == "1")
            { await Funcoes.Mensagem("ALTERAÇÃO INVÁLIDA. ORDEM DE SERVIÇO JÁ INTEGRADA", "ATENÇÃO"); return; }

            using (var conn = new SQLite.SQLiteConnection(App.DatabaseLocation))
            {
                var prods = conn.Table<VisitaProd>().Where(i => i.visp_vis_id == App.VIS.vis_id && i.visp_prod_id == _prod_id).ToList();
                // Existing lines for this visit and product are deleted first, so each product
                // appears at most once per visit. Adding it again replaces its quantity and
                // supplier code.
                DB.DeleteAll(ref prods);

                // Description and company are copied from the Produto row matching the current
                // company and id.
                var prod = conn.Table<Produto>().FirstOrDefault(x => x.prod_emp_id == App.EMP.emp_id && x.prod_id == _prod_id);

                VisitaProd _prod = new VisitaProd();
                _prod.visp_vis_id = App.VIS.vis_id;
                _prod.visp_prod_emp_id = prod.prod_emp_id;
                _prod.visp_prod_id = prod.prod_id;
                _prod.visp_prod_descr = prod.prod_descr;
                _prod.visp_prod_id_forn = _prod_id_forn;
                _prod.visp_qtde = _qtde;
                _prod.visp_usr_id = Funcoes.Get_Int(App.USR.usr_id);
                _prod.visp_dta_cad = DateTime.Now;

                DB.Insert<VisitaProd>(ref _prod);

                // Reloads the list so the new line shows right away.
                ATUALIZAR_PROD();
            }
        }
        catch (Exception ex)
        {
            Funcoes.Aviso(ex.Message);
        }

    }

    /// <summary>
    /// Deletes every listed line whose checkbox is ticked, then reloads the list. Level "1" users
    /// cannot delete lines from a sent visit, and errors are swallowed.
    /// </summary>
    private async Task EXCLUIR_PROD()
    {
        try
        {
            if (App.VIS.vis_flg_send == "S" && App.USR.usr_nivel_serv == "1")
            { await Funcoes.Mensagem("EXCLUSÃO INVÁLIDA. ORDEM DE SERVIÇO JÁ INTEGRADA !!!", "ATENÇÃO"); return; }

            using (var conn = new SQLite.SQLiteConnection(App.DatabaseLocation))
            {

                // Works on the items currently bound to the list, so only lines loaded by the last
                // ATUALIZAR_PROD call are considered.
                foreach (object item in lstVISP.ItemsSource)
                {
                    var _prod = item as VisitaProd;
                    if (_prod._flag) { DB.Delete<VisitaProd>(ref _prod); }
                }

                conn.Close();
            }

            ATUALIZAR_PROD();
        }
        catch (Exception) { }
    }
    
        
    /// <summary>
    /// Binds the list to the product lines of App.VIS.vis_id. All VisitaProd rows are read and then
    /// filtered in memory. Errors leave the previous list shown.
    /// </summary>
    private void ATUALIZAR_PROD()
    {
        try
        {
            //DISPLAY
            using (var conn = new SQLite.SQLiteConnection(App.DatabaseLocation))
            {
                var listagem = conn.Table<VisitaProd>().ToList();
                listagem = listagem.Where(i => i.visp_vis_id == App.VIS.vis_id).ToList();

                lstVISP.ItemsSource = listagem;
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Asks for one location at medium accuracy and waits at most 5 seconds. It stores latitude and
    /// longitude for the next save and returns true only when a location came back. Coordinates are
    /// reset to 0 first, so a failure, or an exception such as denied permission, leaves them at 0
    /// and returns false.
    /// </summary>
    public async Task<bool> GravarPosicaoGPS()
    {
        var _ret = false;
        try
        {
            _lat = 0; _lng = 0;

            var location = await Geolocation.GetLocationAsync(
                new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(5)));
            if (location != null)
            {
                _lat = location.Latitude;
                _lng = location.Longitude;
                _ret = true;
            }

        }
        catch (Exception ) { }
        
        return _ret;
    }

}
