/*
 * Drives the order-query page. OnAppearing loads the company's rule values and the sales-structure
 * picker, then sets lInit and runs CONSULTAR. The date pickers, the search box and the picker also
 * call CONSULTAR, which turns the current filters into a Get_PEDF call. MENU_PEDIDO builds a popup
 * of actions for one order and passes most of them to a MenuPedido object that shares the page,
 * the popup and the order. Several actions depend on isConnected and on the cached rule fields,
 * such as sREGRA_VIEW_FRETE.
 */
using ZenroRix.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using SQLite;
using System.Net.NetworkInformation;

namespace ZenroRix;

public partial class ConsPedido : ContentPage
{
    /// <summary>
    /// Clears bold and sets size 12 on the three filter buttons, so a caller can then highlight
    /// only the chosen one. The catch rethrows, so errors still reach the caller.
    /// </summary>
    private void ResetButtonFilter()
    {
        try
        {
            btAll.FontAttributes = FontAttributes.None;
            btAll.FontSize = 12;

            btPend.FontAttributes = FontAttributes.None;
            btPend.FontSize = 12;

            btEnv.FontAttributes = FontAttributes.None;
            btEnv.FontSize = 12;
        }
        catch (Exception) { throw; }
    }

    /// <summary>
    /// Builds and shows a popup of actions for the order with this id. If no order matches, nothing
    /// opens. Any exception is swallowed, so the list stays usable.
    /// </summary>
    private async Task MENU_PEDIDO(int _pedf_id)
    {
        try
        {
            // The order is read once here; Visualizar, Clonar and Excluir act on this same instance,
            // the other actions read the order again by its id.
            var _pedf = DB.GetTable<Pedido>().FirstOrDefault(fp => fp.pedf_id == _pedf_id);
            if (_pedf is null)
                return;
            // Visibility of each button comes from these flags, read once when the menu opens; a
            // status change made while the popup is open does not update them.
            bool _isSend = _pedf.isSend;
            bool _isNotSend = _pedf.isNotSend;
            bool _isPending = _pedf.isPending;
            bool _isSchedulade = _pedf.isPending;

            // Create the popup
            var _popup = new CommunityToolkit.Maui.Views.Popup();
            _popup.CanBeDismissedByTappingOutsideOfPopup = true;
            // MenuPedido gets the page, the popup, the id and the order, so its handlers can close
            // the popup and act on this page.
            var _menu = new MenuPedido { _pagina = this, _popup = _popup, _pedf_id = _pedf_id, _pedf = _pedf };

            var btEDIT = new Button { ImageSource = "edit.png", Text = "Visualizar", Margin = 2 };
            btEDIT.Clicked += async (s, e) =>
            {
                // The popup is closed first, so it does not stay over the editing screen that
                // EDITAR_PEDF opens.
                _popup.Close();
                // App.CLI is set to the order's customer, matched on both company id and customer
                // id, before editing. It becomes null when no such customer row exists.
                App.CLI = DB.GetTable<Cliente>().Where(c => c.cli_emp_id == _pedf.pedf_cli_emp_id && c.cli_id == _pedf.pedf_cli_id).FirstOrDefault() ?? null;
                EDITAR_PEDF(_pedf.pedf_id);
            };

            // Enviar is shown only for orders not yet sent, and it is disabled while isConnected
            // is false.
            var btSEND = new Button { ImageSource = "upload.png", Text = "Enviar", Margin = 2, IsEnabled = isConnected, IsVisible = _isNotSend };
            btSEND.Clicked += _menu.ENVIAR_PEDIDO_CLICK;

            var btCONFIRMAR = new Button { ImageSource = "check.png", Text = "Confirmar", Margin = 2, IsEnabled = isConnected, IsVisible = _isPending } ;
            btCONFIRMAR.Clicked += _menu.CONFIRMAR_PEDIDO_CLICK;

            var btSCHEDULE = new Button { ImageSource = "add_agenda.png", Text = "Agendar", Margin = 2, IsEnabled = isConnected, IsVisible = _isSchedulade };
            btSCHEDULE.SetBinding(Button.CommandParameterProperty, "pedf_id");
            btSCHEDULE.Clicked += _menu.AGENDAR_CLICK;

            // Compartilhar and Imprimir both call COMPARTILHAR with the same id. Compartilhar
            // appears only for sent orders, while Imprimir sets no IsVisible and so shows for
            // every order.
            var btSHARE = new Button { ImageSource = "share.png", Text = "Compartilhar", Margin = 2, IsVisible = _isSend };
            btSHARE.Clicked += async (s, e) =>
            {
                _popup.Close();
                await COMPARTILHAR(_pedf.pedf_id);
            };

            // Rastrear is shown only for sent orders and needs a connection. The rule check
            // happens after the tap, so the button appears even when tracking is not allowed.
            var btTRACE = new Button { ImageSource = "shipping.png", Text = "Rastrear", Margin = 2, IsEnabled = isConnected, IsVisible = _isSend };
            btTRACE.Clicked += async (s, e) =>
            {
                _popup.Close();
                // Tracking is gated by the company's REGRA_VIEW_FRETE rule; only "S" opens the
                // order's tracking page.
                if (sREGRA_VIEW_FRETE == "S")
                {
                    _menu.VISUALIZAR_CLICK(s, e);
                }
                else await DisplayAlert("AVISO", "*** RASTREIO NÃO PERMITIDO ***", "OK");
            };

            var btCLONE = new Button { ImageSource = "clone.png", Text = "Clonar", Margin = 2 };
            btCLONE.Clicked += async (s, e) =>
            {
                _popup.Close();
                _menu.CLONAR_CLICK(s, e);
            };

            var btPRINT = new Button { ImageSource = "report.png", Text = "Imprimir", Margin = 2 };
            btPRINT.Clicked += async (s, e) =>
            {
                _popup.Close();
                await COMPARTILHAR(_pedf.pedf_id);
            };

            // Excluir and Clonar set no IsVisible, so they are offered for every status.
            var btDELETE = new Button { ImageSource = "delete.png", Text = "Excluir", Margin = 2 };
            btDELETE.Clicked += async (s, e) =>
            {
                _popup.Close();
                _menu.EXCLUIR_PEDIDO_CLICK(s, e);
            };

            // Layout
            var layout = new VerticalStackLayout
            {
                Children = { btEDIT, btSEND, btCONFIRMAR, btSCHEDULE, btSHARE, btTRACE, btCLONE, btPRINT, btDELETE },
                Spacing = 5,
                Padding = new Thickness(5),
                WidthRequest = 250,
                VerticalOptions = LayoutOptions.Center
            };

            // The content is assigned before ShowPopupPage, so the popup shows with its buttons in
            // place.
            _popup.Content = layout;
            Aplicacao.Funcoes.ShowPopupPage(_popup);
        }
        catch (Exception)
        {
            
        }
    }

