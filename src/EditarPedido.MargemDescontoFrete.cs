/*
 * Works out the price side of the order being edited: a server margin check for the whole order, a
 * per-product unit discount, the freight for one product, and a simulated freight split between
 * company and client. Every method reads the current order, company and client from App.PEDF,
 * App.EMP and App.CLI, and opens its own short-lived SQLite connection. The two freight methods
 * also read the page's freight, CIF and pickup toggles and the city picker. Get_FreteSimulado
 * calls ObterFreteSimulado once per order item and adds the results. It leaves its total in
 * nVLR_TOT_FRETE_SIM and builds a summary panel in slFRETE_SIMULADO.
 */
namespace ZenroRix;
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using static ZenroRix.MainPage;
using Color = Microsoft.Maui.Graphics.Color;
using TextAlignment = Microsoft.Maui.TextAlignment;

public partial class EditarPedido : TabbedPage
{
    #region "Funções Auxiliares Personalizadas"

    /// <summary>
    /// Runs only when isConnected is true and the order's situação is "P". It sends the order's
    /// items to the server and writes the returned margin colours back to the local items, the
    /// order header and the three total fields. It then calls Get_PEDI. Every exit path hides the
    /// popup.
    /// </summary>
    private async Task Get_Margem()
    {
        try
        {
            if (isConnected == true)
            {
                if (App.PEDF.pedf_situacao == "P")
                {
                    // Consiste se o Pedido tem Itens.

                    List<PedidoItem> lstPedidoItem = new List<PedidoItem>();
                    // Each query opens a fresh connection with ReadWrite and Create flags, and the
                    // using block disposes of it when the block ends.
                    using (var db = new SQLiteConnection(App.DatabaseLocation, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create))
                    {
                        lstPedidoItem = db.Table<PedidoItem>().Where(i => i.pedi_pedf_emp_id.Equals(App.EMP.emp_id) && i.pedi_pedf_id.Equals(App.PEDF.pedf_id)).ToList();
                        db.Close();
                    }

                    // An order with no items stops here with a message, before any request is
                    // built or sent.
                    if (lstPedidoItem.Count == 0)
                    {
                        await Funcoes.Mensagem("PEDIDO SEM ITENS !!!", "ATENÇÃO");

                        Funcoes.HidePopup();
                        return;
                    }

                    // Cadastro do Pedido.

                    PedidoMargem pedidomargem = new PedidoMargem();

                    pedidomargem.pedf_emp_id = App.PEDF.pedf_emp_id;
                    // The filial and client ids come from the client's *_org fields on App.CLI.
                    // The company and order ids come from App.PEDF.
                    pedidomargem.pedf_fil_id = App.CLI.cli_fil_id_org;
                    pedidomargem.pedf_id = App.PEDF.pedf_id;
                    pedidomargem.pedf_cli_id = App.CLI.cli_id_org;
                    // The price table id is sent as text, not as a number.
                    pedidomargem.pedf_tprc_id = App.PEDF.pedf_tprc_id.ToString();

                    List<PedidoMargemItem> itens = new List<PedidoMargemItem>();

                    // Each item is looked up in Produto to get prod_id_org. If a product is
                    // missing, prod is null and reading prod_id_org throws. The outer catch then
                    // ends the method and nothing is sent.
                    foreach (PedidoItem _item in lstPedidoItem)
                    {
                        using (var db = new SQLiteConnection(App.DatabaseLocation, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create))
                        {
                            // Localiza Produto.
                            Produto prod = db.Table<Produto>().Where(p => p.prod_emp_id.Equals(_item.pedi_prod_emp_id) && p.prod_id.Equals(_item.pedi_prod_id)).FirstOrDefault();

                            // Cadastro do Item.
                            PedidoMargemItem item = new PedidoMargemItem();
                            item.pedi_prod_id = _item.pedi_prod_id;
                            item.pedi_prod_id_org = prod.prod_id_org;
                            item.pedi_qtde = _item.pedi_qtde;
                            item.pedi_vlr_unit = _item.pedi_vlr_unit;

                            itens.Add(item);
                        }
                    }

                    pedidomargem.itens = itens;

                    // Verifica Margem.

                    Funcoes.ShowPopup("Aguarde. Verificando Margem", "", true, true);

                    // A reply without a margin (Enviar_PedidoMargem answers an empty
                    // PedidoMargemRet on failure) is treated as a network or server failure.
                    // Nothing local is changed in that case.
                    PedidoMargemRet _pedm_ret = await _db.Enviar_PedidoMargem(pedidomargem);

                    // The null-conditional covers both a null reply and a reply whose pedidomargem
                    // is null. Either case leaves local data untouched.
                    if (_pedm_ret?.pedidomargem == null)
                    {
                        await Funcoes.Mensagem("MARGEM NÃO CALCULADA\nVERIFIQUE SUA INTERNET OU ENTRE EM CONTATO COM O DEPTO DE TI !", "ATENÇÃO");

                        Funcoes.HidePopup();
                        return;
                    }

                    // Atualiza Margem
                    foreach (PedidoMargemItem _item in _pedm_ret.pedidomargem.itens)
                    {
                        using (var db = new SQLiteConnection(App.DatabaseLocation, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create))
                        {
                            // Atualiza Itens
                            PedidoItem item = db.Table<PedidoItem>().Where(p => p.pedi_pedf_emp_id.Equals(_pedm_ret.pedidomargem.pedf_emp_id) && p.pedi_pedf_id.Equals(_pedm_ret.pedidomargem.pedf_id) && p.pedi_prod_id.Equals(_item.pedi_prod_id)).FirstOrDefault();
                            // A local item is matched on the returned header's company and order
                            // id plus the product id. Returned products with no local row are
                            // skipped.
                            if (item != null)
                            {
                                item.pedi_margem_cor = "WhiteSmoke";
                                // The stored colour is the string the server returns, with no
                                // conversion.
                                item.pedi_margem_cor = _item.pedi_margem_color;
                                DB.Update(ref item);
                            }

                            // Atualiza Cabeca
                            Pedido _pedido = App.PEDF;
                            // The header update sits inside the per-item loop, so it repeats once
                            // for each returned item with the same values. If the reply has no
                            // items, the header and display are not updated at all.
                            _pedido.pedf_margem_cor = _pedm_ret.pedidomargem.pedf_margem_color;
                            // The special flag is set to "S" every time a margin reply is applied.
                            _pedido.pedf_flg_esp = "S";
                            DB.Update(ref _pedido);

                            // Atualiza o Display
                            pedf_vlr_tot.BackgroundColor = Color.FromHex(_pedm_ret.pedidomargem.pedf_margem_color);
                            // The header colour is passed to Color.FromHex, so the server's header
                            // colour must be a hex string for this to work. All three total fields
                            // get the same background with white text.
                            pedf_peso_tot_i.BackgroundColor = Color.FromHex(_pedm_ret.pedidomargem.pedf_margem_color);
                            pedf_vlr_tot_i.BackgroundColor = Color.FromHex(_pedm_ret.pedidomargem.pedf_margem_color);
                            pedf_vlr_tot.TextColor = Color.Parse("White");
                            pedf_peso_tot_i.TextColor = Color.Parse("White");
                            pedf_vlr_tot_i.TextColor = Color.Parse("White");

                            db.Close();
                        }
                    }

                    // Get_PEDI runs only on this success path. The early returns above skip it.
                    Funcoes.HidePopup();
                    Get_PEDI();
                }
            }
        }
        catch (Exception)
        {
            // Any exception only hides the popup. No message is shown and anything already written
            // stays written.
            Funcoes.HidePopup();
        }
    }

