/*
 * Builds, entirely in code, a page that lists service orders kept in a local SQLite database and
 * lets the user filter, edit, close, upload and reload them. Every refresh goes through CONSULTAR,
 * which passes the situation code, the two dates and the search text to Get_OS. Get_OS filters the
 * stored orders, projects them into the rows the item template binds to, and updates the total and
 * the empty-state panel. Row buttons re-read the chosen order into the shared App.OS before
 * acting, and the edit, attachment and closing paths depend on that global. Closing an order marks
 * it unsent and uploads it through ENVIAR_OS, while CARGA_OS replaces the local order tables with
 * server data inside one transaction.
 */
using ZenroRix.Models;
using ZenroRix.Aplicacao;
using ZenroRix.Services;
using Microsoft.Maui.Controls.Shapes;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using SQLite;
using System.Data;
using System.Linq;

namespace ZenroRix
{
    public partial class ConsOrdemServ : ContentPage
    {

        #region Controles

        /// <summary>
        /// Shows the summed value of the rows currently listed; Get_OS hides it whenever no row
        /// matches the filters.
        /// </summary>
        Label lbTT;
        /// <summary>
        /// Its ItemsSource is a list of anonymous objects built in Get_OS, not OrdemServ instances,
        /// so row handlers must look the order up again by id.
        /// </summary>
        ListView lsOS;     
        SearchBar edFIND; // Those controls we'll use in our logic
        /// <summary>
        /// Start of the emission-date window; it opens 30 days before now, and CARGA_OS also
        /// derives its download range from this picker.
        /// </summary>
        DatePicker edDTA_INI;
        DatePicker edDTA_FIM;

        /// <summary>
        /// Remote data service used for uploads (Upload_OS) and downloads (Query, Get_Data); local
        /// reads and writes go through DB and SQLiteConnection instead.
        /// </summary>
        private DataService _db { get; }
        ActivityIndicator aiPROG;

        /// <summary>
        /// Holds the filtered OrdemServ list from the latest Get_OS call, before projection; the
        /// list shown on screen is the projection, not this field.
        /// </summary>
        List<OrdemServ> _os = new List<OrdemServ>();
        ToolbarItem btNEW;
        ToolbarItem btSYNC;
        ToolbarItem btFILTER;
        
        /// <summary>
        /// Panel holding the client search and the two date pickers; it starts hidden and only the
        /// filter toolbar button toggles it.
        /// </summary>
        StackLayout pnFIL;

        Button btAll;   // Button
        Button btPend;  // Button
        Button btEnv;   // Button

        /// <summary>
        /// Read by CONSULTAR on every refresh and changed only by the three situation buttons, each
        /// of which also restyles itself when clicked.
        /// </summary>
        int _situacao_fil = 0; // 0 Todas 1->a Enviar 2-> Enviadas

        /// <summary>
        /// Shown in place of the total when Get_OS ends with zero rows; its button starts a new
        /// order.
        /// </summary>
        StackLayout pnNOT_FOUND;
        Grid grdFil;
        Grid grdData;
        #endregion

