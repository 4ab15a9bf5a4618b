/*
 * Displays the detail of one invoice identified by a MovVda row: a header with client, invoice
 * number, issue date and totals, four action buttons, and a list of the invoice's item rows. The
 * constructor builds the whole layout in code and then calls CONSULTAR, which reads the local
 * SQLite table, keeps the rows with the same company, client and invoice number as the passed row,
 * binds them to the list and recomputes the totals. Each button repeats that filter to get a row,
 * builds a portal address from App.USR, App.EMP and that row's fields, and then opens it
 * externally, shows it in a WebBrowser page, downloads it to a file for email, or opens a tracking
 * page.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using CommunityToolkit.Maui.Views;
using SQLite;
using static Microsoft.Maui.Controls.Button;

namespace ZenroRix
{
    /// <summary>
    /// Page built entirely in code. The MovVda passed in only identifies the invoice; the item rows
    /// shown are reloaded from the database.
    /// </summary>
    public class DetMovVda : ContentPage
    {
        DataService _db;
        Label lbCLI;
        Label lbNF;
        Label lbEMISSAO;
        Label lbVLR;
        Label lbVOL;
        Button btDanfe;
        Button btXML;
        Button btEMAIL_XML;
        Button btPEDF;
        ListView lstMVDA;
        /// <summary>
        /// Row passed to the constructor. Its mvda_cli_id and mvda_nf, together with
        /// App.EMP.emp_id, form the key that every query here filters on.
        /// </summary>
        MovVda _TotalMvda;
        /// <summary>
        /// Running totals over the loaded rows. Both are zero when the header labels are first
        /// created, and Get_MVDA fills them.
        /// </summary>
        double nTT_QTDE;
        double nTT_VLR;
        public DetMovVda(MovVda _link)
        {
            _db = new DataService();
            _TotalMvda = _link;

            // The title uses the passed row's invoice number directly, before anything is read
            // from the database.
            this.Title = $"Detalhes NF {_link.mvda_nf}";
            try
            {
                //Label principais
                lbCLI = new Label { Text = _link.mvda_cli_fantasia, Margin = new Thickness(5, 10), FontAttributes = FontAttributes.Bold };
                lbNF = new Label { Text = _link.mvda_nf.ToString(), Margin = new Thickness(10, 0), FontAttributes = FontAttributes.Bold };
                lbEMISSAO = new Label { Text = _link.mvda_dta_emis, Margin = new Thickness(10, 0), FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.End };
                // nTT_QTDE and nTT_VLR are still zero here, so these labels start as "0.000" and
                // "R$ 0.00" (separators follow the current culture) until Get_MVDA overwrites
                // them.
                lbVOL = new Label { Text = nTT_QTDE.ToString("##0.000"), Margin = new Thickness(10, 0), FontAttributes = FontAttributes.Bold };
                lbVLR = new Label { Text = "R$ " + nTT_VLR.ToString("###,###,###,##0.00"), Margin = new Thickness(10, 0), FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.End };
                //Botões
                lstMVDA = new ListView { HasUnevenRows = true, SeparatorVisibility = SeparatorVisibility.Default };
                btDanfe = new Button { Text = "DANFE", ImageSource = "report.png" };
                // Opens the invoice document outside the app through Launcher, not inside a page
                // of its own.
                btDanfe.Clicked += async (object? sender, EventArgs e) =>
                {
                    var _conn = new SQLiteConnection(App.DatabaseLocation);
                    List<MovVda> list = _conn.Table<MovVda>().ToList();
                    // The whole table is loaded and filtered in memory. Only the first match is
                    // used for the access key, series and number.
                    list = list.Where(x => x.mvda_prod_emp_id == App.EMP.emp_id && x.mvda_cli_id == _TotalMvda.mvda_cli_id && x.mvda_nf == _TotalMvda.mvda_nf)
                        .ToList();
                    _conn.Close();
                    var mvda = list.FirstOrDefault();
                    var key = mvda.mvda_chave_nfe;
                    var serie = mvda.mvda_serie_nf;
                    var nota = Funcoes.Get_Str(mvda.mvda_nf);
                    // The company id is padded to two digits, so 7 becomes "07". This address
                    // differs from the XML button's only in the tipo value.
                    string url = $"https://erp.portal.example/gestor/portal/{App.USR.usr_tenant_id}/danfe.aspx?db={App.USR.usr_tenant_id}&emp={App.EMP.emp_id.ToString("00")}&tk={App.USR.usr_senha}&chave={key}&serie={serie}&nota={nota}&tipo=link";
                    await Launcher.OpenAsync(url);
                };

                btXML = new Button { Text = "XML", ImageSource = "tracking.png" };
                btXML.Clicked += async (object? sender, EventArgs e) =>
                {
                    var _conn = new SQLiteConnection(App.DatabaseLocation);
                    List<MovVda> list = _conn.Table<MovVda>().ToList();
                    list = list.Where(x => x.mvda_prod_emp_id == App.EMP.emp_id && x.mvda_cli_id == _TotalMvda.mvda_cli_id && x.mvda_nf == _TotalMvda.mvda_nf)
                        .ToList();
                    _conn.Close();
                    var mvda = list.FirstOrDefault();
                    var key = mvda.mvda_chave_nfe;
                    var serie = mvda.mvda_serie_nf;
                    var nota = Funcoes.Get_Str(mvda.mvda_nf);
                    string url = $"https://erp.portal.example/gestor/portal/{App.USR.usr_tenant_id}/danfe.aspx?db={App.USR.usr_tenant_id}&emp={App.EMP.emp_id.ToString("00")}&tk={App.USR.usr_senha}&chave={key}&serie={serie}&nota={nota}&tipo=xml";
                    // Uses the same address as the DANFE button except tipo=xml, and shows it
                    // inside the app by pushing a WebBrowser page onto this page's navigation
                    // stack.
                    await this.Navigation.PushAsync(new WebBrowser($"XML DA NFE {nota}", url, "L"));
                };

                // Visible only when App.CLI has an id above zero, because the email goes to
                // App.CLI.cli_email and not to an address taken from the invoice row.
                btEMAIL_XML = new Button { Text = "Email XML", ImageSource = "send.png", IsVisible = (App.CLI.cli_id > 0) };
                btEMAIL_XML.Clicked += async (object? sender, EventArgs e) =>
                {
                    try
                    {
                        var _conn = new SQLiteConnection(App.DatabaseLocation);
                        List<MovVda> list = _conn.Table<MovVda>().ToList();
                        list = list.Where(x => x.mvda_prod_emp_id == App.EMP.emp_id && x.mvda_cli_id == _TotalMvda.mvda_cli_id && x.mvda_nf == _TotalMvda.mvda_nf)
                            .ToList();
                        _conn.Close();
                        var mvda = list.FirstOrDefault();
                        var key = mvda.mvda_chave_nfe;
                        var serie = mvda.mvda_serie_nf;
                        var nota = Funcoes.Get_Str(mvda.mvda_nf);
                        string url = $"https://portal.example/gestor/portal/{App.USR.usr_tenant_id}/danfe.aspx?db={App.USR.usr_tenant_id}&emp={App.EMP.emp_id.ToString("00")}&tk={App.USR.usr_senha}&chave={key}&serie={serie}&nota={nota}&tipo=xml";
                        using (var webClient = new System.Net.WebClient())
                        {
                            // DownloadString is synchronous, so it blocks the calling thread until
                            // the response arrives; nothing is awaited before it in this handler.
                            string xml = webClient.DownloadString(url);

                            string __path = "";
                            // On Android the file goes to the MyDocuments special folder. Other
                            // platforms reuse the folder that holds the database file.
                            if (DeviceInfo.Platform == DevicePlatform.Android)
                            {
                                __path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                            }
                            else
                            {
                                // Removes the database file name from the path, so
                                // ".../data/zenrorix.db3" becomes ".../data/".
                                __path = App.DatabaseLocation.Replace("zenrorix.db3", "");
                            }

                            // The file name is the invoice access key plus ".xml", so sending the
                            // same invoice again overwrites the earlier file.
                            string filePath = Path.Combine(__path, mvda.mvda_chave_nfe + ".xml");
                            File.WriteAllText(filePath, xml);
                            var _destinatario = App.CLI.cli_email;
                            var _subject = "XML NFe " + mvda.mvda_chave_nfe;
                            // The body quotes mvda_origem and the issue date of the first matching
                            // row.
                            var _mensagem = $"Segue anexo sua NFe referente NF {mvda.mvda_origem} de {mvda.mvda_dta_emis}.";
                            // SendEmail's result is passed straight to Funcoes.Mensagem as the
                            // text shown to the user.
                            await Funcoes.Mensagem(await EmailService.SendEmail(_destinatario, _subject, _mensagem, filePath), "ATENÇÃO");
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in the lookup, download, file write or send ends here and is
                        // shown with the exception message, so the handler itself does not throw.
                        await Funcoes.Mensagem("EMAIL NÃO ENVIADO " + ex.Message, "ATENÇÃO");
                    }
                };

                // The row's mvda_pedf_id selects the order whose tracking page is opened.
                btPEDF = new Button { Text = "RASTREAR", ImageSource = "tracking.png" };
                btPEDF.Clicked += async (object? sender, EventArgs e) =>
                {
                    var _conn = new SQLiteConnection(App.DatabaseLocation);
                    List<MovVda> list = _conn.Table<MovVda>().ToList();
                    list = list.Where(x => x.mvda_prod_emp_id == App.EMP.emp_id && x.mvda_cli_id == _TotalMvda.mvda_cli_id && x.mvda_nf == _TotalMvda.mvda_nf)
                        .ToList();
                    _conn.Close();
                    var mvda = list.FirstOrDefault();
                    // Random.Next excludes its upper bound, so this is a six-digit number from
                    // 100000 to 999998, which gives each tap a different rand value in the URL.
                    var _rand = new Random().Next(100000, 999999).ToString();
                    // The tenant id appears both in the host name and as the db parameter.
                    string url = $"https://{App.USR.usr_tenant_id}.portal.example/gestor/orc_vda_rastreio.aspx?db={App.USR.usr_tenant_id}&tk={App.USR.usr_senha}&id={mvda.mvda_pedf_id}&emp={App.EMP.emp_id.ToString("00")}&rand={_rand}";
                    await this.Navigation.PushAsync(new WebBrowser($"Pedido {mvda.mvda_pedf_id}", url, "L"));
                };

                // One row with four equal columns, holding one button per column.
                Grid grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition(),
                        
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(),
                        new ColumnDefinition(),
                        new ColumnDefinition(),
                        new ColumnDefinition()
                    }
                };

                grid.Add(btDanfe, 0, 0);
                grid.Add(btXML, 1, 0);
                grid.Add(btEMAIL_XML, 2, 0);
                grid.Add(btPEDF, 3, 0);

                // Two columns by four rows: a caption row and a value row for number and issue
                // date, then the same pair for quantity and value, with the right column aligned
                // to the end.
                Grid grid2 = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition(),
                        new RowDefinition(),
                        new RowDefinition(),
                        new RowDefinition(),
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(),
                        new ColumnDefinition()
                    },
                }; ;

                grid2.Add(new Label { Text = "NF", Margin = new Thickness(10, 0) }, 0, 0); grid2.Add(new Label { Text = "Emissão", Margin = new Thickness(10, 0), HorizontalOptions = LayoutOptions.Fill, HorizontalTextAlignment = TextAlignment.End }, 1, 0);
                grid2.Add(lbNF, 0, 1); grid2.Add(lbEMISSAO, 1, 1);

                grid2.Add(new Label { Text = "Qtde", Margin = new Thickness(10, 0) }, 0, 2); grid2.Add(new Label { Text = "Valor", Margin = new Thickness(10, 0), HorizontalOptions = LayoutOptions.Fill, HorizontalTextAlignment = TextAlignment.End }, 1, 2);
                grid2.Add(lbVOL, 0, 3); grid2.Add(lbVLR, 1, 3);

                // Builds a new cell for each item. Bindings are by MovVda property name, so a name
                // that does not match a property shows no value.
                lstMVDA.ItemTemplate = new DataTemplate(() =>
                {
                    //Labels
                    var idLabel = new Label { FontAttributes = FontAttributes.Bold };
                    idLabel.SetBinding(Label.TextProperty, "mvda_prod_descr");

                    var lblQTDE = new Label { Margin = new Thickness(0, 5, 0, 5), HorizontalOptions = LayoutOptions.Start };
                    // Example: an mvda_qtde of 2.5 renders as "Qtde 2.500".
                    lblQTDE.SetBinding(Label.TextProperty, "mvda_qtde", stringFormat: "Qtde {0:#0.000}");

                    var lblVUNIT = new Label { Margin = new Thickness(0, 5, 0, 5), HorizontalOptions = LayoutOptions.End };
                    lblVUNIT.SetBinding(Label.TextProperty, "mvda_vlr_unit", stringFormat: "Preço R$ {0:###,###,###.00}");

                    var lblPDESC = new Label { Margin = new Thickness(0, 5, 0, 5), HorizontalOptions = LayoutOptions.Start };
                    lblPDESC.SetBinding(Label.TextProperty, "mvda_pc_desc", stringFormat: "% Desc {0:#0.00}");

                    var lblVTOT = new Label { Margin = new Thickness(0, 5, 0, 5), HorizontalOptions = LayoutOptions.End };
                    // The per-row total comes from mvda_vlr_item, while the header total sums
                    // mvda_vlr_liq.
                    lblVTOT.SetBinding(Label.TextProperty, "mvda_vlr_item", stringFormat: "Total R$ {0:###,###,###.00}");

                    Grid fisrtGrid = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition(),
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition(),
                        }
                    };

                    fisrtGrid.Add(idLabel, 0, 0);

                    Grid secondGrid = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition(),
                            new RowDefinition(),
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition(),
                            new ColumnDefinition()
                        }
                    };

                    secondGrid.Add(lblQTDE, 0, 0); secondGrid.Add(lblVUNIT, 1, 0);
                    secondGrid.Add(lblPDESC, 0, 1); secondGrid.Add(lblVTOT, 1, 1);

                    //Desing
                    var stackLayout = new StackLayout();

                    stackLayout.Add(fisrtGrid);
                    stackLayout.Add(secondGrid);

                    var border = new Border { Content = stackLayout };

                    var cell = new ViewCell { View = border };
                    return cell;
                });

                //Layout
                ScrollView scrollView = new ScrollView();
                // The page content is a ScrollView holding a vertical stack, so the ListView
                // scrolls inside the same container as the header.
                this.Content = scrollView;
                VerticalStackLayout vsl = new VerticalStackLayout { Padding = new Thickness(10), Margin = new Thickness(5), Spacing = 10 };
                vsl.Children.Add(grid);
                vsl.Children.Add(lbCLI);
                vsl.Children.Add(grid2);
                vsl.Children.Add(new BoxView() { HeightRequest = 2 });
                vsl.Children.Add(lstMVDA);

                scrollView.Content = vsl;

                // Not awaited. Get_MVDA has no await before its catch, so on success the query,
                // binding and totals finish before the constructor returns.
                CONSULTAR();
            }
            catch (Exception ex)
            {
                // Any error while building the layout is shown as a notice instead of leaving the
                // constructor.
                Funcoes.Aviso(ex.Message);
            }
        }

        /// <summary>
        /// Wraps Get_MVDA and discards any exception it lets escape, since the constructor does not
        /// await this call.
        /// </summary>
        public async Task CONSULTAR()
        {
            try
            {
                await Get_MVDA();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reloads the invoice's item rows, sorts them by product description, binds them to the
        /// list and recomputes the header totals.
        /// </summary>
        public async Task Get_MVDA()
        {
            try
            {
                var _conn = new SQLiteConnection(App.DatabaseLocation);
                var dados = _conn.Table<MovVda>().ToList();
                // Uses the same three-field filter as the buttons: the current company, the passed
                // row's client and its invoice number.
                dados = dados
                    .Where(x => x.mvda_prod_emp_id == App.EMP.emp_id && x.mvda_cli_id == _TotalMvda.mvda_cli_id && x.mvda_nf == _TotalMvda.mvda_nf)
                    .OrderBy(o => o.mvda_prod_descr)
                    .ToList();
                _conn.Close();
                lstMVDA.ItemsSource = dados;
                // Example: rows with quantities 1.5 and 2 and net values 10 and 5.25 give "3.500"
                // and "R$ 15.25" (separators follow the current culture).
                nTT_QTDE = dados.Sum(x => x.mvda_qtde);
                nTT_VLR = dados.Sum(x => x.mvda_vlr_liq);
                lbVOL.Text = nTT_QTDE.ToString("##0.000");
                lbVLR.Text = "R$ " + nTT_VLR.ToString("###,###,###,##0.00");
            }
            catch (Exception e)
            {
                // A query or binding error is reported in a message dialog instead of reaching
                // CONSULTAR.
                await Funcoes.Mensagem("ATENÇÃO", e.Message);
            }
        }
    }
}
