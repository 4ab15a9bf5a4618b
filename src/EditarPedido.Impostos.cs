/*
 * Prices the open order's taxes through a remote service and rebuilds the slIMPOSTO panel from the
 * answer. Get_Impostos reads the order's lines for App.EMP and App.PEDF from the local SQLite
 * file. It joins each line with its Produto and with the branch, operation and price-table
 * pickers, then sends the batch through _db. The returned list is read twice: once to add up order
 * totals, and once to copy rates and amounts into the matching stored PedidoItem and draw that
 * line's rows. Get_ImpostosEvmeZa and Get_ImpostosDorveVio both call it with freight splitting on,
 * so nVLR_TOT_FRETE_SIM must be set before either runs.
 */
using ZenroRix.Models;
using SQLite;

namespace ZenroRix;

public partial class EditarPedido : TabbedPage
{
    /// <summary>
    /// Sends the current order's items to the tax service, writes the returned rates and amounts
    /// back onto each stored item, then rebuilds the tax panel with order totals and a per-item
    /// breakdown. It does nothing unless there is a connection and sREGRA_IMPOSTO is "S".
    /// With lRatearFrete, the order's freight total nVLR_TOT_FRETE_SIM is first split over the
    /// items by RatearFrete, so each line goes out with its share (EVMEZA and DORVEVIO).
    /// </summary>
    private async Task Get_Impostos(bool lRatearFrete = false)
    {
        // Any exception in the steps below lands in the catch at the end, so a failure partway
        // leaves slIMPOSTO holding whatever was added so far.
        try
        {
            // The panel is cleared first so that, when there is no connection or the rule is off,
            // it is left empty instead of showing earlier figures.
            slIMPOSTO.Children.Clear();
            if (this.isConnected)
            {
                if (sREGRA_IMPOSTO == "S")
                {
                    List<PedidoItem> _items = new List<PedidoItem>();
                    using (var _conn = new SQLiteConnection(App.DatabaseLocation))
                    {
                        // Lines are picked by company and order id only; the branch is not part of
                        // this filter.
                        _items = _conn.Table<PedidoItem>().Where(i => i.pedi_pedf_emp_id == App.EMP.emp_id && i.pedi_pedf_id == App.PEDF.pedf_id).ToList();
                        _conn.Close();
                    }

                    // With no lines the user is warned and nothing is sent, so an empty request
                    // never reaches the service.
                    if (_items.Count == 0)
                    {
                        await Aplicacao.Funcoes.Mensagem("PEDIDO SEM ITENS !!!", "ATENÇÃO");
                        return;
                    }

                    if (lRatearFrete)
                    {
                        // RatearFrete gives each line its share of the total; an item's
                        // pedi_vlr_frete is freight per unit (pedi_vlr_item = qty x (unit + frete)).
                        _items = RatearFrete(_items, nVLR_TOT_FRETE_SIM);
                        // This turns each line's share back into a per-unit value: a share of
                        // 30.00 on quantity 4 gives 7.50 per unit, and a zero quantity gives 0
                        // instead of dividing by zero. These values live only in _items here and
                        // reach the stored line through the returned records, whose pedi_vlr_frete
                        // the write-back loop copies.
                        _items.ForEach(i => i.pedi_vlr_frete = i.pedi_qtde != 0 ? i.pedi_vlr_frete / i.pedi_qtde : 0);
                    }

                    List<PedidoImposto> _pedidoimposto = new();

                    foreach (PedidoItem _item in _items)
                    {
                        Produto _produto;
                        using (var _conn = new SQLiteConnection(App.DatabaseLocation))
                        {
                            // A fresh connection is opened per line to fetch its Produto, matched
                            // by company and local product id; the product's prod_id_org and
                            // description go into the request.
                            _produto = _conn.Table<Produto>().FirstOrDefault(p => p.prod_emp_id == App.EMP.emp_id && p.prod_id == _item.pedi_prod_id);
                            // Each request record mixes line values with the current picker
                            // selections and App.CLI, so the pickers must hold a Filial, OperFat
                            // and TabPreco before this runs. The unit price sent is
                            // pedi_vlr_unit_frete, not the plain unit price.
                            PedidoImposto _pi = new PedidoImposto
                            {
                                pedi_pedf_emp_id = _item.pedi_pedf_emp_id,
                                pedi_pedf_fil_id = (pedf_fil_id.SelectedItem as Filial).fil_id_org,
                                pedi_pedf_id = _item.pedi_pedf_id,
                                pedi_cli_id = App.CLI.cli_id_org,
                                pedi_cli_tipo = App.CLI.cli_tipo.ToString(),
                                pedi_opft_id = (pedf_opft_id.SelectedItem as OperFat).opft_id_org,
                                pedi_tprc_id = (pedf_tprc_id.SelectedItem as TabPreco).tprc_id.ToString(),
                                pedi_prod_id = _item.pedi_prod_id,
                                pedi_prod_id_org = _produto.prod_id_org,
                                pedi_prod_descr = _produto.prod_descr,
                                pedi_qtde = _item.pedi_qtde,
                                pedi_vlr_unit = _item.pedi_vlr_unit_frete,
                                pedi_vlr_item = _item.pedi_vlr_item,
                                pedi_pc_desc = _item.pedi_pc_desc,
                                pedi_vlr_desc = _item.pedi_vlr_desc,
                                pedi_vlr_frete = _item.pedi_vlr_frete,
                                pedi_vlr_frete_kg = _item.pedi_vlr_frete_kg,
                            };
                            _pedidoimposto.Add(_pi);
                        }
                    }

                    slIMPOSTO.Children.Clear();
                    // While the request is awaited, the waiting label is the panel's only content;
                    // it is cleared as soon as the call returns, whatever the result.
                    slIMPOSTO.Add(new Label { Text = "Aguarde. Enviando Cálculo ...", HorizontalTextAlignment = TextAlignment.Center });
                    var envio = await _db.Enviar_PedidoImposto(_pedidoimposto);
                    slIMPOSTO.Children.Clear();

                    Grid _grid = new Grid
                    {
                        RowDefinitions = { new RowDefinition() },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition(),
                            new ColumnDefinition(),
                            new ColumnDefinition(),
                        }
                    };

                    _grid.Add(new Label { Text = "PRODUTO" }, 0, 0);
                    _grid.Add(new Label { Text = "ALÍQUOTA", HorizontalTextAlignment = TextAlignment.Center }, 0, 0);
                    _grid.Add(new Label { Text = "VALOR", HorizontalTextAlignment = TextAlignment.End }, 0, 0);

                    // A null list means no usable answer: the user is told, and the method returns
                    // with the panel empty, without touching the stored lines or calling Get_PEDI.
                    if (envio.pedidoimposto is null)
                    {
                        await Aplicacao.Funcoes.Mensagem("IMPOSTO NÃO CALCULADO\nVERIFIQUE SUA INTERNET OU ENTRE EM CONTATO COM O DEPTO DE TI !", "ATENÇÃO");
                        return;
                    }

                    double _valor_ipi = 0.0, _valor_subs = 0.0, _valor_icmr = 0.0, _valor_suframa = 0.0, _subtotal = 0.0;

                    // IPI, ICMS retido and substitution amounts count only when their rate is
                    // above zero, and SUFRAMA only when its amount is above zero. The merchandise
                    // subtotal adds every returned line's pedi_vlr_item.
                    foreach (PedidoImposto _item in envio.pedidoimposto)
                    {
                        if (_item.pedi_aliq_ipi > 0)
                            _valor_ipi += _item.pedi_vlr_ipi;

                        if (_item.pedi_aliq_icmr > 0)
                            _valor_icmr += _item.pedi_vlr_icmr;

                        if (_item.pedi_aliq_subs > 0)
                            _valor_subs += _item.pedi_vlr_subs;

                        if (_item.pedi_vlr_suframa > 0)
                            _valor_suframa += _item.pedi_vlr_suframa;

                        _subtotal += _item.pedi_vlr_item;
                    }

                    // The three taxes are added, the SUFRAMA discount is taken off, and the result
                    // is rounded to cents. Example: subtotal 1000.00, IPI 50.00, ICMS retido 0,
                    // substitution 20.00 and SUFRAMA 70.00 give 1000.00 + 70.00 - 70.00 = 1000.00.
                    var _total = Math.Round(_subtotal + (_valor_ipi + _valor_icmr + _valor_subs) - _valor_suframa, 2);

                    Grid _gridtotal = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition(),
                            new RowDefinition(),
                            new RowDefinition(),
                            new RowDefinition()
                        },
                        ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
                    };

                    _gridtotal.Add(new Label { Text = "Total Mercadoria", FontAttributes = FontAttributes.Bold }, 0, 0);
                    // The "R$ #0.00" format puts a literal R$ before at least one integer digit
                    // and exactly two decimals. So 1234.5 shows as R$ 1234.50, using the current
                    // culture's decimal separator.
                    _gridtotal.Add(new Label { Text = $"{_subtotal.ToString("R$ #0.00")}", FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End }, 1, 0);
                    _gridtotal.Add(new Label { Text = "Desconto Suframa", FontAttributes = FontAttributes.Bold }, 0, 1);
                    _gridtotal.Add(new Label { Text = $"{_valor_suframa.ToString("R$ #0.00")}", FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End }, 1, 1);
                    _gridtotal.Add(new Label { Text = "Total Impostos", FontAttributes = FontAttributes.Bold }, 0, 2);
                    // Total Impostos is the same three-tax sum used in the order total; SUFRAMA
                    // has its own row and is not netted here.
                    _gridtotal.Add(new Label { Text = $"{(_valor_ipi + _valor_subs + _valor_icmr).ToString("R$ #0.00")}", FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End }, 1, 2);
                    _gridtotal.Add(new Label { Text = "Total Pedido", FontAttributes = FontAttributes.Bold }, 0, 3);
                    _gridtotal.Add(new Label { Text = $"{_total.ToString("R$ #0.00")}", FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End }, 1, 3);

                    slIMPOSTO.Add(new BoxView { HeightRequest = 1 });
                    slIMPOSTO.Add(_gridtotal);

                    // In this second pass, each returned record is matched back to its stored line
                    // and drawn as its own block under the totals.
                    foreach (PedidoImposto _item in envio.pedidoimposto)
                    {
                        double totitem = 0.0, vl_ipi = 0.0, vl_suframa = 0.0;

                        using (var _conn = new SQLiteConnection(App.DatabaseLocation))
                        {
                            // The stored line is found by company, order and product id, taking
                            // the first match. Two lines of the same product in one order would
                            // therefore both resolve to the same stored row.
                            var gettotitem = _conn.Table<PedidoItem>()
                                .Where(p => p.pedi_pedf_emp_id == _item.pedi_pedf_emp_id && p.pedi_pedf_id == _item.pedi_pedf_id && p.pedi_prod_id == _item.pedi_prod_id).FirstOrDefault();

                            // When no stored line matches, nothing is written. The item's subtotal
                            // rows then show 0.00 for merchandise and for total with taxes, while
                            // its tax rows still show the returned figures.
                            if (gettotitem is not null)
                            {
                                gettotitem.pedi_aliq_icms = _item.pedi_aliq_icms;
                                gettotitem.pedi_vlr_icms = _item.pedi_vlr_icms;
                                gettotitem.pedi_aliq_subs = _item.pedi_aliq_subs;
                                gettotitem.pedi_vlr_subs = _item.pedi_vlr_subs;
                                gettotitem.pedi_aliq_icmr = _item.pedi_aliq_icmr;
                                gettotitem.pedi_vlr_icmr = _item.pedi_vlr_icmr;
                                gettotitem.pedi_aliq_ipi = _item.pedi_aliq_ipi;
                                gettotitem.pedi_vlr_ipi = _item.pedi_vlr_ipi;
                                gettotitem.pedi_aliq_pis = _item.pedi_aliq_pis;
                                gettotitem.pedi_vlr_pis = _item.pedi_vlr_pis;
                                gettotitem.pedi_aliq_cofins = _item.pedi_aliq_cofins;
                                gettotitem.pedi_vlr_cofins = _item.pedi_vlr_cofins;
                                // Freight, freight per kg and insurance are taken from the
                                // returned record, so whatever the service sends for them replaces
                                // the stored values.
                                gettotitem.pedi_vlr_frete = _item.pedi_vlr_frete;
                                gettotitem.pedi_vlr_frete_kg = _item.pedi_vlr_frete_kg;
                                gettotitem.pedi_vlr_seguro = _item.pedi_vlr_seguro;
                                gettotitem.pedi_vlr_suframa = _item.pedi_vlr_suframa;

                                // vl_ipi gathers IPI, ICMS retido and substitution for this line
                                // under the same rate-above-zero rule as the order totals. It is
                                // therefore the line's whole added tax, not IPI alone.
                                if (_item.pedi_aliq_ipi > 0)
                                    vl_ipi += _item.pedi_vlr_ipi;

                                if (_item.pedi_aliq_icmr > 0)
                                    vl_ipi += _item.pedi_vlr_icmr;

                                if (_item.pedi_aliq_subs > 0)
                                    vl_ipi += _item.pedi_vlr_subs;

                                totitem = _item.pedi_vlr_item;
                                vl_suframa = _item.pedi_vlr_suframa;
                                // pedi_vlr_imposto is the stored line's own pedi_vlr_item plus
                                // those taxes, without the SUFRAMA discount. For example, item
                                // 200.00 with IPI 10.00 and substitution 4.00 stores 214.00.
                                gettotitem.pedi_vlr_imposto = gettotitem.pedi_vlr_item + vl_ipi;

                                // The save goes through DB.Update rather than _conn, so the
                                // connection opened in this block serves only the lookup.
                                DB.Update(ref gettotitem);
                            }
                            _conn.Close();
                        }

                        Grid _gridproduto = new Grid { RowDefinitions = { new RowDefinition() }, ColumnDefinitions = { new ColumnDefinition() } };
                        // The heading shows the description and product id as the service returned
                        // them.
                        _gridproduto.Add(new Label { Text = $"{_item.pedi_prod_descr} [{_item.pedi_prod_id}]", FontAttributes = FontAttributes.Bold, TextColor = Color.Parse("RoyalBlue") }, 0, 0);

                        Grid _gridicms = new Grid
                        {
                            RowDefinitions = { new RowDefinition() },
                            ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() }
                        };

                        _gridicms.Add(new Label { Text = "ICMS" }, 0, 0);
                        _gridicms.Add(new Label { Text = $"{_item.pedi_aliq_icms.ToString("#0.00")}", HorizontalTextAlignment = TextAlignment.Center }, 1, 0);
                        _gridicms.Add(new Label { Text = $"{_item.pedi_vlr_icms.ToString("#0.00")}", HorizontalTextAlignment = TextAlignment.End }, 2, 0);

                        Grid _gridicmr = new Grid
                        {
                            RowDefinitions = { new RowDefinition() },
                            ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() }
                        };

                        _gridicmr.Add(new Label { Text = "ICMS RETIDO" }, 0, 0);
                        _gridicmr.Add(new Label { Text = $"{_item.pedi_aliq_icmr.ToString("#0.00")}", HorizontalTextAlignment = TextAlignment.Center }, 1, 0);
                        _gridicmr.Add(new Label { Text = $"{_item.pedi_vlr_icmr.ToString("#0.00")}", HorizontalTextAlignment = TextAlignment.End }, 2, 0);

                        Grid _gridsubs = new Grid
                        {
                            RowDefinitions = { new RowDefinition() },
                            ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() }
                        };

                        _gridsubs.Add(new Label { Text = "ICMS SUBST" }, 0, 0);
                        _gridsubs.Add(new Label { Text = $"{_item.pedi_aliq_subs.ToString("#0.00")}", HorizontalTextAlignment = TextAlignment.Center }, 1, 0);
                        _gridsubs.Add(new Label { Text = $"{_item.pedi_vlr_subs.ToString("#0.00")}", HorizontalTextAlignment = TextAlignment.End }, 2, 0);

                        Grid _gridipi = new Grid
                        {
                            RowDefinitions = { new RowDefinition() },
                            ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() }
                        };

                        _gridipi.Add(new Label { Text = "IPI" }, 0, 0);
                        _gridipi.Add(new Label { Text = $"{_item.pedi_aliq_ipi.ToString("#0.00")}", HorizontalTextAlignment = TextAlignment.Center }, 1, 0);
                        _gridipi.Add(new Label { Text = $"{_item.pedi_vlr_ipi.ToString("#0.00")}", HorizontalTextAlignment = TextAlignment.End }, 2, 0);

                        Grid _gridpis = new Grid
                        {
                            RowDefinitions = { new RowDefinition() },
                            ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() }
                        };

                        _gridpis.Add(new Label { Text = "PIS" }, 0, 0);
                        _gridpis.Add(new Label { Text = $"{_item.pedi_aliq_pis.ToString("#0.00")}", HorizontalTextAlignment = TextAlignment.Center }, 1, 0);
                        _gridpis.Add(new Label { Text = $"{_item.pedi_vlr_pis.ToString("#0.00")}", HorizontalTextAlignment = TextAlignment.End }, 2, 0);

                        Grid _gridcofins = new Grid
                        {
                            RowDefinitions = { new RowDefinition() },
                            ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() }
                        };

                        _gridcofins.Add(new Label { Text = "COFINS" }, 0, 0);
                        _gridcofins.Add(new Label { Text = $"{_item.pedi_aliq_cofins.ToString("#0.00")}", HorizontalTextAlignment = TextAlignment.Center }, 1, 0);
                        _gridcofins.Add(new Label { Text = $"{_item.pedi_vlr_cofins.ToString("#0.00")}", HorizontalTextAlignment = TextAlignment.End }, 2, 0);

                        Grid _gridsuframa = new Grid
                        {
                            RowDefinitions = { new RowDefinition() },
                            ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() }
                        };
                        // SUFRAMA is the only amount subtracted in the order and line totals; its
                        // rate is shown here only as returned.
                        _gridsuframa.Add(new Label { Text = $"SUFRAMA" }, 0, 0);
                        _gridsuframa.Add(new Label { Text = $"{_item.pedi_aliq_suframa.ToString("#0.00")}", HorizontalTextAlignment = TextAlignment.Center }, 1, 0);
                        _gridsuframa.Add(new Label { Text = $"{_item.pedi_vlr_suframa.ToString("#0.00")}", HorizontalTextAlignment = TextAlignment.End }, 2, 0);

                        Grid _gridsubtotal = new Grid
                        {
                            RowDefinitions = { new RowDefinition(), new RowDefinition(), new RowDefinition() },
                            ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
                        };

                        _gridsubtotal.Add(new Label { Text = "Total Mercadoria", FontAttributes = FontAttributes.Bold }, 0, 0);
                        _gridsubtotal.Add(new Label { Text = $"{totitem.ToString("R$ #0.00")}", FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End }, 1, 0);
                        _gridsubtotal.Add(new Label { Text = "Total com Impostos", FontAttributes = FontAttributes.Bold }, 0, 1);
                        // The line total is merchandise plus the added taxes minus SUFRAMA. For
                        // example, 200.00 + 14.00 - 6.00 shows R$ 208.00, while the stored
                        // pedi_vlr_imposto for the same line stays 214.00.
                        _gridsubtotal.Add(new Label { Text = $"{(totitem + vl_ipi - vl_suframa).ToString("R$ #0.00")}", FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End }, 1, 1);

                        // Each line's block runs: heading, ICMS, ICMS RETIDO, ICMS SUBST, IPI,
                        // PIS, COFINS, SUFRAMA, a divider, then the subtotal rows. PIS, COFINS and
                        // plain ICMS are shown but enter no total.
                        slIMPOSTO.Add(new BoxView { HeightRequest = 2 });
                        slIMPOSTO.Add(_gridproduto);
                        slIMPOSTO.Add(_gridicms);
                        slIMPOSTO.Add(_gridicmr);
                        slIMPOSTO.Add(_gridsubs);
                        slIMPOSTO.Add(_gridipi);
                        slIMPOSTO.Add(_gridpis);
                        slIMPOSTO.Add(_gridcofins);
                        slIMPOSTO.Add(_gridsuframa);

                        slIMPOSTO.Add(new BoxView { HeightRequest = 1 });
                        slIMPOSTO.Add(_gridsubtotal);
                    }
                    // Get_PEDI runs only after every returned record has been written back; the
                    // early returns for no items or no answer skip it.
                    Get_PEDI();
                }
            }
        }
        catch (Exception ex)
        {
            // The exception is only written to the console and not rethrown, so callers awaiting
            // this method see it complete normally.
            System.Console.WriteLine(ex);
        }
    }

    /// <summary>
    /// EVMEZA: the tax request of Get_Impostos, with the customer's share of the simulated freight
    /// (nVLR_TOT_FRETE_SIM, left by Get_FreteSimulado just before) split over the items.
    /// </summary>
    private async Task Get_ImpostosEvmeZa()
    {
        // Passing true turns on the freight split. This method sets no freight value itself, so it
        // prices with whatever nVLR_TOT_FRETE_SIM holds when called.
        await Get_Impostos(true);
    }

    /// <summary>
    /// DORVEVIO: the tax request of Get_Impostos, with the per-package freight total
    /// (nVLR_TOT_FRETE_SIM, left by Get_FreteEmbalagem just before) split over the items.
    /// </summary>
    private async Task Get_ImpostosDorveVio()
    {
        // The body is the same as Get_ImpostosEvmeZa, so the two differ only in which freight
        // total the caller has left in nVLR_TOT_FRETE_SIM.
        await Get_Impostos(true);
    }
}
