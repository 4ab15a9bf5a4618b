/*
 * Builds the order list for a page and handles editing or deleting a chosen order. Get_PEDF loads
 * the current company's (App.EMP) orders and clients, narrows them step by step, then writes the
 * total value, count and list into the page controls. EDITAR_PEDF sets App.PEDF and then App.CLI
 * before it opens the editor. EXCLUIR_PEDF may first ask the server to delete the order, then
 * deletes the items and the order locally and reloads through CONSULTAR.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using Microsoft.VisualBasic;
using System.Linq.Expressions;

namespace ZenroRix;

public partial class ConsPedido : ContentPage
{
    /// <summary>
    /// Any exception, such as a null nome at ToUpper, is swallowed and leaves the controls as they
    /// were. The vend filter is case-sensitive, while nome is matched with both sides uppercased.
    /// </summary>
    public void Get_PEDF(DateTime dta_ini, DateTime dta_fim, string nome, string vend = "")
    {
        try
        {
            nome = nome.ToUpper();
            // The first two characters choose the sort: "01" sorts by client or fantasy name, "02"
            // by descending pedf_id, and any other value keeps the name order from the join.
            string sPEDF_REGRA_ORD = Preferences.Get("pedf_order", "01");
            List<Cliente> _cli = DB.GetTable<Cliente>().Where(x => x.cli_emp_id == App.EMP.emp_id).ToList();
            List<Pedido> _lstPEDF = DB.GetTable<Pedido>().ToList();
            // Both dates are inclusive. pedf_dta_emis is parsed with DateTime.Parse on each
            // comparison, so one unparseable date throws and the whole refresh is abandoned.
            _lstPEDF = _lstPEDF.Where(p => p.pedf_emp_id == App.EMP.emp_id)
            .Where(p =>
               DateTime.Parse(p.pedf_dta_emis) >= dta_ini
            && DateTime.Parse(p.pedf_dta_emis) <= dta_fim).ToList();
            // The company's orders of the period, as the daily sales report (MONTAR_RDV) lists them.
            _pedf = _lstPEDF;
            // With the default empty vend, no seller filter is applied.
            if (!Funcoes.Vazio(vend.Trim())) {
                _lstPEDF = _lstPEDF.Where(p => p.pedf_vend_descr.Contains(vend)).ToList();

            }
            // Filter 1 keeps orders whose send flag is anything but "S", and filter 2 keeps only
            // "S".
            if (_situacao_fil == 1) _lstPEDF = _lstPEDF.Where(p => p.pedf_flg_send != "S").ToList();
            if (_situacao_fil == 2) _lstPEDF = _lstPEDF.Where(p => p.pedf_flg_send == "S").ToList();

            // This is an inner join, so orders whose client is not among the company's clients
            // drop out. flag_cor_sit is "Green" only when cli_situacao is 1.
            var _lstPEDF_F0 = _lstPEDF.Join(_cli, p => p.pedf_cli_id, c => c.cli_id, (p, c) => new
            {
                p.pedf_id
                , p.pedf_id_int
                , p.pedf_nr_ctrl_vda
                , p.pedf_fil_id
                , p.pedf_situacao
                , p.situacao_descr
                , p.frete_descr
                , p.pedf_tra_descr
                , p.situacao_cor
                , p.pedf_dta_emis
                , p.pedf_cli_cnpj
                , p.pedf_cli_nome
                , p.pedf_cli_fant
                , p.pedf_cidade
                , p.pedf_uf
                , p.pedf_opft_descr
                , p.pedf_fpg_descr
                , p.pedf_cvto_descr
                , p.pedf_vlr_tot
                , p.pedf_peso_tot
                , p.pedf_flg_send
                , p.pedf_flg_int
                , p.flag_cor
                , flag_cor_sit = c.cli_situacao == 1 ? "Green" : "DarkRed"
                    ,c.cli_situacao
                , cor = p.margem_cor
                , img_int = p.img_int
                , isSend = p.isSend
                , isNotSend = p.isNotSend
                , isPending = p.isPending
                , isScheduling = p.isScheduling
                , cli_detalhe = c.cli_detalhe



            }).OrderBy(o => o.pedf_cli_nome).ToList();

            if (!Funcoes.Vazio(nome.Trim()))
            {
                // Preference "01" matches the legal name, "02" the fantasy name, and any other
                // value either one. For example, nome "ana" becomes "ANA" and matches "MARIANA
                // LTDA".
                if (sREGRA_PREF_VIEW.Substring(0, 2) == "01")
                    _lstPEDF_F0 = _lstPEDF_F0.Where(p => p.pedf_cli_nome.ToUpper().Contains(nome.ToUpper())).ToList();
                else if (sREGRA_PREF_VIEW.Substring(0, 2) == "02")
                    _lstPEDF_F0 = _lstPEDF_F0.Where(p => p.pedf_cli_fant.ToUpper().Contains(nome.ToUpper())).ToList();
                else
                    _lstPEDF_F0 = _lstPEDF_F0.Where(p => p.pedf_cli_nome.ToUpper().Contains(nome.ToUpper()) ||
                                                       p.pedf_cli_fant.ToUpper().Contains(nome.ToUpper())).ToList();
            }


            if (_situacao_fil == 1) _lstPEDF_F0 = _lstPEDF_F0.Where(p => p.pedf_flg_send != "S").ToList();
            if (_situacao_fil == 2) _lstPEDF_F0 = _lstPEDF_F0.Where(p => p.pedf_flg_send == "S").ToList();
            if (_situacao_int >0)
            {
                // 1, 2 and 6 map to situations "P", "A" and "C". Any other positive value compares
                // pedf_flg_int with the number as text, so 3 keeps orders whose pedf_flg_int is
                // "3".
                if (_situacao_int == 1) _lstPEDF_F0 = _lstPEDF_F0.Where(p => p.pedf_situacao=="P").ToList();
                else if (_situacao_int == 2) _lstPEDF_F0 = _lstPEDF_F0.Where(p => p.pedf_situacao == "A").ToList();
                else if (_situacao_int == 6) _lstPEDF_F0 = _lstPEDF_F0.Where(p => p.pedf_situacao == "C").ToList();
                else
                {
                    string _flg_int = _situacao_int.ToString();
                    _lstPEDF_F0 = _lstPEDF_F0.Where(p => p.pedf_flg_int == _flg_int).ToList();
                }                
            }
                

            if (sPEDF_REGRA_ORD.Substring(0, 2) == "01")
            {
                if (sREGRA_PREF_VIEW.Substring(0, 2) == "01")
                    _lstPEDF_F0 = _lstPEDF_F0.OrderBy(o => o.pedf_cli_nome).ToList();
                else
                    _lstPEDF_F0 = _lstPEDF_F0.OrderBy(o => o.pedf_cli_fant).ToList();
            }
            // OrderByDescending replaces the earlier name order, so the newest pedf_id comes
            // first.
            if (sPEDF_REGRA_ORD.Substring(0, 2) == "02")
            {
                _lstPEDF_F0 = _lstPEDF_F0.OrderByDescending(o => o.pedf_id).ToList();
            }
            // When the setting is "02", cancelled orders are hidden, unless the situation filter 6
            // asks for exactly those.
            if (_situacao_int != 6 && sREGRA_PEDF_VIEW_CANC.Substring(0, 2) == "02")
            {
                _lstPEDF_F0 = _lstPEDF_F0.Where(p => p.pedf_situacao != "C").ToList();
            }

            // The totals are taken after every filter, so they match the rows the list shows.
            var _vlr_tot = _lstPEDF_F0.Sum(s => s.pedf_vlr_tot);
            var _qt = _lstPEDF_F0.Count();

            // The custom format uses the current culture's group and decimal separators and always
            // shows two decimals.
            lbTT.Text = "R$ " + _vlr_tot.ToString("###,###,###,###,##0.00");
            lbQT.Text = _qt.ToString("#0") + " Pedidos";

            // An empty result hides both labels and shows the not-found frame instead.
            lbTT.IsVisible = (_lstPEDF_F0.Count > 0 ? true : false);
            lbQT.IsVisible = (_lstPEDF_F0.Count > 0 ? true : false);
            fraNOT_FOUND.IsVisible = (_lstPEDF_F0.Count==0 ? true : false);
            lstPEDF.ItemsSource = _lstPEDF_F0.ToList();
        }
        catch (Exception e){}         
    }
    /// <summary>
    /// The order is looked up by company and id. If none is found, App.PEDF becomes null and the
    /// next query throws, which is logged to the console.
    /// </summary>
    private async void EDITAR_PEDF(int _id)
    {
        try
        {
            using (var conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                var _pedf = conn.Table<Pedido>().FirstOrDefault(p => p.pedf_emp_id == App.EMP.emp_id && p.pedf_id == _id);
                App.PEDF = _pedf;
                var _cli = conn.Table<Cliente>().FirstOrDefault(c => c.cli_emp_id == App.EMP.emp_id && c.cli_id == App.PEDF.pedf_cli_id);
                // A missing client makes FirstOrDefault return null, so this check throws into the
                // catch.
                if (_cli.cli_id > 0)
                {
                    // If another non-cancelled order of the same client has pedf_nr_ctrl_vda equal
                    // to this order's _token_org, the order counts as linked and editing is
                    // refused.
                    var _pedf_bonif = conn.Table<Pedido>().FirstOrDefault(p => p.pedf_emp_id == App.EMP.emp_id && p.pedf_cli_id == _cli.cli_id && p.pedf_nr_ctrl_vda== App.PEDF._token_org && p.pedf_situacao!="C");
                    if (_pedf_bonif != null)
                    {
                        await Funcoes.Mensagem(_message: "PEDIDO EXISTE VÍNCULOS DE BONIFICAÇÃO OU OUTROS !!!\nEDIÇÃO INVÁLIDA !!!", _title: "ATENÇÃO");
                        return;
                    }
                    App.CLI = _cli;
                    bool _flg_esp = (App.PEDF.pedf_flg_esp == "S" ? true : false);
                    // The editor starts with an empty item list, the special-order flag and true.
                    await Funcoes.NavigateTo(new EditarPedido(new List<PedidoItem>(), _flg_esp, true));
                }
            }
        }
        catch (Exception rr)
        {
            Console.WriteLine(rr.Message);
        }        
    }
    private async void EXCLUIR_PEDF(Pedido _pedf)
    {
        try
        {
            using (SQLite.SQLiteConnection conexao = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                // A positive pedf_pedf_id triggers a remote delete first; the local rows below are
                // removed when the server answers "true" or "false" (it does not hold the order).
                if (Funcoes.Get_Int(_pedf.pedf_pedf_id) > 0)
                {
                    var _s = await _db.Excluir_Pedido(_pedf.pedf_emp_id.ToString(), _pedf.pedf_pedf_id.ToString());
                    // "true" shows the server's message and goes on to the local delete. Any
                    // status other than "true" or "false" shows the message and stops.
                    if (_s.status == "true")
                    {
                        await Funcoes.Mensagem(_message: _s.message, _title: "ATENÇÃO");
                    }
                    else if (_s.status != "false")
                    {
                        await Funcoes.Mensagem(_message: _s.message, _title: "ATENÇÃO");
                        return;
                    }
                }
                // All items are read and then filtered in memory by company and order id. The
                // conexao connection is only used for this read, and the deletes go through DB.
                var _pedf_itens = conexao.Table<PedidoItem>().ToList();
                var _pedf_itens_f0 = _pedf_itens.Where(itm => itm.pedi_pedf_emp_id == _pedf.pedf_emp_id && itm.pedi_pedf_id == _pedf.pedf_id).ToList();
                foreach (var _itm in _pedf_itens_f0.ToList()) { var _itm_pedf = _itm; DB.Delete(ref _itm_pedf); }
                DB.Delete(ref _pedf);
            }
            // The reload runs after the connection is closed. An exception anywhere above is
            // swallowed and skips the reload.
            CONSULTAR();
        }
        catch (Exception e){} 
        
    }

}
