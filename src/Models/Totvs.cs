/*
 * Groups data shapes as nested public classes: a token reply, a generic write request, a status
 * reply, and record types whose property names follow table column names. Most are plain holders.
 * SC1 and SC7 add properties that recompute a balance, a total, CSS class strings and labels from
 * their stored fields on every read. Those properties have empty setters that discard any value
 * assigned to them. Because they read other fields directly, those fields must be filled before
 * the computed values are read, and a null string can change which branch runs.
 */
using ZenroRix.Aplicacao;
using MimeKit;
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace ZenroRix.Models;

public class Totvs
{

    /// <summary>
    /// Holds a token reply: access and refresh token strings, scope and token type, with expires_in
    /// kept as an int.
    /// </summary>
    public class Totvs_Token
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public string scope { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
    }

    /// <summary>
    /// Request envelope for a generic table write: company, branch and user set the context, table
    /// names the target and action defaults to INSERT. cover and rows each hold a list of
    /// string-keyed dictionaries with object values, so the column set is not fixed at compile
    /// time.
    /// </summary>
    public class TotvsCrud
    {

        public string company { get; set; }
        public string branch { get; set; }
        public string user { get; set; }
        public string table { get; set; } = "";
        public string action { get; set; } = "INSERT";
        public string token { get; set; } = "";

        /// <summary>
        /// Both lists start empty rather than null, so callers can Add entries at once and an
        /// unused list stays an empty collection.
        /// </summary>
        public List<Dictionary<string, object>> cover { get; set; } = new List<Dictionary<string, object>>();
        public List<Dictionary<string, object>> rows { get; set; } = new List<Dictionary<string, object>>();

    }

    /// <summary>
    /// Reply shape with a status string, a message, a numeric id and a code string; nothing here
    /// checks or defaults them.
    /// </summary>
    public class StatusService
    {
        public string status { get; set; }
        public string message { get; set; }
        public int id { get; set; }
        public string code { get; set; }
    }

    public class Dicionario
    {

        public string x2_chave { get; set; }
        public string x2_arquivo { get; set; }
        public string x2_nome { get; set; }
        public string x2_rotina { get; set; }
        public string x2_modo { get; set; }
        public string x2_modoun { get; set; }
        public string x2_modoemp { get; set; }
    }

    public class Entidade
    {
        public string tbl_prefixo { get; set; }
        public string tbl_name { get; set; }
        public string tbl_descr { get; set; }
        public string tbl_filial { get; set; }
    }

    /// <summary>
    /// Property names are lower-case here while SC1 and SC7 use upper-case, so any case-sensitive
    /// name matching must follow each class's own spelling.
    /// </summary>
    public class SA2
    {
        public string a2_filial { get; set; }
        public string a2_cod { get; set; }
        public string a2_loja { get; set; }
        public string a2_nome { get;set; }
        public string a2_reduz { get; set; }
        public string a2_cgc { get; set; }

        public string a2_end { get; set; }
        public string a2_nr_end { get; set; }
        public string a2_bairro { get; set; }
        public string a2_est { get; set; }
        public string a2_cep { get; set; }
    }

    /// <summary>
    /// Mixes string identifiers with double amounts; z23_codpag_descr is a separate string stored
    /// beside z23_codpag, not looked up here.
    /// </summary>
    public class Z23
    {
        public string z23_cgc { get; set; }
        public string z23_filial { get; set; }
        public string z23_fornec { get; set; }
        public string z23_floja { get; set; }
        public string z23_nome { get; set; }

        public double z23_vlpadr { get;set; }
        public double z23_tolere {get; set; }
        public string z23_codpag {get; set; }
        public string z23_codpag_descr { get; set; }
        public string z23_formpa {get;set; }
        public double z23_vlpaca { get; set; }
        public double z23_perseg { get; set; }
        public double z23_txcol { get; set; }
    }

