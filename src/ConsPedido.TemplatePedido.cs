/*
 * Builds in code the visual layout for one order or quote entry on this page, made of a vertical
 * stack of small grids whose labels bind to the item's properties by name. The name binding is
 * chosen once, from the first two characters of sREGRA_PREF_VIEW, when the layout is built. The
 * item's pedf_id is also bound into the stack's AutomationId, and a tap recovers that id and
 * passes it to MENU_PEDIDO.
 */
using System;
using Microsoft.Maui.Controls.Shapes;
using SQLite;
using CommunityToolkit.Maui.Views;
using System.Runtime.CompilerServices;
using ZenroRix.Aplicacao;
using ZenroRix.Models;

namespace ZenroRix;

public partial class ConsPedido : ContentPage
{
    /// <summary>
    /// Returns the root VerticalStackLayout typed as object; every binding below resolves against
    /// whatever item becomes its binding context.
    /// </summary>
    private object TEMPLATE_PEDIDO()
    {
        VerticalStackLayout layoutPai = new VerticalStackLayout()
        {
            HorizontalOptions = LayoutOptions.Fill,
            Padding = 5,
            Spacing = 5
        };
        // AutomationId carries the item's id, so the tap handler can tell which entry was tapped
        // by reading it back as text.
        layoutPai.SetBinding(VerticalStackLayout.AutomationIdProperty, "pedf_id");
        TapGestureRecognizer toque = new TapGestureRecognizer();
        toque.Tapped += async (s, e) =>
        {
            // The sender is the stack the recognizer is attached to, and Funcoes.Get_Int turns its
            // bound AutomationId string back into the numeric id.
            int _pedf_id = Funcoes.Get_Int((s as VerticalStackLayout).AutomationId);
            await MENU_PEDIDO(_pedf_id);
        };
        layoutPai.GestureRecognizers.Add(toque);

        Image preotorcamento = new Image()
        {
            Source = ""
        };
        // The image starts with an empty source until img_int supplies one, and it is placed in
        // the 16-unit column beside the name.
        preotorcamento.SetBinding(Image.SourceProperty, "img_int");

        var nome = new Label()
        {
            FontAttributes = FontAttributes.Bold
        };
        // Substring(0, 2) throws if sREGRA_PREF_VIEW has fewer than two characters. Code "01"
        // binds pedf_cli_nome, "02" binds pedf_cli_fant, and "03" and "04" both bind cli_detalhe.
        // Any other code leaves the name label with no text binding.
        if (sREGRA_PREF_VIEW.Substring(0, 2) == "01")
        {
            nome.SetBinding(Label.TextProperty, "pedf_cli_nome");
        }
        //Fantasia
        if (sREGRA_PREF_VIEW.Substring(0, 2) == "02")
        {
            nome.SetBinding(Label.TextProperty, "pedf_cli_fant");
        }
        if (sREGRA_PREF_VIEW.Substring(0, 2) == "03")
        {
            nome.SetBinding(Label.TextProperty, "cli_detalhe");
        }
        if (sREGRA_PREF_VIEW.Substring(0, 2) == "04")
        {
            nome.SetBinding(Label.TextProperty, "cli_detalhe");
        }
        // The color binding applies whichever name source was chosen above.
        nome.SetBinding(Label.TextColorProperty, "flag_cor_sit");
        // The name takes the star column that fills the remaining width, and the second column is
        // fixed at 16 units for the indicator image.
        Grid layoutNome = new Grid()
        {
            Margin = 0,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            RowDefinitions = {
                new RowDefinition()
            },
            ColumnDefinitions = {
                new ColumnDefinition(),
                new ColumnDefinition(){ Width = 16 }
            }
        };
        layoutNome.Add(nome, 0, 0);
        layoutNome.Add(preotorcamento, 1, 0);

