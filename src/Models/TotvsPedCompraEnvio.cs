using ZenroRix.Aplicacao;
using System;
using System.Collections.Generic;

namespace ZenroRix.Models;

/// <summary>
/// Purchase order send payload: the order header plus its item, link and apportionment lists.
/// `Acao` chooses delete, alter or include.
/// </summary>
public class TotvsPedCompra
{
    public int Order_Emp_id { get; set; }
    public int Order_id { get; set; }
    public int Acao { get; set; }   // 3 excluir;4 alterar; 5 incluir
    public string User { get; set; }

    // Header do pedido 
    public string C7_FILIAL { get; set; } 
    public string C7_FILENT { get; set; } = "";
    public string C7_EMISSAO { get; set; }
    public string C7_NUM { get; set; } = "";
    public string C7_FORNECE { get; set; } = "";
    public string C7_LOJA { get; set; } = "";
    public double C7_FRETE { get; set; }
    public double C7_FRETCON { get; set; }
    public double C7_DESPESA { get; set; }
    public double C7_SEGURO { get; set; }
    public string C7_COND { get; set; } = "";
    public string C7_CONTATO { get; set; } = "";
    public string C7_TPFRETE { get; set; } = "C";
    public string C7_TRANSP { get; set; } = "";
    public string C7_TRANSLJ { get; set; } = "";
    /// <summary>
    /// Currency defaults to 1, and the rate is left at 0 unless the caller sets it.
    /// </summary>
    public int C7_MOEDA { get; set; } = 1;
    public double C7_TXMOEDA { get; set; }


    /// <summary>
    /// The lists start empty, so the payload serializes arrays rather than nulls.
    /// </summary>
    public List<TotvsPedCompraAmarracao> amarracao { get; set; } = new List<TotvsPedCompraAmarracao>();
    public List<TotvsPedCompraItem> itens { get; set; } = new List<TotvsPedCompraItem>();
    public List<TotvsPedCompraRateio> rateio { get; set; } = new List<TotvsPedCompraRateio>();

}

/// <summary>
/// One order item in the send payload. Most text fields default to empty strings so they serialize
/// as blanks rather than nulls.
/// </summary>
public class TotvsPedCompraItem
{

    /// <summary>
    /// Defaults to 0 when no existing record number is given.
    /// </summary>
    public int C7_REC_WT { get; set; } = 0;
    public string C7_ITEM { get; set; }
    public string C7_PRODUTO { get; set; }
    public double C7_QUANT { get; set; }
    public double C7_QTDSOL { get; set; }
    public string C7_UM { get; set; }  // POR PADRÃO ENVIA SEMPRE E ENVIA SEMPRE A UM DE VENDA
    public double C7_XVLRINI { get; set; }
    public double C7_PRECO { get; set; }
    public double C7_XUPRC { get; set; }
    public double C7_TOTAL { get; set; }
    public double C7_VLDESC { get; set; }
    public double C7_DESC { get; set; }
    public double C7_DESC1 { get; set; }
    public double C7_DESC2 { get; set; }
    public double C7_DESC3 { get; set; }

    public string C7_XPROD { get; set; } = "";
    public string C7_NUMSC { get; set; } = "";
    public string C7_ITEMSC { get; set; } = "";
    /// <summary>
    /// Project and stage numbers are ints here, while the order record holds them as strings, so
    /// they must be converted when the payload is built.
    /// </summary>
    public int C7_XNPROJE { get; set; } = 0;
    public int C7_XNETAPA { get; set; } = 0;
    public string C7_XDTFAT { get; set; } = "";   // POR ENQUANTO GRAVAR EM BRANCO

    // Normalizado para Gravar string
    // CAMPOS DE GERENCIAMENTO DEVEM SER GRAVAR EM BRANCO (KH 138093)
    public string C7_DATPRF { get; set; }= "";   // GERADO AUTOMATICO NA COMPILACAO DA RODADA
    public string C7_OBS { get; set; }= "";
    public string C7_USER { get; set; }= "";      
    public string C7_XSOL { get; set; }= "";
    public string C7_XPRIORI { get; set; }= "";

    public string C7_XSOLICI { get; set; }= "";
    public string C7_XNSOLIC { get; set; }= "";
    public string C7_COMPRA { get; set; }= "";
    public string C7_CC { get; set; }= "";
    public string C7_XNATUR { get; set; }= "";
    public string C7_CODTAB { get; set; }= "";
    public string C7_XTIPO { get; set; } = "";
    public string C7_XPROJET { get; set; }= "";
    public string C7_XETAPA { get; set; }= "";
    public string C7_XCABCC { get; set; }= "";
    public string C7_XCONTRA { get; set; }= "";
    public string C7_XECOMER { get; set; }= "";
    public string C7_XPLATAF { get; set; }= "";
    public string C7_XHARDSV { get; set; }= "";
    public string C7_XCRGGRN { get; set; }= "";
    /// <summary>
    /// Defaults to "N", unlike the other flags here, which default to empty.
    /// </summary>
    public string C7_XLEILAO { get; set; }= "N";
    public string C7_XCODLEI { get; set; }= "";
    public string C7_XFORLEI { get; set; }= "";
    public string C7_XLOJLEI { get; set; }= "";
    public string C7_XUINC { get; set; }= "";
    public string C7_XTPFRET { get; set; }= "";

    public string AUTDELETA { get; set; } = ""; // Enviado na compilacao do enviar via json

}

// Obrigatorio amarração da quantidade de unidades - KH 130181 - PEDIDO DE COMPRAS - (SC7) - Enviar Amarração de produtos por fornecedor na criação do pedido
public class TotvsPedCompraAmarracao {

    /// <summary>
    /// Product to supplier code and unit link sent with the order; every field defaults to empty.
    /// </summary>
    public string A5_PRODUTO { get; set; } = "";         
    public string A5_CODPRF { get; set; } = "";         
    public string A5_UM { get; set; } = "";        
    public string A5_UMNFE { get; set; } = ""; 
}

// Uso posterior
public class TotvsPedCompraRateio
{

    /// <summary>
    /// Cost apportionment line; CH_PERC is the share given to the cost centre or account.
    /// </summary>
    public string CH_FILIAL { get; set; }
    public string CH_ITEM { get; set; }
    public double CH_PERC { get; set; }
    public string CH_CC { get; set; }
    public string CH_CONTA { get; set; }
    public string CH_ITEMCTA { get; set; }
    public string CH_CLVL { get; set; }
}

/// <summary>
/// Send result: on failure `status` is false and `message` holds the error, and on success `C7_NUM`
/// holds the order number.
/// </summary>
public class TotvsPedCompraRet
{
    public Boolean status { get; set; }               // Se der certo volta um status true, caso erro vem como false...
    public string message { get; set; }               // Quando status retorna falso message contem a mensagem de erro
    public int order_Emp_id { get; set; }
    public int order_id { get; set; }
    public string C7_NUM { get; set; }
}

// Rotina de aprovacao de pedidos de compra

public class TotvsPedCompraAcao 
{
    /// <summary>
    /// Approval action request; `Acao` chooses block, toggle or unblock, and `Mensagem` carries the
    /// reason text.
    /// </summary>
    public int Order_Emp_id { get; set; }
    public int Order_id { get; set; }
    public int Acao { get; set; }              // 3 Bloqueio;4 Bloqueio e desbloqueio de aprovacao;5 Desbloqueio de aprovacao;
    public string User { get; set; }

    // Header do pedido 
    public string C7_NUM { get; set; }
    public string C7_FILIAL { get; set; }
    public string C7_APROV { get; set; }
    public string Mensagem { get; set; }
}
