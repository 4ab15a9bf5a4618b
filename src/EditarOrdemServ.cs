/*
 * Builds, in code, a tabbed editor for the service order held in App.OS, for the client in
 * App.CLI, with edit rights taken from App.USR.usr_nivel_serv. The constructor creates every
 * control as a field, wires its handlers, places the controls on up to six ContentPage tabs, and
 * only then calls Get_COMBOS, Get_REGRAS and Get_OS to fill them. Equipment, labour and product
 * lines are added or removed through button handlers that hand off to methods such as SALVAR_EQPT,
 * SALVAR_MAOB and SALVAR_PROD. Switching to the equipment or labour tab reloads that tab's data,
 * and saving goes through SALVAR_OS, which closes the page on success.
 */
namespace ZenroRix;

using CommunityToolkit.Maui.Views;
using System.IO.Pipes;

public partial class EditarOrdemServ : TabbedPage
{
    /// <summary>
    /// The whole page is assembled here, and the order matters. Controls must exist before handlers
    /// and layouts refer to them, and the three loads at the end depend on all of it. Everything
    /// from reading App.CLI onward sits in one try block, so a failure at any step skips every
    /// later step and is only reported through Aviso.
    /// </summary>
    public EditarOrdemServ()
    {
        // A local captured by the btSign and CurrentPageChanged lambdas, so both share and
        // overwrite the same variable after the constructor returns. btSign sets it to "os" before
        // opening Foto, and a tab switch sets it to the new tab's title.
        var _page_name = "";

        // A new Services.DataService is created for each page instance. The constructor body never
        // uses _db itself, so any use comes from the methods called by the handlers and by the
        // final loads.
        _db = new Services.DataService();

        os_cli_nome = new Label
        {
            Text = "",
            FontSize = 16,
            FontAttributes = FontAttributes.Bold,
        };


        btMapa = new Button
        {
            ImageSource = "mapa.png",
            Text = "Abrir Mapa",
            BorderWidth = 0,
            HorizontalOptions = LayoutOptions.Center,

        };

        btSign = new Button
        {
            ImageSource = "edit.png",
            Text = "OBTER ASSINATURA",
            BorderWidth = 0,
            HorizontalOptions = LayoutOptions.Center,

        };

        os_id = new Label
        {
            Text = "",
            FontSize = 20,
            FontAttributes = FontAttributes.Bold,
            HorizontalOptions = LayoutOptions.End
        };

        // These seven pickers are created with no ItemsSource, so they start empty until later
        // code fills them. Setting IsVisible to true only states the default explicitly.
        os_tipo = new Picker();
        os_tipo.IsVisible = true;
        os_status = new Picker();
        os_status.IsVisible = true;
        os_vend_id = new Picker();
        os_vend_id.IsVisible = true;
        os_opft_id = new Picker();
        os_opft_id.IsVisible = true;
        os_nr_ctrl = new Picker();
        os_nr_ctrl.IsVisible = true;
        os_fpg_id = new Picker();
        os_fpg_id.IsVisible = true;
        os_cvto_id = new Picker();
        os_cvto_id.IsVisible = true;

        // The emission date starts at the moment the page is built and is always disabled. The
        // other date pickers start at the same moment, and further down the service level decides
        // whether they are enabled.
        os_dta_emis = new DatePicker
        {
            Date = DateTime.Now,
            IsEnabled = false,
            Format = "dd/MM/yyyy"
        };
        os_dta_prev = new DatePicker
        {
            HorizontalOptions = LayoutOptions.End,
            Date = DateTime.Now,
            Format = "dd/MM/yyyy"
        };
        os_dta_aprov = new DatePicker
        {
            Date = DateTime.Now,
            Format = "dd/MM/yyyy"
        };
        os_dta_ent = new DatePicker
        {
            HorizontalOptions = LayoutOptions.End,
            Date = DateTime.Now,
            Format = "dd/MM/yyyy HH:mm:ss"
        };
        os_dta_enc = new DatePicker
        {
            HorizontalOptions = LayoutOptions.End,
            Date = DateTime.Now,
            Format = "dd/MM/yyyy HH:mm:ss"
        };

        os_cto_id = new Entry
        {
            Text = "",
        };

        // The five editors use AutoSize TextChanges, so each one grows with its text instead of
        // keeping a fixed height. They sit inside a scrolling stack, so a long text lengthens the
        // tab instead of being clipped.
        os_obs = new Editor
        {
            Text = "",
            AutoSize = EditorAutoSizeOption.TextChanges
        };

        os_obs_defeito = new Editor
        {
            Text = "",
            AutoSize = EditorAutoSizeOption.TextChanges
        };

        os_obs_diag = new Editor
        {
            Text = "",
            AutoSize = EditorAutoSizeOption.TextChanges
        };

        os_obs_causa = new Editor
        {
            Text = "",
            AutoSize = EditorAutoSizeOption.TextChanges
        };

        os_obs_solucao = new Editor
        {
            Text = "",
            AutoSize = EditorAutoSizeOption.TextChanges
        };

        // The integration token and the integration id are shown as Labels, not Entries, so the
        // user can read them on the OS tab but cannot edit them.
        os_token = new Label
        {
            Text = ""
        };


        os_os_id = new Label
        {
            Text = ""
        };



        // This label starts as "EQUIPAMENTO". A tap on either equipment list overwrites it, so it
        // always describes the last item tapped, whichever list it came from.
        lbEQPT_DESCR = new Label
        {
            Text = "EQUIPAMENTO",
            FontSize = 16,
            Margin = new Thickness(5, 5),
        };

        edEQPT_DESCR = new SearchBar
        {
            Placeholder = "Informe Código ou Descrição"
        };

        imgFIND_EQPT = new ImageButton
        {
            Source = "search.png",
            HorizontalOptions = LayoutOptions.End
        };

        btSALVAR_EQPT = new Button
        {
            Text = "Incluir",
            ImageSource = "add.png",
            Margin = new Thickness(0, 0),
            BorderColor = Color.Parse("Transparent"),
            HorizontalOptions = LayoutOptions.Start
        };

        btCONF_EQPT = new Button
        {
            Text = "Confirmar",
            ImageSource = "check.png",
            Margin = new Thickness(0, 0),
            BorderColor = Color.Parse("Transparent"),
            HorizontalOptions = LayoutOptions.Center
        };

        btCONF_ACAO = new Button
        {
            Text = "Confirmar",
            ImageSource = "check.png",
            Margin = new Thickness(0, 0),
            BorderColor = Color.Parse("Transparent"),
            HorizontalOptions = LayoutOptions.Center
        };

        btEXCLUIR_EQPT = new Button
        {
            Text = "Excluir",
            ImageSource = "delete.png",
            Margin = new Thickness(0, 0),
            BorderColor = Color.Parse("Transparent"),
            HorizontalOptions = LayoutOptions.End
        };

        dpMaob = new Picker
        {
            Title = "Mão de Obra",
            FontSize = 16,
            IsVisible = true
        };

        // Both entries start at "1". Picking a labour item resets them, and the stepper also
        // rewrites the quantity.
        maob_qtde = new Entry
        {
            Keyboard = Keyboard.Numeric,
            Text = "1",
        };

        maob_valor = new Entry
        {
            Keyboard = Keyboard.Numeric,
            Text = "1",
        };

        // No Minimum or Maximum is set, so the Stepper defaults apply. Its handler only pushes its
        // value into maob_qtde and never reads the entry back, so a quantity typed by hand is
        // replaced by the stepper's own value at the next step.
        maob_qtde_st = new Stepper
        {
            Increment = 1,
            HorizontalOptions = LayoutOptions.Fill
        };

        btSALVAR_MAOB = new Button
        {
            Text = "Incluir",
            ImageSource = "add.png",
            Margin = new Thickness(0, 0),
            BorderColor = Color.Parse("Transparent"),
        };

        btEXCLUIR_MAOB = new Button
        {
            Text = "Excluir",
            ImageSource = "delete.png",
            Margin = new Thickness(0, 0),
            BorderColor = Color.Parse("Transparent"),
        };

        edPROD_DESCR = new SearchBar
        {
            Placeholder = "Informe Código ou Descrição"
        };

        dpTprc = new Picker
        {
            Title = "Tabelas de Preço",
            FontSize = 16,
            IsVisible = true
        };

        dpProd = new Picker
        {
            Title = "Produtos",
            FontSize = 16,
            IsVisible = true
        };

        // The product quantity and value entries follow the same pattern as the labour ones. They
        // start at "1" and are reset when a product is picked or the product stepper moves.
        prod_qtde = new Entry
        {
            Keyboard = Keyboard.Numeric,
            Text = "1",
        };

        prod_valor = new Entry
        {
            Keyboard = Keyboard.Numeric,
            Text = "1",
        };

        prod_qtde_st = new Stepper
        {
            Increment = 1,
            HorizontalOptions = LayoutOptions.Fill
        };

        btSALVAR_PROD = new Button
        {
            Text = "Incluir",
            ImageSource = "add.png",
            Margin = new Thickness(0, 0),
            BorderColor = Color.Parse("Transparent"),
        };

        btEXCLUIR_PROD = new Button
        {
            Text = "Excluir",
            ImageSource = "delete.png",
            Margin = new Thickness(0, 0),
            BorderColor = Color.Parse("Transparent"),
        };

        // The total starts as the fixed text "R$ 0.00". Nothing in the constructor changes it, so
        // any later value comes from the methods called at the end or from the handlers.
        os_vlr_tot = new Label
        {
            Text = "R$ 0.00",
            FontSize = 36,
            HorizontalOptions = LayoutOptions.Center,
            FontAttributes = FontAttributes.Bold
        };

        // SALVAR OS and CANCELAR EDIÇÃO get a 30-unit top margin, which separates them from the
        // payment pickers above them on the Total tab.
        btSALVAR = new Button
        {
            Text = "SALVAR OS",
            ImageSource = "check.png",
            Margin = new Thickness(0, 30, 0, 0),
            BorderColor = Color.Parse("Transparent"),
        };

        btCANCELAR = new Button
        {
            Text = "CANCELAR EDIÇÃO",
            ImageSource = "remove.png",
            Margin = new Thickness(0, 30, 0, 0),
            BorderColor = Color.Parse("Transparent"),
        };

        // Motivos

        slMOTV_TROCA = new StackLayout
        {
            Margin = new Thickness(5),
            IsVisible = false,
            HorizontalOptions = LayoutOptions.Fill,
        };

        slMOTV_ROTA = new StackLayout
        {
            Margin = new Thickness(5),
            IsVisible = false,
            HorizontalOptions = LayoutOptions.Fill,
        };

        // This is the default title. It is replaced by "NOVA OS" below when the order has no os_id
        // yet.
        Title = "Editar Ordem Serviço";

        try
        {
            // The trade name in cli_fantasia is preferred. When Vazio reports it empty, the legal
            // name in cli_nome is shown instead.
            os_cli_nome.Text = App.CLI.cli_fantasia;
            if (Aplicacao.Funcoes.Vazio(App.CLI.cli_fantasia))
            {
                os_cli_nome.Text = App.CLI.cli_nome;
            }

            // An os_id of 0 is treated as an order not yet numbered, and only the page title
            // reflects this.
            if (App.OS.os_id == 0)
            {
                Title = "NOVA OS";
            }


            // Every check in this block is the same: the level string is converted with Get_Int
            // and compared with > 1. At level 1, the four dates other than emission and the four
            // diagnosis editors are read-only. At level 2 or above, they are all editable.
            os_dta_prev.IsEnabled = Aplicacao.Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1;
            os_dta_ent.IsEnabled = Aplicacao.Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1;
            os_dta_enc.IsEnabled = Aplicacao.Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1;
            os_dta_aprov.IsEnabled = Aplicacao.Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1;
            os_obs_defeito.IsEnabled = Aplicacao.Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1;
            os_obs_diag.IsEnabled = Aplicacao.Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1;
            os_obs_causa.IsEnabled = Aplicacao.Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1;
            os_obs_solucao.IsEnabled = Aplicacao.Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1;

            // Confirming equipment follows the same level rule as the dates, so only users above
            // level 1 can press it.
            btCONF_EQPT.IsEnabled = Aplicacao.Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1;
            // Save starts enabled but stays enabled only when os_situacao is exactly "P". Any
            // other value, including null or a lowercase "p", disables it for the life of the
            // page.
            btSALVAR.IsEnabled = true;
            if (App.OS.os_situacao != "P")
            {
                btSALVAR.IsEnabled = false;
            }


            // SALVAR_OS(true) reports success as a bool. On true, the page shows a confirmation
            // and pops itself. On false, it stays open with a message telling the user to check
            // the tabs, so nothing already entered is lost.
            btSALVAR.Clicked += async (s, e) =>
                {
                    bool _ret = await SALVAR_OS(true);

                    if (_ret)
                    {
                        await Aplicacao.Funcoes.Mensagem("*** ORDEM DE SERVIÇO SALVA ***", "ATENÇÃO");
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        await Aplicacao.Funcoes.Mensagem("*** ORDEM DE SERVIÇO NÃO SALVA. VERIFIQUE INFORMAÇÕES DAS ABAS ***", "ATENÇÃO");
                    }
                };

            // Sn asks for confirmation first, and a negative answer does nothing.
            btCANCELAR.Clicked += async (s, e) =>
                   {
                       Boolean _r = await Aplicacao.Funcoes.Sn("CANCELAR EDIÇÃO", "Confirma o Cancelamento da Ordem de Serviço");

                       if (_r)
                       {
                           // Level "1" users cannot leave through cancel on an order already sent.
                           // The level is compared here as the raw string "1", not through Get_Int
                           // as elsewhere. A stored value such as "01" would not match.
                           if (!(App.OS.os_flg_send == "S" && App.USR.usr_nivel_serv == "1"))
                           {
                               await Navigation.PopAsync();
                           }
                           else
                           {
                               // The page stays open in this branch, so a level-1 user on an order
                               // already sent cannot leave through this button.
                               await Aplicacao.Funcoes.Mensagem("*** ORDEM DE SERVIÇO JÁ INTEGRADA. AÇÃO INVÁLIDA ***", "ATENÇÃO");
                           }
                       }
                   };

            // Adding equipment takes the selection from lstEQPT, the search results, and not from
            // lstOSE, the order's own equipment. With nothing selected, it warns and returns
            // before reading eqpt_id. Only the id is passed to SALVAR_EQPT.
            btSALVAR_EQPT.Clicked += async (s, e) =>
            {
                if (lstEQPT.SelectedItem == null)
                {
                    await Aplicacao.Funcoes.Mensagem("SELECIONE EQUIPAMENTO", "ATENÇÃO");
                    return;
                }
                Models.Equipamento _eqpt = lstEQPT.SelectedItem as Models.Equipamento;
                var _eqpt_id = _eqpt.eqpt_id;
                await SALVAR_EQPT(_eqpt_id);
            };

            // EXCLUIR_EQPT and CONFIRMAR_EQPT take no arguments, so the line they act on is chosen
            // inside those methods and not by these handlers.
            btEXCLUIR_EQPT.Clicked += async (s, e) =>
            {
                await EXCLUIR_EQPT();
            };

            btCONF_EQPT.Clicked += async (s, e) =>
            {
                await CONFIRMAR_EQPT();
            };

            // The signature screen opens only when os_os_id, the integration id shown on the OS
            // tab, is above 0. Otherwise the user is told the order has not been sent yet. Foto
            // receives "os" and the title "ASSINATURA OS".
            btSign.Clicked += async (s, e) =>
            {

                if (App.OS.os_os_id > 0)
                {
                    _page_name = "os";
                    var _popup = new Popup();
                    await Aplicacao.Funcoes.NavigateTo(new Foto(_page_name, "ASSINATURA OS"));
                }
                else
                {
                    await Aplicacao.Funcoes.Mensagem("OS AINDA NÃO FOI ENVIADA !", "ATENÇÃO");
                }
            };

            // The payment-method picker is handled by a named method, not a lambda, so its logic
            // lives outside this constructor.
            os_fpg_id.SelectedIndexChanged += os_fpg_id_SelectedIndexChanged;

            // A one-cell grid whose only child is the equipment search bar.
            var gridEqpt = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition ()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                }
            };
            gridEqpt.Add(edEQPT_DESCR, 0, 0);
            // The search runs only when the text has more than 3 characters, or when it is
            // cleared. Typing "bomb" queries nothing at "b", "bo" or "bom", and queries at "bomb".
            // Clearing the box calls Get_Eqpt with "" to reload the unfiltered list. Lengths from
            // 1 to 3 leave the list unchanged.
            edEQPT_DESCR.TextChanged += async (s, e) =>
            {
                if (edEQPT_DESCR.Text.Length > 3)
                {
                    await Get_Eqpt(edEQPT_DESCR.Text);
                }
                if (edEQPT_DESCR.Text.Length == 0)
                {
                    await Get_Eqpt(edEQPT_DESCR.Text);
                }
            };