    /// <summary>
    /// Every column here, including Z53_QUANT, is a string, so any numeric parsing is left to the
    /// code that reads it.
    /// </summary>
    public class Z53 {
        public string Z53_PEDIDO { get; set; }
        public string Z53_ITEM { get; set; }
        public string Z53_QUANT { get; set; }
        public string Z53_UM { get; set; }
        public string Z53_XPROD { get; set; }
        public string Z53_XDESCR { get; set; }
        public string Z53_CHAVE { get; set; }
        public string Z53_SEQ { get; set; }
    }

    /// <summary>
    /// Row shape for SC1 columns plus two UI flags and computed properties. C1_EMISSAO and
    /// C1_DATPRF are DateTime values, so they read as DateTime.MinValue when never set.
    /// </summary>
    public class SC1
    {
        public int R_E_C_N_O_ { get; set; }
        public string C1_FILIAL { get; set; }
        public string C1_NUM { get; set; }
        public string C1_ITEM { get; set; }
        public string C1_PRODUTO { get; set; }
        public string C1_UM { get; set; }
        public string C1_SEGUM { get; set; }
        public string C1_DESCRI { get; set; }
        public double C1_QUANT { get; set; }
        public double C1_SALDO { get; set; }
        public double C1_QUJE { get; set; }
        public double C1_PRECO { get; set; }
        public double C1_TOTAL { get; set; }
        public double C1_QTSEGUM { get; set; }
        public DateTime C1_EMISSAO { get; set; }
        public DateTime C1_DATPRF { get; set; }
        public string C1_OBS { get; set; }
        public string C1_ORIGEM { get; set; }
        public string C1_FORNECE { get; set; }
        public string C1_LOJA { get; set; }
        public string C1_PEDIDO { get; set; }
        public string C7_EMISSAO { get; set;}
        public string C1_COTACAO { get; set; }
        public string C1_ITEMPED { get; set; }
        public string C1_SOLICIT { get; set; }
        public string C1_CSOLIC { get; set; }
        public string C1_NSOLIC { get; set; }
        public string C1_CONDPAG { get; set; }
        public string C1_CODCOMP { get; set; }
        public string C1_NOMECOMP { get; set; }
        public string C1_APROV { get; set; }
        public string C1_MOTIVO { get; set; }
        /// <summary>
        /// These three strings default to empty, while every other string field in this class
        /// starts as null.
        /// </summary>
        public string C1_OBSMOTV { get; set; } = "";
        public int C1_PRAZO { get; set; }
        public string C1_CC { get; set; }
        public string C1_CC_DESCR {get; set; } = "";
        public string C1_DEPART { get; set; } = "";
        public string C1_DEPART_DESCR { get; set; }
        public string C1_PRIORI { get; set; }
        public string C1_USER { get; set; }
        public string C1_XTIPO { get; set; }
        public string C1_XPROJET { get; set; }
        public string C1_XNPROJE { get; set; }
        public string C1_XETAPA { get; set; }
        public string C1_XNETAPA { get; set; }
        public string C1_XLINK { get; set; }
        /// <summary>
        /// flgExc and flgSel are plain bools that default to false; flgSel drives COR_SEL below.
        /// </summary>
        public bool flgExc { get; set; }
        public bool flgSel { get; set; }

        /// <summary>
        /// Remaining quantity, C1_QUANT minus C1_QUJE, recomputed on each read: for example, 10 - 4
        /// gives 6. The result goes negative if C1_QUJE exceeds C1_QUANT, and any value assigned
        /// through the setter is dropped.
        /// </summary>
        public double SALDO {
            get
            {
                return C1_QUANT - C1_QUJE;
            }
            set
            {
            }
        }

        /// <summary>
        /// Returns the highlight class string when flgSel is true and "transparent" otherwise;
        /// writes are discarded.
        /// </summary>
        public string COR_SEL {
            get
            {
                string cor = "transparent";
                try
                {

                    if (flgSel)
                    {
                        cor = "blue lighten-4 black-text bold fade;";
                    }

                }
                catch (Exception) { }

                return cor;
            }
            set {
            }
        }

