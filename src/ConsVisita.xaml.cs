/*
 * Lists the visits stored in the local SQLite database for the current company (App.EMP) and
 * manages them from one page: filtering, opening the editor, finalizing, uploading, and reloading
 * everything from the server. The constructor builds the whole layout in code. Every filter
 * control (search text, the two date pickers, the three status buttons) ends in CONSULTAR, which
 * rebuilds the list through Get_VIS. The row buttons and the context action look the visit up
 * again by id, store it in the shared App.VIS, then call EDITAR_VIS, ENVIAR_VIS, ENVIAR_ANEXO or
 * FINALIZAR_VIS. FINALIZAR_VIS reads the coordinates that GravarPosicaoGPS leaves in _lat and _lng
 * and then hands the record to ENVIAR_VIS, while CARGA_VIS drops the visit tables and refills them
 * from remote queries run through _db.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using SQLite;
using System.Text;

namespace ZenroRix;

/// <summary>
/// Page whose filter state lives in its own controls and in _situacao_fil; there is no separate
/// view model, so every query reads the controls directly.
/// </summary>
public class ConsVisita : ContentPage
{
    /// <summary>
    /// Remote data service. ENVIAR_VIS uploads through Upload_VIS, and CARGA_VIS runs its SQL text
    /// through Query.
    /// </summary>
    private DataService _db = new DataService();
    private ToolbarItem? btNEW,btSYNC, btFILTER;
    /// <summary>
    /// The three status buttons get placeholder instances here and are replaced in the constructor.
    /// ResetButtonFilter works on whichever instances the fields hold at the time it runs.
    /// </summary>
    private Button btAll = new Button(), btPend = new Button(), btEnv = new Button();
    private Label? lbTT;
    private SearchBar edFIND;
    private DatePicker edDTA_INI, edDTA_FIM;
    private ListView? lstVIS;
    private StackLayout pnFIL, pnNOT_FOUND;
    private Grid? grdFil,grdData;
    /// <summary>
    /// Coordinates written by GravarPosicaoGPS and read by FINALIZAR_VIS. They are reset to 0 at
    /// the start of each GPS attempt, so a failed attempt leaves 0,0 rather than the previous fix.
    /// </summary>
    private double _lat = 0;
    private double _lng = 0;
    /// <summary>
    /// Send-status filter passed to Get_VIS. 0 shows every visit, 1 shows only visits whose
    /// vis_flg_send is not "S", and 2 shows only those whose flag is "S". The three status buttons
    /// set it.
    /// </summary>
    private int _situacao_fil = 0;
    public ConsVisita()
    {
        edFIND = new SearchBar
        {
            Text = "",
            Placeholder = "Pesquisar Cliente"
        };

        // The default range covers the last 30 days up to today. CARGA_VIS downloads from one
        // month before this start date, so the local table can hold more visits than the initial
        // filter shows.
        edDTA_INI = new DatePicker
        {
            Date = DateTime.Now.AddDays(-30),
            Format = "dd/MM/yyyy"
        };

        edDTA_FIM = new DatePicker
        {
            Date = DateTime.Now,
            Format = "dd/MM/yyyy"
        };

        // Starts hidden and is toggled by the filter toolbar item; it holds the client search and
        // the two date pickers.
        pnFIL = new StackLayout
        {
            IsVisible = false
        };

        // Get_VIS shows this panel only when the filtered list is empty, and hides the record
        // count at the same time.
        pnNOT_FOUND = new StackLayout
        {
            IsVisible = false
        };

        Title = "Visitas";

        try
        {
            // Replaces the shared product and service-order objects on App each time this page is
            // constructed.
            App.ProdutoApp = new Produto();
            App.OS = new OrdemServ();

            btNEW = new ToolbarItem
            {
                Text = "NOVO",
                IconImageSource = "add.png"
            };
            btNEW.Clicked += BtNEW_Clicked;
            ToolbarItems.Add(btNEW);

            btFILTER = new ToolbarItem
            {
                Text = "",
                IconImageSource = "filter.png"
            };
            btFILTER.Clicked += (sender, e) =>
            {
                pnFIL.IsVisible = !pnFIL.IsVisible;
            };

            ToolbarItems.Add(btFILTER);

            btSYNC = new ToolbarItem
            {
                Text = "",
                IconImageSource = "download.png"
            };
            // The async lambda awaits CARGA_VIS, which asks for confirmation before it drops any
            // local table.
            btSYNC.Clicked += async (sender, e) =>
            {
                await CARGA_VIS();
            };
            ToolbarItems.Add(btSYNC);

            // Each of these three events re-queries immediately, so every keystroke in the search
            // bar rebuilds the list from the local table.
            edFIND.TextChanged += EdFIND_TextChanged;
            edDTA_INI.DateSelected += EdDTA_INI_DateSelected;
            edDTA_FIM.DateSelected += EdDTA_FIM_DateSelected;

            #region FILTRO
            grdFil = new Grid { Padding = new Thickness(0) };
            grdFil.RowDefinitions.Add(new RowDefinition());
            grdFil.RowDefinitions.Add(new RowDefinition());

            grdFil.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            grdFil.Add(
                new Label
                {
                    Text = "CLIENTE",
                    FontSize = 16
                }, 0, 0);
            grdFil.Add(edFIND, 0, 1);

            grdData = new Grid { Padding = new Thickness(0) };
            grdData.RowDefinitions.Add(new RowDefinition());
            grdData.RowDefinitions.Add(new RowDefinition());

            grdData.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grdData.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            grdData.Add(
                new Label
                {
                    Text = "DATA DE",
                    FontSize = 16
                }, 0, 0);
            grdData.Add(
                new Label
                {
                    Text = "DATA ATÉ",
                    FontSize = 16
                }, 1, 0);

            grdData.Add(edDTA_INI, 0, 1);
            grdData.Add(edDTA_FIM, 1, 1);

            pnFIL.Add(grdFil);
            pnFIL.Add(grdData);

            pnFIL.IsVisible = false;
            #endregion

            #region NOT_FOUND
            // Lets the user start a new visit straight from the empty-result panel, through the
            // same NEW_VIS path as the NOVO toolbar item.
            Button btNew = new Button
            {
                ImageSource = "add.png",
                Text = "Incluir Visita"
            };
            btNew.Clicked += (s, e) =>
            {
                NEW_VIS();
            };

            Grid grdNF = new Grid { Padding = new Thickness(10, 50) };
            grdNF.RowDefinitions.Add(new RowDefinition());
            grdNF.RowDefinitions.Add(new RowDefinition());
            grdNF.RowDefinitions.Add(new RowDefinition());

            grdNF.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            grdNF.Add(
                new Label
                {
                    Text = "REGISTROS NÃO LOCALIZADOS",
                    FontSize = 28,
                    HorizontalTextAlignment = TextAlignment.Center
                }, 0,1);
            grdNF.Add(btNew, 0, 2);

            pnNOT_FOUND.Add(grdNF);
            #endregion

            // Each status button clears the highlight on all three, bolds itself at size 16,
            // stores its code in _situacao_fil and re-queries. The three handlers differ only in
            // the button and the code 0, 1 or 2.
            btAll = new Button
            {
                Text = "Todas"
            };
            btAll.Clicked += (sender, e) =>
            {
                ResetButtonFilter();
                btAll.FontSize = 16;
                btAll.FontAttributes = FontAttributes.Bold;

                _situacao_fil = 0;

                CONSULTAR();
            };

            btPend = new Button
            {
                Text = "A Enviar"
            };
            btPend.Clicked += (sender, e) =>
            {
                ResetButtonFilter();
                btPend.FontSize = 16;
                btPend.FontAttributes = FontAttributes.Bold;

                _situacao_fil = 1;

                CONSULTAR();
            };

            btEnv = new Button
            {
                Text = "Enviadas"
            };
            btEnv.Clicked += (sender, e) =>
            {
                ResetButtonFilter();
                btEnv.FontSize = 16;
                btEnv.FontAttributes = FontAttributes.Bold;

                _situacao_fil = 2;

                CONSULTAR();
            };

            var grdSit = new Grid { Padding = new Thickness(5) };
            grdSit.RowDefinitions.Add(new RowDefinition());

            grdSit.ColumnDefinitions.Add(new ColumnDefinition());
            grdSit.ColumnDefinitions.Add(new ColumnDefinition());
            grdSit.ColumnDefinitions.Add(new ColumnDefinition());

            grdSit.Add(btAll, 0, 0);
            grdSit.Add(btPend, 1, 0);
            grdSit.Add(btEnv, 2, 0);

            lbTT = new Label
            {
                Text = "",
                FontAttributes = FontAttributes.Bold,
                Padding = new Thickness(10),
                HorizontalOptions=LayoutOptions.Center
            };

            // The template binds by property name to the anonymous rows built in Get_VIS. Any
            // binding path used here (vis_id, isSend, isNotSend, COR_CARD, COR_LEGENDA, PastTime,
            // Fase and so on) needs a matching member in that projection, or the bound control
            // shows nothing.
            lstVIS = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,

                ItemTemplate = new DataTemplate(() =>
                {
                    Grid gridCliStatus = new Grid
                    {
                        Padding = new Thickness(0),
                        Margin = new Thickness(0),
                        HorizontalOptions = LayoutOptions.Fill,
                        AutomationId = "grdOpt"
                    };

                    gridCliStatus.RowDefinitions.Add(new RowDefinition());

                    gridCliStatus.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    gridCliStatus.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    gridCliStatus.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    #region ORDEM DE SERVICO
                    Button btEditar = new Button
                    {
                        ImageSource = "edit.png",
                        Text = "Editar",
                        BorderColor = Color.Parse("Transparent")
                    };
                    // The row's vis_id travels on CommandParameter. The handler reloads the full
                    // Visita from the local table by company and id, because the list row is only
                    // a projection.
                    btEditar.SetBinding(Button.CommandParameterProperty, "vis_id");
                    btEditar.Clicked += async (s, e) =>
                    {
                        int _vis_id = Funcoes.Get_Int((s as Button).CommandParameter);

                        // App.VIS is shared state. It is set before EDITAR_VIS so that method's
                        // null check and the editor it opens see the chosen visit.
                        App.VIS = DB.GetTable<Visita>().FirstOrDefault(x => x.vis_cli_emp_id == App.EMP.emp_id && x.vis_id == _vis_id);

                        if (App.VIS != null)
                        {
                            await EDITAR_VIS();
                        }
                    };

                    Button btSend = new Button
                    {
                        ImageSource = "upload.png",
                        Text = "Enviar",
                        BorderColor = Color.Parse("Transparent")
                    };
                    // Enviar is bound to isNotSend and Docs to isSend, so a row offers upload
                    // while unsent and attachments once sent.
                    btSend.SetBinding(Button.IsVisibleProperty, "isNotSend");
                    btSend.SetBinding(Button.CommandParameterProperty, "vis_id");
                    btSend.Clicked += async (s, e) =>
                    {
                        int _vis_id = Funcoes.Get_Int((s as Button).CommandParameter);

                        App.VIS = DB.GetTable<Visita>().FirstOrDefault(x => x.vis_cli_emp_id == App.EMP.emp_id && x.vis_id == _vis_id);

                        if (App.VIS != null)
                        {
                            await ENVIAR_VIS(App.VIS);
                        }
                    };

                    Button btAnexos = new Button
                    {
                        ImageSource = "camera.png",
                        Text = "Docs",
                        BorderColor = Color.Parse("Transparent")
                    };
                    btAnexos.SetBinding(Button.IsVisibleProperty, "isSend");
                    btAnexos.SetBinding(Button.CommandParameterProperty, "vis_id");
                    btAnexos.Clicked += async (s, e) =>
                    {
                        int _vis_id = Funcoes.Get_Int((s as Button).CommandParameter);

                        App.VIS = DB.GetTable<Visita>().FirstOrDefault(x => x.vis_cli_emp_id == App.EMP.emp_id && x.vis_id == _vis_id);

                        if (App.VIS != null)
                        {
                            await ENVIAR_ANEXO();
                        }
                    };

                    gridCliStatus.Add(btEditar, 0,0);
                    gridCliStatus.Add(btSend, 1, 0);
                    gridCliStatus.Add(btAnexos, 2, 0);
                    #endregion

                    var opt = new VerticalStackLayout
                    {
                        Spacing = 5
                    };
                    // The card background follows COR_CARD and the round marker next to the client
                    // name follows COR_LEGENDA, both taken from the projected row.
                    opt.SetBinding(VerticalStackLayout.BackgroundColorProperty, "COR_CARD");

                    opt.Add(
                        new BoxView
                        {
                            HeightRequest = 1
                        }
                    );

                    Grid gridLabelCliente = new Grid
                    {
                        Margin = new Thickness(0)
                    };

                    gridLabelCliente.RowDefinitions.Add(new RowDefinition());

                    gridLabelCliente.ColumnDefinitions.Add(new ColumnDefinition { Width = 16 });
                    gridLabelCliente.ColumnDefinitions.Add(new ColumnDefinition());

                    BoxView boxCli = new BoxView
                    {
                        VerticalOptions = LayoutOptions.Center,
                        WidthRequest = 12,
                        HeightRequest = 12,
                        CornerRadius = 12
                    };
                    boxCli.SetBinding(BoxView.BackgroundColorProperty, "COR_LEGENDA");

                    Label lblCliente = new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        Margin = new Thickness(10, 0)
                    };
                    lblCliente.SetBinding(Label.TextProperty, "vis_cli_nome");

                    gridLabelCliente.Add(boxCli, 0, 0);
                    gridLabelCliente.Add(lblCliente, 1, 0);

                    var lxO = new Label();
                    // A vis_id of 42 displays as "Número 000042". The six-zero format pads shorter
                    // ids and does not truncate longer ones.
                    lxO.SetBinding(Label.TextProperty, new Binding("vis_id", stringFormat: "Número {0:000000}"));

                    var lxPeriodo = new Label
                    {
                        HorizontalOptions = LayoutOptions.End
                    };
                    lxPeriodo.SetBinding(Label.TextProperty, new Binding("vis_data", stringFormat: "Data {0:dd/MM/yyyy}"));

                    var gridDTP = new Grid();
                    gridDTP.RowDefinitions.Add(new RowDefinition());
                    gridDTP.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    gridDTP.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    gridDTP.Add(lxO, 0, 0);
                    gridDTP.Add(lxPeriodo, 1, 0);

                    Label lblUsuario = new Label();
                    lblUsuario.SetBinding(Label.TextProperty, "vis_usr_nome");

                    var lxTempo = new Label
                    {
                        HorizontalOptions = LayoutOptions.End
                    };
                    lxTempo.SetBinding(Label.TextProperty, "PastTime");

                    var gridTP = new Grid();
                    gridTP.RowDefinitions.Add(new RowDefinition());
                    gridTP.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    gridTP.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    gridTP.Add(lblUsuario, 0, 0);
                    gridTP.Add(lxTempo, 1, 0);

                    Label lblAgenda = new Label();
                    lblAgenda.SetBinding(Label.TextProperty, "vis_tipo_descr");

                    Label lblFase = new Label
                    {
                        HorizontalOptions = LayoutOptions.End
                    };
                    lblFase.SetBinding(Label.TextProperty, "Fase");

                    var gridAF = new Grid();
                    gridAF.RowDefinitions.Add(new RowDefinition());
                    gridAF.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    gridAF.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    gridAF.Add(lblAgenda, 0, 0);
                    gridAF.Add(lblFase, 1, 0);

                    opt.Add(gridLabelCliente);
                    opt.Add(gridDTP);
                    opt.Add(gridTP);
                    opt.Add(gridAF);
                    opt.Add(gridCliStatus);

                    // Each created cell gets its own buttons and menu item. Their handlers read
                    // the id from CommandParameter rather than capturing a row.
                    var context = new ViewCell
                    {
                        View =  opt
                    };
                    // Read from App.USR each time a cell is created. Only users whose
                    // usr_nivel_serv converts to more than 1 get the finalize context action.
                    var usrNvelSer = Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1;

                    #region CONTEXT MENU
                    var mFIN = new MenuItem
                    {
                        Text = "FINALIZAR VISITA (CheckOut)",
                        IsDestructive = true
                    };
                    mFIN.SetBinding(MenuItem.CommandParameterProperty, "vis_id");
                    mFIN.Clicked += async (s, e) =>
                    {
                        int _vis_id = Funcoes.Get_Int((s as MenuItem).CommandParameter);

                        App.VIS = DB.GetTable<Visita>().FirstOrDefault(x => x.vis_cli_emp_id == App.EMP.emp_id && x.vis_id == _vis_id);

                        if (App.VIS == null)
                            return;

                        // Statuses C, F and E each only show a message. Only P or A reach the
                        // confirmation, so a visit already at "F", for example, is never finalized
                        // again from here.
                        if (App.VIS.vis_status == "C")
                        {
                            await Funcoes.Mensagem("*** VISITA CANCELADA ***", "ATENÇÃO");
                        }
                        if (App.VIS.vis_status == "F")
                        {
                            await Funcoes.Mensagem("*** VISITA JÁ FOI ENCERRADA ***", "ATENÇÃO");
                        }
                        if (App.VIS.vis_status == "E")
                        {
                            await Funcoes.Mensagem("*** VISITA JÁ FOI FATURADA ***", "ATENÇÃO");
                        }
                        if (App.VIS.vis_status == "P" || App.VIS.vis_status == "A")
                        {
                            if (await Funcoes.Sn("FINALIZAR VISITA", "Confirma a Finalização da VISITA?"))
                            {
                                await FINALIZAR_VIS(App.VIS.vis_id);
                            }
                        }
                    };
                    if (usrNvelSer)
                    {
                        context.ContextActions.Add(mFIN);
                    }
                    #endregion

                    return context;
                })
            };
            lstVIS.ItemTapped += LstVIS_ItemTapped;

            ScrollView sc = new ScrollView();
            Content = sc;

            // Layout order from top to bottom: filter panel, status buttons, empty-result panel,
            // record count, a one-unit separator, then the list inside a grid whose height comes
            // from Funcoes.ResizeWindow(500).
            VerticalStackLayout vs = new VerticalStackLayout
            {
                Spacing = 5,
                Children =
                {
                    pnFIL,
                    grdSit,
                    pnNOT_FOUND,
                    lbTT,
                    new BoxView
                    {
                        HeightRequest = 1
                    },
                    new Grid
                    {
                        HeightRequest = Funcoes.ResizeWindow(500),
                        Children =
                        {
                            lstVIS
                        }
                    }
                }
            };

            sc.Content = vs;

            // Marks "Todas" as selected at startup, matching the initial _situacao_fil of 0.
            ResetButtonFilter();
            btAll.FontSize = 16;
            btAll.FontAttributes = FontAttributes.Bold;
        }
        catch (Exception ex)
        {
            // Any failure while building the page is shown through Funcoes.Aviso instead of
            // propagating out of the constructor.
            Funcoes.Aviso(ex.Message);
        }
    }
    /// <summary>
    /// Returns all three status buttons to normal weight and size 12. Callers then highlight the
    /// chosen one, so this call has to come before that highlight.
    /// </summary>
    private void ResetButtonFilter()
    {
        try
        {
            btAll.FontAttributes = FontAttributes.None;
            btAll.FontSize = 12;

            btPend.FontAttributes = FontAttributes.None;
            btPend.FontSize = 12;

            btEnv.FontAttributes = FontAttributes.None;
            btEnv.FontSize = 12;
        }
        catch (Exception)
        {
            throw;
        }
    }
    private void EdDTA_INI_DateSelected(object? sender, DateChangedEventArgs e)
    {
        CONSULTAR();
    }

    private void EdDTA_FIM_DateSelected(object? sender, DateChangedEventArgs e)
    {
        CONSULTAR();
    }

    /// <summary>
    /// Re-queries each time the page becomes visible, so visits created, edited or finalized on
    /// pages pushed from here show up on return.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        try
        {
            CONSULTAR();
        }
        catch (Exception)
        {
        }
    }

    private void LstVIS_ItemTapped(object? sender, ItemTappedEventArgs e)
    {
        try
        {
            var _item = (sender as ListView).SelectedItem;
        }
        catch (Exception ex)
        {
            Funcoes.Aviso(ex.Message);
        }
    }

    private void EdFIND_TextChanged(object? sender, TextChangedEventArgs e)
    {
        CONSULTAR();
    }

    /// <summary>
    /// Runs the same full server reload as the sync toolbar item.
    /// </summary>
    private async void BtREFRESH_Clicked(object? sender, EventArgs e)
    {
        await CARGA_VIS();
    }

    private void BtNEW_Clicked(object? sender, EventArgs e)
    {
        NEW_VIS();
    }

    /// <summary>
    /// Replaces App.VIS with a fresh Visita before pushing EditarVisita; EDITAR_VIS instead leaves
    /// App.VIS on the stored record. It is async void because event handlers call it.
    /// </summary>
    public async void NEW_VIS()
    {
        App.VIS = new Visita();
        await Navigation.PushAsync(new EditarVisita());
    }

    /// <summary>
    /// Single refresh entry point. It reads the current status code, both dates and the search text
    /// and passes them to Get_VIS. Exceptions are dropped here, while Get_VIS reports its own
    /// through Funcoes.Aviso.
    /// </summary>
    public void CONSULTAR()
    {
        try
        {
            Get_VIS(_situacao_fil, edDTA_INI.Date.Value, edDTA_FIM.Date.Value, edFIND.Text);
        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// Filters the local visits in memory and binds them to lstVIS. Trace: with sit 1, dates D1 to
    /// D2 and nome "silva" (which becomes "SILVA"), a row survives only if vis_cli_emp_id equals
    /// App.EMP.emp_id, vis_data.Date lies within D1 to D2, vis_cli_nome contains "SILVA" and
    /// vis_flg_send is not "S". Surviving rows are projected, sorted by client name and counted.
    /// </summary>
    public void Get_VIS(int sit, DateTime dta_ini, DateTime dta_fim, string nome)
    {
        try
        {
            // Only the search text is upper-cased, and string.Contains is case-sensitive. A name
            // therefore matches only where its stored characters are upper case at the matching
            // positions.
            nome = nome.ToUpper();

            SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation);

            var _vis = DB.GetTable<Visita>();

            // The company filter is applied together with each date bound. The projection below
            // applies company and both bounds again, so they hold even when Funcoes.Vazio reports
            // a date empty.
            if (!Funcoes.Vazio(dta_ini))
            {
                _vis = _vis.Where(p => p.vis_cli_emp_id == App.EMP.emp_id && p.vis_data.Date >= dta_ini).ToList();
            }

            if (!Funcoes.Vazio(dta_fim))
            {
                _vis = _vis.Where(p => p.vis_cli_emp_id == App.EMP.emp_id && p.vis_data.Date <= dta_fim).ToList();
            }

            // A blank or whitespace-only search skips the name filter.
            if (!Funcoes.Vazio(nome.Trim()))
            {
                _vis = _vis.Where(p => p.vis_cli_nome.Contains(nome)).ToList();
            }

            if (sit == 1)
            {
                _vis = _vis.Where(p => p.vis_flg_send != "S").ToList();
            }

            if (sit == 2)
            {
                _vis = _vis.Where(p => p.vis_flg_send == "S").ToList();
            }
            conexao.Close();

            // Only the listed members reach the list, and the anonymous type supplies the
            // template's binding paths. Rows are ordered ascending by vis_cli_nome.
            var lstVisitas = _vis
                .Where(p => p.vis_cli_emp_id == App.EMP.emp_id
                        && p.vis_data.Date >= dta_ini
                        && p.vis_data.Date <= dta_fim)
                .Select(p => new
                {
                    p.vis_id,
                    p.vis_status,
                    p.vis_status_descr,
                    p.vis_cli_nome,
                    p.vis_data,
                    p.vis_flg_send,
                    p.flag_cor,
                    p.vis_usr_nome,
                    p.vis_tipo_descr,
                    p.Fase,
                    p.PastTime,
                    p.COR_CARD,
                    p.COR_LEGENDA,
                    p.isSend,
                    p.isNotSend
                })
                .OrderBy(o => o.vis_cli_nome)
                .ToList();

            // The name and send-status rules are applied again to the projected rows, with the
            // same conditions as above.
            if (!Funcoes.Vazio(nome.Trim()))
            {
                lstVisitas = lstVisitas.Where(p => p.vis_cli_nome.Contains(nome)).ToList();
            }

            if (sit == 1)
            {
                lstVisitas = lstVisitas.Where(p => p.vis_flg_send != "S").ToList();
            }

            if (sit == 2)
            {
                lstVisitas = lstVisitas.Where(p => p.vis_flg_send == "S").ToList();
            }

            #region Vai Carregar os Arrays
            lstVIS.ItemsSource = lstVisitas;

            var count = lstVisitas.Count();
            // The "#000" format pads to three digits with no cap: 7 rows show "Reg 007" and 1234
            // rows show "Reg 1234".
            lbTT.Text = "Reg " + count.ToString("#000");
            lbTT.IsVisible = lstVisitas.Count > 0;
            // The count label and the empty-result panel are mutually exclusive: zero rows hide
            // the label and show the "Incluir Visita" panel.
            pnNOT_FOUND.IsVisible = lstVisitas.Count == 0;
            #endregion      
        }
        catch (Exception ex)
        {
            Funcoes.Aviso(ex.Message);
        }
    }

    /// <summary>
    /// Opens the editor for the visit a row button already placed in App.VIS. It returns without
    /// navigating when none is set.
    /// </summary>
    private async Task EDITAR_VIS()
    {
        try
        {
            if (App.VIS == null)
                return;

            await Funcoes.NavigateTo(new EditarVisita());
        }
        catch (Exception ex)
        {
            Funcoes.Aviso(ex.Message);
        }
    }

    /// <summary>
    /// Opens the Foto page for the visit in App.VIS, which the Docs button sets just before
    /// calling. Failures are silently dropped.
    /// </summary>
    private async Task ENVIAR_ANEXO()
    {
        try
        {
            await Funcoes.NavigateTo(new Foto("vis","ANEXOS"));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Deletes the given visit from the local table through DB.Delete, then refreshes the list.
    /// </summary>
    private void EXCLUIR_VIS(Visita _vis)
    {
        try
        {
            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation))
            {
                DB.Delete<Visita>(ref _vis);
            }

            CONSULTAR();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Finalizes the visit in App.VIS. It tries for a GPS fix, then marks the stored record with
    /// status "F", the current user, the current time and the coordinates, saves it and uploads it.
    /// When no fix is obtained the warning is shown and finalization still continues with 0,0,
    /// because GravarPosicaoGPS reset the coordinates.
    /// </summary>
    private async Task FINALIZAR_VIS(int _id)
    {
        try
        {
            if (!await GravarPosicaoGPS())
            {
                await Funcoes.Mensagem("*** HABILITE O GPS DO DISPOSITIVO ***", "ATENÇÃO");
            }

            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation))
            {
                // The record is looked up by App.VIS.vis_id, which the context action set before
                // calling.
                var _visita = DB.GetTable<Visita>().FirstOrDefault(o => o.vis_cli_emp_id == App.EMP.emp_id
                                                                     && o.vis_id == App.VIS.vis_id);

                _visita.vis_status = "F";
                // Setting vis_flg_send to "N" is what lets ENVIAR_VIS upload the visit, because
                // that method only sends visits flagged "N".
                _visita.vis_flg_send = "N";
                _visita.vis_usr_id_fin = Funcoes.Get_Int(App.USR.usr_id);
                _visita.vis_dta_fin = DateTime.Now;
                _visita.vis_lat = _lat;
                _visita.vis_lng = _lng;

                DB.Update(ref _visita);

                // ENVIAR_VIS refreshes the list itself; the CONSULTAR after it refreshes once more
                // after the upload message has been dismissed.
                await ENVIAR_VIS(_visita);

                CONSULTAR();
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Uploads one visit with its notes (VisitaNota) and products (VisitaProd) through
    /// _db.Upload_VIS. The upload happens only when the visit has at least one note or product and
    /// its vis_flg_send is "N". The closing message reports the success count, so a visit with no
    /// notes or products, or one already sent, ends in "0 VISITAS ENVIADAS".
    /// </summary>
    private async Task ENVIAR_VIS(Visita _vis)
    {
        try
        {
            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation))
            {
                // The single visit is wrapped in a list so the loop and the _ct counter work the
                // same way whether one or many visits are sent.
                List<Visita> _visitas = new List<Visita>();
                _visitas.Add(_vis);

                int _ct = 0;
                foreach (var _vis_send in _visitas)
                {
                    // Both child tables are read whole through the SQLite connection and then
                    // filtered in memory by visit id.
                    var _notas = conexao.Table<VisitaNota>().ToList();
                    _notas = _notas.Where(i => i.visn_vis_id == _vis_send.vis_id).ToList();

                    var _itens = conexao.Table<VisitaProd>().ToList();
                    _itens = _itens.Where(i => i.visp_vis_id == _vis_send.vis_id).ToList();

                    if (_notas.Count() > 0 || _itens.Count() > 0)
                    {
                        StatusService _retorno = new StatusService();
                        Visita _visitaRetorno;

                        if (Funcoes.Get_Str(_vis_send.vis_flg_send) == "N")
                        {
                            UploadVisita _array = new UploadVisita();
                            _array.cabecalho = _vis_send;
                            _array.notas = _notas;
                            _array.produtos = _itens;

                            // The popup stays up only around the upload call. The catch block also
                            // hides it, because an exception from Upload_VIS skips the HidePopup
                            // that follows it.
                            Funcoes.ShowPopup("Enviando Visitas...");

                            _retorno = await _db.Upload_VIS(_array);
                            Funcoes.HidePopup();

                            // A "true" status with an id of 0 or less is still treated as a
                            // failure and shows the server message. In both failure cases the
                            // local record keeps flag "N", so it can be sent again.
                            if (_retorno.status == "true")
                            {
                                if (_retorno.id > 0)
                                {
                                    // The server id goes into vis_vis_id and the flag becomes "S".
                                    // Once saved, the next query moves the visit from the "A
                                    // Enviar" filter to "Enviadas".
                                    _vis_send.vis_vis_id = _retorno.id;
                                    _vis_send.vis_flg_send = "S";

                                    _visitaRetorno = _vis_send;
                                    DB.Update(ref _visitaRetorno);

                                    _ct++;
                                }
                                else
                                {
                                    await Funcoes.Mensagem(_retorno.message, "ATENÇÃO");
                                }
                            }
                            else
                            {
                                await Funcoes.Mensagem(_retorno.message, "ATENÇÃO");
                            }
                        }
                    }
                }

                CONSULTAR();
                await Funcoes.Mensagem($"{_ct} VISITAS ENVIADAS", "ATENÇÃO");
            }
        }
        catch (Exception ex)
        {
            Funcoes.HidePopup();
            await Funcoes.Mensagem(ex.Message, "ATENÇÃO");
        }
    }

    /// <summary>
    /// Requests a medium-accuracy location with a 5-second timeout and stores it in _lat and _lng.
    /// It returns true only when a location comes back. A null result, or any exception such as a
    /// disabled location service or a refused permission, yields false with both coordinates at 0.
    /// </summary>
    public async Task<bool> GravarPosicaoGPS()
    {
        bool _ret = false;

        try
        {
            _lat = 0;
            _lng = 0;

            var location = await Geolocation.Default.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(5)));

            if (location != null)
            {
                _lat = location.Latitude;
                _lng = location.Longitude;

                _ret = true;
            }

        }
        catch (Exception)
        {
        }

        return _ret;
    }

    /// <summary>
    /// Replaces the local visit data with a fresh server download. It counts unsent local visits
    /// (flag not "S") and, when there are any, asks a first confirmation stating how many; a second
    /// confirmation is always asked. Tables are dropped only after both are accepted, so declining
    /// either leaves local data untouched.
    /// </summary>
    private async Task CARGA_VIS()
    {
        try
        {
            SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation);

            var lstVisitas = DB.GetTable<Visita>()
                .ToList()
                .Where(x => x.vis_flg_send != "S")
                .Count();

            if (lstVisitas > 0)
            {
                if (!await Funcoes.Sn("ATENÇÃO", $"Existem {lstVisitas} visitas pendentes de envio. Confirma o Download da Nuvem?  *** Essa ação excluirá TODOS as ordens de serviço do dispositivo ***"))
                {
                    return;
                }
            }
            if (!await Funcoes.Sn("ATENÇÃO", "*** Essa ação Excluirá TODOS as Visitas do dispositivo *** Confirma o Download da Nuvem?  "))
            {
                return;
            }

            Funcoes.ShowPopup("Carregando Dados ...");

            #region  DROP
            // Dropping and recreating empties each table and rebuilds it from the current model
            // class before the inserts below.
            conexao.DropTable<Visita>();
            conexao.CreateTable<Visita>();

            conexao.DropTable<VisitaNota>();
            conexao.CreateTable<VisitaNota>();

            conexao.DropTable<VisitaProd>();
            conexao.CreateTable<VisitaProd>();

            conexao.DropTable<VisitaMotv>();
            conexao.CreateTable<VisitaMotv>();

            conexao.DropTable<VisitaMotv>();
            conexao.CreateTable<VisitaMotv>();

            conexao.DropTable<VisitaTipo>();
            conexao.CreateTable<VisitaTipo>();
            #endregion

            // The download range starts one month before the start picker and ends at the end
            // picker. AddMonths clamps the day, so the 31st of a month whose previous month is
            // shorter becomes that month's last day.
            DateTime _dta_ini = edDTA_INI.Date.Value.AddMonths(-1);
            DateTime _dta_fim = edDTA_FIM.Date.Value;

            StringBuilder sQuery = new StringBuilder();

            sQuery.Clear();
            sQuery.AppendLine("SELECT");
            sQuery.AppendLine("    t.*");
            // Visits with vis_cli_id 0 get the fixed name 'CLIENTE PROSPECÇÃO' instead of a client
            // name. The aliases vis_cli_nome, vis_tipo_descr and vis_usr_nome are the names the
            // list reads from each Visita.
            sQuery.AppendLine("   ,IF(vis_cli_id = 0, 'CLIENTE PROSPECÇÃO', l.CLI_NOME) As vis_cli_nome");
            sQuery.AppendLine("   ,tp.vist_descr As vis_tipo_descr");
            sQuery.AppendLine("   ,u.NOME        As vis_usr_nome");
            sQuery.AppendLine("   ,a.NOME        As vis_usr_nome_acao");
            sQuery.AppendLine("   ,f.NOME        As vis_usr_nome_fin");
            sQuery.AppendLine("FROM");
            sQuery.AppendLine("    VISITA t");
            sQuery.AppendLine("Left Join VISITA_t tp On tp.vist_id = vis_tipo");
            sQuery.AppendLine("Left Join CLIENTE l On l.CLI_EMP_ID = t.VIS_CLI_EMP_ID And l.CLI_ID = t.VIS_CLI_ID");
            sQuery.AppendLine("Left Join USUARIO u On u.ID_USUARIO = t.VIS_USR_ID");
            sQuery.AppendLine("Left Join USUARIO a On a.ID_USUARIO = t.VIS_USR_ID_ACAO");
            sQuery.AppendLine("Left Join USUARIO f On f.ID_USUARIO = t.VIS_USR_ID_FIN");
            sQuery.AppendLine("WHERE");
            sQuery.AppendLine($"    VIS_CLI_EMP_ID = {App.EMP.emp_id}");
            // Dates are sent as yyyyMMdd text and compared against VIS_DATA cast to a date. The
            // time of day is ignored, and both bounds are inclusive.
            sQuery.AppendLine($"And Cast(VIS_DATA As Date) >= '{_dta_ini.ToString("yyyyMMdd")}'");
            sQuery.AppendLine($"And Cast(VIS_DATA As Date) <= '{_dta_fim.ToString("yyyyMMdd")}'");

            List<Visita> _visita = Utils.DatatableToList<Visita>(await _db.Query(sQuery.ToString()));
            // In sqlite-net the second InsertAll argument runs the whole batch inside one
            // transaction.
            conexao.InsertAll(_visita, true);

            List<VisitaNota> _visitaNota = Utils.DatatableToList<VisitaNota>(await _db.Query("SELECT * FROM VISITA_N"));
            // All notes and products are fetched from the server, but only rows belonging to a
            // downloaded visit id are inserted. Each row is checked with a linear search over
            // _visita.
            conexao.InsertAll(_visitaNota.Where(n => _visita.Any(v => v.vis_id == n.visn_vis_id)), true);

            List<VisitaProd> _visitaProd = Utils.DatatableToList<VisitaProd>(await _db.Query("SELECT * FROM VISITA_P"));
            conexao.InsertAll(_visitaProd.Where(p => _visita.Any(v => v.vis_id == p.visp_vis_id)), true);

            // VisitaMotv and VisitaTipo rows are inserted in full, with no company or date filter.
            List<VisitaMotv> _visitaMOV = Utils.DatatableToList<VisitaMotv>(await _db.Query("SELECT * FROM VISITA_M"));
            conexao.InsertAll(_visitaMOV, true);

            List<VisitaTipo> _visitaTIP = Utils.DatatableToList<VisitaTipo>(await _db.Query("SELECT * FROM VISITA_T"));
            conexao.InsertAll(_visitaTIP, true);

            // Clients are downloaded only when the local Cliente table is empty, and then only
            // this column subset for the current company. An existing client table is kept as it
            // is, even though the visit tables were replaced.
            if (DB.GetTable<Cliente>().Count == 0)
            {
                List<Cliente> _clientes = Utils.DatatableToList<Cliente>(await _db.Query($"SELECT CLI_EMP_ID, CLI_ID, CLI_ID_ORG, CLI_NOME, CLI_CPF, CLI_CNPJ, CLI_CIDADE, CLI_UF FROM CLIENTE WHERE CLI_EMP_ID = {App.EMP.emp_id}"));
                conexao.InsertAll(_clientes, true);
            }

            // The popup is hidden before the success message so the message is not covered.
            Funcoes.HidePopup();

            await Funcoes.Mensagem("VISITAS SINCRONIZADAS !!!", "ATENÇÃO");

            conexao.Close();

            CONSULTAR();

        }
        catch (Exception ex)
        {
            // Any failure after the popup appears lands here, hiding the popup and showing the
            // exception text. Tables dropped before the failure keep only the rows inserted up to
            // that point.
            Funcoes.HidePopup();
            await Funcoes.Mensagem("ERRO DE CARGA DE OS. Verifique Conexão !!!", ex.Message);
        }
    }
}
