/*
 * Runs the actions of the per-order popup menu on the order query page: send, confirm, view,
 * schedule, clone and delete. Each handler works from the fields MENU_PEDIDO sets, and all but
 * clone close the popup before acting. Send, confirm and delete ask for confirmation and then hand
 * the work to the page's own methods. View and schedule re-read the order from the local SQLite
 * database by company and id, then build a web address with the user's tenant and credentials.
 * Clone writes a new order and copies of its items into local tables and refreshes the list
 * through CONSULTAR.
 */
using System.Text;
using System.Web;
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using SQLite;

namespace ZenroRix;

public partial class ConsPedido : ContentPage
{
    // The per-order menu's handlers act on the page (_pagina), the menu's popup and the order;
    // MENU_PEDIDO fills these fields when it builds the menu, before any handler can run.
    class MenuPedido
    {
        internal ConsPedido _pagina;
        internal CommunityToolkit.Maui.Views.Popup _popup;
        /// <summary>
        /// _pedf_id is the key that view and schedule use to re-read the row, while clone and
        /// delete use _pedf as loaded, so both must describe the same order.
        /// </summary>
        internal int _pedf_id;
        internal Pedido _pedf;

    #region PEDIDO
        
        internal async void ENVIAR_PEDIDO_CLICK(object sender, EventArgs e)
        {
            // Nothing happens unless the user confirms; the popup closes before the page's send
            // starts, so the menu is gone while it runs.
            if( await Funcoes.Sn("Atenção!!!","Confirma o Envio do Pedido?") == true)
            {
                _popup.Close();
                await _pagina.ENVIAR_PEDIDO(_pedf_id);
            }
        }

        internal async void CONFIRMAR_PEDIDO_CLICK(object sender, EventArgs e)
        {
            // The prompt warns that the order cannot be edited after confirmation; as with send,
            // the popup closes before the page method is awaited.
            if( await Funcoes.Sn("Atenção!!!","Após a Confirmação o Pedido não poderá ser editado."+"\n"+
                                              "Confirma o Faturamento do Pedido?") == true)
            {
                _popup.Close();
                await _pagina.CONFIRMAR_PEDIDO(_pedf_id);
            }
        }
        
        internal async void VISUALIZAR_CLICK(object sender, EventArgs e)
        {
            _popup.Close();

            using SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation);
          
            // This local _pedf shadows the field, so the row is read fresh, matched on the current
            // company and _pedf_id; when no row matches, the handler ends silently with the popup
            // already closed.
            var _pedf = conn.Table<Pedido>().FirstOrDefault(f => f.pedf_emp_id == App.EMP.emp_id && f.pedf_id == _pedf_id);
            if (_pedf != null)
            {
                // A positive pedf_id_int selects the order view; zero or less falls to the else
                // branch, which addresses the record by pedf_pedf_id instead.
                Int32 pedf_id_int  = Funcoes.Get_Int(_pedf.pedf_id_int);
                Int32 pedf_pedf_id = Funcoes.Get_Int(_pedf.pedf_pedf_id);
                
                {
                    if (pedf_id_int > 0)
                    {
                        Random rnd = new Random();
                        // Next excludes its upper bound, so rand runs from 100000 to 999998 and
                        // always has six digits.
                        Int32 nr_random = rnd.Next(100000, 999999);
                        String rand = nr_random.ToString();              

                        // The host is built from the user's tenant id; emp is padded to two digits
                        // (emp_id 3 gives "03") and the user's password is sent as tk.
                        var auth = $"https://{App.USR.usr_tenant_id}.erp-cloud.example/gestor/orc_vda_rastreio.aspx?" +
                                   $"db={App.USR.usr_tenant_id}" +
                                   $"&tk={App.USR.usr_senha}" +
                                   $"&id={pedf_id_int}" +
                                   $"&emp={App.EMP.emp_id.ToString("00")}"+
                                   $"&rand={rand}";

                        // The title pads the id to six digits, so 42 gives "Pedido 000042"; the
                        // "L" argument is passed to WebBrowser as it stands.
                        await Funcoes.NavigateTo(new WebBrowser("Pedido " + pedf_id_int.ToString("000000"), auth, "L"));                        
                    }
                    
                    else
                    {
                        Random rnd = new Random();
                        Int32 nr_random = rnd.Next(100000, 999999);
                        String rand = nr_random.ToString();              
                        
                        // Without an id the shared host is used, and the record is sent as orc
                        // from pedf_pedf_id rather than as id.
                        var auth = $"https://erp.erp-cloud.example/gestor/orc_vda_rastreio.aspx?" +
                                   $"db={App.USR.usr_tenant_id}" +
                                   $"&tk={App.USR.usr_senha}" +
                                   $"&orc={pedf_pedf_id}" +
                                   $"&emp={App.EMP.emp_id.ToString("00")}"+
                                   $"&rand={rand}";
                        
                        await Funcoes.NavigateTo(new WebBrowser("Orçamento " + pedf_pedf_id.ToString("000000"), auth, "L"));                        
                    }
                }
            }
        }