        /// <summary>
        /// Chooses a text-color class from C1_PEDIDO, C1_QUJE, C1_QUANT and C1_APROV. The tests are
        /// independent ifs, not else-if, so when several match the last one wins, and a C1_APROV of
        /// B or R overrides any quantity-based color. Example: C1_PEDIDO "123", C1_QUANT 10,
        /// C1_QUJE 4 and C1_APROV "L" give yellow-text; with C1_QUJE 10 they give red-text.
        /// </summary>
        public string COR_LEGENDA {

            get
            {
                // Returned when nothing matches, such as a C1_APROV other than L, B or R. If
                // C1_PEDIDO is null, the first Trim throws and the empty catch returns this
                // default without reaching the B and R tests.
                string cor = "grey-text";
                try
                {

                    // Verde – Livre: Solicitação que ainda não passou por processo de cotação, por link parcial ou por pedido total. 
                    // Azul - Liberado: Solicitação liberada para cotação
                    // Amarelo - Link Parcial: Solicitação parcialmente atendida por pedido. Por enquanto essa opção fica inativa, pq a gravação do pedido por solicitação de compra, por enquanto não está gravando na solicitação de compra o número do pedido e item, mas está funcionando o link: Pedido > Solicitação
                    // Vermelho - Link Total: Solicitação totalmente atendida por pedido

                    if ((C1_PEDIDO.Trim() == "") && (C1_QUJE == 0) && (C1_APROV == "L"))
                    {
                        cor = "green-text";
                    }

                    if ((C1_PEDIDO.Trim() == "") && (C1_QUJE == 0) && (C1_APROV == "L"))
                    {
                        cor = "blue-text";
                    }

                    // Needs a non-blank C1_PEDIDO and C1_QUJE strictly between 0 and C1_QUANT.
                    if ((C1_PEDIDO.Trim() != "") && (C1_QUJE > 0) && (C1_QUJE < C1_QUANT) && (C1_APROV == "L"))
                    {
                        cor = "yellow-text";
                    }

                    if ((C1_PEDIDO.Trim() != "") && (C1_QUJE == C1_QUANT) && (C1_APROV == "L"))
                    {
                        cor = "red-text";
                    }

                    // Only C1_APROV is tested here, so B or R sets the color whatever C1_PEDIDO
                    // and the quantities hold, provided no earlier Trim threw.
                    if ((C1_APROV == "B"))
                    {
                        cor = "grey-text";
                    }

                    if ((C1_APROV == "R"))
                    {
                        cor = "orange-text";
                    }

                }
                catch (Exception) { }

                return cor;
            }
            set
            {
            }
        }
    }