        /// <summary>
        /// Builds every control and wires its events; an exception during construction is shown
        /// through Funcoes.Aviso and leaves the page only partly built.
        /// </summary>
        public ConsOrdemServ()
        {
            _db = new DataService();
            // Initialize ProgressBar
            aiPROG = new ActivityIndicator
            {
                IsVisible = false,
                IsRunning = false
            };

            // The empty initial text matters: Get_OS calls ToUpper on the search text, which would
            // throw on null.
            edFIND = new SearchBar
            {
                Text = "",
                Placeholder = "Pesquisar Cliente",
            };
            // The window opens at 30 days before now and ends now; both pickers display
            // day/month/year.
            edDTA_INI = new DatePicker(){     Date = DateTime.Now.AddDays(-30),Format = "dd/MM/yyyy"              };
            edDTA_FIM = new DatePicker(){     Date = DateTime.Now,Format = "dd/MM/yyyy"              };

            Title = "Ordens de Serviço";
            try
            {
                // Constructing the page replaces the shared App.ProdutoApp and App.OS with fresh
                // instances, so any order held there by another page is dropped.
                App.ProdutoApp = new Produto();
                App.OS = new OrdemServ();
                
                // Time to create our controls
                btNEW = new ToolbarItem
                {
                    Text = "NOVO",
                    IconImageSource = $"add.png"
                };
                btNEW.Clicked += BtNEW_Clicked;

                ToolbarItems.Add(btNEW);

                btFILTER = new ToolbarItem
                {
                    Text = "",
                    IconImageSource = $"filter.png"
                };
                // Only toggles the panel's visibility; the filter values stay applied while the
                // panel is hidden.
                btFILTER.Clicked += (sender, e) =>  { pnFIL.IsVisible = !pnFIL.IsVisible; } ;
                ToolbarItems.Add(btFILTER);

                btSYNC = new ToolbarItem
                {
                    Text = "",
                    IconImageSource = $"download.png"
                };
                // Reloads everything from the server; CARGA_OS asks for confirmation before wiping
                // local data.
                btSYNC.Clicked += async (sender, e) => { await CARGA_OS(); };

                ToolbarItems.Add(btSYNC);

                //
                // FILTROS

                edFIND.TextChanged += EdFIND_TextChanged;
                // Each date change, like each keystroke in the search bar, reruns the full query
                // through CONSULTAR.
                edDTA_INI.DateSelected += EdDTA_INI_DateSelected;
                edDTA_FIM.DateSelected += EdDTA_FIM_DateSelected;

                grdFil = new Grid
                {
                    Padding = 0,
                    RowDefinitions =
                    {
                        new RowDefinition(),
                        new RowDefinition(),
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                    }
                };

                grdFil.Add(new Label
                {
                    Text = $"CLIENTE",
                    FontSize = 16,
                }, 0, 0);
                grdFil.Add(edFIND, 0, 1);
               
                grdData = new Grid
                {
                    Padding = 0,
                    RowDefinitions =
                    {
                        new RowDefinition(),
                        new RowDefinition(),
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                    },
                };
               
                grdData.Add(new Label
                {
                    Text = $"DATA DE",
                    FontSize = 16,
                }, 0, 0);
                grdData.Add(new Label
                {
                    Text = $"DATA ATÉ",
                    FontSize = 16,
                }, 1, 0);
                grdData.Add(edDTA_INI, 0, 1);
                grdData.Add(edDTA_FIM, 1, 1);

                // Stacks the client grid above the date grid; the panel starts hidden.
                pnFIL = new StackLayout
                {
                    IsVisible = false,
                    Children={ grdFil, grdData}
                };
                pnFIL.IsVisible = false;

                //
                //  NOT FOUND
                Button btn_new = new Button
                {
                    ImageSource= $"add.png",
                    Text = "Incluir Ordem de Serviço",
                };
                // Same path as the NOVO toolbar button.
                btn_new.Clicked += (object s, EventArgs e) => { NEW_OS(); };

                Grid grdNotFound = new Grid
                {
                    Padding=new Microsoft.Maui.Thickness(10,50),
                    RowDefinitions =
                    {
                        new RowDefinition(),
                        new RowDefinition(),
                        new RowDefinition(),
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                    },
                };
                grdNotFound.Add(new Label
                {
                    Text = $"REGISTROS NÃO LOCALIZADOS",
                    FontSize = 28,
                    HorizontalTextAlignment= TextAlignment.Center,
                }, 0, 1);
                grdNotFound.Add(btn_new, 0, 2);

                pnNOT_FOUND = new StackLayout
                {
                    IsVisible = false,
                    Children ={ grdNotFound }
                };

                //FILTROS

                btAll = new Button { Text = "Todas" };
                // The three situation buttons share one pattern: reset all styles, enlarge and
                // bold the chosen one, store its code in _situacao_fil, then refresh.
                btAll.Clicked += (sender, e) =>
                {
                    ResetButtonFilter();
                    btAll.FontSize = 16;
                    btAll.FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold;
                    _situacao_fil = 0;
                    CONSULTAR();
                };

                btPend = new Button { Text = "A Enviar" };
                btPend.Clicked += (sender, e) =>
                {
                    ResetButtonFilter(); 
                    btPend.FontSize = 16;
                    btPend.FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold;
                    _situacao_fil = 1;
                    CONSULTAR();
                };

                btEnv = new Button { Text = "Enviadas" };
                btEnv.Clicked += (sender, e) =>
                {
                    ResetButtonFilter();
                    btEnv.FontSize = 16;
                    btEnv.FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold;
                    _situacao_fil = 2;
                    CONSULTAR();
                };

                Grid grdFiltros = new Grid
                {
                Padding = 5,
                RowDefinitions =
                {
                    new RowDefinition()         },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition(),
                    new ColumnDefinition()},
                };
                grdFiltros.Add(btAll, 0, 0);
                grdFiltros.Add(btPend, 1, 0);
                grdFiltros.Add(btEnv, 2, 0);

                // Text is filled by Get_OS with the formatted total of the visible rows.
                lbTT = new Label
                {
                    Text = "",
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Center,
                    Padding=10
                };

                //
                // LIST

                lsOS = new ListView
                {
                    HasUnevenRows = true,
                    SeparatorVisibility = SeparatorVisibility.Default,
                };
                
                // The template runs once per created cell; every binding path below names a member
                // of the anonymous row built in Get_OS, so renaming or dropping a member there
                // leaves the matching view blank without raising an error.
                lsOS.ItemTemplate = new DataTemplate(() =>
                {
                    VerticalStackLayout vsl_geral = new VerticalStackLayout { Spacing = 5 };
                    // COR_CARD colors the whole card and flag_cor the small round marker; both are
                    // copied into each row by the projection in Get_OS.
                    vsl_geral.SetBinding(VerticalStackLayout.BackgroundColorProperty, $"COR_CARD");

                    // Aqui a cor muda dinamicamente usando Binding
                    BoxView corStatus = new BoxView
                    {
                        VerticalOptions = LayoutOptions.Center,
                        WidthRequest = 16,
                        HeightRequest = 16,
                        CornerRadius = 10,
                    };
                    corStatus.SetBinding(BoxView.BackgroundColorProperty, "flag_cor");

                    Label lbCli_nome = new Label
                    {
                        Margin = new Microsoft.Maui.Thickness(10, 0),
                        FontAttributes = FontAttributes.Bold,
                    };
                    lbCli_nome.SetBinding(Label.TextProperty, $"os_cli_nome");

                    Grid grdHeadTitle = new Grid
                    {
                        Margin = 0,
                        RowDefinitions =
                        {
                            new RowDefinition()         },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition{ Width = 16}, // Status
                            new ColumnDefinition() // Cliente
                        },
                    };
                    grdHeadTitle.Add(corStatus, 0, 0);
                    grdHeadTitle.Add(lbCli_nome, 1, 0);

                    Label lbos_id = new Label { HorizontalOptions = LayoutOptions.Start };
                    // StringFormat pads the number to six digits, so os_id 42 shows as Número
                    // 000042.
                    lbos_id.SetBinding(Label.TextProperty, $"os_id", BindingMode.Default, null, $"Número {{0:000000}}");
 
                    Label lbos_dta = new Label { HorizontalOptions = LayoutOptions.Center };
                    // The registration and closing dates are bound as stored text, with no date
                    // formatting applied here.
                    lbos_dta.SetBinding(Label.TextProperty, $"os_dta_cad", BindingMode.Default, null, $"Data {{0}}");
                  
                    Label lbos_sit = new Label { HorizontalOptions = LayoutOptions.End };
                    lbos_sit.SetBinding(Label.TextProperty, $"os_dta_enc", BindingMode.Default, null, $"Enc {{0}}");
                  
                    Grid grdRet = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition()         },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                            new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                            new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                    },
                    };
                    grdRet.Add(lbos_id, 0, 0);
                    grdRet.Add(lbos_dta, 1, 0);
                    grdRet.Add(lbos_sit, 2, 0);

