/*
 * Declares the state of a partial TabbedPage class and nothing else: a DataService reference,
 * toolbar items and many input and display controls, cached lists of model records, double running
 * totals, string rule settings, int ids and bool flags. No field has an initializer, so reference
 * fields start null, numbers start at zero and flags start false.
 */
using ZenroRix.Models;
using ZenroRix.Services;

namespace ZenroRix;
public partial class EditarPedido : TabbedPage
{ 
    /// <summary>
    /// Not readonly and not initialized here, so it stays null until assigned; calling a member on
    /// it before that throws NullReferenceException.
    /// </summary>
    private DataService _db;

    #region CONTROLES
    /// <summary>
    /// Four separate ToolbarItem fields; none is created or added to the page's ToolbarItems in
    /// this declaration.
    /// </summary>
    private ToolbarItem btExpand;
    private ToolbarItem btFoto;
    private ToolbarItem btFIN;
    private ToolbarItem btHIST;

    private Label lbEMP;
    /// <summary>
    /// Each name on a shared declaration line is its own field, and each one starts null.
    /// </summary>
    private ScrollView scCapa, scDet, scItem, scCesta, scFecha, scImposto;
    private Label pedf_cli_nome, pedf_id;
    private Picker pedf_fil_id, pedf_vend_id, pedf_opft_id, pedf_nr_ctrl_vda, pedf_tprc_id, pedf_cidade;
    private Button btRefresh, btImposto;
    private Picker pedf_fpg_id;
    private SearchBar edCVTO_DESCR;
    private Picker pedf_cvto_id, pedf_tra_id, dpCliRef;
    private Frame fraTabela, fraFrete, fraCidade, fraTotal, fraPrazo;
    private Picker dpPrazo, dpLin;
    private Label lbFrete;
    private Picker pedf_tfre_id;
    private Switch pedf_flg_frete;
    private Label lbTipoFrete;
    private Switch pedf_tipo_frete;
    private Switch pedf_flg_retira;
    private Label lbRetira;
    private DatePicker pedf_dta_emis, pedf_dta_entr;
    private Entry pedf_oc_id;
    private Editor pedf_obs, pedf_obs_nf, pedf_obs_entr;
    private Label pedf_token, pedf_pedf_id, pedf_id_int;
    private Editor pedf_msg_int;

    private Label lbPROD_DESCR, lbPROD_DESCR_IMP, lbTPRC_PRC_VDA;
    private Label lbVLR_ICMS, lbVLR_SUBS, lbVLR_IPI, lbVLR_PIS, lbVLR_COFINS, lbVLR_IMP;
    private SearchBar edTRA_DESCR;
    private Frame fraARVORE_BUSCA;
    private SearchBar edPROD_DESCR;
    private Entry pedi_qtde, pedi_pc_desc, pedi_pc_desc_h;
    private Stepper pedi_qtde_st;
    private Entry pedi_vlr_tprc, pedi_vlr_unit, pedi_vlr_item;
    private Entry pedi_vlr_tprc_h, pedi_vlr_unit_h;
    private Picker pedi_motv_id_troca, pedf_motv_id_rota;
    private Button btPROD, btMVDA, btPM;
    private Button btSALVAR_ITEM, btEXCLUIR_ITEM;

    /// <summary>
    /// These Label fields are separate from the double totals declared below; nothing here links a
    /// label's text to a number.
    /// </summary>
    private Label pedf_vlr_merc, pedf_vlr_frete, pedf_vlr_tot, pedf_vlr_desc_medio;
    private Label pedf_peso_liq, pedf_peso_brt, pedf_peso_tot_i, pedf_vlr_tot_i, pedf_pc_mix, pedf_pc_ent, pedf_preco_medio;
    private Button btSALVAR, btEXCLUIR;
    private VerticalStackLayout slMOTV_TROCA, slMOTV_ROTA, slIMPOSTO, slFRETE_SIMULADO;
    private VerticalStackLayout slVdaRef, slCliRef;
    private CollectionView lstPEDI, lstPROD;
    #endregion

    #region ATRIBUTOS
    /// <summary>
    /// These cached lists start null, not empty, so code must assign them or check for null before
    /// it enumerates or counts them.
    /// </summary>
    private List<Models.OperFatF> tbOperFatF;
    private List<Models.OperFatTP> tbOperFatTP;
    private List<Models.FormaPgto> tbFormaPgto;
    private List<Models.TabPrazo> tbTabPrazo;
    private List<Models.CondVcto> tbCondVcto;
    private List<Models.CondVctoF> tbCondVctoF;
    private List<Models.RedeRegra> tbRedeRegra;
    private List<TabGen> tbMotvTroca;
    private List<TabGen> tbMotvRota;
    private List<LinProd> tbLinProd;
    private HASH_ALT objHASH_ALT;
    /// <summary>
    /// The double totals start at 0.0 and keep whatever value was last written, because nothing
    /// here resets or recomputes them.
    /// </summary>
    private double nVLR_TOT_MERC;
    private double nVLR_TOT_FRETE;
    private double nVLR_TOT_FRETE_SIM;
    private double nVLR_TOT_SUFRAMA;
    private double nVLR_TOT_PED;
    private double nVLR_TOT_DESC;
    private double nVLR_TOT_DESC_MEDIO;
    private double nTOT_PESO;
    private double nTOT_VOL;
    private double nPC_MIX;
    private double nPC_ENT;
    private double nPRECO_MEDIO;
    private double nPC_MIX_QUAL;
    private double nPC_ITEM_ENTR;
    /// <summary>
    /// These string settings default to null, not to the empty string, so comparisons and string
    /// calls on them must allow for null.
    /// </summary>
    private string sREGRA_VEND;
    private string sREGRA_TPRC;
    private string sREGRA_FORMA;
    private string sREGRA_PRAZO;
    private string sREGRA_BON;
    private string sREGRA_VLR_MIN;
    private string sREGRA_FRETE;
    private string sREGRA_FRETE_UF;
    private string sREGRA_TRA_CIF;
    private string sREGRA_TRA_FOB;
    private string sREGRA_PRECO;
    private string sREGRA_ABREV;
    private string sREGRA_DESC;
    private string sTABELA_DESC;
    private string sREGRA_IMPOSTO;
    private string sREGRA_MARGEM;
    private string sREGRA_FRAC;
    private string sREGRA_ESTQ;
    private string sREGRA_GEO_PEDF;
    private string sREGRA_ESTAT_VDA;
    private string sREGRA_ESTAT_ESTR;
    /// <summary>
    /// The int ids default to 0 until assigned.
    /// </summary>
    private int nTPRC_ID;
    private int nOPFT_ID;
    private int nFPG_ID;
    private int nCVTO_ID;
    private string sPROD_EMB;
    /// <summary>
    /// Both coordinates start at 0.0 until assigned.
    /// </summary>
    private double _lat;
    private double _lng;
    /// <summary>
    /// Starts null, as the other lists do.
    /// </summary>
    private List<PedidoItem> _pedi_ref;
    /// <summary>
    /// Each of these bool flags starts false.
    /// </summary>
    private bool lFinalizado;
    private bool lPedidoEspecial;
    private bool lEdicaoItem;
    private bool lInjecaoItem;
    private bool isConnected;
    private bool lPodeAlterar;
    #endregion

}
