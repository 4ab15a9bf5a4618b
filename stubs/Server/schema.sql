-- Stand-in for the tenant's sync server (ZenroRix): schema of its SQLite database, written from the
-- app's calls (src/Services/DataService.cs, Funcoes.Enviar_PosicaoGPS, EmailService, UsuarioApp,
-- Integracao, ConsEmpresa and the pages that send SQL through api/query).
--
-- Two kinds of tables live here, as the app needs both:
--  * tables the app's own SQL names (sent through GET/POST api/query): EMPRESA (ID_EMPRESA, NOME,
--    FANTASIA, ... SMTP_*), USUARIO (ID_USUARIO, NOME, ...), USUARIO_DIREITO, GRUPO_USR, USUARIO_EC,
--    USUARIO_MENU_APP, MENU_APP, FILIAL, FORM_CFG/FORM_FOLDER, TAB_FRETE_EMB, TAB_COMBO(_P/_S), TAB_PRAZO,
--    FROTA, PESSOA, PED_COL_C, DOC_ARQ, VISITA(_T/_N/_P/_M), Mov_Vda, CLIENTE, PRODUTO, ORDEM_SERV_T,
--    ESTR_COM, PAR_SYS and the ERP (Protheus) tables SD2060, SD1060, SF4060 (queries sent with font=1);
--  * tables behind the GET data endpoints, whose columns are the property names of the app's models
--    (src/Models/*.cs) so that SELECT * gives the JSON the app deserialises (cliente -> CLIENTE with
--    cli_id, cli_nome ...). Where both meet (CLIENTE, PRODUTO, TURNO, USUARIO_EC, MENU_APP ...) the
--    model's names are the table's names (SQLite identifiers are case-insensitive). EMPRESA is the one
--    clash: its columns are the SQL's (ID_EMPRESA ...) and GET api/empresa maps them to emp_*.
-- Text dates: the format the app itself writes for that field ("dd/MM/yyyy", "dd/MM/yyyy HH:mm:ss");
-- fields that are DateTime in the models, and Mov_Vda's mvda_dta_emis (compared as a date in the app's
-- SQL), are ISO "yyyy-MM-ddTHH:mm:ss".

-- ===================================================================================================
-- Tenant, companies, users, logins
-- ===================================================================================================

CREATE TABLE EMPRESA (
    ID_EMPRESA   INTEGER PRIMARY KEY,
    NOME         TEXT,
    FANTASIA     TEXT,
    CNPJ         TEXT,
    TENANT_ID    TEXT,
    IMAGEM       TEXT,     -- logo, base64
    SMTP_SERVER  TEXT,
    SMTP_PORT    INTEGER,
    SMTP_AUTH    TEXT,     -- 'S' / 'N'
    SMTP_SSL     TEXT,     -- 'S' / 'N'
    SMTP_USER    TEXT,     -- also the sender address
    SMTP_PASS    TEXT,
    SMTP_TIMEOUT INTEGER
);

CREATE TABLE GRUPO_USR (
    GRPU_ID      INTEGER PRIMARY KEY,
    GRPU_DESCR   TEXT,
    GRPU_DTA_CAD TEXT
);

-- Users of login type USER. SENHA is the lower-case hex SHA-256 of the password.
CREATE TABLE USUARIO (
    ID_USUARIO       INTEGER PRIMARY KEY,
    TENANT_ID        TEXT,
    GRPU_ID          INTEGER,
    ROLE_ID          TEXT,
    NOME             TEXT,
    LOGIN            TEXT,
    EMAIL            TEXT,
    SENHA            TEXT,
    TOKEN_LOGIN      TEXT,
    TOKEN_PUSH       TEXT,
    TELEFONE         TEXT,
    CARGO            TEXT,
    EQUIPE           TEXT,
    IS_ADMINISTRADOR TEXT,    -- usr_nivel: 0 Vendedor, 1 Adm, 2 Supervisor, 3 Gerente, 4 Diretor
    NIVEL_EC         TEXT,    -- usr_nivel_ec: 1 Vendedor ... 5
    ID_EC            INTEGER, -- the seller (ESTR_COM.ec_id) this user is
    USR_PES_ID       INTEGER,
    NIVEL_EST        TEXT,
    NIVEL_LOG        TEXT,
    NIVEL_SERV       TEXT,
    EMP_DEFAULT      TEXT,
    FIL_DEFAULT      TEXT,
    TURNO            INTEGER, -- TURNO.tur_id
    USR_FLG_2FA      TEXT,
    USR_FLG_JORN     TEXT,
    USR_FLG_FIN      TEXT,
    USR_FLG_ESTQ     TEXT,
    USR_FLG_DESC     TEXT,
    ATIVO            INTEGER, -- 1 active
    CAMINHO_FOTO     TEXT
);

-- Company rights (UsuarioApp.GetEmps): NIVEL 1, TIPO 1, ID_DIREITO = EMPRESA.ID_EMPRESA.
CREATE TABLE USUARIO_DIREITO (
    ID_USUARIO INTEGER,
    TIPO       INTEGER,
    NIVEL      INTEGER,
    ID_DIREITO INTEGER
);

-- Logins of type CUSTOMER (api/authcliente): the customer's CNPJ/CPF (digits) and password hash.
CREATE TABLE USUARIO_CLIENTE (
    ID_USUARIO_CLI INTEGER PRIMARY KEY,   -- answered as usr_id
    TENANT_ID      TEXT,
    CNPJ_CPF       TEXT,
    SENHA          TEXT,
    NOME           TEXT,
    EMAIL          TEXT,
    CLI_EMP_ID     INTEGER,
    CLI_ID         INTEGER,
    ATIVO          INTEGER
);

-- Tokens handed out by api/auth and api/authcliente.
CREATE TABLE AUTH_TOKEN (
    TOKEN      TEXT PRIMARY KEY,
    TIPO       TEXT,
    ID_USUARIO INTEGER,
    CREATED    TEXT,
    EXPIRATION TEXT
);

-- Requests made through api/recoverpass (the token the recovery e-mail sends is kept here).
CREATE TABLE SENHA_RECUPERACAO (
    ID         INTEGER PRIMARY KEY AUTOINCREMENT,
    TIPO       TEXT,
    ID_USUARIO INTEGER,
    EMAIL      TEXT,
    HASH       TEXT,
    TOKEN      TEXT,
    DTA_CAD    TEXT
);

-- Per-user menu rights (UsuarioApp.GetUsuarioMenuApp).
CREATE TABLE USUARIO_MENU_APP (
    USRM_USR_ID INTEGER,
    USRM_MN_ID  INTEGER,
    USRM_CRUD   TEXT
);

CREATE TABLE FORM_FOLDER (
    FOLD_TABLE     TEXT,
    FOLD_DESCR     TEXT,
    FOLD_FLG_ATIVO TEXT
);

-- ===================================================================================================
-- Server-side data the computing endpoints read
-- ===================================================================================================

-- Stock per company, branch (FILIAL.fil_id_org) and product (PRODUTO.prod_id_org): api/produtoestoque.
CREATE TABLE ESTOQUE (
    est_emp_id      INTEGER,
    est_fil_id_org  TEXT,
    est_prod_id_org TEXT,
    est_saldo       REAL
);

-- Tax rates (%) per company and product: api/pedidoimposto (value = item value x rate / 100).
CREATE TABLE PRODUTO_IMPOSTO (
    pimp_emp_id      INTEGER,
    pimp_prod_id_org TEXT,
    pimp_aliq_icms   REAL,
    pimp_aliq_icmr   REAL,
    pimp_aliq_subs   REAL,
    pimp_aliq_ipi    REAL,
    pimp_aliq_pis    REAL,
    pimp_aliq_cofins REAL,
    pimp_aliq_suframa REAL
);

-- Company register as the federal register would answer it: api/cnpj.
CREATE TABLE RFB_CNPJ (
    cnpj                  TEXT PRIMARY KEY,  -- digits only
    nome                  TEXT,
    fantasia              TEXT,
    cep                   TEXT,
    logradouro            TEXT,
    numero                TEXT,
    complemento           TEXT,
    bairro                TEXT,
    municipio             TEXT,
    uf                    TEXT,
    email                 TEXT,
    telefone              TEXT,
    ie_uf_origem          TEXT,
    situacao              TEXT,
    dt_situacao_cadastral TEXT,
    abertura              TEXT,
    natureza_juridica     TEXT,
    capital_social        TEXT,
    porte                 TEXT,
    cnae_code             TEXT,
    cnae_text             TEXT,
    cnae_sec              TEXT,   -- 'code|text' lines separated by ';'
    socios                TEXT    -- names separated by ';'
);

-- ERP (TOTVS Protheus) users for the token call {API/TOTVS_IP}/rest/api/oauth2/v1/token.
CREATE TABLE SYS_USR (
    USR_ID     TEXT,
    USR_CODIGO TEXT,
    USR_SENHA  TEXT     -- lower-case hex SHA-256
);

CREATE TABLE ERP_TOKEN (
    ACCESS_TOKEN  TEXT PRIMARY KEY,
    REFRESH_TOKEN TEXT,
    USR_CODIGO    TEXT,
    CREATED       TEXT,
    EXPIRES_IN    INTEGER
);

-- ERP tables read by the consignment query (ColetaConsignado, font=1).
CREATE TABLE SD2060 (   -- invoice items out (remessa em consignação)
    D2_FILIAL  TEXT,
    D2_DOC     TEXT,
    D2_SERIE   TEXT,
    D2_CLIENTE TEXT,
    D2_LOJA    TEXT,
    D2_COD     TEXT,
    D2_LOTECTL TEXT,
    D2_DTVALID TEXT,
    D2_QUANT   REAL,
    D2_TES     TEXT,
    D2_EMISSAO TEXT,
    D_E_L_E_T_ TEXT DEFAULT ' ',
    R_E_C_N_O_ INTEGER
);

CREATE TABLE SD1060 (   -- invoice items in (retorno de consignação)
    D1_FILIAL  TEXT,
    D1_DOC     TEXT,
    D1_SERIE   TEXT,
    D1_FORNECE TEXT,
    D1_LOJA    TEXT,
    D1_COD     TEXT,
    D1_LOTECTL TEXT,
    D1_DTVALID TEXT,
    D1_QUANT   REAL,
    D1_TES     TEXT,
    D1_EMISSAO TEXT,
    D_E_L_E_T_ TEXT DEFAULT ' ',
    R_E_C_N_O_ INTEGER
);

CREATE TABLE SF4060 (   -- TES (operation codes)
    F4_FILIAL  TEXT,
    F4_CODIGO  TEXT,
    F4_TEXTO   TEXT,
    F4_PODER3  TEXT,   -- 'R' remessa, 'D' devolução
    F4_ESTOQUE TEXT,
    D_E_L_E_T_ TEXT DEFAULT ' ',
    R_E_C_N_O_ INTEGER
);

-- ===================================================================================================
-- What the app sends
-- ===================================================================================================

-- Files received by api/uploadfile, api/sendfile and api/sendbackup (written under files/ beside the db).
CREATE TABLE ARQUIVO (
    arq_id       INTEGER PRIMARY KEY AUTOINCREMENT,
    arq_endpoint TEXT,
    arq_origem   TEXT,
    arq_descr    TEXT,
    arq_tipo     TEXT,
    arq_hash     TEXT,
    arq_caminho  TEXT,     -- path relative to the files folder
    arq_tamanho  INTEGER,
    arq_usr_id   TEXT,
    arq_dta_cad  TEXT
);

-- ===================================================================================================
-- Tables whose columns are the app's model properties (generated from src/Models/*.cs; the local
-- _id / _flag columns are left out). Extra server columns are marked.
-- ===================================================================================================

-- PAR_SYS: columns = properties of Models/Parametro.cs
CREATE TABLE PAR_SYS (
    sys_emp_id INTEGER,
    sys_tabela TEXT,
    sys_campo TEXT,
    sys_descr TEXT,
    sys_valor TEXT
);

-- TAB_GEN: columns = properties of Models/TabGen.cs
CREATE TABLE TAB_GEN (
    tb_tipo TEXT,
    tb_id INTEGER,
    tb_descr TEXT,
    tb_tipo_lst TEXT,
    tb_usr_id INTEGER,
    tb_dta_cad TEXT
);

-- FILIAL: columns = properties of Models/Filial.cs
CREATE TABLE FILIAL (
    fil_emp_id INTEGER,
    fil_id INTEGER,
    fil_id_org TEXT,
    fil_nome TEXT,
    fil_loce_emp_id INTEGER,
    fil_loce_id INTEGER,
    fil_usr_id INTEGER,
    fil_dta_cad TEXT
);

-- TURNO: columns = properties of Models/Turno.cs
CREATE TABLE TURNO (
    tur_id INTEGER,
    tur_descr TEXT,
    tur_hora_ini REAL,
    tur_hora_fim REAL,
    tur_int_ini REAL,
    tur_int_fim REAL,
    tur_usr_id INTEGER,
    tur_dta_cad TEXT
);

-- USER_OBJ: columns = properties of Models/UserObj.cs
CREATE TABLE USER_OBJ (
    obj_id INTEGER,
    obj_descr TEXT,
    obj_caption TEXT,
    obj_comment TEXT,
    obj_model TEXT,
    obj_view TEXT,
    obj_ctrl TEXT,
    obj_grpo_id INTEGER,
    obj_usr_id INTEGER,
    obj_dta_cad TEXT
);

-- USUARIO_EC: columns = properties of Models/UsuarioEC.cs
CREATE TABLE USUARIO_EC (
    usec_usr_id INTEGER,
    usec_emp_id INTEGER,
    usec_ec TEXT,
    usec_ec_tipo INTEGER,
    usec_ativo TEXT
);

-- MENU_APP: columns = properties of Models/MenuApp.cs
CREATE TABLE MENU_APP (
    mn_id INTEGER,
    mn_url TEXT,
    mn_descr TEXT,
    mn_coment TEXT,
    mn_ico TEXT,
    mn_ordem TEXT,
    mn_tipo TEXT
);

-- APP_MENU: columns = properties of Models/AppMenu.cs
CREATE TABLE APP_MENU (
    appm_id INTEGER,
    appm_tipo INTEGER,
    appm_descr TEXT,
    appm_coment TEXT,
    appm_form TEXT,
    appm_obj TEXT,
    appm_order TEXT,
    appm_ativo TEXT,
    appm_visivel TEXT
);

-- FORM_CFG: columns = properties of Models/FormCfg.cs
CREATE TABLE FORM_CFG (
    fcfg_table TEXT,
    fcfg_field TEXT,
    fcfg_rotulo TEXT,
    fcfg_tipo TEXT,
    fcfg_size INTEGER,
    fcfg_valor TEXT,
    fcfg_default TEXT,
    fcfg_flg_req TEXT,
    fcfg_mascara TEXT,
    fcfg_ordem TEXT,
    fcfg_class TEXT,
    fcfg_help TEXT,
    fcfg_folder TEXT
);

-- GRP_CLI: columns = properties of Models/GrpCli.cs
CREATE TABLE GRP_CLI (
    grpc_emp_id INTEGER,
    grpc_id INTEGER,
    grpc_descr TEXT
);

-- OPER_FAT: columns = properties of Models/OperFat.cs
CREATE TABLE OPER_FAT (
    opft_emp_id INTEGER,
    opft_id INTEGER,
    opft_id_org TEXT,
    opft_tipo_fat INTEGER,
    opft_descr TEXT,
    opft_flg_vda TEXT,
    opft_flg_app TEXT,
    opft_flg_edt TEXT,
    opft_flg_wf TEXT,
    opft_orcp_prod_uk TEXT,
    opft_usr_id INTEGER,
    opft_dta_cad TEXT
);

-- OPER_FAT_F: columns = properties of Models/OperFatF.cs
CREATE TABLE OPER_FAT_F (
    opfp_opft_emp_id INTEGER,
    opfp_opft_id INTEGER,
    opfp_fpg_emp_id INTEGER,
    opfp_fpg_id INTEGER,
    opfp_usr_id INTEGER,
    opfp_dta_cad TEXT
);

-- OPER_FAT_C: columns = properties of Models/OperFatC.cs
CREATE TABLE OPER_FAT_C (
    opcv_opft_emp_id INTEGER,
    opcv_opft_id INTEGER,
    opcv_cvto_emp_id INTEGER,
    opcv_cvto_id INTEGER,
    opcv_usr_id INTEGER,
    opcv_dta_cad TEXT
);

-- OPER_FAT_TP: columns = properties of Models/OperFatTP.cs
CREATE TABLE OPER_FAT_TP (
    optp_opft_emp_id INTEGER,
    optp_opft_id INTEGER,
    optp_tprz_emp_id INTEGER,
    optp_tprz_id INTEGER,
    optp_usr_id INTEGER,
    optp_dta_cad TEXT
);

-- FORMA_PGTO: columns = properties of Models/FormaPgto.cs
CREATE TABLE FORMA_PGTO (
    fpg_emp_id INTEGER,
    fpg_id INTEGER,
    fpg_descr TEXT,
    fpg_tipo INTEGER,
    fpg_usr_id INTEGER,
    fpg_dta_cad TEXT
);

-- COND_VCTO: columns = properties of Models/CondVcto.cs
CREATE TABLE COND_VCTO (
    cvto_emp_id INTEGER,
    cvto_id INTEGER,
    cvto_id_org TEXT,
    cvto_descr TEXT,
    cvto_vlr_min REAL,
    cvto_nr_parc TEXT,
    cvto_usr_id INTEGER,
    cvto_dta_cad TEXT
);

-- COND_VCTO_F: columns = properties of Models/CondVctoF.cs
CREATE TABLE COND_VCTO_F (
    cvfp_cvto_emp_id INTEGER,
    cvfp_cvto_id INTEGER,
    cvfp_fpg_emp_id INTEGER,
    cvfp_fpg_id INTEGER,
    cvfp_usr_id INTEGER,
    cvfp_dta_cad TEXT
);

-- FORMA_CVTO: columns = properties of Models/FormaCvto.cs
CREATE TABLE FORMA_CVTO (
    fpcv_emp_id INTEGER,
    fpcv_id INTEGER,
    fpcv_fpg_emp_id INTEGER,
    fpcv_fpg_id INTEGER,
    fpcv_cvto_emp_id INTEGER,
    fpcv_cvto_id INTEGER,
    fpcv_opft_emp_id INTEGER,
    fpcv_opft_id INTEGER,
    fpcv_fil_emp_id INTEGER,
    fpcv_fil_id INTEGER,
    fpcv_grpc_id INTEGER,
    fpcv_usr_id INTEGER,
    fpcv_dta_cad TEXT
);

-- REDE_REGRA: columns = properties of Models/RedeRegra.cs
CREATE TABLE REDE_REGRA (
    redr_rede_emp_id INTEGER,
    redr_rede_id INTEGER,
    redr_id INTEGER,
    redr_fpg_id INTEGER,
    redr_cvto_id INTEGER,
    redr_tprc_id INTEGER,
    redr_tipo INTEGER,
    redr_usr_id INTEGER,
    redr_dta_cad TEXT
);

-- ESTR_COM: columns = properties of Models/EstrCom.cs
CREATE TABLE ESTR_COM (
    ec_emp_id INTEGER,
    ec_tipo INTEGER,
    ec_id INTEGER,
    ec_descr TEXT,
    ec_ativo TEXT,
    ec_pc_comis REAL,
    ec_pc_meta REAL,
    ec_email TEXT,
    ec_usr_id INTEGER,
    ec_dta_cad TEXT,
    ec_sup_id INTEGER,
    ec_ger_id INTEGER,
    ec_dir_id INTEGER
);

-- ROTA: columns = properties of Models/Rota.cs
CREATE TABLE ROTA (
    rot_emp_id INTEGER,
    rot_tipo INTEGER,
    rot_id INTEGER,
    rot_descr TEXT,
    rot_email TEXT,
    rot_vend_id INTEGER,
    rot_sup_id INTEGER,
    rot_ger_id INTEGER,
    rot_dia_fat INTEGER,
    rot_flg_ativo TEXT,
    rot_usr_id INTEGER,
    rot_dta_cad TEXT
);

-- SEGMENTO: columns = properties of Models/Segmento.cs
CREATE TABLE SEGMENTO (
    seg_emp_id INTEGER,
    seg_id INTEGER,
    seg_descr TEXT,
    seg_usr_id INTEGER,
    seg_dta_cad TEXT
);

-- RAMO_ATV: columns = properties of Models/RamoAtv.cs
CREATE TABLE RAMO_ATV (
    ratv_emp_id INTEGER,
    ratv_id INTEGER,
    ratv_descr TEXT,
    ratv_usr_id INTEGER,
    ratv_dta_cad TEXT
);

-- TRANSP: columns = properties of Models/Transp.cs
CREATE TABLE TRANSP (
    tra_emp_id INTEGER,
    tra_id INTEGER,
    tra_id_org TEXT,
    tra_descr TEXT,
    tra_default TEXT,
    tra_usr_id INTEGER,
    tra_dta_cad TEXT
);

-- CLIENTE: columns = properties of Models/Cliente.cs
CREATE TABLE CLIENTE (
    cli_emp_id INTEGER,
    cli_id INTEGER,
    cli_id_org TEXT,
    cli_fil_id_org TEXT,
    cli_cnpj TEXT,
    cli_ie TEXT,
    cli_cpf TEXT,
    cli_nome TEXT,
    cli_fantasia TEXT,
    cli_email TEXT,
    cli_contato TEXT,
    cli_fone_com TEXT,
    cli_fone_cel TEXT,
    cli_dta_nasc TEXT,
    cli_cep TEXT,
    cli_logradouro TEXT,
    cli_nr TEXT,
    cli_compl TEXT,
    cli_bairro TEXT,
    cli_cidade TEXT,
    cli_uf TEXT,
    cli_ref_id INTEGER,
    cli_situacao INTEGER,
    cli_tipo INTEGER,
    cli_vend_id INTEGER,
    cli_rot_id INTEGER,
    cli_grp_id INTEGER,
    cli_seg_id INTEGER,
    cli_seg_descr TEXT,
    cli_ratv_id INTEGER,
    cli_ratv_descr TEXT,
    cli_tprc_id INTEGER,
    cli_forma INTEGER,
    cli_cvto_id INTEGER,
    cli_rota_id INTEGER,
    cli_rede_id INTEGER,
    cli_dia_vis INTEGER,
    cli_freq_vis INTEGER,
    cli_sem_vis INTEGER,
    cli_seq_vis INTEGER,
    cli_motv_id INTEGER,
    cli_flg_nc TEXT,
    cli_flg_pos TEXT,
    cli_flg_pesq TEXT,
    cli_flg_com TEXT,
    cli_flg_icms TEXT,
    cli_flg_pref TEXT,
    cli_flg_revenda TEXT,
    cli_flg_fazenda TEXT,
    cli_flg_constr TEXT,
    cli_flg_habil TEXT,
    cli_flg_fis TEXT,
    cli_flg_frete TEXT,
    cli_flg_cad TEXT,
    cli_lim_cred REAL,
    cli_dta_ult_compra TEXT,
    cli_dta_ult_atu TEXT,
    cli_dta_inat TEXT,
    cli_lat REAL,
    cli_lng REAL,
    cli_dta_cad TEXT,
    cli_usr_id INTEGER
);

-- CLIENTE_VIS: columns = properties of Models/ClienteVis.cs
CREATE TABLE CLIENTE_VIS (
    cli_emp_id INTEGER,
    cli_id INTEGER,
    cli_guid TEXT,
    cli_tipo INTEGER,
    cli_situacao INTEGER,
    cli_origem TEXT,
    cli_cnpj TEXT,
    cli_ie TEXT,
    cli_cpf TEXT,
    cli_nome TEXT,
    cli_fantasia TEXT,
    cli_email TEXT,
    cli_contato TEXT,
    cli_fone_com TEXT,
    cli_fone_cel TEXT,
    cli_dta_nasc TEXT,
    cli_cep TEXT,
    cli_logradouro TEXT,
    cli_nr TEXT,
    cli_compl TEXT,
    cli_bairro TEXT,
    cli_cidade TEXT,
    cli_uf TEXT,
    cli_cep_e TEXT,
    cli_logradouro_e TEXT,
    cli_nr_e TEXT,
    cli_compl_e TEXT,
    cli_bairro_e TEXT,
    cli_cidade_e TEXT,
    cli_uf_e TEXT,
    cli_cep_c TEXT,
    cli_logradouro_c TEXT,
    cli_nr_c TEXT,
    cli_compl_c TEXT,
    cli_bairro_c TEXT,
    cli_cidade_c TEXT,
    cli_uf_c TEXT,
    cli_vend_id INTEGER,
    cli_vend_descr TEXT,
    cli_rot_id INTEGER,
    cli_rot_descr TEXT,
    cli_seg_id INTEGER,
    cli_seg_descr TEXT,
    cli_ratv_id INTEGER,
    cli_ratv_descr TEXT,
    cli_freq_vis INTEGER,
    cli_dia_vis INTEGER,
    cli_sem_vis INTEGER,
    cli_seq_vis INTEGER,
    cli_especialidade TEXT,
    cli_reg_cons TEXT,
    cli_qtde_func INTEGER,
    cli_qtde_usr INTEGER,
    cli_dias_ret INTEGER,
    cli_lat REAL,
    cli_lng REAL,
    cli_obs TEXT,
    cli_flg_send TEXT,
    cli_flg_vis TEXT,
    cli_flg_pesq TEXT,
    cli_hash_pesq TEXT,
    cli_rfb_sit TEXT,
    cli_rfb_dta_sit TEXT,
    cli_rfb_data TEXT,
    cli_rfb_nat TEXT,
    cli_rfb_cap TEXT,
    cli_rfb_porte TEXT,
    cli_rfb_qsa TEXT,
    cli_rfb_cnae TEXT,
    cli_rfb_cnae_sec TEXT,
    cli_custom_fields TEXT,
    cli_usr_id INTEGER,
    cli_dta_cad TEXT
);

-- CLIENTE_DESC: columns = properties of Models/ClienteDesc.cs
CREATE TABLE CLIENTE_DESC (
    cdes_cli_emp_id INTEGER,
    cdes_cli_id INTEGER,
    cdes_tprc_emp_id INTEGER,
    cdes_tprc_id INTEGER,
    cdes_lin_emp_id INTEGER,
    cdes_lin_id INTEGER,
    cdes_pc_desc REAL,
    cdes_usr_id INTEGER,
    cdes_dta_cad TEXT
);

-- CLIENTE_DESC_GRP: columns = properties of Models/ClienteDescGrp.cs
CREATE TABLE CLIENTE_DESC_GRP (
    cdes_cli_emp_id INTEGER,
    cdes_cli_id INTEGER,
    cdes_tprc_emp_id INTEGER,
    cdes_tprc_id INTEGER,
    cdes_grp_emp_id INTEGER,
    cdes_grp_id INTEGER,
    cdes_vlr_ref REAL,
    cdes_pc_desc REAL,
    cdes_tipo_desc TEXT,
    cdes_usr_id INTEGER,
    cdes_dta_cad TEXT
);

-- CLIENTE_JORNADA: columns = properties of Models/ClienteJornada.cs
CREATE TABLE CLIENTE_JORNADA (
    clij_cli_emp_id INTEGER,
    clij_cli_id TEXT,
    clij_cli_nome TEXT,
    clij_tipo TEXT,
    clij_data TEXT,
    clij_hora TEXT,
    clij_obs TEXT,
    clij_motv_id INTEGER,
    clij_lat REAL,
    clij_lng REAL,
    clij_usr_id INTEGER,
    clij_dta_cad TEXT
);

-- LIN_PROD: columns = properties of Models/LinProd.cs
CREATE TABLE LIN_PROD (
    lin_emp_id INTEGER,
    lin_id INTEGER,
    lin_descr TEXT,
    lin_descr_pai TEXT
);

-- PRODUTO: columns = properties of Models/Produto.cs
CREATE TABLE PRODUTO (
    prod_emp_id INTEGER,
    prod_id INTEGER,
    prod_fil_id INTEGER,
    prod_tipo TEXT,
    prod_id_org TEXT,
    prod_cod_fabr TEXT,
    prod_descr TEXT,
    prod_abrev TEXT,
    prod_descr_com TEXT,
    prod_und_vda TEXT,
    prod_fator_cx REAL,
    prod_ncm TEXT,
    prod_cest TEXT,
    prod_flg_ativo TEXT,
    prod_flg_est TEXT,
    prod_flg_fl TEXT,
    prod_flg_kit TEXT,
    prod_flg_ctrl TEXT,
    prod_flg_qualif TEXT,
    prod_flg_promo TEXT,
    prod_cod_barra TEXT,
    prod_cod_dun14 TEXT,
    prod_cod_anvisa TEXT,
    prod_preco REAL,
    prod_preco_min REAL,
    prod_preco_bloq REAL,
    prod_preco_tprc REAL,
    prod_flg_promocao TEXT,
    prod_qtde_min REAL,
    prod_pos_estq TEXT,
    prod_pos_visivel TEXT,
    prod_saldo REAL,
    prod_saldo_revenda REAL,
    prod_emb_padrao TEXT,
    prod_reg_ms TEXT,
    prod_lin_id INTEGER,
    prod_lin TEXT,
    prod_grp_id INTEGER,
    prod_grp TEXT,
    prod_grp_id_pai INTEGER,
    prod_sgrp_id INTEGER,
    prod_sgrp TEXT,
    prod_classe_id INTEGER,
    prod_depto_id INTEGER,
    prod_cat_id INTEGER,
    prod_fam_id INTEGER,
    prod_sfam_id INTEGER,
    prod_fab_id INTEGER,
    prod_cod_fab TEXT,
    prod_grpr_id INTEGER,
    prod_arq_img TEXT,
    prod_imagem TEXT,
    prod_usr_id INTEGER,
    prod_dta_cad TEXT,
    prod_end_wms TEXT,
    prod_forn_emp_id INTEGER,
    prod_forn_id INTEGER,
    prod_und_est TEXT,
    prod_und_conv REAL,
    prod_tipo_conv TEXT,
    prod_peso_liq REAL,
    prod_peso_brt REAL,
    prod_peso_brt_frete REAL,
    prod_peso_m3 REAL,
    prod_est_min REAL,
    prod_loce_emp_id INTEGER,
    prod_loce_id INTEGER,
    prod_compr REAL,
    prod_altura REAL,
    prod_largura REAL,
    prod_volume REAL,
    prod_cor TEXT,
    prod_cor_id TEXT,
    prod_emb TEXT,
    prod_fci TEXT,
    prod_flg_kit_rev TEXT,
    prod_ind_perda REAL,
    prod_rendimento REAL,
    prod_margem REAL,
    prod_markup REAL,
    prod_al_ipi REAL,
    prod_vlr_ipi REAL,
    prod_pc_comis REAL,
    prod_ind_corte TEXT,
    prod_custo REAL -- cost used by pedidomargem
);

-- TAB_PRECO: columns = properties of Models/TabPreco.cs
CREATE TABLE TAB_PRECO (
    tprc_emp_id INTEGER,
    tprc_id INTEGER,
    tprc_descr TEXT,
    tprc_flg_ativo TEXT,
    tprc_flg_promo TEXT,
    tprc_dta_val TEXT,
    tprc_vlr_min REAL,
    tprc_vlr_min_vis REAL,
    tprc_prc_min REAL,
    tprc_uf TEXT,
    tprc_vlr_km REAL,
    tprc_vlr_min_frete REAL,
    tprc_vlr_isento_frete REAL,
    tprc_pc_comis REAL,
    tprc_pc_desc REAL,
    tprc_cvto_emp_id INTEGER,
    tprc_cvto_id INTEGER,
    tprc_tfre_emp_id INTEGER,
    tprc_tfre_id INTEGER,
    tprc_usr_id INTEGER,
    tprc_dta_cad TEXT
);

-- TAB_PRECO_P: columns = properties of Models/TabPrecoP.cs
CREATE TABLE TAB_PRECO_P (
    tprc_tprc_emp_id INTEGER,
    tprc_tprc_id INTEGER,
    tprc_prod_emp_id INTEGER,
    tprc_prod_id INTEGER,
    tprc_prod_descr TEXT,
    tprc_prod_und_vda TEXT,
    tprc_prc_com REAL,
    tprc_prc_blq REAL,
    tprc_prc_vda REAL,
    tprc_pmc REAL,
    tprc_prc_min REAL,
    tprc_pc_desc REAL,
    tprc_flg_ativo TEXT,
    tprc_flg_ecom TEXT,
    tprc_flg_promocao TEXT,
    tprc_pc_comis REAL,
    tprc_pc_ind REAL,
    tprc_pc_comis_1 REAL,
    tprc_usr_id INTEGER,
    tprc_dta_cad TEXT
);

-- TAB_PRECO_FX: columns = properties of Models/TabPrecoFX.cs
CREATE TABLE TAB_PRECO_FX (
    tpfx_tprc_emp_id INTEGER,
    tpfx_tprc_id INTEGER,
    tpfx_prod_emp_id INTEGER,
    tpfx_prod_id INTEGER,
    tpfx_prod_descr TEXT,
    tpfx_prod_und_vda TEXT,
    tpfx_fx_ini REAL,
    tpfx_fx_fim REAL,
    tpfx_prc_vda REAL,
    tpfx_usr_id INTEGER,
    tpfx_dta_cad TEXT
);

-- TAB_DESC: columns = properties of Models/TabDesc.cs
CREATE TABLE TAB_DESC (
    tdes_emp_id INTEGER,
    tdes_id INTEGER,
    tdes_descr TEXT,
    tdes_dta_vig TEXT,
    tdes_dta_val TEXT,
    tdes_flg_ativo TEXT,
    tdes_usr_id INTEGER,
    tdes_dta_cad TEXT
);

-- TAB_DESC_FX: columns = properties of Models/TabDescFX.cs
CREATE TABLE TAB_DESC_FX (
    tdfx_tdes_emp_id INTEGER,
    tdfx_tdes_id INTEGER,
    tdfx_prod_emp_id INTEGER,
    tdfx_prod_id INTEGER,
    tdfx_prod_descr TEXT,
    tdfx_prod_und_vda TEXT,
    tdfx_fx_ini REAL,
    tdfx_fx_fim REAL,
    tdfx_pc_desc REAL,
    tdfx_vlr_desc REAL,
    tdfx_usr_id INTEGER,
    tdfx_dta_cad TEXT
);

-- TAB_FRETE: columns = properties of Models/TabFrete.cs
CREATE TABLE TAB_FRETE (
    tfre_emp_id INTEGER,
    tfre_id INTEGER,
    tfre_descr TEXT,
    tfre_flg_ativo TEXT,
    tfre_regra_calc INTEGER,
    tfre_pc_rateio REAL,
    tfre_tprc_emp_id INTEGER,
    tfre_tprc_id INTEGER,
    tfre_usr_id INTEGER,
    tfre_dta_cad TEXT
);

-- TAB_FRETE_LOC: columns = properties of Models/TabFreteLoc.cs
CREATE TABLE TAB_FRETE_LOC (
    tflo_tfre_emp_id INTEGER,
    tflo_tfre_id INTEGER,
    tflo_uf TEXT,
    tflo_cidade TEXT,
    tflo_tipo_frete INTEGER,
    tflo_vlr_kg REAL,
    tflo_vlr_kg_terc REAL,
    tflo_vlr_min REAL,
    tflo_peso_min REAL,
    tflo_pc_valor REAL,
    tflo_usr_id INTEGER,
    tflo_dta_cad TEXT
);

-- TAB_FRETE_EMB: columns = properties of Models/TabFreteEmb.cs
CREATE TABLE TAB_FRETE_EMB (
    tfem_id INTEGER,
    tfem_tfre_emp_id INTEGER,
    tfem_tfre_id INTEGER,
    tfem_lnk_id TEXT,
    tfem_emb TEXT,
    tfem_vlr_frete REAL,
    tfem_usr_id INTEGER,
    tfem_dta_cad TEXT
);

-- TAB_COMBO: columns = properties of Models/TabCombo.cs
CREATE TABLE TAB_COMBO (
    cbo_emp_id INTEGER,
    cbo_id INTEGER,
    cbo_descr TEXT,
    cbo_tprc_emp_id INTEGER,
    cbo_tprc_id INTEGER,
    cbo_fpg_emp_id INTEGER,
    cbo_fpg_id INTEGER,
    cbo_cvto_emp_id INTEGER,
    cbo_cvto_id INTEGER,
    cbo_dta_val TEXT,
    cbo_flg_ativo TEXT,
    cbo_usr_id INTEGER,
    cbo_dta_cad TEXT
);

-- TAB_COMBO_P: columns = properties of Models/TabComboP.cs
CREATE TABLE TAB_COMBO_P (
    cbop_cbo_emp_id INTEGER,
    cbop_cbo_id INTEGER,
    cbop_prod_emp_id INTEGER,
    cbop_prod_id INTEGER,
    cbop_nivel INTEGER,
    cbop_grp_emp_id INTEGER,
    cbop_grp_id INTEGER,
    cbop_opft_emp_id INTEGER,
    cbop_opft_id INTEGER,
    cbop_qtde REAL,
    cbop_usr_id INTEGER,
    cbop_dta_cad TEXT
);

-- TAB_COMBO_S: columns = properties of Models/TabComboS.cs
CREATE TABLE TAB_COMBO_S (
    cbos_cbo_emp_id INTEGER,
    cbos_cbo_id INTEGER,
    cbos_seg_emp_id INTEGER,
    cbos_seg_id INTEGER,
    cbos_usr_id INTEGER,
    cbos_dta_cad TEXT
);

-- TAB_PRAZO: columns = properties of Models/TabPrazo.cs
CREATE TABLE TAB_PRAZO (
    tprz_emp_id INTEGER,
    tprz_id INTEGER,
    tprz_descr TEXT,
    tprz_fpg_emp_id INTEGER,
    tprz_fpg_id INTEGER,
    tprz_pc_desc REAL,
    tprz_pc_acresc REAL,
    tprz_pc_desc_max REAL,
    tprz_flg_def TEXT,
    tprz_usr_id INTEGER,
    tprz_dta_cad TEXT
);

-- FROTA: columns = properties of Models/Frota.cs
CREATE TABLE FROTA (
    fro_emp_id INTEGER,
    fro_id INTEGER,
    fro_tipo INTEGER,
    fro_nome TEXT,
    fro_marca TEXT,
    fro_modelo TEXT,
    fro_placa TEXT,
    fro_peso_brt REAL,
    fro_usr_id INTEGER,
    fro_dta_cad TEXT
);

-- PESSOA: columns = properties of Models/Pessoa.cs
CREATE TABLE PESSOA (
    pes_emp_id INTEGER,
    pes_fil_id INTEGER,
    pes_id INTEGER,
    pes_id_org TEXT,
    pes_nome TEXT,
    pes_mae TEXT,
    pes_pai TEXT,
    pes_matr TEXT,
    pes_senha TEXT,
    pes_pc_comis REAL,
    pes_tipo_comis INTEGER,
    pes_vlr_ded_comis REAL,
    pes_tipo INTEGER,
    pes_flg_ativo TEXT,
    pes_fun_id INTEGER,
    pes_cpf TEXT,
    pes_dta_nasc TEXT,
    pes_sexo TEXT,
    pes_rg TEXT,
    pes_rg_orgao_exp TEXT,
    pes_ctps TEXT,
    pes_pis_pasep TEXT,
    pes_cnh TEXT,
    pes_cnh_dta_exp TEXT,
    pes_cnh_dta_val TEXT,
    pes_cnh_cat TEXT,
    pes_dta_adm TEXT,
    pes_dta_dem TEXT,
    pes_est_civil TEXT,
    pes_cep TEXT,
    pes_logradouro TEXT,
    pes_compl TEXT,
    pes_bairro TEXT,
    pes_cidade TEXT,
    pes_uf TEXT,
    pes_fone_com TEXT,
    pes_fone_cel TEXT,
    pes_email TEXT,
    pes_hora_mes REAL,
    pes_hora_sem REAL,
    pes_hora_dia REAL,
    pes_vlr_sal REAL,
    pes_pc_adto REAL,
    pes_tipo_pgto TEXT,
    pes_imagem TEXT,
    pes_usr_id INTEGER,
    pes_dta_cad TEXT
);

-- CREC: columns = properties of Models/Crec.cs
CREATE TABLE CREC (
    crec_emp_id INTEGER,
    crec_id INTEGER,
    crec_id_org TEXT,
    crec_fil_id INTEGER,
    crec_parc TEXT,
    crec_pref TEXT,
    crec_serie TEXT,
    crec_tipo TEXT,
    crec_forma TEXT,
    crec_pedf_emp_id INTEGER,
    crec_pedf_id INTEGER,
    crec_dta_emis TEXT,
    crec_dta_vcto TEXT,
    crec_dta_vctr TEXT,
    crec_dta_baixa TEXT,
    crec_vend_id INTEGER,
    crec_vend_nome TEXT,
    crec_cli_emp_id INTEGER,
    crec_cli_id INTEGER,
    crec_cli_nome TEXT,
    crec_valor REAL,
    crec_saldo REAL
);

-- MOV_VDA: columns = properties of Models/MovVda.cs
CREATE TABLE MOV_VDA (
    mvda_pedf_emp_id INTEGER,
    mvda_pedf_id INTEGER,
    mvda_prod_emp_id INTEGER,
    mvda_prod_id INTEGER,
    mvda_prod_descr TEXT,
    mvda_prod_und_vda TEXT,
    mvda_lin_id INTEGER,
    mvda_grp_id INTEGER,
    mvda_cli_emp_id INTEGER,
    mvda_cli_id INTEGER,
    mvda_cli_nome TEXT,
    mvda_cli_fantasia TEXT,
    mvda_cli_cidade TEXT,
    mvda_cli_uf TEXT,
    mvda_vend_id INTEGER,
    mvda_forma INTEGER,
    mvda_forma_descr TEXT,
    mvda_cvto_id INTEGER,
    mvda_cvto_descr TEXT,
    mvda_nf INTEGER,
    mvda_serie_nf TEXT,
    mvda_chave_nfe TEXT,
    mvda_dta_emis TEXT,
    mvda_origem TEXT,
    mvda_qtde REAL,
    mvda_vlr_unit REAL,
    mvda_vlr_item REAL,
    mvda_preco_medio REAL,
    mvda_vlr_dev REAL,
    mvda_vlr_imp REAL,
    mvda_vlr_liq REAL,
    mvda_vlr_desc REAL,
    mvda_pc_desc REAL,
    mvda_vlr_mc REAL,
    mvda_tprc_id INTEGER,
    mvda_vlr_tprc REAL,
    mvda_situacao TEXT,
    mvda_tipo TEXT
);

-- META_VDA: columns = properties of Models/MetaVda.cs
CREATE TABLE META_VDA (
    vendedor_cod INTEGER,
    vendedor TEXT,
    rota TEXT,
    cliente_cod INTEGER,
    cliente TEXT,
    linha TEXT,
    produto_cod INTEGER,
    produto_nome TEXT,
    venda REAL,
    devolucao REAL,
    venda_liq REAL,
    carteira REAL,
    lacuna REAL,
    venda_tot REAL,
    meta REAL,
    pc_meta REAL,
    flag_sel TEXT
);

-- MAO_OBRA: columns = properties of Models/MaoObra.cs
CREATE TABLE MAO_OBRA (
    maob_id INTEGER,
    maob_descr TEXT,
    maob_vlr_hora REAL,
    maob_vlr_custo REAL,
    maob_cli_id INTEGER
);

-- GRP_BEM: columns = properties of Models/GrpBem.cs
CREATE TABLE GRP_BEM (
    grpb_id INTEGER,
    grpb_descr TEXT
);

-- BEM: columns = properties of Models/Bem.cs
CREATE TABLE BEM (
    bem_grpb_id INTEGER,
    bem_id INTEGER,
    bem_seq INTEGER,
    bem_situacao TEXT,
    bem_descr TEXT,
    bem_abrev TEXT,
    bem_chapa TEXT,
    bem_placa TEXT,
    bem_renavam TEXT,
    bem_chassi TEXT,
    bem_dta_aquis TEXT,
    bem_dta_baixa TEXT,
    bem_dta_bloq TEXT,
    bem_qtde REAL,
    bem_valor REAL,
    bem_forn_id INTEGER,
    bem_nr_nf TEXT,
    bem_serie_nf TEXT,
    bem_marca TEXT,
    bem_modelo TEXT,
    bem_local TEXT,
    bem_ano TEXT,
    bem_cor TEXT,
    bem_especificacao TEXT,
    bem_obs TEXT,
    bem_apo_id INTEGER,
    bem_flg_ativo TEXT,
    bem_flg_comodato TEXT,
    bem_usr_id INTEGER,
    bem_dta_cad TEXT
);

-- EQUIPAMENTO: columns = properties of Models/Equipamento.cs
CREATE TABLE EQUIPAMENTO (
    eqpt_id INTEGER,
    eqpt_descr TEXT,
    eqpt_flg_ativo TEXT,
    eqpt_tipo INTEGER,
    eqpt_marca TEXT,
    eqpt_modelo TEXT,
    eqpt_ano TEXT,
    eqpt_cor TEXT,
    eqpt_placa TEXT,
    eqpt_chassi TEXT,
    eqpt_nr_pat TEXT,
    eqpt_cli_id INTEGER,
    eqpt_usr_id INTEGER,
    eqpt_dta_cad TEXT
);

-- GRP_PESQ: columns = properties of Models/GrpPesq.cs
CREATE TABLE GRP_PESQ (
    grp_id INTEGER,
    grp_descr TEXT,
    grp_tipo INTEGER,
    grp_ordem TEXT,
    grp_flg_perg TEXT,
    grp_flg_foto TEXT,
    grp_flg_prod TEXT,
    grp_flg_mat TEXT,
    grp_flg_area TEXT,
    grp_usr_id INTEGER,
    grp_dta_cad TEXT
);

-- PESQ: columns = properties of Models/Pesq.cs
CREATE TABLE PESQ (
    pesq_emp_id INTEGER,
    pesq_id INTEGER,
    pesq_grp_id INTEGER,
    pesq_descr TEXT,
    pesq_acao INTEGER,
    pesq_alvo INTEGER,
    pesq_peso REAL,
    pesq_obs TEXT,
    pesq_dta_val TEXT,
    pesq_flg_ativo TEXT,
    pesq_usr_id INTEGER,
    pesq_dta_cad TEXT
);

-- PESQ_C: columns = properties of Models/PesqC.cs
CREATE TABLE PESQ_C (
    pesc_id INTEGER,
    pesc_pesq_emp_id INTEGER,
    pesc_pesq_id INTEGER,
    pesc_pesc_id INTEGER,
    pesc_descr TEXT,
    pesc_tipo TEXT,
    pesc_tipo_col INTEGER,
    pesc_flg_foto TEXT,
    pesc_flg_ativo TEXT,
    pesc_lista TEXT,
    pesc_ordem TEXT,
    pesc_usr_id INTEGER,
    pesc_dta_cad TEXT
);

-- PESQ_P: columns = properties of Models/PesqP.cs
CREATE TABLE PESQ_P (
    pesp_pesq_emp_id INTEGER,
    pesp_pesq_id INTEGER,
    pesp_prod_emp_id INTEGER,
    pesp_prod_id INTEGER,
    pesp_prod_descr TEXT,
    pesp_usr_id INTEGER,
    pesp_dta_cad TEXT
);

-- ORDEM_SERV: columns = properties of Models/OrdemServ.cs
CREATE TABLE ORDEM_SERV (
    _token_org TEXT,
    _token_ret TEXT,
    os_id INTEGER,
    os_os_id INTEGER,
    os_emp_id INTEGER,
    os_tipo INTEGER,
    os_tipo_descr TEXT,
    os_status INTEGER,
    os_status_descr TEXT,
    os_cli_emp_id INTEGER,
    os_cli_id INTEGER,
    os_cli_nome TEXT,
    os_cli_cnpj TEXT,
    os_cto_id INTEGER,
    os_vend_id INTEGER,
    os_vend_descr TEXT,
    os_opft_emp_id INTEGER,
    os_opft_id INTEGER,
    os_opft_descr TEXT,
    os_cvto_emp_id INTEGER,
    os_cvto_id INTEGER,
    os_cvto_descr TEXT,
    os_forma INTEGER,
    os_fpg_descr TEXT,
    os_dta_emis TEXT,
    os_hora_emis REAL,
    os_dta_prev TEXT,
    os_hora_prev REAL,
    os_dta_aprov TEXT,
    os_hora_aprov REAL,
    os_dta_ent TEXT,
    os_hora_entr REAL,
    os_dta_enc TEXT,
    os_obs TEXT,
    os_obs_nf TEXT,
    os_obs_defeito TEXT,
    os_obs_diag TEXT,
    os_obs_causa TEXT,
    os_obs_solucao TEXT,
    os_vlr_tot REAL,
    os_nr_ctrl TEXT,
    os_lat REAL,
    os_lng REAL,
    os_flg_send TEXT,
    os_flg_end TEXT,
    os_usr_id INTEGER,
    os_usr_id_enc INTEGER,
    os_dta_cad TEXT,
    os_situacao TEXT
);

-- ORDEM_SERV_B: columns = properties of Models/OrdemServB.cs
CREATE TABLE ORDEM_SERV_B (
    osb_os_id INTEGER,
    osb_bem_id INTEGER,
    bem_descr TEXT,
    bem_chapa TEXT,
    bem_placa TEXT,
    bem_chassi TEXT,
    osb_usr_id INTEGER,
    osb_dta_cad TEXT
);

-- ORDEM_SERV_D: columns = properties of Models/OrdemServD.cs
CREATE TABLE ORDEM_SERV_D (
    osd_os_id INTEGER,
    osd_tb_tipo TEXT,
    osd_tb_id INTEGER,
    osd_tb_descr TEXT,
    osd_usr_id INTEGER,
    osd_dta_cad TEXT
);

-- ORDEM_SERV_E: columns = properties of Models/OrdemServE.cs
CREATE TABLE ORDEM_SERV_E (
    ose_os_id INTEGER,
    ose_eqpt_id INTEGER,
    eqpt_descr TEXT,
    eqpt_nr_pat TEXT,
    eqpt_placa TEXT,
    eqpt_chassi TEXT,
    ose_usr_id INTEGER,
    ose_dta_cad TEXT
);

-- ORDEM_SERV_M: columns = properties of Models/OrdemServM.cs
CREATE TABLE ORDEM_SERV_M (
    osm_os_id INTEGER,
    osm_maob_id INTEGER,
    maob_descr TEXT,
    osm_qtde REAL,
    osm_vlr_unit REAL,
    osm_vlr_desc REAL,
    osm_vlr_item REAL,
    osm_usr_id INTEGER,
    osm_dta_cad TEXT
);

-- ORDEM_SERV_P: columns = properties of Models/OrdemServP.cs
CREATE TABLE ORDEM_SERV_P (
    osp_os_id INTEGER,
    osp_tprc_id INTEGER,
    osp_prod_emp_id INTEGER,
    osp_prod_id INTEGER,
    prod_descr TEXT,
    prod_und_vda TEXT,
    osp_ind_tot TEXT,
    osp_qtde REAL,
    osp_vlr_unit REAL,
    osp_vlr_desc REAL,
    osp_vlr_item REAL,
    osp_usr_id INTEGER,
    osp_dta_cad TEXT
);

-- ORDEM_SERV_T: columns = properties of Models/OrdemServT.cs
CREATE TABLE ORDEM_SERV_T (
    ost_id INTEGER,
    ost_descr TEXT,
    ost_flg_ativo TEXT,
    ost_usr_id INTEGER,
    ost_dta_cad TEXT
);

-- ORC_VDA: columns = properties of Models/OrcVda.cs
CREATE TABLE ORC_VDA (
    orc_emp_id INTEGER,
    orc_id INTEGER,
    orc_fil_id INTEGER,
    orc_tipo_cli INTEGER,
    orc_cli_emp_id INTEGER,
    orc_cli_id INTEGER,
    orc_cli_ref_id INTEGER,
    orc_vend_id INTEGER,
    orc_vend_descr TEXT,
    orc_tra_emp_id INTEGER,
    orc_tra_id INTEGER,
    orc_tra_descr TEXT,
    orc_opft_emp_id INTEGER,
    orc_opft_id INTEGER,
    orc_opft_descr TEXT,
    orc_opft_tipo_fat INTEGER,
    orc_tprc_emp_id INTEGER,
    orc_tprc_id INTEGER,
    orc_tprc_descr TEXT,
    orc_cvto_emp_id INTEGER,
    orc_cvto_id INTEGER,
    orc_cvto_descr TEXT,
    orc_dta_col TEXT,
    orc_dta_emis TEXT,
    orc_dta_ent TEXT,
    orc_dta_entr TEXT,
    orc_forma INTEGER,
    orc_fpg_descr TEXT,
    orc_obs TEXT,
    orc_obs_nf TEXT,
    orc_obs_entr TEXT,
    orc_usr_id INTEGER,
    orc_dta_cad TEXT,
    orc_oc_id TEXT,
    orc_situacao TEXT,
    orc_lib_est TEXT,
    orc_lib_desc TEXT,
    orc_id_corte INTEGER,
    orc_flg_prazo TEXT,
    orc_flg_frete TEXT,
    orc_tipo_frete INTEGER,
    orc_tfre_id INTEGER,
    orc_tfre_descr TEXT,
    orc_flg_retira TEXT,
    orc_flg_fis TEXT,
    orc_modal_frete INTEGER,
    orc_vlr_frete REAL,
    orc_vlr_tot REAL,
    orc_peso_tot REAL,
    orc_vol_tot REAL,
    orc_usr_id_est INTEGER,
    orc_usr_id_desc INTEGER,
    orc_usr_id_fin INTEGER,
    orc_cli_cnpj TEXT,
    orc_cli_nome TEXT,
    orc_cli_fant TEXT,
    orc_cidade TEXT,
    orc_uf TEXT,
    orc_dta_exp TEXT,
    orc_pc_desc REAL,
    orc_pc_desc_fin REAL,
    orc_vlr_desc REAL,
    orc_dta_fin TEXT,
    orc_lib_fin TEXT,
    orc_dta_lib_est TEXT,
    orc_dta_lib_fin TEXT,
    orc_dta_lib_desc TEXT,
    orc_motv_id_fin INTEGER,
    orc_obs_fin TEXT,
    orc_obs_ent TEXT,
    orc_cli_lim_cred REAL,
    orc_cli_obs TEXT,
    orc_flg_email_desc TEXT,
    orc_origem TEXT,
    orc_imei TEXT,
    orc_fator_cx INTEGER,
    orc_nr_ctrl TEXT,
    orc_nr_ctrl_vda TEXT,
    orc_nr_lote INTEGER,
    orc_flg_ind TEXT,
    orc_flg_int TEXT,
    orc_id_int TEXT,
    orc_id_pai INTEGER,
    orc_anexo TEXT,
    orc_id_vda INTEGER,
    orc_motv_id_canc INTEGER,
    orc_usr_id_canc INTEGER,
    orc_flg_esp TEXT,
    orc_margem_cor TEXT,
    orc_app_ver TEXT,
    orc_custom_fields TEXT
);

-- ORC_VDA_P: columns = properties of Models/OrcVdaP.cs
CREATE TABLE ORC_VDA_P (
    orcp_orc_emp_id INTEGER,
    orcp_orc_id INTEGER,
    orcp_tprc_emp_id INTEGER,
    orcp_tprc_id INTEGER,
    orcp_prod_emp_id INTEGER,
    orcp_prod_id INTEGER,
    orcp_prod_descr TEXT,
    orcp_prod_peso REAL,
    orcp_qtde REAL,
    orcp_qtde_d REAL,
    orcp_und_vda TEXT,
    orcp_qtde_a REAL,
    orcp_vlr_min REAL,
    orcp_vlr_unit REAL,
    orcp_vlr_item REAL,
    orcp_usr_id INTEGER,
    orcp_dta_cad TEXT,
    orcp_pc_desc REAL,
    orcp_pc_desc_i REAL,
    orcp_pc_desc_h REAL,
    orcp_vlr_unit_a REAL,
    orcp_vlr_unit_d REAL,
    orcp_vlr_unit_h REAL,
    orcp_vlr_desc REAL,
    orcp_vlr_tprc REAL,
    orcp_vlr_tprc_h REAL,
    orcp_aliq_icms REAL,
    orcp_vlr_icms REAL,
    orcp_aliq_icmr REAL,
    orcp_vlr_icmr REAL,
    orcp_aliq_subs REAL,
    orcp_vlr_subs REAL,
    orcp_base_ipi REAL,
    orcp_aliq_ipi REAL,
    orcp_vlr_ipi REAL,
    orcp_aliq_pis REAL,
    orcp_vlr_pis REAL,
    orcp_aliq_cofins REAL,
    orcp_vlr_cofins REAL,
    orcp_vlr_frete REAL,
    orcp_vlr_frete_kg REAL,
    orcp_vlr_seguro REAL,
    orcp_vlr_suframa REAL,
    orcp_seq INTEGER,
    orcp_peso REAL,
    orcp_uvda TEXT,
    orcp_dta_entr TEXT,
    orcp_obs TEXT
);

-- ORC_VDA_S: columns = properties of Models/OrcVdaS.cs
CREATE TABLE ORC_VDA_S (
    orcs_orc_emp_id INTEGER,
    orcs_orc_id INTEGER,
    orcs_orc_situacao TEXT,
    orcs_dta_sit TEXT,
    orcs_situacao TEXT,
    orcs_pedf_id INTEGER,
    orcs_nf TEXT,
    orcs_obs TEXT,
    orcs_usr_id INTEGER,
    orcs_dta_cad TEXT
);

-- PED_COL_C: columns = properties of Models/PedColC.cs
CREATE TABLE PED_COL_C (
    pedc_id INTEGER,
    pedc_emp_id INTEGER,
    pedc_id_org TEXT,
    pedc_dta_emis TEXT,
    pedc_descr TEXT,
    pedc_cli_emp_id INTEGER,
    pedc_cli_id INTEGER,
    pedc_cli_ref_id INTEGER,
    pedc_opft_emp_id INTEGER,
    pedc_opft_id INTEGER,
    pedc_tprc_emp_id INTEGER,
    pedc_tprc_id INTEGER,
    pedc_prod_emp_id INTEGER,
    pedc_prod_id INTEGER,
    pedc_prod_id_org TEXT,
    pedc_prod_descr TEXT,
    pedc_qtde REAL,
    pedc_vlr_unit REAL,
    pedc_vlr_item REAL,
    pedc_pc_desc REAL,
    pedc_usr_id INTEGER,
    pedc_dta_cad TEXT,
    pedc_ind_corte TEXT -- set by POST pedidocorte
);

-- PEDIDO_CORTE: columns = properties of Models/PedidoCorte.cs
CREATE TABLE PEDIDO_CORTE (
    pedi_pedf_emp_id INTEGER,
    pedi_pedf_id_org TEXT,
    pedi_prod_id_org TEXT,
    pedi_ind_corte TEXT,
    pcor_id INTEGER PRIMARY KEY AUTOINCREMENT,
    pcor_usr_id INTEGER,
    pcor_dta_cad TEXT
);

-- DOC_ARQ: columns = properties of Models/DocArq.cs
CREATE TABLE DOC_ARQ (
    doc_id INTEGER,
    doc_emp_id INTEGER,
    doc_descr TEXT,
    doc_arq TEXT,
    doc_lnk_tipo TEXT,
    doc_lnk_id TEXT,
    doc_tipo TEXT,
    doc_usr_id TEXT,
    doc_dta_cad TEXT
);

-- VISITA: columns = properties of Models/Visita.cs
CREATE TABLE VISITA (
    vis_id INTEGER,
    vis_vis_id INTEGER,
    vis_cli_emp_id INTEGER,
    vis_cli_id TEXT,
    vis_cli_cnpj TEXT,
    vis_cli_email TEXT,
    vis_cli_telefone TEXT,
    vis_cli_endereco TEXT,
    vis_cli_contato TEXT,
    vis_cli_setor TEXT,
    vis_cli_distr TEXT,
    vis_tipo INTEGER,
    vis_status TEXT,
    vis_status_descr TEXT,
    vis_motv_id TEXT,
    vis_motv_descr TEXT,
    vis_data TEXT,
    vis_obs TEXT,
    vis_obs_gestor TEXT,
    vis_lat REAL,
    vis_lng REAL,
    vis_usr_id_fin INTEGER,
    vis_dta_fin TEXT,
    vis_usr_id_acao INTEGER,
    vis_dta_acao TEXT,
    vis_usr_id INTEGER,
    vis_dta_cad TEXT,
    vis_nr_ctrl TEXT,
    vis_flg_send TEXT,
    vis_flg_end TEXT
);

-- VISITA_T: columns = properties of Models/VisitaTipo.cs
CREATE TABLE VISITA_T (
    vist_id INTEGER,
    vist_descr TEXT,
    vist_usr_id INTEGER,
    vist_usr_nome TEXT,
    vist_dta_cad TEXT
);

-- VISITA_N: columns = properties of Models/VisitaNota.cs
CREATE TABLE VISITA_N (
    visn_id INTEGER,
    visn_vis_id INTEGER,
    visn_data TEXT,
    visn_nota TEXT,
    visn_usr_id INTEGER,
    visn_usr_nome TEXT,
    visn_dta_cad TEXT
);

-- VISITA_P: columns = properties of Models/VisitaProd.cs
CREATE TABLE VISITA_P (
    visp_id INTEGER,
    visp_vis_id INTEGER,
    visp_prod_emp_id INTEGER,
    visp_prod_id INTEGER,
    visp_prod_descr TEXT,
    visp_prod_und_vda TEXT,
    visp_prod_id_forn TEXT,
    visp_qtde REAL,
    visp_usr_id INTEGER,
    visp_usr_nome TEXT,
    visp_dta_cad TEXT
);

-- VISITA_M: columns = properties of Models/VisitaMotv.cs
CREATE TABLE VISITA_M (
    vism_id INTEGER,
    vism_descr TEXT,
    vism_flg_ok TEXT,
    vism_usr_id INTEGER,
    vism_usr_nome TEXT,
    vism_dta_cad TEXT
);

-- MENSAGEM: columns = properties of Models/Mensagem.cs
CREATE TABLE MENSAGEM (
    msg_tipo INTEGER,
    msg_id INTEGER,
    msg_data TEXT,
    msg_usr_login TEXT,
    msg_title TEXT,
    msg_texto TEXT,
    msg_lida TEXT,
    msg_usr_id_d INTEGER,
    msg_usr_id INTEGER,
    msg_dta_cad TEXT
);

-- USER_LINK: columns = properties of Models/UserLink.cs
CREATE TABLE USER_LINK (
    lnk_id INTEGER,
    lnk_descr TEXT,
    lnk_url TEXT,
    lnk_emp_id INTEGER
);
