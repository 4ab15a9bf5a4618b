/*
 * Builds a page that lists receivable titles (Crec rows) from the local SQLite store, with a
 * collapsible filter panel, three running totals and a toolbar button that re-downloads the data.
 * The constructor lays out the controls and wires the picker and search bar to CONSULTAR.
 * CONSULTAR turns the picker choice into a situation code for Get_CREC. Get_CREC filters the whole
 * local table in memory, binds the result to the list and recomputes the totals from that same
 * filtered set. The sync path (BtSYNC_Clicked → Carga_CREC) replaces the local Crec table with the
 * server copy and then runs CONSULTAR again, so the list reflects the new rows.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using SQLite;
using Newtonsoft.Json;
using System.Linq;

namespace ZenroRix;

public class ConsCrec : ContentPage
{
    /// <summary>
    /// Used only by Carga_CREC to fetch the server JSON; all reads for display go through the local
    /// table in Get_CREC.
    /// </summary>
    DataService _db;
    private ToolbarItem btFILTER;
    private ToolbarItem btSYNC;
    private SearchBar edFIND;
    private CollectionView cvCREC;
    private Picker dpSit;
    private Label lbTT_TIT, lbTT_PEND, lbTT_CRED;
    private Frame fraFIL;
    private VerticalStackLayout pnFIL;
    private WebView oBrowser;
    /// <summary>
    /// Comes from the constructor argument and is read once, to decide whether the filter frame
    /// starts visible (1 shows it, any other value hides it).
    /// </summary>
    int nView = 1;

    public ConsCrec(int nVisao = 1)
    {
        _db = new DataService();

        edFIND = new SearchBar { Text = "", Placeholder = "Pesquisar Cliente" };
        cvCREC = new();
        // These are placeholders; the three total labels are created again with styling inside the
        // try block, and those later instances are the ones placed in the layout and updated by
        // Get_CREC.
        lbTT_TIT= new(); lbTT_PEND = new(); lbTT_CRED= new();
        fraFIL = new() { CornerRadius = 8 };
        pnFIL = new();

        // BROWSER
        oBrowser = new WebView();

        Title = "Consulta Financeiro";

        try
        {
            nView = nVisao;

            // TOTAIS
            lbTT_TIT = new Label
            {
                Text = "R$ 0.00",
                Margin = 5,
                FontSize = 16,
                TextColor = Color.Parse("DarkGreen"),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
            };
            lbTT_PEND = new Label
            {
                Text = "R$ 0.00",
                Margin = 5,
                FontSize = 16,
                TextColor = Color.Parse("DarkRed"),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
            };
            lbTT_CRED = new Label
            {
                Text = "R$ 0.00",
                Margin = 5,
                FontSize = 16,
                TextColor = Color.Parse("DarkBlue"),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.End,
            };

            // The filter button only toggles the frame that holds the picker and search bar;
            // hiding it does not reset the filter, so the current choice still applies.
            btFILTER = new ToolbarItem { Text = "", IconImageSource = "filter.png" };
            btFILTER.Clicked += (sender, e) => { fraFIL.IsVisible = !fraFIL.IsVisible; };
            ToolbarItems.Add(btFILTER);

            btSYNC = new ToolbarItem { Text = "", IconImageSource = "download.png" };
            btSYNC.Clicked += BtSYNC_Clicked;
            ToolbarItems.Add(btSYNC);

            dpSit = new Picker { Title = "Situação", IsVisible = true };
            // Each entry must keep the "number.label" shape, because CONSULTAR splits on '.' and
            // parses the leading part as the situation code passed to Get_CREC (0 all, 1 overdue,
            // 2 credits).
            dpSit.Items.Add($"0.Todos"); dpSit.Items.Add($"1.Atrasados"); dpSit.Items.Add($"2.Créditos");

            var oTit1 = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition ()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition (),
                    new ColumnDefinition ()
                },
            };
            oTit1.Add(new Label { Text="Situação", FontSize=13 }, 0, 0);
            oTit1.Add(new Label { Text = "Cliente", FontSize=13 }, 1, 0);
            var oDp1 = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition ()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition (),
                    new ColumnDefinition ()
                },
            };
            oDp1.Add(dpSit, 0, 0);
            oDp1.Add(edFIND, 1, 0);
            pnFIL.Add(oTit1); pnFIL.Add(oDp1);
            fraFIL.Content = pnFIL;
            // With nView 1 the filters are shown at once; otherwise the user opens them with the
            // filter button.
            fraFIL.IsVisible = nView == 1;

            // TOTAIS
            var oTots = new VerticalStackLayout { Spacing = 10 };
            var oTit = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition ()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition (),
                    new ColumnDefinition (),
                    new ColumnDefinition (),
                },
            };
            oTit.Add(new Label { Text="Total Títulos",FontSize=13,HorizontalOptions=LayoutOptions.Start }, 0, 0);
            oTit.Add(new Label { Text = "Total Atrasado",FontSize=13,HorizontalOptions=LayoutOptions.Center }, 1, 0);
            oTit.Add(new Label { Text = "Total Créditos",FontSize=13,HorizontalOptions=LayoutOptions.End }, 2, 0);
            oTots.Add(oTit);
            var oTots1 = new VerticalStackLayout { Spacing = 10 };
            // ********************** VALORES

            var oVal = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition ()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition (),
                    new ColumnDefinition (),
                    new ColumnDefinition (),
                },
            };
            oVal.Add(lbTT_TIT, 0, 0);
            oVal.Add(lbTT_PEND, 1, 0);
            oVal.Add(lbTT_CRED, 2, 0);
            oTots1.Add(oVal);
            // The handlers are attached before SelectedIndex is set near the end of the
            // constructor, so that assignment fires the first query.
            dpSit.SelectedIndexChanged += dpSit_Select;
            edFIND.TextChanged += EdFIND_TextChanged;

            cvCREC = new CollectionView
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    var lista = new VerticalStackLayout()
                    {
                        HorizontalOptions = LayoutOptions.Fill,
                        Padding = 5,
                        Spacing = 2
                    };
                    // Each row's background comes from the item's flag_cor property, so row
                    // colouring is decided by the data rather than by this page.
                    lista.SetBinding(VerticalStackLayout.BackgroundColorProperty, "flag_cor");

                    var lbNOMECLI = new Label { FontAttributes = FontAttributes.Bold };
                    lbNOMECLI.SetBinding(Label.TextProperty, "crec_cli_nome");
                    var oLin2 = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition (),
                        },
                        ColumnDefinitions =
                        {                        
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto)},
                        },
                    };
                    oLin2.Add(lbNOMECLI, 0, 0);
                    var lbEMISSAO = new Label { Margin = new Thickness(0, 5, 0, 5) };
                    lbEMISSAO.SetBinding(Label.TextProperty, "crec_dta_emis", stringFormat: "Emissão {0:dd/MM/yyyy}");
                    var lbVENCTO = new Label { Margin = new Thickness(0, 5, 0, 5),
                        HorizontalOptions= LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.End
                    };
                    lbVENCTO.SetBinding(Label.TextProperty, "crec_dta_vcto", stringFormat: "Vencto {0:dd/MM/yyyy}");
                    var oLin21 = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition ()
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        },
                    };
                    oLin21.Add(lbEMISSAO, 0, 0);
                    oLin21.Add(lbVENCTO, 1, 0);
                    var lbID = new Label { Margin = new Thickness(0, 5, 0, 5) };
                    lbID.SetBinding(Label.TextProperty, "crec_id_org", stringFormat: "Título {0}");
                    var lbTIPO = new Label
                    {
                        Margin = new Thickness(0, 5, 0, 5),
                        HorizontalOptions = LayoutOptions.End
                    };
                    lbTIPO.SetBinding(Label.TextProperty, "crec_tipo", stringFormat: "{0}");
                    var oLin22 = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition ()
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        },
                    };
                    oLin22.Add(lbID, 0, 0);
                    oLin22.Add(lbTIPO, 1, 0);
                    var lbCONTA = new Label
                    {
                        Margin = new Thickness(0, 5, 0, 5),
                        HorizontalOptions = LayoutOptions.Start,
                    };
                    // With this custom format a zero integer part is dropped, so 0.5 shows as
                    // "Valor R$ .50", while 1234.5 shows as "Valor R$ 1,234.50" where the culture
                    // groups with commas.
                    lbCONTA.SetBinding(Label.TextProperty, "crec_valor", stringFormat: "Valor R$ {0:###,###,###.00}");
                    var lbAGCONTA = new Label
                    {
                        Margin = new Thickness(0, 5, 0, 5),
                        HorizontalOptions = LayoutOptions.End
                    };
                    lbAGCONTA.SetBinding(Label.TextProperty, "crec_saldo", stringFormat: "Saldo R$ {0:###,###,###.00}");

                    var oLin23 = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition ()
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        },
                    };
                    oLin23.Add(lbCONTA, 0, 0);
                    oLin23.Add(lbAGCONTA, 1, 0);
                    lista.Add(oLin2);
                    lista.Add(oLin21);
                    lista.Add(oLin22);
                    lista.Add(oLin23);
                    var oBox = new VerticalStackLayout() { Spacing = 5 };
                    oBox.Add(new BoxView
                    {
                        HeightRequest = 1
                    });
                    oBox.Add(lista);
                    return oBox;
                })
            };

            var oScroll = new ScrollView { VerticalScrollBarVisibility = ScrollBarVisibility.Default };
            Content = oScroll;
            var oPrin = new VerticalStackLayout
            {
                Spacing = 10,
                Children = {
                    fraFIL,
                    oTots,
                    oTots1,
                    new Grid { Children={ cvCREC},
                               HeightRequest = Funcoes.ResizeWindow(540)}
                }
            };
            oScroll.Content = oPrin;
            dpSit.SelectedIndex = 0;
        }
        catch (Exception e) { Funcoes.Aviso(e.Message); }
    }

    private void dpSit_Select(object sender, EventArgs e)
    {
        // The returned task is not awaited; CONSULTAR catches its own exceptions, so none reach
        // this handler.
        CONSULTAR();
    }
    private void EdFIND_TextChanged(object sender, TextChangedEventArgs e)
    {
        // A query runs once four or more characters are typed, when text is deleted from a
        // longer search, or when the search is cleared, so the full list can be restored.
        if (edFIND.Text.Length > 3 || edFIND.Text.Length == 0 || (e.OldTextValue?.Length ?? 0) > 3)
        {
            // For example, going from "ABC" to "ABCD" queries (new length 4), going from "ABCD"
            // back to "ABC" queries (old length 4), but going from "AB" to "ABC" does not.
            CONSULTAR();
        }
    }
    /// <summary>
    /// "1.Atrasados" splits into "1" and "Atrasados", so Get_CREC receives sit 1 and the current
    /// search text. With no selection, SelectedItem is null and the failure ends up in the empty
    /// catch, which ends the call without any message.
    /// </summary>
    public async Task CONSULTAR()
    {
        try
        {
            char[] separatorBarra = { '.' };

            string[] selectedFilter = (dpSit.SelectedItem as string).Split(separatorBarra);

            await Get_CREC(int.Parse(selectedFilter[0]), edFIND.Text);
        }
        catch(Exception)
        {
            return;
        }
    }
    /// <summary>
    /// Every call rebuilds the list from scratch: it reads the full table, then narrows it by
    /// company, by selected client, by name and by situation, sorts by client name and recomputes
    /// the three totals. Any failure, such as a null search text or an unparsable due date, is
    /// shown as a message and leaves the previous list and totals in place.
    /// </summary>
    public async Task Get_CREC(int sit, string nome)
    {
        try
        {
            // string.Contains is ordinal and case-sensitive, so the upper-cased search text only
            // matches upper-case parts of crec_cli_nome.
            nome = nome.ToUpper();
            // Credit types are matched exactly against this list, so only "NCC" and "RA" count
            // as credits.
            string[] _cred = { "NCC", "RA" };
            // The result of DB.GetTable<Crec>() is materialised here; every later filter runs in
            // memory with LINQ.
            List<Crec> _lista = DB.GetTable<Crec>().ToList();

            // FILTROS
            _lista = _lista.Where(x => x.crec_emp_id == App.EMP.emp_id).ToList();
            // The company filter always applies. The client filter applies only when a client id
            // above zero is set, so 0 lists all clients of the company.
            if (App.CLI.cli_id > 0)
            {
                _lista = _lista.Where(x => x.crec_cli_id == App.CLI.cli_id).ToList();
            }
            if (!Funcoes.Vazio(nome.Trim()))
            {
                _lista = _lista.Where(x => x.crec_cli_nome.Contains(nome)).ToList();
            }
            // Overdue means a non-credit type whose due date is strictly before today, comparing
            // dates only: a title due yesterday counts, one due today does not. DateTime.Parse
            // uses the current culture.
            if (sit == 1) // Atrasados
            {
                _lista = _lista.Where(x => !_cred.Contains(x.crec_tipo) &&
                DateTime.Parse(x.crec_dta_vcto).Date < DateTime.Now.Date).ToList();
            }
            if (sit == 2) // Créditos
            {
                // Credits are filtered by type alone, so they appear here whatever their due date.
                _lista = _lista.Where(x => _cred.Contains(x.crec_tipo)).ToList();
            }

            _lista = _lista.OrderBy(o => o.crec_cli_nome).ToList();

            // A fresh list instance is assigned on each query, so the CollectionView rebinds to
            // the new result.
            cvCREC.ItemsSource = _lista.ToList();

            double _tt = _lista.Where(f => f.crec_cli_emp_id == App.EMP.emp_id && !_cred.Contains(f.crec_tipo)).Sum(x => x.crec_saldo);
            double _ttdsp = _lista.Where(f => f.crec_cli_emp_id == App.EMP.emp_id && !_cred.Contains(f.crec_tipo) &&
            DateTime.Parse(f.crec_dta_vcto).Date < DateTime.Now.Date).Sum(x => x.crec_saldo);
            double _ttcred = _lista.Where(f => f.crec_cli_emp_id == App.EMP.emp_id && _cred.Contains(f.crec_tipo)).Sum(x => x.crec_saldo);

            // The "##0.00" tail keeps a leading zero, so 0 shows as "R$ 0.00" and 1234.5 as "R$
            // 1,234.50" where the culture groups with commas.
            lbTT_TIT.Text = _tt.ToString("R$ ###,###,###,##0.00");
            lbTT_PEND.Text = _ttdsp.ToString("R$ ###,###,###,##0.00");
            lbTT_CRED.Text = _ttcred.ToString("R$ ###,###,###,##0.00");
        }
        catch (Exception ex)
        {
            await Funcoes.Mensagem("ATENÇÃO " + ex.Message, "ATENÇÃO");
        }
    }

    /// <summary>
    /// The sync runs only after the user confirms. The popup is hidden before the re-query, and
    /// Carga_CREC reports and swallows its own errors, so HidePopup still runs when the download
    /// fails.
    /// </summary>
    private async void BtSYNC_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (await Funcoes.Sn("Carga de Dados", "CONFIRMA A CARGA DE TÍTULOS?"))
            {
                Funcoes.ShowPopup("Aguarde. Carregando Movimentos...", "", true, true);
                await Carga_CREC();
                Funcoes.HidePopup();
                await CONSULTAR();
            }
        }
        catch (Exception)
        {
            return;
        }
    }
    /// <summary>
    /// The download and JSON parse happen before the table is dropped, so a failure there leaves
    /// the existing local rows in place. Drop and create rebuild the table from the current Crec
    /// mapping, and the insert count is shown to the user. If InsertAll throws after the drop, the
    /// table is left empty until the next sync.
    /// </summary>
    private async Task Carga_CREC()
    {
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation);
            // The server is asked for the current company's and user's titles; whatever list comes
            // back becomes the whole local Crec table.
            var _crec = JsonConvert.DeserializeObject<List<Crec>>(await _db.Get_Data("crec",
                $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));
            conexao.DropTable<Crec>();
            conexao.CreateTable<Crec>();
            conexao.DeleteAll<Crec>();
            // InsertAll returns the number of rows inserted, which is what the message reports.
            await Funcoes.Mensagem(conexao.InsertAll(_crec).ToString() + " TÍTULOS SINCRONIZADOS !!!", "ATENÇÃO");
            conexao.Close();
        }
        catch (Exception ex)
        {
            await Funcoes.Mensagem("ERRO DE CARGA\n" + ex.Message, "ATENÇÃO");
            return;
        }
    }

    /// <summary>
    /// Flips the filter frame's visibility, the same action the filter toolbar button performs
    /// inline.
    /// </summary>
    private void ToggleFiltro(object sender, EventArgs e)
    {
        fraFIL.IsVisible = !fraFIL.IsVisible;
    }
}