     /// <summary>
     /// Row shape for SC7 columns with UI flags, charge and discount amounts that start at 0, and
     /// computed properties for balance, total, colors and labels.
     /// </summary>
     public class SC7
    {
        public int R_E_C_N_O_ { get; set; }
        public string C7_FILIAL { get; set; }
        public string C7_FILENT { get; set; }
        public string C7_CONAPRO { get; set; }
        public string C7_RESIDUO { get; set; }
        public int C7_TIPO { get; set; }
        public string C7_NUM { get; set; }
        public string C7_ITEM { get; set; }
        public string C7_PRODUTO { get; set; }
        public string C7_UM { get; set; }
        public string C7_SEGUM { get; set; }
        public string C7_DESCRI { get; set; }
        public double C7_QUANT { get; set; }
        public double C7_QUJE { get; set; }
        public double C7_QTDACLA { get; set; }
        public double C7_PRECO { get; set; }
        public double C7_XUPRC { get; set; }
        public double C7_XVLRINI { get; set; }
        public double C7_TOTAL { get; set; }
        public double C7_VLDESC { get; set; } = 0;
        public double C7_DESC { get; set; } = 0;
        public double C7_DESC1 { get; set; } = 0;
        public double C7_DESC2 { get; set; } = 0;
        public double C7_DESC3 { get; set; } = 0;
        public double C7_FRETE { get; set; } = 0;
        public double C7_FRETCON { get; set; } = 0;
        public double C7_SEGURO { get; set; } = 0;
        public double C7_DESPESA { get; set; } = 0;
        public double C7_QTSEGUM { get; set; }
        public DateTime C7_DATPRF { get; set; }
        public DateTime C7_EMISSAO { get; set; }
        public DateTime C7_XDTFAT { get; set; }
        public string C7_OBS { get; set; }
        public string C7_HORA_INI { get; set; }
        public string C7_HORA_FIM { get; set; }
        public string C7_FORNECE { get; set; }
        public string C7_XFORNECE {  get; set; }
        public string C7_CNPJ { get; set; }   // RETORNAR SEMPRE NULO
        public string C7_LOJA { get; set; }
        public string C7_SOLICIT { get; set; }
        public string C7_XSOLICT { get; set; }
        public string C7_CSOLIC { get; set; }
        public string C7_NSOLIC { get; set; }
        public string C7_COND { get; set; }
        public string C7_XCOND { get; set; }
        public string C7_COMPRA { get; set; }
        public string C7_NOMECOMP { get; set; }
        public string C7_MOEDA { get; set; }
        public string C7_XMOEDA { get; set; }
        public string C7_APROV { get; set; }
        public string C7_MOTIVO { get; set; }
        public string C7_OBSMOTV { get; set; }
        /// <summary>
        /// These string defaults feed the computed labels: C7_XTIPO "1" makes TIPO_GASTO return
        /// 1-Despesa and C7_TPFRETE "C" makes TIPO_FRETE return C-CIF on a fresh instance. Several
        /// flag-like fields start as "N".
        /// </summary>
        public string C7_XORIGEM { get; set; } = "";
        public string C7_XCABCC { get; set; } = "";
        public string C7_XTIPO { get; set; } = "1";
        public string C7_CC { get; set; }
        public string C7_XNATUR { get; set; }
        public string C7_XCONTRA { get; set; } = "N";
        public string C7_XECOMER { get; set; } = "N";
        public string C7_XPLATAF { get; set; } = "N";
        public string C7_XPROJET { get; set; } = "";
        public string C7_XNPROJE { get; set; } = "";
        public string C7_XETAPA { get; set; } = "";
        public string C7_XNETAPA { get; set; } = "";
        public string C7_XHARDSV { get; set; } = "N";
        public string C7_XCRGGRN { get; set; } = "N";
        public string C7_XLEILAO { get; set; } = "N";
        public string C7_XCODLEI { get; set; } = "";
        public string C7_XFORLEI { get; set; } = "";
        public string C7_XLOJLEI { get; set; } = "";
        public string C7_XPROD { get; set; } = "";
        public string C7_TIPO_UM { get; set; } = "";
        public string C7_TPFRETE { get; set; } = "C";
        public string C7_XTPFRET { get; set; } = "K";
        public string C7_XTPPED { get; set; } = "1";
        public string C7_NUMSC { get; set; } = "";
        public string C7_ITEMSC { get; set; } = "";
        public string C7_CODTAB { get; set; }
        public string C7_CC_DESCR { get; set; } = "";
        public string C7_NATURE_DESCR { get; set; } = "";
        public string C7_CODTAB_DESCR { get; set; } = "";
        public string C7_DEPART { get; set; }
        public string C7_DEPART_DESCR { get; set; }
        public string C7_PRIORI { get; set; }
        public string C7_USER { get; set; }
        public string C7_CONTATO { get; set; }
        public string C7_TRANSP { get; set; }
        public string C7_TRANSP_DESCR { get; set; }  // APENAS ENVIAR O STRING CODIGO 
        public string C7_TRANSLJ { get; set; }

        public string C7_XSOL { get; set; }
        public string C7_XUINC { get; set; }
        public string C7_XUALT { get; set; }

        /// <summary>
        /// flgExc, flgUpd and flgSel default to false; of these, only flgSel is read in this class,
        /// by COR_SEL.
        /// </summary>
        public bool flgExc { get; set; }
        public bool flgUpd { get; set; }
        public bool flgSel { get; set; }

        /// <summary>
        /// Same balance rule as SC1: C7_QUANT minus C7_QUJE on each read, with writes discarded.
        /// </summary>
        public double SALDO { 
            
           get {
                return C7_QUANT - C7_QUJE;
            }
           set {
            }
        }

