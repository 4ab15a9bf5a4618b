/*
 * Lists the current company's clients from the local SQLite database and lets the user search
 * them, open one, or pull a fresh copy from the remote service. The constructor wires the controls
 * and builds the list's row template. It then runs CARREGAR_PARAMETROS, CARREGAR_VEND and
 * VerREGRA_ROTA in that order. Changes to the seller or day pickers, and to the search box, call
 * CONSULTAR. CONSULTAR builds one SQL statement, runs it, fills the counters and replaces the
 * list's items. Tapping a row passes the client id to AVANCAR, which loads the client into App.CLI
 * and navigates on from there.
 */
using System.Text;
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;

namespace ZenroRix;

public partial class ConsCliente : ContentPage
{
    /// <summary>
    /// Service used only by SincronizarCLI to fetch clients from the server.
    /// </summary>
    DataService _db = new DataService();
    TenantService _tenant = Funcoes.GetAmbiente();
    /// <summary>
    /// Shared buffer for the query text; each branch of CONSULTAR clears it before appending, so a
    /// second query never inherits text from the first.
    /// </summary>
    StringBuilder sbSQL = new StringBuilder();
    List<Cliente> lstCLI = new List<Cliente>();

    /// <summary>
    /// Replaced in the constructor by the configured view before it is added to grdCLI.
    /// </summary>
    CollectionView cvCLI = new CollectionView();
    string sREGRA_CLI_VIEW;
    /// <summary>
    /// Two-character layout code read from the "cli_nome" preference: "01" to "04" choose both the
    /// row layout and the ORDER BY clause. Every use takes Substring(0, 2), so a value shorter than
    /// two characters throws.
    /// </summary>
    string sREGRA_PREF_VIEW;
    /// <summary>
    /// Route rule passed in by the caller; when not empty it takes the place of the stored
    /// REGRA_ROTA parameter in VerREGRA_ROTA.
    /// </summary>
    string sREGRA_ROTA_DEFAULT;
    /// <summary>
    /// Route rule in effect for the day picker: "1", "2" or "3" each preselect today, with "2" also
    /// locking the picker.
    /// </summary>
    string sREGRA_ROTA;
    string sORIGEM;