        internal async void AGENDAR_CLICK(object sender, EventArgs e)
        {
            _popup.Close();
            
            using SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation);
          
            var _pedf = conn.Table<Pedido>().FirstOrDefault(f => f.pedf_emp_id == App.EMP.emp_id && f.pedf_id == _pedf_id);
            if (_pedf != null)
            {
                Int32 pedf_id_int  = Funcoes.Get_Int(_pedf.pedf_id_int);
                
                
                // Scheduling is offered only for orders with a positive pedf_id_int; others get a
                // message and no page opens.
                if (pedf_id_int > 0)
                {
                    // The token is a semicolon-separated string of tenant (uppercased), email,
                    // password and a path ending in pedf_pedf_id, turned into ASCII bytes, then
                    // Base64, then URL-encoded, because Base64 output can contain characters such
                    // as + / and = that would break the query string.
                    var tk = HttpUtility.UrlEncode(Convert.ToBase64String(Encoding.ASCII.GetBytes($"db={App.TenantId.ToUpper()};email={App.USR.usr_email};password={App.USR.usr_senha};url=/agenda/6/{_pedf.pedf_pedf_id}")));
                    var auth = $"https://portal.erp-cloud.example/login/?handler=token&token={tk}";                
                    // On Android the address opens in the app's WebBrowser page; on other
                    // platforms it goes to the system launcher.
                    if (DeviceInfo.Platform == DevicePlatform.Android) 
                    {
                        await Funcoes.NavigateTo(new WebBrowser("Agendar Pedido " + _pedf.pedf_pedf_id.ToString("000000"), auth, "L"));
                    }
                    else
                    {
                        await Launcher.OpenAsync(new Uri(auth));
                    }
                }
                else
                {
                    await Funcoes.Mensagem("PEDIDO NÃO PODE SER AGENDADO!", "ATENÇÃO");
                }
            }
        }
        
        internal async void CLONAR_CLICK(object sender, EventArgs e)
        {
            // Unlike the other handlers, clone leaves the popup open, both when confirmed and when
            // declined.
            if(await Funcoes.Sn("CLONAR PEDIDO", "Confirma a Clonagem do Pedido?"))
            {
                // The source is the _pedf field as set when the menu was built, not a fresh read
                // from the database.
                var _pedf_org = _pedf;
                Pedido _pedf_new = new Pedido();

                // The new id is the table's highest pedf_id plus one, so a maximum of 41 gives 42;
                // the same idx also ties every copied item to the new order.
                Int32 idx = Funcoes.Get_Int(DB.GetTable<Pedido>().Max(x => x.pedf_id));
                    idx++;
                
                // The clone gets its own eight-character token instead of sharing the original's.
                _pedf_new._token_org = Funcoes.GerarToken(8);
                _pedf_new.pedf_emp_id = _pedf_org.pedf_emp_id;
                _pedf_new.pedf_id     = idx;
                _pedf_new.pedf_imei   = _pedf_org.pedf_imei;
                // Whatever the original's state, the clone starts with situacao "P" and send flag
                // "N".
                _pedf_new.pedf_situacao = "P";
                _pedf_new.pedf_flg_send = "N";
                _pedf_new.pedf_cli_emp_id = _pedf_org.pedf_cli_emp_id;
                _pedf_new.pedf_cli_id     = _pedf_org.pedf_cli_id;
                _pedf_new.pedf_cli_ref_id = _pedf_org.pedf_cli_ref_id;
                _pedf_new.pedf_cli_cnpj   = _pedf_org.pedf_cli_cnpj;
                _pedf_new.pedf_cli_nome   = _pedf_org.pedf_cli_nome;
                _pedf_new.pedf_cli_fant   = _pedf_org.pedf_cli_fant;
                _pedf_new.pedf_cidade     = _pedf_org.pedf_cidade;
                _pedf_new.pedf_uf         = _pedf_org.pedf_uf;
                // Issue and delivery dates both become today in day/month/year form, while
                // dta_cad, copied further down, keeps the original's value.
                _pedf_new.pedf_dta_emis   = DateTime.Now.ToString("dd/MM/yyyy");
                _pedf_new.pedf_dta_entr   = DateTime.Now.ToString("dd/MM/yyyy");
                _pedf_new.pedf_opft_emp_id = _pedf_org.pedf_opft_emp_id;
                _pedf_new.pedf_opft_id     = _pedf_org.pedf_opft_id;
                _pedf_new.pedf_opft_tipo_fat = _pedf_org.pedf_opft_tipo_fat;
                _pedf_new.pedf_opft_descr  = _pedf_org.pedf_opft_descr;
                _pedf_new.pedf_tprc_emp_id = _pedf_org.pedf_tprc_emp_id;
                _pedf_new.pedf_tprc_id     = _pedf_org.pedf_tprc_id;
                _pedf_new.pedf_tprc_descr  = _pedf_org.pedf_tprc_descr;
                _pedf_new.pedf_fpg_emp_id  = _pedf_org.pedf_fpg_emp_id;
                _pedf_new.pedf_fpg_id      = _pedf_org.pedf_fpg_id;
                _pedf_new.pedf_fpg_descr   = _pedf_org.pedf_fpg_descr;
                _pedf_new.pedf_cvto_emp_id = _pedf_org.pedf_cvto_emp_id;
                _pedf_new.pedf_cvto_id     = _pedf_org.pedf_cvto_id;
                _pedf_new.pedf_cvto_descr  = _pedf_org.pedf_cvto_descr;
                _pedf_new.pedf_vend_emp_id = _pedf_org.pedf_vend_emp_id;
                _pedf_new.pedf_vend_id     = _pedf_org.pedf_vend_id;
                _pedf_new.pedf_vend_descr  = _pedf_org.pedf_vend_descr;
                _pedf_new.pedf_flg_prazo   = _pedf_org.pedf_flg_prazo;
                _pedf_new.pedf_tipo_frete  = _pedf_org.pedf_tipo_frete;
                _pedf_new.pedf_flg_frete   = _pedf_org.pedf_flg_frete;
                _pedf_new.pedf_tfre_id     = _pedf_org.pedf_tfre_id;
                _pedf_new.pedf_tfre_descr  = _pedf_org.pedf_tfre_descr;
                _pedf_new.pedf_tra_emp_id  = _pedf_org.pedf_tra_emp_id;
                _pedf_new.pedf_tra_descr   = _pedf_org.pedf_tra_descr;
                _pedf_new.pedf_tra_id      = _pedf_org.pedf_tra_id;
                _pedf_new.pedf_flg_retira  = _pedf_org.pedf_flg_retira;
                _pedf_new.pedf_flg_fis     = _pedf_org.pedf_flg_fis;
                _pedf_new.pedf_vlr_tot     = _pedf_org.pedf_vlr_tot;
                _pedf_new.pedf_vol_tot     = _pedf_org.pedf_vol_tot;
                _pedf_new.pedf_peso_tot    = _pedf_org.pedf_peso_tot;
                _pedf_new.pedf_oc_id       = _pedf_org.pedf_oc_id;
                _pedf_new.pedf_obs         = _pedf_org.pedf_obs;
                _pedf_new.pedf_obs_nf      = _pedf_org.pedf_obs_nf;
                _pedf_new.pedf_obs_entr    = _pedf_org.pedf_obs_entr;
                // pedf_id_pai stores the original's id, which links the clone back to its source.
                _pedf_new.pedf_id_pai      = _pedf_org.pedf_id;
                _pedf_new.pedf_custom_fields = _pedf_org.pedf_custom_fields;
                _pedf_new.pedf_usr_id      = _pedf_org.pedf_usr_id;
                _pedf_new.pedf_dta_cad     = _pedf_org.pedf_dta_cad;
             
                // The order row is written before its items; the ref argument lets Insert return
                // the stored object.
                DB.Insert<Pedido>(ref _pedf_new);    
                    
                
                
                // The whole item table is loaded into memory and then filtered by the original's
                // company and id, so the cost grows with all items, not only this order's.
                var i_list = DB.GetTable<PedidoItem>().ToList().Where(i => i.pedi_pedf_emp_id == _pedf_org.pedf_emp_id && 
                                                                           i.pedi_pedf_id == _pedf_org.pedf_id).ToList();
                foreach (var i in i_list)
                {
                    PedidoItem _pedi     = new PedidoItem();
                     
                    // The company comes from the source item, but the order id is replaced with
                    // idx so the item belongs to the clone.
                    _pedi.pedi_pedf_emp_id = i.pedi_pedf_emp_id;
                    _pedi.pedi_pedf_id    = idx;
                    _pedi.pedi_tprc_emp_id = i.pedi_tprc_emp_id;
                    _pedi.pedi_tprc_id     = i.pedi_tprc_id;
                    _pedi.pedi_prod_emp_id = i.pedi_prod_emp_id;
                    _pedi.pedi_prod_id     = i.pedi_prod_id;
                    _pedi.pedi_prod_descr  = i.pedi_prod_descr;
                    _pedi.pedi_prod_peso   = i.pedi_prod_peso;
                    _pedi.pedi_und_vda     = i.pedi_und_vda;
                    _pedi.pedi_qtde        = i.pedi_qtde;
                    _pedi.pedi_vlr_tprc    = i.pedi_vlr_tprc;
                    _pedi.pedi_vlr_unit    = i.pedi_vlr_unit;
                    _pedi.pedi_pc_desc     = i.pedi_pc_desc;
                    _pedi.pedi_pc_desc_o   = i.pedi_pc_desc_o;
                    _pedi.pedi_vlr_desc    = i.pedi_vlr_desc;
                    _pedi.pedi_vlr_icms    = i.pedi_vlr_icms;
                    _pedi.pedi_vlr_icmr    = i.pedi_vlr_icmr;
                    _pedi.pedi_vlr_subs    = i.pedi_vlr_subs;
                    _pedi.pedi_vlr_ipi     = i.pedi_vlr_ipi;
                    _pedi.pedi_vlr_pis     = i.pedi_vlr_pis;
                    _pedi.pedi_vlr_cofins  = i.pedi_vlr_cofins;
                    _pedi.pedi_vlr_frete   = i.pedi_vlr_frete;
                    _pedi.pedi_vlr_frete_kg= i.pedi_vlr_frete_kg;
                    _pedi.pedi_vlr_seguro  = i.pedi_vlr_seguro;
                    _pedi.pedi_vlr_suframa = i.pedi_vlr_suframa;
                    
                    // Each item is inserted separately, so a failure partway leaves the new order
                    // with only some of its items.
                    DB.Insert<PedidoItem>(ref _pedi);
                }
                
                await Funcoes.Mensagem("PEDIDO CLONADO", "ATENÇÃO");
                // The list is refreshed only after the user dismisses the message, so the clone
                // shows up in the query.
                _pagina.CONSULTAR();
            }
        }
        internal async void EXCLUIR_PEDIDO_CLICK(object sender, EventArgs e)
        {
            // The bonus check runs before any confirmation; a blocked delete shows its message and
            // leaves the popup open.
            if(_pagina.VER_PEDF_BONIFICACAO(_pedf))
            {
                await Funcoes.Mensagem("EXCLUSÃO INVÁLIDA. PEDIDO TEM BONIFICAÇÃO VINCULADA !!!", "ATENÇÃO");
                return;
            }

            if (await Funcoes.Sn("EXCLUIR PEDIDO", "Confirma a Exclusão do Pedido?"))
            {
                _popup.Close();
                // The popup is closed first, and EXCLUIR_PEDF is called without await, so the
                // handler does not wait for the delete to finish.
                _pagina.EXCLUIR_PEDF(_pedf);
            }
        }
        
    #endregion
    }
}