    /// <summary>
    /// Rules and the sales-structure picker are loaded on every appearance; lInit is set after them so
    /// CONSULTAR ignores the picker and date events fired while loading, then the list is read again.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        try
        {            
            Get_REGRAS();
            CarregarEC();
            lInit = true;
            CONSULTAR();
        }
        catch (Exception) { }
    }

    private void CarregarEC()
    {
        try
        {
            // Each call opens its own connection, and the using block disposes of it at the end.
            using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation, true))
            {
                var _ec = conn.Table<EstrCom>().Where(c => c.ec_emp_id == App.EMP.emp_id && c.ec_tipo == 1).OrderBy(c => c.ec_descr).ToList();
                _ec.Insert(0, new EstrCom { ec_id = 0, ec_descr = "TODOS" });
                
                dpEC.ItemsSource = _ec;
                dpEC.ItemDisplayBinding = new Binding("ec_descr");
                dpEC.SelectedIndex = 0;
                dpEC.IsVisible = _ec.Count > 1;
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Caches the company's "PMOB" parameters in fields that other handlers read, such as
    /// sREGRA_VIEW_FRETE for tracking. Each field is a separate query. When a row is missing, the
    /// ?. operator hands null to Get_Str. If an error occurs, the fields not yet assigned keep
    /// their earlier values.
    /// </summary>
    private void Get_REGRAS()
    {
        try
        {
            using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation, true))
            {
                sREGRA_SITUACAO = Aplicacao.Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_SITUACAO")?.sys_valor);
                sREGRA_TPRC = Aplicacao.Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_TPRC")?.sys_valor);
                sREGRA_FORMA = Aplicacao.Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_FORMA")?.sys_valor);
                sREGRA_CVTO = Aplicacao.Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_CVTO")?.sys_valor);
                sREGRA_PRECO = Aplicacao.Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_PRECO")?.sys_valor);
                sREGRA_FRAC = Aplicacao.Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_FRAC")?.sys_valor);
                sREGRA_ABREV = Aplicacao.Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_ABREV")?.sys_valor);
                sREGRA_VIEW_FRETE = Aplicacao.Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_VIEW_FRETE")?.sys_valor);
                sREGRA_BON = Aplicacao.Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_BON")?.sys_valor);
                sREGRA_PGTO = Aplicacao.Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_PGTO")?.sys_valor);
                sREGRA_IMPOSTO = Aplicacao.Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_IMPOSTO")?.sys_valor);
                sREGRA_ESTOQUE = Aplicacao.Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_ESTOQUE")?.sys_valor);
                sMSG_FISCAL = Aplicacao.Funcoes.Get_Str(conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "MSG_FISCAL")?.sys_valor);
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Changing either date reruns the query with all current filters. Before lInit is set,
    /// CONSULTAR ignores the call.
    /// </summary>
    private void EdDTA_INI_DateSelected(object sender, DateChangedEventArgs e)
    {
        CONSULTAR();
    }

    private void EdDTA_FIM_DateSelected(object sender, DateChangedEventArgs e)
    {
        CONSULTAR();
    }

    /// <summary>
    /// Queries only at more than three characters or when the box is empty. For example, "ab" does
    /// nothing, "abcd" queries, and clearing the box queries again with empty text.
    /// </summary>
    private void EdFIND_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (edFIND.Text.Length > 3)
            CONSULTAR();

        if (edFIND.Text.Length == 0)
            CONSULTAR();
    }  
    
    /// <summary>
    /// Refresh goes through CARGA_PEDF instead of CONSULTAR.
    /// </summary>
    private async void BtREFRESH_Clicked(object sender, EventArgs e)
    {
        await CARGA_PEDF();
    }

    private void BtNEW_Clicked(object sender, EventArgs e)
    {
    }
    
    /// <summary>
    /// Starts a new order: App.CLI is reset to an empty Cliente, then the customer query page opens
    /// with the "pedido" argument. Errors are swallowed.
    /// </summary>
    public async Task NEW_PEDF()
    {
        try
        {
            App.CLI = new Cliente();
            await Aplicacao.Funcoes.NavigateTo(new ConsCliente("", "pedido"));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Returns at once until OnAppearing sets lInit. After that, it sends both dates, the search
    /// text and the chosen structure's description to Get_PEDF.
    /// </summary>
    public void CONSULTAR()
    {
        if (!lInit)            
            return;
        
        try
        {
            string sEC = "";
            if (dpEC.SelectedItem is not null)
                sEC = (dpEC.SelectedItem as EstrCom).ec_descr;

            if (sEC == "TODOS")
                sEC = "";

            // If either date is null, Value throws, and the empty catch drops this query without a
            // message.
            Get_PEDF(edDTA_INI.Date.Value, edDTA_FIM.Date.Value, edFIND.Text, sEC);
        }
        catch (Exception)
        {
        }
    }
}
