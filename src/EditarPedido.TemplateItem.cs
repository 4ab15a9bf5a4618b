/*
 * Builds the on-screen card for each order item and reloads an item into the edit fields when it
 * is picked from a selection list. CriarTemplateItem returns a Border around a vertical stack of
 * four grids and an observation label, bound by property name to PedidoItem, so the bound item
 * must be a PedidoItem or expose the same names. CORTE_CHANGED copies the chosen item into lstPEDI
 * and loads its product from the local SQLite database into App.ProdutoApp. It then awaits
 * ATUALIZAR_ITEM and writes the item's saved figures back into the entry fields.
 */
using System;
using System.Linq;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.ApplicationModel;
using SQLite;
using ZenroRix.Models;
using ZenroRix.Services;
using Microsoft.Maui.Storage;

namespace ZenroRix
{
    public partial class EditarPedido : TabbedPage
    {
        /// <summary>
        /// Each call creates a new, unshared control tree. Captions sit in row 0 of each grid and
        /// bound values in row 1 below them.
        /// </summary>
        private object CriarTemplateItem()
            {
                var x = new VerticalStackLayout();
                var lb1 = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Fill }; ;
                lb1.SetBinding(Label.TextProperty, nameof(PedidoItem.pedi_prod_descr));
                // pedi_corte_cor drives TextColor, so the product name is drawn in a colour taken
                // from the item itself.
                lb1.SetBinding(Label.TextColorProperty, nameof(PedidoItem.pedi_corte_cor));
                var sw1 = new Microsoft.Maui.Controls.Switch
                {
                    HorizontalOptions = LayoutOptions.End, WidthRequest=50
                };
                // Unlike the other bindings, this one names "_flag" as a literal string, so
                // renaming that property breaks the toggle with no compile error.
                // BindingMode.Default on IsToggled resolves to two-way in MAUI.
                sw1.SetBinding(Microsoft.Maui.Controls.Switch.IsToggledProperty, "_flag", BindingMode.Default);
         
                // The star column takes the remaining width. The fixed 50 column matches the
                // switch's WidthRequest, so the switch always keeps its full width.
                var x0 = new Grid {  HorizontalOptions = LayoutOptions.Fill };
                x0.RowDefinitions.Add(new RowDefinition());
                x0.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                x0.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
                x0.Add(lb1, 0, 0);
                x0.Add(sw1, 1, 0);
                x.Add(x0);
                // Four equal columns, aligned Start, Center, Center and End, so the values spread
                // across the card.
                var x1 = new Grid { HorizontalOptions = LayoutOptions.Fill };
                x1.RowDefinitions.Add(new RowDefinition());
                x1.RowDefinitions.Add(new RowDefinition());
                x1.ColumnDefinitions.Add(new ColumnDefinition());//0
                x1.ColumnDefinitions.Add(new ColumnDefinition());//1
                x1.ColumnDefinitions.Add(new ColumnDefinition());//2
                x1.ColumnDefinitions.Add(new ColumnDefinition());//3
                var lb2 = new Label { Margin = 0, HorizontalOptions = LayoutOptions.Start};
                // Quantity has no group separator: 3 shows as "3.00" and 1234.5 as "1234.50".
                lb2.SetBinding(Label.TextProperty, nameof(PedidoItem.pedi_qtde),stringFormat: "{0:##0.00}");
                var lb3 = new Label { Margin = 0, HorizontalOptions = LayoutOptions.Center }; 
                // The group and decimal separators follow the current culture. The space after the
                // colon is part of the format and is printed too.
                lb3.SetBinding(Label.TextProperty, nameof(PedidoItem.pedi_vlr_unit), stringFormat: "R$ {0: ###,###,###,##0.00}");
                var lb10 = new Label { Margin = 0, HorizontalOptions = LayoutOptions.Center };
                lb10.SetBinding(Label.TextProperty, nameof(PedidoItem.pedi_vlr_frete), stringFormat: "R$ {0: ###,###,###,##0.00}");
                var lb4 = new Label { Margin = 0, HorizontalOptions = LayoutOptions.End };
                // Shown under "VlUnit", next to the price and freight columns it sits beside.
                lb4.SetBinding(Label.TextProperty, nameof(PedidoItem.pedi_vlr_unit_frete), stringFormat: "R$ {0: ###,###,###,##0.00}");