    /// <summary>
    /// Both arguments are optional, so the page can be opened with no route rule; an empty rule
    /// then falls back to the stored parameter.
    /// </summary>
    public ConsCliente(string _REGRA_ROTA_DEFAULT = "" , string _ORIGEM = "")
    {
        InitializeComponent();

        sREGRA_ROTA_DEFAULT = _REGRA_ROTA_DEFAULT;
        sORIGEM = _ORIGEM;

        // An exception at any setup step skips all later steps, and the empty catch lets the page
        // open anyway.
        try
        {

            this.Title = "Consulta de Clientes";

            // SINCRONIZAR

            btSYNC.Clicked += async (s, e) =>
            {
                // The sync writes into the local table but does not call CONSULTAR, so the list
                // still shows the old rows until a filter changes.
                await SincronizarCLI();
            };

            // Any change to the seller reruns the whole query. Changes made in code count too,
            // such as the selection set in CARREGAR_PARAMETROS.
            cboVEND.SelectedIndexChanged += async (s, e) =>
            {
                await CONSULTAR();
            };

            cboDIA.SelectedIndexChanged += async (s, e) =>
            {
                // The day selection set by VerREGRA_ROTA also comes through here, and that is what
                // loads the list when the page opens.
                await CONSULTAR();
            };

            btFILTER.Clicked += (sender, e) =>
            {
                // Shows or hides the filter panel, which starts hidden by the assignment after the
                // list is built.
                pnFIL.IsVisible = !pnFIL.IsVisible;
            };

            //
            // CRIANDO DINAMICAMENTE - CollectionView
            //
            cvCLI = new()
            {
                RemainingItemsThreshold = 0,
                ItemTemplate = new DataTemplate(() =>
                {
                    //
                    // GRID BASE
                    //
                    Grid _grid = new()
                    {
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(48) },
                            new ColumnDefinition(),
                        },
                        RowDefinitions =
                        {
                            new RowDefinition(),
                        }
                    };

                    // The row carries its client id in AutomationId, so the tap handler can read
                    // it back from the sender. For example, cli_id 1520 becomes the string "1520",
                    // which Funcoes.Get_Int turns back into 1520.
                    _grid.SetBinding(Grid.AutomationIdProperty, "cli_id");
                    //
                    // EVENTO DE CLICK DA LINHA
                    //
                    TapGestureRecognizer _tap = new();
                    // The recognizer is attached to _grid, so the sender is that row's grid and
                    // the cast below finds it.
                    _tap.Tapped += async (s, e) =>
                    {
                        var _c1 = s as Grid;
                        int _codigo = Funcoes.Get_Int(_c1.AutomationId);

                        // A row whose id converts to 0 reaches AVANCAR's "select a client" message
                        // instead of navigation.
                        await AVANCAR(_codigo);
                    };
                    _grid.GestureRecognizers.Add(_tap);

                    // Holds the text lines in the second grid column next to the avatar.
                    VerticalStackLayout l3 = new();

                    // A corner radius equal to the 42-unit size draws the frame as a circle. Its
                    // colour comes from the bound flag_cor value.
                    Frame _frame1 = new()
                    {
                        HeightRequest = 42,
                        WidthRequest = 42,
                        CornerRadius = 42
                    };

                    Label _avatar = new()
                    {
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        TextColor = Color.Parse("White"),
                        FontSize = 13
                    };
                    // The avatar text comes from the item's Avatar property.
                    _avatar.SetBinding(Label.TextProperty, "Avatar");

                    _frame1.SetBinding(VisualElement.BackgroundColorProperty, "flag_cor");
                    _frame1.Content = _avatar;

                    // The layout code is checked each time a row is created, so sREGRA_PREF_VIEW
                    // must already be set by then. Code "01" shows the name over the city, "02"
                    // the trade name over the city, and "03" and "04" one bold detail line. Any
                    // other code adds nothing to the grid, and the row shows only the separator.
                    if (sREGRA_PREF_VIEW.Substring(0, 2) == "01")
                    {
                        Label _nome = new()
                        {
                            VerticalOptions = LayoutOptions.Center,
                            FontAttributes = FontAttributes.Bold
                        };
                        // The bold line's colour comes from flag_cor_sit, separate from the
                        // avatar's flag_cor.
                        _nome.SetBinding(Label.TextColorProperty, "flag_cor_sit");
                        _nome.SetBinding(Label.TextProperty, "cli_nome");

                        Label _cidade = new()
                        {
                            VerticalOptions = LayoutOptions.Center
                        };
                        _cidade.SetBinding(Label.TextProperty, "cidade_uf");

                        l3.Add(_nome);
                        l3.Add(_cidade);

                        // The avatar always goes in the fixed 48-unit first column and the text in
                        // the remaining width.
                        _grid.Add(_frame1, 0, 0);
                        _grid.Add(l3, 1, 0);
                    }

                    if (sREGRA_PREF_VIEW.Substring(0, 2) == "02")
                    {
                        Label _fantasia = new()
                        {
                            VerticalOptions = LayoutOptions.Center,
                            FontAttributes = FontAttributes.Bold
                        };
                        _fantasia.SetBinding(Label.TextColorProperty, "flag_cor_sit");
                        _fantasia.SetBinding(Label.TextProperty, "cli_fantasia");

                        Label _cidade = new()
                        {
                            VerticalOptions = LayoutOptions.Center
                        };
                        _cidade.SetBinding(Label.TextProperty, "cidade_uf");

                        l3.Add(_fantasia);
                        l3.Add(_cidade);

                        _grid.Add(_frame1, 0, 0);
                        _grid.Add(l3, 1, 0);
                    }

                    // "03" and "04" build the same row; they differ only in sort order, which
                    // CONSULTAR sets.
                    if (sREGRA_PREF_VIEW.Substring(0, 2) == "03")
                    {
                        Label _detalhe = new()
                        {
                            VerticalOptions = LayoutOptions.Center,
                            FontAttributes = FontAttributes.Bold
                        };
                        _detalhe.SetBinding(Label.TextColorProperty, "flag_cor_sit");
                        _detalhe.SetBinding(Label.TextProperty, "cli_detalhe");

                        l3.Add(_detalhe);

                        _grid.Add(_frame1, 0, 0);
                        _grid.Add(l3, 1, 0);

                    }

                    if (sREGRA_PREF_VIEW.Substring(0, 2) == "04")
                    {
                        Label _detalhe = new()
                        {
                            VerticalOptions = LayoutOptions.Center,
                            FontAttributes = FontAttributes.Bold
                        };
                        _detalhe.SetBinding(Label.TextColorProperty, "flag_cor_sit");
                        _detalhe.SetBinding(Label.TextProperty, "cli_detalhe");

                        l3.Add(_detalhe);

                        _grid.Add(_frame1, 0, 0);
                        _grid.Add(l3, 1, 0);

                    }

                    // Each item is a one-unit BoxView above the row grid, spaced 5 apart, which
                    // acts as a divider between clients.
                    VerticalStackLayout l4 = new()
                    {
                        Spacing = 5
                    };
                    l4.Add(new BoxView() { HeightRequest = 1 });
                    l4.Add(_grid);

                    return l4;
                })
            };

