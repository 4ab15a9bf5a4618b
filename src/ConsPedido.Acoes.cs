/*
 * Handles actions on locally stored orders: sending an order and the orders linked to it to a
 * remote service, confirming an order after an optional stock check, testing for a same-day linked
 * order, and building an HTML detail page. Each method opens its own SQLite connection at
 * App.DatabaseLocation and filters by App.EMP.emp_id. The methods share the page's rule fields
 * (sREGRA_*), the _db service and isConnected. ENVIAR_PEDIDO and CONFIRMAR_PEDIDO reload the list
 * through CONSULTAR when they finish, and CONFIRMAR_PEDIDO runs GET_ESTOQUE_TOTVS first when
 * sREGRA_ESTOQUE is "3".
 */
using ZenroRix.Services;
using ZenroRix.Aplicacao;
using ZenroRix.Models;

namespace ZenroRix;

public partial class ConsPedido : ContentPage
{
    /// <summary>
    /// Sends the order with local id _id, then every order whose pedf_nr_ctrl_vda equals its
    /// _token_org. Each order with items gets one upload. Accepted uploads are counted in _ct, and
    /// the count is reported at the end.
    /// </summary>
    private async Task ENVIAR_PEDIDO(int _id)
    {
        try
        {
            using (SQLite.SQLiteConnection conexao = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                List<Pedido> _env = new List<Pedido>();
                // FirstOrDefault yields null when nothing matches, and the next line dereferences
                // the result. So _id must name an existing order of the current company, or the
                // catch block shows the exception message.
                Pedido _pedf = conexao.Table<Pedido>().FirstOrDefault(p => p.pedf_emp_id == App.EMP.emp_id && p.pedf_id == _id);
                // The order total stands in as the "has items" test: a total of zero or less stops
                // the send before anything is uploaded.
                if (_pedf.pedf_vlr_tot <= 0)
                {
                    await Funcoes.Mensagem("*** ENVIO INVÁLIDO. PEDIDO DE VENDA SEM ITENS ***", "ATENÇÃO");
                    return;
                }

                // With tax rule "S", the pedi_vlr_imposto values of this order's items must sum to
                // more than zero. For example, two items with tax 0 and 0 sum to 0 and block the
                // send. The whole item table is loaded and then filtered in memory.
                if (sREGRA_IMPOSTO == "S")
                {
                    if (Funcoes.Get_Number(conexao.Table<PedidoItem>().ToList().Where(i => i.pedi_pedf_emp_id == _pedf.pedf_emp_id && i.pedi_pedf_id == _pedf.pedf_id).ToList().Sum(i => i.pedi_vlr_imposto)) <= 0)
                    {
                        await Funcoes.Mensagem("*** ENVIO INVÁLIDO ***.\nIMPOSTO DO PEDIDO NÃO CALCULADO !!!", "ATENÇÃO");
                        return;
                    }
                }

                // For fat types 2 and 18, the referenced order is the one whose _token_org equals
                // this order's pedf_nr_ctrl_vda, and it must already carry flag "S". If no such
                // order exists, the send is blocked only when sREGRA_BON is "2".
                if (_pedf.pedf_opft_tipo_fat == 2 || _pedf.pedf_opft_tipo_fat == 18)
                {
                    Pedido _rem = conexao.Table<Pedido>().FirstOrDefault(p => p.pedf_emp_id == App.EMP.emp_id && p._token_org == _pedf.pedf_nr_ctrl_vda);
                    if (_rem != null)
                    {
                        if (_rem.pedf_flg_send != "S")
                        {
                            await Funcoes.Mensagem("*** ENVIO INVÁLIDO. PEDIDO DE VENDA VINCULADO NÃO FOI ENVIADO ***", "ATENÇÃO");
                            return;
                        }
                    }
                    else
                    {
                        if (sREGRA_BON == "2")
                        {
                            await Funcoes.Mensagem("*** ENVIO INVÁLIDO. PEDIDO SEM REFERÊNCIA DE VENDA ***", "ATENÇÃO");
                            return;
                        }
                    }
                }

                // The chosen order goes first in the list, so it is uploaded before the orders
                // that point back to it.
                _env.Add(_pedf);
                // Linked orders are found the reverse way from the check above: their
                // pedf_nr_ctrl_vda matches this order's _token_org.
                foreach (Pedido p in conexao.Table<Pedido>().Where(p => p.pedf_emp_id == App.EMP.emp_id && p.pedf_nr_ctrl_vda == _pedf._token_org).ToList())
                {
                    _env.Add(p);
                }

                int _ct = 0;
                foreach (Pedido _pedf_send in _env)
                {
                    // The situation is set on the in-memory object so that the uploaded copy
                    // carries sREGRA_SITUACAO. It is stored locally only through the DB.Update
                    // that follows a successful upload.
                    _pedf_send.pedf_situacao = sREGRA_SITUACAO;
                    List<PedidoItem> _pedi = conexao.Table<PedidoItem>().ToList();
                    _pedi = _pedi.Where(i => i.pedi_pedf_emp_id == _pedf_send.pedf_emp_id && i.pedi_pedf_id == _pedf_send.pedf_id).ToList();
                    // Orders without items are skipped silently, with no popup, no upload and no
                    // count.
                    if (_pedi.Count() > 0)
                    {
                        Funcoes.ShowPopup("Enviando Pedido...", "", true, true);
                        StatusService stt = new StatusService();

                        // Only orders flagged "N" are uploaded. Orders already marked "S", or
                        // holding any other value, pass without a call, so running the send again
                        // does not resend them.
                        if (Funcoes.Get_Str(_pedf_send.pedf_flg_send) == "N")
                        {
                            UploadPedido _ped = new UploadPedido();
                            _ped.cabecalho = _pedf_send;
                            _ped.itens = _pedi;
                            stt = await _db.Upload_Pedido(_ped);

                            if (stt.status == "true")
                            {
                                // The service must return both status "true" and a positive id.
                                // Otherwise its message is shown and the local order keeps its
                                // unsent flag.
                                if (stt.id > 0)
                                {
                                    // Item ids are rewritten to the returned id in memory only;
                                    // the items are not saved here.
                                    foreach (PedidoItem item in _pedi)
                                    {
                                        item.pedi_pedf_id = stt.id;
                                    }

                                    // Stores the server id and token and sets flag "S". DB.Update
                                    // then persists the order, which is what lets later sends skip
                                    // it and lets CONFIRMAR_PEDIDO reach the server copy.
                                    _pedf_send.pedf_pedf_id = stt.id;
                                    _pedf_send._token_ret = stt.token;
                                    _pedf_send.pedf_flg_send = "S";
                                    Pedido _upd = _pedf_send;
                                    DB.Update(ref _upd);
                                    _ct = _ct + 1;

                                    await Funcoes.Mensagem(stt.message, "ATENÇÃO");
                                    
                                }
                                else
                                {
                                    await Funcoes.Mensagem(stt.message, "ATENÇÃO");
                                }
                            }
                            else
                            {
                                await Funcoes.Mensagem(stt.message, "ATENÇÃO");
                            }
                        }
                        
                        // Hides the popup after each order, whatever the upload outcome was.
                        Funcoes.HidePopup();
                    }
                }

                // _ct counts only orders accepted with a positive id. For example, a main order
                // plus two linked orders, one of them rejected, reports "2 PEDIDOS ENVIADOS".
                await Funcoes.Mensagem(_ct.ToString() + " PEDIDOS ENVIADOS", "ATENÇÃO");
                // The list is reloaded only when no validation returned early and no exception
                // occurred.
                CONSULTAR();
            }
        }
        catch (Exception ex)
        {
            // Any exception is shown as its message. Orders already updated earlier in the loop
            // keep their new state.
            await Funcoes.Mensagem(ex.Message, "ATENÇÃO");
        }
    }