        /// <summary>
        /// C7_TOTAL plus C7_FRETE, C7_FRETCON, C7_DESPESA and C7_SEGURO, minus C7_VLDESC: for
        /// example, 100 + 10 + 0 + 5 + 2 - 7 = 110. C7_DESC and C7_DESC1 to C7_DESC3 are not used
        /// here, and writes are discarded.
        /// </summary>
        public double TOTAL { 
            get {
                return (C7_TOTAL+C7_FRETE+C7_FRETCON+C7_DESPESA+C7_SEGURO)-C7_VLDESC;
            }
            set { 
            }
        }

        /// <summary>
        /// Same selection styling as SC1.COR_SEL, driven by flgSel.
        /// </summary>
        public string COR_SEL {
            get
            {
                string cor = "transparent";
                try
                {

                    if (flgSel)
                    {
                        cor = "blue lighten-4 black-text bold fade;";
                    }

                }
                catch (Exception) { }

                return cor;
            }
            set
            {
            }
        }

        /// <summary>
        /// Picks one text-color class through an else-if chain, so the first matching test wins and
        /// the order matters: type and C7_RESIDUO tests first, then the C7_CONAPRO tests, then the
        /// quantity states. Example: C7_TIPO 1, with the residue tests not matching, C7_CONAPRO
        /// "L", C7_QUANT 10 and C7_QUJE 4 fail the green test because C7_QUJE is not 0, and return
        /// yellow-text.
        /// </summary>
        public string COR_LEGENDA
        {
            get
            {
                // Returned unchanged when no branch matches or when anything in the chain throws,
                // since the catch is empty.
                string cor = "grey-text";
                try
                {

                    //Cores da Legenda: 
                    //        Preto - cancelado: Item eliminado manualmente por resíduo. Não terá saldo a faturar.
                    //        Roxo - bonificado: Item que foi enviado como bonificado pelo portal.
                    //        Cinza - excluído: Item excluído do pedido.
                    //        Azul - bloqueado por aprovação -> Segundo nível
                    //        Azul claro - bloqueado por aprovação -> Primeiro nível
                    //        Verde - disponível: Item disponível para atendimento total. Não existe nenhum lote gravado em SZQ.
                    //        Amarelo - atendido parcialmente: Item atendido parcialmente pelas NF's. Está com parte do saldo disponível para atendimento.
                    //        Vermelho - atendido: Item atendido totalmente. Saldo todo faturado.
                    //        Laranja - reservado: Itens que estão reservados pelo programa de Separação de Pedidos via coletor.
                    //         Lote (SZQ).

                    if ((C7_TIPO != 1) && Funcoes.Vazio(Funcoes.Get_Str(C7_RESIDUO).Trim()))
                    {
                        // Reached for any C7_TIPO other than 1 whose C7_RESIDUO, passed through
                        // Funcoes.Get_Str and Trim, is reported empty by Funcoes.Vazio.
                        cor = "black-text";
                    }
                    else
                    if ((C7_TIPO == 2) && (!Funcoes.Vazio(Funcoes.Get_Str(C7_RESIDUO).Trim())))
                    {
                        // Only C7_TIPO 2 with a non-empty residue lands here; other types besides
                        // 1 with a residue fall through to the later tests.
                        cor = "purple-text";
                    }
                    else
                    if ((C7_TIPO == 1) && (!Funcoes.Vazio(Funcoes.Get_Str(C7_RESIDUO).Trim())))
                    {
                        cor = "grey-text";
                    }
                    else
                    if ((C7_CONAPRO == "B") && (C7_QUJE < C7_QUANT))
                    {
                        // C7_CONAPRO of B or R colors the row only while C7_QUJE is below
                        // C7_QUANT; once the quantity is fully met, the quantity tests below
                        // decide.
                        cor = "indigo-text";
                    }
                    else
                    if ((C7_CONAPRO == "R") && (C7_QUJE < C7_QUANT))
                    {
                        cor = "light-blue-text";
                    }
                    else
                    if ((C7_QUJE == 0) && (C7_QTDACLA == 0))
                    {
                        // Green needs both C7_QUJE and C7_QTDACLA at 0. With C7_QUJE 0, C7_QTDACLA
                        // 3 and C7_QUANT 10, the chain skips the green, yellow and red tests and
                        // ends at orange-text.
                        cor = "green-text";
                    }
                    else
                    if ((C7_QUJE != 0) && (C7_QUJE < C7_QUANT))
                    {
                        cor = "yellow-text";
                    }
                    else
                    if (C7_QUJE >= C7_QUANT)
                    {
                        // Also matches when C7_QUJE is above C7_QUANT, and when both are 0 with a
                        // nonzero C7_QTDACLA, since 0 >= 0.
                        cor = "red-text";
                    }
                    else 
                    if (C7_QTDACLA > 0)
                    {
                        cor = "orange-text";
                    }

                }
                catch (Exception) { }

                return cor;
            }
            set
            {
            }
        }