            // The list's height is scaled through Funcoes.ResizeWindow from a base of 545.
            grdCLI.HeightRequest = Funcoes.ResizeWindow(545);
            grdCLI.Children.Add(cvCLI);

            pnFIL.IsVisible = false;

            // Sets the layout code, which CONSULTAR and the row template both read. It also resets
            // the seller picker.
            CARREGAR_PARAMETROS();

            CARREGAR_VEND();

            // Selects today in the day picker; the selection change fires the first CONSULTAR.
            VerREGRA_ROTA();

        }
        catch (Exception ex)
        {

        }
    }

    protected override bool OnBackButtonPressed()
    {
        return base.OnBackButtonPressed();
    }

    /// <summary>
    /// Reads the saved layout preference; a missing preference gives "01", name and city sorted by
    /// name.
    /// </summary>
    private void CARREGAR_PARAMETROS()
    {
        try
        {

            // This runs before CARREGAR_VEND sets the picker's items.
            cboVEND.SelectedIndex = 0;

            sREGRA_PREF_VIEW = Preferences.Default.Get("cli_nome", "01");
        }

        catch (Exception ex)
        {

        }
    }

    private void CARREGAR_VEND()
    {
        try
        {
            var items1 = DB.GetTable<EstrCom>().ToList();

            items1.Insert(0, new EstrCom { ec_id = 0, ec_descr = "TODOS" });

            cboVEND.ItemsSource = Utils.ToObservableCollection(items1);

            // The picker shows ec_descr, while CONSULTAR reads ec_id from the selected EstrCom.
            cboVEND.ItemDisplayBinding = new Binding("ec_descr");
        }

        catch (Exception ex)
        {

        }
    }

    /// <summary>
    /// Searches only once the text is longer than three characters, or when it is cleared. Lengths
    /// 1 to 3 do nothing. Typing "abcd" queries on the fourth character; deleting back to "ab"
    /// leaves the last result on screen until the box is emptied, which restores the unfiltered
    /// list.
    /// </summary>
    private async void edCNPJ_TextChanged(object sender, TextChangedEventArgs e)
    {
        try
        {
            if (edCNPJ.Text.Length > 3)
            {
                await this.CONSULTAR();
            }

            if (edCNPJ.Text.Length == 0)
            {
                await this.CONSULTAR();
            }
        }

        catch (Exception ex)
        {

        }
    }

    /// <summary>
    /// Builds one SELECT, or in route mode a UNION of four, and runs it with the search text bound
    /// to "?" parameters. It then refreshes the four counters and swaps the list's items. Each "?"
    /// appended has a matching args.Add, in the same order, and this pairing must be kept for the
    /// query to bind.
    /// </summary>
    private async Task CONSULTAR()
    {
        try
        {
            // The global current client is reset on every query, so a client chosen earlier does
            // not outlive a new search.
            App.CLI = new Cliente();
            lstCLI = new List<Cliente>();

            using (var conn = new SQLite.SQLiteConnection(App.DatabaseLocation))
            {
                var parametro2 = conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_CLI_VIEW")?.sys_valor;

                var parametro1 = "";

                var parametro3 = "";

                if (Funcoes.Vazio(parametro1))
                {
                    // Branch selector: the company's PMOB/REGRA_ROTA parameter, or null when no
                    // row matches, in which case the route (UNION) branch is taken.
                    parametro3 = conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_ROTA")?.sys_valor;
                }
                else
                {
                    parametro3 = parametro1;
                }

                // idRota4Sem stays 0 here until the fortnightly block sets it, which decides the
                // cli_sem_vis filters below.
                int idDOW = 0;
                int idRota4Sem = 0;

                int iVend = 0;

                // The day number is the first character of the selected item's text, so items must
                // start with a digit. Text starting "3" gives 3, and a two-digit prefix would be
                // cut to its first digit.
                if (cboDIA.SelectedItem != null) idDOW = Funcoes.Get_Int(cboDIA.SelectedItem.ToString().Substring(0, 1));

                // With no day selected, the route rule is overridden and the plain search branch
                // runs, which ignores visit days altogether.
                if (idDOW == 0)
                {
                    parametro3 = "1";
                }

                var sCons = Funcoes.Get_Str(edCNPJ.Text).Trim();
                // Spaces become wildcards, so "joao silva" turns into "%joao%silva%". This matches
                // both words in that order with anything between them.
                sCons = sCons.Replace(" ", "%");

                string sLike = "%" + sCons + "%";
                List<object> args = new List<object>();

                if (cboVEND.SelectedItem != null) iVend = ((EstrCom)cboVEND.SelectedItem).ec_id;

                //
                // COM FILTRO
                //
                if (parametro3 == "1")
                {

                    // Plain search: every client of the company, whatever its situation or visit
                    // settings. The one pattern is matched against trade name, id, name, CNPJ and
                    // CPF, with one bound argument per placeholder.
                    sbSQL.Clear();
                    sbSQL.AppendLine("SELECT DISTINCT");
                    sbSQL.AppendLine("      cli_id");
                    sbSQL.AppendLine("     ,cli_situacao");
                    sbSQL.AppendLine("     ,cli_fantasia");
                    sbSQL.AppendLine("     ,cli_nome");
                    sbSQL.AppendLine("     ,cli_detalhe");
                    sbSQL.AppendLine("     ,cli_fone_com");
                    sbSQL.AppendLine("     ,cli_cnpj");
                    sbSQL.AppendLine("     ,cli_cpf");
                    sbSQL.AppendLine("     ,cli_bairro");
                    sbSQL.AppendLine("     ,cli_cidade");
                    sbSQL.AppendLine("     ,cli_uf");
                    sbSQL.AppendLine("     ,cli_seq_vis");
                    sbSQL.AppendLine("     ,cli_flg_pos");
                    sbSQL.AppendLine("     ,cli_flg_nc");
                    sbSQL.AppendLine("     ,cli_flg_pesq");
                    sbSQL.AppendLine("     ,flag_cor");
                    sbSQL.AppendLine("FROM");
                    sbSQL.AppendLine("    Cliente");
                    sbSQL.AppendLine("Left Join Rota On rot_emp_id = cli_emp_id and rot_id = cli_rot_id");
                    sbSQL.AppendLine("WHERE");
                    // Only integers from App.EMP, the seller and the day are concatenated into the
                    // text; anything typed by the user goes through the "?" parameters.
                    sbSQL.AppendLine("    cli_emp_id  = " + App.EMP.emp_id.ToString());

                    if (!Funcoes.Vazio(sCons))
                    {
                        sbSQL.AppendLine("AND ((cli_fantasia LIKE ?)");
                        args.Add(sLike);
                        sbSQL.AppendLine("  OR   (cli_id LIKE ?)");
                        args.Add(sLike);
                        sbSQL.AppendLine("  OR   (cli_nome LIKE ?)");
                        args.Add(sLike);
                        sbSQL.AppendLine("  OR   (cli_cnpj LIKE ?)");
                        args.Add(sLike);
                        sbSQL.AppendLine("  OR   (cli_cpf  LIKE ?)");
                        args.Add(sLike);
                        sbSQL.AppendLine("    )");
                    }

                    if (iVend > 0)
                    {
                        sbSQL.AppendLine("AND cli_vend_id = " + iVend.ToString());
                    }

                }
                else // SEM FILTRO
                {
                    //
                    // SITUACAO = ATIVO
                    //
                    sbSQL.Clear();
                    // Route mode: a UNION of four SELECTs of active clients (cli_situacao = 1),
                    // split by cli_freq_vis. The groups are 0/1 with no day filter, 2 filtered by
                    // day, 3 by day and week parity, and 4 by day and an exact week. All four must
                    // list the same columns in the same order for the UNION to be valid.
                    sbSQL.AppendLine("SELECT");
                    sbSQL.AppendLine("      cli_id");
                    sbSQL.AppendLine("     ,cli_situacao");
                    sbSQL.AppendLine("     ,cli_fantasia");
                    sbSQL.AppendLine("     ,cli_nome");
                    sbSQL.AppendLine("     ,cli_detalhe");
                    sbSQL.AppendLine("     ,cli_fone_com");
                    sbSQL.AppendLine("     ,cli_cnpj");
                    sbSQL.AppendLine("     ,cli_cpf");
                    sbSQL.AppendLine("     ,cli_bairro");
                    sbSQL.AppendLine("     ,cli_cidade");
                    sbSQL.AppendLine("     ,cli_uf");
                    sbSQL.AppendLine("     ,cli_seq_vis");
                    sbSQL.AppendLine("     ,cli_flg_pos");
                    sbSQL.AppendLine("     ,cli_flg_nc");
                    sbSQL.AppendLine("     ,cli_flg_pesq");
                    sbSQL.AppendLine("     ,flag_cor");
                    sbSQL.AppendLine("FROM");
                    sbSQL.AppendLine("    Cliente");
                    sbSQL.AppendLine("Left Join Rota On rot_emp_id = cli_emp_id and rot_id = cli_rot_id");
                    sbSQL.AppendLine("WHERE");
                    sbSQL.AppendLine("    cli_emp_id  = " + App.EMP.emp_id.ToString());
                    sbSQL.AppendLine("and cli_situacao = 1");
                    //
                    // NÃO TEM DIA DE VISITA PROGAMADA
                    //
                    sbSQL.AppendLine("AND cli_freq_vis IN(0,1)");

                    if (!Funcoes.Vazio(sCons.Trim()))
                    {
                        // A numeric search matches only the id, and as a substring: "152" matches
                        // 1520 and 3152. Other text is matched against trade name, name, CNPJ and
                        // CPF.
                        if (Funcoes.IsNumeric(sCons))
                        {
                            sbSQL.AppendLine("AND cli_id LIKE ?");
                            args.Add(sLike);
                        }
                        else
                        {

                            sbSQL.AppendLine("AND ((cli_fantasia LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("  OR   (cli_nome LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("  OR   (cli_cnpj LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("  OR   (cli_cpf  LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("    )");
                        }
                    }

                    if (iVend > 0)
                    {
                        sbSQL.AppendLine("AND cli_vend_id = " + iVend.ToString());
                    }

                    //
                    // SITUACAO = ATIVO
                    //
                    sbSQL.AppendLine("UNION");

                    sbSQL.AppendLine("SELECT");
                    sbSQL.AppendLine("      cli_id");
                    sbSQL.AppendLine("     ,cli_situacao");
                    sbSQL.AppendLine("     ,cli_fantasia");
                    sbSQL.AppendLine("     ,cli_nome");
                    sbSQL.AppendLine("     ,cli_detalhe");
                    sbSQL.AppendLine("     ,cli_fone_com");
                    sbSQL.AppendLine("     ,cli_cnpj");
                    sbSQL.AppendLine("     ,cli_cpf");
                    sbSQL.AppendLine("     ,cli_bairro");
                    sbSQL.AppendLine("     ,cli_cidade");
                    sbSQL.AppendLine("     ,cli_uf");
                    sbSQL.AppendLine("     ,cli_seq_vis");
                    sbSQL.AppendLine("     ,cli_flg_pos");
                    sbSQL.AppendLine("     ,cli_flg_nc");
                    sbSQL.AppendLine("     ,cli_flg_pesq");
                    sbSQL.AppendLine("     ,flag_cor");
                    sbSQL.AppendLine("FROM");
                    sbSQL.AppendLine("    Cliente");
                    sbSQL.AppendLine("Left Join Rota On rot_emp_id = cli_emp_id and rot_id = cli_rot_id");
                    sbSQL.AppendLine("WHERE");
                    sbSQL.AppendLine("    cli_emp_id  = " + App.EMP.emp_id.ToString());
                    sbSQL.AppendLine("and cli_situacao = 1");
                    //
                    // NÃO TEM DIA DE VISITA PROGAMADA
                    //
                    sbSQL.AppendLine("AND cli_freq_vis = 2");

                    if (!Funcoes.Vazio(sCons.Trim()))
                    {
                        if (Funcoes.IsNumeric(sCons))
                        {
                            sbSQL.AppendLine("AND cli_id LIKE ?");
                            args.Add(sLike);
                        }
                        else
                        {

                            sbSQL.AppendLine("AND ((cli_fantasia LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("  OR   (cli_nome LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("  OR   (cli_cnpj LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("  OR   (cli_cpf  LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("    )");
                        }
                    }

                    if (iVend > 0)
                    {
                        sbSQL.AppendLine("AND cli_vend_id = " + iVend.ToString());
                    }

                    if (idDOW > 0)
                    {
                        // Only groups 2, 3 and 4 are limited to the chosen day; clients with
                        // frequency 0 or 1 appear whatever day is picked.
                        sbSQL.AppendLine("AND cli_dia_vis = " + idDOW.ToString());
                    }

                    //
                    // COMPARADA COM DATA DO SISTEMA
                    //
                    sbSQL.AppendLine("UNION");

                    sbSQL.AppendLine("SELECT");
                    sbSQL.AppendLine("      cli_id");
                    sbSQL.AppendLine("     ,cli_situacao");
                    sbSQL.AppendLine("     ,cli_fantasia");
                    sbSQL.AppendLine("     ,cli_nome");
                    sbSQL.AppendLine("     ,cli_detalhe");
                    sbSQL.AppendLine("     ,cli_fone_com");
                    sbSQL.AppendLine("     ,cli_cnpj");
                    sbSQL.AppendLine("     ,cli_cpf");
                    sbSQL.AppendLine("     ,cli_bairro");
                    sbSQL.AppendLine("     ,cli_cidade");
                    sbSQL.AppendLine("     ,cli_uf");
                    sbSQL.AppendLine("     ,cli_seq_vis");
                    sbSQL.AppendLine("     ,cli_flg_pos");
                    sbSQL.AppendLine("     ,cli_flg_nc");
                    sbSQL.AppendLine("     ,cli_flg_pesq");
                    sbSQL.AppendLine("     ,flag_cor");
                    sbSQL.AppendLine("FROM");
                    sbSQL.AppendLine("    Cliente");
                    sbSQL.AppendLine("Left Join Rota On rot_emp_id = cli_emp_id and rot_id = cli_rot_id");
                    sbSQL.AppendLine("WHERE");
                    sbSQL.AppendLine("    cli_emp_id   = " + App.EMP.emp_id.ToString());
                    sbSQL.AppendLine("and cli_situacao = 1");
                    //
                    // COM DIA DE VISITA PROGAMADA
                    //
                    sbSQL.AppendLine("AND cli_freq_vis = 3");
                    //
                    // FREQ SEMANAL
                    // 1 TODAS AS SEMANAS
                    // 3 SEMANA IMPAR 
                    //
                    if ((idRota4Sem == 1) || (idRota4Sem == 3))
                    {
                        sbSQL.AppendLine("AND cli_sem_vis in (1,3)");
                    }
                    //
                    // FREQ SEMANAL
                    // 2 TODAS AS SEMANAS
                    // 4 SEMANA PAR 
                    //
                    if ((idRota4Sem == 0) || (idRota4Sem == 2) || (idRota4Sem == 4))
                    {
                        sbSQL.AppendLine("AND cli_sem_vis in (2,4)");
                    }

                    if (!Funcoes.Vazio(sCons.Trim()))
                    {
                        if (Funcoes.IsNumeric(sCons))
                        {
                            sbSQL.AppendLine("AND cli_id LIKE ?");
                            args.Add(sLike);
                        }
                        else
                        {

                            sbSQL.AppendLine("AND ((cli_fantasia LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("  OR   (cli_nome LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("  OR   (cli_cnpj LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("  OR   (cli_cpf  LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("    )");
                        }
                    }

                    if (iVend > 0)
                    {
                        sbSQL.AppendLine("AND cli_vend_id = " + iVend.ToString());
                    }

                    if (idDOW > 0)
                    {
                        sbSQL.AppendLine("AND cli_dia_vis = " + idDOW.ToString());
                    }

                    //CONDICIONANDO NA ROTA QUZINZENAL ATIVO
                    sbSQL.AppendLine("UNION");

                    sbSQL.AppendLine("SELECT");
                    sbSQL.AppendLine("      cli_id");
                    sbSQL.AppendLine("     ,cli_situacao");
                    sbSQL.AppendLine("     ,cli_fantasia");
                    sbSQL.AppendLine("     ,cli_nome");
                    sbSQL.AppendLine("     ,cli_detalhe");
                    sbSQL.AppendLine("     ,cli_fone_com");
                    sbSQL.AppendLine("     ,cli_cnpj");
                    sbSQL.AppendLine("     ,cli_cpf");
                    sbSQL.AppendLine("     ,cli_bairro");
                    sbSQL.AppendLine("     ,cli_cidade");
                    sbSQL.AppendLine("     ,cli_uf");
                    sbSQL.AppendLine("     ,cli_seq_vis");
                    sbSQL.AppendLine("     ,cli_flg_pos");
                    sbSQL.AppendLine("     ,cli_flg_nc");
                    sbSQL.AppendLine("     ,cli_flg_pesq");
                    sbSQL.AppendLine("     ,flag_cor");
                    sbSQL.AppendLine("FROM");
                    sbSQL.AppendLine("    Cliente");
                    sbSQL.AppendLine("Left Join Rota On rot_emp_id = cli_emp_id and rot_id = cli_rot_id");
                    sbSQL.AppendLine("WHERE");
                    sbSQL.AppendLine("    cli_emp_id   = " + App.EMP.emp_id.ToString());
                    sbSQL.AppendLine("and cli_situacao = 1");
                    //
                    // COM DIA DE VISITA PROGAMADA
                    //
                    sbSQL.AppendLine("AND cli_freq_vis = 4");
                    //
                    // FREQ QUINZENAL
                    //
                    if (idRota4Sem == 0) idRota4Sem = 4;
                    // idRota4Sem is 0 on arrival and becomes 4 just above, so fortnightly clients
                    // are limited to cli_sem_vis = 4.
                    sbSQL.AppendLine("AND cli_sem_vis  = " + idRota4Sem.ToString());

                    if (!Funcoes.Vazio(sCons.Trim()))
                    {
                        if (Funcoes.IsNumeric(sCons))
                        {
                            sbSQL.AppendLine("AND cli_id LIKE ?");
                            args.Add(sLike);
                        }
                        else
                        {
                            sbSQL.AppendLine("AND ((cli_fantasia LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("  OR   (cli_nome LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("  OR   (cli_cnpj LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("  OR   (cli_cpf  LIKE ?)");
                            args.Add(sLike);
                            // Unlike the other three groups, this one also matches the search text
                            // against cli_email. That makes five placeholders and five arguments.
                            sbSQL.AppendLine("  OR   (cli_email LIKE ?)");
                            args.Add(sLike);
                            sbSQL.AppendLine("    )");
                        }
                    }

                    if (iVend > 0)
                    {
                        sbSQL.AppendLine("AND cli_vend_id = " + iVend.ToString());
                    }

                    if (idDOW > 0)
                    {
                        sbSQL.AppendLine("AND cli_dia_vis = " + idDOW.ToString());
                    }
                }

                // ORDENACAO
                if (sREGRA_PREF_VIEW.Substring(0, 2) == "01")
                {
                    sbSQL.AppendLine("ORDER BY cli_nome");
                }

                if (sREGRA_PREF_VIEW.Substring(0, 2) == "02")
                {
                    sbSQL.AppendLine("ORDER BY cli_fantasia");
                }

                if (sREGRA_PREF_VIEW.Substring(0, 2) == "03")
                {
                    sbSQL.AppendLine("ORDER BY cli_nome");
                }

                if (sREGRA_PREF_VIEW.Substring(0, 2) == "04")
                {
                    sbSQL.AppendLine("ORDER BY cli_seq_vis");
                }

                // The query maps result columns by name onto ViewCliente, and the args array fills
                // the "?" placeholders left to right.
                List<ViewCliente> lst = conn.Query<ViewCliente>(sbSQL.ToString(), args.ToArray());

                int qtdCli = lst.Count();
                // Clients flagged cli_flg_pos "S" count as served, and those flagged cli_flg_nc
                // "S" are counted separately.
                int qtdPos = lst.Count(x => x.cli_flg_pos == "S");
                int qtdNao = lst.Count(x => x.cli_flg_nc == "S");

                double qtdPos100 = 0;

                // qtdPos above 0 implies qtdCli above 0, so the division never sees a zero count.
                // With 10 served out of 40 the label shows "25.00%"; an empty list shows "0.00%".
                if (qtdPos > 0)
                {
                    qtdPos100 = (qtdPos * 100.0) / qtdCli;
                }

                lbQtCli.Text = qtdCli.ToString("#0");
                lbQtAtd.Text = qtdPos.ToString("#0");
                lbQtMotv.Text = qtdNao.ToString("#0");
                lbQtPcAtd.Text = qtdPos100.ToString("#0.00") + "%";

                lst = lst.ToList();

                // A new list object is assigned each time, which is how the view picks up the new
                // rows.
                cvCLI.ItemsSource = lst;
            }
        }

        catch (Exception ex)
        {
            // Any failure, including a malformed query or a short layout code, shows as a message
            // instead of being swallowed.
            await Funcoes.Mensagem(ex.Message, "ATENÇÃO");
        }
    }

    /// <summary>
    /// Turns a tapped row's id into navigation. Id 0 shows a warning. Otherwise the client is
    /// loaded from the local table for the current company into App.CLI. A client flagged
    /// cli_flg_cad "S" needs confirmation before ConsContato opens with it; declining leaves the
    /// user on this page. Other clients go straight to AcaoCliente, which gets no argument.
    /// </summary>
    private async Task AVANCAR(int _id = 0)
    {
        try
        {
            if (_id == 0)
            {
                await Funcoes.Mensagem("SELECIONE CLIENTE!", "ATENÇÃO");
                return;
            }

            // If no row matches, App.CLI becomes null and the flag check below throws. The empty
            // catch then ends the tap with no navigation.
            App.CLI = DB.GetTable<Cliente>().Where(x => x.cli_emp_id == App.EMP.emp_id && x.cli_id == _id).FirstOrDefault();

            if (App.CLI.cli_flg_cad == "S")
            {
                if(await Funcoes.Sn("ATUALIZAR CADASTRO", "CLIENTE NECESSITA DE ATUALIZAÇÃO CADASTRAL.\nConfirma ?"))
                {
                    await Funcoes.NavigateTo(new ConsContato(App.CLI));
                }
            }
            else
            {
                await Funcoes.NavigateTo(new AcaoCliente());
            }

        }

        catch (Exception ex)
        {

        }

    }

    /// <summary>
    /// Downloads the client list as JSON and inserts it through DB.InsertAll, then reports how many
    /// arrived. Logins of type "USER" send company and user. Any other type also sends a cnpj
    /// parameter filled with the user id.
    /// </summary>
    private async Task SincronizarCLI()
    {

        try
        {
            if (App.USR.usr_tipo_login == "USER")
            {
                Funcoes.ShowPopup("Aguarde. Carregando Clientes...");
                var Obj = await _db.Get_Data("cliente", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}");
                // The popup is hidden as soon as the request returns, before parsing, so a parse
                // failure does not leave it showing.
                Funcoes.HidePopup();

                var CLIs = JsonConvert.DeserializeObject<List<Cliente>>(Obj);

                DB.InsertAll(ref CLIs);

                await Funcoes.Mensagem($"{CLIs.Count} CLIENTES SINCRONIZADOS", "ATENÇÃO");
            }
            else
            {
                Funcoes.ShowPopup("Aguarde. Carregando Clientes...");
                var Obj = await _db.Get_Data("cliente", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}&cnpj={App.USR.usr_id}");
                Funcoes.HidePopup();

                var CLIs = JsonConvert.DeserializeObject<List<Cliente>>(Obj);

                DB.InsertAll(ref CLIs);

                await Funcoes.Mensagem($"{CLIs.Count} CLIENTES SINCRONIZADOS", "ATENÇÃO");
            }
        }
        catch (System.Exception ex)
        {
            // Hides the popup here too, for a request that throws before the line that hides it.
            Funcoes.HidePopup();
        }

    }

    /// <summary>
    /// Picks the day picker's starting state from the route rule. The rule comes from the
    /// constructor when it was given, and otherwise from the stored parameter. Choosing an index
    /// fires SelectedIndexChanged, which runs CONSULTAR. A rule other than "1", "2" or "3" selects
    /// nothing, and the page opens with no list.
    /// </summary>
    protected void VerREGRA_ROTA()
    {
        try
        {

            using (var conn = new SQLite.SQLiteConnection(App.DatabaseLocation))
            {

                // DayOfWeek counts Sunday as 0, so the +1 puts Sunday at picker index 1 and
                // Saturday at index 7.
                int nDiaSemana = (int)DateTime.Now.DayOfWeek + 1;
                int nSemanaAno = Funcoes.SemanaAno(DateTime.Now) % 4;

                cboDIA.IsEnabled = true;

                // CONSULTAR reads REGRA_ROTA from the table itself, so a default given to the
                // constructor affects only the picker here.
                if (Funcoes.Vazio(sREGRA_ROTA_DEFAULT))
                {
                    sREGRA_ROTA = DB.GetTable<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_ROTA")?.sys_valor;
                }
                else
                {
                    sREGRA_ROTA = sREGRA_ROTA_DEFAULT;
                }

                // MOSTRA CLIENTE QUE TEM ROTA PROGRAMADA
                if (sREGRA_ROTA == "1") cboDIA.SelectedIndex = nDiaSemana;

                // MOSTRA CLIENTE QUE TEM ROTA PROGRAMADA
                // E FIXA O DIA DA SEMANA
                if (sREGRA_ROTA == "2")
                {
                    cboDIA.SelectedIndex = nDiaSemana;
                    // Locking happens after the selection, so today's query has already run and
                    // the user cannot switch days.
                    cboDIA.IsEnabled = false;
                }

                // MOSTRA CLIENTE QUE TEM ROTA PROGRAMADA
                // E DEIXA ESCOLHER O DIA DA SEMANA
                if (sREGRA_ROTA == "3")
                {
                    cboDIA.SelectedIndex = nDiaSemana;
                    cboDIA.IsEnabled = true;
                }

            }
        }
        catch (Exception ex)
        {

        }


    }
}