                    Label lbossit_descr = new Label();
                    lbossit_descr.SetBinding(Label.TextProperty, $"os_tipo_descr");

                    Label lbos_status_descr = new Label { HorizontalOptions = LayoutOptions.End };
                    lbos_status_descr.SetBinding(Label.TextProperty, $"os_status_descr");
                 
                    Grid grdTipOs = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition()         },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                            new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                    },
                    };
                    grdTipOs.Add(lbossit_descr, 0, 0);
                    grdTipOs.Add(lbos_status_descr, 1, 0);

                    Label lbos_opft_descr = new Label();
                    lbos_opft_descr.SetBinding(Label.TextProperty, $"os_opft_descr", BindingMode.Default, null, $"Operação {{0}}");
                   
                    Label lbos_fpg_descr = new Label { HorizontalOptions = LayoutOptions.End };
                    lbos_fpg_descr.SetBinding(Label.TextProperty, $"os_fpg_descr", BindingMode.Default, null, $"Forma {{0}}");

                    Label lbos_cvto_descr = new Label();
                    lbos_cvto_descr.SetBinding(Label.TextProperty, $"os_cvto_descr", BindingMode.Default, null, $"Condição {{0}}");
                  
                    Label lbos_vlr_tot = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End };
                    // With this pattern a value below one loses its leading zero: 0.5 shows as
                    // Valor R$ .50 and 1234.5 as Valor R$ 1,234.50, with separators following the
                    // current culture.
                    lbos_vlr_tot.SetBinding(Label.TextProperty, $"os_vlr_tot", BindingMode.Default, null, $"Valor R$ {{0:###,###,###.00}}");

                    Grid grdTipPag = new Grid
                    {
                        Margin = 0,
                        RowDefinitions =
                        {
                            new RowDefinition(),
                            new RowDefinition(),
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) }
                        },
                    };
                    grdTipPag.Add(lbos_opft_descr, 0, 0);
                    grdTipPag.Add(lbos_fpg_descr, 1, 0);
                    grdTipPag.Add(lbos_cvto_descr, 0, 1);
                    grdTipPag.Add(lbos_vlr_tot, 1, 1);

                    Button editButton = new Button
                    {
                        ImageSource = "edit.png",
                        Text = "Editar",
                        BorderColor = Color.Parse("Transparent")
                    };
                    // The row carries only os_id; the handler below uses it to re-read the full
                    // OrdemServ from the local database.
                    editButton.SetBinding(Button.CommandParameterProperty, $"os_id");
                    editButton.Clicked += async (object s, EventArgs e) =>
                    {
                        // CommandParameter is converted with Funcoes.Get_Int and the lookup is
                        // limited to the current company App.EMP; when no order matches, App.OS is
                        // left null and nothing opens.
                        int _os_id = Funcoes.Get_Int((s as Button).CommandParameter);
                        App.OS = DB.GetTable<OrdemServ>().FirstOrDefault(x => x.os_emp_id == App.EMP.emp_id && x.os_id == _os_id);
                        if (App.OS != null)
                            await EDITAR_OS();
                        
                    };

                    Button sendButton = new Button
                    {
                        ImageSource = "upload.png",
                        Text = "Enviar",
                        BorderColor = Color.Parse("Transparent")
                    };
                    // Send is offered only while isNotSend is true and Docs only while isSend is
                    // true; both flags are copied from OrdemServ into the row.
                    sendButton.SetBinding(IsVisibleProperty, $"isNotSend");
                    sendButton.SetBinding(Button.CommandParameterProperty, $"os_id");
                    sendButton.Clicked += async (object s, EventArgs e) =>
                    {
                        int _os_id = Funcoes.Get_Int((s as Button).CommandParameter);
                        // ENVIAR_OS still decides whether the order qualifies for upload, so
                        // pressing Send may end with a count of zero sent.
                        App.OS = DB.GetTable<OrdemServ>().FirstOrDefault(x => x.os_emp_id == App.EMP.emp_id && x.os_id == _os_id);
                        if (App.OS != null)
                            await ENVIAR_OS(App.OS);

                    };

                    Button docButton = new Button
                    {
                        ImageSource = "camera.png",
                        Text = "Docs",
                        BorderColor = Color.Parse("Transparent")
                    };
                    docButton.SetBinding(IsVisibleProperty, $"isSend");
                    docButton.SetBinding(Button.CommandParameterProperty, $"os_id");
                    docButton.Clicked += async (object s, EventArgs e) =>
                    {
                        int _os_id = Funcoes.Get_Int((s as Button).CommandParameter);
                        // ENVIAR_ANEXO takes no argument, so the App.OS assigned here is the only
                        // link to the chosen order.
                        App.OS = DB.GetTable<OrdemServ>().FirstOrDefault(x => x.os_emp_id == App.EMP.emp_id && x.os_id == _os_id);
                        if (App.OS != null)
                            await ENVIAR_ANEXO();

                    };

                    Grid grdButts = new Grid
                    {
                        Padding = new Microsoft.Maui.Thickness(0),
                        Margin = 0,
                        AutomationId = "grdOpt",
                        HorizontalOptions = LayoutOptions.Fill,
                        
                        
                        RowDefinitions =
                        {
                            new RowDefinition()
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                            new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                            new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                        },
                    };
                    grdButts.Add(editButton, 0, 0);
                    grdButts.Add(sendButton, 1, 0);
                    grdButts.Add(docButton, 2, 0);

                    // Built for every cell but attached to the cell only when the user's level
                    // allows it, further below.
                    MenuItem excluirMenuItem = new MenuItem()
                    {
                        Text = "ENCERRAR OS",
                        IsDestructive = true
                    };
                    excluirMenuItem.SetBinding(MenuItem.CommandParameterProperty, $"os_id");
                    // Situations C, E and F only produce a warning; only P or A reach the
                    // confirmation and ENCERRAR_OS, and any other situation value does nothing at
                    // all.
                    excluirMenuItem.Clicked += async (object s, EventArgs e) =>
                    {
                        int _os_id = Funcoes.Get_Int((s as MenuItem).CommandParameter);
                        App.OS = DB.GetTable<OrdemServ>().FirstOrDefault(x => x.os_emp_id == App.EMP.emp_id && x.os_id == _os_id);
                        if (App.OS == null) return;

                        if (App.OS.os_situacao == "C")
                            await Funcoes.Mensagem("*** OS CANCELADA ***", "ATENÇÃO");

                        if (App.OS.os_situacao == "E")
                            await Funcoes.Mensagem("*** OS JÁ FOI ENCERRADA ***", "ATENÇÃO");

                        if (App.OS.os_situacao == "F")
                            await Funcoes.Mensagem("*** OS JÁ FOI FATURADA ***", "ATENÇÃO");

                        if (App.OS.os_situacao == "P" || App.OS.os_situacao == "A")
                            if (await Funcoes.Sn("ENCERRAR O.S", $"Confirma o Encerramento da O.S?"))
                                await ENCERRAR_OS(App.OS.os_id);
                    };

                    vsl_geral.Add(new BoxView
                    {
                        HeightRequest=1,
                    });
                    vsl_geral.Add(grdHeadTitle);
                    vsl_geral.Add(grdRet);
                    vsl_geral.Add(grdTipOs);
                    vsl_geral.Add(grdTipPag);
                    vsl_geral.Add(grdButts);

                    // The closing menu is attached only for users whose usr_nivel_serv converts to
                    // more than 1; for other users the cell has no context actions.
                    Boolean fLib = Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1;
                    var cli = new ViewCell();
                    if(fLib)
                        cli.ContextActions.Add(excluirMenuItem);
                    cli.View =vsl_geral;

                    return cli;
                });

                lsOS.ItemTapped += lsOS_ItemTapped;

                // .......
                // CONTEÚDO

                Content = new ScrollView
                {
                    Content = new VerticalStackLayout
                    {
                        Spacing = 5,
                        Children = {

                        aiPROG,
                        pnFIL,
                        grdFiltros,
                        pnNOT_FOUND,
                        lbTT,
                        new BoxView
                        {
                            HeightRequest=1,
                        },
                        new Grid
                        {
                             HeightRequest = Funcoes.ResizeWindow(500),
                            Children = {
                               lsOS
                            }
                        },
                    }
                    }

                };

                // Highlights Todas so the styling matches the initial _situacao_fil value of 0.
                ResetButtonFilter();
                btAll.FontSize = 16;
                btAll.FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold;
            }
            catch (Exception ex)
            {
                // Any failure while building the page is reported here instead of propagating to
                // the navigation caller.
                Funcoes.Aviso(ex.Message);
            }
        }


        /// <summary>
        /// Puts all three situation buttons back to size 12 without bold; callers then highlight
        /// the selected one. Exceptions are rethrown unchanged.
        /// </summary>
        private void ResetButtonFilter()
        {
            try
            {
                btAll.FontAttributes = Microsoft.Maui.Controls.FontAttributes.None;
                btAll.FontSize = 12;
                btPend.FontAttributes = Microsoft.Maui.Controls.FontAttributes.None;
                btPend.FontSize = 12;
                btEnv.FontAttributes = Microsoft.Maui.Controls.FontAttributes.None;
                btEnv.FontSize = 12;
            }
            catch (Exception) { throw; }
        }

        private void EdDTA_INI_DateSelected(object sender, DateChangedEventArgs e)
        {
            CONSULTAR();
        }

        private void EdDTA_FIM_DateSelected(object sender, DateChangedEventArgs e)
        {
            CONSULTAR();
        }

        /// <summary>
        /// Refreshes on every appearance, so the list is rebuilt when returning from pages pushed
        /// from here; exceptions from the refresh are ignored.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                CONSULTAR();
            }
            catch (Exception ex)
            {
            }
        }

        private void lsOS_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                OrdemServ item = (sender as ListView).SelectedItem as OrdemServ;             
            }
            catch (Exception ex)
            {
                Funcoes.Aviso(ex.Message);
            }
        }

        private void EdFIND_TextChanged(object sender, TextChangedEventArgs e)
        {
            CONSULTAR();
        }

        //
        // BOTOES E ACOES
        private async void BtREFRESH_Clicked(object sender, EventArgs e)
        {
            // Same download path as the sync toolbar button.
            await CARGA_OS();
        }

        private void BtNEW_Clicked(object sender, EventArgs e)
        {
            NEW_OS();
        }


        /// <summary>
        /// Clears the shared App.OS and App.Bem, then opens the client search with the mode
        /// argument os; the flow continues on the ConsCliente page. Being async void, navigation
        /// errors are not returned to callers.
        /// </summary>
        public async void NEW_OS()
        {
            App.OS = new OrdemServ();
            App.Bem = new Bem();

            await Navigation.PushAsync(new ConsCliente("", "os"));

        }
        //
        // ACOES
        public void CONSULTAR()
        {
            try
            {
                // Reads the filter state straight from the controls on each call; the pickers'
                // dates are read through .Value.
                Get_OS(_situacao_fil, edDTA_INI.Date.Value, edDTA_FIM.Date.Value, edFIND.Text);

            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Loads every stored order and narrows it in steps; a failure at any step, including an
        /// emission date that DateTime.Parse cannot read, is reported with Funcoes.Aviso and leaves
        /// the previous list on screen.
        /// </summary>
        public void Get_OS(int sit, DateTime dta_ini, DateTime dta_fim, string nome)
        {
            // The activity indicator is reset after the try block, so it is turned off whether or
            // not the catch ran.
            aiPROG.IsVisible = true;
            aiPROG.IsRunning = true;

            
            try
            {
                // The search text is uppercased, and string.Contains compares ordinally and
                // case-sensitively, so a name matches only where os_cli_nome holds the text in
                // uppercase.
                nome = nome.ToUpper();
                SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation);
                // Reads the entire table into memory; all filtering below is done with LINQ to
                // Objects.
                _os = conexao.Table<OrdemServ>().ToList();

                // Each date bound applies only when Funcoes.Vazio does not report it empty;
                // os_dta_emis is stored as text and parsed with the current culture for every
                // comparison.
                if (!Funcoes.Vazio(dta_ini))
                    _os = _os.Where(p => p.os_emp_id == App.EMP.emp_id && DateTime.Parse(p.os_dta_emis) >= dta_ini).ToList();

                if (!Funcoes.Vazio(dta_fim))
                    _os = _os.Where(p => p.os_emp_id == App.EMP.emp_id && DateTime.Parse(p.os_dta_emis) <= dta_fim).ToList();

                // Trimmed text decides whether to filter, but the untrimmed uppercase text is what
                // Contains searches for.
                if (!Funcoes.Vazio(nome.Trim()))
                    _os = _os.Where(p => p.os_cli_nome.Contains(nome) ).ToList();


                // Situation 1 keeps every order whose os_flg_send is not S, null included;
                // situation 2 keeps only S; situation 0 keeps all.
                if (sit == 1)
                    _os = _os.Where(p => p.os_flg_send != "S").ToList();

                if (sit == 2)
                    _os = _os.Where(p => p.os_flg_send == "S").ToList();

                // The connection is only needed for the initial read; everything after this works
                // on the in-memory list.
                conexao.Close();

                // The projection applies the company and both date bounds again, this time
                // unconditionally, copies just the fields the item template binds to, and sorts
                // rows by client name.
                var _osf = _os.Where(p => p.os_emp_id == App.EMP.emp_id && DateTime.Parse(p.os_dta_emis) >= dta_ini && DateTime.Parse(p.os_dta_emis) <= dta_fim)
                    .Select(p => new
                    {
                        p.os_id,
                        p.os_situacao,
                        p.os_dta_cad,
                        p.os_dta_emis,
                        p.os_dta_enc,
                        p.os_cli_nome,
                        p.os_tipo_descr,
                        p.os_status_descr,
                        p.os_opft_descr,
                        p.os_fpg_descr,
                        p.os_cvto_descr,
                        p.os_vlr_tot,
                        p.os_flg_send,
                        p.COR_CARD,
                        p.flag_cor,
                        p.isSend,
                        p.isNotSend,
                    })
                    .OrderBy(o => o.os_cli_nome)
                    .ToList();


                // Name and situation filters are repeated on the projected rows with the same
                // conditions as above.
                if (!Funcoes.Vazio(nome.Trim()))
                    _osf = _osf.Where(p => p.os_cli_nome.Contains(nome)).ToList();


                if (sit == 1)
                    _osf = _osf.Where(p => p.os_flg_send != "S").ToList();

                if (sit == 2)
                    _osf = _osf.Where(p => p.os_flg_send == "S").ToList();

                lsOS.ItemsSource = _osf;

                // The total sums os_vlr_tot as a double: rows of 100.25 and 50 give 150.25, shown
                // as R$ 150.25 where the culture uses a point; an empty list gives R$ 0.00 thanks
                // to the 0 before the decimal point, though lbTT is hidden then.
                double dbl_tt = _osf.Sum(s => s.os_vlr_tot);
                lbTT.Text = "R$ " + dbl_tt.ToString("###,###,###,###,##0.00");

                // Exactly one of the total and the not-found panel is visible after each refresh.
                lbTT.IsVisible = _osf.Count > 0 ? true : false;
                pnNOT_FOUND.IsVisible = _osf.Count == 0 ? true : false;

            }
            catch (Exception ex)
            {
                Funcoes.Aviso(ex.Message);
            };

            aiPROG.IsVisible = false;
            aiPROG.IsRunning = false;

        }

        /// <summary>
        /// Looks up the client of App.OS within the current company into the shared App.CLI; only
        /// when found does it open EditarOrdemServ, otherwise nothing happens and no message is
        /// shown. Exceptions are shown through Funcoes.Aviso.
        /// </summary>
        private async Task EDITAR_OS()
        {
            try
            {
                App.CLI = DB.GetTable<Cliente>()
                .FirstOrDefault(p => p.cli_emp_id == App.EMP.emp_id && p.cli_id == App.OS.os_cli_id);

                if (App.CLI != null)
                    await Funcoes.NavigateTo(new EditarOrdemServ());
            }
            catch (Exception ex)
            {
                Funcoes.Aviso(ex.Message);
            }

        }

        /// <summary>
        /// Opens the Foto page with the arguments os and ANEXOS; navigation errors are ignored
        /// without a message.
        /// </summary>
        private async Task ENVIAR_ANEXO()
        {
            try
            {
                await Funcoes.NavigateTo(new Foto("os", "ANEXOS"));
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Removes the given order through the DB helper and then reloads the list; on an error
        /// nothing is shown and the list is not refreshed.
        /// </summary>
        private void EXCLUIR_OS(OrdemServ _os)
        {
            try
            {

                SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation);
                DB.Delete(ref _os);
                conexao.Close();

                CONSULTAR();
            }
            catch (Exception ex)
            {
            }

        }

        //
        // ENCERRAR OS
        private async Task ENCERRAR_OS(int _id)
        {
            // Selecionar o Status do Encerramento
            try
            {
                // Closing statuses are the TabGen rows of type OS_STATUS, sorted by description;
                // Distinct below offers each description once even when several rows share it.
                List<TabGen> dtStatus = DB.GetTable<TabGen>()
                    .Where(x => x.tb_tipo == "OS_STATUS")
                    .OrderBy(x => x.tb_descr)
                    .ToList();

                IEnumerable<string> _status = dtStatus.Select(x => x.tb_descr).Distinct();

                // The user picks one description; the returned value Sair is treated as cancel and
                // leaves the order unchanged.
                string _ret = await Funcoes.Action("Status para Encerramento", _status.ToArray());
                if (_ret != "Sair")
                {
                    // The first row with the chosen description supplies the status id; with
                    // duplicates, the first in description order wins. If no row matches, the null
                    // access throws and the catch ends the action without a message.
                    int _stID = Funcoes.Get_Int(dtStatus.FirstOrDefault(x => x.tb_descr == _ret).tb_id);

                    await CONF_ENCERRAR_OS(_id, _stID);
                }

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Marks the order as closed, saves it locally, uploads it and refreshes the list; any
        /// exception ends the sequence at that point without a message.
        /// </summary>
        private async Task CONF_ENCERRAR_OS(int _id, int _status = 0)
        {
            try
            {
                SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation);

                // The order is re-read by App.OS.os_id within the current company, App.OS having
                // been set by the row's menu handler.
                OrdemServ _os =            
                DB.GetTable<OrdemServ>()
                .FirstOrDefault(o => o.os_emp_id == App.EMP.emp_id && o.os_id == App.OS.os_id);

                // E is the situation the row menu refuses to close again; os_flg_send becomes N
                // because ENVIAR_OS uploads only orders flagged N.
                _os.os_situacao = "E";
                _os.os_status = _status;
                // The null-conditional leaves os_status_descr null when no OS_STATUS row has that
                // id.
                _os.os_status_descr = DB.GetTable<TabGen>().FirstOrDefault(x => x.tb_tipo == "OS_STATUS" && x.tb_id == _status)?.tb_descr;
                _os.os_flg_send = "N";
                // The closing time is stored as text in dd/MM/yyyy HH:mm:ss and shown as stored in
                // the list.
                _os.os_dta_enc = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                _os.os_usr_id_enc = Funcoes.Get_Int(App.USR.usr_id);

                // Saved before uploading, so the closure stays on the device with flag N even if
                // the upload fails.
                DB.Update(ref _os);

                // ENVIAR_OS reports its own result and errors, then this method refreshes the list
                // again.
                await ENVIAR_OS(_os);

                CONSULTAR();
                conexao.Close();

            }
            catch (Exception ex)
            {
            }
        }




        /// <summary>
        /// Uploads one order with its child rows. It is sent only when it has at least one
        /// equipment or labor row and os_flg_send is N; otherwise nothing is sent, yet the list is
        /// still refreshed and the message reports 0 orders.
        /// </summary>
        private async Task ENVIAR_OS(OrdemServ _os)
        {
            try
            {
                using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation))
                {

                    // Wrapping the single order in a list keeps a loop with the counter _ct, which
                    // can only end at 0 or 1.
                    List<OrdemServ> OS = new List<OrdemServ>();
                    OS.Add(_os);
                    int _ct = 0;
                    foreach (OrdemServ _os_send in OS)
                    {
                        // Each child table is read whole and filtered in memory by the order's
                        // local os_id.
                        List<OrdemServB> osb = conexao.Table<OrdemServB>().ToList();
                        osb = osb.Where(i => i.osb_os_id == _os_send.os_id).ToList();

                        List<OrdemServE> ose = conexao.Table<OrdemServE>().ToList();
                        ose = ose.Where(i => i.ose_os_id == _os_send.os_id).ToList();

                        List<OrdemServD> osd = conexao.Table<OrdemServD>().ToList();
                        osd = osd.Where(i => i.osd_os_id == _os_send.os_id).ToList();

                        List<OrdemServM> osm = conexao.Table<OrdemServM>().ToList();
                        osm = osm.Where(i => i.osm_os_id == _os_send.os_id).ToList();

                        List<OrdemServP> osp = conexao.Table<OrdemServP>().ToList();
                        osp = osp.Where(i => i.osp_os_id == _os_send.os_id).ToList();


                        // Orders with only item, action or product rows, and no equipment or labor
                        // rows, are never uploaded here.
                        if (ose.Count > 0 || osm.Count > 0)
                        {
                            StatusService _service = new StatusService();

                            // The flag goes through Funcoes.Get_Str before comparing; an order
                            // with any value other than N is skipped, including values other than
                            // S that Get_OS lists under A Enviar.
                            if (Funcoes.Get_Str(_os_send.os_flg_send) == "N" )
                            {

                                // The payload bundles the order header with its five child lists,
                                // each mapped to its own named property.
                                UploadOS _objOS = new UploadOS();
                                _objOS.cabecalho = _os_send;
                                _objOS.bens = osb;
                                _objOS.equipamentos = ose;
                                _objOS.acoes = osd;
                                _objOS.maos_obra = osm;
                                _objOS.produtos = osp;

                                // The popup surrounds only the network call; the catch below hides
                                // it too if the upload throws.
                                Funcoes.ShowPopup("Enviando OS...", "", true);
                                _service = await _db.Upload_OS(_objOS);
                                Funcoes.HidePopup();

                                // Success needs status true and a positive id; the server id and
                                // token are then stored on the local order and the flag becomes S,
                                // moving the row to Enviadas. Any other answer shows the server's
                                // message and keeps the flag N, so the order can be sent again.
                                if (_service.status == "true")
                                {
                                    if (_service.id > 0)
                                    {
                                        _os_send.os_os_id = _service.id;
                                        _os_send._token_ret= _service.token;
                                        _os_send.os_flg_send = "S";
                                        // DB.Update takes a ref argument, so a local copy of the
                                        // loop variable is passed.
                                        OrdemServ _os_upd = _os_send;
                                        DB.Update(ref _os_upd);
                                        _ct++;
                                    }
                                    else
                                        await Funcoes.Mensagem(_service.message, "ATENÇÃO");
                                }
                                else
                                    await Funcoes.Mensagem(_service.message, "ATENÇÃO");

                            }
                        }
                    }
                    
                    // Refreshes and reports the count even when nothing qualified for upload.
                    CONSULTAR();
                    await Funcoes.Mensagem($"{_ct} ORDENS DE SERVIÇO ENVIADAS", "ATENÇÃO");
                }

            }
            catch (Exception ex)
            {
                // Hides the popup in case the failure happened during the upload call, then shows
                // the exception text.
                Funcoes.HidePopup();
                await Funcoes.Mensagem(ex.Message, "ATENÇÃO");
            }
        }

        /// <summary>
        /// Replaces all local order data and its reference tables with the server's data for the
        /// current company, user and a date range taken from the pickers.
        /// </summary>
        private async Task CARGA_OS()
        {
            SQLiteConnection conexao = null;
            try
            {
                // Primeiro Veriifcar se há itens de Venda Pendente de Envip antes de atualizr

                conexao = new SQLiteConnection(App.DatabaseLocation);

                // Counts orders not flagged S across the whole table, without a company filter.
                int _qtdePend = conexao.Table<OrdemServ>().ToList()
            .Where(x => x.os_flg_send != "S").Count();

                // With pending orders the user confirms twice: once for the pending warning and
                // once for the general warning below; declining either leaves everything
                // untouched.
                if (_qtdePend > 0)
                    if (!await Funcoes.Sn("ATENÇÃO", @$"Existem {_qtdePend} ordens de serviço pendentes de envio. Confirma o Download da Nuvem?  *** Essa ação excluirá TODOS as ordens de serviço do dispositivo ***")) return;

                if (!await Funcoes.Sn("ATENÇÃO", "*** Essa ação Excluirá TODOS as Ordens de Serviço do dispositivo *** Confirma o Download de OS da Nuvem?  "))
                    return;

                // From here a popup stays up until the commit succeeds or the catch hides it.
                Funcoes.ShowPopup("Carregando Dados ...", "", true);


                // From this point local orders and their item tables are wiped inside one
                // transaction; if a later Get_Data or deserialize throws, the catch rolls it back
                // and the previous local data stays on the device.
                conexao.BeginTransaction();
                conexao.DropTable<OrdemServ>();
                conexao.CreateTable<OrdemServ>();
                conexao.DropTable<OrdemServT>();
                conexao.CreateTable<OrdemServT>();

                // The custom format copies 01 literally, so the range starts on day 01 of the
                // month before the start picker's month, whatever its day; the end is the end
                // picker's date in dd/MM/yyyy, and _sit is sent empty.
                string _dta_ini = edDTA_INI.Date.Value.AddMonths(-1).ToString("01/MM/yyyy");
                string _dta_fim = edDTA_FIM.Date.Value.ToString("dd/MM/yyyy");
                string _sit = "";

                // Reference tables for groups, items, equipment and labor are recreated too, so
                // after this they hold only the downloaded rows.
                conexao.DropTable<GrpBem>();
                conexao.CreateTable<GrpBem>();
                conexao.DropTable<Bem>();
                conexao.CreateTable<Bem>();
                conexao.DropTable<Equipamento>();
                conexao.CreateTable<Equipamento>();
                conexao.DropTable<MaoObra>();
                conexao.CreateTable<MaoObra>();
                conexao.DropTable<OrdemServ>();
                conexao.CreateTable<OrdemServ>();
                conexao.DropTable<OrdemServB>();
                conexao.CreateTable<OrdemServB>();
                conexao.DropTable<OrdemServD>();
                conexao.CreateTable<OrdemServD>();
                conexao.DropTable<OrdemServE>();
                conexao.CreateTable<OrdemServE>();
                conexao.DropTable<OrdemServM>();
                conexao.CreateTable<OrdemServM>();
                conexao.DropTable<OrdemServP>();
                conexao.CreateTable<OrdemServP>();

                // OrdemServT comes from a raw SQL query through _db.Query, converted from a
                // DataTable; every other table uses Get_Data with the same company, user, date and
                // situation parameters.
                List<OrdemServT> _ost = Utils.DatatableToList<OrdemServT>(await _db.Query("SELECT * FROM ORDEM_SERV_T"));
                conexao.InsertAll(_ost, true);

                // GRP BEM
                List<GrpBem> _gpb = Newtonsoft.Json.JsonConvert.DeserializeObject<List<GrpBem>>(
                    await _db.Get_Data("grpbem", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}&dta_ini={_dta_ini}&dta_fim={_dta_fim}&situacao={_sit}")
                );
                conexao.InsertAll(_gpb, true);

                // BEM
                List<Bem> _bem = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Bem>>(
                    await _db.Get_Data("bem", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}&dta_ini={_dta_ini}&dta_fim={_dta_fim}&situacao={_sit}")
                );
                conexao.InsertAll(_bem, true);

                // Equipto
                List<Equipamento> _eqpto = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Equipamento>>(
                    await _db.Get_Data("equipamento", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}&dta_ini={_dta_ini}&dta_fim={_dta_fim}&situacao={_sit}")
                );
                conexao.InsertAll(_eqpto, true);

                // MAO DE OBRA
                List<MaoObra> _mao = Newtonsoft.Json.JsonConvert.DeserializeObject<List<MaoObra>>(
                    await _db.Get_Data("maoobra", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}&dta_ini={_dta_ini}&dta_fim={_dta_fim}&situacao={_sit}")
                );
                conexao.InsertAll(_mao, true);

                // ORDEM SERVICO             

                List<OrdemServ> _os = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OrdemServ>>(
                    await _db.Get_Data("ordemserv", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}&dta_ini={_dta_ini}&dta_fim={_dta_fim}&situacao={_sit}")
                );

                // Downloaded orders are flagged S so they list under Enviadas and ENVIAR_OS never
                // uploads them again; an empty situation defaults to P, which the closing menu
                // accepts.
                foreach (OrdemServ os in _os)
                {
                    if (Funcoes.Vazio(os.os_situacao))
                    { os.os_situacao = "P"; }
                    os.os_flg_send = "S";
                    os.os_flg_end = "S";
                }
                // _reg holds the number of orders inserted and is what the final message reports;
                // child rows are not counted.
                Int32 _reg =conexao.InsertAll(_os, true);

                // OS ITENS
                //
                // PEÇAS
                List<OrdemServB> _osb = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OrdemServB>>(
                    await _db.Get_Data("ordemservb", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}&dta_ini={_dta_ini}&dta_fim={_dta_fim}&situacao={_sit}")
                );
                conexao.InsertAll(_osb, true);

                // EQUIPTOS
                List<OrdemServE> _ose = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OrdemServE>>(
                    await _db.Get_Data("ordemserve", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}&dta_ini={_dta_ini}&dta_fim={_dta_fim}&situacao={_sit}")
                );
                conexao.InsertAll(_ose, true);

                // ATIVIDADES
                List<OrdemServD> _osd = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OrdemServD>>(
                    await _db.Get_Data("ordemservd", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}&dta_ini={_dta_ini}&dta_fim={_dta_fim}&situacao={_sit}")
                );
                conexao.InsertAll(_osd, true);

                // MAO OBRA
                List<OrdemServM> _osm = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OrdemServM>>(
                    await _db.Get_Data("ordemservm", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}&dta_ini={_dta_ini}&dta_fim={_dta_fim}&situacao={_sit}")
                );
                conexao.InsertAll(_osm, true);

                // PRODUTOS
                List<OrdemServP> _osp = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OrdemServP>>(
                    await _db.Get_Data("ordemservp", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}&dta_ini={_dta_ini}&dta_fim={_dta_fim}&situacao={_sit}")
                );
                conexao.InsertAll(_osp, true);
                // Only after every download and insert has succeeded are the dropped and refilled
                // tables made permanent.
                conexao.Commit();

                Funcoes.HidePopup();
                
                // Closing the connection and refreshing happen after the awaited message.
                await Funcoes.Mensagem(_reg.ToString() + " ORDENS DE SERVIÇO SINCRONIZADAS !!!", "ATENÇÃO");

                conexao.Close();
                CONSULTAR();

            }
            catch (Exception ex)
            {
                
                // IsInTransaction is false when the failure came before BeginTransaction, such as
                // while opening the connection or counting pending orders, so only a started
                // transaction is rolled back.
                if (conexao != null && conexao.IsInTransaction)
                    conexao.Rollback();
                Funcoes.HidePopup();
                await Funcoes.Mensagem($"ERRO DE CARGA DE OS. Verifique Conexão !!!", ex.Message);
            }
        }
    }

}