        Label numero = new Label();
        // The "000000" format pads to six digits, so a pedf_id of 42 shows as "Orçamento 000042".
        numero.SetBinding(Label.TextProperty, "pedf_id", stringFormat: "Orçamento {0:000000}");
        Label pedido = new Label()
        {
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Center,
        };
        pedido.SetBinding(Label.TextProperty, "pedf_id_int", stringFormat: "Pedido {0:000000}");
        Label data = new Label()
        {
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.End,
        };
        data.SetBinding(Label.TextProperty, "pedf_dta_emis", stringFormat: "Data {0:dd/MM/yyyy}");
        // Three equal star columns hold the quote number, the order number (centered) and the date
        // (right-aligned), so each column gets a third of the width.
        Grid layoutorcamento_pedido_dt = new Grid()
        {
            Margin = 0,
            HorizontalOptions = LayoutOptions.Fill,
            RowDefinitions = {
                new RowDefinition()
            },
            ColumnDefinitions = {
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star) },
            }
        };
        layoutorcamento_pedido_dt.Add(numero, 0, 0);
        layoutorcamento_pedido_dt.Add(pedido, 1, 0);
        layoutorcamento_pedido_dt.Add(data, 2, 0);

        Label tipo_pedido = new Label();
        tipo_pedido.SetBinding(Label.TextProperty, "pedf_opft_descr", stringFormat: "Operação {0}");
        Label forma = new Label()
        {
            HorizontalTextAlignment = TextAlignment.End,
        };
        forma.SetBinding(Label.TextProperty, "pedf_fpg_descr", stringFormat: "Forma {0}");

        Label condicao = new Label();
        condicao.SetBinding(Label.TextProperty, "pedf_cvto_descr", stringFormat: "Condição {0}");
        Label valor = new Label()
        {
            FontAttributes = FontAttributes.Bold,
            HorizontalTextAlignment = TextAlignment.End,
        };
        // The "#" placeholders drop leading zeros, so 1234.5 shows as "1,234.50" and 0.5 shows as
        // ".50". Separators follow the formatting culture.
        valor.SetBinding(Label.TextProperty, "pedf_vlr_tot", stringFormat: "Valor R$ {0:###,###,###.00}");

        Grid layoutPedido_Tipo_Desc = new Grid()
        {
            Margin = 0,
            HorizontalOptions = LayoutOptions.Fill,
            RowDefinitions = {
                new RowDefinition()
            },
            ColumnDefinitions = {
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
            }
        };
        layoutPedido_Tipo_Desc.Add(tipo_pedido, 0, 0);
        layoutPedido_Tipo_Desc.Add(forma, 1, 0);

        // The payment condition sits in the left half and the bold total in the right half.
        Grid layoutPedido_CondPag_Val = new Grid()
        {
            Margin = 0,
            HorizontalOptions = LayoutOptions.Fill,
            RowDefinitions = {
                new RowDefinition()
            },
            ColumnDefinitions = {
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
            }
        };
        layoutPedido_CondPag_Val.Add(condicao, 0, 0);
        layoutPedido_CondPag_Val.Add(valor, 1, 0);

        Label Descricao = new Label()
        {
            FontAttributes = FontAttributes.Bold,
            HorizontalTextAlignment = TextAlignment.Start,
        };
        Descricao.SetBinding(Label.TextProperty, "situacao_descr");
        // The situation text and its color come from two separate properties, situacao_descr and
        // situacao_cor.
        Descricao.SetBinding(Label.TextColorProperty, "situacao_cor");
        Label frete = new Label()
        {
            FontAttributes = FontAttributes.Bold,
            HorizontalTextAlignment = TextAlignment.End,
        };
        frete.SetBinding(Label.TextProperty, "frete_descr");
        // The fixed AutomationId "grdSit" names this grid, unlike the outer stack, whose
        // AutomationId comes from a binding.
        Grid layoutSit = new Grid()
        {
            Padding = 0,
            Margin = 0,
            HorizontalOptions = LayoutOptions.Fill,
            AutomationId = "grdSit",
            RowDefinitions = {
                new RowDefinition()
            },
            ColumnDefinitions = {
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
            }
        };
        layoutSit.Add(Descricao, 0, 0);
        layoutSit.Add(frete, 1, 0);

        Label transp = new Label()
        {
            Margin = 0,
            Padding = 0,
            HorizontalTextAlignment = TextAlignment.Start,
        };
        transp.SetBinding(Label.TextProperty, "pedf_tra_descr", stringFormat: "Transp {0}");

        Label peso = new Label()
        {
            Margin = 0,
            Padding = 0,
            HorizontalTextAlignment = TextAlignment.End,
        };
        // The ".000" keeps three decimals, so 12.5 shows as "Peso 12.500 Kg".
        peso.SetBinding(Label.TextProperty, "pedf_peso_tot", stringFormat: "Peso {0:###,###,###.000} Kg");

        // Column definitions without a width default to star sizing, so this grid splits into
        // equal halves like the others.
        Grid layoutTransp_Peso = new Grid()
        {
            Padding = 0,
            Margin = 0,
            HorizontalOptions = LayoutOptions.Fill,
            AutomationId = "grdTransp",
            RowDefinitions = {
                new RowDefinition()
            },
            ColumnDefinitions = {
                new ColumnDefinition() {},
                new ColumnDefinition() {},
            }
        };
        layoutTransp_Peso.Add(transp, 0, 0);
        layoutTransp_Peso.Add(peso, 1, 0);

        // The 2-unit BoxView is the first child, so it separates this entry from the one above it.
        layoutPai.Add(new BoxView { HeightRequest = 2 });

        layoutPai.Add(layoutNome);
        layoutPai.Add(layoutorcamento_pedido_dt);
        layoutPai.Add(layoutPedido_Tipo_Desc);
        layoutPai.Add(layoutPedido_CondPag_Val);
        layoutPai.Add(layoutTransp_Peso);
        // The situation grid is built before the carrier grid but is added last, so it appears at
        // the bottom of the entry.
        layoutPai.Add(layoutSit);
        return layoutPai;
    }
}
