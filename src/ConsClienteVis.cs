/*
 * Shows the current company's visit clients from the local SQLite database as a filterable list,
 * with totals of clients and of clients marked as visited. It also downloads fresh client and
 * survey data from the server, sends a single client record back, and builds a signed PDF for a
 * client. The constructor builds the page, then refreshes visit flags from the journey table,
 * fills the city filter and runs the first query. Picker changes, the search text and the toolbar
 * then re-run CONSULTAR, which reads the pickers and calls Get_CLI. The static App.CLIV holds the
 * selected client; this page sets it before it opens the editor or the action page, and before it
 * sends a record or builds the PDF.
 */
namespace ZenroRix;

using ZalveLio;
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using SQLite;
using Image = Microsoft.Maui.Controls.Image;
using PointF = Syncfusion.Drawing.PointF;

public class ConsClienteVis : ContentPage
{
    /// <summary>
    /// Remote data service. Get_ClienteVis uses it to download tables, ENVIAR_VISITA to upload a
    /// client, and ENVIAR_PDF_ASSINADO to upload the PDF.
    /// </summary>
    readonly DataService _db;
    ToolbarItem btNEW, btSYNC, btREFRESH, btFILTER;
    SearchBar edFIND;
    ListView lstCLI;
    Picker dpSit, dpAtv, dpCid;
    VerticalStackLayout pnFIL, pnTT;

    Label lbTT_CLI, lbTT_VIS;

    /// <summary>
    /// Stays false while the constructor builds controls and fills the pickers, so the change
    /// handlers do not query half-built state. It becomes true only after the first CONSULTAR call,
    /// and only if no exception was thrown before that point.
    /// </summary>
    bool lInit = false;

    public ConsClienteVis()
    {
        _db = new DataService();

        edFIND = new()
        {
            Text = "",
            Placeholder = "Pesquisar"
        };
        pnFIL = new VerticalStackLayout()
        {
            Spacing = 10,
            IsVisible = false
        };
        pnTT = new VerticalStackLayout();

        Title = "Visitas";

        try
        {
            lbTT_CLI = new Label() { Text = "0", FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center };
            lbTT_VIS = new Label() { Text = "0", FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center };

            btNEW = new ToolbarItem
            {
                Text = "",
                IconImageSource = "add.png"
            };
            // Clears App.CLIV to an empty ClienteVis before opening the editor, so the editor
            // starts from a blank record instead of the last selected client.
            btNEW.Clicked += async (s, e) =>
            {
                App.CLIV = new ClienteVis();

                await Navigation.PushAsync(new EditarClienteVis(""));
            };
            ToolbarItems.Add(btNEW);

            btSYNC = new ToolbarItem
            {
                Text = "",
                IconImageSource = "download.png"
            };
            // After the user confirms, replaces the local tables with server data and then
            // rebuilds the city list, because downloaded clients may bring new cities. Any
            // exception is swallowed here; Get_ClienteVis reports its own load errors.
            btSYNC.Clicked += async (s, e) =>
            {
                try
                {
                    if (await Funcoes.Sn("Carga de Dados", "CONFIRMA A CARGA DE DADOS?"))
                    {
                        await Get_ClienteVis();
                        MONTAR_CIDADES();
                    }
                }
                catch (Exception) { }
            };
            ToolbarItems.Add(btSYNC);

            btREFRESH = new ToolbarItem
            {
                Text = "",
                IconImageSource = "refresh.png"
            };
            // Re-runs the current filters against the local database without contacting the
            // server.
            btREFRESH.Clicked += async (s, e) =>
            {
                if (lInit)
                {
                    await CONSULTAR();
                }
            };
            ToolbarItems.Add(btREFRESH);

            btFILTER = new ToolbarItem
            {
                Text = "",
                IconImageSource = "filter.png"
            };
            // Shows or hides the filter panel. The panel starts hidden and keeps its selections
            // while hidden.
            btFILTER.Clicked += delegate { pnFIL.IsVisible = (pnFIL.IsVisible) ? false : true; };
            ToolbarItems.Add(btFILTER);

            dpSit = new Picker
            {
                Title = "VISITAS",
                IsVisible = true
            };
            // Each item starts with a numeric code and a dot. CONSULTAR passes the item text
            // through BuscarCol(".") and int.Parse to get the code that Get_CLI tests: 0 for no
            // filter, 1 to 4 for the visit filters.
            dpSit.Items.Add("0.Todos");
            dpSit.Items.Add("1.Visitas do Dia");
            dpSit.Items.Add("2.Visitas do Mês");
            dpSit.Items.Add("3.Não Visitados Mês");
            dpSit.Items.Add("4.Visitas Cancelads");
            dpSit.SelectedIndexChanged += async (s, e) =>
            {
                if (lInit)
                {
                    await CONSULTAR();
                }
            };

            dpAtv = new Picker
            {
                Title = "SITUAÇÃO",
                IsVisible = true
            };
            // Get_CLI compares codes 1 and 2 directly with cli_situacao; code 0 applies no filter.
            dpAtv.Items.Add("0.Todos");
            dpAtv.Items.Add("1.Ativos");
            dpAtv.Items.Add("2.Inativos");
            dpAtv.SelectedIndexChanged += async (s, e) =>
            {
                if (lInit)
                {
                    await CONSULTAR();
                }
            };

            dpCid = new Picker
            {
                Title = "CIDADE",
                IsVisible = true
            };
            // Placeholder only. MONTAR_CIDADES clears this list and replaces it with "Todas" plus
            // the distinct cities before the first query runs.
            dpCid.Items.Add("0.Todas");
            dpCid.SelectedIndexChanged += async (s, e) =>
            {
                if (lInit)
                {
                    await CONSULTAR();
                }
            };

            // Every keystroke re-runs the full local query once initialisation is done.
            edFIND.TextChanged += async (s, e) =>
            {
                if (lInit)
                {
                    await CONSULTAR();
                }
            };

            Grid FIL_TOP = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            };
            FIL_TOP.Add(dpSit, 0, 0);
            FIL_TOP.Add(dpAtv, 1, 0);

            Grid FIL_BOTTOM = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            };
            FIL_BOTTOM.Add(edFIND, 0, 0);
            FIL_BOTTOM.Add(dpCid, 1, 0);

