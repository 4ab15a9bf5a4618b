using ZenroRix.Models;
using ZenroRix.Services;
using ceA = ZenroRix.Module;
using static System.Net.Mime.MediaTypeNames;
using Image = Microsoft.Maui.Controls.Image;
using ScrollView = Microsoft.Maui.Controls.ScrollView;
using VerticalStackLayout = Microsoft.Maui.Controls.VerticalStackLayout;
using CommunityToolkit.Maui.Core.Extensions;

namespace ZenroRix;

public partial class ConsPedido : ContentPage
{
    /// <summary>
    /// Null until assigned.
    /// </summary>
    DataService _db;
  
    ToolbarItem
        btNEW, 
        btSYNC, 
        btSTATUS, 
        btFILTER,
        btMORE;

    Button  
        btAll, 
        btPend,
        btEnv,
        btNextPage,
        btPrevPage;

    SearchBar edFIND;

    DatePicker
        edDTA_INI,
        edDTA_FIM;

    ScrollView svPagina;
    CollectionView lstPEDF;
    VerticalStackLayout vsPEDF;

    Label lbTT, lbQT;

    Picker dpMore;
    Frame fraFIL;
    VerticalStackLayout pnFIL;
    Grid pnSIT, pnStatus;

    Frame fraNOT_FOUND;
    VerticalStackLayout pnNOT_FOUND;

    Grid grdData;
    Picker dpEC;

    /// <summary>
    /// These rule strings hold null until they are assigned, so anything reading one earlier gets
    /// null, not an empty string.
    /// </summary>
    string
        sREGRA_SITUACAO,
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
        sREGRA_PREF_VIEW,
        sREGRA_PREF_DTA_FIL,
        sREGRA_PEDF_VIEW_CANC,
        sMSG_FISCAL;

    /// <summary>
    /// Stays null until a list is assigned, so code that enumerates it earlier would throw.
    /// </summary>
    List<Pedido> _pedf;
    /// <summary>
    /// Both situation values start at 0.
    /// </summary>
    int _situacao_fil = 0,
        _situacao_int = 0;

    bool lInit;
    /// <summary>
    /// Starts false until something sets it.
    /// </summary>
    bool isConnected = false;
}
