/*
 * Holds the state of a .NET MAUI tabbed page: controls grouped by tab and footer, lists backing
 * pickers and list views, a selected item, a running total and a latitude/longitude pair. No
 * methods are declared, so each field keeps its default until other code assigns it.
 */
using ZenroRix.Models;
using ZenroRix.Services;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
namespace ZenroRix;

public partial class EditarOrdemServ : TabbedPage
{
    /// <summary>
    /// Starts null, so any use before assignment throws a NullReferenceException.
    /// </summary>
    DataService _db;
    Label os_cli_nome;
    Button btMapa, btSign;
    
    Label os_id;
    Picker os_tipo, os_status;

    Picker os_vend_id, os_opft_id, os_nr_ctrl, os_fpg_id, os_cvto_id;
    
    DatePicker os_dta_emis, os_dta_prev, os_dta_aprov, os_dta_ent, os_dta_enc;
    
    
    Entry os_cto_id;
    Editor os_obs, os_obs_defeito, os_obs_diag, os_obs_causa, os_obs_solucao;
    Label os_token, os_os_id;

    //Aba de Registro do Equipamento
    Label lbEQPT_DESCR;
    SearchBar edEQPT_DESCR;
    ImageButton imgFIND_EQPT;
    Button btSALVAR_EQPT, btCONF_EQPT, btCONF_ACAO, btEXCLUIR_EQPT;

    //Aba de Mão de Obra
    Picker dpMaob;
    Entry maob_qtde, maob_valor;
    Stepper maob_qtde_st;
    Button btSALVAR_MAOB, btEXCLUIR_MAOB;

    //Aba de Produtos
    SearchBar edPROD_DESCR;
    Picker dpTprc, dpProd;
    Entry prod_qtde, prod_valor;
    Stepper prod_qtde_st;
    Button btSALVAR_PROD, btEXCLUIR_PROD;

    //Rodape
    Label os_vlr_tot;
    Button btSALVAR, btCANCELAR;
    StackLayout slMOTV_TROCA, slMOTV_ROTA;
    
    //Vendas
    Grid gridVda;

    ListView lstEQPT, lstOSE, lstDEFEITO, lstDIAG, lstCAUSA, lstSOLUCAO, lstOSM, lstOSP;

    private List<OperFatF> tbOperFatF;
    private List<FormaPgto> tbFormaPgto;
    private List<CondVcto> tbCondVcto;
    private List<CondVctoF> tbCondVctoF;
    private List<Equipamento> tbEqpt;
    private List<MaoObra> tbMaob;
    private List<TabPreco> tbTprc;
    private List<Produto> tbProd;
    private List<TabGen> tbDefeito, tbDiag, tbCausa, tbSolucao;
    
    /// <summary>
    /// Null until assigned, so code reading it must check for null first.
    /// </summary>
    private OrdemServE _eqpt_sel;
    /// <summary>
    /// The total is a double, so sums of decimal prices can carry binary rounding error.
    /// </summary>
    private double nVLR_TOT_OS = 0.0;
    
    private string sREGRA_VLR, sREGRA_TIPO, sREGRA_STATUS, sREGRA_VEND, sREGRA_FORMA, sREGRA_GEO_PEDF;
    private int nTPRC_ID, nOPFT_ID, nFPG_ID, nCVTO_ID; 

    // Localização GPS
    private double _lat = 0.0;
    /// <summary>
    /// Together with _lat, this stays 0.0 until a position is stored, which looks the same as a
    /// real point at latitude 0, longitude 0.
    /// </summary>
    private double _lng = 0.0;
}