                x1.Add(new Label { Text="Qtde", HorizontalOptions = LayoutOptions.Start },0,0);
                x1.Add(new Label { Text = "Preço", HorizontalOptions = LayoutOptions.Center }, 1, 0);
                x1.Add(new Label { Text = "Frete", HorizontalOptions = LayoutOptions.Center }, 2, 0);
                x1.Add(new Label { Text = "VlUnit", HorizontalOptions = LayoutOptions.End }, 3, 0);
                x1.Add(lb2, 0, 1);
                x1.Add(lb3, 1, 1);
                x1.Add(lb10, 2, 1);
                x1.Add(lb4, 3, 1);  
                x.Add(x1);
                var x2 = new Grid { HorizontalOptions = LayoutOptions.Fill };
                x2.RowDefinitions.Add(new RowDefinition());
                x2.RowDefinitions.Add(new RowDefinition());
                x2.ColumnDefinitions.Add(new ColumnDefinition());//0
                x2.ColumnDefinitions.Add(new ColumnDefinition());//1
                x2.ColumnDefinitions.Add(new ColumnDefinition());//2
                x2.ColumnDefinitions.Add(new ColumnDefinition());//3
                var lb5 = new Label { Margin = 0, HorizontalOptions = LayoutOptions.Start };
                // Table price uses no group separator: 1500 shows as "R$ 1500.00".
                lb5.SetBinding(Label.TextProperty, nameof(PedidoItem.pedi_vlr_tprc), stringFormat: "R$ {0:##0.00}");
                var lb6 = new Label { Margin = 0, HorizontalOptions = LayoutOptions.Center };
                // The percent sign is outside the braces, so it is a literal and does not scale
                // the number: 5 shows as "5.00%", not "500.00%".
                lb6.SetBinding(Label.TextProperty, nameof(PedidoItem.pedi_pc_desc), stringFormat: "{0:##0.00}%");
                var lb7 = new Label { Margin = 0, TextColor = Color.Parse("Red"), HorizontalOptions = LayoutOptions.Center };
                lb7.SetBinding(Label.TextProperty, nameof(PedidoItem.pedi_vlr_desc), stringFormat: "R$ {0:##0.00}");
                var lb8 = new Label { Margin = 0, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End };
                lb8.SetBinding(Label.TextProperty, nameof(PedidoItem.pedi_vlr_item), stringFormat: "R$ {0: ###,###,###,##0.00}");
                x2.Add(new Label { Text = "Tabela",  HorizontalOptions = LayoutOptions.Start }, 0, 0);
                x2.Add(new Label { Text = "% Desc", HorizontalOptions = LayoutOptions.Center}, 1, 0);
                x2.Add(new Label { Text = "Desconto", HorizontalOptions = LayoutOptions.Center }, 2, 0);
                x2.Add(new Label { Text = "Total", HorizontalOptions = LayoutOptions.End }, 3, 0);
                x2.Add(lb5, 0, 1);
                x2.Add(lb6, 1, 1);
                x2.Add(lb7, 2, 1);
                x2.Add(lb8, 3, 1);
                x.Add(x2);
                var x3 = new Grid { HorizontalOptions = LayoutOptions.Fill };
                x3.RowDefinitions.Add(new RowDefinition());
                x3.RowDefinitions.Add(new RowDefinition());
                x3.ColumnDefinitions.Add(new ColumnDefinition());//0
                x3.ColumnDefinitions.Add(new ColumnDefinition());//1
                x3.ColumnDefinitions.Add(new ColumnDefinition());//2
                x3.ColumnDefinitions.Add(new ColumnDefinition());//3