            // The list of equipment search results that Get_Eqpt is expected to fill. Uneven rows
            // let each two-line cell take its own height.
            lstEQPT = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
            };

            // The bindings use property names given as strings, so "eqpt_descr" and "eqpt_nr_pat"
            // must match the model's property names. A mismatch shows an empty label and throws no
            // error. The number is shown as "NrPat {0}".
            lstEQPT.ItemTemplate = new DataTemplate(() =>
            {
                var stkL = new VerticalStackLayout();

                var labelDescr = new Label { };
                labelDescr.SetBinding(Label.TextProperty, "eqpt_descr");

                var labelNrPat = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,

                };
                labelNrPat.SetBinding(Label.TextProperty, "eqpt_nr_pat", stringFormat: "NrPat {0}");

                var grid = new Grid
                {
                    Margin = new Thickness(0, 0),
                    RowDefinitions =
                    {
                        new RowDefinition ()
                        {
                        },
                        new RowDefinition ()
                        {
                        }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                          {
                               Width = new GridLength(1, GridUnitType.Auto)
                          }
                    }
                };

                grid.Add(labelDescr, 0, 0);
                grid.Add(labelNrPat, 0, 1);

                stkL.Children.Add(grid);
                stkL.Children.Add(new BoxView
                {
                    HeightRequest = 1
                });

                return new ViewCell
                {
                    View = stkL
                };
            });

            // The tapped item becomes the selection, which btSALVAR_EQPT reads later. The id is
            // padded to four digits, so id 42 with description "BOMBA" and patrimony 123 shows
            // "0042.BOMBA NrPat: 123". ATUALIZAR_EQPT then runs.
            lstEQPT.ItemTapped += async (s, e) =>
            {
                lstEQPT.SelectedItem = (s as ListView).SelectedItem;
                Models.Equipamento item = lstEQPT.SelectedItem as Models.Equipamento;
                lbEQPT_DESCR.Text = $"{item.eqpt_id.ToString("0000")}.{item.eqpt_descr} NrPat: {item.eqpt_nr_pat}";
                await ATUALIZAR_EQPT();
            };

            // The search list sits in a ScrollView whose height comes from ResizeWindow(180),
            // which keeps the list from pushing the buttons and the order's equipment list off the
            // tab.
            ScrollView _scrollEqpt = new ScrollView
            {
                HeightRequest = Aplicacao.Funcoes.ResizeWindow(180),
                Content = lstEQPT,
            };

            // The equipment already attached to the order. Each row carries two checkboxes and,
            // unlike the search list, adds the plate to the label when tapped.
            lstOSE = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
            };

            lstOSE.ItemTemplate = new DataTemplate(() =>
            {
                var stkL = new VerticalStackLayout();

                var labelDescr = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Start };
                labelDescr.SetBinding(Label.TextProperty, "eqpt_descr");

                var labelNrPat = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                };
                labelNrPat.SetBinding(Label.TextProperty, "eqpt_nr_pat", stringFormat: "NrPat {0}");

                // CheckBox.IsChecked binds two-way by default, so ticking a box writes straight
                // into the row object's _flag (right column) or _flag_conf (left column). The
                // methods acting on the list can then read which rows are marked.
                var checkBoxCOL = new CheckBox
                {
                    HorizontalOptions = LayoutOptions.End,
                };
                checkBoxCOL.SetBinding(CheckBox.IsCheckedProperty, "_flag");

                var checkBoxCONF = new CheckBox();
                checkBoxCONF.SetBinding(CheckBox.IsCheckedProperty, "_flag_conf");
                checkBoxCONF.HorizontalOptions = LayoutOptions.Start;
                // The confirmation checkbox is enabled for level 2 and above. The level is read
                // each time a cell is created, not once for the whole list.
                checkBoxCONF.IsEnabled = Aplicacao.Funcoes.Get_Int(App.USR.usr_nivel_serv) >= 2;


                // The columns are 30 units for the confirmation box, two equal star columns for
                // the description and the number, and 50 units for the _flag box.
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition ()
                        {
                        }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                        { Width = new GridLength(30) },
                        new ColumnDefinition
                        { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition
                        { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition
                        { Width = new GridLength(50) }
                    }
                };
                grid.Add(checkBoxCONF, 0, 0);
                grid.Add(labelDescr, 1, 0);
                grid.Add(labelNrPat, 2, 0);
                grid.Add(checkBoxCOL, 3, 0);

                stkL.Children.Add(grid);
                stkL.Children.Add(new BoxView
                {
                    HeightRequest = 1
                });

                return new ViewCell
                {
                    View = stkL
                };
            });

            // The tapped row is kept in the field _eqpt_sel, which outlives this handler. The
            // label gains "Placa:" with eqpt_placa, and ATUALIZAR_EQPT runs after the label is
            // set.
            lstOSE.ItemTapped += async (s, e) =>
            {
                lstOSE.SelectedItem = (s as ListView).SelectedItem;
                _eqpt_sel = (s as ListView).SelectedItem as Models.OrdemServE;

                lbEQPT_DESCR.Text = $"{_eqpt_sel.eqpt_descr} NrPat: {_eqpt_sel.eqpt_nr_pat} Placa: {_eqpt_sel.eqpt_placa}";

                await ATUALIZAR_EQPT();
            };

            // Three equal columns hold Incluir, Confirmar and Excluir, aligned Start, Center and
            // End inside their cells.
            var gridEqptBut = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition ()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition(),
                    new ColumnDefinition(),
                }
            };

            gridEqptBut.Add(btSALVAR_EQPT, 0, 0);
            gridEqptBut.Add(btCONF_EQPT, 1, 0);
            gridEqptBut.Add(btEXCLUIR_EQPT, 2, 0);

            StackLayout _footerEQPT = new StackLayout
            {
                Margin = new Thickness(0, 0),
                Padding = new Thickness(2, 2),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                {
                    gridEqptBut,
                }
            };

            // There is one ScrollView per tab. The names and contents do not line up one to one,
            // for example _pageVd holds the equipment stack, so follow the assignments further
            // down.
            ScrollView _pageVd = new ScrollView();
            ScrollView _pageOs = new ScrollView();
            ScrollView _pageMo = new ScrollView();
            ScrollView _pageMp = new ScrollView();
            ScrollView _pageAC = new ScrollView();
            ScrollView _pageTT = new ScrollView();

            // gridVda, with its label and the os_nr_ctrl picker, starts hidden. Nothing in the
            // constructor makes it visible.
            gridVda = new Grid
            {
                IsVisible = false,
                RowDefinitions =
                {
                    new RowDefinition (),
                    new RowDefinition ()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition ()
                }
            };
            gridVda.Add(new Label
            {
                Text = "ORDEM DE SERVIÇO",
                Margin = new Thickness(0)
            }, 0, 0);
            gridVda.Add(os_nr_ctrl, 0, 1);

            // A 4×2 grid. Row 0 holds the client and number captions, row 1 their values, row 2
            // the type and status captions, and row 3 their pickers.
            var gridCli = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition (),
                    new RowDefinition (),
                    new RowDefinition (),
                    new RowDefinition ()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition (),
                    new ColumnDefinition()
                }
            };
            gridCli.Add(new Label
            {
                Text = "CLIENTE",
                HorizontalOptions = LayoutOptions.Start
            }, 0, 0);
            gridCli.Add(new Label
            {
                Text = "NÚMERO",
                HorizontalOptions = LayoutOptions.End
            }, 1, 0);
            gridCli.Add(os_cli_nome, 0, 1);
            gridCli.Add(os_id, 1, 1);
            gridCli.Add(new Label
            {
                Text = "TIPO",
                HorizontalOptions = LayoutOptions.Start
            }, 0, 2);
            gridCli.Add(new Label
            {
                Text = "STATUS",
                HorizontalOptions = LayoutOptions.Start
            }, 1, 2);
            gridCli.Add(os_tipo, 0, 3);
            gridCli.Add(os_status, 1, 3);

            // The unnamed Grids inside this stack declare no rows or columns, so every child
            // shares a single cell. Captions and pickers are told apart only by Start and End
            // alignment.
            var stkVda = new VerticalStackLayout()
            {
                Spacing = 5,
                Padding = new Thickness(10),
                Children =
                {
                    gridCli,
                    new Label { Text = "VENDEDOR" },
                    os_vend_id,
                    new Label { Text = "OPERAÇÃO" },
                    os_opft_id,
                    gridVda,
                    new Grid
                    {
                        Children =
                        {
                            new Label
                            {
                                Text = "EMISSÃO",
                                HorizontalOptions = LayoutOptions.Start
                            },
                            new Label
                            {
                                Text = "PREVISÃO",
                                HorizontalOptions = LayoutOptions.End
                            }
                        }
                    },
                    new Grid
                    {
                        Children =
                        {
                            os_dta_emis,
                            os_dta_prev
                        }
                    },
                    new Grid
                    {
                        Children =
                        {
                            new Label
                            {
                                Text = "APROVAÇÃO",
                                HorizontalOptions = LayoutOptions.Start
                            },
                            new Label
                            {
                                Text = "ENTREGA",
                                HorizontalOptions = LayoutOptions.End
                            }
                        }
                    },
                    new Grid
                    {
                        Children =
                        {
                            os_dta_aprov,
                            os_dta_ent,
                            os_dta_enc
                        }
                    },
                    new Label { Text = "NR DE CONTRATO" },
                    os_cto_id,
                    new Label { Text = "DEFEITOS / GARANTIAS" },
                    os_obs_defeito,
                    new Label { Text = "DIAGNÓSTICOS" },
                    os_obs_diag,
                    new Label { Text = "CAUSAS" },
                    os_obs_causa,
                    new Label { Text = "SOLUÇÕES" },
                    os_obs_solucao,
                    new Label { Text = "OBSERVAÇÕES" },
                    os_obs,
                    new Label { Text = "TOKEN INTEGRAÇÃO" },
                    os_token,
                    new Label { Text = "OS INTEGRAÇÃO" },
                    os_os_id,
                }
            };

            // The handler returns early on a null selection, which also covers the picker being
            // cleared. Otherwise it resets the quantity to "1" and copies maob_vlr_hora with
            // format "0.00". A rate of 45.5 becomes "45.50", with the decimal mark set by the
            // current culture.
            dpMaob.SelectedIndexChanged += (s, e) =>
            {
                if (dpMaob.SelectedItem == null)
                {
                    return;
                }

                maob_qtde.Text = "1";
                maob_valor.Text = (dpMaob.SelectedItem as Models.MaoObra).maob_vlr_hora.ToString("0.00");
            };

            // The masks are added after both entries already hold "1", so the initial text was set
            // without the mask in place.
            Aplicacao.Utils.AddMask(maob_qtde, "currency", "");
            Aplicacao.Utils.AddMask(maob_valor, "currency", "");

            // Each step rewrites the quantity with format "#0.00", so a stepper value of 3 shows
            // as "3.00" under an invariant-style culture.
            maob_qtde_st.ValueChanged += (s, e) =>
            {
                maob_qtde.Text = e.NewValue.ToString("#0.00");
            };

            var gridMoQ = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition ()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            };

            gridMoQ.Add(maob_qtde, 0, 0);
            gridMoQ.Add(maob_qtde_st, 1, 0);

            var gridMoV = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition ()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            };

            gridMoV.Add(maob_valor, 0, 0);
            gridMoV.Add(btSALVAR_MAOB, 1, 0);
            gridMoV.Add(btEXCLUIR_MAOB, 2, 0);

            // Save requires a selected labour item. The quantity and value texts go through
            // Get_Number before SALVAR_MAOB receives them with the maob_id.
            btSALVAR_MAOB.Clicked += async (s, e) =>
            {
                if (dpMaob.SelectedItem == null)
                {
                    await Aplicacao.Funcoes.Mensagem("SELECIONE MAO DE OBRA", "ATENÇÃO");
                    return;
                }
                Int32 _id = (dpMaob.SelectedItem as Models.MaoObra).maob_id;
                await SALVAR_MAOB(_id, Aplicacao.Funcoes.Get_Number(maob_qtde.Text), Aplicacao.Funcoes.Get_Number(maob_valor.Text));
            };

            btEXCLUIR_MAOB.Clicked += async (s, e) =>
            {
                await EXCLUIR_MAOB();
            };

            // The order's labour lines. Each cell shows the description with a _flag checkbox,
            // then quantity, unit value and line total.
            lstOSM = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
            };
            // The second column's ColumnDefinition has no Width, so it takes the default star
            // width and splits the row with the description. The checkbox inside asks for 50
            // units.
            lstOSM.ItemTemplate = new DataTemplate(() =>
            {
                var stkL = new VerticalStackLayout();

                var labelDescr = new Label { FontAttributes = FontAttributes.Bold };
                labelDescr.SetBinding(Label.TextProperty, "maob_descr");

                var checkBoxCOL = new CheckBox
                {
                    HorizontalOptions = LayoutOptions.End,
                    WidthRequest = 50,

                };
                checkBoxCOL.SetBinding(CheckBox.IsCheckedProperty, "_flag");

                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition ()
                        {
                        }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                          {
                               Width = new GridLength(1, GridUnitType.Star)
                          },
                          new ColumnDefinition
                          {
                          }
                    }
                };
                grid.Add(labelDescr, 0, 0);
                grid.Add(checkBoxCOL, 1, 0);

                var labelQt = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Start };
                // The quantity uses "#0" and shows no decimals, so 2.25 appears as "Qt 2", while
                // the unit and total values keep two decimals.
                labelQt.SetBinding(Label.TextProperty, "osm_qtde", stringFormat: "Qt {0:#0}");

                var labelUn = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center };
                labelUn.SetBinding(Label.TextProperty, "osm_vlr_unit", stringFormat: "Un {0:#0.00}");

                var labelTot = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End };
                labelTot.SetBinding(Label.TextProperty, "osm_vlr_item", stringFormat: "Tot {0:#0.00}");

                var gridT = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition ()
                        {
                        }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                        },
                        new ColumnDefinition
                        {
                        },
                        new ColumnDefinition
                        {
                        }
                    }
                };

                gridT.Add(labelQt, 0, 0);
                gridT.Add(labelUn, 1, 0);
                gridT.Add(labelTot, 2, 0);

                stkL.Children.Add(grid);
                stkL.Children.Add(gridT);
                stkL.Children.Add(new BoxView
                {
                    HeightRequest = 1
                });

                return new ViewCell
                {
                    View = stkL
                };
            });

            // The labour tab stacks the picker, quantity row, value row with buttons, and the line
            // list. This tab is added only for level 2 and above.
            var stkMaob = new VerticalStackLayout()
            {
                Spacing = 5,
                Children =
                {
                    new Label { Text = "Seleciona Mão-de Obra" },
                    dpMaob,
                    new Label { Text = "Quantidade" },
                    gridMoQ,
                    new Label { Text = "Valor Ref" },
                    gridMoV,
                    new Label { Text = "MAO-DE-OBRA" },
                    lstOSM
                }
            };

            // A price is looked up only when both a price table and a product are selected, so
            // picking a product before a table leaves the entries unchanged. With both set, the
            // quantity resets to "1" and the unit value becomes ObterPreco's result formatted
            // "0.00".
            dpProd.SelectedIndexChanged += (s, e) =>
            {
                if (dpTprc.SelectedItem == null)
                {
                    return;
                }
                if (dpProd.SelectedItem == null)
                {
                    return;
                }

                prod_qtde.Text = "1";

                int _tprc_id = (dpTprc.SelectedItem as Models.TabPreco).tprc_id;
                int _prod_id = (dpProd.SelectedItem as Models.Produto).prod_id;

                // ObterPreco is called synchronously inside the picker event, so a slow lookup
                // holds up the handler until it returns.
                Double _vlr_unit = ObterPreco(_tprc_id, _prod_id);

                prod_valor.Text = _vlr_unit.ToString("0.00");
            };

            Aplicacao.Utils.AddMask(prod_qtde, "currency", "");
            Aplicacao.Utils.AddMask(prod_valor, "currency", "");

            prod_qtde_st.ValueChanged += (s, e) =>
            {
                prod_qtde.Text = e.NewValue.ToString("#0.00");
            };

            var gridPrQ = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition ()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            };

            gridPrQ.Add(prod_qtde, 0, 0);
            gridPrQ.Add(prod_qtde_st, 1, 0);

            var gridPrV = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition ()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            };

            gridPrV.Add(prod_valor, 0, 0);
            gridPrV.Add(btSALVAR_PROD, 1, 0);
            gridPrV.Add(btEXCLUIR_PROD, 2, 0);

            // The price table is checked first, then the product, so an empty table triggers only
            // "SELECIONE TABELA". SALVAR_PROD receives both ids and the two entry texts converted
            // by Get_Number.
            btSALVAR_PROD.Clicked += async (s, e) =>
            {
                if (dpTprc.SelectedItem == null)
                {
                    await Aplicacao.Funcoes.Mensagem("SELECIONE TABELA", "ATENÇÃO");
                    return;
                }
                if (dpProd.SelectedItem == null)
                {
                    await Aplicacao.Funcoes.Mensagem("SELECIONE PRODUTO", "ATENÇÃO");
                    return;
                }
                Int32 _tprc_id = (dpTprc.SelectedItem as Models.TabPreco).tprc_id;
                Int32 _prod_id = (dpProd.SelectedItem as Models.Produto).prod_id;
                await SALVAR_PROD(_tprc_id, _prod_id, Aplicacao.Funcoes.Get_Number(prod_qtde.Text), Aplicacao.Funcoes.Get_Number(prod_valor.Text));
            };

            btEXCLUIR_PROD.Clicked += async (s, e) =>
            {
                await EXCLUIR_PROD();
            };


            // The product search uses the same rule as the equipment search, more than 3
            // characters or empty. CarregarPROD takes no argument and is not awaited, so it must
            // read the search text itself if it filters by it.
            edPROD_DESCR.TextChanged += (s, e) =>
            {
                if (edPROD_DESCR.Text.Length > 3)
                {
                    CarregarPROD();
                }
                if (edPROD_DESCR.Text.Length == 0)
                {
                    CarregarPROD();
                }
            };

            // The product lines use the same cell layout as the labour lines, bound to the osp_
            // properties instead of osm_.
            lstOSP = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
            };
            lstOSP.ItemTemplate = new DataTemplate(() =>
            {
                var stkL = new VerticalStackLayout();

                var labelDescr = new Label { FontAttributes = FontAttributes.Bold };
                labelDescr.SetBinding(Label.TextProperty, "prod_descr");

                var checkBoxCOL = new CheckBox
                {
                    HorizontalOptions = LayoutOptions.End,
                    WidthRequest = 50,
                };
                checkBoxCOL.SetBinding(CheckBox.IsCheckedProperty, "_flag");

                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition ()
                        {
                        }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                          {
                               Width = new GridLength(1, GridUnitType.Star)
                          },
                          new ColumnDefinition
                          {
                          }
                    }
                };
                grid.Add(labelDescr, 0, 0);
                grid.Add(checkBoxCOL, 1, 0);

                var labelQt = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Start };
                labelQt.SetBinding(Label.TextProperty, "osp_qtde", stringFormat: "Qt {0:#0}");

                var labelUn = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center };
                labelUn.SetBinding(Label.TextProperty, "osp_vlr_unit", stringFormat: "Un {0:#0.00}");

                var labelTot = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End };
                labelTot.SetBinding(Label.TextProperty, "osp_vlr_item", stringFormat: "Tot {0:#0.00}");

                var gridT = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition ()
                        {
                        }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                        },
                        new ColumnDefinition
                        {
                        },
                        new ColumnDefinition
                        {
                        }
                    }
                };

                gridT.Add(labelQt, 0, 0);
                gridT.Add(labelUn, 1, 0);
                gridT.Add(labelTot, 2, 0);

                stkL.Children.Add(grid);
                stkL.Children.Add(gridT);
                stkL.Children.Add(new BoxView
                {
                    HeightRequest = 1
                });

                return new ViewCell
                {
                    View = stkL
                };
            });

            var stkProd = new VerticalStackLayout()
            {
                Spacing = 5,
                Children =
                {
                    dpTprc,
                    edPROD_DESCR,
                    dpProd,
                    new Label { Text = "Quantidade" },
                    gridPrQ,
                    new Label { Text = "Valor Unitário" },
                    gridPrV,
                    new Label { Text = "PRODUTOS" },
                    lstOSP
                }
            };

            // The defects, diagnoses, causes and solutions lists share one cell layout: a
            // "tb_descr" label in a star column and a two-way "_flag" checkbox in a 50-unit
            // column.
            lstDEFEITO = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
            };
            lstDEFEITO.ItemTemplate = new DataTemplate(() =>
            {
                var stkL = new VerticalStackLayout
                {
                    Spacing = 2,
                };

                var labelDescr = new Label { HorizontalOptions = LayoutOptions.Start };
                labelDescr.SetBinding(Label.TextProperty, "tb_descr");

                var checkBoxCOL = new CheckBox
                {
                    HorizontalOptions = LayoutOptions.End
                };
                checkBoxCOL.SetBinding(CheckBox.IsCheckedProperty, "_flag");

                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition ()
                        {
                        }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(50)
                        },
                    }
                };
                grid.Add(labelDescr, 0, 0);
                grid.Add(checkBoxCOL, 1, 0);

                stkL.Children.Add(grid);
                stkL.Children.Add(new BoxView
                {
                    HeightRequest = 1
                });

                return new ViewCell
                {
                    View = stkL
                };
            });

            lstDIAG = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
            };
            lstDIAG.ItemTemplate = new DataTemplate(() =>
            {
                var stkL = new VerticalStackLayout
                {
                    Spacing = 2,
                };

                var labelDescr = new Label { HorizontalOptions = LayoutOptions.Start };
                labelDescr.SetBinding(Label.TextProperty, "tb_descr");

                var checkBoxCOL = new CheckBox
                {
                    HorizontalOptions = LayoutOptions.End
                };
                checkBoxCOL.SetBinding(CheckBox.IsCheckedProperty, "_flag");

                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition ()
                        {
                        }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(50)
                        },
                    }
                };
                grid.Add(labelDescr, 0, 0);
                grid.Add(checkBoxCOL, 1, 0);

                stkL.Children.Add(grid);
                stkL.Children.Add(new BoxView
                {
                    HeightRequest = 1
                });

                return new ViewCell
                {
                    View = stkL
                };
            });

            lstCAUSA = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
            };
            lstCAUSA.ItemTemplate = new DataTemplate(() =>
            {
                var stkL = new VerticalStackLayout
                {
                    Spacing = 2,
                };

                var labelDescr = new Label { HorizontalOptions = LayoutOptions.Start };
                labelDescr.SetBinding(Label.TextProperty, "tb_descr");

                var checkBoxCOL = new CheckBox
                {
                    HorizontalOptions = LayoutOptions.End
                };
                checkBoxCOL.SetBinding(CheckBox.IsCheckedProperty, "_flag");

                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    RowDefinitions =
                    {
                        new RowDefinition ()
                        {
                        }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(50)
                        },
                    }
                };

                grid.Add(labelDescr, 0, 0);
                grid.Add(checkBoxCOL, 1, 0);

                stkL.Children.Add(grid);
                stkL.Children.Add(new BoxView
                {
                    HeightRequest = 1
                });

                return new ViewCell
                {
                    View = stkL
                };
            });

            lstSOLUCAO = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
            };
            lstSOLUCAO.ItemTemplate = new DataTemplate(() =>
            {
                var stkL = new VerticalStackLayout
                {
                    Spacing = 2,
                };

                var labelDescr = new Label { HorizontalOptions = LayoutOptions.Start };
                labelDescr.SetBinding(Label.TextProperty, "tb_descr");

                var checkBoxCOL = new CheckBox
                {
                    HorizontalOptions = LayoutOptions.End
                };
                checkBoxCOL.SetBinding(CheckBox.IsCheckedProperty, "_flag");

                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions =
                    {
                        new RowDefinition ()
                        {
                        }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(50)
                        },
                    }
                };

                grid.Add(labelDescr, 0, 0);
                grid.Add(checkBoxCOL, 1, 0);

                stkL.Children.Add(grid);
                stkL.Children.Add(new BoxView
                {
                    HeightRequest = 1
                });

                return new ViewCell
                {
                    View = stkL
                };
            });

            // Levels gate the action lists separately. Defects need level 1 or above, and the
            // other three need level 2 or above. Level 0 leaves all four disabled, and level 1
            // enables only defects.
            lstDEFEITO.IsEnabled = Aplicacao.Funcoes.Get_Int(App.USR.usr_nivel_serv) > 0;
            lstDIAG.IsEnabled = Aplicacao.Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1;
            lstCAUSA.IsEnabled = Aplicacao.Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1;
            lstSOLUCAO.IsEnabled = Aplicacao.Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1;


            // CONFIRMAR_ACAO takes no arguments, so which marked rows it handles is decided inside
            // it.
            btCONF_ACAO.Clicked += async (s, e) =>
            {
                await CONFIRMAR_ACAO();
            };

            // Each action list gets a ScrollView sized by ResizeWindow(150), so the four lists
            // stack on the Ações tab without one filling the screen.
            var _scrollDef = new ScrollView
            {
                HeightRequest = Aplicacao.Funcoes.ResizeWindow(150),
                Content = lstDEFEITO,
            };
            var _scrollDia = new ScrollView
            {
                HeightRequest = Aplicacao.Funcoes.ResizeWindow(150),
                Content = lstDIAG,
            };
            var _scrollCausa = new ScrollView
            {
                HeightRequest = Aplicacao.Funcoes.ResizeWindow(150),
                Content = lstCAUSA,
            };
            var _scrollSoluc = new ScrollView
            {
                HeightRequest = Aplicacao.Funcoes.ResizeWindow(150),
                Content = lstSOLUCAO,
            };

            // btCONF_ACAO sits above the four lists, so confirming actions is the first control on
            // that tab.
            var slMotivos = new VerticalStackLayout()
            {
                Spacing = 5,
                Children =
                {
                    btCONF_ACAO,
                    new Label { Text="Defeitos", FontSize = 16, },
                    _scrollDef,
                    new Label { Text="Diagnóstico", FontSize = 16, },
                    _scrollDia,
                    new Label { Text="Causas", FontSize = 16, },
                    _scrollCausa,
                    new Label { Text="Soluções", FontSize = 16, },
                    _scrollSoluc,
                }
            };

            // The equipment tab, from top to bottom: the search bar, the result list, the
            // selected-item label, the action buttons, then the order's own equipment list.
            var stkBod = new VerticalStackLayout
            {
                Spacing = 5,
                Children = {
                    gridEqpt,
                    new Label { Text="Lista de Equipamentos", HorizontalTextAlignment = TextAlignment.Center },
                    _scrollEqpt,
                    new StackLayout
                    {
                        Orientation=StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Fill,
                        Children = { lbEQPT_DESCR }
                    },

                    _footerEQPT,
                    new Label { Text = "EQUIPAMENTOS DA OS", FontSize = 16 },
                            lstOSE
                }
            };

            // The Total tab: the total amount, the payment method and due-condition pickers, then
            // save, signature and cancel, separated by 1-unit BoxViews.
            var stkBtF = new VerticalStackLayout()
            {
                Spacing = 10,
                Children =
                {
                    new Label{Text = "TOTAL"},
                    os_vlr_tot,

                    new Label{Text ="FORMA DE PAGAMENTO" },
                    os_fpg_id,

                    new Label{Text ="CONDIÇÃO DE VENCIMENTO" },
                    os_cvto_id,

                    btSALVAR,
                    new BoxView{ HeightRequest = 1 },
                    btSign,
                    new BoxView{ HeightRequest = 1 },
                    btCANCELAR,
                }
            };

            _pageOs.Content = stkVda;
            _pageVd.Content = stkBod;
            _pageMo.Content = stkMaob;
            _pageMp.Content = stkProd;
            _pageAC.Content = slMotivos;
            _pageTT.Content = stkBtF;

            // Each tab's ScrollView is wrapped in a Frame before becoming a page's Content.
            var fl_OS = new Frame { Content = _pageOs }; // OS
            var fl_Eq = new Frame { Content = _pageVd }; // Equipamentos      
            var fl_Mo = new Frame { Content = _pageMo }; // Mão de Obra
            var fl_Pr = new Frame { Content = _pageMp }; // Produtos
            var fl_AC = new Frame { Content = _pageAC }; // AÇÕES
            var fl_TT = new Frame { Content = _pageTT }; // SOMA

            var pg0 = new ContentPage
            {
                Title = "OS",
                IconImageSource = "invoice.png",
                Content = fl_OS
            };
            var pg1 = new ContentPage
            {
                Title = "Equipamentos",
                IconImageSource = "config.png",
                Content = fl_Eq
            };
            var pg2 = new ContentPage
            {
                Title = "Ações",
                IconImageSource = "draft.png",
                Content = fl_AC
            };
            var pg3 = new ContentPage
            {
                Title = "Mão-Obra",
                IconImageSource = "imagem.png",
                Content = fl_Mo
            };
            var pg4 = new ContentPage
            {
                Title = "Produtos",
                IconImageSource = "draft.png",
                Content = fl_Pr
            };
            var pg5 = new ContentPage
            {
                Title = "Total",
                IconImageSource = "check.png",
                Content = fl_TT
            };

            // The tab order is OS, Equipamentos, Ações, Mão-Obra, Produtos, Total. Mão-Obra is
            // inserted only for level 2 and above, so index-based code would see different
            // positions for Produtos and Total at level 1.
            Children.Add(pg0);
            Children.Add(pg1);
            Children.Add(pg2);
            if (Aplicacao.Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1)
            {
                Children.Add(pg3);
            }
            Children.Add(pg4);
            Children.Add(pg5);

            // Errors in this handler are swallowed by the empty catch, so a failing reload leaves
            // the tab as it was with no message.
            this.CurrentPageChanged += async (s, e) =>
            {
                try
                {
                    // The three discarded reads act as a guard. With no operation selected in
                    // os_opft_id, the cast gives null, reading a member throws, and the catch
                    // skips every reload below.
                    _ = (os_opft_id.SelectedItem as Models.OperFat).opft_id;
                    _ = (os_opft_id.SelectedItem as Models.OperFat).opft_flg_vda;
                    _ = (os_opft_id.SelectedItem as Models.OperFat).opft_tipo_fat;
                    _page_name = CurrentPage.Title;

                    // Tabs are matched by title string, so renaming "Equipamentos" or "Mão-Obra"
                    // silently stops their reloads. Equipamentos runs an unfiltered Get_Eqpt
                    // before ATUALIZAR_EQPT, and no other tab triggers a load.
                    if (_page_name == "Equipamentos")
                    {
                        await Get_Eqpt("");
                        await ATUALIZAR_EQPT();
                    }
                    if (_page_name == "Mão-Obra")
                    {
                        await ATUALIZAR_MAOB();
                    }
                }
                catch (Exception)
                {
                }
            };

            // The pickers, the rules and the order itself are loaded last, after every control
            // exists and every handler is attached, so whatever these calls set lands on fully
            // built controls.
            Get_COMBOS();

            Get_REGRAS();

            Get_OS();

        }
        catch (Exception ex)
        {
            // Any exception from the steps above ends up here. Only the message is shown, and the
            // page is returned with whatever was built before the failing step.
            Aplicacao.Funcoes.Aviso(ex.Message);
        }
    }
}
