/*
 * Builds the code-defined ViewCell templates used by the EditarOrdemServ page. Each cell stacks a
 * grid row over a 1-unit-high BoxView that separates rows. Every cell binds a description label
 * and a CheckBox to the row's data item by property name, so the item types must expose those
 * names, including _flag. Two templates add a second row with quantity, unit price and total.
 * Small helpers read or match payment-condition records, and HASH_ALT is a plain property holder
 * with no logic.
 */
using ZenroRix.Models;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace ZenroRix;

public partial class EditarOrdemServ : TabbedPage
{
  /// <summary>
  /// Row template for items whose description comes from maob_descr. The header columns have no
  /// Width, so they default to equal star widths, and the description and the checkbox each get
  /// half the row.
  /// </summary>
  private static ViewCell CreateModeloItemCell()
  {
    var layout = new VerticalStackLayout();

    var descr = new Label { FontAttributes = FontAttributes.Bold };
    descr.SetBinding(Label.TextProperty, new Binding("maob_descr"));
    var flag = new CheckBox { HorizontalOptions = LayoutOptions.End, WidthRequest = 50 };
    // CheckBox.IsChecked binds two-way by default, so ticking the box writes back into the item's
    // _flag property.
    flag.SetBinding(CheckBox.IsCheckedProperty, "_flag");

    var header = new Grid();
    header.RowDefinitions.Add(new RowDefinition());
    header.ColumnDefinitions.Add(new ColumnDefinition());
    header.ColumnDefinitions.Add(new ColumnDefinition());
    header.Add(descr, 0, 0);
    header.Add(flag, 1, 0);

    var qtde = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Start };
    // The #0 format always shows at least one integer digit and no decimals: 2.4 shows as Qt 2 and
    // 0 shows as Qt 0.
    qtde.SetBinding(Label.TextProperty, "osm_qtde", stringFormat: "Qt {0:#0}");
    var vlrUnit = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center };
    // The #0.00 format keeps two decimals and a leading digit: 12.5 shows as Un 12.50 and 0.5
    // shows as Un 0.50.
    vlrUnit.SetBinding(Label.TextProperty, "osm_vlr_unit", stringFormat: "Un {0:#0.00}");
    var vlrItem = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End };
    vlrItem.SetBinding(Label.TextProperty, "osm_vlr_item", stringFormat: "Tot {0:#0.00}");

    // Three unsized columns split the row into equal thirds, and each label is aligned to the
    // start, center or end of its own third.
    var values = new Grid();
    values.RowDefinitions.Add(new RowDefinition());
    values.ColumnDefinitions.Add(new ColumnDefinition());
    values.ColumnDefinitions.Add(new ColumnDefinition());
    values.ColumnDefinitions.Add(new ColumnDefinition());
    values.Add(qtde, 0, 0);
    values.Add(vlrUnit, 1, 0);
    values.Add(vlrItem, 2, 0);

    layout.Children.Add(header);
    layout.Children.Add(values);
    // A BoxView with HeightRequest 1 and no width request draws a thin line across the cell, which
    // acts as the row separator.
    layout.Children.Add(new BoxView { HeightRequest = 1 });
    return new ViewCell { View = layout };
  }

  /// <summary>
  /// Same layout as the item template above, but bound to prod_descr, oso_qtde, osp_vlr_unit and
  /// osp_vlr_item, so its rows need those property names.
  /// </summary>
  private static ViewCell CreateProdutoItemCell()
  {
    var layout = new VerticalStackLayout();

    var descr = new Label { FontAttributes = FontAttributes.Bold };
    descr.SetBinding(Label.TextProperty, new Binding("prod_descr"));
    var flag = new CheckBox { HorizontalOptions = LayoutOptions.End, WidthRequest = 50 };
    flag.SetBinding(CheckBox.IsCheckedProperty, "_flag");

    var header = new Grid();
    header.RowDefinitions.Add(new RowDefinition());
    header.ColumnDefinitions.Add(new ColumnDefinition());
    header.ColumnDefinitions.Add(new ColumnDefinition());
    header.Add(descr, 0, 0);
    header.Add(flag, 1, 0);

    var qtde = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Start };
    qtde.SetBinding(Label.TextProperty, "oso_qtde", stringFormat: "Qt {0:#0}");
    var vlrUnit = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center };
    vlrUnit.SetBinding(Label.TextProperty, "osp_vlr_unit", stringFormat: "Un {0:#0.00}");
    var vlrItem = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End };
    vlrItem.SetBinding(Label.TextProperty, "osp_vlr_item", stringFormat: "Tot {0:#0.00}");

    var values = new Grid();
    values.RowDefinitions.Add(new RowDefinition());
    values.ColumnDefinitions.Add(new ColumnDefinition());
    values.ColumnDefinitions.Add(new ColumnDefinition());
    values.ColumnDefinitions.Add(new ColumnDefinition());
    values.Add(qtde, 0, 0);
    values.Add(vlrUnit, 1, 0);
    values.Add(vlrItem, 2, 0);

    layout.Children.Add(header);
    layout.Children.Add(values);
    layout.Children.Add(new BoxView { HeightRequest = 1 });
    return new ViewCell { View = layout };
  }

  /// <summary>
  /// Single-line row for items that expose tb_descr. The first column takes all the width left
  /// after the fixed 50-unit checkbox column, so on a 350-unit row the label gets 300.
  /// </summary>
  private static ViewCell CreateDescricaoCell()
  {
    var layout = new VerticalStackLayout { Spacing = 2 };

    var descr = new Label { HorizontalOptions = LayoutOptions.Start };
    descr.SetBinding(Label.TextProperty, new Binding("tb_descr"));
    var flag = new CheckBox { HorizontalOptions = LayoutOptions.End };
    flag.SetBinding(CheckBox.IsCheckedProperty, "_flag");

    var grid = new Grid();
    grid.RowDefinitions.Add(new RowDefinition());
    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
    grid.Add(descr, 0, 0);
    grid.Add(flag, 1, 0);

    layout.Children.Add(grid);
    layout.Children.Add(new BoxView { HeightRequest = 1 });
    return new ViewCell { View = layout };
  }

  /// <summary>
  /// Builds the same layout and bindings as CreateDescricaoCell.
  /// </summary>
  private static ViewCell CreateDescricaoCellB()
  {
    var layout = new VerticalStackLayout { Spacing = 2 };

    var descr = new Label { HorizontalOptions = LayoutOptions.Start };
    descr.SetBinding(Label.TextProperty, new Binding("tb_descr"));
    var flag = new CheckBox { HorizontalOptions = LayoutOptions.End };
    flag.SetBinding(CheckBox.IsCheckedProperty, "_flag");

    var grid = new Grid();
    grid.RowDefinitions.Add(new RowDefinition());
    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
    grid.Add(descr, 0, 0);
    grid.Add(flag, 1, 0);

    layout.Children.Add(grid);
    layout.Children.Add(new BoxView { HeightRequest = 1 });
    return new ViewCell { View = layout };
  }

  /// <summary>
  /// Differs from CreateDescricaoCell only by setting the grid's HorizontalOptions to Fill.
  /// </summary>
  private static ViewCell CreateDescricaoFillCell()
  {
    var layout = new VerticalStackLayout { Spacing = 2 };

    var descr = new Label { HorizontalOptions = LayoutOptions.Start };
    descr.SetBinding(Label.TextProperty, new Binding("tb_descr"));
    var flag = new CheckBox { HorizontalOptions = LayoutOptions.End };
    flag.SetBinding(CheckBox.IsCheckedProperty, "_flag");

    var grid = new Grid { HorizontalOptions = LayoutOptions.Fill };
    grid.RowDefinitions.Add(new RowDefinition());
    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
    grid.Add(descr, 0, 0);
    grid.Add(flag, 1, 0);

    layout.Children.Add(grid);
    layout.Children.Add(new BoxView { HeightRequest = 1 });
    return new ViewCell { View = layout };
  }

  /// <summary>
  /// Differs from CreateDescricaoFillCell only by using FillAndExpand for the grid.
  /// </summary>
  private static ViewCell CreateDescricaoFillExpandCell()
  {
    var layout = new VerticalStackLayout { Spacing = 2 };

    var descr = new Label { HorizontalOptions = LayoutOptions.Start };
    descr.SetBinding(Label.TextProperty, new Binding("tb_descr"));
    var flag = new CheckBox { HorizontalOptions = LayoutOptions.End };
    flag.SetBinding(CheckBox.IsCheckedProperty, "_flag");

    var grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
    grid.RowDefinitions.Add(new RowDefinition());
    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
    grid.Add(descr, 0, 0);
    grid.Add(flag, 1, 0);

    layout.Children.Add(grid);
    layout.Children.Add(new BoxView { HeightRequest = 1 });
    return new ViewCell { View = layout };
  }

  /// <summary>
  /// Returns the description straight from the record, so a null condVcto throws
  /// NullReferenceException.
  /// </summary>
  private static string GetCondVctoDescr(CondVcto condVcto) => condVcto.cvto_descr;

  /// <summary>
  /// A condition matches only when both the company id and the condition id agree. A CondVcto with
  /// (1, 5) matches a CondVctoF with cvfp_cvto_emp_id 1 and cvfp_cvto_id 5, but not one with
  /// company id 2.
  /// </summary>
  private static bool IsCondVctoOf(CondVcto condVcto, CondVctoF condVctoF)
  {
    return condVcto.cvto_emp_id == condVctoF.cvfp_cvto_emp_id && condVcto.cvto_id == condVctoF.cvfp_cvto_id;
  }
}

/// <summary>
/// Holds six auto-properties and no behavior. Unset int properties default to 0 and unset string
/// properties to null.
/// </summary>
public class HASH_ALT
  {
    public int pedf_tprc_id { get; set; }
    public string pedf_cidade { get; set; }
    public string pedf_flg_prazo { get; set; }
    public string pedf_flg_frete { get; set; }
    public int pedf_tipo_frete { get; set; }
    public string pedf_flg_retira { get; set; }
  }