                // When sREGRA_IMPOSTO is anything but "S", column 0 of this grid stays empty. lb9
                // below is still created and bound, but it is never added.
                if (sREGRA_IMPOSTO == "S")
                {
                    x3.Add(new Label { Text = "Tot+Imp", HorizontalOptions = LayoutOptions.Start }, 0, 0);
                }
                x3.Add(new Label { Text = "Ult Tab", HorizontalOptions = LayoutOptions.Center }, 1, 0);
                x3.Add(new Label { Text = "Ult % Desc", HorizontalOptions = LayoutOptions.Center }, 2, 0);
                x3.Add(new Label { Text = "Ult Desc", HorizontalOptions = LayoutOptions.End }, 3, 0);
                var lb9 = new Label { Margin = 0,FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Start };
                lb9.SetBinding(Label.TextProperty, nameof(PedidoItem.pedi_vlr_imposto), stringFormat: "R$ {0: ###,###,###,##0.00}");
                var lb11 = new Label { Margin = 0, HorizontalOptions = LayoutOptions.Center };
                // The "_h" properties feed the "Ult" columns, shown next to the current figures
                // for comparison.
                lb11.SetBinding(Label.TextProperty, nameof(PedidoItem.pedi_vlr_tprc_h), stringFormat: "R$ {0:##0.00}");
                var lb12 = new Label { Margin = 0, HorizontalOptions = LayoutOptions.Center };
                lb12.SetBinding(Label.TextProperty, nameof(PedidoItem.pedi_pc_desc_h), stringFormat: "{0:##0.00}%");                
                var lb13 = new Label { Margin = 0, HorizontalOptions = LayoutOptions.End };
                lb13.SetBinding(Label.TextProperty, nameof(PedidoItem.pedi_vlr_unit_h), stringFormat: "R$ {0:##0.00}");
                if (sREGRA_IMPOSTO == "S")
                {
                    x3.Add(lb9, 0, 1);
                }
                x3.Add(lb11, 1, 1);
                x3.Add(lb12, 2, 1);
                x3.Add(lb13, 3, 1);
                x.Add(x3);
                // This label sits outside the grids, so a long observation wraps across the full
                // card width.
                var lb0 = new Label { Margin = 0, TextColor = Color.Parse("Orange") };
                lb0.SetBinding(Label.TextProperty, nameof(PedidoItem.pedi_obs));
                x.Add(lb0);
                return new Border
                {
                    Content = x
                };
            }

        /// <summary>
        /// The sender must be a CollectionView. Any other sender makes the cast null, and reading
        /// SelectedItem on it throws.
        /// </summary>
        private async void CORTE_CHANGED(object s, SelectionChangedEventArgs e)
        {
            // This is cleared before the first await, so it is already false while the keyboard
            // hides and the item reloads.
            lEdicaoItem = false;
            await HideKeyboard();
            // If the selection was cleared, this sets null and the handler ends without touching
            // the fields.
            lstPEDI.SelectedItem = (s as CollectionView).SelectedItem;
            if (lstPEDI.SelectedItem != null)
            {
                PedidoItem _pedi = lstPEDI.SelectedItem as PedidoItem;

                // These are read before ATUALIZAR_ITEM is awaited and written after it, so the
                // fields end up with the item's stored values whatever that call sets. The unit
                // field shows price plus freight: 10.00 + 1.50 gives "11.50".
                var _qtde = _pedi.pedi_qtde;
                var _preco_tprc = _pedi.pedi_vlr_tprc;
                var _preco_unit = _pedi.pedi_vlr_unit + _pedi.pedi_vlr_frete;
                var _preco_total = _pedi.pedi_vlr_item;
                var _pc_desc = _pedi.pedi_pc_desc;

                // The using block disposes the connection right after the lookup, before any UI
                // work.
                using (var db = new SQLiteConnection(App.DatabaseLocation))
                {
                    // FirstOrDefault yields null when the product is no longer in the local
                    // database, and the handler then stops without filling the fields.
                    App.ProdutoApp = db.Table<Produto>().Where(p =>
                    p.prod_emp_id == _pedi.pedi_prod_emp_id &&
                    p.prod_id == _pedi.pedi_prod_id).FirstOrDefault();
                }
                if (App.ProdutoApp == null)
                    return;

                // The item's cut indicator replaces the product's stored one, so it is already in
                // place when ATUALIZAR_ITEM runs.
                App.ProdutoApp.prod_ind_corte = _pedi.pedi_ind_corte;
                await ATUALIZAR_ITEM();
                pedi_qtde.Text = _qtde.ToString("#0.00");
                pedi_pc_desc.Text = _pc_desc.ToString("#0.00");
                // The discount percent can be edited only when sREGRA_DESC is "S". Otherwise it
                // just shows the saved value.
                pedi_pc_desc.IsEnabled = sREGRA_DESC == "S";
                pedi_vlr_tprc.Text = _preco_tprc.ToString("#0.00");
                pedi_vlr_unit.Text = _preco_unit.ToString("#0.00");
                // "c2" uses the current culture's currency symbol and group separators. The fields
                // above use "#0.00", so 1234.5 shows there as "1234.50".
                pedi_vlr_item.Text = _preco_total.ToString("c2");
            }
        }
    }
}
