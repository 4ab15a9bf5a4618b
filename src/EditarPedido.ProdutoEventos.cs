/*
 * Builds the product rows of an order-editing tabbed page and handles the page's item, header and
 * tab events. Tapping a product row loads that product into App.ProdutoApp and jumps to the item
 * tab, and the quantity, unit-price and discount handlers then read that shared product.
 * lEdicaoItem stops the price and discount handlers from feeding each other, and lInjecaoItem
 * mutes them while values are loaded in code. Header handlers record the user's choices in
 * objHASH_ALT. Each tab change refreshes what that tab needs, such as the product list, a
 * recalculated order, taxes or the payment-form options.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using CommunityToolkit.Maui.Alerts;
using System.ComponentModel;

namespace ZenroRix;

public partial class EditarPedido : TabbedPage
{
    /// <summary>
    /// Returns one product row template: a VerticalStackLayout inside a Border, with labels bound
    /// by property name, so the binding context must be a product-like object. The layout is fixed
    /// when the template is built, from sREGRA_ABREV and sREGRA_ESTQ.
    /// </summary>
    private object CriarItemProduto()
    {
        VerticalStackLayout vs_produto = new VerticalStackLayout();
        
        // The product id travels in AutomationId through the binding, so the tap handler can find
        // the tapped product from the view alone.
        vs_produto.SetBinding(VerticalStackLayout.AutomationIdProperty, "prod_id");
        
        TapGestureRecognizer tap_produto = new TapGestureRecognizer();
        tap_produto.Tapped += async (s, e) =>
        {
            // s is the stack layout that holds the recognizer, so the cast holds for taps on this
            // row.
            string _id = (s as VerticalStackLayout).AutomationId;
            // Searches the Produto table for the row whose id, as a string, equals the
            // AutomationId; with no match pk is null and the tap only clears the state below.
            Produto pk = DB.GetTable<Produto>().FirstOrDefault(x => x.prod_id.ToString() == _id);

            // Clears the guard that VlrUnit_TextChanged and PcDesc_TextChanged check, so they are
            // not left blocked when a new product is chosen.
            lEdicaoItem = false;

            // App.ProdutoApp is shared with the quantity and price handlers; clearing it first
            // means a failed lookup leaves no stale product behind.
            App.ProdutoApp = null;
            if (pk != null)
            {
                App.ProdutoApp = pk;

                // Codes 4, 5 and 6 each show an awaited warning, but none of them stops the
                // selection; any other code shows nothing.
                if(App.ProdutoApp.prod_flg_qualif == "4")
                {
                    await Funcoes.Mensagem("Produto fora de linha", "ATENÇÃO");
                }

                if (App.ProdutoApp.prod_flg_qualif == "5")
                {
                    await Funcoes.Mensagem("Produto sob encomenda", "ATENÇÃO");
                }

                if (App.ProdutoApp.prod_flg_qualif == "6")
                {
                    await Funcoes.Mensagem("Produto fora de linha ou sob encomenda sem estoque", "ATENÇÃO");
                }

                // After the item is refreshed, the page moves to the fourth tab (index 3), so this
                // depends on the order of Children.
                await ATUALIZAR_ITEM();
                CurrentPage = this.Children[3];
            }
        };
        vs_produto.GestureRecognizers.Add(tap_produto);        

        Label lbProduto = new Label()
        {
            Margin = new Thickness(2, 0, 2, 0),
            FontAttributes = FontAttributes.Bold,
            HorizontalTextAlignment = TextAlignment.Start
        };
        
        // "N" shows the full description and "S" the abbreviation; any other value leaves the
        // caption unbound and empty.
        if (sREGRA_ABREV == "N")
        {
            lbProduto.SetBinding(Label.TextProperty, "prod_descr");
        }

        if (sREGRA_ABREV == "S")
        {
            lbProduto.SetBinding(Label.TextProperty, "prod_abrev");
        }

        Label lbProduto_Descr = new Label()
        {
            Margin = new Thickness(2, 0, 2, 0),
            TextColor = Colors.RoyalBlue,
            HorizontalTextAlignment = TextAlignment.Start
        };
        lbProduto_Descr.SetBinding(Label.TextProperty, "prod_descr_com");

        Label lbProduto_Preco = new Label()
        {
            Margin = new Thickness(2, 0, 2, 0),
            HorizontalTextAlignment = TextAlignment.Start
        };
        // "c2" is the current culture's currency format with two decimals.
        lbProduto_Preco.SetBinding(Label.TextProperty, "prod_preco_tprc", stringFormat: "{0:c2}");

        // Stock rule "2" gives the detailed layout of description, price, stock, unit, box factor
        // and weights; any other value shows only the caption and the price.
        if (sREGRA_ESTQ == "2")
        {
            Label lbSaldo_Prod = new Label()
            {
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center
            };
            // The custom format groups thousands and always shows at least one digit, so 0 is
            // shown as "Estq 0".
            lbSaldo_Prod.SetBinding(Label.TextProperty, "prod_saldo", stringFormat: "Estq {0:###,###,##0}");

            Label lbSigla_Prod = new Label()
            {
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center
            };
            lbSigla_Prod.SetBinding(Label.TextProperty, "prod_und_vda", stringFormat: "Und {0}");

            Label lbFator_Cx = new Label()
            {
                Margin = new Thickness(2, 0, 2, 0),
                HorizontalTextAlignment = TextAlignment.End
            };
            // The space inside the format is a literal, so 12 is shown as "Cx  12.000", with three
            // decimals and the culture's separator.
            lbFator_Cx.SetBinding(Label.TextProperty, "prod_fator_cx", stringFormat: "Cx {0: #0.000}");

            //grid com coluna proporcional e alinhada
            Grid gridCol3Lin1 = new Grid()
            {
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Fill,
                RowDefinitions = { new RowDefinition(), new RowDefinition() },
                ColumnDefinitions = { new ColumnDefinition() }
            };
            gridCol3Lin1.Add(lbProduto, 0, 0);
            gridCol3Lin1.Add(lbProduto_Descr, 0, 1);
            vs_produto.Add(gridCol3Lin1);

            //grid com coluna proporcional e alinhada
            Grid gridCol3Lin2 = new Grid()
            {
                Margin = new Thickness(2, 0, 2, 0),
                HorizontalOptions = LayoutOptions.Fill,
                RowDefinitions = { new RowDefinition() },
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() }
            };
            // Four equal columns on one row: price, stock, sale unit and box factor.
            gridCol3Lin2.Add(lbProduto_Preco, 0, 0);
            gridCol3Lin2.Add(lbSaldo_Prod, 1, 0);
            gridCol3Lin2.Add(lbSigla_Prod, 2, 0);
            gridCol3Lin2.Add(lbFator_Cx, 3, 0);
            vs_produto.Add(gridCol3Lin2);

            {
                // The extra braces only limit the scope of the weight labels and their grid.
                Label lbPeso_Liq = new Label()
                {
                    Margin = new Thickness(2, 0, 2, 0),
                    HorizontalTextAlignment = TextAlignment.Start
                };
                lbPeso_Liq.SetBinding(Label.TextProperty, "prod_peso_liq", stringFormat: "Peso Liq {0: #0.000}");

                Label lbPeso_Brt = new Label()
                {
                    Margin = new Thickness(2, 0, 2, 0),
                    HorizontalTextAlignment = TextAlignment.End
                };
                lbPeso_Brt.SetBinding(Label.TextProperty, "prod_peso_brt", stringFormat: "Peso Brt {0: #0.000}");

                //grid com coluna proporcional e alinhada
                Grid gridCol2Lin1 = new Grid()
                {
                    Margin = new Thickness(2, 0, 2, 0),
                    HorizontalOptions = LayoutOptions.Fill,
                    RowDefinitions = { new RowDefinition() },
                    ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
                };
                gridCol2Lin1.Add(lbPeso_Liq, 0, 0);
                gridCol2Lin1.Add(lbPeso_Brt, 1, 0);
                vs_produto.Add(gridCol2Lin1);
            }
        }
        else
        {
            // One star-width column with two rows puts the caption above the price.
            Grid gridCol3Lin2 = new Grid()
            {
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Fill,
                RowDefinitions = { new RowDefinition(), new RowDefinition() },
                ColumnDefinitions = { new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) } }
            };
            gridCol3Lin2.Add(lbProduto, 0, 0);
            gridCol3Lin2.Add(lbProduto_Preco, 0, 1);
            vs_produto.Add(gridCol3Lin2);
        }

        // The Border around the stack is what the template returns.
        Border row = new Border() { Content = vs_produto };

        return row;
    }

    /// <summary>
    /// Turns a box count into units: the new value is multiplied by prod_fator_cx, or kept as it is
    /// when the factor is zero, e.g. 3 boxes with factor 12 give "36.00" in pedi_qtde. Does nothing
    /// until a product has been tapped.
    /// </summary>
    private void QtdeCaixa_ValueChanged(object s, ValueChangedEventArgs e)
    {
        if(App.ProdutoApp == null)
        {
            return;
        }

        double dVlrCalc = e.NewValue;

        if (App.ProdutoApp.prod_fator_cx != 0)
        {
            dVlrCalc = e.NewValue * App.ProdutoApp.prod_fator_cx;
        }

        pedi_qtde.Text = dVlrCalc.ToString("#0.00");
    }

    /// <summary>
    /// The item total is unit price times quantity, each read with Funcoes.Get_Number, shown as
    /// currency; e.g. 2.50 × 4 gives 10.00.
    /// </summary>
    private void Qtde_TextChanged(object s, TextChangedEventArgs e)
    {
        double dVlr_Item = Funcoes.Get_Number(pedi_vlr_unit.Text) * Funcoes.Get_Number(pedi_qtde.Text);

        pedi_vlr_item.Text = dVlr_Item.ToString("c2");
    }

    /// <summary>
    /// Turns a typed unit price into a discount percentage, which is negative when the price is
    /// above the table price. Freight or packaging is taken out of both values first, so the
    /// percentage covers only the product price.
    /// </summary>
    private void VlrUnit_TextChanged(object s, TextChangedEventArgs e)
    {
        // Skipped while item values are being loaded in code.
        if (lInjecaoItem) { return; }

        // ObterFrete is read for App.ProdutoApp, so a product must have been selected before this
        // runs.
        double dFrete_Embalag = ObterFrete(App.ProdutoApp.prod_id, false);         
        double dVlrPraticado = Funcoes.Get_Number((s as Entry).Text);
        double dVlrTabela = Funcoes.Get_Number(pedi_vlr_tprc.Text);

        // While lEdicaoItem is set, PcDesc_TextChanged does nothing, so writing pedi_pc_desc here
        // does not start a price recalculation that would overwrite the typed price.
        if (!lEdicaoItem)
        {
            if (dVlrPraticado != dVlrTabela)
            {
                lEdicaoItem = true;

                //retira embalagem do valor tabela e preço praticado
                dVlrTabela = dVlrTabela - dFrete_Embalag;
                dVlrPraticado = dVlrPraticado - dFrete_Embalag;

                // Example: table 110, typed 100, freight 10 gives 100 and 90, then 100 −
                // 90·100/100 = 10, so "10.00". If the table value without freight is zero, it
                // divides by 1 instead of zero.
                double dDescAcresc = Math.Round((100 - ((dVlrPraticado * 100) / (dVlrTabela == 0 ? 1 : dVlrTabela))), 6);

                pedi_pc_desc.Text = dDescAcresc.ToString("#0.00");

                // The total is worked out again here because the typed unit price has changed.
                double dVlr_Item = Funcoes.Get_Number(pedi_vlr_unit.Text) * Funcoes.Get_Number(pedi_qtde.Text);

                pedi_vlr_item.Text = dVlr_Item.ToString("c2");

                lEdicaoItem = false;
            }
            else
            {
                lEdicaoItem = true;

                // Equal prices mean no discount; the literal uses a comma as its decimal
                // separator.
                pedi_pc_desc.Text = "0,00";

                lEdicaoItem = false;
            }
        }
    }

    /// <summary>
    /// Does the inverse of VlrUnit_TextChanged: the percentage is applied to the table price
    /// without freight, and the freight is then added back. Example: table 110, freight 10, 10%
    /// gives 100 − 10 = 90, then 90 + 10 = "100.00". Values above 100 are ignored, and a negative
    /// value raises the price.
    /// </summary>
    private void PcDesc_TextChanged(object s, TextChangedEventArgs e)
    {
        if (lInjecaoItem) { return; }

        double dFrete_Embalag = ObterFrete(App.ProdutoApp.prod_id, false);

        double dDescAcresc = Funcoes.Get_Number((s as Entry).Text);
        double dVlrTabela = Funcoes.Get_Number(pedi_vlr_tprc.Text);
              
        if (dDescAcresc <= 100 && !lEdicaoItem)
        {
            lEdicaoItem = true;

            //retira embalagem do valor de tabela para aplicar o % de desconto
            dVlrTabela = dVlrTabela - dFrete_Embalag;

            double dVlrPraticado = Math.Round((dVlrTabela - ((dVlrTabela * dDescAcresc) / 100)), 6);

            //volta a embalagem para valor unit praticado
            dVlrPraticado = dVlrPraticado + dFrete_Embalag;

            // With lEdicaoItem set, VlrUnit_TextChanged skips its work for this write, so the
            // discount the user typed is not recomputed from the rounded price.
            pedi_vlr_unit.Text = dVlrPraticado.ToString("#0.00");                        

            double dVlr_Item = Funcoes.Get_Number(pedi_vlr_unit.Text) * Funcoes.Get_Number(pedi_qtde.Text);
           
            pedi_vlr_item.Text = dVlr_Item.ToString("c2");

            lEdicaoItem = false;
        }
    }

    /// <summary>
    /// When a prazo is chosen and a payment form is already selected, reloads the
    /// maturity-condition picker, selects its first entry and applies REGRA_FORMA_CVTO for that
    /// form. It then always stores the prazo id, as a string, in objHASH_ALT.
    /// </summary>
    private void Prazo_SelectedIndexChanged(object s, EventArgs e)
    {
        if (lInjecaoItem) { return; }

        if (dpPrazo.SelectedIndex != -1) {
            if (pedf_fpg_id.SelectedIndex != -1)
            {
                int iFpgId = (pedf_fpg_id.SelectedItem as FormaPgto).fpg_id;

                pedf_cvto_id.ItemsSource = tbCondVcto;
                pedf_cvto_id.ItemDisplayBinding = new Binding("cvto_descr");
                pedf_cvto_id.SelectedIndex = 0;

                REGRA_FORMA_CVTO(iFpgId);
            }

            objHASH_ALT.pedf_flg_prazo = (dpPrazo.SelectedItem as TabPrazo).tprz_id.ToString();
        }
    }

    /// <summary>
    /// Only acts while the switch is enabled: off means CIF, stored as "N", and on means FOB,
    /// stored as "S".
    /// </summary>
    private void FlgFrete_PropertyChanged(object s, PropertyChangedEventArgs e)
    {
        if (pedf_flg_frete.IsEnabled)
        {
            lbFrete.Text = "Frete CIF";

            if (pedf_flg_frete.IsToggled)
            {
                lbFrete.Text = "Frete FOB";
            }

            objHASH_ALT.pedf_flg_frete = pedf_flg_frete.IsToggled ? "S" : "N";
        }
    }

    /// <summary>
    /// Off means own fleet, stored as 1, and on means third-party fleet, stored as 2.
    /// </summary>
    private void TipoFrete_PropertyChanged(object s, PropertyChangedEventArgs e)
    {
        if (pedf_tipo_frete.IsEnabled)
        {
            lbTipoFrete.Text = "Frota PRÓPRIA";

            if (pedf_tipo_frete.IsToggled)
            {
                lbTipoFrete.Text = "Frota TERCEIROS";
            }

            objHASH_ALT.pedf_tipo_frete = pedf_tipo_frete.IsToggled ? 2 : 1;
        }
    }

    /// <summary>
    /// Off means no pickup, stored as "N", and on means pickup, stored as "S".
    /// </summary>
    private void FlgRetira_PropertyChanged(object s, PropertyChangedEventArgs e)
    {
        if (pedf_flg_retira.IsEnabled)
        {
            lbRetira.Text = "Retira NÃO";

            if (pedf_flg_retira.IsToggled)
            {
                lbRetira.Text = "Retira SIM";
            }

            objHASH_ALT.pedf_flg_retira = pedf_flg_retira.IsToggled ? "S" : "N";
        }
    }

    /// <summary>
    /// All three switches are reset, then set from the freight type: 1 all off, 2 only the fleet
    /// switch on, 3 only the freight switch on, 4 all on. Any other id leaves them all off before
    /// the carrier is positioned.
    /// </summary>
    private void TipoFreteId_SelectedIndexChanged(object s, EventArgs e)
    {
        if ((s as Picker).SelectedIndex != -1)
        {            
            pedf_flg_retira.IsToggled = false;
            pedf_flg_frete.IsToggled = false;
            pedf_tipo_frete.IsToggled = false;

            switch ((pedf_tfre_id.SelectedItem as TipoFrete).tfre_id)
            {
                case 1: //CIF PROPRIO
                    pedf_flg_frete.IsToggled = false;
                    pedf_flg_retira.IsToggled = false;
                    pedf_tipo_frete.IsToggled = false;
                    break;

                case 2: //CIF TERCEIRO
                    pedf_flg_frete.IsToggled = false;
                    pedf_flg_retira.IsToggled = false;
                    pedf_tipo_frete.IsToggled = true;
                    break;

                case 3: //FOB
                    pedf_flg_frete.IsToggled = true;
                    pedf_flg_retira.IsToggled = false;
                    pedf_tipo_frete.IsToggled = false;
                    break;

                case 4: //RETIRA
                    pedf_flg_frete.IsToggled = true;
                    pedf_flg_retira.IsToggled = true;
                    pedf_tipo_frete.IsToggled = true;
                    break;
            }

            PosicionarTransp();
        }
    }

    /// <summary>
    /// Applies the maturity rule again for the selected payment form on each text change.
    /// </summary>
    private void RegraFormaCvto_TextChanged(object s, TextChangedEventArgs e)
    {
        int iFpgId = (pedf_fpg_id.SelectedItem as FormaPgto).fpg_id;

        REGRA_FORMA_CVTO(iFpgId);
    }

    private void Transp_TextChanged(object s, TextChangedEventArgs e)
    {
        PosicionarTransp();
    }
    
    /// <summary>
    /// Recalculates the order for the newly chosen price table, but only when PEDF_TEM_ALT reports
    /// changed data.
    /// </summary>
    private async void TabPreco_SelectedIndexChanged(object sender, EventArgs e)
    {
        int iTelaTprc = (pedf_tprc_id.SelectedItem as TabPreco).tprc_id;

        //verificar se tem alteração de dados no pedido
        if (PEDF_TEM_ALT())
        {
            await RECALCULAR_PEDF(iTelaTprc); //atualiza variavel App.PEDF
        }
    }

    private async void Impostos_Clicked(object s, EventArgs e)
    {
        // The tenant is compared in upper case, so its letter case does not matter. EVMEZA
        // simulates freight before its tax call, DORVEVIO loads freight and packaging before its
        // own, and every other tenant uses the generic tax calculation.
        if (App.TenantId.ToUpper() == "EVMEZA")
        {
            Get_FreteSimulado(App.PEDF.pedf_tprc_id);

            await Get_ImpostosEvmeZa();
        }
        else if (App.TenantId.ToUpper() == "DORVEVIO")
        {
            Get_FreteEmbalagem(App.PEDF.pedf_tprc_id);

            await Get_ImpostosDorveVio();
        }
        else
        {
            await Get_Impostos();
        }
    }    
    
    /// <summary>
    /// Runs on every tab change. It refreshes the reason pickers, then acts on the tab title:
    /// Produtos, Cesta and Impostos each have their own step, and the last tab also has one. Any
    /// exception is written to the console and swallowed, so the steps after the failing one are
    /// skipped.
    /// </summary>
    private async void Pagina_CurrentPageChanged(object s, EventArgs e)
    {
        try
        {
            int iOpft_tipo_fat = (pedf_opft_id.SelectedItem as OperFat).opft_tipo_fat;

            // The exchange-reason section is shown only for billing type 18.
            slMOTV_TROCA.IsVisible = iOpft_tipo_fat == 18;
            pedi_motv_id_troca.ItemsSource = tbMotvTroca;
            pedi_motv_id_troca.ItemDisplayBinding = new Binding("tb_descr");

            pedf_motv_id_rota.ItemsSource = tbMotvRota;
            pedf_motv_id_rota.ItemDisplayBinding = new Binding("tb_descr");

            int _page = this.Children.IndexOf(this.CurrentPage);
            String _page_name = this.CurrentPage.Title;
            int _ult_page = this.Children.Count;

            // Loads the products for the selected price table and scrolls back to the top.
            if (_page_name == "Produtos")
            {
                string sTelaTprc = Funcoes.Get_Str((pedf_tprc_id.SelectedItem as TabPreco).tprc_id);
                Get_PROD(sTelaTprc);
                await scItem.ScrollToAsync(0, 0, true);
            }

            if (_page_name == "Cesta")
            {
                lstPEDI.IsVisible = true;
                
                string sTelaTprc = Funcoes.Get_Str((pedf_tprc_id.SelectedItem as TabPreco).tprc_id);

                //verificar se tem alteração de dados no pedido
                if (PEDF_TEM_ALT())
                {
                    await RECALCULAR_PEDF(Funcoes.Get_Int(sTelaTprc)); //atualiza variavel App.PEDF
                }
            }

            if (_page_name == "Impostos")
            {
                // A prazo whose description contains "A VISTA ESPECIAL" is checked before the
                // taxes are calculated.
                if ((dpPrazo.SelectedItem as TabPrazo).tprz_descr.Contains("A VISTA ESPECIAL"))
                {
                    this.VERIFICAR_PEDIDO_VISTA();
                }

                Aplicacao.Funcoes.ShowPopup("Aguarde. Calculando...", "",true, true);

                if (App.TenantId.ToUpper() == "EVMEZA")
                {
                    Get_FreteSimulado(App.PEDF.pedf_tprc_id);

                    await Get_ImpostosEvmeZa();
                }
                else if (App.TenantId.ToUpper() == "DORVEVIO")
                {
                    Get_FreteEmbalagem(App.PEDF.pedf_tprc_id);

                    await Get_ImpostosDorveVio();
                }
                else
                {
                    await Get_Impostos();
                }
                                                
                Aplicacao.Funcoes.HidePopup();
            }

            // The last tab is found by position, not by title, so it still matches if the tabs are
            // renamed.
            if (_page == _ult_page-1)
            {
                if(App.CLI.cli_dia_vis > 0)
                {
                    //atualizar aqui a exibicao do motv rota de visita.
                    slMOTV_ROTA.IsVisible = App.CLI.cli_dia_vis != (int)DateTime.Now.DayOfWeek + 1;
                }
                else
                {
                    slMOTV_ROTA.IsVisible = false;
                }

                // With prazo rule "2", the payment-form picker is limited to the form linked to
                // the selected prazo. The matching entries are copied into a new list, and the
                // first one is selected if any exist.
                if (sREGRA_PRAZO == "2")
                {
                    int iTprz_fpg_id = (dpPrazo.SelectedItem as TabPrazo).tprz_fpg_id;

                    List<FormaPgto>? _Fpgto = new List<FormaPgto>();

                    foreach (FormaPgto item in tbFormaPgto)
                    {
                        if (item.fpg_id == iTprz_fpg_id)
                        {
                            // Only these five fields are copied into the new entries.
                            _Fpgto.Add(new FormaPgto()
                            {
                                fpg_emp_id = item.fpg_emp_id,
                                fpg_id = item.fpg_id,
                                fpg_descr = item.fpg_descr,
                                fpg_usr_id = item.fpg_usr_id,
                                fpg_dta_cad = item.fpg_dta_cad
                            });
                        }
                    }

                    pedf_fpg_id.ItemsSource = _Fpgto;

                    if (_Fpgto.Count > 0)
                    {
                        pedf_fpg_id.SelectedIndex = 0;
                    }
                }

                string sTelaTprc = (pedf_tprc_id.SelectedItem as TabPreco).tprc_id.ToString();

                //verificar se tem alteração de dados no pedido
                if (PEDF_TEM_ALT())
                {
                    await RECALCULAR_PEDF(Funcoes.Get_Int(sTelaTprc)); //atualiza variavel App.PEDF
                }

                //atualiza margem liquida
                if (lPedidoEspecial && sREGRA_MARGEM == "S")
                {
                    await Get_Margem();
                }
            }
        }
        catch(Exception ex)
        {
            Console.WriteLine(ex);
        }
    }
}
