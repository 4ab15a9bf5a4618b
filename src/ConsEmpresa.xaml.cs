/*
 * Lists the companies stored in the local database as buttons, lets the user choose one to work
 * in, and downloads companies and supporting tables from the server on request. The constructor
 * fills the user header and calls Get_EMP. Get_EMP builds the buttons through CarregarEmpresas or,
 * when the Empresa table is empty, offers a Sincronizar run first. The toolbar download button
 * does the same sync and rebuild. A company button stores the choice in App.EMP, checks the
 * working-hours rule through VerificarJornada against the Turno rows that Sincronizar saved, and
 * only then opens the Menu page.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using Newtonsoft.Json;
using SQLite;
using System.CodeDom.Compiler;
using System.Text;

namespace ZenroRix;

public partial  class ConsEmpresa : ContentPage
{  
    private Funcoes _fx = new Funcoes();             
    private DataService _db = new DataService();    
    private TenantService _tenant = Funcoes.GetAmbiente();
    StringBuilder sbSQL = new StringBuilder();
    /// <summary>
    /// Holds the companies from the last CarregarEmpresas run; each button's click handler looks up
    /// its company in this field at click time, so it must match the buttons on screen.
    /// </summary>
    List<Empresa> lstEMP = new List<Empresa>();
    ToolbarItem btINT = new ToolbarItem();
    public ConsEmpresa()
    {
        InitializeComponent();

        try
        {
            this.Title = "Atendimento";

            lblBadge.Text = Utils.TwoLetters(App.USR.usr_nome);
            lblUsuario.Text = Funcoes.Get_Str(App.USR.usr_nome).ToUpper();
            lblEmail.Text = Funcoes.Get_Str(App.USR.usr_email);

            // usr_nivel is a text code from "0" to "4"; any other value leaves lblNivel with
            // whatever text it already had.
            if (App.USR.usr_nivel == "0")
            {
                lblNivel.Text = "Vendedor / RCA";
            }
            if (App.USR.usr_nivel == "1")
            {
                lblNivel.Text = "Administrador";
            }
            if (App.USR.usr_nivel == "2")
            {
                lblNivel.Text = "Supervisor / Divisão";
            }
            if (App.USR.usr_nivel == "3")
            {
                lblNivel.Text = "Gerente / Distrito";
            }
            if (App.USR.usr_nivel == "4")
            {
                lblNivel.Text = "Diretor / Região";
            }

            // Only on Windows is App.Device_IMEI shown in the MAC address label; on other
            // platforms the label is not set here.
            if (DeviceInfo.Platform == DevicePlatform.WinUI)
            {
                lblMacAddress.Text = App.Device_IMEI;
            }

            btINT = new ToolbarItem { IconImageSource = "download.png" };
            this.ToolbarItems.Add(btINT);
            // The sync is awaited before the rebuild so the buttons reflect the newly downloaded
            // Empresa rows.
            btINT.Clicked += async (s, e) =>
            {
                await Sincronizar();
                CarregarEmpresas();
            };
            // Get_EMP is started without awaiting, so the constructor returns while the table
            // check and any confirmation prompt carry on.
            Get_EMP();

        }
        catch (Exception) { }
    }

    /// <summary>
    /// verifica jornada
    /// </summary>
    /// <returns></returns>
    private bool VerificarJornada()
    {
        // Starts as allowed: if no Turno matches the user's shift id, the id is zero or less, or
        // reading fails before a check sets it, the result stays true.
        bool ret = true;
        try
        {
            using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation))
            {
                int _usr_turno = Funcoes.Get_Int(App.USR.usr_turno);
                Turno turn = conn.Table<Turno>().Where(t => t.tur_id == _usr_turno).FirstOrDefault();
                if (turn != null && Funcoes.Get_Int(turn.tur_id) > 0)
                {
                    // The clock is formatted as hours, comma, minutes (14:30 gives "14,30") and
                    // passed through Get_Number like the four shift fields, so all five values are
                    // compared the same way.
                    double _hora_atual = Funcoes.Get_Number(DateTime.Now.ToString("HH,mm"));
                    double _hora_ini = Funcoes.Get_Number(turn.tur_hora_ini);
                    double _hora_fim = Funcoes.Get_Number(turn.tur_hora_fim);
                    double _hora_int_ini = Funcoes.Get_Number(turn.tur_int_ini);
                    double _hora_int_fim = Funcoes.Get_Number(turn.tur_int_fim);

                    // The break check runs only when both break bounds are above zero. Inside the
                    // break, ends included, the result becomes false; with bounds 12 and 13, a
                    // current value of 12.5 is refused while 11 or 13.5 pass.
                    if (_hora_int_ini > 0 && _hora_int_fim > 0)
                    {
                        if (_hora_atual < _hora_int_ini || _hora_atual > _hora_int_fim)
                        {
                            ret = true;
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    // The shift window is checked only when the break check did not already
                    // refuse. With bounds 8 and 18, any value from 8 to 18 inclusive passes; a
                    // zero bound skips the window check entirely.
                    if (ret == true)
                    {
                        if (_hora_ini > 0 && _hora_fim > 0)
                        {
                            if (_hora_atual >= _hora_ini && _hora_atual <= _hora_fim)
                            {
                                ret = true;
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception) { }
        return (ret);
    }

    private void CarregarEmpresas()
    {
        try
        {
            // Clearing first lets this method run again after a sync without duplicating buttons.
            slEMP.Children.Clear();
            lstEMP = DB.GetTable<Empresa>();
            foreach (var emp in lstEMP)
            {
                Button btEMP = new Button();
                btEMP.ImageSource = "home.png";
                btEMP.FontSize = 16;
                btEMP.Text = emp.emp_nome;
                // The company id travels on AutomationId so the click handler can tell which
                // company its button stands for.
                btEMP.AutomationId = emp.emp_id.ToString();
                btEMP.Clicked += async (s, e) =>
                {
                    var _emp = (s as Button).AutomationId;
                    // The choice is stored globally before the checks, so App.EMP keeps it even
                    // when the hours check then refuses.
                    App.EMP = lstEMP.FirstOrDefault(x => x.emp_id.ToString() == _emp);
                    if (Funcoes.Vazio(App.EMP.emp_nome))
                    {
                        await Funcoes.Mensagem("SELECIONE EMPRESA DE TRABALHO", "ATENÇÃO");
                        return;
                    }

                    // REGRA_JORNADA under PMOB selects the hours rule; an empty value falls back
                    // to rule 1.
                    var _jornada = Funcoes.Get_Parametro("PMOB", "REGRA_JORNADA");
                    if (Funcoes.Vazio(_jornada))
                    {
                        _jornada = "1";
                    }

                    /// REGRA 1 JORNADA GERAL
                    /// REGRA 2 JORNADA POR REP
                    /// REGRA 3 JORNADA POR REDE / CLIENTE ATENDIMENTO
                    if (_jornada == "1" || _jornada == "2")
                    {
                        if (!this.VerificarJornada())
                        {
                            await Funcoes.Mensagem("*** HORÁRIO INDISPONÍVEL PARA ATENDIMENTO ***", "ATENÇÃO");
                            return;
                        }
                    }
                    // Rule 3 runs the same shift check as rules 1 and 2; any rule value outside 1
                    // to 3 reaches the menu with no hours check.
                    if (_jornada == "3")
                    {
                        if (!this.VerificarJornada())
                        {
                            await Funcoes.Mensagem("*** HORÁRIO INDISPONÍVEL PARA ATENDIMENTO ***", "ATENÇÃO");
                            return;
                        }
                    }

                    // The Menu page receives the chosen company, which App.EMP also holds.
                    await Funcoes.NavigateTo(new Menu(App.EMP));
                };
                slEMP.Children.Add(btEMP);
            }
        }
        catch (Exception) { }
    }


   

    public async Task Get_EMP()
    {
        try
        {
            // Only the row count matters here: zero rows means no companies have been downloaded
            // yet.
            int _emp = DB.GetTable<Empresa>().Count;
            if (_emp <= 0)
            {
                // If the user declines, no buttons are built and the page stays empty until the
                // toolbar download is used.
                var res = await Funcoes.Sn("Sincronizar", "Empresas Não Carregadas. Confirma a Sincronização?");
                if (res)
                {
                    await Sincronizar();
                    CarregarEmpresas();
                }
            }
            else
            {
                CarregarEmpresas();
            }
        }
        catch (Exception ex)
        {
            await Funcoes.Mensagem(ex.Message, "ATENÇÃO"); 
        }
    }

    /// <summary>
    /// SINCRONIZAR DATBASE CELULAR
    /// </summary>
    /// <returns></returns>
    public async Task Sincronizar()
    {
        try
        {
            /// * MOSTRA POPUP 
            Funcoes.ShowPopup("Sincronizando Dados...", "Parâmetros", true, true);

            // Each block below fetches one resource as JSON through DataService, deserializes it
            // into its model list and hands it to DB.InsertAll. The menu query near the end reads
            // App.USR, which the user refresh just before it can replace.
            using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation))
            {
                /// ** PREENCHENDO A TABELA PARAMETROS 
                string json = await _db.Get_Data("parametro", "usuario=" + App.USR.usr_id);
                var Parametros = JsonConvert.DeserializeObject<List<Parametro>>(json);
                DB.InsertAll(ref Parametros);

                /// ** PREENCHENDO DA TABELA TABGEN 
                json = await _db.Get_Data("tabgen", "usuario=" + App.USR.usr_id);
                var tabGen = JsonConvert.DeserializeObject<List<TabGen>>(json);
                DB.InsertAll(ref tabGen);

                /// RECEBER DADOS DO USUARIO LOGADO
                if (App.USR.usr_tipo_login == "USER")
                {
                    /// ** CARREGAR DADOS DO USUÁRIO LOGADO COM OU SEM FILTRO POR USUÁRIO
                    json = await _db.Get_Data("empresa", "usuario=" + App.USR.usr_id);
                    // For a USER login the companies are filtered by the user's own id; the else
                    // branch loads the set for user id 1 for every other login type.
                    var empresa = JsonConvert.DeserializeObject<List<Empresa>>(json);
                    DB.InsertAll(ref empresa);
                }
                else
                {
                    /// ** CARREGAR DADOS DE USUÁRIO PADRAO PARA OS DEMAIS USUARIOS
                    json = await _db.Get_Data("empresa", "usuario=1");
                    var empresa = JsonConvert.DeserializeObject<List<Empresa>>(json);
                    DB.InsertAll(ref empresa);
                }

                /// RECEBER DADOS
                json = await _db.Get_Query("query", "filial", "qry=SELECT * FROM FILIAL");
                var Filiais = JsonConvert.DeserializeObject<List<Filial>>(json);
                DB.InsertAll(ref Filiais);

                /// RECEBER DADOS DE TURNO
                json = await _db.Get_Data("turno", "usuario=" + App.USR.usr_id);
                // These Turno rows are what VerificarJornada later looks up by the user's shift
                // id.
                var turno = JsonConvert.DeserializeObject<List<Turno>>(json);
                DB.InsertAll(ref turno);

                /// RECEBER DADOS USUARIOS SUPERVISIONADOS
                json = await _db.Get_Data("userobjs", "usuario=" + App.USR.usr_id);
                var objs = JsonConvert.DeserializeObject<List<UserObj>>(json);
                DB.InsertAll(ref objs);

                /// RECEBER DADOS DE USUARIOS = VENDEDORES SUPERVISIONADOS
                json = await _db.Get_Data("usuarioec", "");
                var usuarios = JsonConvert.DeserializeObject<List<UsuarioEC>>(json);
                DB.InsertAll(ref usuarios);

                /// ***********************************************************
                /// RECEBER DADOS DO USUARIO LOGADO USADO NA CAPA DOS PEDIDOS              
                if (App.USR.usr_tipo_login == "USER")
                {
                    // For USER logins the credentials are sent again to get a fresh user record;
                    // only when it carries an access token is it stamped with the sync time, saved
                    // locally and made the current App.USR.
                    Auth auth = new Auth();
                    auth.TenantId = App.TenantId;
                    auth.Email = App.USR.usr_email;
                    auth.Senha = App.USR.usr_senha;
                    auth.Tipo = App.USR.usr_tipo_login;

                    Usuario res = await _db.Auth(auth, true);

                    if (!Funcoes.Vazio(res.accessToken))
                    {
                        res.usr_ult_int = DateTime.Now;
                        res.usr_tipo_login = "USER";
                        DB.CreateTable<Usuario>();
                        DB.Insert(ref res);
                        App.USR = res;
                    }
                }

                /// RECEBER DADOS DE USUARIO MENU
                try
                {
                    // Single quotes in the login type are doubled so the value stays inside the
                    // SQL string literal, turning O'X into O''X. This menu block has its own try,
                    // so a failure here still lets the method finish normally.
                    json = await _db.Get_Query("query", "menuapp", "qry=SELECT * FROM MENU_APP WHERE MN_TIPO = '" + App.USR.usr_tipo_login?.Replace("'", "''") + "'");
                    var menuapp = JsonConvert.DeserializeObject<List<MenuApp>>(json);
                    DB.InsertAll(ref menuapp);

                    json = await _db.Get_Data("appmenu", "usuario=" + App.USR.usr_id);
                    var appmenu = JsonConvert.DeserializeObject<List<AppMenu>>(json);
                    DB.InsertAll(ref appmenu);
                }
                catch (Exception) { }

            }

            /// * OCULTA POPUP
            Funcoes.HidePopup();

        }
        catch (Exception ex)
        {
            // Any failure outside the menu block stops the remaining downloads and shows this
            // message with the exception text.
            await Funcoes.Mensagem("Erro na Carga de Empresas. Verifique Conexão !!! " + ex.Message, "ATENÇÃO");
        }
        // HidePopup runs again after the catch, so the popup also closes when a step threw and the
        // error was shown.
        Funcoes.HidePopup();
    }
}
