/*
 * Holds part of a MAUI page's state as string and integer fields; the Image alias makes that name
 * mean the MAUI control rather than the Image type imported by the static using.
 */
using ZenroRix.Models;
using ZenroRix.Services;
using static System.Net.Mime.MediaTypeNames;
using Image = Microsoft.Maui.Controls.Image;
using ScrollView = Microsoft.Maui.Controls.ScrollView;
using VerticalStackLayout = Microsoft.Maui.Controls.VerticalStackLayout;

namespace ZenroRix;

public partial class ConsPedido : ContentPage
{
    /// <summary>
    /// These fields have no initializer, so each stays null until assigned.
    /// </summary>
    string
        sREGRA_TPRC,
        sREGRA_FORMA,
        sREGRA_CVTO,
        sREGRA_PRECO,
        sREGRA_ABREV,
        sREGRA_VIEW_FRETE,
        sREGRA_BON,
        sREGRA_FRAC,
        sREGRA_PGTO,
        sREGRA_IMPOSTO,
        sREGRA_ESTOQUE,
        sMSG_FISCAL;

    /// <summary>
    /// Both fields start at zero.
    /// </summary>
    int _situacao_fil = 0,
        _situacao_int = 0;
}
