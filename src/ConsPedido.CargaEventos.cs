/*
 * Downloads orders from the cloud into the device's local SQLite tables, overlays their status
 * from the server, produces or shares an order PDF, and handles this page's toolbar, menu and
 * filter events. A cloud download wipes the local Pedido and PedidoItem tables, fetches headers
 * and items for the last 30 days through _db.Get_Data, and maps each OrcVda to a Pedido and each
 * OrcVdaP to a PedidoItem. It then calls CARGA_PEDF_STATUS(false) to update those orders. The
 * filter buttons set the shared _situacao_fil and _situacao_int fields and then call CONSULTAR.
 */
using System.Data.Common;
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using Newtonsoft.Json;
using SQLite;
namespace ZenroRix;

public partial class ConsPedido : ContentPage
{
    /// <summary>
    /// Needs the user's confirmation before anything is deleted, asking twice when unsent orders
    /// exist. Only the final message and CONSULTAR run once the download and mapping finish. An
    /// exception at any step is reported in a message, and whatever tables were already dropped
    /// stay dropped.
    /// </summary>
    private async Task CARGA_PEDF()
    {
        try
        {
            String _situacao;
            String result;
            string s = string.Empty;

            SQLite.SQLiteConnection conexao = new SQLite.SQLiteConnection(App.DatabaseLocation, true);
            // Counts orders whose send flag is anything but "S". All rows are loaded first and
            // then filtered in memory. Orders written by this method get "S", so right after a
            // download this count is zero.
            int _qtde = conexao.Table<ZenroRix.Models.Pedido>().ToList().Where(x => x.pedf_flg_send != "S").Count();
            if (_qtde > 0)
            {
                // This extra warning only appears when unsent orders exist. Declining it or the
                // next prompt returns before any table is touched.
                if (await Funcoes.Sn("ATENÇÃO", $"Existem {_qtde} pedidos pendentes de envio. Confirma o Download da Nuvem?  *** Essa ação excluirá TODOS os pedidos do dispositivo ***") == false)
                {
                    Funcoes.HidePopup();
                    return;
                }
            }
            if (await Funcoes.Sn("ATENÇÃO", "*** Essa ação Excluirá TODOS os pedidos do dispositivo *** Confirma o Download de Pedidos da Nuvem?  ") == false)
            {
                Funcoes.HidePopup();
                return;
            }

            // The wipe happens before the download, so a failed fetch below still leaves both
            // tables empty.
            conexao.DropTable<ZenroRix.Models.Pedido>();
            conexao.CreateTable<ZenroRix.Models.Pedido>();
            conexao.DropTable<ZenroRix.Models.PedidoItem>();
            conexao.CreateTable<ZenroRix.Models.PedidoItem>();

            // The date window runs from 30 days before now to today, both formatted as dd/MM/yyyy.
            // A run on day D sends dta_ini = D-30 and dta_fim = D.
            var dta_atu = DateTime.Now;
            dta_atu = dta_atu.AddDays(-30);
            var _dta_ini = dta_atu.ToString("dd/MM/yyyy");
            dta_atu = DateTime.Now;
            var _dta_fim = dta_atu.ToString("dd/MM/yyyy");

            // An empty value still sends the parameter, as "situacao=" with nothing after it.
            _situacao = "";

            Funcoes.ShowPopup("Aguarde. Sincronizando Dados...", "", true, true);

            s = await _db.Get_Data("orcvda", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}&dta_ini={_dta_ini}&dta_fim={_dta_fim}&situacao={_situacao}");
            List<OrcVda> _lista = JsonConvert.DeserializeObject<List<OrcVda>>(s);
            // The items request carries the same company, user and dates but no situacao
            // parameter.
            result = await _db.Get_Data("orcvdap", $"empresa={App.EMP.emp_id.ToString()}&usuario={App.USR.usr_id}&dta_ini={_dta_ini}&dta_fim={_dta_fim}");
            var _lista2 = JsonConvert.DeserializeObject<List<OrcVdaP>>(result);

            Funcoes.HidePopup();

            // Keeps a raw copy of the downloaded headers in OrcVda, replacing any earlier copy.
            conexao.DropTable<ZenroRix.Models.OrcVda>();
            conexao.CreateTable<ZenroRix.Models.OrcVda>();
            // _reg_lidos stays 0 when deserialization gives null. It becomes the "de" number in
            // the final message.
            int _reg_lidos = 0;
            if (_lista != null)
            {
                _reg_lidos = _lista.Count;
                // The second argument asks sqlite-net to run all the inserts in one transaction.
                conexao.InsertAll(_lista, true);
            }

            List<Pedido> _pedfl = new List<Pedido>();

            // Pedido is recreated here a second time, so it is empty before the mapped orders go
            // in.
            conexao.DropTable<ZenroRix.Models.Pedido>();
            conexao.CreateTable<ZenroRix.Models.Pedido>();
            int _reg_salvos = 0;
            if (_lista != null)
            {
                foreach (OrcVda item in _lista)
                {
                    ZenroRix.Models.Pedido pedido = new ZenroRix.Models.Pedido();
                    pedido.pedf_app_ver = item.orc_app_ver;
                    // Both flags are set to "S" so downloaded orders count as already sent and
                    // finished. That keeps them out of the pending count at the top of this
                    // method.
                    pedido.pedf_flg_send = "S";
                    pedido.pedf_flg_end = "S";
                    // Both tokens get the same control number.
                    pedido._token_org = item.orc_nr_ctrl;
                    pedido._token_ret = item.orc_nr_ctrl;
                    pedido.pedf_emp_id = item.orc_emp_id;
                    pedido.pedf_id = item.orc_id;
                    pedido.pedf_fil_id = item.orc_fil_id;
                    // pedf_pedf_id repeats orc_id. CARGA_PEDF_STATUS matches server status rows
                    // against this field and pedf_emp_id.
                    pedido.pedf_pedf_id = item.orc_id;
                    pedido.pedf_imei = item.orc_imei;
                    pedido.pedf_situacao = item.orc_situacao;
                    pedido.pedf_cli_emp_id = item.orc_cli_emp_id;
                    pedido.pedf_cli_id = item.orc_cli_id;
                    pedido.pedf_cli_ref_id = item.orc_cli_ref_id;
                    pedido.pedf_cli_cnpj = item.orc_cli_cnpj;
                    pedido.pedf_cli_nome = item.orc_cli_nome;
                    pedido.pedf_cli_fant = item.orc_cli_fant;
                    pedido.pedf_cidade = item.orc_cidade;
                    pedido.pedf_uf = item.orc_uf;
                    pedido.pedf_dta_emis = item.orc_dta_emis;
                    pedido.pedf_dta_entr = item.orc_dta_entr;
                    pedido.pedf_opft_emp_id = item.orc_opft_emp_id;
                    pedido.pedf_opft_id = item.orc_opft_id;
                    pedido.pedf_opft_tipo_fat = item.orc_opft_tipo_fat;
                    pedido.pedf_opft_descr = item.orc_opft_descr;
                    // The price table, payment form, payment term and seller company ids are all
                    // taken from the order's own orc_emp_id.
                    pedido.pedf_tprc_emp_id = item.orc_emp_id;
                    pedido.pedf_tprc_id = item.orc_tprc_id;
                    pedido.pedf_tprc_descr = item.orc_tprc_descr;
                    pedido.pedf_fpg_emp_id = item.orc_emp_id;
                    // The payment form id comes from orc_forma.
                    pedido.pedf_fpg_id = item.orc_forma;
                    pedido.pedf_fpg_descr = item.orc_fpg_descr;
                    pedido.pedf_cvto_emp_id = item.orc_emp_id;
                    pedido.pedf_cvto_id = item.orc_cvto_id;
                    pedido.pedf_cvto_descr = item.orc_cvto_descr;
                    pedido.pedf_vend_emp_id = item.orc_emp_id;
                    pedido.pedf_vend_id = item.orc_vend_id;
                    pedido.pedf_vend_descr = item.orc_vend_descr;
                    pedido.pedf_vlr_tot = item.orc_vlr_tot;
                    pedido.pedf_peso_tot = item.orc_peso_tot;
                    pedido.pedf_vol_tot = item.orc_vol_tot;
                    pedido.pedf_oc_id = item.orc_oc_id;
                    pedido.pedf_obs = item.orc_obs;
                    pedido.pedf_obs_nf = item.orc_obs_nf;
                    pedido.pedf_obs_entr = item.orc_obs_entr;
                    pedido.pedf_nr_ctrl_vda = item.orc_nr_ctrl_vda;
                    pedido.pedf_flg_prazo = item.orc_flg_prazo;
                    pedido.pedf_tipo_frete = item.orc_tipo_frete;
                    pedido.pedf_tfre_id = item.orc_tfre_id;
                    pedido.pedf_tfre_descr = item.orc_tfre_descr;
                    pedido.pedf_flg_frete = item.orc_flg_frete;
                    pedido.pedf_tra_emp_id = item.orc_tra_emp_id;
                    pedido.pedf_tra_descr = item.orc_tra_descr;
                    pedido.pedf_tra_id = item.orc_tra_id;
                    pedido.pedf_flg_retira = item.orc_flg_retira;
                    pedido.pedf_flg_fis = item.orc_flg_fis;
                    pedido.pedf_flg_int = item.orc_flg_int;
                    pedido.pedf_margem_cor = item.orc_margem_cor;
                    pedido.pedf_flg_esp = item.orc_flg_esp;
                    // Repeats the assignment made at the start of the loop, with the same value.
                    pedido.pedf_app_ver = item.orc_app_ver;
                    pedido.pedf_id_int = item.orc_id_int;
                    pedido.pedf_id_pai = item.orc_id_pai;
                    pedido.pedf_custom_fields = item.orc_custom_fields;
                    pedido.pedf_usr_id = item.orc_usr_id;
                    pedido.pedf_dta_cad = item.orc_dta_cad;
                    _pedfl.Add(pedido);
                }

                // InsertAll returns the number of rows inserted, which becomes the "Registros"
                // count in the final message.
                _reg_salvos = conexao.InsertAll(_pedfl, true);

                List<PedidoItem> _pedfi = new List<PedidoItem>();
                conexao.DropTable<ZenroRix.Models.PedidoItem>();
                conexao.CreateTable<ZenroRix.Models.PedidoItem>();
                // Every downloaded item is inserted, whether or not its header is in _lista. Items
                // link to their order only through pedi_pedf_emp_id and pedi_pedf_id.
                foreach (OrcVdaP orcvdap in _lista2.ToList())
                {
                    ZenroRix.Models.PedidoItem _pedi = new PedidoItem();
                    _pedi.pedi_pedf_emp_id = orcvdap.orcp_orc_emp_id;
                    _pedi.pedi_pedf_id = orcvdap.orcp_orc_id;
                    _pedi.pedi_tprc_emp_id = orcvdap.orcp_tprc_emp_id;
                    _pedi.pedi_tprc_id = orcvdap.orcp_tprc_id;
                    _pedi.pedi_prod_emp_id = orcvdap.orcp_prod_emp_id;
                    _pedi.pedi_prod_id = orcvdap.orcp_prod_id;
                    _pedi.pedi_prod_descr = orcvdap.orcp_prod_descr;
                    _pedi.pedi_prod_peso = orcvdap.orcp_prod_peso;
                    _pedi.pedi_und_vda = orcvdap.orcp_und_vda;
                    _pedi.pedi_qtde = orcvdap.orcp_qtde;
                    _pedi.pedi_qtde_a = orcvdap.orcp_qtde_a;
                    _pedi.pedi_vlr_tprc = orcvdap.orcp_vlr_tprc;
                    _pedi.pedi_vlr_tprc_h = orcvdap.orcp_vlr_tprc_h;
                    _pedi.pedi_vlr_unit = orcvdap.orcp_vlr_unit;
                    _pedi.pedi_vlr_unit_h = orcvdap.orcp_vlr_unit_h;
                    _pedi.pedi_pc_desc = orcvdap.orcp_pc_desc;
                    _pedi.pedi_pc_desc_h = orcvdap.orcp_pc_desc_h;
                    // The _o field starts as a copy of the discount percentage.
                    _pedi.pedi_pc_desc_o = orcvdap.orcp_pc_desc;
                    _pedi.pedi_vlr_desc = orcvdap.orcp_vlr_desc;
                    _pedi.pedi_aliq_icms = orcvdap.orcp_aliq_icms;
                    _pedi.pedi_vlr_icms = orcvdap.orcp_vlr_icms;
                    _pedi.pedi_aliq_icmr = orcvdap.orcp_aliq_icmr;
                    _pedi.pedi_vlr_icmr = orcvdap.orcp_vlr_icmr;
                    _pedi.pedi_aliq_subs = orcvdap.orcp_aliq_subs;
                    _pedi.pedi_vlr_subs = orcvdap.orcp_vlr_subs;
                    _pedi.pedi_aliq_ipi = orcvdap.orcp_aliq_ipi;
                    _pedi.pedi_vlr_ipi = orcvdap.orcp_vlr_ipi;
                    _pedi.pedi_aliq_pis = orcvdap.orcp_aliq_pis;
                    _pedi.pedi_vlr_pis = orcvdap.orcp_vlr_pis;
                    _pedi.pedi_aliq_cofins = orcvdap.orcp_aliq_cofins;
                    _pedi.pedi_vlr_cofins = orcvdap.orcp_vlr_cofins;
                    _pedi.pedi_vlr_frete = orcvdap.orcp_vlr_frete;
                    _pedi.pedi_vlr_frete_kg = orcvdap.orcp_vlr_frete_kg;
                    _pedi.pedi_vlr_seguro = orcvdap.orcp_vlr_seguro;
                    _pedi.pedi_vlr_suframa = orcvdap.orcp_vlr_suframa;
                    _pedi.pedi_vlr_item = orcvdap.orcp_vlr_item;
                    // The tax-inclusive value adds IPI, ICMR and SUBS only when their rate is
                    // above zero. For example, item 100, ipi rate 10 with value 10, icmr rate 0
                    // with value 5, and subs rate 2 with value 3 gives 100+10+3 = 113; the 5 is
                    // ignored.
                    double _vlr_imp = orcvdap.orcp_vlr_item;
                    if (orcvdap.orcp_aliq_ipi > 0) _vlr_imp = _vlr_imp + orcvdap.orcp_vlr_ipi;
                    if (orcvdap.orcp_aliq_icmr > 0) _vlr_imp = _vlr_imp + orcvdap.orcp_vlr_icmr;
                    if (orcvdap.orcp_aliq_subs > 0) _vlr_imp = _vlr_imp + orcvdap.orcp_vlr_subs;
                    _pedi.pedi_vlr_imposto = _vlr_imp;
                    _pedfi.Add(_pedi);

                }
                conexao.InsertAll(_pedfi, true);

                // Passing false suppresses that method's own message and CONSULTAR, so the user
                // sees one summary and the list is consulted once below.
                await CARGA_PEDF_STATUS(false);
            }

            // Reads as "Registros saved de read". Both numbers are 0 when no headers came back.
            await Funcoes.Mensagem("Registros " + _reg_salvos.ToString() + " de " + _reg_lidos.ToString() + " PEDIDOS SINCRONIZADOS !!!", "ATENÇÃO");

            conexao.Close();

            CONSULTAR();
        }
        catch (Exception erro)
        {
            Funcoes.HidePopup();
            await Funcoes.Mensagem("ERRO DE CARGA DE PEDIDOS. Verifique Conexão !!!" + erro.Message, "ATENÇÃO");
        }
    }

