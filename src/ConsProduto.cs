/*
 * Shows a product list for the current company (`App.EMP`) from the local SQLite database,
 * filtered by product line, price table and description text, and reloads products and their stock
 * from a remote service on demand. The constructor builds the widgets and reads two display rules
 * from `Parametro`. It then fills both pickers, runs a first query and sets `lInit` last, so
 * picker events raised during setup do not query. Picker changes and search text all go through
 * `CONSULTAR`, which runs `Get_PROD` with the shared `_lin_fil` and `_tprc_fil` filters and
 * replaces the list's items. `Sincronizar` rebuilds the `Produto` table, pushes the product keys
 * to `GET_ESTOQUE_PROD` to write back stock balances, and re-queries whether or not loading
 * succeeded.
 */
using System.Linq.Expressions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using Newtonsoft.Json;
using SQLite;
using SQLitePCL;


using ZenroRix.Services;
using ZenroRix.Models;
using ZenroRix.Aplicacao;

namespace ZenroRix;

public class ConsProduto : ContentPage
{
    /// <summary>
    /// Used only by `Sincronizar` and the stock methods, for the remote product download,
    /// authentication and the stock request.
    /// </summary>
    private DataService _db;

    ToolbarItem btREFRESH;
    SearchBar edFIND;
    CollectionView lstPROD;
    Picker dpTprc;
    Picker dpLin;

    Label lblSEL;
    Label lblDET;

    /// <summary>
    /// Rule values from `Parametro` (`PMOB` table). `sREGRA_ESTQ` "1" masks stock in the list.
    /// `sREGRA_TPRC` picks which price tables the picker offers. Both stay "" when the row is
    /// missing or the read fails.
    /// </summary>
    string sREGRA_ESTQ = "";
    string sREGRA_TPRC = "";
    /// <summary>
    /// Ids taken from the picker texts. 0 means no filter: no price-table join, and no line
    /// condition.
    /// </summary>
    Int32 _tprc_fil;
    Int32 _lin_fil;
    /// <summary>
    /// Stays false until the constructor has filled the pickers and run the first query. Setting
    /// `SelectedIndex` there raises `SelectedIndexChanged`, and the handlers ignore those events
    /// while this is false.
    /// </summary>
    bool lInit;

    public ConsProduto()
    {
        _db = new DataService();

        #region //Widgets   
        this.Title = "Produtos";

        edFIND = new SearchBar
        {
            Text = "",
            Placeholder = "Pesquisar",
        };

        lblSEL = new Label
        {
            FontAttributes = FontAttributes.Bold,
            HorizontalOptions = LayoutOptions.Center,
            TextColor = Color.Parse("DarkGoldenrod"),
        };

        lblDET = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
        };
        #endregion