        /// <summary>
        /// Maps C7_XTIPO to a label: "2" and "3" get their own labels, and any other value,
        /// including null or the codes 4 and 5 listed in the comment, yields 1-Despesa.
        /// </summary>
        public string TIPO_GASTO {
            get {
                // 1=Despesa;2=Ativo Fixo;3=Ativo em Construção; 4=Pedido de venda _finalidade = Locação; 5=Pedido de venda _finalidade = comodato~""
                string result = "1-Despesa";
                try {
                    // 1=Despesa;2=Ativo Fixo;3=Ativo em Construção; 4=Pedido de venda _finalidade = Locação; 5=Pedido de venda _finalidade = comodato~""
                    if (C7_XTIPO == "1") result = "1-Despesa";
                    if (C7_XTIPO == "2") result = "2-Ativo Fixo";
                    if (C7_XTIPO == "3") result = "3-Ativo em Construção";

                } catch (Exception) { }

                return result;
            }
            set {
            }
        }

        /// <summary>
        /// Maps C7_TPFRETE to a label: only an exact "F" gives F-FOB, and any other value,
        /// including null or lower-case "f", gives C-CIF.
        /// </summary>
        public string TIPO_FRETE {
            get {
                string result = "C-CIF";
                try {

                    if (C7_TPFRETE == "C") result = "C-CIF";
                    if (C7_TPFRETE == "F") result = "F-FOB";

                } catch (Exception) { }

                return result;
            }
            set {
            }
        }

        /// <summary>
        /// Returns a shallow copy made by MemberwiseClone. Every stored member is a value type or
        /// an immutable string, so setting properties on the copy leaves the original unchanged.
        /// The computed properties have no storage and recompute from the copy's own fields.
        /// </summary>
        public SC7 Clone()
        {
            return (Totvs.SC7)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Holds A2_-prefixed string columns, all starting as null.
    /// </summary>
    public class SC7Fornecedor
    {
        public string A2_COD { get; set; }
        public string A2_LOJA { get; set; }
        public string A2_NOME { get; set; }
        public string A2_NREDUZ { get; set; }
        public string A2_DDD { get; set; }
        public string A2_TEL { get; set; }
        public string A2_CGC { get; set; }
        public string A2_MUN { get; set; }
        public string A2_END { get; set; }
        public string A2_EST { get; set; }
        public string A2_EMAIL { get; set; }
    }

    /// <summary>
    /// One tax line: a code and description with BASE, ALIQ and VALOR as doubles. VALOR is stored
    /// as given and is not computed from BASE and ALIQ here.
    /// </summary>
    public class SC7Imposto
    {
        public string COD { get; set; }
        public string DESCR { get; set; }
        public double BASE { get; set; }
        public double ALIQ { get; set; }
        public double VALOR { get; set; }
    }

    /// <summary>
    /// Holds B1_-prefixed columns: code and description strings plus B1_PICM and B1_IPI as doubles.
    /// </summary>
    public class SC7Produto
    {
        public string B1_COD { get; set; }
        public string B1_DESC { get; set; }
        public double B1_PICM { get; set; }
        public double B1_IPI { get; set; }
    }

}