    /// <summary>
    /// Fetches order statuses for a window based on the page's date pickers and stores them in
    /// OrcVdaS. Each status row updates the local Pedido with the same company id and pedf_pedf_id.
    /// When lMens is true, as from the status button, it reports the count and calls CONSULTAR.
    /// When called from CARGA_PEDF it stays silent.
    /// </summary>
    private async Task CARGA_PEDF_STATUS(bool lMens)
    {
        try
        {
            using (SQLite.SQLiteConnection conexao = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                // OrcVdaS is recreated empty, so it ends up holding only this download's rows.
                conexao.DropTable<ZenroRix.Models.OrcVdaS>();
                conexao.CreateTable<ZenroRix.Models.OrcVdaS>();

                string s = string.Empty;

                // The start is the first day of the month before edDTA_INI, because the format
                // writes a literal "01". A start date in month 5 sends 01/04 of that year. A null
                // picker date makes .Value throw, which the catch reports.
                var data_Atu = edDTA_INI.Date.Value;
                data_Atu = data_Atu.AddMonths(-1);
                var _dta_ini = data_Atu.ToString("01/MM/yyyy");
                data_Atu = edDTA_FIM.Date.Value;
                var _dta_fim = data_Atu.ToString("dd/MM/yyyy");

                var _situa = "";

                Funcoes.ShowPopup("Aguarde.\nSincronizando Status", "", true, true);
                s = await _db.Get_Data("pedidostatus", $"empresa={App.EMP.emp_id}&usuario={App.USR.usr_id}&dta_ini={_dta_ini}&dta_fim={_dta_fim}&situacao={_situa}");
                // The popup is closed as soon as the response arrives, before parsing, so a parse
                // error is not shown behind it.
                Funcoes.HidePopup();

                List<OrcVdaS> _lista = JsonConvert.DeserializeObject<List<OrcVdaS>>(s);

                // Passes the downloaded rows to DB.InsertAll by reference.
                DB.InsertAll(ref _lista);

                int _regs = 0;
                List<Pedido> _pedfl = new List<Pedido>();

                foreach (var _item in _lista)
                {
                    // Takes the first local order with the same company id and pedf_pedf_id.
                    // Status rows with no local order are skipped and not counted.
                    ZenroRix.Models.Pedido _ped = conexao.Table<ZenroRix.Models.Pedido>().Where(x => (x.pedf_emp_id == _item.orcs_orc_emp_id && x.pedf_pedf_id == _item.orcs_orc_id)).FirstOrDefault();
                    if (_ped != null)
                    {
                        _ped.pedf_situacao = _item.orcs_orc_situacao;
                        // The integration id is stored as text, and the NF and Obs fields are
                        // joined into one message string.
                        _ped.pedf_id_int = _item.orcs_pedf_id.ToString();
                        _ped.pedf_flg_int = _item.orcs_situacao;
                        _ped.pedf_msg_int = "NF: " + _item.orcs_nf + " Obs: " + _item.orcs_obs;
                        _pedfl.Add(_ped);
                        _regs++;
                    }
                }
                // Calls DB.UpdateAll only when at least one order matched.
                if (_pedfl.Count > 0)
                {
                    DB.UpdateAll(ref _pedfl);
                }
                if (lMens) await Funcoes.Mensagem(_regs.ToString() + " PEDIDOS SINCRONIZADOS !!!", "ATENÇÃO");

                if (lMens) CONSULTAR();
            }
        }
        catch (Exception erro)
        {
            await Funcoes.Mensagem("ERRO DE CARGA DE STATUS DE PEDIDOS. Verifique Conexão !!!" + erro.Message, "ATENÇÃO");
        }
    }
    /// <summary>
    /// Looks up the order by the current company and the given id, then asks whether to print or
    /// share. For example, id 42 becomes Pedido_000042.pdf. The sharing flag passed to Compartilhar
    /// is true only for COMPARTILHAR. Any other answer passes false and does not open the launcher.
    /// Every exception, including a missing order reaching _pedf.pedf_id, ends the method with no
    /// message.
    /// </summary>
    private async Task COMPARTILHAR(int _pedf_id)
    {
        try
        {
            using (SQLite.SQLiteConnection conexao = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                var _pedf = conexao.Table<Pedido>().FirstOrDefault(p => p.pedf_emp_id == App.EMP.emp_id && p.pedf_id == _pedf_id);

                var _share_file = await Funcoes.Action("Geração de Arquivo", ["IMPRIMIR", "COMPARTILHAR"]);
                String filePath = "Pedido_" + _pedf.pedf_id.ToString("000000") + ".pdf";
                ShareContent shareContent = new ShareContent();
                var _file = await shareContent.Compartilhar(_pedf, filePath, sREGRA_ABREV, sREGRA_VIEW_FRETE, sMSG_FISCAL, _share_file == "COMPARTILHAR" ? true : false);
                if (_share_file == "IMPRIMIR")
                {
                    // For printing, the path returned by Compartilhar is opened as a Uri through
                    // the platform launcher.
                    await Launcher.OpenAsync(new Uri(_file));
                }
            }
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Does the same as BtNewPEDF_Clicked.
    /// </summary>
    private async void BtNEWToolbar_Clicked(object s, EventArgs e)
    {
        await NEW_PEDF();
    }

    private void BtFILTER_Clicked(object sender, EventArgs e)
    {
        // Shows or hides the filter panel on each click.
        fraFIL.IsVisible = !fraFIL.IsVisible;
    }

    private async void BtSYNC_Clicked(object sender, EventArgs e)
    {
        await CARGA_PEDF();
    }

    /// <summary>
    /// Passes true so the status sync shows its count and calls CONSULTAR.
    /// </summary>
    private async void BtSTATUS_Clicked(object sender, EventArgs e)
    {
        await CARGA_PEDF_STATUS(true);
    }

    private void BtMORE_Clicked(object sender, EventArgs e)
    {
        // Resetting to -1 lets the same menu option fire SelectedIndexChanged again. That reset
        // can fire DpMore_SelectedIndexChanged, which hides the picker, so showing it must come
        // after.
        dpMore.SelectedIndex = -1;
        dpMore.IsVisible = true;
        dpMore.Focus();
    }

    private void DpMore_SelectedIndexChanged(object sender, EventArgs e)
    {
        (sender as Picker).IsVisible = false;
        // Index 0 calls MONTAR_RDV(true) and index 1 calls MONTAR_RDV(false). The -1 from the
        // reset in BtMORE_Clicked only hides the picker.
        if ((sender as Picker).SelectedIndex == 0)
        {
            MONTAR_RDV(true);
        }
        if ((sender as Picker).SelectedIndex == 1)
        {
            MONTAR_RDV(false);
        }
    }

    private void DpEC_SelectedIndexChanged(object sender, EventArgs e)
    {
        // CONSULTAR runs only while lInit is true. Changes made while it is false do not trigger
        // it.
        if (lInit) CONSULTAR();
    }

    private async void BtNewPEDF_Clicked(object s, EventArgs e)
    {
        await NEW_PEDF();
    }

    private void BtAll_Clicked(object sender, EventArgs e)
    {
        // The three main filters put their own button in bold at size 16 and set _situacao_fil to
        // 0, 1 or 2. Each also clears _situacao_int to 0 before calling CONSULTAR.
        ResetButtonFilter();
        btAll.FontAttributes = FontAttributes.Bold;
        btAll.FontSize = 16;
        _situacao_fil = 0;
        _situacao_int = 0;
        pnStatus.IsVisible = false;
        CONSULTAR();
    }

    private void BtPend_Clicked(object sender, EventArgs e)
    {
        ResetButtonFilter();
        btPend.FontAttributes = FontAttributes.Bold;
        btPend.FontSize = 16;
        _situacao_fil = 1;
        _situacao_int = 0;
        pnStatus.IsVisible = false;
        CONSULTAR();
    }

    private void BtEnv_Clicked(object sender, EventArgs e)
    {
        ResetButtonFilter();
        btEnv.FontAttributes = FontAttributes.Bold;
        btEnv.FontSize = 16;
        _situacao_fil = 2;
        _situacao_int = 0;
        // Only this filter shows the status panel whose buttons set _situacao_int.
        pnStatus.IsVisible = true;
        CONSULTAR();
    }

    private void BtS1_Clicked(object sender, EventArgs e)
    {
        // Each BtSn handler sets _situacao_int to n and leaves _situacao_fil and the button styles
        // as they are.
        _situacao_int = 1;
        CONSULTAR();
    }

    private void BtS2_Clicked(object sender, EventArgs e)
    {
        _situacao_int = 2;
        CONSULTAR();
    }

    private void BtS4_Clicked(object sender, EventArgs e)
    {
        _situacao_int = 4;
        CONSULTAR();
    }

    private void BtS5_Clicked(object sender, EventArgs e)
    {
        _situacao_int = 5;
        CONSULTAR();
    }

    private void BtS6_Clicked(object sender, EventArgs e)
    {
        _situacao_int = 6;
        CONSULTAR();
    }

    private void BtS7_Clicked(object sender, EventArgs e)
    {
        _situacao_int = 7;
        CONSULTAR();
    }

    private void BtS8_Clicked(object sender, EventArgs e)
    {
        _situacao_int = 8;
        CONSULTAR();
    }

    private void BtS9_Clicked(object sender, EventArgs e)
    {
        _situacao_int = 9;
        CONSULTAR();
    }

    private void BtS10_Clicked(object sender, EventArgs e)
    {
        _situacao_int = 10;
        CONSULTAR();
    }
}
