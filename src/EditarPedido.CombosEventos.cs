/*
 * Detects promotional combos in the order being edited, creates the extra orders they grant, and
 * handles the page's buttons and pickers. After the save button stores the order, VER_COMBO is run
 * for billing types 1 and 21. It reads App.PEDF's items from SQLite and tests each unexpired
 * combo's rule rows against the summed item quantities. It then passes the products of every
 * matching combo, scaled by the smallest multiple reached, to GERAR_PEDIDO, which writes a new
 * child order and its items. The other handlers switch tabs, refresh the product search,
 * recalculate freight, and save or delete items.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using System.Security.Cryptography;
using SQLite;
using System.Linq;
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Accessibility;
using static System.Net.WebRequestMethods;

using System.Net.Http;
using System.Net.Mail;
using Newtonsoft.Json;
using System.Text.Json;
using System.Net;
using System.Net.NetworkInformation;

namespace ZenroRix;


public partial class EditarPedido : TabbedPage
{
    /// <summary>
    /// Returns true only when at least one combo matched and GERAR_PEDIDO reported success. Any
    /// exception, such as an unparseable validity date or a missing lookup row, is logged and
    /// yields false.
    /// </summary>
    public bool VER_COMBO()
    {
        bool pRetorno = false;

        try
        {
            // The operation id stays fixed and selects which combo rows are rules. The payment and
            // due-condition ids are replaced by each combo's own values inside the loop.
            int nPEDF_TPRC_ID = App.PEDF.pedf_tprc_id;
            int nPEDF_OPFT_ID = App.PEDF.pedf_opft_id;
            int nPEDF_FPG_ID = App.PEDF.pedf_fpg_id;
            int nPEDF_CVTO_ID = App.PEDF.pedf_cvto_id;
            List<PedidoItem> _LstPedIt;
            List<TabCombo> _LstTCbo;
            List<TabComboP> _LstTCboP;
            Pedido _Pedi_org;

            using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation, true))
            {
                _LstPedIt = conn.Table<PedidoItem>().Where(t => t.pedi_pedf_emp_id == App.PEDF.pedf_emp_id && t.pedi_pedf_id == App.PEDF.pedf_id).ToList();

                _LstTCbo = conn.Table<TabCombo>().Where(t => t.cbo_emp_id == App.PEDF.pedf_emp_id && t.cbo_tprc_emp_id == App.PEDF.pedf_emp_id && t.cbo_tprc_id == nPEDF_TPRC_ID).ToList();
                // Validity dates are stored as text and parsed with the current culture. A combo
                // stays eligible only while its date is strictly later than now.
                _LstTCbo = _LstTCbo.Where(t => DateTime.Parse(t.cbo_dta_val) > DateTime.Now).ToList();

                // When no valid combo is tied to the order's price table, the search widens to
                // every combo of the company, whatever its price table.
                if (_LstTCbo.Count == 0)
                {
                    _LstTCbo = conn.Table<TabCombo>().Where(t => t.cbo_emp_id == App.PEDF.pedf_emp_id).ToList();
                    _LstTCbo = _LstTCbo.Where(t => DateTime.Parse(t.cbo_dta_val) > DateTime.Now).ToList();
                }

                if (_LstTCbo.Count == 0)
                {
                    _LstTCbo = conn.Table<TabCombo>().Where(t => t.cbo_emp_id == App.PEDF.pedf_emp_id).ToList();
                    _LstTCbo = _LstTCbo.Where(t => DateTime.Parse(t.cbo_dta_val) > DateTime.Now).ToList();
                }

                _LstTCboP = new List<TabComboP>();
                _Pedi_org = App.PEDF;

                // If several combos match, the header fields below end up with the operation,
                // payment and terms of the last matching combo. The products of every matching
                // combo are still collected into one list.
                foreach (var _tcbo in _LstTCbo)
                {
                    nPEDF_FPG_ID = _tcbo.cbo_fpg_id;
                    nPEDF_CVTO_ID = _tcbo.cbo_cvto_id;
                    List<double> _LstRest = new List<double>();

                    // A combo with no rule rows for the order's operation never runs the inner
                    // loop, so lInclude stays false and the combo is skipped.
                    bool lInclude = false; ;

                    foreach (var _item in conn.Table<TabComboP>().Where(t => t.cbop_cbo_emp_id == _tcbo.cbo_emp_id && t.cbop_cbo_id == _tcbo.cbo_id && t.cbop_opft_emp_id == _tcbo.cbo_emp_id && t.cbop_opft_id == nPEDF_OPFT_ID).ToList())
                    {
                        double _ttGrp = 0;
                        // Level 1 counts a single product, level 2 counts all products of a group,
                        // and any other level counts products whose parent group matches.
                        switch (_item.cbop_nivel)
                        {
                            case 1:
                                _ttGrp = Funcoes.Get_Number(_LstPedIt.Where(t => t.pedi_prod_emp_id == App.PEDF.pedf_emp_id && t.pedi_prod_id == _item.cbop_prod_id).Sum(x => x.pedi_qtde));
                                break;
                            case 2:
                                var _LstProd_Grp = conn.Table<Produto>().Where(p => p.prod_emp_id == _item.cbop_grp_emp_id && p.prod_grp_id == _item.cbop_grp_id).ToList();
                                foreach (Produto _p in _LstProd_Grp)
                                {
                                    _ttGrp += Funcoes.Get_Number(_LstPedIt.Where(t => t.pedi_prod_emp_id == _p.prod_emp_id && t.pedi_prod_id == _p.prod_id).Sum(x => x.pedi_qtde));
                                }

                                break;
                            default:
                                var _LstProd_Grp_Pai = conn.Table<Produto>().Where(p => p.prod_emp_id == _item.cbop_grp_emp_id && p.prod_grp_id_pai == _item.cbop_grp_id).ToList();
                                foreach (Produto _p in _LstProd_Grp_Pai)
                                {
                                    _ttGrp += Funcoes.Get_Number(_LstPedIt.Where(t => t.pedi_prod_emp_id == _p.prod_emp_id && t.pedi_prod_id == _p.prod_id).Sum(x => x.pedi_qtde));
                                }

                                break;
                        }
                        ;

                        // The whole number of times the rule quantity fits into the ordered total,
                        // rounded down. With 14 units ordered against a rule of 6, this gives 2.
                        // With 5 units it gives 0, which rejects the combo.
                        var _mult = (int)(_ttGrp / _item.cbop_qtde);

                        lInclude = (_mult > 0);
                        if (lInclude)
                        {
                            _LstRest.Add(_mult);
                        }
                        // One unmet rule ends the rule loop with lInclude false, so every rule
                        // must reach at least one multiple.
                        if (!lInclude)
                        {
                            break;
                        }
                    }

                    if (lInclude)
                    {
                        // Segment rows restrict a combo to clients of those segments. A combo with
                        // no segment rows is open to every client.
                        var _LstSeg = conn.Table<TabComboS>().Where(t => t.cbos_cbo_emp_id == _tcbo.cbo_emp_id && t.cbos_cbo_id == _tcbo.cbo_id).ToList();
                        if (_LstSeg.Count > 0)
                        {
                            _LstSeg = _LstSeg.Where(t => t.cbos_seg_emp_id == _tcbo.cbo_emp_id && t.cbos_seg_id == App.CLI.cli_seg_id).ToList();
                            lInclude = (_LstSeg.Count > 0);

                        }
                    }

                    if (lInclude)
                    {
                        // Rows for an operation other than the order's are the products the combo
                        // grants. The combo is dropped if it has none.
                        var _LstPrc = conn.Table<TabComboP>().Where(t => t.cbop_cbo_emp_id == _tcbo.cbo_emp_id && t.cbop_cbo_id == _tcbo.cbo_id && t.cbop_opft_emp_id == _tcbo.cbo_emp_id && t.cbop_opft_id != nPEDF_OPFT_ID).ToList();
                        lInclude = (_LstPrc.Count > 0);
                        if (lInclude)
                        {
                            // Reset so the combo counts as included only through the products
                            // added below.
                            lInclude = false;

                            // The granted order's operation is taken from the first granted row
                            // only, even if the rows name different operations.
                            int nOPFT_ID = _LstPrc.First().cbop_opft_id;
                            OperFat _opft = conn.Table<OperFat>().Where(t => t.opft_emp_id == App.PEDF.pedf_emp_id && t.opft_id == nOPFT_ID).FirstOrDefault();
                            FormaPgto _fpg = conn.Table<FormaPgto>().Where(t => t.fpg_emp_id == App.PEDF.pedf_emp_id && t.fpg_id == nPEDF_FPG_ID).FirstOrDefault();
                            CondVcto _cond = conn.Table<CondVcto>().Where(t => t.cvto_emp_id == App.PEDF.pedf_emp_id && t.cvto_id == nPEDF_CVTO_ID).FirstOrDefault();

                            // If any of the three lookups above returned null, these member
                            // accesses throw and the whole method returns false through the catch.
                            _Pedi_org.pedf_opft_emp_id = _opft.opft_emp_id;
                            _Pedi_org.pedf_opft_id = _opft.opft_id;
                            _Pedi_org.pedf_opft_descr = _opft.opft_descr;
                            _Pedi_org.pedf_opft_tipo_fat = _opft.opft_tipo_fat;

                            _Pedi_org.pedf_fpg_emp_id = _fpg.fpg_emp_id;
                            _Pedi_org.pedf_fpg_id = _fpg.fpg_id;
                            _Pedi_org.pedf_fpg_descr = _fpg.fpg_descr;

                            _Pedi_org.pedf_cvto_emp_id = _cond.cvto_emp_id;
                            _Pedi_org.pedf_cvto_id = _cond.cvto_id;
                            _Pedi_org.pedf_cvto_descr = _cond.cvto_descr;

                            // Appends the combo's id and description on a new line after the
                            // current order's observation.
                            _Pedi_org.pedf_obs = $"{App.PEDF.pedf_obs}\nCombo: {_tcbo.cbo_id}.{_tcbo.cbo_descr}";

                            foreach (TabComboP tp in _LstPrc)
                            {
                                // Each granted quantity is scaled by the smallest multiple among
                                // the rules. With multiples [2, 3] and a granted quantity of 2,
                                // the row becomes 4. The change is made on the loaded row object
                                // and is not written back to the combo table here.
                                var _MenorValor = _LstRest.Min();
                                tp.cbop_qtde = tp.cbop_qtde * _MenorValor;
                                _LstTCboP.Add(tp);
                            }
                        }
                    }
                }

                if (_LstTCboP.Count > 0)
                {
                    pRetorno = this.GERAR_PEDIDO(_Pedi_org, _LstTCboP);
                }
            }

        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }

        return pRetorno;
    }

    /// <summary>
    /// Builds one new order from the header values and granted rows that VER_COMBO prepared,
    /// inserts it with its items in a transaction, then stores the computed totals and returns the
    /// update's result.
    /// </summary>
    private Boolean GERAR_PEDIDO(Pedido _pedf_org, List<TabComboP> _cbop)
    {
        Boolean pRetorno = false;

        using SQLiteConnection _conn = new SQLiteConnection(App.DatabaseLocation, true);

        Pedido _pedf = new Pedido();
        // The new id is one more than the largest stored order id. For example, a maximum of 57
        // gives 58.
        int _nr_pedf = Funcoes.Get_Int(_conn.Table<Pedido>().Max(x => x.pedf_id));
        _nr_pedf++;

        _pedf._token_org = Funcoes.GerarToken(8);
        _pedf.pedf_emp_id = _pedf_org.pedf_emp_id;
        _pedf.pedf_id = _nr_pedf;
        _pedf.pedf_imei = _pedf_org.pedf_imei;
        // Links the new order to the order being edited through its token and, below, through
        // pedf_id_pai.
        _pedf.pedf_nr_ctrl_vda = App.PEDF._token_org;
        // Situation "P" is the only state that BtEXCLUIR_Clicked allows to be deleted.
        _pedf.pedf_situacao = "P";
        _pedf.pedf_flg_send = "N";

        _pedf.pedf_cli_emp_id = _pedf_org.pedf_cli_emp_id;
        _pedf.pedf_cli_id = _pedf_org.pedf_cli_id;
        _pedf.pedf_cli_cnpj = _pedf_org.pedf_cli_cnpj;
        _pedf.pedf_cli_nome = _pedf_org.pedf_cli_nome;
        _pedf.pedf_cli_fant = _pedf_org.pedf_cli_fant;
        _pedf.pedf_cidade = _pedf_org.pedf_cidade;
        _pedf.pedf_uf = _pedf_org.pedf_uf;

        // Both dates are today, stored as day/month/year text.
        _pedf.pedf_dta_emis = DateTime.Now.ToString("dd/MM/yyyy");
        _pedf.pedf_dta_entr = DateTime.Now.ToString("dd/MM/yyyy");

        _pedf.pedf_opft_emp_id = _pedf_org.pedf_opft_emp_id;
        _pedf.pedf_opft_id = _pedf_org.pedf_opft_id;
        _pedf.pedf_opft_tipo_fat = _pedf_org.pedf_opft_tipo_fat;
        _pedf.pedf_opft_descr = _pedf_org.pedf_opft_descr;

        _pedf.pedf_tprc_emp_id = _pedf_org.pedf_tprc_emp_id;
        _pedf.pedf_tprc_id = _pedf_org.pedf_tprc_id;
        _pedf.pedf_tprc_descr = _pedf_org.pedf_tprc_descr;

        _pedf.pedf_fpg_emp_id = _pedf_org.pedf_fpg_emp_id;
        _pedf.pedf_fpg_id = _pedf_org.pedf_fpg_id;
        _pedf.pedf_fpg_descr = _pedf_org.pedf_fpg_descr;

        _pedf.pedf_cvto_emp_id = _pedf_org.pedf_cvto_emp_id;
        _pedf.pedf_cvto_id = _pedf_org.pedf_cvto_id;
        _pedf.pedf_cvto_descr = _pedf_org.pedf_cvto_descr;

        _pedf.pedf_vend_emp_id = _pedf_org.pedf_vend_emp_id;
        _pedf.pedf_vend_id = _pedf_org.pedf_vend_id;
        _pedf.pedf_vend_descr = _pedf_org.pedf_vend_descr;

        _pedf.pedf_flg_frete = _pedf_org.pedf_flg_frete;

        _pedf.pedf_tra_emp_id = _pedf_org.pedf_tra_emp_id;
        _pedf.pedf_tra_id = _pedf_org.pedf_tra_id;
        _pedf.pedf_tra_descr = _pedf_org.pedf_tra_descr;

        // These totals are placeholders copied from the source order; they are replaced after the
        // items are written.
        _pedf.pedf_vlr_tot = _pedf_org.pedf_vlr_tot;
        _pedf.pedf_vol_tot = _pedf_org.pedf_vol_tot;


        _pedf.pedf_oc_id = _pedf_org.pedf_oc_id;
        _pedf.pedf_id_pai = _pedf_org.pedf_id;

        _pedf.pedf_obs = _pedf_org.pedf_obs;
        _pedf.pedf_obs_nf = _pedf_org.pedf_obs_nf;
        _pedf.pedf_obs_entr = _pedf_org.pedf_obs_entr;
        _pedf.pedf_usr_id = _pedf_org.pedf_usr_id;
        _pedf.pedf_dta_cad = _pedf_org.pedf_dta_cad;

        double _vlr_tot = 0;
        double _peso_tot = 0;
        double _vol_tot = 0;

        // The header and all item inserts either commit together or roll back together. The
        // exception is rethrown, so VER_COMBO's catch logs it and returns false.
        _conn.BeginTransaction();
        try
        {
        _conn.Insert(_pedf);

        foreach (var i in _cbop)
        {
            // A product id missing from the product table gives null here and throws at the weight
            // calculation, rolling back the whole order.
            var p = _conn.Table<Produto>().FirstOrDefault(t => t.prod_emp_id == i.cbop_prod_emp_id && t.prod_id == i.cbop_prod_id);

            var _vlr_prod_base = ObterPreco(_pedf_org.pedf_tprc_id, i.cbop_prod_id, 0, 0);
            double _qtde = i.cbop_qtde;
            double _vlr_tprc = _vlr_prod_base;
            double _vlr_unit = _vlr_prod_base;
            // The line value is the full price times the quantity, freight included. A price of 10
            // with quantity 4 gives 40.
            double _vlr_liq = _vlr_prod_base * _qtde;

            double _peso = p.prod_peso_brt * _qtde;
            double _vlr_frete = this.ObterFrete(i.cbop_prod_id, false);
            double _vlr_frete_kg = this.ObterFrete(i.cbop_prod_id, true);

            _vlr_tot += _vlr_liq;
            _peso_tot += _peso;
            // The volume total is the sum of quantities across all items.
            _vol_tot += _qtde;

            PedidoItem _pedi = new PedidoItem();
            // Each item's company id comes from the combo row rather than from the source order.
            _pedi.pedi_pedf_emp_id = i.cbop_cbo_emp_id;
            _pedi.pedi_pedf_id = _nr_pedf;
            _pedi.pedi_tprc_emp_id = _pedf_org.pedf_tprc_emp_id;
            _pedi.pedi_tprc_id = _pedf_org.pedf_tprc_id;
            _pedi.pedi_prod_emp_id = i.cbop_prod_emp_id;
            _pedi.pedi_prod_id = i.cbop_prod_id;
            _pedi.pedi_prod_descr = p.prod_descr;
            _pedi.pedi_prod_peso = p.prod_peso_brt;
            _pedi.pedi_und_vda = p.prod_und_vda;
            _pedi.pedi_qtde = _qtde;
            _pedi.pedi_vlr_tprc = _vlr_tprc;
            // ObterPreco includes the freight; the line keeps its unit net of it, as SALVAR_PEDI does.
            _pedi.pedi_vlr_unit = _vlr_unit - _vlr_frete;
            _pedi.pedi_pc_desc = 0;
            _pedi.pedi_vlr_desc = 0;
            _pedi.pedi_vlr_frete = _vlr_frete;
            _pedi.pedi_vlr_frete_kg = _vlr_frete_kg;
            _conn.Insert(_pedi);
        }
            _conn.Commit();
        }
        catch
        {
            _conn.Rollback();
            throw;
        }

        // The totals are written by a separate update after the commit, so they do not roll back
        // with the inserts.
        Pedido _dados = _pedf;
        _dados.pedf_vlr_tot = _vlr_tot;
        _dados.pedf_peso_tot = _peso_tot;
        _dados.pedf_vol_tot = _vol_tot;
        pRetorno = DB.Update(ref _dados);

        return pRetorno;
    }

    /// <summary>
    /// Margin colours act as a gate. Red blocks the save, and orange asks the user to confirm.
    /// </summary>
    private async void BtSALVAR_Clicked(object? s, EventArgs e)
    {
        string _msg_pc = "";

        try
        {
            if (sREGRA_MARGEM == "S")
            {
                if (object.Equals(Color.FromHex(App.PEDF.pedf_margem_cor), Color.FromHex("#F00C14")))
                {
                    await Funcoes.Mensagem("AÇÃO INVÁLIDA\n*** MELHORE A MARGEM DO PEDIDO *** ", "ATENÇÃO");
                    return;
                }
                if (object.Equals(Color.FromHex(App.PEDF.pedf_margem_cor), Color.FromHex("#FF9800")))
                {
                    var pAnswerSN = await Funcoes.Sn("ATENÇÃO", "PEDIDO PODE NÃO SER APROVADO\nConfirma o Envio assim mesmo?");
                    if (!pAnswerSN) { return; }
                }
            }

            // The mix and entry-item thresholds only add warnings to the final message and never
            // stop the save. Both checks run only when both limits are positive.
            if (nPC_MIX_QUAL > 0 && nPC_ITEM_ENTR > 0)
            {
                if (Funcoes.Get_Number(pedf_pc_mix.Text.Replace("%", "")) < nPC_MIX_QUAL)
                {
                    _msg_pc = _msg_pc + "\nMIX QUALIFICADO INFERIOR A " + nPC_MIX_QUAL.ToString() + "%";
                }
                if (Funcoes.Get_Number(pedf_pc_ent.Text.Replace("%", "")) > nPC_ITEM_ENTR)
                {
                    _msg_pc = _msg_pc + "\nITENS DE ENTRADA SUPERIOR A " + nPC_ITEM_ENTR.ToString() + "%";
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }

        // Everything below runs only if the order was saved with the finalize flag.
        var _finalizar = await SALVAR_PEDF(true);
        if (_finalizar)
        {
            lFinalizado = true;
            // Marks the client with flag "S" and saves the client once the order is final.
            App.CLI.cli_flg_pos = "S";
            DB.Update(ref App.CLI);

            bool _ev_combo = false;
            // Combo generation is attempted only for billing types 1 and 21.
            if (App.PEDF.pedf_opft_tipo_fat == 1 || App.PEDF.pedf_opft_tipo_fat == 21)
            {
                _ev_combo = this.VER_COMBO();
            }

            if (_ev_combo)
            {
                // This notice is not awaited, unlike the plain confirmation below, so the page is
                // popped right away.
                Funcoes.Aviso("ATENÇÃO\n*** PEDIDO SALVO E COMBOS CRIADOS ***\n" + _msg_pc);
            }
            else
            {
                await Funcoes.Mensagem("*** PEDIDO SALVO ***\n" + _msg_pc, "ATENÇÃO");
            }

            await Navigation.PopAsync();
        }
    }

    /// <summary>
    /// After the user confirms, deletion runs only for orders still in situation "P". Any other
    /// situation gets a refusal message.
    /// </summary>
    private async void BtEXCLUIR_Clicked(object? s, EventArgs e)
    {
        if (await Funcoes.Sn("ATENÇÃO !!!", "Confirma a Exclusão do Pedido?"))
        {
            if (App.PEDF.pedf_situacao == "P")
            {
                await this.EXCLUIR_PEDF();
                await Navigation.PopAsync();
            }
            else
            {
                await Funcoes.Mensagem("*** PEDIDO JÁ INTEGRADO. AÇÃO INVÁLIDA ***", "ATENÇÃO");
            }
        }
    }

    /// <summary>
    /// Jumps straight to the third tab.
    /// </summary>
    private void BtPROD_Clicked(object s, EventArgs e)
    {
        this.CurrentPage = this.Children[2];
    }

    /// <summary>
    /// Does nothing until a product has been chosen into App.ProdutoApp.
    /// </summary>
    private async void BtPM_Clicked(object? s, EventArgs e)
    {
        if (App.ProdutoApp == null) { return; }


        await Get_MVDA_PM(App.CLI, App.ProdutoApp);
    }

    private async void BtSALVAR_ITEM_Clicked(object? s, EventArgs e)
    {
        await this.SALVAR_ITEM();
    }

    /// <summary>
    /// Deletes the selected item using the id of the order being edited.
    /// </summary>
    private async void BtEXCLUIR_ITEM_Clicked(object? s, EventArgs e)
    {
        int _pedf_id = App.PEDF.pedf_id;
        await this.EXCLUIR_PEDI(_pedf_id);
    }

    /// <summary>
    /// Same guard as BtPM_Clicked before loading sales history for the client and product.
    /// </summary>
    private async void BtMVDA_Clicked(object? s, EventArgs e)
    {
        if (App.ProdutoApp == null) { return; }


        await Get_MVDA(App.CLI, App.ProdutoApp);
    }

    private void Pedf_opft_id_SelectedIndexChanged(object? sender, EventArgs e)
    {
        REGRA_OPERACAO();
    }

    /// <summary>
    /// Copies the chosen city into objHASH_ALT before recalculating the freight type, so the
    /// freight is based on the new city.
    /// </summary>
    private void Pedf_cidade_SelectedIndexChanged(object? sender, EventArgs e)
    {
        Picker picker = sender as Picker;
        if (picker.SelectedItem != null)
        {
            TabFreteLoc _CID = picker.SelectedItem as TabFreteLoc;
            objHASH_ALT.pedf_cidade = _CID.tflo_cidade;
            ObterTipoFrete();
        }
    }

    /// <summary>
    /// The product search always uses the id of the selected price table, so a price table must be
    /// selected before searching.
    /// </summary>
    private void EdPROD_DESCR_SearchButtonPressed(object? s, EventArgs e)
    {
        TabPreco tprc = this.pedf_tprc_id.SelectedItem as TabPreco;
        string val = tprc.tprc_id.ToString();
        Get_PROD(val);
    }

    private void DpLin_SelectedIndexChanged(object? s, EventArgs e)
    {
        TabPreco tprc = this.pedf_tprc_id.SelectedItem as TabPreco;
        string val = tprc.tprc_id.ToString();
        Get_PROD(val);
    }

    /// <summary>
    /// Refreshes the product list once at least three characters are typed or when the box is
    /// cleared. One or two characters trigger no search.
    /// </summary>
    private void EdPROD_DESCR_TextChanged(object s, TextChangedEventArgs e)
    {
        TabPreco tprc = this.pedf_tprc_id.SelectedItem as TabPreco;
        string val = tprc.tprc_id.ToString();
        if (edPROD_DESCR.Text.Length >= 3)
        {
            Get_PROD(val);
            edPROD_DESCR.Focus();
        }
        if (edPROD_DESCR.Text.Length == 0)
        {
            Get_PROD(val);
            edPROD_DESCR.Focus();
        }
    }
}
