/*
 * Sets up and tears down the service-order editor page: reads per-company rules from Parametro,
 * fills the pickers and checklists from the local SQLite database, and starts a blank order in
 * App.OS. Get_REGRAS and Get_COMBOS fill fields that New_OS then reads (the sREGRA_* values,
 * nFPG_ID and the picker item lists), so they must run before it. App.OS is the shared order:
 * New_OS replaces it, and Get_COMBOS marks checklist entries from its id. On leaving the page the
 * order is deleted with its child rows when its total is zero, or offered for saving while it is
 * still pending. Get_COMBOS shows its errors, New_OS has no handler, and the other methods catch
 * and discard exceptions.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using SQLite;
using System.Data;
using System.Net.NetworkInformation;


namespace ZenroRix;

public partial class EditarOrdemServ : TabbedPage
{
    protected override void OnAppearing()
    {
        base.OnAppearing();

  
    }

    /// <summary>
    /// This is async void, so nothing waits for the confirmation dialog or the save. Exceptions
    /// inside are caught below and never reach the caller.
    /// </summary>
    protected override async void OnDisappearing()
    {
        base.OnDisappearing();
        // A page pushed over the editor (the signature screen) is not leaving it.
        if (Navigation.NavigationStack.LastOrDefault() != this) return;
        try
        {
            // A zero total deletes the order unless REGRA_VLR is "S", which keeps zero-value
            // orders. A nonzero total goes to the save prompt instead.
            if (nVLR_TOT_OS == 0)
            {
                if (sREGRA_VLR != "S")
                {
                    EXCLUIR_OS();
                }
            }
            else
                if(App.OS.os_flg_end != "S")
            {
                // This is reached only with a nonzero total and an order whose os_flg_end is not
                // "S". The prompt appears only while the situation is still "P", the value New_OS
                // sets.
                if (App.OS.os_situacao == "P")
                {
                    if (await Funcoes.Sn("ATENÇÃO", $"ORDEM DE SERVIÇO NÃO SALVA AINDA. Confirma a Gravação do mesma?"))
                    {
                        await SALVAR_OS(true);
                    }
                }
            }
        }
        catch (Exception ex)
        {
        }

    }

    /// <summary>
    /// Deletes App.OS and each child row in the five OrdemServ tables whose order id matches it.
    /// Each table is read whole and filtered in memory, so the cost grows with table size rather
    /// than with the order's own row count. An exception stops the remaining deletes and is
    /// discarded without a message.
    /// </summary>
    void EXCLUIR_OS()
    {
        try
        {
            // Child rows are removed before the order itself, so no OrdemServB, M, E, D or P row
            // is left pointing at a deleted order id (a later new order may take the same id).
            using (SQLiteConnection db = new SQLiteConnection(App.DatabaseLocation, true))
            {
                var tB = db.Table<OrdemServB>().ToList().Where(i => i.osb_os_id == App.OS.os_id).ToList();
                foreach (var x in tB)
                {
                    // A foreach variable is read-only and cannot be passed by ref, hence the local
                    // copy d.
                    var d = x;
                    DB.Delete(ref d);
                }

                var tM = db.Table<OrdemServM>().ToList().Where(i => i.osm_os_id == App.OS.os_id).ToList();
                foreach (var x in tM)
                {
                    var d = x;
                    DB.Delete(ref d);
                }

                var tE = db.Table<OrdemServE>().ToList().Where(i => i.ose_os_id == App.OS.os_id).ToList();
                DB.DeleteAll(ref tE);
                var tD = db.Table<OrdemServD>().ToList().Where(i => i.osd_os_id == App.OS.os_id).ToList();
                DB.DeleteAll(ref tD);
                var tP = db.Table<OrdemServP>().ToList().Where(i => i.osp_os_id == App.OS.os_id).ToList();
                DB.DeleteAll(ref tP);

                // Passing App.OS by ref compiles only because it is a field, not a property. Any
                // reassignment made through the ref replaces the shared order for all later
                // readers.
                DB.Delete(ref App.OS);
            }
        }
        catch (Exception ex)
        {
        }
    }

 

    /// <summary>
    /// Rebuilds the payment-condition picker for the chosen payment form. The picker is first reset
    /// to the full tbCondVcto list. If the link table tbCondVctoF has any rows, it is then narrowed
    /// to the conditions linked to the form's fpg_id, copied with only id and description and
    /// sorted by description. Example: links (form 2, cond 5), (form 2, cond 7) and (form 3, cond
    /// 5) give conditions 5 and 7 for form 2. A form with no links leaves the picker empty and
    /// disabled. A null selection throws before the reset and leaves the picker as it was.
    /// </summary>
    void os_fpg_id_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            int nIdx = ((sender as Picker).SelectedItem as FormaPgto).fpg_id;
            os_cvto_id.ItemsSource = tbCondVcto;
            os_cvto_id.ItemDisplayBinding = new Binding("cvto_descr");
            os_cvto_id.SelectedIndex = 0;

            // With no link rows at all, every condition stays available and the picker's enabled
            // state is left untouched.
            if (tbCondVctoF.Count() > 0)
            {
                var arItemsSource = new List<CondVcto>();

                foreach (var c in tbCondVctoF)
                {
                    if (c.cvfp_fpg_id == nIdx)
                    {
                        // A condition linked twice to the same form is added twice.
                        var y = tbCondVcto.Where(x => x.cvto_id == c.cvfp_cvto_id).ToList();
                        foreach (var s in y)
                        {
                            arItemsSource.Add(new CondVcto { cvto_id = s.cvto_id, cvto_descr = s.cvto_descr });
                        }
                    }
                }


                arItemsSource = arItemsSource.OrderBy(y => y.cvto_descr).ToList();
                os_cvto_id.ItemsSource = arItemsSource;
                os_cvto_id.ItemDisplayBinding = new Binding("cvto_descr");

                if (arItemsSource.Count > 0)
                {
                    os_cvto_id.SelectedIndex = 0;
                    os_cvto_id.IsEnabled = true;
                }
                else
                {
                    os_cvto_id.IsEnabled = false;
                }
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Starts a blank order in App.OS with situation "P" and the current company and client, then
    /// resets the form. It casts os_vend_id.ItemsSource to List&lt;EstrCom&gt; and walks
    /// os_fpg_id.ItemsSource, so Get_COMBOS must have filled them. It reads sREGRA_VEND,
    /// sREGRA_FORMA and nFPG_ID from Get_REGRAS. There is no try, so a missing picker source or
    /// App.CLI throws to the caller.
    /// </summary>
    void New_OS()
    {
        os_id.Text = "NOVO";

       App.OS = new OrdemServ();
        App.OS.os_situacao = "P";
        App.OS.os_emp_id = App.EMP.emp_id;
        
        App.OS.os_cli_id = App.CLI.cli_id;
        App.OS.os_cli_nome = App.CLI.cli_fantasia;
     
        os_dta_emis.Date = DateTime.Now;
        os_dta_emis.Format = "dd/MM/yyyy";


        os_obs.Text = "";
        os_obs_defeito.Text = "";
        os_obs_diag.Text = "";
        os_obs_causa.Text = "";
        os_obs_solucao.Text = "";

        os_tipo.SelectedIndex = 0;
        os_tipo.IsEnabled = true;
        os_status.SelectedIndex = 0;
        os_status.IsEnabled = true;

        os_vend_id.SelectedIndex = 0;
        os_vend_id.IsEnabled = true;
        // The seller defaults to the client's cli_vend_id. The entry is matched by id, and its
        // description is passed to Funcoes.PosicionaPicker. With no match, index 0 stays.
        foreach (EstrCom x in os_vend_id.ItemsSource as List<EstrCom>)
        {
            if(x.ec_id == App.CLI.cli_vend_id)
            {
                Funcoes.PosicionaPicker(os_vend_id, x.ec_descr);
                break;
            }
        }

        // Only REGRA_VEND "3" locks the seller. The picker was already enabled above, so "1", "2",
        // any other value or a missing rule leave it editable.
        if (sREGRA_VEND == "1") os_vend_id.IsEnabled = true;
        if (sREGRA_VEND == "2") os_vend_id.IsEnabled = true;
        if (sREGRA_VEND == "3") os_vend_id.IsEnabled = false;

        os_opft_id.SelectedIndex = 0;

        os_cvto_id.SelectedIndex = 0;

        // With REGRA_FORMA "3", the payment form comes from the client's cli_forma when it is
        // above zero, and otherwise from the company default nFPG_ID. The index is counted while
        // walking the items. Example: for items with fpg_id 4, 9 and 12 and cli_forma 9, index 1
        // is selected. On a match, return ends New_OS, which has nothing after this block. Without
        // a match, no index is set here. Any other rule picks the first form.
        if (sREGRA_FORMA == "3")
        {
            if (App.CLI.cli_forma > 0)
            {
                int nIdx = -1;
                foreach (var c in os_fpg_id.ItemsSource)
                {
                    nIdx++;
                    if ((c as FormaPgto).fpg_id == App.CLI.cli_forma)
                    {
                        os_fpg_id.SelectedIndex = nIdx;
                        return;
                    }
                }
            }
            else
            {
                int nIdx = -1;
                foreach (var c in os_fpg_id.ItemsSource)
                {
                    nIdx++;
                    if ((c as FormaPgto).fpg_id == nFPG_ID)
                    {
                        os_fpg_id.SelectedIndex = nIdx;
                        return;
                    }
                }
            }
        }
        else
        {
            os_fpg_id.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Loads the company's rule codes into the sREGRA_* fields and default ids into the n*_ID
    /// fields. Numeric values go through Funcoes.Get_Int. Each value is a separate query on
    /// Parametro over one connection. An exception is discarded, so fields assigned before it hold
    /// new values and the rest keep their old ones.
    /// </summary>
    void Get_REGRAS()
    {
        try
        {
            using (SQLiteConnection db = new SQLiteConnection(App.DatabaseLocation, true))
            {
                // Each rule is read per company from Parametro, keyed by table and field. A missing
                // row leaves that rule empty.
                sREGRA_VEND = db.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_VEND")?.sys_valor;
                sREGRA_VLR = db.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "SERV" && p.sys_campo == "REGRA_VLR")?.sys_valor;
                sREGRA_TIPO = db.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "SERV" && p.sys_campo == "REGRA_TIPO")?.sys_valor;
                sREGRA_STATUS = db.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "SERV" && p.sys_campo == "REGRA_STATUS")?.sys_valor;
                sREGRA_FORMA = db.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_FORMA")?.sys_valor;
                sREGRA_GEO_PEDF = db.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_GEO_PEDF")?.sys_valor;

               
              
                nOPFT_ID = Funcoes.Get_Int(db.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "TPRC_ID")?.sys_valor);
                nFPG_ID = Funcoes.Get_Int(db.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "FORMA")?.sys_valor);
                nCVTO_ID = Funcoes.Get_Int(db.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "CVTO_ID")?.sys_valor);
                nTPRC_ID = Funcoes.Get_Int(db.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "TPRC_ID")?.sys_valor);
            }
        }
        catch (Exception ex)
        {
        }
    }
 
    /// <summary>
    /// Refreshes the product picker from edPROD_DESCR. It takes the current company's products
    /// sorted by description and narrows them to descriptions containing the typed text, regardless
    /// of case. Example: "filtro" matches "FILTRO DE AR" and "Pré-filtro". tbProd keeps the whole
    /// filtered list, but only the first 100 are shown. If a product has a null prod_descr and
    /// there is search text, the filter throws: tbProd keeps the unfiltered list and the picker is
    /// unchanged.
    /// </summary>
    void CarregarPROD()
    {
        try
        {
            tbProd = DB.GetTable<Produto>().Where(x => x.prod_emp_id == App.EMP.emp_id).OrderBy(c => c.prod_descr).ToList();

            if (!Funcoes.Vazio(edPROD_DESCR.Text))
            {
                tbProd = tbProd.Where(x => x.prod_descr.ToUpper().Contains(edPROD_DESCR.Text.ToUpper())).ToList();
            }

            dpProd.ItemsSource = tbProd.Take(100).ToList();
            dpProd.ItemDisplayBinding = new Binding("prod_descr");
            // Selects the first product, through -1 so that the price follows even when the index
            // was already 0. An empty result leaves nothing to select.
            dpProd.SelectedIndex = -1;
            dpProd.SelectedIndex = 0;
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Fills the pickers and the four checklists for the current company from the database. It
    /// keeps tbFormaPgto, tbCondVcto and tbCondVctoF in fields, where New_OS and the payment-form
    /// handler read them. Unlike the other loaders, it shows its error through Funcoes.Aviso.
    /// </summary>
    void Get_COMBOS()
    {
        try
        {
            using (SQLiteConnection db = new SQLiteConnection(App.DatabaseLocation, true))
            {
                var tOST = db.Table<OrdemServT>().OrderBy(e => e.ost_descr).ToList();
                os_tipo.ItemsSource = tOST;
                os_tipo.ItemDisplayBinding = new Binding("ost_descr");

                var tST = db.Table<TabGen>().Where(w => w.tb_tipo == "OS_STATUS").OrderBy(c => c.tb_descr).ToList();
                os_status.ItemsSource = tST;
                os_status.ItemDisplayBinding = new Binding("tb_descr");

                var tVEND = db.Table<EstrCom>().Where(e => e.ec_emp_id == App.EMP.emp_id && e.ec_tipo == 1).OrderBy(e => e.ec_descr).ToList();
                os_vend_id.ItemsSource = tVEND;
                os_vend_id.ItemDisplayBinding = new Binding("ec_descr");

                // Only operations with opft_tipo_fat 1, 3 or 15 are offered, in id order.
                var tOPFT = db.Table<OperFat>().Where(o => o.opft_emp_id == App.EMP.emp_id && (o.opft_tipo_fat == 1 || o.opft_tipo_fat == 3 || o.opft_tipo_fat == 15)).OrderBy(o => o.opft_id).ToList();
                os_opft_id.ItemsSource = tOPFT;
                os_opft_id.ItemDisplayBinding = new Binding("opft_descr");

                tbOperFatF = db.Table<OperFatF>().Where(c => c.opfp_opft_emp_id == App.EMP.emp_id ).OrderBy(c => c.opfp_fpg_id).ToList();
                tbFormaPgto = db.Table<FormaPgto>().Where(f => f.fpg_emp_id == App.EMP.emp_id).OrderBy(f => f.fpg_id).ToList();
                // Payment forms are narrowed to fpg_tipo 90 or descriptions containing COMODATO.
                // tbFormaPgto keeps only this narrowed list.
                tbFormaPgto = tbFormaPgto.Where(x => x.fpg_tipo == 90 || x.fpg_descr.ToUpper().Contains("COMODATO")).ToList();
                os_fpg_id.ItemsSource = tbFormaPgto;
                os_fpg_id.ItemDisplayBinding = new Binding("fpg_descr");

                tbCondVcto = db.Table<CondVcto>().Where(c => c.cvto_emp_id == App.EMP.emp_id).OrderBy(c => c.cvto_descr).ToList();
                os_cvto_id.ItemsSource = tbCondVcto;
                os_cvto_id.ItemDisplayBinding = new Binding("cvto_descr");

                tbCondVctoF = db.Table<CondVctoF>().Where(c => c.cvfp_cvto_emp_id == App.EMP.emp_id).OrderBy(c => c.cvfp_cvto_id).ToList();

                tbEqpt = db.Table<Equipamento>().OrderBy(c => c.eqpt_descr).ToList();

                tbMaob = db.Table<MaoObra>().OrderBy(c => c.maob_descr).ToList();
                dpMaob.ItemsSource = tbMaob;
                dpMaob.ItemDisplayBinding = new Binding("maob_descr");

                tbTprc = db.Table<TabPreco>().Where(x => x.tprc_emp_id == App.EMP.emp_id).OrderBy(c => c.tprc_descr).ToList();
                dpTprc.ItemsSource = tbTprc;
                dpTprc.ItemDisplayBinding = new Binding("tprc_descr");

                // This binds the full company product list. CarregarPROD replaces it with a
                // searchable list capped at 100.
                tbProd = db.Table<Produto>().Where(x => x.prod_emp_id == App.EMP.emp_id).OrderBy(c => c.prod_descr).ToList();
                dpProd.ItemsSource = tbProd;
                dpProd.ItemDisplayBinding = new Binding("prod_descr");

                tbDefeito = db.Table<TabGen>().Where(w => w.tb_tipo == "OS_DEFEITO").OrderBy(c => c.tb_descr).ToList();
                // An entry gets _flag true when an OrdemServD row links the current App.OS id to
                // its tb_tipo and tb_id, so the flags mirror the order's saved choices. An order
                // with no such rows leaves every flag false. There is one query per entry, and the
                // same pattern repeats for the three lists below.
                foreach(var i in tbDefeito)
                {
                    var tOSD = db.Table<OrdemServD>().Where(x => x.osd_os_id == App.OS.os_id && x.osd_tb_tipo == i.tb_tipo && x.osd_tb_id == i.tb_id).ToList();
                    if(tOSD.Count > 0)
                    {
                        i._flag = true;
                    }
                }
                lstDEFEITO.ItemsSource = tbDefeito;

                tbDiag = db.Table<TabGen>().Where(w => w.tb_tipo == "OS_DIAG").OrderBy(c => c.tb_descr).ToList();
                foreach (var i in tbDiag)
                {
                    var tOSD = db.Table<OrdemServD>().Where(x => x.osd_os_id == App.OS.os_id && x.osd_tb_tipo == i.tb_tipo && x.osd_tb_id == i.tb_id).ToList();
                    if (tOSD.Count > 0)
                    {
                        i._flag = true;
                    }
                }
                lstDIAG.ItemsSource = tbDiag;

                tbCausa = db.Table<TabGen>().Where(w => w.tb_tipo == "OS_CAUSA").OrderBy(c => c.tb_descr).ToList();
                foreach (var i in tbCausa)
                {
                    var tOSD = db.Table<OrdemServD>().Where(x => x.osd_os_id == App.OS.os_id && x.osd_tb_tipo == i.tb_tipo && x.osd_tb_id == i.tb_id).ToList();
                    if (tOSD.Count > 0)
                    {
                        i._flag = true;
                    }
                }
                lstCAUSA.ItemsSource = tbCausa;

                tbSolucao = db.Table<TabGen>().Where(w => w.tb_tipo == "OS_SOLUCAO").OrderBy(c => c.tb_descr).ToList();
                foreach (var i in tbSolucao)
                {
                    var tOSD = db.Table<OrdemServD>().Where(x => x.osd_os_id == App.OS.os_id && x.osd_tb_tipo == i.tb_tipo && x.osd_tb_id == i.tb_id).ToList();
                    if (tOSD.Count > 0)
                    {
                        i._flag = true;
                    }
                }
                lstSOLUCAO.ItemsSource = tbSolucao;
            }
        }
        catch (Exception ex)
        {
            Funcoes.Aviso(ex.Message);
        }
    }
}