    /// <summary>
    /// Confirms an order in three steps: the client must be active (cli_situacao 1), the stock
    /// check runs when the rule applies, and then a status record is uploaded. The local situation
    /// becomes "F" only when the service answers "true".
    /// </summary>
    private async Task CONFIRMAR_PEDIDO(int _id)
    {
        try
        {
            using (SQLite.SQLiteConnection conexao = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                Pedido _pedf = conexao.Table<Pedido>().FirstOrDefault(p => p.pedf_emp_id == App.EMP.emp_id && p.pedf_id == _id);
                // The client is found through the order's client keys. A missing order or client
                // throws, and the catch block shows the exception message.
                Cliente _dt = conexao.Table<Cliente>().FirstOrDefault(c => c.cli_emp_id == _pedf.pedf_cli_emp_id && c.cli_id == _pedf.pedf_cli_id);
                if (_dt.cli_situacao != 1)
                {
                    await Funcoes.Mensagem("CLIENTE " + _dt.cli_nome + " ESTÁ INATIVO.\nPEDIDO NÃO PODERÁ SER CONFIRMADO !!!", "ATENÇÃO");
                    return;
                }

                // With stock rule "3", a non-empty text from GET_ESTOQUE_TOTVS lists the
                // shortages. The user can still continue by answering yes in Funcoes.Sn; answering
                // no returns without sending anything.
                if (sREGRA_ESTOQUE == "3")
                {
                    string _msg = await GET_ESTOQUE_TOTVS(_id);
                    if (!Funcoes.Vazio(_msg))
                    {
                        if (!await Funcoes.Sn("PRODUTOS COM ESTOQUE INSUFICIENTE PARA ATENDIMENTO", _msg + "\nCONFIRMA A ATUALIZAÇÃO DO PEDIDO ASSIM MESMO?"))
                        {
                            return;
                        }
                    }
                }

                // The status record targets pedf_pedf_id, the server id stored by ENVIAR_PEDIDO,
                // not the local pedf_id. The order must therefore have been sent first for this
                // record to reach the server copy.
                OrcVdaS _sit = new OrcVdaS();
                _sit.orcs_orc_emp_id = _pedf.pedf_emp_id;
                _sit.orcs_orc_id = _pedf.pedf_pedf_id;
                _sit.orcs_situacao = "1";
                // The "/" in a custom .NET date format is replaced by the current culture's date
                // separator, so the text follows the device culture.
                _sit.orcs_dta_sit = DateTime.Now.ToString("dd/MM/yyyy");
                _sit.orcs_usr_id = Funcoes.Get_Int(App.USR.usr_id);
                _sit.orcs_obs = "Finalizado App";
                _sit.orcs_dta_cad = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                
                Funcoes.ShowPopup("Aguarde. Confirmando Pedido...", "", true, true);

                StatusService stt = new StatusService();
                stt = await _db.Upload_Pedido_Status(_sit);
                // Only a "true" status updates the local order, but the service message is shown
                // in every case.
                if (stt.status == "true")
                {
                    _pedf.pedf_situacao = "F";
                    DB.Update(ref _pedf);
                }
                Funcoes.HidePopup();
                
                await Funcoes.Mensagem(stt.message, "ATENÇÃO");
                CONSULTAR();
            }
        }
        catch (Exception ex)
        {
            await Funcoes.Mensagem(ex.Message, "ATENÇÃO");
        }
    }

