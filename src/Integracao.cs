/*
 * Builds a synchronization page that copies reference and sales data from a remote service into
 * the app's local SQLite database, and pushes locally captured records back. Pressing Receber runs
 * PROCESSAR_CARGA. It asks for confirmation when unsent orders exist, then calls the Get_ methods
 * one after another. Each Get_ fetches JSON through the shared Services.DataService, drops and
 * recreates one local table, bulk-inserts the rows and appends a result row to the observable list
 * shown in the ListView. INTEGRAR re-runs a single Get_ or Send_ method for the selected list row,
 * chosen by that row's EndPoint text. The Send_ methods read pending local rows, upload them, mark
 * the accepted ones and record the outcome on the matching upload entry.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace ZenroRix;

/// <summary>
/// Page holding the sync UI and every download and upload routine. Each routine opens its own
/// SQLiteConnection to App.DatabaseLocation instead of sharing one, so any of them can run alone
/// when INTEGRAR re-runs a single entity.
/// </summary>
public class Integracao : ContentPage
{
    #region Propriedades/Controles
    Aplicacao.Funcoes fx;
    /// <summary>
    /// Advanced in fixed steps by PROCESSAR_CARGA. Its margin, color and visibility are set only
    /// when a full load starts.
    /// </summary>
    ProgressBar pbPROG;
    /// <summary>
    /// Receives App.TenantId in the constructor.
    /// </summary>
    Label lbEMP;
    /// <summary>
    /// Starts a full download. It is enabled or disabled once, from the connectivity check in the
    /// constructor.
    /// </summary>
    Button btDOWNLOAD;
    /// <summary>
    /// Shows the per-entity results. Its SelectedItem drives INTEGRAR, and its ItemsSource is
    /// attached to _lstINT only when a full load begins.
    /// </summary>
    ListView lstINT;
    /// <summary>
    /// Download result rows. Each Get_ call appends one, with the inserted count on success or 0
    /// with an "Erro" label on failure. Because the collection is observable, each Add appears in
    /// the bound list at once.
    /// </summary>
    ObservableCollection<ListDownload> _lstINT;
    /// <summary>
    /// Upload status entries looked up by EndPoint inside the Send_ methods, which compare their
    /// sent counts with an entry's Registros and set its lSend.
    /// </summary>
    ObservableCollection<ListUpload> _lstSEND;
    /// <summary>
    /// Selects INTEGRAR's branch and how it casts the selected row: 1 treats it as ListDownload,
    /// any other value as ListUpload. Both assignments in this class set 1.
    /// </summary>
    int _acao; //1-Receber      2-Enviar
    /// <summary>
    /// Shows the connectivity state found once at construction, in green or red text.
    /// </summary>
    Label lbConnected;
    /// <summary>
    /// Remote service wrapper shared by every Get_ and Send_ method and by the backup handler.
    /// </summary>
    Services.DataService _db;
    #endregion

    /// <summary>
    /// Builds the whole page in code: a toolbar backup item, the full-width download button, the
    /// results list and a scrolling layout. Connectivity is read only here, so the button's enabled
    /// state is not refreshed if the network changes while the page stays open.
    /// </summary>
    public Integracao()
    {
        fx = new();
        pbPROG = new ProgressBar();
        lbEMP = new Label { Margin = new Thickness(10, 5, 10, 5), FontAttributes = FontAttributes.Bold };

        btDOWNLOAD = new Button
        {
            Text = "Receber",
            HeightRequest = 80,
            FontSize = 16,
            ImageSource = "download.png",
            Margin = new Thickness(5)
        };

        _lstINT = new ObservableCollection<ListDownload>();
        _lstSEND = new ObservableCollection<ListUpload>();
        // Starts in download mode, so INTEGRAR casts selected rows as ListDownload.
        _acao = 1;
        lbConnected = new Label { Text = "" };
        lbConnected.HorizontalOptions = LayoutOptions.Center;
        // The same DataService instance serves every download, upload and backup call made from
        // this page.
        _db = new();

        Title = "Sincronização de Dados";

        #region Initialize_Cargas

        // The whole layout is built inside this try, and its catch is empty, so an exception here
        // does not leave the constructor.
        try
        {
            lbEMP.Text = App.TenantId;
            // Toolbar entry that runs BtBACKUP_Clicked, which uploads the local database file
            // after confirmation.
            ToolbarItem BtBACKUP = new ToolbarItem()
            {
                Text = "BACKUP",
                IconImageSource = "config.png",
            };
            BtBACKUP.Clicked += BtBACKUP_Clicked;
            ToolbarItems.Add(BtBACKUP);

            // One row and one star-sized column, so the download button stretches across the full
            // width.
            Grid navBar = new Grid();
            navBar.RowDefinitions.Add(new RowDefinition());
            navBar.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            navBar.Add(btDOWNLOAD, 0, 0);

            // When offline, the button stays disabled. PROCESSAR_CARGA itself does not check
            // connectivity before its network calls.
            if (Aplicacao.Funcoes.IsConnected())
            {
                lbConnected.Text = "I N T E R N ET  H A B I L I T A D A";
                lbConnected.TextColor = Color.Parse("Green");
                btDOWNLOAD.IsEnabled = true;
            }
            else
            {
                lbConnected.Text = "Off Line. Verifique Internet...";
                lbConnected.TextColor = Color.Parse("Red");
                btDOWNLOAD.IsEnabled = false;
            }
            // The lambda awaits the full load. PROCESSAR_CARGA catches its own exceptions and
            // resets its state before returning.
            btDOWNLOAD.Clicked += async (s, e) =>
            {
                await PROCESSAR_CARGA();
            };

            #region Lista_INTEGRACAO
            lstINT = new ListView();
            // Each row is built in code: a colored dot, the entity name and the record count. They
            // are bound by property name to flag_cor, Entidade and Registros, and a binding to a
            // missing property shows an empty value without throwing.
            lstINT.ItemTemplate = new DataTemplate(() =>
            {
                var stackLayout = new VerticalStackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(2, 2)
                };

                // A 16x16 square whose corner radius exceeds half its side, so it renders as a
                // round dot colored by flag_cor.
                var boxView = new BoxView
                {
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 16,
                    HeightRequest = 16,
                    CornerRadius = 32,
                    Margin = new Thickness(2)
                };
                boxView.SetBinding(BoxView.BackgroundColorProperty, "flag_cor");

                Label lbEnt = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Start
                };
                lbEnt.SetBinding(Label.TextProperty, "Entidade");

                Label lbReg = new Label { HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End };
                // The format {0:#0} prints at least one digit and no group separators. A count of
                // 0 shows as 0, and 1234 shows as 1234.
                lbReg.SetBinding(Label.TextProperty, "Registros", stringFormat: "{0:#0}");

                // The first column is fixed at 32 for the dot. The other two split the rest
                // equally: the name on the left and the right-aligned count.
                Grid gridTOT = new Grid();
                gridTOT.RowDefinitions.Add(new RowDefinition());
                gridTOT.ColumnDefinitions.Add(new ColumnDefinition() { Width = 32 });
                gridTOT.ColumnDefinitions.Add(new ColumnDefinition());
                gridTOT.ColumnDefinitions.Add(new ColumnDefinition());

                gridTOT.Add(boxView, 0, 0);
                gridTOT.Add(lbEnt, 1, 0);
                gridTOT.Add(lbReg, 2, 0);

                var sl = new VerticalStackLayout();
                sl.Children.Add(gridTOT);
                stackLayout.Add(sl);

                return new ViewCell { View = stackLayout };
            });
            #endregion

            // The ScrollView becomes the page content, and the stack inside it holds, in order,
            // the progress bar, the connectivity label, the button bar and the results list.
            ScrollView scrollView = new ScrollView();
            Content = scrollView;
            VerticalStackLayout content = new VerticalStackLayout
            {
                Padding = new Microsoft.Maui.Thickness(5),
                VerticalOptions = LayoutOptions.Fill,
                Children =
                {
                    pbPROG,
                    lbConnected,
                    navBar,
                    lstINT
                }
            };
            scrollView.Content = content;

        }
        catch (Exception ex) { }
        #endregion
    }

    /// <summary>
    /// Re-runs one entity for the row selected in lstINT, returning at once when nothing is
    /// selected. In download mode the matching Get_ reloads that table and appends a fresh result
    /// row, then the old row is removed, so the refreshed entry ends up last. In any other mode the
    /// matching Send_ runs and the row stays.
    /// </summary>
    private async Task INTEGRAR()
    {
        try
        {
            if (lstINT.SelectedItem == null) { return; }
            if (_acao == 1) //Recebendo
            {
                // The as cast gives null when the selected object is not a ListDownload. Reading
                // EndPoint on null then throws, and the catch shows the connection message.
                ListDownload _ent = lstINT.SelectedItem as ListDownload;

                // Every if is tested even after a match. All the literals differ, so at most one
                // Get_ runs. The comparisons are exact and case-sensitive.
                if (_ent.EndPoint == "parametro") { await Get_Parametro(); };
                if (_ent.EndPoint == "appmenu") { await Get_AppMenu(); }
                if (_ent.EndPoint == "menuapp") { await Get_MenuApp(); }
                if (_ent.EndPoint == "tabgen") { await Get_TabGen(); }
                if (_ent.EndPoint == "formcfg") { await Get_FormCfg(); }
                if (_ent.EndPoint == "grpcli") { await Get_GrpCli(); }
                if (_ent.EndPoint == "operfat") { await Get_OperFat(); }
                if (_ent.EndPoint == "operfatf") { await Get_OperFatF(); }
                if (_ent.EndPoint == "operfatc") { await Get_OperFatC(); }
                if (_ent.EndPoint == "operfattp") { await Get_OperFatTP(); }
                if (_ent.EndPoint == "formapgto") { await Get_FormaPgto(); }
                if (_ent.EndPoint == "condvcto") { await Get_CondVcto(); }
                if (_ent.EndPoint == "condvctof") { await Get_CondVctoF(); }
                if (_ent.EndPoint == "rederegra") { await Get_RedeRegra(); }
                if (_ent.EndPoint == "filial") { await Get_Filial(); }
                if (_ent.EndPoint == "estrcom") { await Get_EstrCom(); }
                if (_ent.EndPoint == "rota") { await Get_Rota(); }
                if (_ent.EndPoint == "segmento") { await Get_Segmento(); }
                if (_ent.EndPoint == "ramoatv") { await Get_RamoAtv(); }
                if (_ent.EndPoint == "transp") { await Get_Transp(); }
                if (_ent.EndPoint == "cliente") { await Get_Cliente(); }
                if (_ent.EndPoint == "clientevis") { await Get_ClienteVis(); }
                if (_ent.EndPoint == "clientedesc") { await Get_ClienteDesc(); }
                if (_ent.EndPoint == "linprod") { await Get_LinProd(); }
                if (_ent.EndPoint == "produto") { await Get_Produto(); }
                if (_ent.EndPoint == "tabpreco") { await Get_TabPreco(); }
                if (_ent.EndPoint == "tabprecop") { await Get_TabPrecoP(); }
                if (_ent.EndPoint == "tabprecofx") { await Get_TabPrecoFX(); }
                if (_ent.EndPoint == "tabdesc") { await Get_TabDesc(); }
                if (_ent.EndPoint == "tabdescfx") { await Get_TabDescFX(); }
                if (_ent.EndPoint == "tabfrete") { await Get_TabFrete(); }
                if (_ent.EndPoint == "tabfreteloc") { await Get_TabFreteLoc(); }
                if (_ent.EndPoint == "tabfreteEmb") { await Get_TabFreteEmb(); }
                if (_ent.EndPoint == "tabcombo") { await Get_TabCombo(); }
                if (_ent.EndPoint == "tabcombop") { await Get_TabComboP(); }
                if (_ent.EndPoint == "tabcombos") { await Get_TabComboS(); }
                if (_ent.EndPoint == "tabprazo") { await Get_TabPrazo(); }
                if (_ent.EndPoint == "frota") { await Get_Frota(); }
                if (_ent.EndPoint == "pessoa") { await Get_Pessoa(); }
                if (_ent.EndPoint == "crec") { await Get_Crec(); }
                if (_ent.EndPoint == "movvda") { await Get_MovVda(); }
                if (_ent.EndPoint == "metavda") { await Get_MetaVda(); }
                if (_ent.EndPoint == "maoobra") { await Get_MaoObra(); }
                if (_ent.EndPoint == "grpbem") { await Get_GrpBem(); }
                if (_ent.EndPoint == "bem") { await Get_Bem(); }
                if (_ent.EndPoint == "equipamento") { await Get_Equipamento(); }

                // Removal comes after the awaited reload, so the new row is already in the list
                // when the old one goes. A row whose EndPoint matched none of the literals is
                // removed without any reload.
                _lstINT.Remove(_ent);
            }
            else
            {
                // Upload mode: the selected row is cast as ListUpload and its EndPoint picks one
                // Send_ method. The row stays in the list afterwards.
                ListUpload _ent = lstINT.SelectedItem as ListUpload;
                if (_ent.EndPoint == "pedido") { await Send_Pedido(); }
                if (_ent.EndPoint == "clienteoco") { await Send_ClienteOco(); }
                if (_ent.EndPoint == "cargapedido") { await Send_CargaPedido(); }
                if (_ent.EndPoint == "usuariojornada") { await Send_UsuarioJornada(); }
                if (_ent.EndPoint == "clienteatv") { await Send_ClienteAtividade(); }

            }
        }
        catch (Exception ex) { await Aplicacao.Funcoes.Mensagem("ERRO - VERIFIQUE CONEXÃO", "ATENÇÃO"); }
    }

    /// <summary>
    /// Full download run. It raises App.lSincronizando, shows the wait popup, confirms if unsent
    /// orders exist, binds the list, then calls each Get_ in a fixed order with progress steps
    /// between groups. It finishes by stamping the user's last-sync time and reporting. Each Get_
    /// catches its own errors, so a failing entity does not stop the rest. The outer catch covers
    /// the order check, progress animations and user-table rewrite.
    /// </summary>
    private async Task PROCESSAR_CARGA()
    {
        #region Monta Cargas

        #region Controles&Mensagens
        // App-wide flag raised for the duration of the run. The decline path, the success path and
        // the catch each set it back to false.
        App.lSincronizando = true;
        try
        {
            // Forces download mode, so rows selected after a full load are treated as ListDownload
            // by INTEGRAR.
            _acao = 1;
            Aplicacao.Funcoes.ShowPopup("Aguarde. Integrando Dados...", "");

            // A short-lived connection in a using block, disposed before the long download
            // sequence begins.
            using (var conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                List<Models.Pedido> _pedf = conexao.Table<Models.Pedido>().ToList();
                // Any order whose flag is not exactly "S" counts as unsent, null included. With
                // one or more such orders, the user must confirm before the load continues.
                _pedf = _pedf.Where(p => p.pedf_flg_send != "S").ToList();
                if (_pedf.Count() > 0)
                {
                    if (!await Aplicacao.Funcoes.Sn("INTEGRAÇÃO", "Existem Pedidos não enviados.\nConfirma a Sincronização de Dados?"))
                    {
                        // On decline the popup is hidden and the flag reset before returning, so
                        // no table is touched and the list stays as it was.
                        Aplicacao.Funcoes.HidePopup();
                        App.lSincronizando = false;
                        return;
                    }
                }
            }

            // Bound here rather than in the constructor, so the list is empty until the first
            // load. _lstINT is never cleared in this class, so rows from earlier runs remain and
            // new rows are appended after them.
            lstINT.ItemsSource = _lstINT;

            // The progress bar only gets its margin, purple color and visibility here, at the
            // start of a load.
            pbPROG.Margin = new Thickness(0, 20);
            pbPROG.ProgressColor = Colors.Purple;
            pbPROG.IsVisible = true;
            #endregion

            #region Get
            // ProgressTo animates from the current value to 0.1 over 500 ms, and awaiting it adds
            // that half second before the first download. Progress moves in fixed steps per group,
            // not by records loaded.
            await pbPROG.ProgressTo(.1, 500, Easing.Linear);

            // This order fixes the order of result rows. Loading Parametro first also fills the
            // table that Send_Pedido later reads for REGRA_SITUACAO.
            await Get_Parametro(); //PARAMETRO DATABASE
            await Get_AppMenu(); //MENUS APP
            await Get_MenuApp(); //MENUS
            await Get_TabGen(); //TABELAS GENÊRICAS
            await Get_FormCfg(); //TABELAS PERSONALIZADAS

            await pbPROG.ProgressTo(.2, 500, Easing.Linear);

            // Group of company- and user-filtered operation tables, mostly fetched with the
            // empresa and usuario arguments.
            await Get_GrpCli(); //GRUPOS CLIENTE
            await Get_OperFat(); //OPERACOES
            await Get_OperFatF(); //OPERACOES - FORMAS
            await Get_OperFatC(); //OPERACOES - CONDICOES VCTO
            await Get_OperFatTP(); //OPERACOES - TIPOS DE PRAZO

            await pbPROG.ProgressTo(.3, 500, Easing.Linear);

            await Get_FormaPgto(); //FORMAS DE PAGAMENTO
            await Get_CondVcto(); //CONDICOES DE VCTO
            await Get_CondVctoF(); //CONDICOES VCTO x FORMAS

            await pbPROG.ProgressTo(.4, 500, Easing.Linear);

            await Get_RedeRegra(); //REDE REGRA
            await Get_Filial(); //FILIAL
            await Get_EstrCom(); //ESTRUTURAS COMERCIAIS

            await pbPROG.ProgressTo(.5, 500, Easing.Linear);

            await Get_Rota(); //TABELA ROTAS
            await Get_Segmento(); //TABELA SEGMENTOS
            await Get_RamoAtv(); //TABELA RAMOS ATIVIDADES
            await Get_Transp(); //TABELA DE TRANSP
            // Clients are loaded before their visit and discount tables, so those rows appear
            // right after the client count in the list.
            await Get_Cliente(); //CLIENTES
            await Get_ClienteVis(); //CLIENTES VISITAS
            await Get_ClienteDesc(); //CLIENTES DESCONTOS
            // Its only caller in the class. INTEGRAR has no "clientedescgrp" branch, so selecting
            // its row there removes it without reloading.
            await Get_ClienteDescGrp();

            await pbPROG.ProgressTo(.6, 500, Easing.Linear);

            await Get_LinProd(); //TABELAS LINHAS DE PRODUTOS
            await Get_Produto(); //TABELA DE PRODUTOS

            await pbPROG.ProgressTo(.7, 500, Easing.Linear);

            // Get_TabPrecoFX is not in this sequence. INTEGRAR's "tabprecofx" branch is its only
            // caller in the class.
            await Get_TabPreco();//TABELA DE PRECOS
            await Get_TabPrecoP();//TABELA DE PRECOS ITENS
            await Get_TabDesc();//TABELA DE DESCONTOS 
            await Get_TabDescFX();//TABELA DE DESCONTOS FAIXAS
            await Get_TabFrete();//TABELA DE FRETES
            await Get_TabFreteLoc();//TABELA DE FRETES PORTO/SOTAQUE
            await Get_TabFreteEmb();//TABELA DE FRETES EMBALAGENS
            await Get_TabCombo(); //TABELAS DE COMBINACAO
            await Get_TabComboP(); //TABELAS DE COMBINACAO DE PRODUTOS
            await Get_TabComboS(); //TABELAS DE COMBINACAO DE PRODUTOS X SEGMENTO
            await Get_TabPrazo(); //PRAZOS - INCLUSÃO DE CONTROLES APENAS POR TABELA

            //frota
            await Get_Frota();
            await Get_Pessoa();

            await pbPROG.ProgressTo(.78, 500, Easing.Linear);

            await Get_Crec();

            // Progress reaches 1 here, before the last six downloads, so the bar shows full while
            // those still run.
            await pbPROG.ProgressTo(1, 500, Easing.Linear);

            await Get_MovVda();
            await Get_MetaVda();

            await Get_MaoObra();
            await Get_GrpBem();
            await Get_Bem();
            await Get_Equipamento();


            // Drops and recreates the Usuario table and inserts App.USR alone. After a successful
            // run the table holds just that record, with usr_ult_int set to the current local
            // time. App.USR itself is changed in place before the insert, so the in-memory user
            // carries the same timestamp.
            using (var conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                Models.Usuario _usr = App.USR;
                _usr.usr_ult_int = DateTime.Now;
                conexao.DropTable<Models.Usuario>();
                conexao.CreateTable<Models.Usuario>();
                conexao.Insert(_usr);
            }

            // The completion message is awaited before the popup is hidden and the sync flag
            // cleared.
            await Aplicacao.Funcoes.Mensagem("*** CARGA FINALIZADA ***", "INTEGRAÇÃO");
            Aplicacao.Funcoes.HidePopup();
            App.lSincronizando = false;
        }
        catch (Exception ex)
        {
            // Shows the exception text followed by a hint to recreate the app database from the
            // CONFIG icon on the start screen, then hides the popup and clears the flag as the
            // success path does.
            await Aplicacao.Funcoes.Mensagem(ex.Message + "\nVERIFIQUE A RECRIAÇÃO DO BANCO DE DADOS DO APP\nTela inicial, icone CONFIG", "ERRO DE INTEGRAÇÃO.");
            Aplicacao.Funcoes.HidePopup();
            App.lSincronizando = false;
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// async void because it is an event handler, so nothing awaits it and its exceptions are
    /// handled by its own catch. After confirmation it reads the whole database file and sends it
    /// with the user's name. The server's message is shown whichever status comes back.
    /// </summary>
    private async void BtBACKUP_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (await Aplicacao.Funcoes.Sn("BACKUP DATABASE", "Confirma o Backup do Dispositivo?"))
            {
                byte[] _archiveContents;
                // ReadAllBytes loads the full file at once, so memory use grows with the size of
                // the database.
                _archiveContents = System.IO.File.ReadAllBytes(App.DatabaseLocation);
                Models.StatusService _supd = new();
                // The byte array and App.USR.usr_nome go to Send_Backup. The StatusService
                // returned replaces the empty one created just before.
                _supd = await _db.Send_Backup(App.USR.usr_nome, _archiveContents);

                // Status is compared as the text "true". Both branches show the same message
                // field, so the user sees the server's own wording either way.
                if (_supd.status == "true") { Aplicacao.Funcoes.Mensagem(_supd.message, "ATENÇÃO"); }
                else { Aplicacao.Funcoes.Mensagem(_supd.message, "ATENÇÃO"); };
            }
        }
        catch (Exception ex) { Aplicacao.Funcoes.Mensagem("ERRO - VERIFIQUE CONEXÃO", "ATENÇÃO"); }
    }

    //DOWNLOAD
    private async Task Get_Parametro()
    {
        #region Parametros Application
        // Pattern shared by every Get_ below. Open a connection, fetch and deserialize the JSON
        // list first, and only then drop and recreate the table. A network or JSON failure
        // therefore throws before DropTable and leaves the previous local rows in place. A failure
        // after the drop leaves the table empty, and the catch adds a 0-record "Erro" row.
        try
        {
            // SQLiteConnection(path, true) stores DateTime values as ticks. Every connection in
            // this class passes the same flag, so dates written and read here stay in one format.
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Parametro>>(await _db.Get_Data("parametro", ""));

            // Dropping and recreating, rather than deleting rows, also rebuilds the table from the
            // current model, so model changes take effect on the next load.
            conexao.DropTable<Models.Parametro>();
            conexao.CreateTable<Models.Parametro>();
            // InsertAll with true wraps all inserts in one transaction and returns the number
            // inserted. That number becomes the result row's Registros, e.g. 42 rows from the
            // service show as 42.
            int _insert = conexao.InsertAll(ret, true);
            // "parametro" is the key INTEGRAR matches to reload this table on its own.
            _lstINT.Add(new ListDownload() { EndPoint = "parametro", Entidade = "Parâmetros", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "parametro", Entidade = "Erro Parâmetros", Registros = 0 }); }
        #endregion
    }

    private async Task Get_AppMenu()
    {
        #region Menus das Apps
        // Menus for the app, fetched from "appmenu" with no filter arguments and replacing the
        // local AppMenu table.
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.AppMenu>>(await _db.Get_Data("appmenu", ""));

            conexao.DropTable<Models.AppMenu>();
            conexao.CreateTable<Models.AppMenu>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "appmenu", Entidade = "Menus App", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "appmenu", Entidade = "Erro Menus App", Registros = 0 }); }
        #endregion
    }

    private async Task Get_TabGen()
    {
        #region Tabelas Genêricas
        try
        {
            // Generic tables are fetched unfiltered, so every device receives the full set.
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.TabGen>>(await _db.Get_Data("tabgen", ""));

            conexao.DropTable<Models.TabGen>();
            conexao.CreateTable<Models.TabGen>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "tabgen", Entidade = "Tabelas Genêricas", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "parametro", Entidade = "Erro Tabelas Genêricas", Registros = 0 }); }
        #endregion
    }

    private async Task Get_FormCfg()
    {
        #region Tabelas Personalizadas
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Uses Get_Query, which sends SQL text in qry. It keeps only FORM_CFG rows whose
            // folder in FORM_FOLDER has the same table and description and is flagged active 'S'.
            // The &usuario= part starts a second form argument after the SQL, carrying the user
            // id.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.FormCfg>>(await _db.Get_Query("query", "formcfg", "qry=SELECT c.* FROM FORM_CFG c " +
                                            "Inner Join FORM_FOLDER f On FOLD_TABLE = FCFG_TABLE And FOLD_DESCR = FCFG_FOLDER And FOLD_FLG_ATIVO = 'S'&usuario=" + App.USR.usr_id.ToString()));

            conexao.DropTable<Models.FormCfg>();
            conexao.CreateTable<Models.FormCfg>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "formcfg", Entidade = "Tabelas Personalizadas", Registros = _insert });
            conexao.Close();

        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "formcfg", Entidade = "Tabelas Personalizadas", Registros = 0 }); }
        #endregion
    }

    private async Task Get_MenuApp()
    {
        #region Menus
        try
        {
            // Aplicacao.Funcoes.GetAmbiente is called before the query is built. Get_Cliente makes
            // the same call first.
            Aplicacao.Funcoes.GetAmbiente();
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Single quotes in usr_tipo_login are doubled so the value stays inside the SQL
            // literal: O'K becomes O''K. A null login type becomes an empty literal through ?. and
            // string concatenation, giving MN_TIPO = ''.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.MenuApp>>(await _db.Get_Query("query", "menuapp", "qry=SELECT * FROM MENU_APP WHERE MN_TIPO = '" + App.USR.usr_tipo_login?.Replace("'", "''") + "'"));

            conexao.DropTable<Models.MenuApp>();
            conexao.CreateTable<Models.MenuApp>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "menuapp", Entidade = "Menus Portal", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "menuapp", Entidade = "Menus Portal", Registros = 0 }); }
        #endregion
    }

    private async Task Get_GrpCli()
    {
        #region Grupos de Clientes
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Client groups are fetched without filter arguments, unlike the client table that
            // follows later.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.GrpCli>>(await _db.Get_Data("grpcli", ""));

            conexao.DropTable<Models.GrpCli>();
            conexao.CreateTable<Models.GrpCli>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "grpcli", Entidade = "Grupos de Clientes", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "grpcli", Entidade = "Erro Grupos de Clientes", Registros = 0 }); }
        #endregion
    }

    private async Task Get_OperFat()
    {
        #region Operações
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Filtered by company and user. With emp_id 3 and usr_id 12, the argument text is
            // "empresa=3&usuario=12".
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.OperFat>>(await _db.Get_Data("operfat", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));

            conexao.DropTable<Models.OperFat>();
            conexao.CreateTable<Models.OperFat>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "operfat", Entidade = "Operações", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "operfat", Entidade = "Erro Operações", Registros = 0 }); }
        #endregion
    }

    private async Task Get_OperFatF()
    {
        #region Operações - Formas de Pagamento
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Payment forms allowed per operation, fetched unfiltered and replacing the local
            // OperFatF table.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.OperFatF>>(await _db.Get_Data("operfatf", ""));

            conexao.DropTable<Models.OperFatF>();
            conexao.CreateTable<Models.OperFatF>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "operfatf", Entidade = "Operações - Formas de Pagamento", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "operfatf", Entidade = "Erro Operações - Formas de Pagamento", Registros = 0 }); }
        #endregion
    }

    private async Task Get_OperFatC()
    {
        #region Operações - Condições de Vencimento
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Due-date conditions per operation, fetched unfiltered.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.OperFatC>>(await _db.Get_Data("operfatc", ""));

            conexao.DropTable<Models.OperFatC>();
            conexao.CreateTable<Models.OperFatC>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "operfatC", Entidade = "Operações - Condições de Vencimento", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "operfatC", Entidade = "Erro Operações - Condições de Vencimento", Registros = 0 }); }
        #endregion
    }

    private async Task Get_OperFatTP()
    {
        #region Operações - Tipos de Prazo
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Term types per operation, fetched unfiltered.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.OperFatTP>>(await _db.Get_Data("operfattp", ""));

            conexao.DropTable<Models.OperFatTP>();
            conexao.CreateTable<Models.OperFatTP>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "operfattp", Entidade = "Operações - Tipos de Prazo", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "operfattp", Entidade = "Erro Operações - Tipos de Prazo", Registros = 0 }); }
        #endregion
    }

    private async Task Get_FormaPgto()
    {
        #region Formas de Pagamento
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Payment forms, unfiltered. Get_CondVctoF below holds the links between these and
            // due-date conditions.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.FormaPgto>>(await _db.Get_Data("formapgto", ""));

            conexao.DropTable<Models.FormaPgto>();
            conexao.CreateTable<Models.FormaPgto>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "formapgto", Entidade = "Formas de Pagamento", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "formapgto", Entidade = "Erro Formas de Pagamento", Registros = 0 }); }
        #endregion
    }

    private async Task Get_CondVcto()
    {
        #region Condições de Vencimento
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Due-date conditions, unfiltered, loaded before their form links.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.CondVcto>>(await _db.Get_Data("condvcto", ""));

            conexao.DropTable<Models.CondVcto>();
            conexao.CreateTable<Models.CondVcto>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "condvcto", Entidade = "Condições de Vencimento", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "condvcto", Entidade = "Erro Condições de Vencimento", Registros = 0 }); }
        #endregion
    }

    private async Task Get_CondVctoF()
    {
        #region Condições de Vencimento x Formas
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Links between due-date conditions and payment forms, replacing the local CondVctoF
            // table.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.CondVctoF>>(await _db.Get_Data("condvctof", ""));

            conexao.DropTable<Models.CondVctoF>();
            conexao.CreateTable<Models.CondVctoF>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "condvctof", Entidade = "Condições de Vencimento x Formas", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "condvctof", Entidade = "Erro Condições de Vencimento x Formas", Registros = 0 }); }
        #endregion
    }

    private async Task Get_FormaCvto()
    {
        #region Formas x Prazos
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Same replace-table pattern for the FormaCvto model via the "formacvto" endpoint,
            // with no filter arguments.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.FormaCvto>>(await _db.Get_Data("formacvto", ""));

            conexao.DropTable<Models.FormaCvto>();
            conexao.CreateTable<Models.FormaCvto>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "formacvto", Entidade = "Formas de Pagamento x Prazos", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "formacvto", Entidade = "Erro Formas de Pagamento x Prazos", Registros = 0 }); }
        #endregion
    }

    private async Task Get_Filial()
    {
        #region Filiais
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Reads the whole FILIAL table through Get_Query, with no WHERE clause and no usuario
            // argument.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Filial>>(await _db.Get_Query("query", "filial", "qry=SELECT * FROM FILIAL"));

            conexao.DropTable<Models.Filial>();
            conexao.CreateTable<Models.Filial>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "filial", Entidade = "Filiais", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "filial", Entidade = "Filiais", Registros = 0 }); }
        #endregion
    }

    private async Task Get_EstrCom()
    {
        #region Estruturas Comerciais
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Commercial structures filtered by the current company and user.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.EstrCom>>(await _db.Get_Data("estrcom", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));

            conexao.DropTable<Models.EstrCom>();
            conexao.CreateTable<Models.EstrCom>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "estrcom", Entidade = "Estruturas Comerciais", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "estrcom", Entidade = "Erro Estruturas Comerciais", Registros = 0 }); }
        #endregion
    }

    private async Task Get_Rota()
    {
        #region Rotas
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Routes filtered by company and user, in the same argument form as Get_OperFat.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Rota>>(await _db.Get_Data("rota", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));

            conexao.DropTable<Models.Rota>();
            conexao.CreateTable<Models.Rota>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "rota", Entidade = "Rotas", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "rota", Entidade = "Erro Rotas", Registros = 0 }); }
        #endregion
    }

    private async Task Get_Segmento()
    {
        #region Segmentos
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Segments filtered by company and user. Get_TabComboS later loads combos per segment.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Segmento>>(await _db.Get_Data("segmento", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));

            conexao.DropTable<Models.Segmento>();
            conexao.CreateTable<Models.Segmento>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "segmento", Entidade = "Segmentos", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "segmento", Entidade = "Erro Segmentos", Registros = 0 }); }
        #endregion
    }

    private async Task Get_RamoAtv()
    {
        #region Sub-Canal
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Stored in the RamoAtv table but listed under the label "Sub-Canal".
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.RamoAtv>>(await _db.Get_Data("ramoatv", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));

            conexao.DropTable<Models.RamoAtv>();
            conexao.CreateTable<Models.RamoAtv>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "ramoatv", Entidade = "Sub-Canal", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "ramoatv", Entidade = "Erro Sub-Canal", Registros = 0 }); }
        #endregion
    }

    private async Task Get_Transp()
    {
        #region Transportadoras
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Carriers filtered by company and user.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Transp>>(await _db.Get_Data("transp", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));

            conexao.DropTable<Models.Transp>();
            conexao.CreateTable<Models.Transp>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "transp", Entidade = "Transportadoras", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "transp", Entidade = "Erro Transportadoras", Registros = 0 }); }
        #endregion
    }

    private async Task Get_Cliente()
    {
        #region Clientes
        try
        {
            Aplicacao.Funcoes.GetAmbiente();
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);

            // Only the exact login type "USER" takes the plain company and user filter. Any other
            // value, null included, also adds a cnpj argument carrying usr_id. Both branches then
            // replace the Cliente table the same way.
            if (App.USR.usr_tipo_login == "USER")
            {
                var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Cliente>>(await _db.Get_Data("cliente", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));
                conexao.DropTable<Models.Cliente>();
                conexao.CreateTable<Models.Cliente>();
                int _insert = conexao.InsertAll(ret, true);
                _lstINT.Add(new ListDownload() { EndPoint = "cliente", Entidade = "Clientes", Registros = _insert });
            }
            else
            {
                var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Cliente>>(await _db.Get_Data("cliente", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}&cnpj={App.USR.usr_id}"));
                conexao.DropTable<Models.Cliente>();
                conexao.CreateTable<Models.Cliente>();
                int _insert = conexao.InsertAll(ret, true);
                _lstINT.Add(new ListDownload() { EndPoint = "cliente", Entidade = "Clientes", Registros = _insert });
            }

            // Close is reached only when both the fetch and the insert succeed.
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "cliente", Entidade = "Erro Clientes", Registros = 0 }); }
        #endregion
    }

    private async Task Get_ClienteVis()
    {
        #region Clientes - Visitas
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Client visit data filtered by company and user.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.ClienteVis>>(await _db.Get_Data("clientevis", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));

            conexao.DropTable<Models.ClienteVis>();
            conexao.CreateTable<Models.ClienteVis>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "clientevis", Entidade = "Clientes - Visitas", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "clientevis", Entidade = "Erro Clientes - Visitas", Registros = 0 }); }
        #endregion
    }

    private async Task Get_ClienteDesc()
    {
        #region Clientes - Descontos
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Per-client discounts filtered by company and user.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.ClienteDesc>>(await _db.Get_Data("clientedesc", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));
            conexao.DropTable<Models.ClienteDesc>();
            conexao.CreateTable<Models.ClienteDesc>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "clientedesc", Entidade = "Clientes - Descontos", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "clientedesc", Entidade = "Erro Clientes - Descontos", Registros = 0 }); }
        #endregion
    }
    private async Task Get_ClienteDescGrp()
    {
        #region Clientes - Descontos - Grupo
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Group-level client discounts, filtered like the per-client discounts and stored in
            // their own table.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.ClienteDescGrp>>(await _db.Get_Data("clientedescgrp", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));
            conexao.DropTable<Models.ClienteDescGrp>();
            conexao.CreateTable<Models.ClienteDescGrp>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "clientedescgrp", Entidade = "Clientes - Descontos - Grupos", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "clientedescgrp", Entidade = "Erro Clientes - Descontos - Grupos", Registros = 0 }); }
        #endregion
    }
    private async Task Get_ClienteJornada()
    {
        #region Clientes - Jornadas
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Same replace-table pattern for client workdays via "clientejornada", filtered by
            // company and user.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.ClienteJornada>>(await _db.Get_Data("clientejornada", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));
            conexao.DropTable<Models.ClienteJornada>();
            conexao.CreateTable<Models.ClienteJornada>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "clientejornada", Entidade = "Clientes - Jornadas", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "clientejornada", Entidade = "Erro Clientes - Jornadas", Registros = 0 }); }
        #endregion
    }

    private async Task Get_LinProd()
    {
        #region Linhas de Produto
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Product lines, unfiltered, loaded just before the product table.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.LinProd>>(await _db.Get_Data("linprod", ""));

            conexao.DropTable<Models.LinProd>();
            conexao.CreateTable<Models.LinProd>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "linprod", Entidade = "Linhas de Produto", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "linprod", Entidade = "Erro Linhas de Produto", Registros = 0 }); }
        #endregion
    }

    private async Task Get_Produto()
    {
        #region Produtos
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // The full product table is fetched without filter arguments.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Produto>>(await _db.Get_Data("produto", ""));

            conexao.DropTable<Models.Produto>();
            conexao.CreateTable<Models.Produto>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "produto", Entidade = "Produtos", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "produto", Entidade = "Erro Produtos", Registros = 0 }); }
        #endregion
    }

    private async Task Get_TabPreco()
    {
        #region Tabelas de Preço - Cab
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Price-table headers filtered by company and user. Their items follow in
            // Get_TabPrecoP.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.TabPreco>>(await _db.Get_Data("tabpreco", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));

            conexao.DropTable<Models.TabPreco>();
            conexao.CreateTable<Models.TabPreco>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "tabpreco", Entidade = "Tabelas de Preço - Cab", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "tabpreco", Entidade = "Erro Tabelas de Preço - Cab", Registros = 0 }); }
        #endregion
    }

    private async Task Get_TabPrecoP()
    {
        #region Tabelas de Preço - Itens
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Price-table items, filtered the same way as their headers.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.TabPrecoP>>(await _db.Get_Data("tabprecop", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));

            conexao.DropTable<Models.TabPrecoP>();
            conexao.CreateTable<Models.TabPrecoP>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "tabprecop", Entidade = "Tabelas de Preço - Itens", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "tabprecop", Entidade = "Erro Tabelas de Preço - Itens", Registros = 0 }); }
        #endregion
    }

    private async Task Get_TabPrecoFX()
    {
        #region Tabelas de Preço - FX
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Price ranges, fetched unfiltered and replacing the local TabPrecoFX table.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.TabPrecoFX>>(await _db.Get_Data("tabprecofx", ""));

            conexao.DropTable<Models.TabPrecoFX>();
            conexao.CreateTable<Models.TabPrecoFX>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "tabprecofx", Entidade = "Tabelas de Preço - Faixas", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "tabprecop", Entidade = "Erro Tabelas de Preço - Faixas", Registros = 0 }); }
        #endregion
    }

    private async Task Get_TabDesc()
    {
        #region Tabelas de Desconto - Cab
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Discount-table headers, unfiltered.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.TabDesc>>(await _db.Get_Data("tabdesc", ""));

            conexao.DropTable<Models.TabDesc>();
            conexao.CreateTable<Models.TabDesc>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "tabdesc", Entidade = "Tabelas de Desconto - Cab", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "tabdesc", Entidade = "Erro Tabelas de Desconto - Cab", Registros = 0 }); }
        #endregion
    }

    private async Task Get_TabDescFX()
    {
        #region Tabelas de Desconto - Itens
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Discount ranges, unfiltered, loaded after their headers.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.TabDescFX>>(await _db.Get_Data("tabdescfx", ""));

            conexao.DropTable<Models.TabDescFX>();
            conexao.CreateTable<Models.TabDescFX>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "tabdescfx", Entidade = "Tabelas de Desconto - Faixas", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "tabdescfx", Entidade = "Erro Tabelas de Desconto - Faixas", Registros = 0 }); }
        #endregion
    }

    private async Task Get_TabFrete()
    {
        #region Tabelas de Frete - Cab
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Freight-table headers, unfiltered.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.TabFrete>>(await _db.Get_Data("tabfrete", ""));

            conexao.DropTable<Models.TabFrete>();
            conexao.CreateTable<Models.TabFrete>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "tabfrete", Entidade = "Tabelas de Frete - Cab", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "tabfrete", Entidade = "Erro Tabelas de Frete - Cab", Registros = 0 }); }
        #endregion
    }

    private async Task Get_TabFreteLoc()
    {
        #region Tabelas de Frete - Localidades
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Freight locations, unfiltered.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.TabFreteLoc>>(await _db.Get_Data("tabfreteloc", ""));

            conexao.DropTable<Models.TabFreteLoc>();
            conexao.CreateTable<Models.TabFreteLoc>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "tabfreteloc", Entidade = "Tabelas de Frete - Localidades", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "tabfreteloc", Entidade = "Erro Tabelas de Frete - Localidades", Registros = 0 }); }
        #endregion
    }

    private async Task Get_TabFreteEmb()
    {
        #region Tabelas de Frete - Embalagens
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // The company id is written into the SQL as a bare number. Only the company filter is
            // sent, with no usuario argument.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.TabFreteEmb>>(await _db.Get_Query("query", "tabfreteemb", $"qry=SELECT * FROM TAB_FRETE_EMB WHERE TFEM_TFRE_EMP_ID = {App.EMP.emp_id}"));

            conexao.DropTable<Models.TabFreteEmb>();
            conexao.CreateTable<Models.TabFreteEmb>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "tabfreteemb", Entidade = "Tabelas de Frete - Embalagens", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "tabfreteemb", Entidade = "Tabelas de Frete - Embalagens", Registros = 0 }); }
        #endregion
    }

    private async Task Get_TabCombo()
    {
        #region Tabelas de Combinação
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Only active combos (CBO_FLG_ATIVO='S') of the current company. The user id follows
            // as a separate usuario argument.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.TabCombo>>(await _db.Get_Query("query", "tabcombo", $"qry=SELECT * FROM TAB_COMBO WHERE CBO_EMP_ID = {App.EMP.emp_id} And CBO_FLG_ATIVO='S'&usuario={App.USR.usr_id.ToString()}"));

            conexao.DropTable<Models.TabCombo>();
            conexao.CreateTable<Models.TabCombo>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "tabcombo", Entidade = "Tabelas de Combinação", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "tabcombo", Entidade = "Erro Tabelas de Combinação", Registros = 0 }); }
        #endregion
    }

    private async Task Get_TabComboP()
    {
        #region Tabelas de Combinação Produtos
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Combo products filtered by the company column CBOP_CBO_EMP_ID.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.TabComboP>>(await _db.Get_Query("query", "tabcombop", $"qry=SELECT * FROM TAB_COMBO_P WHERE CBOP_CBO_EMP_ID = {App.EMP.emp_id}&usuario={App.USR.usr_id.ToString()}"));

            conexao.DropTable<Models.TabComboP>();
            conexao.CreateTable<Models.TabComboP>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "tabcombop", Entidade = "Tabelas de Combinação Produtos", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "tabcombop", Entidade = "Erro Tabelas de Combinação Produtos", Registros = 0 }); }
        #endregion
    }

    private async Task Get_TabComboS()
    {
        #region Tabelas de Combinação Segmentos
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Combo-by-segment rows filtered by CBOS_CBO_EMP_ID.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.TabComboS>>(await _db.Get_Query("query", "tabcombos", $"qry=SELECT * FROM TAB_COMBO_S WHERE CBOS_CBO_EMP_ID = {App.EMP.emp_id}&usuario={App.USR.usr_id.ToString()}"));

            conexao.DropTable<Models.TabComboS>();
            conexao.CreateTable<Models.TabComboS>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "tabcombos", Entidade = "Tabelas de Combinação Segmentos", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "tabcombos", Entidade = "Erro Tabelas de Combinação Segmentos", Registros = 0 }); }
        #endregion
    }

    private async Task Get_TabPrazo()
    {
        #region Tabelas de Prazos
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Term tables of the current company, keyed by TPRZ_EMP_ID.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.TabPrazo>>(await _db.Get_Query("query", "tabprazo", $"qry=SELECT * FROM TAB_PRAZO WHERE TPRZ_EMP_ID = {App.EMP.emp_id}&usuario={App.USR.usr_id.ToString()}"));

            conexao.DropTable<Models.TabPrazo>();
            conexao.CreateTable<Models.TabPrazo>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "tabprazo", Entidade = "Tabelas de Prazos", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "tabcombos", Entidade = "Erro Tabelas de Prazos", Registros = 0 }); }
        #endregion
    }

    private async Task Get_Frota()
    {
        #region Tabelas de Frotas
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Fleet rows of the current company, keyed by FRO_EMP_ID.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Frota>>(await _db.Get_Query("query", "frota", $"qry=SELECT * FROM FROTA WHERE FRO_EMP_ID = {App.EMP.emp_id}&usuario={App.USR.usr_id.ToString()}"));

            conexao.DropTable<Models.Frota>();
            conexao.CreateTable<Models.Frota>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "frota", Entidade = "Tabelas de Frotas", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "frota", Entidade = "Erro Tabelas de Frotas", Registros = 0 }); }
        #endregion
    }

    private async Task Get_Pessoa()
    {
        #region Tabelas de Pessoas
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Person rows of the current company, keyed by PES_EMP_ID.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Pessoa>>(await _db.Get_Query("query", "pessoa", $"qry=SELECT * FROM PESSOA WHERE PES_EMP_ID = {App.EMP.emp_id}&usuario={App.USR.usr_id.ToString()}"));

            conexao.DropTable<Models.Pessoa>();
            conexao.CreateTable<Models.Pessoa>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "pessoa", Entidade = "Tabelas de Pessoas", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "pessoa", Entidade = "Erro Tabelas de Pessoas", Registros = 0 }); }
        #endregion
    }

    private async Task Get_RedeRegra()
    {
        #region Regras por Rede
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Rules per network, filtered by company and user, loaded before the branch and
            // structure tables.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.RedeRegra>>(await _db.Get_Data("rederegra", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));

            conexao.DropTable<Models.RedeRegra>();
            conexao.CreateTable<Models.RedeRegra>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "rederegra", Entidade =  "Regras por Rede", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "rederegra", Entidade = "Erro Regras por Rede", Registros = 0 }); }
        #endregion
    }

    private async Task Get_Crec()
    {
        #region Contas a Receber
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Receivables filtered by company and user.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Crec>>(await _db.Get_Data("crec", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));

            conexao.DropTable<Models.Crec>();
            conexao.CreateTable<Models.Crec>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "crec", Entidade = "Contas a Receber", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "crec", Entidade = "Erro Contas a Receber", Registros = 0 }); }
        #endregion
    }

    private async Task Get_MovVda()
    {
        #region Movimentos de Venda
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Sales movements filtered by company and user.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.MovVda>>(await _db.Get_Data("movvda", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));

            conexao.DropTable<Models.MovVda>();
            conexao.CreateTable<Models.MovVda>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "movvda", Entidade = "Movimentos de Venda", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "movvda", Entidade = "Erro Movimentos de Venda", Registros = 0 }); }
        #endregion
    }

    private async Task Get_MetaVda()
    {
        #region Metas de Venda
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Sales targets filtered by company and user.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.MetaVda>>(await _db.Get_Data("metavda", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));

            conexao.DropTable<Models.MetaVda>();
            conexao.CreateTable<Models.MetaVda>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "metavda", Entidade = "Metas de Venda", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "metavda", Entidade = "Erro Metas de Venda", Registros = 0 }); }
        #endregion
    }

    private async Task Get_MaoObra()
    {
        #region Mão de Obra
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Labour entries filtered by company and user.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.MaoObra>>(await _db.Get_Data("maoobra", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));
            conexao.DropTable<Models.MaoObra>();
            conexao.CreateTable<Models.MaoObra>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "maoobra", Entidade = "Mão de Obra", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "maoobra", Entidade = "Erro Mão de Obra", Registros = 0 }); }
        #endregion
    }

    private async Task Get_GrpBem()
    {
        #region Grupo de Bens
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Asset groups filtered by company and user, loaded before the assets.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.GrpBem>>(await _db.Get_Data("grpbem", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));
            conexao.DropTable<Models.GrpBem>();
            conexao.CreateTable<Models.GrpBem>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "grpbem", Entidade = "Grupo de Bens", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "grpbem", Entidade = "Erro Grupo de Bens", Registros = 0 }); }
        #endregion
    }

    private async Task Get_Bem()
    {
        #region Bens
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Assets filtered by company and user.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Bem>>(await _db.Get_Data("bem", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));
            conexao.DropTable<Models.Bem>();
            conexao.CreateTable<Models.Bem>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "bem", Entidade = "Bens", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "bem", Entidade = "Erro Bens", Registros = 0 }); }
        #endregion
    }

    private async Task Get_Equipamento()
    {
        #region Equipamentos
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // Equipment filtered by company and user, the last table of the full load.
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Equipamento>>(await _db.Get_Data("equipamento", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}"));
            conexao.DropTable<Models.Equipamento>();
            conexao.CreateTable<Models.Equipamento>();
            int _insert = conexao.InsertAll(ret, true);
            _lstINT.Add(new ListDownload() { EndPoint = "equipamento", Entidade = "Equipamentos", Registros = _insert });
            conexao.Close();
        }
        catch (Exception) { _lstINT.Add(new ListDownload() { EndPoint = "equipamento", Entidade = "Erro Equipamentos", Registros = 0 }); }
        #endregion
    }

    //UPLOAD
    private async Task Send_Pedido()
    {
        #region Envio de Pedidos

        // Uploads each unsent order of the current company with its items, one request per order.
        // Success needs status "true" and a positive id. The order then takes the server id, token
        // and flag "S" and is saved, and _send counts it. Afterwards _send is compared with the
        // "pedido" entry's Registros: Registros 3 with 2 accepted sets lSend false and shows the
        // error message.
        try
        {
            int _send = 0;
            string sREGRA_SITUACAO = "";
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            // REGRA_SITUACAO comes from the Parametro table that Get_Parametro fills, matched on
            // company, table PMOB and field REGRA_SITUACAO. If no row matches, ?. yields null, and
            // every order is sent with a null situation.
            sREGRA_SITUACAO = conexao.Table<Models.Parametro>().FirstOrDefault(p => p.sys_emp_id == Aplicacao.Funcoes.Get_Int(App.EMP.emp_id) && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_SITUACAO")?.sys_valor;
            var _pedf = conexao.Table<Models.Pedido>().ToList();
            // Only orders of the current company flagged exactly "N" are picked. Get_Int converts
            // emp_id for the comparison.
            _pedf = _pedf.Where(p => p.pedf_emp_id == Aplicacao.Funcoes.Get_Int(App.EMP.emp_id) && p.pedf_flg_send == "N").ToList();

            foreach (var _item in _pedf)
            {
                // Every order is stamped with the same situation value before upload.
                _item.pedf_situacao = sREGRA_SITUACAO;

                Models.StatusService _status = new();
                if (Aplicacao.Funcoes.Get_Str(_item.pedf_flg_send) == "N")
                {
                    // All items are read, then filtered in memory by company and local order id,
                    // once for each order.
                    var _pedi = conexao.Table<Models.PedidoItem>().ToList();
                    _pedi = _pedi.Where(i => i.pedi_pedf_emp_id == _item.pedf_emp_id && i.pedi_pedf_id == _item.pedf_id).ToList();

                    Models.UploadPedido _ret = new();
                    _ret.cabecalho = _item;
                    _ret.itens = _pedi;

                    _status = await _db.Upload_Pedido(_ret);
                    // An id of 0 or less counts as a failure even when status is "true". Such an
                    // order keeps flag "N" and is picked again on the next send.
                    if (_status.status == "true" && _status.id > 0)
                    {
                        foreach (var p in _pedi)
                        {
                            p.pedi_pedf_id = _status.id;
                        }

                        // pedf_pedf_id takes the server id, while pedf_id keeps the local id used
                        // to find the items.
                        _item.pedf_pedf_id = _status.id;
                        _item._token_ret = _status.token;
                        _item.pedf_flg_send = "S";
                        var _upd = _item;
                        DB.Update(ref _upd);
                        _send++;
                    }
                }
            }

            // The entry is found by EndPoint. Because the check is an exact count, a single
            // rejected order marks the whole entry unsent.
            var _ls = _lstSEND.Where(l => l.EndPoint == "pedido").FirstOrDefault();
            if (_ls.Registros == _send)
            {
                _ls.lSend = true;
                Aplicacao.Funcoes.Mensagem("PEDIDOS ENVIADOS " + _send.ToString(), "ATENÇÃO");
            }
            else
            {
                _ls.lSend = false;
                Aplicacao.Funcoes.Mensagem("*** ERRO NO ENVIO DOS PEDIDOS. VERIFIQUE CONEXÃO ***", "ATENÇÃO");
            }

            conexao.Close();

        }
        catch (Exception) { }
        #endregion
    }

    private async Task Send_CargaPedido()
    {
        #region Enviar Entregas

        // Sends each delivery record of the current company whose pedf_flg_entr differs from "",
        // one request each. Replies with status "true" are counted and compared with the
        // "cargapedido" entry's Registros, as Send_Pedido does. Any exception ends the method
        // through the empty catch, with no message.
        try
        {
            int _send = 0;
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            var _pedf = conexao.Table<Models.CargaPedido>().ToList();
            // A null pedf_flg_entr is not equal to "", so null rows pass this filter and go
            // through the loop below.
            _pedf = _pedf.Where(p => p.pedf_emp_id == Aplicacao.Funcoes.Get_Int(App.EMP.emp_id) && p.pedf_flg_entr != "").ToList();

            foreach (Models.CargaPedido _item in _pedf)
            {
                // Null text fields are replaced with "" before the record is handed to
                // Enviar_CargaPedido.
                if (_item.pedf_flg_entr == null) { _item.pedf_flg_entr = ""; }
                if (_item.pedf_check_in == null) { _item.pedf_check_in = ""; }
                if (_item.pedf_check_out == null) { _item.pedf_check_out = ""; }

                Models.StatusService _status = new();
                _status = await _db.Enviar_CargaPedido(_item);
                if (_status.status == "true")
                {
                    _send++;
                }
            }

            var _ls = _lstSEND.Where(l => l.EndPoint == "cargapedido").FirstOrDefault();
            // An exact match between Registros and the accepted count marks the entry sent. For
            // example, Registros 4 with 4 accepted sets lSend true.
            if (_ls.Registros == _send)
            {
                _ls.lSend = true;
                Aplicacao.Funcoes.Mensagem("ENTREGAS ENVIADOS " + _send.ToString(), "ATENÇÃO");
            }
            else
            {
                _ls.lSend = false;
                Aplicacao.Funcoes.Mensagem("*** ERRO NO ENVIO DAS ENTREGAS. VERIFIQUE CONEXÃO ***", "ATENÇÃO");
            }

            conexao.Close();
        }
        catch (Exception) { }
        #endregion
    }

    private async Task Send_UsuarioJornada()
    {
        #region Envio de Jornadas
        // Sends today's workday records of the logged-in user in a single request. On success
        // every sent row is flagged "S" and saved and the "usuariojornada" entry is marked sent.
        // On failure nothing changes locally.
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            var _usrj = conexao.Table<Models.UsuarioJornada>().ToList();
            // USRJ_DATA is compared as text with today's date formatted dd/MM/yyyy, so only rows
            // stored in exactly that form match.
            _usrj = _usrj.Where(j => j.USRJ_USR_ID == App.USR.usr_id && j.USRJ_DATA == DateTime.Now.ToString("dd/MM/yyyy")).ToList();

            Models.StatusService _status = new();
            // The whole filtered list goes in one call, so the service accepts or rejects the
            // batch as a unit.
            _status = await _db.Enviar_UsuarioJornada(_usrj);
            if (_status.status == "true")
            {
                foreach (var itm in _usrj)
                {
                    itm.USRJ_FLG_SEND = "S";
                    var _upd = itm;
                    DB.Update(ref _upd);
                }

                var _ls = _lstSEND.Where(l => l.EndPoint == "usuariojornada").FirstOrDefault();
                _ls.lSend = true;
                Aplicacao.Funcoes.Mensagem("JORNADAS ENVIADOS ", "ATENÇÃO");
            }
            else
            {
                Aplicacao.Funcoes.Mensagem("*** ERRO NO ENVIO DAS JORNADAS. VERIFIQUE CONEXÃO ***", "ATENÇÃO");
            }
            conexao.Close();

        }
        catch (Exception) { }
        #endregion
    }

    private async Task Send_ClienteOco()
    {
        #region Envio de Ocorrências de Clientes

        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            var _ent = conexao.Table<Models.ClienteOco>().ToList();

            Models.StatusService _status = new();

            conexao.Close();

        }
        catch (Exception) { }
        #endregion
    }

    private async Task Send_ClienteAtividade()
    {
        #region Clientes Atividade

        // Sends activity rows one at a time. Any flag other than "S", null included, counts as
        // pending. Each accepted row is flagged "S" and saved, so a later run resends only the
        // rejected ones.
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            var _itens = conexao.Table<Models.ClienteAtividade>().ToList();
            _itens = _itens.Where(x => x.clia_flg_send != "S").ToList();

            int _c = 0;
            foreach (var _i in _itens)
            {
                Models.StatusService _status = new();
                _status = await _db.Enviar_ClienteAtividade(_i);

                if (_status.status == "true")
                {
                    _i.clia_flg_send = "S";
                    var _upd = _i;
                    DB.Update(ref _upd);
                    _c++;
                }
            }

            // Unlike Send_Pedido, the "clienteatv" entry is marked sent whatever the count. The
            // message reports how many were accepted: 4 accepted of 5 shows "4 ATIVIDADES
            // ENVIADAS".
            var _ls = _lstSEND.Where(l => l.EndPoint == "clienteatv").FirstOrDefault();
            _ls.lSend = true;
            Aplicacao.Funcoes.Mensagem($"{_c} ATIVIDADES ENVIADAS", "ATENÇÃO");
            conexao.Close();
        }
        catch (Exception) { }
        #endregion
    }

    private async Task Send_PesqR()
    {
        #region Pesquisas

        // Sends every PesqContR row in one request, with no pending filter. On status "true" the
        // "pesqcontr" entry is marked sent. Unlike the other Send_ methods, the messages here are
        // awaited.
        try
        {
            var conexao = new SQLiteConnection(App.DatabaseLocation, true);
            var _itens = conexao.Table<Models.PesqContR>().ToList();

            Models.StatusService _status = new();
            _status = await _db.Enviar_Pesquisa(_itens);
            if (_status.status == "true")
            {
                var _ls = _lstSEND.Where(l => l.EndPoint == "pesqcontr").FirstOrDefault();
                _ls.lSend = true;
                await Aplicacao.Funcoes.Mensagem("PESQUISAS ENVIADAS ", "ATENÇÃO");
            }
            else
            {
                await Aplicacao.Funcoes.Mensagem("*** ERRO NO ENVIO DAS PESQUISAS. VERIFIQUE CONEXÃO ***", "ATENÇÃO");
            }
            conexao.Close();

        }
        catch (Exception) { }
        #endregion
    }
}