            pnFIL.Add(FIL_TOP);
            pnFIL.Add(FIL_BOTTOM);

            Grid grdTT = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(),
                    new RowDefinition()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            };
            grdTT.Add(new Label() { Text = "TOTAL CLIENTES", HorizontalOptions = LayoutOptions.Center }, 0, 0);
            grdTT.Add(new Label() { Text = "TOTAL VISITAS", HorizontalOptions = LayoutOptions.Center }, 1, 0);
            grdTT.Add(lbTT_CLI, 0, 1);
            grdTT.Add(lbTT_VIS, 1, 1);

            pnTT.Add(grdTT);

            // Each row shows the client name coloured by flag_vis, then guid, id, neighbourhood,
            // city, situation, and an edit button and a send button.
            lstCLI = new ListView()
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.Default,

                ItemTemplate = new DataTemplate(() =>
                {
                    VerticalStackLayout stack = new VerticalStackLayout
                    {
                        Padding = 10,
                        HorizontalOptions = LayoutOptions.Fill
                    };

                    Label lbFlag = new Label() { FontAttributes = FontAttributes.Bold };
                    // The name's text colour is bound to flag_vis, so each row shows its visit
                    // state through the colour of the client name.
                    lbFlag.SetBinding(Label.TextColorProperty, "flag_vis");
                    lbFlag.SetBinding(Label.TextProperty, "cli_nome");

                    Grid grdHeader = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition()
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition()
                        },
                        Margin = 0,
                        HorizontalOptions = LayoutOptions.Fill
                    };
                    grdHeader.Add(lbFlag, 0, 0);

                    Label lbGuid = new Label { Margin = new Thickness(0, 5, 0, 5) };
                    lbGuid.SetBinding(Label.TextProperty, "cli_guid");

                    Label lbID = new Label { Margin = new Thickness(0, 5, 0, 5), HorizontalTextAlignment = TextAlignment.End };
                    lbID.SetBinding(Label.TextProperty, "cli_id");

                    Label lbBairro = new Label { Margin = new Thickness(0, 5, 0, 5) };
                    lbBairro.SetBinding(Label.TextProperty, "cli_bairro");

                    Label lbCidade = new Label { Margin = new Thickness(0, 5, 0, 5), HorizontalTextAlignment = TextAlignment.End };
                    lbCidade.SetBinding(Label.TextProperty, "cli_cidade");

                    Grid grdRegistro = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition(),
                            new RowDefinition()
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                        }
                    };
                    grdRegistro.Add(lbGuid, 0, 0);
                    grdRegistro.Add(lbID, 1, 0);
                    grdRegistro.Add(lbBairro, 0, 1);
                    grdRegistro.Add(lbCidade, 1, 1);

                    Label lbSit = new Label { Margin = new Thickness(0, 5, 0, 5), HorizontalTextAlignment = TextAlignment.End };
                    lbSit.SetBinding(Label.TextProperty, "Situacao");

                    Grid grdSit = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition()
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                        }
                    };
                    grdSit.Add(lbSit, 0, 0);

                    Button btEdit = new Button()
                    {
                        ImageSource = "edit.png",
                        WidthRequest = Device.RuntimePlatform == Device.Android ? 32 : 32,
                        HeightRequest = Device.RuntimePlatform == Device.Android ? 32 : 32,
                        HorizontalOptions = LayoutOptions.Start
                    };
                    // The button carries the row's cli_guid. The click handler uses it to look up
                    // the row again in the database.
                    btEdit.SetBinding(Button.CommandParameterProperty, "cli_guid");
                    btEdit.Clicked += async (s, e) =>
                    {
                        string _cli_guid = ((Button)s).CommandParameter.Get_Str();

                        using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation))
                        {
                            // Reloads the row from the database by company and guid, so App.CLIV
                            // holds the stored record rather than the list's copy.
                            App.CLIV = conn.Table<ClienteVis>().FirstOrDefault(c => c.cli_emp_id == App.EMP.emp_id && c.cli_guid == _cli_guid);

                            // Clients with cli_situacao 4 are treated as exported and cannot be
                            // edited; the user gets a warning instead.
                            if (App.CLIV.cli_situacao != 4)
                            {
                                await Navigation.PushAsync(new EditarClienteVis(""));
                            }
                            else
                            {
                                await Funcoes.Mensagem("CLIENTE EXPORTADO", "ATENÇÃO");
                            }
                        }
                    };

                    Button btSend = new Button()
                    {
                        ImageSource = "upload.png",
                        WidthRequest = Device.RuntimePlatform == Device.Android ? 32 : 32,
                        HeightRequest = Device.RuntimePlatform == Device.Android ? 32 : 32,
                        HorizontalOptions = LayoutOptions.End
                    };
                    btSend.SetBinding(Button.CommandParameterProperty, "cli_guid");
                    // Bound to isNotSend, so the upload button shows only for clients that are not
                    // yet marked as sent.
                    btSend.SetBinding(VisualElement.IsVisibleProperty, "isNotSend");
                    btSend.Clicked += async (s, e) =>
                    {
                        string _cli_guid = ((Button)s).CommandParameter.Get_Str();

                        using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation))
                        {
                            // ENVIAR_VISITA reads App.CLIV, so it must be set from the tapped
                            // row's guid before the call.
                            App.CLIV = conn.Table<ClienteVis>().FirstOrDefault(c => c.cli_emp_id == App.EMP.emp_id && c.cli_guid == _cli_guid);

                            await ENVIAR_VISITA();
                        }
                    };

                    Grid grdOpt = new Grid
                    {
                        Padding = 0,
                        Margin = 0,
                        AutomationId = "grdOpt",
                        RowDefinitions =
                        {
                            new RowDefinition()
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition(),
                            new ColumnDefinition(),
                        }
                    };
                    grdOpt.Add(btEdit, 0, 0);
                    grdOpt.Add(btSend, 1, 0);

                    stack.Add(grdHeader);
                    stack.Add(grdRegistro);
                    stack.Add(grdSit);
                    stack.Add(grdOpt);
                    // A 1-unit-high BoxView acts as the visual divider between rows.
                    stack.Add(new BoxView { HeightRequest = 1 });

                    return new ViewCell { View = stack };
                })
            };
            // Tapping a row, rather than one of its buttons, opens the client action page.
            lstCLI.ItemTapped += LstCLI_ItemTapped;

            ScrollView scr = new ScrollView();

            Content = scr;

            var stkMain = new VerticalStackLayout()
            {
                Padding = new Thickness(5),
                Children =
                {
                    pnFIL,
                    pnTT,
                    new StackLayout
                    {
                        Children =
                        {
                            lstCLI
                        }
                    }
                }
            };

            scr.Content = stkMain;

            // The order matters. The city list must exist before CONSULTAR reads dpCid, and
            // GERAR_POSITIVACAO must update cli_flg_vis before the query filters and counts by
            // that flag.
            MONTAR_CIDADES();

            GERAR_POSITIVACAO();

            CONSULTAR();

            // From here on, picker, search and refresh events trigger CONSULTAR.
            lInit = true;

        }catch (Exception) { }
    }

    /// <summary>
    /// Copies each ClienteJornada row's clij_tipo into cli_flg_vis of the client whose cli_guid
    /// equals clij_cli_id, within the current company. If several journey rows point to the same
    /// client, each one overwrites the last, so the row read last decides the flag. Journey rows
    /// with no matching client are skipped. Errors are ignored.
    /// </summary>
    public void GERAR_POSITIVACAO()
    {
        try
        {
            using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation))
            {
                List<ClienteJornada> _result = conn.Table<ClienteJornada>().ToList();

                foreach (var r in _result)
                {
                    var _cliv = conn.Table<ClienteVis>().FirstOrDefault(c => c.cli_emp_id == App.EMP.emp_id && c.cli_guid == r.clij_cli_id);
                    if (_cliv == null) continue;
                    _cliv.cli_flg_vis = r.clij_tipo;
                    DB.Update(ref _cliv);
                }
            }
        }
        catch (Exception e) { }
    }

    /// <summary>
    /// Rebuilds the city picker from the distinct cli_cidade values of the current company's
    /// clients, in the order they are first met, with "Todas" first.
    /// </summary>
    private void MONTAR_CIDADES()
    {
        try
        {
            SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation);
            List<ClienteVis> Lista = conn.Table<ClienteVis>().ToList();
            // Reads all companies' clients and closes the connection before filtering in memory.
            conn.Close();

            Lista = Lista.Where(x => x.cli_emp_id == App.EMP.emp_id).ToList();

            //FILTRO CIDADES
            List<string> _cidades = Lista.Select(x => x.cli_cidade).Distinct().ToList();
            dpCid.Items.Clear();
            // CONSULTAR maps this exact text to an empty city, which means no city filter.
            dpCid.Items.Add("Todas");
            foreach (var item in _cidades)
            {
                dpCid.Items.Add(item);
            }
        }catch (Exception e) { }
    }

    /// <summary>
    /// Replaces local tables with server data inside a blocking popup: client visits, form config,
    /// survey groups, surveys, and the PesqC and PesqP tables. PesqR, PesqContR, PesqSkuR and
    /// FileStorage are only emptied here, not refilled. The popup is hidden on both success and
    /// failure.
    /// </summary>
    private async Task Get_ClienteVis()
    {

        Funcoes.ShowPopup("Aguarde. Sincronizando...", "", true, true);

        try
        {
            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation))
            {
                // These tables are emptied before any download starts. A later download failure
                // leaves them empty while tables not yet reached keep their old rows.
                conexao.DropTable<PesqR>();
                conexao.CreateTable<PesqR>();
                conexao.DropTable<PesqContR>();
                conexao.CreateTable<PesqContR>();
                conexao.DropTable<PesqSkuR>();
                conexao.CreateTable<PesqSkuR>();

                conexao.DropTable<FileStorage>();
                conexao.CreateTable<FileStorage>();
                conexao.DropTable<FormCfg>();
                conexao.CreateTable<FormCfg>();

                //ClienteVis
                string _strCliente = await _db.Get_Data("clientevis", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}");
                List<ClienteVis> _clientes = JsonConvert.DeserializeObject<List<ClienteVis>>(_strCliente);

                // The client table is dropped only after its JSON has been fetched and parsed, so
                // a failed client download leaves the existing clients in place.
                conexao.DropTable<ClienteVis>();
                conexao.CreateTable<ClienteVis>();
                // InsertAll with true runs in one transaction. The returned row count is shown to
                // the user as the number of synced clients.
                int _reg = conexao.InsertAll(_clientes, true);

                //FormCfg
                string _strFORM = await _db.Get_Query("query", "formcfg", "qry=SELECT * FROM FORM_CFG&usuario=" + App.USR.usr_id.ToString());
                List<FormCfg> _form = JsonConvert.DeserializeObject<List<FormCfg>>(_strFORM);

                // FormCfg was already emptied above. This recreates it again just before inserting
                // the downloaded rows.
                conexao.DropTable<FormCfg>();
                conexao.CreateTable<FormCfg>();
                conexao.InsertAll(_form, true);

                //PESQUISA
                string _strGrpPesq = await _db.Get_Data("grppesq", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}");
                List<GrpPesq> _grpPesq = JsonConvert.DeserializeObject<List<GrpPesq>>(_strGrpPesq);

                conexao.DropTable<GrpPesq>();
                conexao.CreateTable<GrpPesq>();
                conexao.InsertAll(_grpPesq, true);

                // Surveys are requested by company only; the other requests also send the user id.
                string _strPesq = await _db.Get_Data("pesq", $"empresa={App.EMP.emp_id}");
                List<Pesq> _pesq = JsonConvert.DeserializeObject<List<Pesq>>(_strPesq);

                conexao.DropTable<Pesq>();
                conexao.CreateTable<Pesq>();
                conexao.InsertAll(_pesq, true);

                string _strPesqC = await _db.Get_Data("pesqc", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}");
                List<PesqC> _pesqC = JsonConvert.DeserializeObject<List<PesqC>>(_strPesqC);

                conexao.DropTable<PesqC>();
                conexao.CreateTable<PesqC>();
                conexao.InsertAll(_pesqC, true);

                string _strPesqP = await _db.Get_Data("pesqp", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}");
                List<PesqP> _pesqP = JsonConvert.DeserializeObject<List<PesqP>>(_strPesqP);

                conexao.DropTable<PesqP>();
                conexao.CreateTable<PesqP>();
                conexao.InsertAll(_pesqP, true);

                // The user confirms the count before the list refreshes. The refresh call is not
                // awaited.
                await Funcoes.Mensagem(_reg.ToString() + " CLIENTES SINCRONIZADOS !!!", "ATENÇÃO");

                CONSULTAR();
            }
        }
        catch (Exception ex)
        {
            // Any failure in the download or insert chain ends up here and shows the exception
            // message.
            await Funcoes.Mensagem("ERRO DE CARGA", ex.Message);
        }

        Funcoes.HidePopup();
    }

    /// <summary>
    /// Opens the action page for the selected client only when it is not exported (situation 4) and
    /// isSend is true. Unsent clients produce no reaction, and exported ones show a warning.
    /// </summary>
    private async void LstCLI_ItemTapped(object? sender, ItemTappedEventArgs e)
    {
        try
        {
            // ItemTapped can fire with no selection. In that case App.CLIV is left unchanged.
            if ((sender as ListView).SelectedItem == null)
            {
                return;
            }
            App.CLIV = lstCLI.SelectedItem as ClienteVis;

            if (App.CLIV.cli_situacao != 4)
            {
                if (App.CLIV.isSend)
                {
                    await Funcoes.NavigateTo(new ZalveLio.AcaoClienteVis());
                }
            }
            else
            {
                await Funcoes.Mensagem("CLIENTE EXPORTADO", "ATENÇÃO");
            }

        }
        catch (Exception ex) { Funcoes.Aviso(ex.Message); }

    }

    /// <summary>
    /// Turns the three pickers and the search text into arguments for Get_CLI. With no selection,
    /// the codes default to "0" and the city to "". Parse errors are swallowed, leaving the list as
    /// it was.
    /// </summary>
    public async Task CONSULTAR()
    {
        try
        {
            string _sit = "0";
            if(dpSit.SelectedItem != null)
            {
                _sit = (dpSit.SelectedItem.ToString() ?? "0").BuscarCol(".");
            }

            string _atv = "0";
            if (dpAtv.SelectedItem != null)
            {
                _atv = (dpAtv.SelectedItem.ToString() ?? "0").BuscarCol(".");
            }

            string _cidade = "";
            if (dpCid.SelectedItem != null)
            {
                _cidade = dpCid.SelectedItem.ToString();
            }

            // "Todas" stands for every city, so it becomes an empty filter, which Get_CLI skips.
            if (_cidade == "Todas")
            {
                _cidade = "";
            }

            await Get_CLI(int.Parse(_sit), int.Parse(_atv), _cidade, edFIND.Text);
        }
        catch (Exception ex) { }
    }

    /// <summary>
    /// Loads every ClienteVis ordered by name, then narrows it in memory: company, name text, city
    /// text, visit code, then situation. Finally it binds the list and the two totals.
    /// </summary>
    public async Task Get_CLI(int sit, int atv, string cidade, string nome)
    {
        try
        {
            // Contains is case-sensitive, so the uppercased search text matches only names stored
            // in upper case.
            nome = nome.ToUpper();

            // RETORNA CLIENTES
            List<ClienteVis> LISTA = DB.GetTable<ClienteVis>().OrderBy(o => o.cli_nome).ToList();

            //EMPRESA
            LISTA = LISTA.Where(x => x.cli_emp_id == App.EMP.emp_id).ToList();

            //NOME CLIENTE
            if (!Funcoes.Vazio(nome.Trim()))
            {
                LISTA = LISTA.Where(x => x.cli_nome.Contains(nome)).ToList();
            }

            //CIDADE
            if (!Funcoes.Vazio(cidade.Trim()))
            {
                // This is a substring match, not equality, so any city whose name contains the
                // selected text also passes.
                LISTA = LISTA.Where(x => x.cli_cidade.Contains(cidade)).ToList();
            }

            //FILTRO VISITAS
            if (sit == 1)
            {
                // Journey dates are compared as dd/MM/yyyy strings, so clij_data must be stored in
                // that exact format for a journey to count as today's.
                var _dia = DateTime.Now.ToString("dd/MM/yyyy");
                var _hoje = DB.GetTable<ClienteJornada>().Where(j => j.clij_tipo == "S" && j.clij_data == _dia).Select(j => j.clij_cli_id).ToList();
                LISTA = LISTA.Where(x => _hoje.Contains(x.cli_guid)).ToList();
            } else if (sit == 2)
            {
                LISTA = LISTA.Where(x => x.cli_flg_vis == "S").ToList();
            } else if (sit == 3)
            {
                // Code 3 keeps every client whose flag is not "S", including cancelled ("C") and
                // empty flags.
                LISTA = LISTA.Where(x => x.cli_flg_vis != "S").ToList();
            } else if (sit == 4)
            {
                LISTA = LISTA.Where(x => x.cli_flg_vis == "C").ToList();
            }

            //FILTRO ATIVO
            if (atv > 0)
            {
                // atv is 1 or 2 here, taken from the picker code, and it must equal cli_situacao
                // exactly.
                LISTA = LISTA.Where(x => x.cli_situacao == atv).ToList();
            }

            lstCLI.ItemsSource = LISTA;

            int _total_clientes = LISTA.Count();
            // The visit total counts only "S" flags within the filtered list. For example, 12
            // listed clients with 5 flagged "S" show 12 and 5; with code 3 or 4 the visit total is
            // always 0.
            int _total_visitas = LISTA.Count(x => x.cli_flg_vis == "S");

            lbTT_CLI.Text = _total_clientes.ToString("#0");
            lbTT_VIS.Text = _total_visitas.ToString("#0");

        }
        catch (Exception ex) { await Funcoes.Mensagem("ATENÇÃO", ex.Message); }
    }

    /// <summary>
    /// Uploads App.CLIV to the server. When the company parameter REGRA_CLI_SIGN is "2", it first
    /// requires a signature PNG named after the client guid in MyDocuments. Only records with a
    /// local _id above zero are sent. On success it stores the server's guid and id, marks the
    /// record as sent and refreshes the list.
    /// </summary>
    private async Task ENVIAR_VISITA()
    {
        Funcoes.ShowPopup("Aguarde. Enviando Cadastro...", "", true, true);

        bool ret;
        try
        {
            string _file_send = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), App.CLIV.cli_guid + "_signature.png");

            string _regra = "";
            using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation))
            {
                // If the parameter row is missing, _regra is null and no signature check applies.
                _regra = conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_CLI_SIGN")?.sys_valor;
            }

            if (_regra == "2" && !File.Exists(_file_send))
            {
                // The confirmation dialog only informs the user. Whatever the answer, the popup
                // closes and nothing is sent.
                await Funcoes.Sn("ATENÇÃO !!!", "ARQUIVO DE ASSINATURA NÃO LOCALIZADO PARA O CLIENTE\nPROCEDA COM A COLETA DE ASSINATURA DO MESMO !!!");
                Funcoes.HidePopup();
                return;
            }

            ret = true;

            if (App.CLIV._id > 0 && ret)
            {
                StatusService _ret = new StatusService();
                _ret = await _db.Enviar_ClienteVis(App.CLIV);

                if (_ret.status == "true")
                {
                    // The server's token replaces the local guid, so later lookups by guid use the
                    // server value.
                    App.CLIV.cli_guid = _ret.token;
                    App.CLIV.cli_id = _ret.id;
                    App.CLIV.cli_flg_send = "S";
                    // Marking cli_flg_send "S" before CONSULTAR lets the refreshed list hide this
                    // row's send button.
                    DB.Update(ref App.CLIV);

                    await CONSULTAR();

                    await Funcoes.Mensagem(_ret.message, "ATENÇÃO");
                }
                else
                {
                    await Funcoes.Mensagem(_ret.message, "ATENÇÃO");
                }
            }
        }
        catch (Exception e) { }

        Funcoes.HidePopup();
    }

    /// <summary>
    /// Builds a one-page A4 PDF: the company logo, the company name, a filled-in authorisation text
    /// from the PCRM_REGRA_AUTH_CAD parameter, the signature image and a signed-document line. It
    /// saves the PDF as the client name in MyDocuments, uploads it as guid_signature.pdf and opens
    /// the share sheet. Any failure outside the two image draws is shown to the user.
    /// </summary>
    public async Task ENVIAR_PDF_ASSINADO(string _file_send)
    {
        try
        {
            string _file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), App.CLIV.cli_nome + ".pdf");

            string _text = "";
            Image _image = new Image();
            List<PedidoItem> _pedidoItens = new List<PedidoItem>();
            Cliente _cliente = new Cliente();
            byte[] _BLOB = null;

            using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation))
            {
                _text = conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PCRM" && p.sys_campo == "PCRM_REGRA_AUTH_CAD").sys_valor;

                // The logo is stored as Base64 in the first Empresa row. When there is none, the
                // empty string decodes to an empty array.
                _BLOB = Convert.FromBase64String(conn.Table<Empresa>().FirstOrDefault()?.emp_imagem ?? "");
            }

            //PDF INIT
            PdfDocument document;
            PdfGraphics graphics;
            PdfFont font;
            PdfFont fontInfo;

            // Gerar PDF
            document = new PdfDocument();
            document.PageSettings.Size = PdfPageSize.A4;
            document.PageSettings.Orientation = PdfPageOrientation.Portrait;
            document.PageSettings.Margins.All = 20;

            PdfPage page = document.Pages.Add();
            graphics = page.Graphics;

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 13);
            PdfFont fontBold = new PdfStandardFont(PdfFontFamily.Helvetica, 13, PdfFontStyle.Bold);
            fontInfo = new PdfStandardFont(PdfFontFamily.Helvetica, 8);
            PdfFont fontInfoBold = new PdfStandardFont(PdfFontFamily.Helvetica, 8, PdfFontStyle.Bold);

            PdfSolidBrush brush = new PdfSolidBrush(new PdfColor(237, 125, 49));

            int _alturaPagina = 10;

            //LOGO
            MemoryStream ms = new MemoryStream();
            ms.Write(_BLOB, 0, _BLOB.Length);
            try
            {
                PdfBitmap image = new PdfBitmap(ms);
                // A logo that PdfBitmap cannot read is skipped, and the rest of the page is still
                // drawn.
                graphics.DrawImage(image, 0, 0, 100, 50);
            }
            catch (PdfException e) { }

            //EMPRESA INFO
            _alturaPagina = _alturaPagina + 50;
            // The vertical position starts at 10 and moves below the 50-high logo, so the name is
            // drawn at y 60. The template text then goes at y 80.
            graphics.DrawString(App.EMP.emp_nome ?? "", font, PdfBrushes.Black, new PointF(0,_alturaPagina));
            _alturaPagina = _alturaPagina + 20;

            // Replaces each @ placeholder in the parameter text with the matching company or
            // client field.
            _text = _text.Replace("@emp_nome", App.EMP.emp_nome);
            _text = _text.Replace("@emp_cnpj", App.EMP.emp_cnpj);
            _text = _text.Replace("@cli_nome", App.CLIV.cli_nome);

            // The @cli_cnpj placeholder falls back to the CPF when the client has no CNPJ.
            if (!Funcoes.Vazio(App.CLIV.cli_cnpj))
            {
                _text = _text.Replace("@cli_cnpj", App.CLIV.cli_cnpj);
            }
            else
            {
                _text = _text.Replace("@cli_cnpj", App.CLIV.cli_cpf);
            }
            _text = _text.Replace("@cli_logradouro", App.CLIV.cli_logradouro);
            _text = _text.Replace("@cli_nr", App.CLIV.cli_nr);
            _text = _text.Replace("@cli_compl", App.CLIV.cli_compl);
            _text = _text.Replace("@cli_bairro", App.CLIV.cli_bairro);
            _text = _text.Replace("@cli_cidade", App.CLIV.cli_cidade);
            _text = _text.Replace("@cli_uf", App.CLIV.cli_uf);
            _text = _text.Replace("@cli_cep", App.CLIV.cli_cep);
            _text = _text.Replace("@cli_email", App.CLIV.cli_email);
            _text = _text.Replace("@cli_fone_com", App.CLIV.cli_fone_com);
            _text = _text.Replace("@cli_fone_cel", App.CLIV.cli_fone_cel);
            // The whole template is drawn in one 8-point string starting at y 80.
            graphics.DrawString(_text, fontInfo, PdfBrushes.Black, new PointF(0, _alturaPagina));
            _alturaPagina = _alturaPagina + 20;

            //ASSINATURA
            try
            {
                PdfBitmap image = new PdfBitmap(File.OpenRead(_file_send));
                // The signature is drawn at a fixed position: y 600, 100 wide and 150 high. If
                // PdfBitmap rejects the file, the signature is left out.
                graphics.DrawImage(image, 0, 600, 100, 150);
            }
            catch (PdfException e) { }

            // The footer joins the client guid with a new 32-character token, so each generated
            // PDF carries a different suffix.
            graphics.DrawString("Documento assinado eletronicamente: " + App.CLIV.cli_guid + "." + Funcoes.GerarToken(32), fontInfo, PdfBrushes.Black, new PointF(0, 760));

            Stream _stream = new MemoryStream();

            // The same in-memory bytes are written to the local file and then uploaded, so both
            // copies are identical.
            document.Save(_stream);
            document.Close(true);
            File.WriteAllBytes(_file, ((MemoryStream)_stream).ToArray());

            // Enviar PDF
            string _hash = App.CLIV.cli_guid + "_signature.pdf";

            if (!Funcoes.Vazio(_hash))
            {
                StatusService _ret = new StatusService();

                // A successful upload shows a message, which is not awaited; a failed status is
                // ignored and sharing still follows.
                _ret = await _db.Send_File("cliv", "Assinatura", "pdf", _hash, ((MemoryStream)_stream).ToArray());

                if (_ret.status == "true")
                {
                    Funcoes.Mensagem("Arquivo de Assinatura Enviado: " + _hash, "ATENÇÃO");
                }
            }

            // Compartilhar PDF
            var _arquivo = new ShareFileRequest
            {
                Title = "ASSINATURA DE CADASTRO",
                File = new ShareFile(_file)
            };

            // Opens the platform share sheet for the local PDF file.
            await Share.RequestAsync(_arquivo);

        }
        catch (Exception e){ await Funcoes.Mensagem(e.Message, "ATENÇÃO"); }

    }
}