        try
        {
            #region //Componentes  
            btREFRESH = new ToolbarItem
            {
                Text = "Sincronizar",
                IconImageSource = "download.png",
            };
            ToolbarItems.Add(btREFRESH);
            // The handler awaits the whole download, stock refresh and final `CONSULTAR`, so the
            // list is re-queried after every sync attempt.
            btREFRESH.Clicked += async (s, e) =>
            {
                await Sincronizar();
            };

            dpLin = new Picker
            {
                Title = "Linhas",
                IsVisible = true,
            };
            // Subscribed before `Get_LIN` fills the items, which is why the handler checks
            // `lInit`.
            dpLin.SelectedIndexChanged += dpLin_Select;

            dpTprc = new Picker
            {
                Title = "Tabela",
                IsVisible = true,
            };
            dpTprc.SelectedIndexChanged += dpTprc_Select;

            #endregion

            #region //Events   
            edFIND.TextChanged += EdFIND_TextChanged;
            #endregion

            // A separate try so a failed parameter read only leaves the rules at "" instead of
            // aborting the page setup.
            try
            {
                using (var conexao = new SQLiteConnection(App.DatabaseLocation, true))
                {
                    // Stock and price-table rules are read once per page. A missing parameter row
                    // leaves that rule "" while the other is still read.
                    sREGRA_ESTQ = Funcoes.Get_Str(conexao.Table<Parametro>().Where(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_ESTQ").FirstOrDefault()?.sys_valor);
                    sREGRA_TPRC = Funcoes.Get_Str(conexao.Table<Parametro>().Where(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_TPRC").FirstOrDefault()?.sys_valor);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("testedata " + ex.Message);
            }

            #region //Produtos
            // The template lambda runs each time the list creates an item view. The `_tprc_fil`
            // and `sREGRA_ESTQ` checks below therefore read the field values at that moment, not
            // when the template is defined.
            lstPROD = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                ItemTemplate = new DataTemplate(() =>
                {
                    var stack = new VerticalStackLayout { };

                    var lbl_prod_descr = new Label
                    {
                        VerticalTextAlignment = TextAlignment.Center,
                        FontAttributes = FontAttributes.Bold
                    };
                    lbl_prod_descr.SetBinding(Label.TextProperty, "prod_descr");

                    var lbl_prod_descr_com = new Label
                    {
                        VerticalTextAlignment = TextAlignment.Center,
                    };
                    lbl_prod_descr_com.SetBinding(Label.TextProperty, "prod_descr_com");

                    var lbl_prod_abrev = new Label
                    {
                        VerticalTextAlignment = TextAlignment.Center,
                    };
                    lbl_prod_abrev.SetBinding(Label.TextProperty, "prod_abrev");

                    Grid grid0 = new Grid();
                    grid0.RowDefinitions.Add(new RowDefinition());
                    grid0.RowDefinitions.Add(new RowDefinition());
                    grid0.RowDefinitions.Add(new RowDefinition());
                    grid0.ColumnDefinitions.Add(new ColumnDefinition());
                    grid0.Add(lbl_prod_descr, 0, 0);
                    grid0.Add(lbl_prod_descr_com, 0, 1);
                    grid0.Add(lbl_prod_abrev, 0, 2);
                    stack.Add(grid0);

                    // ==============================
                    var lbl_prod_estoque = new Label
                    {
                        Margin = new Thickness(0, 0),
                        HorizontalTextAlignment = TextAlignment.Start
                    };
                    // The `#0` format shows `prod_saldo` rounded to a whole number under a "Saldo"
                    // caption, e.g. 12.6 appears as 13.
                    lbl_prod_estoque.SetBinding(Label.TextProperty, "prod_saldo", stringFormat: "Saldo\n{0: #0}");
                    // With rule "1", a fixed masked text is assigned after the binding, so the
                    // real balance is not shown.
                    if (this.sREGRA_ESTQ == "1")
                        { lbl_prod_estoque.Text = "Saldo\n***"; }

                    var lbl_prod_unid = new Label
                    {
                        Margin = new Thickness(0, 0),
                        HorizontalTextAlignment = TextAlignment.Center,
                    };
                    lbl_prod_unid.SetBinding(Label.TextProperty, "prod_und_vda", stringFormat: "Und\n{0}");

                    var lbl_prod_fatorcx = new Label
                    {
                        Margin = new Thickness(0, 0),
                        HorizontalTextAlignment = TextAlignment.End,

                    };
                    lbl_prod_fatorcx.SetBinding(Label.TextProperty, "prod_fator_cx", stringFormat: "FatorCx\n{0: #0.000}");

                    var lbl_prod_preco = new Label
                    {
                        Margin = new Thickness(0, 0),
                        HorizontalTextAlignment = TextAlignment.End,
                    };
                    lbl_prod_preco.SetBinding(Label.TextProperty, "prod_preco_tprc", stringFormat: "Preço\n{0: #0.00}");

                    var lbl_prod_peso = new Label
                    {
                        Margin = new Thickness(0, 0),
                        HorizontalTextAlignment = TextAlignment.End,
                    };
                    lbl_prod_peso.SetBinding(Label.TextProperty, "prod_peso_brt", stringFormat: "Peso\n{0: #0.000}Kg");

                    // Both layouts share the stock, unit and box-factor columns. The fourth column
                    // is the table price when a price table is filtered and gross weight
                    // otherwise. With no price table the query returns 0.00 as the price, so
                    // showing it would say nothing.
                    if (_tprc_fil > 0)
                    {
                        #region // loc grid 3 (preconforme)
                        Grid grid3 = new Grid
                        {
                            Margin = new Thickness(0, 0),
                            HorizontalOptions = LayoutOptions.Fill,

                        };
                        grid3.RowDefinitions.Add(new RowDefinition());
                        grid3.ColumnDefinitions.Add(new ColumnDefinition());
                        grid3.ColumnDefinitions.Add(new ColumnDefinition());
                        grid3.ColumnDefinitions.Add(new ColumnDefinition());
                        grid3.ColumnDefinitions.Add(new ColumnDefinition());
                        grid3.Add(lbl_prod_estoque, 0, 0);
                        grid3.Add(lbl_prod_unid, 1, 0);
                        grid3.Add(lbl_prod_fatorcx, 2, 0);
                        grid3.Add(lbl_prod_preco, 3, 0);
                        stack.Add(grid3);
                        #endregion
                    }
                    else
                    {
                        #region // loc grid 3 (precopadrao)
                        Grid grid3 = new Grid
                        {
                            Margin = new Thickness(0, 0),
                            HorizontalOptions = LayoutOptions.Fill,

                        };
                        grid3.RowDefinitions.Add(new RowDefinition());
                        grid3.ColumnDefinitions.Add(new ColumnDefinition());
                        grid3.ColumnDefinitions.Add(new ColumnDefinition());
                        grid3.ColumnDefinitions.Add(new ColumnDefinition());
                        grid3.ColumnDefinitions.Add(new ColumnDefinition());
                        grid3.Add(lbl_prod_estoque, 0, 0);
                        grid3.Add(lbl_prod_unid, 1, 0);
                        grid3.Add(lbl_prod_fatorcx, 2, 0);
                        grid3.Add(lbl_prod_peso, 3, 0);
                        stack.Add(grid3);
                        #endregion
                    }

                    #region // loc stack //Item
                    // Each item is wrapped with a 1-unit `BoxView` above it as a separator line.
                    var stackitem = new VerticalStackLayout { };

                    stackitem.Spacing = 5;
                    stackitem.Add(new BoxView { HeightRequest = 1 });
                    stackitem.Add(stack);

                    return stackitem;
                    #endregion // loc stack //Item
                })
            };
            #endregion

            #region //Events   
            // Null selections are skipped. Only a real selection changes `App.ProdutoApp`, which
            // other pages can read. The detail line is built from the selected product's
            // reference, NCM and barcode.
            lstPROD.SelectionChanged += async (s, e) =>
            {
                if ((s as CollectionView).SelectedItem != null)
                {
                    App.ProdutoApp = ((s as CollectionView).SelectedItem as Produto);
                    lblSEL.Text = App.ProdutoApp.prod_descr;
                    lblDET.Text = $"Ref: {App.ProdutoApp.prod_id_org} NCM: {App.ProdutoApp.prod_ncm} EAN: {App.ProdutoApp.prod_cod_barra}";
                }
            };
            #endregion

            #region //Layout   
            // Two equal columns put the line and price-table pickers side by side above the search
            // bar.
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            grid.Add(dpLin, 0, 0);
            grid.Add(dpTprc, 1, 0);

            // The list sits in a `Grid` with a requested height, which gives the `CollectionView`
            // a bounded size inside the outer `ScrollView`. The selection labels stay below it.
            this.Content = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Default,
                Content = new VerticalStackLayout
                {
                    Padding = new Thickness(10),
                    Spacing = 5,
                    Children =
                    {
                        grid,
                        edFIND,

                        new Grid
                        {
                            HeightRequest = Funcoes.ResizeWindow(545),
                            Children =
                            {
                                lstPROD,
                            }
                        },

                        new StackLayout
                        {
                            VerticalOptions = LayoutOptions.End,
                            Spacing = 5,
                            Children =
                            {
                                new BoxView { HeightRequest = 1 },
                                lblSEL,
                                lblDET,
                             }
                        }
                    }
                }    
            };
            #endregion

            Get_LIN();
            Get_TPRC();
            CONSULTAR();

            // From here on, picker changes trigger queries.
            lInit = true;
        }
        catch (Exception ex)
        {
            Debug.WriteLine("testedata " + ex.Message);
        }

    }

    /// <summary>
    /// Reads the line id from the chosen text and re-queries.
    /// </summary>
    void dpLin_Select(object sender, EventArgs e)
    {
        try
        {
            if (lInit)
            {
                string[] _txt = ((sender as Picker).SelectedItem as string).Split('.');
                this._lin_fil = Funcoes.Get_Int(_txt[0]);
                this.CONSULTAR();
            }
        }
        catch (Exception ex)
        {
            Debug.WriteLine("testedata " + ex.Message);
        }
    }

    /// <summary>
    /// Same parsing as the line picker. A non-zero `_tprc_fil` also switches `Get_PROD` to the
    /// price-table query and the item template to the price column.
    /// </summary>
    void dpTprc_Select(object sender, EventArgs e)
    {
        try
        {
            if (lInit)
            {
                string[] _txt = ((sender as Picker).SelectedItem as string).Split('.');
                this._tprc_fil = Funcoes.Get_Int(_txt[0]);
                this.CONSULTAR();
            }
        }
        catch (Exception ex)
        {
            Debug.WriteLine("testedata " + ex.Message);
        }
    }

    /// <summary>
    /// Searches once the text has at least three characters, or when it is cleared, so the full
    /// list can be restored.
    /// </summary>
    void EdFIND_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Typing "ca" does nothing and "caf" queries. Deleting back to one or two characters
        // leaves the last result on screen until the box is empty.
        if (edFIND.Text.Length >= 3 || edFIND.Text.Length == 0)
        {
            CONSULTAR();
        }
    }

    /// <summary>
    /// Single entry point for refreshing the list, used by both pickers, the search bar, the
    /// constructor and `Sincronizar`.
    /// </summary>
    public void CONSULTAR()
    {
        try
        {
            // The labels are cleared because the previous selection may not be in the new result.
            // `App.ProdutoApp` is not reset here.
            lblDET.Text = "";
            lblSEL.Text = "";

            // The query runs synchronously between showing and hiding the popup. If `Get_PROD`
            // fails it logs internally, so the popup is still hidden.
            Funcoes.ShowPopup("Consultando Produtos...", "", true, true);
            Get_PROD(edFIND.Text);
            Funcoes.HidePopup();
        }
        catch (Exception ex)
        {
            Debug.WriteLine("testedata " + ex.Message);
        }
    }

    public void Get_LIN()
    {
        List<LinProd> list;

        try
        {

            list = DB.GetTable<LinProd>().ToList();

            if (list != null)
            {
                // The company filter is applied in memory after all rows are loaded.
                list = list.Where(x => x.lin_emp_id == App.EMP.emp_id).ToList();

                List<string> nList = new List<string>();

                nList.Add("0.Todos");
                foreach (var _nlst in list)
                {
                    nList.Add($"{_nlst.lin_id}.{_nlst.lin_descr}");
                }

                dpLin.ItemsSource = nList;
                // Selecting index 0 fires `dpLin_Select`. Only after `lInit` is set does that
                // reset the filter and re-query.
                dpLin.SelectedIndex = 0;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }

    public void Get_TPRC()
    {
        try
        {
            // Distinct price-table ids referenced by any local client. This is a deferred query,
            // evaluated again on each `Contains` call below.
            IEnumerable<Int32> _cliTprc = DB.GetTable<Cliente>().AsEnumerable().ToList().Select(x => x.cli_tprc_id).Distinct();

            List<TabPreco> list = DB.GetTable<TabPreco>().ToList();
            if (list != null)
            {
                list = list.Where(x => x.tprc_emp_id == App.EMP.emp_id).ToList();
                List<string> nList = new List<string>();
                nList.Add("0.Todos");

                //Filtros no app modo cte/ord/fat
                if (this.sREGRA_TPRC == "3")
                {
                    foreach (var _nlst in list)
                    {
                        if (_cliTprc.Contains(_nlst.tprc_id))
                        {
                            nList.Add($"{_nlst.tprc_id}.{_nlst.tprc_descr}");
                        }
                    }
                }

                //Simplificação de todos no APP
                if (this.sREGRA_TPRC == "4")
                {
                    // Rule "4": every price table of the company.
                    foreach (var _nlst in list)
                    {
                        nList.Add($"{_nlst.tprc_id}.{_nlst.tprc_descr}");
                    }
                }

                dpTprc.ItemsSource = nList;
                dpTprc.SelectedIndex = 0;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }

    /// <summary>
    /// Builds one of two SQL queries from the current filters and puts the result in the list. On
    /// failure the message goes to the console and the previous items stay.
    /// </summary>
    public void Get_PROD(string nome)
    {
        bool fTABP;
        try
        {
            // Uppercased before being wrapped in wildcards. SQLite `LIKE` is already
            // case-insensitive for ASCII letters.
            nome = nome.ToUpper();

            // A non-zero price-table filter selects the join query; otherwise products are read
            // alone.
            fTABP = this._tprc_fil > 0;

            using (var conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {

                StringBuilder nCmd = new StringBuilder();
                List<object> nArgs = new List<object>();

                if (fTABP)
                {
                    #region // sql precoparam
                    nCmd.Clear();
                    nCmd.AppendLine("SELECT");
                    nCmd.AppendLine("     p.prod_id");
                    nCmd.AppendLine("    ,p.prod_id_org");
                    nCmd.AppendLine("    ,p.prod_descr");
                    nCmd.AppendLine("    ,p.prod_abrev");
                    nCmd.AppendLine("    ,p.prod_descr_com");
                    nCmd.AppendLine("    ,p.prod_cod_barra");
                    nCmd.AppendLine("    ,p.prod_ncm");
                    nCmd.AppendLine("    ,p.prod_und_vda");
                    nCmd.AppendLine("    ,p.prod_saldo");
                    nCmd.AppendLine("    ,p.prod_fator_cx");
                    nCmd.AppendLine("    ,p.prod_peso_liq");
                    nCmd.AppendLine("    ,p.prod_peso_brt");
                    nCmd.AppendLine("    ,p.prod_compr");
                    nCmd.AppendLine("    ,p.prod_altura");
                    nCmd.AppendLine("    ,p.prod_largura");
                    nCmd.AppendLine("    ,p.prod_volume");
                    nCmd.AppendLine("    ,p.prod_dimensoes");
                    nCmd.AppendLine("    ,p.flag_cor");
                    // The alias makes the column name match the `Produto` property the template
                    // binds for the price, so `Query` fills it.
                    nCmd.AppendLine("    ,t.tprc_prc_vda as prod_preco_tprc");
                    nCmd.AppendLine("FROM");
                    nCmd.AppendLine("      TabPrecoP t");
                    nCmd.AppendLine("Inner Join Produto p on p.prod_emp_id = t.tprc_prod_emp_id and p.prod_id = t.tprc_prod_id");
                    nCmd.AppendLine("WHERE");
                    // The integer ids are written into the SQL text; only the description goes in
                    // as a parameter.
                    nCmd.AppendLine($"    tprc_tprc_emp_id = {App.EMP.emp_id}");
                    nCmd.AppendLine($"And tprc_tprc_id     = {this._tprc_fil}");
                    nCmd.AppendLine($"And tprc_prod_emp_id = {App.EMP.emp_id}");
                    if (_lin_fil > 0)
                        nCmd.AppendLine($"And prod_lin_id     = {_lin_fil}");
                    // The trimmed text is only tested for the condition; the untrimmed value is
                    // used in the pattern, e.g. "caf" becomes "%CAF%".
                    if (!Funcoes.Vazio(nome.Trim()))
                    {
                        nCmd.AppendLine("And prod_descr like ?");
                        nArgs.Add($"%{nome}%");
                    }
                    #endregion
                }
                else
                {
                    #region // sql simpreco
                    nCmd.Clear();
                    nCmd.AppendLine("SELECT");
                    nCmd.AppendLine("     p.prod_id");
                    nCmd.AppendLine("    ,p.prod_id_org");
                    nCmd.AppendLine("    ,p.prod_descr");
                    nCmd.AppendLine("    ,p.prod_abrev");
                    nCmd.AppendLine("    ,p.prod_descr_com");
                    nCmd.AppendLine("    ,p.prod_cod_barra");
                    nCmd.AppendLine("    ,p.prod_ncm");
                    nCmd.AppendLine("    ,p.prod_und_vda");
                    nCmd.AppendLine("    ,p.prod_saldo");
                    nCmd.AppendLine("    ,p.prod_fator_cx");
                    nCmd.AppendLine("    ,p.prod_peso_liq");
                    nCmd.AppendLine("    ,p.prod_peso_brt");
                    nCmd.AppendLine("    ,p.prod_compr");
                    nCmd.AppendLine("    ,p.prod_altura");
                    nCmd.AppendLine("    ,p.prod_largura");
                    nCmd.AppendLine("    ,p.prod_volume");
                    nCmd.AppendLine("    ,p.prod_dimensoes");
                    nCmd.AppendLine("    ,p.flag_cor");
                    // A constant column keeps both queries returning the same shape, with price
                    // 0.00.
                    nCmd.AppendLine("    ,0.00 as prod_preco_tprc");
                    nCmd.AppendLine("FROM");
                    nCmd.AppendLine("      Produto p");
                    nCmd.AppendLine("WHERE");
                    nCmd.AppendLine($"    prod_emp_id = {App.EMP.emp_id}");
                    if (_lin_fil > 0)
                        nCmd.AppendLine($"And prod_lin_id     = {_lin_fil}");
                    if (!Funcoes.Vazio(nome.Trim()))
                    {
                        nCmd.AppendLine("And prod_descr like ?");
                        nArgs.Add($"%{nome}%");
                    }
                    #endregion
                }

                // `Query` maps result columns to `Produto` properties by name. Properties not
                // selected keep their defaults.
                List<Produto> nList = conexao.Query<Produto>(nCmd.ToString(), nArgs.ToArray());
                nList = nList.ToList();
                lstPROD.ItemsSource = nList;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }

    /// <summary>
    /// Downloads all products, replaces the local `Produto` table, then refreshes stock. Errors
    /// show a warning, and the list is re-queried in every case.
    /// </summary>
    public async Task Sincronizar()
    {
        try
        {
            using (var conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                Funcoes.ShowPopup("Sincronizar Produtos", "Aguarde...", true, true);

                // A null result from deserialization is turned into an exception, so the table is
                // dropped only after a product list has arrived.
                List<Produto> _Produto = JsonConvert.DeserializeObject<List<Produto>>(await _db.Get_Data("produto", ""));
                if (_Produto == null)
                {
                    throw new Exception("Lista de produtos não recebida.");
                }
                // Drop and create discard all local products, including balances from earlier
                // syncs. `InsertAll` with `true` runs the inserts in one transaction.
                conexao.DropTable<Produto>();
                conexao.CreateTable<Produto>();
                conexao.InsertAll(_Produto, true);

                List<ProdutoEstoque> _estProd = new List<ProdutoEstoque>();

                // One request entry per downloaded product, keyed by company and product id plus
                // the current branch (`App.FIL`), with a zero balance.
                foreach (var _prd in _Produto)
                {
                    _estProd.Add(new ProdutoEstoque
                    {
                        prod_emp_id = _prd.prod_emp_id,
                        prod_id = _prd.prod_id,
                        prod_id_org = _prd.prod_id_org,
                        prod_fil_id_org = App.FIL.fil_id_org,
                        prod_saldo = 0
                    });
                }

                // An empty return means success or no connection; any text means stock was not
                // refreshed, and only a fixed warning is shown.
                if (!Funcoes.Vazio(await GET_ESTOQUE_PROD(_estProd)))
                {
                    Funcoes.HidePopup();
                    Funcoes.Aviso("*** ESTOQUE NÃO ATUALIZADO ***");
                }
                else
                {
                    Funcoes.HidePopup();
                }
            }
        }
        catch (Exception ex)
        {
            // Reached also for the null-list exception, so the user sees that message appended.
            Funcoes.HidePopup();
            Funcoes.Aviso("Erro na Carga de Produtos. Verifique Conexão !!! " + ex.Message);
        }

        // Runs after success and failure alike, so the list always reflects the table's current
        // contents.
        CONSULTAR();
    }

    /// <summary>
    /// Fetches current stock and writes it into local products, with an auth mode read from
    /// PMOB/REGRA_AUTH_ESTOQUE ("1" none, "2" basic, "3" bearer). Returns an empty string on
    /// success or when offline, and a user-facing message otherwise; exceptions are logged and
    /// yield their message.
    /// </summary>
    private async Task<String> GET_ESTOQUE_PROD_TOTVS(List<ProdutoEstoque> _prod_estq)
    {
        // On the exception path, the `catch` sets `_ret` to the message and the popup is hidden
        // again before returning.
        String _ret = "";
        try
        {
            if (Funcoes.IsConnected())
            {
                string sIP = "";
                string sTK = "";
                string sUS = "";
                string sPW = "";
                string sAU = "";
                string sURL = "";

                Totvs.Totvs_Token _tk;

                using (var conexao = new SQLiteConnection(App.DatabaseLocation, true))
                {
                    // `FirstOrDefault().sys_valor` has no null check, so any missing parameter row
                    // throws and the method returns that exception's message.
                    sIP = Funcoes.Get_Str(conexao.Table<Parametro>().Where(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "API" && p.sys_campo == "TOTVS_IP").FirstOrDefault().sys_valor);
                    sTK = Funcoes.Get_Str(conexao.Table<Parametro>().Where(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "API" && p.sys_campo == "TOTVS_TK").FirstOrDefault().sys_valor);
                    sUS = Funcoes.Get_Str(conexao.Table<Parametro>().Where(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "API" && p.sys_campo == "TOTVS_USER").FirstOrDefault().sys_valor);
                    sPW = Funcoes.Get_Str(conexao.Table<Parametro>().Where(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "API" && p.sys_campo == "TOTVS_PASS").FirstOrDefault().sys_valor);
                    sAU = Funcoes.Get_Str(conexao.Table<Parametro>().Where(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_AUTH_ESTOQUE").FirstOrDefault().sys_valor);
                    sURL = Funcoes.Get_Str(conexao.Table<Parametro>().Where(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "URL_ESTOQUE").FirstOrDefault().sys_valor);
                    conexao.Close();
                }
                _tk = new Totvs.Totvs_Token();

                // Any other `sAU` leaves `token_type` at its default.
                if (sAU == "1") { _tk.token_type = ""; }
                if (sAU == "2") { _tk.token_type = "basic"; }
                if (sAU == "3") { _tk.token_type = "bearer"; }

                _tk.access_token = "";

                //v --- AUTENTICAÇÃO API (TOTVS)
                Funcoes.Aviso("Aguarde. Autenticando Servidor ...");
                // Only mode "3" calls the authentication service. A blank `access_token` sets the
                // failure message, but the request below is still sent. An empty reply then
                // replaces that message with the stock-API one.
                if (sAU == "3")
                {
                    Funcoes.ShowPopup("Sincronizar Estoque", "Aguarde...", true, true);
                    if (Funcoes.Vazio((await _db.Totvs_Auth(sIP, sTK, sUS, sPW)).access_token))
                        _ret = "USUÁRIO TOTVS NÃO AUTENTICADO OU SERVIÇO OFF-LINE";
                }

                //v --- ENVIA O PEDIDO
                Funcoes.HidePopup();
                Funcoes.Aviso("Aguarde. Enviando Solicitação ...");
                // Same request and write-back as `GET_ESTOQUE_PROD`.
                ProdutoEstoqueRet _retprest = await _db.Enviar_ProdutoEstoque(_prod_estq);

                if (_retprest.produtoestoque.Count == 0)
                {
                    _ret = "API DE ESTOQUE NÃO VERIFICADA\nVERIFIQUE SUA INTERNET OU ENTRE EM CONTATO COM O DEPTO DE TI !";
                }
                foreach (var _item in _retprest.produtoestoque)
                {
                    using (var conexao = new SQLiteConnection(App.DatabaseLocation, true))
                    {
                        Produto _prod = conexao.Table<Produto>().Where(p => p.prod_emp_id == _item.prod_emp_id && p.prod_id == _item.prod_id).FirstOrDefault();
                        if (_prod != null)
                        {
                            _prod.prod_saldo = _item.prod_saldo;
                            DB.Update(ref _prod);
                        }
                    }
                }
                Funcoes.HidePopup();
            }
        }
        catch (Exception ex)
        {
            Debug.WriteLine("Erro insert ... " + ex.Message);
            _ret = ex.Message;
        }
        Funcoes.HidePopup();
        return _ret;
    }

    /// <summary>
    /// Sends the product keys to the stock service and writes each returned balance into the
    /// matching local product. Returns "" on success or when not connected, otherwise a message for
    /// the user.
    /// </summary>
    private async Task<String> GET_ESTOQUE_PROD(List<ProdutoEstoque> _prod_estq)
    {
        String _ret = "";
        try
        {
            if (Funcoes.IsConnected())
            {
                //ENVIA O PEDIDO
                Funcoes.ShowPopup("Aguarde. Enviando Solicitação ...", "" , true, true);
                // A null reply or a null `produtoestoque` list throws a null-reference exception
                // here, which the `catch` turns into the returned message.
                ProdutoEstoqueRet _retprest = await _db.Enviar_ProdutoEstoque(_prod_estq);

                // An empty reply is treated as a failure of the stock service.
                if (_retprest.produtoestoque.Count == 0)
                {
                    _ret = "API DE ESTOQUE NÃO VERIFICADA\nVERIFIQUE SUA INTERNET OU ENTRE EM CONTATO COM O DEPTO DE TI !";
                }
                // Each item opens its own connection. Items whose company and product id match no
                // local row are skipped without error.
                foreach (var _item in _retprest.produtoestoque)
                {
                    using (var conexao = new SQLiteConnection(App.DatabaseLocation, true))
                    {
                        // The match uses company and product id, the same key sent in the request
                        // entries.
                        Produto _prod = conexao.Table<Produto>().Where(p => p.prod_emp_id == _item.prod_emp_id && p.prod_id == _item.prod_id).FirstOrDefault();
                        if (_prod != null)
                        {
                            _prod.prod_saldo = _item.prod_saldo;
                            DB.Update(ref _prod);
                        }
                    }
                }
                Funcoes.HidePopup();
            }
        }
        catch (Exception ex)
        {
            // The popup is not hidden on this path. `Sincronizar` hides it when it handles the
            // returned message.
            Debug.WriteLine("Erro insert ... " + ex.Message);
            _ret = ex.Message;
        }
        return _ret;
    }
}