    /// <summary>
    /// Returns a text describing stock problems for order _id. The text is empty when nothing is
    /// wrong, when isConnected is false, or when an exception is swallowed. Connection settings
    /// come from Parametro rows of the current company.
    /// </summary>
    private async Task<string> GET_ESTOQUE_TOTVS(int _id)
    {
        string _ret = "";
        try
        {
            if (isConnected)
            {
                string p_ip = "";
                string p_tk = "";
                string p_user = "";
                string p_pass = "";
                string p_regra = "";

                List<PedidoItem> _pedi = new List<PedidoItem>();
                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                {
                    // Each setting is read by table and field name. A missing row makes
                    // FirstOrDefault return null, .sys_valor then throws, and the method returns
                    // "" through the empty catch.
                    p_ip = Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "API" && p.sys_campo == "TOTVS_IP").sys_valor);
                    p_tk = Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "API" && p.sys_campo == "TOTVS_TK").sys_valor);
                    p_user = Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "API" && p.sys_campo == "TOTVS_USER").sys_valor);
                    p_pass = Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "API" && p.sys_campo == "TOTVS_PASS").sys_valor);
                    p_regra = Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_AUTH_ESTOQUE").sys_valor);
                    string p_url = Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "URL_ESTOQUE").sys_valor);

                    // Items are matched using App.EMP.emp_id as the order's company.
                    _pedi = conn.Table<PedidoItem>().Where(i => i.pedi_pedf_emp_id == App.EMP.emp_id && i.pedi_pedf_id == _id).ToList();

                    conn.Close();
                }

                // An empty order sets this message, but execution continues. Later steps may
                // append to the message or replace it.
                if (_pedi.Count == 0)
                {
                    _ret = "PEDIDO SEM ITENS !!!";
                }

                // p_regra picks the auth type: "1" gives an empty type, "2" gives basic and "3"
                // gives bearer. Any other value leaves token_type at its default.
                Totvs.Totvs_Token _token = new Totvs.Totvs_Token();
                if (p_regra == "1")
                {
                    _token.token_type = "";
                }
                if (p_regra == "2")
                {
                    _token.token_type = "basic";
                }
                if (p_regra == "3")
                {
                    _token.token_type = "bearer";
                }
                _token.access_token = "";

                Funcoes.ShowPopup("Aguarde. Autenticando Servidor ...", "", true, true);

                // Only rule "3" calls Totvs_Auth. The returned object replaces _token, so its
                // token_type comes from the service response. An empty access token sets the
                // failure message.
                if (p_regra == "3")
                {
                    _token = await _db.Totvs_Auth(p_ip, p_tk, p_user, p_pass);
                    if (Funcoes.Vazio(_token.access_token))
                    {
                        _ret = "USUÁRIO TOTVS NÃO AUTENTICADO OU SERVIÇO OFF-LINE";
                    }
                }

                List<ProdutoEstoque> _estoque = new List<ProdutoEstoque>();
                // Builds one request row per item, holding the product's prod_id_org and the item
                // quantity in prod_saldo. Each row opens its own connection, and a missing product
                // throws.
                foreach (PedidoItem _item in _pedi)
                {
                    using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                    {
                        Produto _prod = conn.Table<Produto>().FirstOrDefault(p => p.prod_emp_id == App.EMP.emp_id && p.prod_id == _item.pedi_prod_id);
                        _estoque.Add(new ProdutoEstoque
                        {
                            prod_emp_id = _item.pedi_prod_emp_id,
                            prod_id = _item.pedi_prod_id,
                            prod_id_org = _prod.prod_id_org,
                            prod_saldo = _item.pedi_qtde
                        });
                    }
                }

                Funcoes.HidePopup();
                Funcoes.ShowPopup("Aguarde. Enviando Solicitação ...", "", true, true);

                ProdutoEstoqueRet _res = new ProdutoEstoqueRet();
                // An empty response list sets a message that replaces any earlier text, such as
                // the authentication failure.
                _res = await _db.Enviar_ProdutoEstoque(_estoque);
                if (_res.produtoestoque.Count == 0)
                {
                    _ret = "API DE ESTOQUE NÃO VERIFICADA\nVERIFIQUE SUA INTERNET OU ENTRE EM CONTATO COM O DEPTO DE TI !";
                }
                // For each returned product, the first matching item whose quantity exceeds the
                // returned saldo appends its description and the service message. For example,
                // qtde 10 against saldo 4 is listed. The break stops at that first item.
                foreach (ProdutoEstoque _e in _res.produtoestoque)
                {
                    foreach (PedidoItem _item in _pedi)
                    {
                        if (_item.pedi_prod_emp_id == _e.prod_emp_id && _item.pedi_prod_id == _e.prod_id)
                        {
                            if (_item.pedi_qtde > _e.prod_saldo)
                            {
                                _ret = _ret + _item.pedi_prod_descr + "\n" + _e.prod_mensagem + "\n";
                                break;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception)
        {

        }

        // Sits outside the try block, so the popup also closes after an exception or when the
        // method is offline.
        Funcoes.HidePopup();

        return _ret;
    }

    private void PAGAR_PEDF(int _id)
    {
    }

    /// <summary>
    /// Returns true only when the order has tipo_fat 1 and the same client has at least one order
    /// of tipo_fat 2 dated today. Any exception yields false.
    /// </summary>
    private bool VER_PEDF_BONIFICACAO(Pedido _pedf)
    {
        bool _ret = false;
        try
        {
            if (_pedf.pedf_opft_tipo_fat == 1) // bonificação
            {
                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                {
                    // The date test is a string equality with today's "dd/MM/yyyy" text, so
                    // pedf_dta_emis must be stored in that exact format. The whole order table is
                    // loaded and filtered in memory.
                    if (conn.Table<Pedido>().ToList().Where(p => p.pedf_cli_emp_id == _pedf.pedf_cli_emp_id && p.pedf_cli_id == _pedf.pedf_cli_id).ToList()
                                                    .Where(p => p.pedf_dta_emis == DateTime.Now.ToString("dd/MM/yyyy")).ToList()
                                                    .Where(p => p.pedf_opft_tipo_fat == 2).ToList().Count() > 0)
                    {
                        return true;
                    }
                }
            }
        }
        catch (Exception)
        {
        }
        return _ret;
    }

    /// <summary>
    /// Convert.ToString turns a null object into an empty string. HtmlEncode then escapes
    /// characters such as &lt; and &amp;, so field text cannot add markup to the page built by
    /// MONTAR_DET.
    /// </summary>
    private static string Html(object _v)
    {
        return System.Net.WebUtility.HtmlEncode(Convert.ToString(_v));
    }

    /// <summary>
    /// Builds an HTML page with header, client, items, totals and notes for order _p, and opens it
    /// in a WebBrowser page. It is async void, and any exception is caught here and ignored, so no
    /// page opens.
    /// </summary>
    private async void MONTAR_DET(Pedido _p)
    {
        try
        {
            string html = "<html>";
            html = html + "<head>";
            html = html + "  <style>";
            html = html + "   body {margin:10;padding:0;background-color:#f5f5f5;font-family:monospace,sans-serif;font-size:12px; }";
            html = html + "   .table{ width:100%; border:none; }";
            html = html + "   .striped {border-bottom: 1px solid #ccc; background-color: #ddd; }";
            html = html + "   .fs-11{ font-size:11px; }";
            html = html + "   .fs-12{ font-size:12px; }";
            html = html + "   .fs-13{ font-size:13px; }";
            html = html + "   .fs-14{ font-size:14px; }";
            html = html + "   .blue-text{ color:blue; }";
            html = html + "   .red-text{ color:red; }";
            html = html + "   .green-text{ color:green; }";
            html = html + "   .white-text{ color:white; }";
            html = html + "   .grey-text{ color:grey; }";
            html = html + "   .left{ text-align:left; }";
            html = html + "   .center{ text-align:center; }";
            html = html + "   .right{ text-align:right; }";
            html = html + "   .bold{ font-weight:700;font-size:14px; }";
            html = html + "  </style>";
            html = html + "</head>";
            html = html + "<body>";
            // Text fields go through Html, while numbers are formatted directly into the markup.
            html = html + "  <h1 class='blue-text'>" + Html(App.EMP.emp_nome) + " - PEDIDO DE VENDAS</h1>";

            List<PedidoItem> _pedi = new List<PedidoItem>();
            using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                _pedi = conn.Table<PedidoItem>().ToList();
                // If no client matches, _c is null and the CNPJ check below throws, so the page
                // does not open.
                Cliente _c = conn.Table<Cliente>().ToList().FirstOrDefault(c => c.cli_emp_id == _p.pedf_cli_emp_id && c.cli_id == _p.pedf_cli_id);

                html = html + "<table class='table'>";
                html = html + "<tbody>";
                html = html + "  <tr>";
                html = html + "    <td>Número</td>";
                html = html + "    <td>Emissão</td>";
                html = html + "    <td class='right'>Entrega</td>";
                html = html + "  </tr>";
                html = html + "  <tr>";
                // Pads the order id to six digits, for example 42 becomes "000042". The client id
                // at the next row is padded to eight digits.
                html = html + "   <td class='bold'>" + _p.pedf_id.ToString("000000") + "</td>";
                html = html + "   <td class='bold'>" + Html(_p.pedf_dta_emis) + "</td>";
                html = html + "   <td class='bold right'>" + Html(_p.pedf_dta_entr) + "</td>";
                html = html + "  </tr>";
                html = html + "  <tr>";
                html = html + "    <td>Operação</td>";
                html = html + "    <td>Forma</td>";
                html = html + "    <td class='right'>Prazo</td>";
                html = html + "  </tr>";
                html = html + "  <tr>";
                html = html + "   <td class='bold'>" + Html(_p.pedf_opft_descr) + "</td>";
                html = html + "   <td class='bold'>" + Html(_p.pedf_fpg_descr) + "</td>";
                html = html + "   <td class='bold right'>" + Html(_p.pedf_cvto_descr) + "</td>";
                html = html + "  </tr>";
                html = html + "</tbody>";
                html = html + "</table>";

                html = html + "<hr/>";

                html = html + "<table class='table'>";
                html = html + "<tbody>";
                html = html + "  <tr>";
                html = html + "    <td>Cliente</td>";
                html = html + "    <td class='right'>CPF/CNPJ</td>";
                html = html + "  </tr>";
                html = html + "  <tr>";
                html = html + "   <td class='fs-14 bold'>" + _p.pedf_cli_id.ToString("00000000") + "." + Html(_p.pedf_cli_nome) + "<br/>" + Html(_p.pedf_cli_fant) + "</td>";
                // Shows the CNPJ when it is present, otherwise the CPF.
                if (!Funcoes.Vazio(_c.cli_cnpj))
                {
                    html = html + "   <td class='bold right'>" + Html(_c.cli_cnpj) + "</td>";
                }
                else
                {
                    html = html + "   <td class='bold right'>" + Html(_c.cli_cpf) + "</td>";
                }
                html = html + "  </tr>";
                html = html + "  <tr>";
                html = html + "    <td>Endereço</td>";
                html = html + "    <td class='right'>Telefone</td>";
                html = html + "  </tr>";
                html = html + "  <tr>";
                html = html + "   <td class='fs-14 bold'>" + Html(_c.cli_endereco) + "</td>";
                html = html + "   <td class='bold right'>" + Html(_c.cli_fone_com) + "</td>";
                html = html + "  </tr>";
                html = html + "</tbody>";
                html = html + "</table>";

                html = html + "<hr/>";

                html = html + "<table class='table'>";
                html = html + "<tbody>";
                html = html + "  <tr>";
                html = html + "   <td>Descrição do Produto</td>";
                html = html + "   <td class='right'>Qtde</td>";
                html = html + "   <td class='right'>Preço</td>";
                html = html + "   <td class='right'>Desconto</td>";
                html = html + "   <td class='right'>Valor</td>";
                html = html + "  </tr>";

                // Narrows the full item table loaded above to the items of this order.
                _pedi = _pedi.Where(p => p.pedi_pedf_emp_id == _p.pedf_emp_id && p.pedi_pedf_id == _p.pedf_id).ToList();
                int i = 0;
                double _icm = 0, _ipi = 0, _sub = 0;
                foreach (PedidoItem _i in _pedi)
                {
                    // Each tax amount counts only when its rate is positive, and both substitution
                    // values (subs and icmr) add into _sub. For example, an item with aliq_subs 0
                    // and vlr_subs 5 adds nothing.
                    _icm = _icm + (_i.pedi_aliq_icms > 0 ? _i.pedi_vlr_icms : 0);
                    _ipi = _ipi + (_i.pedi_aliq_ipi > 0 ? _i.pedi_vlr_ipi : 0);
                    _sub = _sub + (_i.pedi_aliq_subs > 0 ? _i.pedi_vlr_subs : 0);
                    _sub = _sub + (_i.pedi_aliq_icmr > 0 ? _i.pedi_vlr_icmr : 0);

                    // Row index parity picks the style: even rows are plain and odd rows use the
                    // striped class.
                    if (i % 2 == 0)
                    {
                        html = html + "<tr>";
                    }
                    else
                    {
                        html = html + "<tr class='striped'>";
                    }
                    // With sREGRA_ABREV "S", the product's abbreviation from Produto replaces the
                    // item description. A missing product throws, and no page opens.
                    if (sREGRA_ABREV == "S")
                    {
                        Produto _pr = conn.Table<Produto>().FirstOrDefault(c => c.prod_emp_id == _i.pedi_prod_emp_id && c.prod_id == _i.pedi_prod_id);
                        html = html + "  <td class='fs-11'>" + Html(_pr.prod_abrev.Trim()) + "</td>";
                    }
                    else
                    {
                        html = html + "  <td class='fs-11'>" + Html(_i.pedi_prod_descr.Trim()) + "</td>";
                    }
                    // "###,###,##0.00" gives grouped values with two decimals, such as 1234.5
                    // shown as 1,234.50. The separators follow the current culture.
                    html = html + "  <td class='fs-11 right'>" + _i.pedi_qtde.ToString("###,###,##0.00") + " " + Html(_i.pedi_und_vda.Trim()) + "</td>";
                    html = html + "  <td class='fs-11 right'>" + _i.pedi_vlr_unit.ToString("###,###,##0.00") + "</td>";
                    html = html + "  <td class='fs-11 right'>" + _i.pedi_vlr_desc.ToString("###,###,##0.00") + "</td>";
                    html = html + "  <td class='fs-11 right'>" + _i.pedi_vlr_item.ToString("###,###,##0.00") + "</td>";
                    html = html + "</tr>";

                    i = i + 1;
                }

                html = html + "</tbody>";
                html = html + "</table>";

                html = html + "<hr/>";

                html = html + "<table class='table'>";
                html = html + "<tbody>";
                html = html + "  <tr>";
                html = html + "   <td class='left'>Descontos</td>";
                html = html + "   <td class='center'>Frete</td>";
                html = html + "   <td class='center'>VOLUMES</td>";
                html = html + "   <td class='right'>PESO</td>";
                html = html + "  </tr>";

                // Weight is the sum of unit weight times quantity. For example, 1.5 × 4 plus 0.25
                // × 8 gives 8.00.
                double _peso = _pedi.Sum(p => p.pedi_prod_peso * p.pedi_qtde);
                html = html + "  <tr>";
                html = html + "   <td class='left'>R$ 0.00</td>";
                html = html + "   <td class='center'>R$ 0.00</td>";
                html = html + "   <td class='center'>" + _p.pedf_vol_tot.ToString("#0.000") + "</td>";
                html = html + "   <td class='right'>" + _peso.ToString("###,###,###,##0.00") + "</td>";
                html = html + "  </tr>";

                html = html + "  <tr>";
                html = html + "   <td class='left'>ICMS</td>";
                html = html + "   <td class='center'>IPI</td>";
                html = html + "   <td class='center'>SUBST</td>";
                html = html + "   <td class='right'>TOTAL</td>";
                html = html + "  </tr>";

                // The total adds IPI and substitution to pedf_vlr_tot but leaves out ICMS, rounded
                // to six decimals before display. For example, 100 + 10 + 5 shows 115.00.
                double _tot = Math.Round((_p.pedf_vlr_tot + _ipi + _sub), 6);
                html = html + "  <tr>";
                html = html + "   <td class='left'>R$ " + _icm.ToString("###,###,###,##0.00") + "</td>";
                html = html + "   <td class='center'>R$ " + _ipi.ToString("###,###,###,##0.00") + "</td>";
                html = html + "   <td class='center'>R$ " + _sub.ToString("###,###,###,##0.00") + "</td>";
                html = html + "   <td class='right blue-text'>R$ " + _tot.ToString("###,###,###,##0.00") + "</td>";
                html = html + "  </tr>";

                html = html + "</tbody>";
                html = html + "</table>";

                html = html + "<hr/>";

                // Each notes block is written only when Funcoes.Vazio reports its field as
                // non-empty.
                if (!Funcoes.Vazio(_p.pedf_obs))
                {
                    html = html + "<p>Observações Pedido</p>";
                    html = html + "<p class='bold'>" + Html(_p.pedf_obs) + " </p>";
                }
                if (!Funcoes.Vazio(_p.pedf_obs_entr))
                {
                    html = html + "<p>Observações Entrega</p>";
                    html = html + "<p class='bold'>" + Html(_p.pedf_obs_entr) + " </p>";
                }
                if (!Funcoes.Vazio(_p.pedf_obs_nf))
                {
                    html = html + "<p>Observações NF</p>";
                    html = html + "<p class='bold'>" + Html(_p.pedf_obs_nf) + " </p>";
                }
                if (!Funcoes.Vazio(_p.pedf_obs_nf))
                {
                    html = html + "<p>Número Ordem de Compra</p>";
                    html = html + "<p class='bold'>" + Html(_p.pedf_oc_id) + " </p>";
                }

                html = html + "</body>";
                html = html + "</html>";

                // Hands the finished markup to WebBrowser with mode "H" and navigates to that
                // page.
                await Funcoes.NavigateTo(new WebBrowser("DETALHE DO PEDIDO", html, "H"));
            }
        }
        catch (Exception ep)
        {
        }
    }
}