    /// <summary>
    /// Starts from the unit price typed in pedi_vlr_unit. For each active discount table of the
    /// company that is in force right now, it takes the first band for _prod whose upper limit
    /// tdfx_fx_fim is at least _qtde and subtracts that band's value. Every valid table can
    /// subtract once, so discounts stack. Example: price 10.00 and quantity 30, with table A having
    /// a band up to 50 at 0.50 and table B a band up to 40 at 0.20, gives 10.00 - 0.50 - 0.20 =
    /// 9.30.
    /// </summary>
    private double ObterDesconto(int _prod, double _qtde)
    {
        // The text field is read before the try, so an exception here is not handled by this
        // method.
        double _vlr_unit = Funcoes.Get_Number(pedi_vlr_unit.Text);

        try
        {
            // Localiza o Desconto.
            using (var db = new SQLiteConnection(App.DatabaseLocation, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create))
            {
                List<TabDesc> lstTabDesc = db.Table<TabDesc>().Where(t => t.tdes_emp_id.Equals(App.EMP.emp_id) && t.tdes_flg_ativo.Equals("S")).ToList();
                if (lstTabDesc.Count > 0)
                {
                    foreach (TabDesc _item in lstTabDesc)
                    {
                        // Both dates are parsed with DateTime.Parse under the current culture and
                        // compared with the local clock, inclusive at both ends. A date that
                        // cannot be parsed throws into the catch.
                        if (DateTime.Parse(_item.tdes_dta_vig) <= DateTime.Now && DateTime.Parse(_item.tdes_dta_val) >= DateTime.Now)
                        {
                            List<TabDescFX> lstTabDescFX = db.Table<TabDescFX>().Where(t => t.tdfx_tdes_emp_id.Equals(_item.tdes_emp_id) && t.tdfx_tdes_id.Equals(_item.tdes_id)).ToList();
                            foreach (TabDescFX _itemfx in lstTabDescFX)
                            {
                                // Only the band's upper limit is compared with the quantity, and
                                // the bands are taken in query order. The break stops after the
                                // first band that matches within each table.
                                if (_itemfx.tdfx_prod_id == _prod && _itemfx.tdfx_fx_fim >= _qtde)
                                {
                                    _vlr_unit -= _itemfx.tdfx_vlr_desc;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // After an exception, the price returned carries whatever discounts were applied
            // before the failure.
            Console.WriteLine(ex);
        }

        return _vlr_unit;
    }

    /// <summary>
    /// Returns the freight for one product: the product's freight gross weight times a per-kg rate.
    /// When lTabela is true the weight is 1, so the result is the bare rate. It returns 0 unless
    /// freight applies, pickup is off and sREGRA_FRETE is "2".
    /// </summary>
    private double ObterFrete(int _prod, bool lTabela)
    {
        double _nVLR_TOT_FRETE = 0;

        try
        {
            // The freight and CIF switches work inverted: a switch that is off means freight
            // applies, or that the freight is CIF. The pickup switch is read as shown.
            bool lFrete = !pedf_flg_frete.IsToggled;
            bool lCif = !pedf_tipo_frete.IsToggled;
            var lRetira = pedf_flg_retira.IsToggled;

            // Verifica se é FOB e se Retira no Estoque
            if (lFrete == true && lRetira == false)
            {
                // Tabela Frete
                using (var db = new SQLiteConnection(App.DatabaseLocation, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create))
                {
                    List<PedidoItem> _lstPedidoItem = db.Table<PedidoItem>().Where(i => i.pedi_pedf_emp_id.Equals(App.EMP.emp_id) && i.pedi_pedf_id.Equals(App.PEDF.pedf_id)).ToList();

                    // Any other freight rule leaves the result at 0.
                    if (sREGRA_FRETE == "2")
                    {
                        double nVLR_KG_CIF = 0, nVLR_KG_FOB = 0;
                        // The rate search runs in three steps. First it uses the city picked in
                        // the picker, but only if the city frame is visible and a city is
                        // selected. Otherwise it uses the client's city and UF. If that finds
                        // nothing, it falls back to any row for the client's UF. If no step finds
                        // rows, both rates stay 0.
                        if (fraCidade.IsVisible == true && pedf_cidade.SelectedItem != null)
                        {
                            // Habilita Consulta de Outra Cidade.
                            string _cidade = (pedf_cidade.SelectedItem as TabFreteLoc).tflo_cidade;
                            // The selected item is cast with as. If it is not a TabFreteLoc, the
                            // property read throws and the method returns 0.
                            string _uf = (pedf_cidade.SelectedItem as TabFreteLoc).tflo_uf;
                            List<TabFreteLoc> _lstTabFrete = db.Table<TabFreteLoc>().Where(t => t.tflo_tfre_emp_id.Equals(App.EMP.emp_id) && t.tflo_cidade.Equals(_cidade) && t.tflo_uf.Equals(_uf)).ToList();
                            if (_lstTabFrete.Any())
                            {
                                // When several rows match, the highest rate among them is used,
                                // taken separately for the CIF column (tflo_vlr_kg) and the FOB
                                // column (tflo_vlr_kg_terc).
                                nVLR_KG_CIF = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_vlr_kg));
                                nVLR_KG_FOB = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_vlr_kg_terc));
                                double nPC_MIN_TAXA_FRETE = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_pc_valor));
                            }
                        }
                        else
                        {
                            // Localiza a Cidade do Cliente, desconsidera a cidade desejada.
                            List<TabFreteLoc> _lstTabFrete = db.Table<TabFreteLoc>().Where(t => t.tflo_tfre_emp_id.Equals(App.EMP.emp_id) && t.tflo_uf.Equals(App.CLI.cli_uf) && t.tflo_cidade.Equals(App.CLI.cli_cidade)).ToList();
                            if (_lstTabFrete.Any())
                            {
                                nVLR_KG_CIF = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_vlr_kg));
                                nVLR_KG_FOB = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_vlr_kg_terc));
                                double nPC_MIN_TAXA_FRETE = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_pc_valor));
                            }
                            else
                            {
                                // Localiza a UF do Cliente, desconsidera a cidade do cliente.
                                _lstTabFrete = db.Table<TabFreteLoc>().Where(t => t.tflo_tfre_emp_id.Equals(App.EMP.emp_id) && t.tflo_uf.Equals(App.CLI.cli_uf)).ToList();
                                if (_lstTabFrete.Any())
                                {
                                    nVLR_KG_CIF = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_vlr_kg));
                                    nVLR_KG_FOB = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_vlr_kg_terc));
                                    double nPC_MIN_TAXA_FRETE = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_pc_valor));
                                }
                            }
                        }

                        // Localiza o Produto & Calculo Frete
                        Produto _prod_obj = db.Table<Produto>().Where(t => t.prod_emp_id.Equals(App.CLI.cli_emp_id) && t.prod_id.Equals(_prod)).FirstOrDefault();
                        // The product is looked up under the client's company id, while the
                        // freight tables are filtered by App.EMP. If no product is found, the
                        // result is 0.
                        if (_prod_obj != null)
                        {
                            double nPESO_KG_FRETE = _prod_obj.prod_peso_brt_frete;
                            if (lTabela)
                                nPESO_KG_FRETE = 1;

                            // Calculo do Frete.
                            if (lCif)
                            {
                                // CIF uses the CIF rate and falls back to the FOB rate when the
                                // CIF rate is 0. Example: 25 kg at a CIF rate of 0.40 gives 10.00.
                                // With a CIF rate of 0 and a FOB rate of 0.30, the same weight
                                // gives 7.50.
                                if (nVLR_KG_CIF > 0)
                                    _nVLR_TOT_FRETE += nPESO_KG_FRETE * nVLR_KG_CIF;
                                else
                                    _nVLR_TOT_FRETE += nPESO_KG_FRETE * nVLR_KG_FOB;
                            }
                            else
                            {
                                // Non-CIF freight always uses the FOB rate, even when that rate is
                                // 0.
                                _nVLR_TOT_FRETE += nPESO_KG_FRETE * nVLR_KG_FOB;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // After an exception the method returns 0, because the total is only added to after
            // all lookups have succeeded.
            Console.WriteLine(ex);
        }

        return _nVLR_TOT_FRETE;
    }

    /// <summary>
    /// Follows the same steps as ObterFrete, except that it does not check sREGRA_FRETE. It
    /// computes freight whenever the switches allow freight and pickup is off.
    /// </summary>
    private double ObterFreteSimulado(int _prod, bool lTabela)
    {
        double _nVLR_TOT_FRETE = 0;

        try
        {
            bool lFrete = !pedf_flg_frete.IsToggled;
            bool lCif = !pedf_tipo_frete.IsToggled;
            var lRetira = pedf_flg_retira.IsToggled;

            // Verifica se é FOB e se Retira no Estoque
            if (lFrete == true && lRetira == false)
            {
                // Tabela Frete
                using (var db = new SQLiteConnection(App.DatabaseLocation, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create))
                {
                    List<PedidoItem> _lstPedidoItem = db.Table<PedidoItem>().Where(i => i.pedi_pedf_emp_id.Equals(App.EMP.emp_id) && i.pedi_pedf_id.Equals(App.PEDF.pedf_id)).ToList();

                    double nVLR_KG_CIF = 0, nVLR_KG_FOB = 0;

                    // Uses the same three-step rate search as ObterFrete: picked city, then client
                    // city, then client UF. If nothing is found, both rates stay 0.
                    if (fraCidade.IsVisible == true && pedf_cidade.SelectedItem != null)
                    {
                        // Habilita Consulta de Outra Cidade.
                        string _cidade = (pedf_cidade.SelectedItem as TabFreteLoc).tflo_cidade;
                        string _uf = (pedf_cidade.SelectedItem as TabFreteLoc).tflo_uf;
                        List<TabFreteLoc> _lstTabFrete = db.Table<TabFreteLoc>().Where(t => t.tflo_tfre_emp_id.Equals(App.EMP.emp_id) && t.tflo_cidade.Equals(_cidade) && t.tflo_uf.Equals(_uf)).ToList();
                        if (_lstTabFrete.Any())
                        {
                            nVLR_KG_CIF = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_vlr_kg));
                            nVLR_KG_FOB = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_vlr_kg_terc));
                            double nPC_MIN_TAXA_FRETE = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_pc_valor));
                        }
                    }
                    else
                    {
                        // Localiza a Cidade do Cliente, desconsidera a cidade desejada.
                        List<TabFreteLoc> _lstTabFrete = db.Table<TabFreteLoc>().Where(t => t.tflo_tfre_emp_id.Equals(App.EMP.emp_id) && t.tflo_uf.Equals(App.CLI.cli_uf) && t.tflo_cidade.Equals(App.CLI.cli_cidade)).ToList();
                        if (_lstTabFrete.Any())
                        {
                            nVLR_KG_CIF = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_vlr_kg));
                            nVLR_KG_FOB = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_vlr_kg_terc));
                            double nPC_MIN_TAXA_FRETE = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_pc_valor));
                        }
                        else
                        {
                            // Localiza a UF do Cliente, desconsidera a cidade do cliente.
                            _lstTabFrete = db.Table<TabFreteLoc>().Where(t => t.tflo_tfre_emp_id.Equals(App.EMP.emp_id) && t.tflo_uf.Equals(App.CLI.cli_uf)).ToList();
                            if (_lstTabFrete.Any())
                            {
                                nVLR_KG_CIF = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_vlr_kg));
                                nVLR_KG_FOB = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_vlr_kg_terc));
                                double nPC_MIN_TAXA_FRETE = Funcoes.Get_Number(_lstTabFrete.Max(x => x.tflo_pc_valor));
                            }
                        }
                    }

                    // Localiza o Produto & Calculo Frete
                    Produto _prod_obj = db.Table<Produto>().Where(t => t.prod_emp_id.Equals(App.CLI.cli_emp_id) && t.prod_id.Equals(_prod)).FirstOrDefault();
                    // A product that is missing under the client's company gives 0 for this
                    // product. The simulation in Get_FreteSimulado still goes on with the other
                    // items.
                    if (_prod_obj != null)
                    {
                        double nPESO_KG_FRETE = _prod_obj.prod_peso_brt_frete;
                        if (lTabela)
                            nPESO_KG_FRETE = 1;

                        // Calculo do Frete.
                        if (lCif)
                        {
                            // As in ObterFrete, CIF falls back to the FOB rate when the CIF rate
                            // is 0.
                            if (nVLR_KG_CIF > 0)
                                _nVLR_TOT_FRETE += nPESO_KG_FRETE * nVLR_KG_CIF;
                            else
                                _nVLR_TOT_FRETE += nPESO_KG_FRETE * nVLR_KG_FOB;
                        }
                        else
                        {
                            _nVLR_TOT_FRETE += nPESO_KG_FRETE * nVLR_KG_FOB;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }

        return _nVLR_TOT_FRETE;
    }

    /// <summary>
    /// Rebuilds the simulated freight panel for the given price table. It clears the panel and
    /// resets nVLR_TOT_FRETE_SIM first, so an early exit or an exception leaves the panel empty and
    /// the total at 0. Nothing is built unless the client's freight flag is "S".
    /// </summary>
    private void Get_FreteSimulado(int _tprc_id)
    {
        try
        {
            slFRETE_SIMULADO.Children.Clear();
            nVLR_TOT_FRETE_SIM = 0;

            if (App.CLI.cli_flg_frete == "S")
            {
                using (var db = new SQLiteConnection(App.DatabaseLocation, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create))
                {
                    // Localiza a Tabela de Preço.
                    TabPreco _tabpreco = db.Table<TabPreco>().Where(i => i.tprc_emp_id.Equals(App.EMP.emp_id) && i.tprc_id.Equals(_tprc_id)).FirstOrDefault();

                    // Localiza a Tabela de Frete.
                    int _tfre_id = Funcoes.Get_Int(_tabpreco.tprc_tfre_id);
                    // If the price table or its freight table is not found, a null reference
                    // throws and the catch below leaves the panel empty.
                    TabFrete _tabfrete = db.Table<TabFrete>().Where(i => i.tfre_emp_id.Equals(App.EMP.emp_id) && i.tfre_id.Equals(_tfre_id)).FirstOrDefault();

                    // Recupera dados do Pedido.
                    List<PedidoItem> _lstPedidoItem = db.Table<PedidoItem>().Where(i => i.pedi_pedf_emp_id.Equals(App.EMP.emp_id) && i.pedi_pedf_id.Equals(App.PEDF.pedf_id)).ToList();
                    // The merchandise total adds pedi_vlr_merc. The gross weight adds product
                    // weight times quantity for each item.
                    double nVLR_MERC_TOT = _lstPedidoItem.Sum(i => i.pedi_vlr_merc);
                    double nPESO_BRT_TOT = _lstPedidoItem.Sum(i => (i.pedi_prod_peso * i.pedi_qtde));

                    double nVLR_SIMULADO = 0;

                    // Simula o Frete.
                    foreach (PedidoItem _item in _lstPedidoItem)
                    {
                        int _prod = _item.pedi_prod_id;
                        // Passing false makes ObterFreteSimulado use the product's per-unit
                        // freight weight. The result is then multiplied by the item quantity.
                        nVLR_SIMULADO += ObterFreteSimulado(_prod, false) * _item.pedi_qtde;
                    }

                    double nPC_FRETE = Funcoes.Get_Number(_tabfrete.tfre_pc_rateio);
                    // This is simulated freight as a percentage of merchandise. Example: 80.00 of
                    // freight on 1000.00 of merchandise gives 8%.
                    double nPC_RATEADO = (nVLR_SIMULADO / nVLR_MERC_TOT) * 100;
                    double nPC_DIF = 0;

                    // The split is computed and shown only when the freight table's share
                    // nPC_FRETE is below the computed percentage. Otherwise nVLR_TOT_FRETE_SIM
                    // stays 0.
                    if (nPC_FRETE < nPC_RATEADO)
                    {
                        // The client's part is the excess share of the simulated freight. Example:
                        // with nPC_FRETE at 5 and nPC_RATEADO at 8, the fraction is (8-5)/8 =
                        // 0.375. The client pays 80.00 × 0.375 = 30.00 and the company pays 50.00,
                        // which is exactly 5% of 1000.00.
                        double nPC_DESCONTO = (nPC_RATEADO - nPC_FRETE) / nPC_RATEADO;
                        nPC_DIF = nVLR_SIMULADO * nPC_DESCONTO;
                        nVLR_TOT_FRETE_SIM = nPC_DIF;
                        double nVRL_TOT_EMP = nVLR_SIMULADO - nPC_DIF;

                        // The grid has three columns for label, percentage and value, filled row
                        // by row for company, client, total and weight.
                        var fteEmpresaCliente = new Grid();
                        // Four rows are declared, one for each line of labels, rows 0 to 3.
                        fteEmpresaCliente.RowDefinitions.Add(new RowDefinition());
                        fteEmpresaCliente.RowDefinitions.Add(new RowDefinition());
                        fteEmpresaCliente.RowDefinitions.Add(new RowDefinition());
                        fteEmpresaCliente.RowDefinitions.Add(new RowDefinition());
                        fteEmpresaCliente.ColumnDefinitions.Add(new ColumnDefinition());
                        fteEmpresaCliente.ColumnDefinitions.Add(new ColumnDefinition());
                        fteEmpresaCliente.ColumnDefinitions.Add(new ColumnDefinition());

                        fteEmpresaCliente.Add(new Label { Text = "Empresa" }, 0, 0);
                        fteEmpresaCliente.Add(new Label
                        {
                            Text = nPC_FRETE.ToString("#0.00") + "%",
                            TextColor = Color.Parse("Red"),
                            HorizontalTextAlignment = TextAlignment.Center
                        }, 1, 0);
                        // Money is shown to four decimals with grouping, and percentages to two.
                        fteEmpresaCliente.Add(new Label
                        {
                            Text = String.Format("R$ {0}", nVRL_TOT_EMP.ToString("###,###,##0.0000")),
                            TextColor = Color.Parse("Red"),
                            HorizontalTextAlignment = TextAlignment.End
                        }, 2, 0);

                        fteEmpresaCliente.Add(new Label { Text = "Cliente" }, 0, 1);
                        fteEmpresaCliente.Add(new Label
                        {
                            Text = (nPC_RATEADO - nPC_FRETE).ToString("#0.00") + "%",
                            TextColor = Color.Parse("Blue"),
                            HorizontalTextAlignment = TextAlignment.Center
                        }, 1, 1);
                        fteEmpresaCliente.Add(new Label
                        {
                            Text = String.Format("R$ {0}", nPC_DIF.ToString("###,###,##0.0000")),
                            TextColor = Color.Parse("Blue"),
                            HorizontalTextAlignment = TextAlignment.End
                        }, 2, 1);

                        fteEmpresaCliente.Add(new Label { Text = "Total Frete" }, 0, 2);
                        fteEmpresaCliente.Add(new Label
                        {
                            Text = nPC_RATEADO.ToString("#0.00") + "%",
                            HorizontalTextAlignment = TextAlignment.Center
                        }, 1, 2);
                        fteEmpresaCliente.Add(new Label
                        {
                            Text = String.Format("R$ {0}", nVLR_SIMULADO.ToString("###,###,##0.0000")),
                            HorizontalTextAlignment = TextAlignment.End
                        }, 2, 2);

                        // The weight row leaves the percentage cell empty and shows kilograms to
                        // three decimals.
                        fteEmpresaCliente.Add(new Label { Text = "Peso Bruto" }, 0, 3);
                        fteEmpresaCliente.Add(new Label
                        {
                            Text = "",
                            HorizontalTextAlignment = TextAlignment.Center
                        }, 1, 3);
                        fteEmpresaCliente.Add(new Label
                        {
                            Text = nPESO_BRT_TOT.ToString("###,###,##0.000") + " Kg",
                            HorizontalTextAlignment = TextAlignment.End
                        }, 2, 3);

                        // The grid is wrapped in a rounded white frame before it is added to the
                        // panel.
                        var frame = new Frame
                        {
                            CornerRadius = 10,
                            BackgroundColor = Color.Parse("White"),
                            Margin = new Thickness(5),
                            Content = fteEmpresaCliente
                        };

                        // The heading and frame are added only when the freight table's
                        // calculation rule is 2. nVLR_TOT_FRETE_SIM is already set before this
                        // check, whatever the rule.
                        if (_tabfrete.tfre_regra_calc == 2)
                        {
                            slFRETE_SIMULADO.Add(new Label { Text = "FRETE DO PEDIDO", FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center });
                            slFRETE_SIMULADO.Add(frame);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Exceptions are written to the console and the method ends. Whatever was added to the
            // panel before the failure stays there.
            Console.WriteLine(ex);
        }
    }
    #endregion
}
