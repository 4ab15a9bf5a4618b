-- Stand-in for the tenant's sync server (ZenroRix): the seed, written from the app's calls and models.
-- One tenant "DEMO", two companies, users, a customer login, menus, parameters and a small set of
-- commercial data for the jobs (customers, products, prices, payment terms, receivables, sales
-- history, orders, visits, service orders, consignment ERP tables, messages, links).
-- Passwords are stored as SHA-256 hex; every seed password is 1234
-- (03ac674216f3e15c761ee1a5e255f067953623c8b388b4459e13f978d7c846f4).
-- Dates are relative to the day the database is created (date('now')), so the app's date windows
-- (orders of the last 30 days, visits of the last month ...) find them.
-- "{{SERVER_URL}}" in a PAR_SYS value is replaced, in the GET api/parametro answer, by this server's
-- own address (http://host:port), so the ERP token call (API/TOTVS_IP) comes back here.

-- ---------------------------------------------------------------------------------------------------
-- Companies, branches, shifts, users
-- ---------------------------------------------------------------------------------------------------
INSERT INTO EMPRESA VALUES
 (1,'DEMO DISTRIBUIDORA LTDA','DEMO DISTRIBUIDORA','11.444.777/0001-61','DEMO','', '127.0.0.1',2525,'N','N','vendas@demo.example','',30),
 (2,'DEMO SERVICOS TECNICOS LTDA','DEMO SERVICOS','22.222.222/0001-01','DEMO','', '127.0.0.1',2525,'N','N','servicos@demo.example','',30);

INSERT INTO FILIAL (fil_emp_id,fil_id,fil_id_org,fil_nome,fil_loce_emp_id,fil_loce_id,fil_usr_id,fil_dta_cad) VALUES
 (1,1,'01','MATRIZ CAMPINAS',1,1,1,'2024-01-02T08:00:00'),
 (1,2,'02','FILIAL SAO PAULO',1,2,1,'2024-01-02T08:00:00'),
 (2,1,'01','MATRIZ SERVICOS',2,1,1,'2024-01-02T08:00:00');

-- tur_hora_* are hours as numbers (14.30 = 14:30), as ConsEmpresa.VerificarJornada reads them.
INSERT INTO TURNO (tur_id,tur_descr,tur_hora_ini,tur_hora_fim,tur_int_ini,tur_int_fim,tur_usr_id,tur_dta_cad) VALUES
 (1,'INTEGRAL 00:00-23:59',0.0,23.59,0.0,0.0,1,'02/01/2024 08:00:00'),
 (2,'PLANTAO 00:01-00:02',0.01,0.02,0.0,0.0,1,'02/01/2024 08:00:00');

INSERT INTO GRUPO_USR VALUES (1,'ADMINISTRADORES','2024-01-02T08:00:00'),(2,'VENDAS','2024-01-02T08:00:00');

INSERT INTO USUARIO (ID_USUARIO,TENANT_ID,GRPU_ID,ROLE_ID,NOME,LOGIN,EMAIL,SENHA,TOKEN_LOGIN,TOKEN_PUSH,TELEFONE,CARGO,EQUIPE,
  IS_ADMINISTRADOR,NIVEL_EC,ID_EC,USR_PES_ID,NIVEL_EST,NIVEL_LOG,NIVEL_SERV,EMP_DEFAULT,FIL_DEFAULT,TURNO,
  USR_FLG_2FA,USR_FLG_JORN,USR_FLG_FIN,USR_FLG_ESTQ,USR_FLG_DESC,ATIVO,CAMINHO_FOTO) VALUES
 (1,'DEMO',1,'1','ADMINISTRADOR DEMO','admin','admin@demo.example','03ac674216f3e15c761ee1a5e255f067953623c8b388b4459e13f978d7c846f4','','','(19) 3000-0001','ADMINISTRADOR','MATRIZ',
  '1','4',NULL,NULL,'1','1','3','1','1',1,'N','N','S','S','S',1,''),
 (2,'DEMO',2,'2','VENDEDOR DEMO','vendedor','vendedor@demo.example','03ac674216f3e15c761ee1a5e255f067953623c8b388b4459e13f978d7c846f4','','','(19) 99999-0002','VENDEDOR','EQUIPE CAMPINAS',
  '0','1',10,1,'1','1','2','1','1',1,'N','S','S','S','S',1,''),
 (3,'DEMO',2,'2','VENDEDOR PLANTAO','plantao','plantao@demo.example','03ac674216f3e15c761ee1a5e255f067953623c8b388b4459e13f978d7c846f4','','','(19) 99999-0003','VENDEDOR','EQUIPE CAMPINAS',
  '0','1',11,2,'1','1','1','1','1',2,'N','S','N','N','N',1,''),
 (4,'DEMO',2,'2','VENDEDOR INATIVO','inativo','inativo@demo.example','03ac674216f3e15c761ee1a5e255f067953623c8b388b4459e13f978d7c846f4','','','','VENDEDOR','',
  '0','1',11,NULL,'1','1','1','1','1',1,'N','S','N','N','N',0,'');

INSERT INTO USUARIO_DIREITO (ID_USUARIO,TIPO,NIVEL,ID_DIREITO) VALUES (2,1,1,1),(2,1,1,2),(3,1,1,1),(4,1,1,1);

INSERT INTO USUARIO_CLIENTE (ID_USUARIO_CLI,TENANT_ID,CNPJ_CPF,SENHA,NOME,EMAIL,CLI_EMP_ID,CLI_ID,ATIVO) VALUES
 (5001,'DEMO','11222333000181','03ac674216f3e15c761ee1a5e255f067953623c8b388b4459e13f978d7c846f4','MERCADO BOA VISTA LTDA','compras@boavista.example',1,1,1);

INSERT INTO USUARIO_EC (usec_usr_id,usec_emp_id,usec_ec,usec_ec_tipo,usec_ativo) VALUES
 (2,1,'10',1,'S'),(2,2,'10',1,'S'),(3,1,'11',1,'S');

INSERT INTO ESTR_COM (ec_emp_id,ec_tipo,ec_id,ec_descr,ec_ativo,ec_pc_comis,ec_pc_meta,ec_email,ec_usr_id,ec_dta_cad,ec_sup_id,ec_ger_id,ec_dir_id) VALUES
 (1,1,10,'VENDEDOR DEMO','S',3.0,100.0,'vendedor@demo.example',1,'02/01/2024',20,30,40),
 (1,1,11,'VENDEDOR PLANTAO','S',3.0,100.0,'plantao@demo.example',1,'02/01/2024',20,30,40),
 (1,2,20,'SUPERVISOR CAMPINAS','S',1.0,0.0,'supervisor@demo.example',1,'02/01/2024',0,30,40),
 (2,1,10,'VENDEDOR DEMO','S',2.0,100.0,'vendedor@demo.example',1,'02/01/2024',0,0,0);

INSERT INTO PESSOA (pes_emp_id,pes_fil_id,pes_id,pes_id_org,pes_nome,pes_tipo,pes_flg_ativo,pes_cpf,pes_dta_adm,pes_dta_dem,pes_cidade,pes_uf,pes_email,pes_usr_id,pes_dta_cad) VALUES
 (1,1,1,'000001','VENDEDOR DEMO',1,'S','111.444.777-35','02/01/2024','','CAMPINAS','SP','vendedor@demo.example',1,'02/01/2024'),
 (1,1,2,'000002','VENDEDOR PLANTAO',1,'S','987.654.321-00','02/01/2024','','CAMPINAS','SP','plantao@demo.example',1,'02/01/2024');

INSERT INTO USER_OBJ (obj_id,obj_descr,obj_caption,obj_comment,obj_model,obj_view,obj_ctrl,obj_grpo_id,obj_usr_id,obj_dta_cad) VALUES
 (1,'CLIENTE','Clientes','Cadastro de clientes','Cliente','ConsCliente','',1,1,'02/01/2024');

-- ---------------------------------------------------------------------------------------------------
-- Menus: MENU_APP (mn_url = the page class the Menu opens), AppMenu button rights, per-user rights
-- ---------------------------------------------------------------------------------------------------
INSERT INTO MENU_APP (mn_id,mn_url,mn_descr,mn_coment,mn_ico,mn_ordem,mn_tipo) VALUES
 (1,'ConsCliente','Clientes','Consulta e atendimento de clientes','customer.png','01','USER'),
 (2,'ConsClienteVis','Prospecção','Clientes visitados e prospects','prospect.png','02','USER'),
 (3,'ConsPedido','Pedidos','Pedidos de venda','order.png','03','USER'),
 (4,'ConsOrdemServ','Ordens de Serviço','Ordens de serviço','service.png','04','USER'),
 (5,'ConsVisita','Visitas','Registro de visitas','visit.png','05','USER'),
 (6,'ConsProduto','Produtos','Consulta de produtos e estoque','product.png','06','USER'),
 (7,'CatalogoProduto','Catálogo','Catálogo de produtos','catalog.png','07','USER'),
 (8,'ColetaConsignado','Coleta Consignado','Coleta de produtos consignados','barcode.png','08','USER'),
 (9,'ConsMensagem','Mensagens','Mensagens recebidas','message.png','09','USER'),
 (10,'ConsUserLink','Links','Links úteis','link.png','10','USER'),
 (11,'Integracao','Sincronização','Receber dados do servidor','download.png','11','USER'),
 (12,'Preferencia','Preferências','Preferências do usuário','config.png','12','USER'),
 (21,'CatalogoProduto','Catálogo','Catálogo de produtos','catalog.png','01','CUSTOMER'),
 (22,'ConsPedido','Meus Pedidos','Pedidos do cliente','order.png','02','CUSTOMER'),
 (23,'ConsMensagem','Mensagens','Mensagens recebidas','message.png','03','CUSTOMER'),
 (24,'ConsUserLink','Links','Links úteis','link.png','04','CUSTOMER'),
 (25,'Integracao','Sincronização','Receber dados do servidor','download.png','05','CUSTOMER'),
 (26,'Preferencia','Preferências','Preferências do usuário','config.png','06','CUSTOMER');

INSERT INTO USUARIO_MENU_APP (USRM_USR_ID,USRM_MN_ID,USRM_CRUD) VALUES
 (2,1,'CRUD'),(2,2,'CRUD'),(2,3,'CRUD'),(2,4,'CRUD'),(2,5,'CRUD'),(2,6,'R'),(2,7,'R'),(2,8,'CRU'),(2,9,'RU'),(2,10,'R'),(2,11,'R'),(2,12,'RU');

-- Button rights read by Funcoes.DisableButtons (appm_form = page, appm_obj = button AutomationId).
INSERT INTO APP_MENU (appm_id,appm_tipo,appm_descr,appm_coment,appm_form,appm_obj,appm_order,appm_ativo,appm_visivel) VALUES
 (1,1,'Novo Pedido','','AcaoCliente','btPEDF','01','S','S'),
 (2,1,'Pedido de Corte','','AcaoCliente','btPEDF_Corte','02','S','S'),
 (3,1,'Pedido Especial','','AcaoCliente','btPEDF_Esp','03','S','S'),
 (4,1,'Visita Negativa','','AcaoCliente','btNCOM','04','S','S'),
 (5,1,'Histórico de Vendas','','AcaoCliente','btHIST','05','S','S'),
 (6,1,'Financeiro','','AcaoCliente','btFIN','06','S','S'),
 (7,1,'Ordem de Serviço','','AcaoCliente','btOS','07','S','S'),
 (8,1,'Atualizar Cliente','','AcaoCliente','btCONT','08','S','S'),
 (9,1,'Posição GPS','','AcaoCliente','btGPS','09','S','S'),
 (10,1,'Anexos','','AcaoCliente','btFILE','10','S','S'),
 (11,1,'Documentos','','AcaoCliente','btSIGN','11','S','S'),
 (12,1,'Pesquisa','bloqueado para o perfil','AcaoCliente','btPESQ','12','N','S'),
 (13,1,'Visitar','oculto','AcaoClienteVis','btCHECK','01','S','N'),
 (14,1,'Editar','','AcaoClienteVis','btEDIT','02','S','S'),
 (15,1,'Pedido','bloqueado para o perfil','AcaoClienteVis','btPEDC','03','N','S'),
 (16,1,'Assinar','','AcaoClienteVis','btSIGN','04','S','S'),
 (17,1,'Anexos','','AcaoClienteVis','btFILE','05','S','S');

-- ---------------------------------------------------------------------------------------------------
-- Parameters (PAR_SYS = the app's Parametro), per company
-- ---------------------------------------------------------------------------------------------------
INSERT INTO PAR_SYS (sys_emp_id,sys_tabela,sys_campo,sys_descr,sys_valor) VALUES
 (1,'PMOB','REGRA_JORNADA','Regra de jornada: 1 por usuario, 2 por REP, 3 por rede/cliente','1'),
 (1,'PMOB','REGRA_SUG_PEDF','1 = novo pedido sem exigir meta','1'),
 (1,'PMOB','REGRA_MARGEM','S = pedido especial com margem','S'),
 (1,'PMOB','REGRA_PEDF_INAT','Pedido para cliente inativo','N'),
 (1,'PMOB','REGRA_SITUACAO','Situacao do pedido enviado','P'),
 (1,'PMOB','REGRA_TPRC','3 = tabela do cliente, 4 = todas','3'),
 (1,'PMOB','TPRC_ID','Tabela padrao','1'),
 (1,'PMOB','REGRA_FORMA','3 = forma do cliente','3'),
 (1,'PMOB','FORMA','Forma padrao','1'),
 (1,'PMOB','REGRA_CVTO','Condicao de vencimento','1'),
 (1,'PMOB','CVTO_ID','Condicao padrao','1'),
 (1,'PMOB','REGRA_PRECO','1 = preco e desconto editaveis','1'),
 (1,'PMOB','REGRA_DESC','S = desconto editavel','S'),
 (1,'PMOB','TABELA_DESC','Tabela de desconto por volume','1'),
 (1,'PMOB','REGRA_PRAZO','2 = prazo por tabela de prazo','1'),
 (1,'PMOB','REGRA_FRAC','S = quantidade em caixas fechadas','N'),
 (1,'PMOB','REGRA_ABREV','S = descricao abreviada','N'),
 (1,'PMOB','REGRA_VIEW_FRETE','S = mostra frete/rastreio','S'),
 (1,'PMOB','REGRA_BON','2 = bonificacao exige venda enviada','1'),
 (1,'PMOB','REGRA_PGTO','Regra de pagamento','1'),
 (1,'PMOB','REGRA_IMPOSTO','S = calcula impostos no servidor','S'),
 (1,'PMOB','REGRA_ESTOQUE','3 = consulta estoque (ERP) ao confirmar','3'),
 (1,'PMOB','REGRA_AUTH_ESTOQUE','1 nenhuma, 2 basic, 3 bearer (token ERP)','3'),
 (1,'PMOB','URL_ESTOQUE','Servico de estoque','{{SERVER_URL}}/api/produtoestoque'),
 (1,'PMOB','REGRA_ESTQ','1 = oculta saldo','2'),
 (1,'PMOB','MSG_FISCAL','Mensagem fiscal do pedido','DOCUMENTO SEM VALOR FISCAL'),
 (1,'PMOB','REGRA_ROTA','1/2/3 = filtra dia de visita','0'),
 (1,'PMOB','REGRA_CLI_VIEW','Visao de clientes','1'),
 (1,'PMOB','REGRA_CLI_SIGN','2 = exige assinatura do prospect','1'),
 (1,'PMOB','REGRA_ESTAT_ESTR','Estatistica por estrutura','1'),
 (1,'PMOB','REGRA_ESTAT_VDA','Periodo do preco medio: 1=30 dias ... 6=360 dias','6'),
 (1,'PMOB','REGRA_FRETE','1 = sem frete, 2/3 = frete calculado','1'),
 (1,'PMOB','REGRA_FRETE_UF','Frete por UF','N'),
 (1,'PMOB','TRA_CIF','Transportadora CIF','1'),
 (1,'PMOB','TRA_FOB','Transportadora FOB','1'),
 (1,'PMOB','REGRA_GEO_PEDF','S = exige GPS no pedido','N'),
 (1,'PMOB','REGRA_VEND','1/2 = vendedor editavel, 3 = bloqueado','1'),
 (1,'PMOB','REGRA_VLR_MIN','Valor minimo do pedido','0'),
 (1,'PMOB','PC_ITEM_ENTR','% itens entregues','0'),
 (1,'PMOB','PC_MIX_QUAL','% mix qualificado','0'),
 (1,'API','TOTVS_IP','Endereco do ERP','{{SERVER_URL}}'),
 (1,'API','TOTVS_TK','grant_type do ERP','password'),
 (1,'API','TOTVS_USER','Usuario do ERP','apiuser'),
 (1,'API','TOTVS_PASS','Senha do ERP','1234'),
 (1,'API','RFB_API','Token da consulta CNPJ','RFB-DEMO-TOKEN'),
 (1,'API','RFB_API_TIPO','1 = consulta pelo servidor','1'),
 (1,'PCRM','PCRM_REGRA_AUTH_CAD','Termo de autorizacao','Eu, @NOME, inscrito no CNPJ/CPF @CNPJ, autorizo o cadastro dos meus dados em @DATA.'),
 (1,'SERV','REGRA_STATUS','Status inicial da OS','1'),
 (1,'SERV','REGRA_TIPO','Tipo padrao da OS','1'),
 (1,'SERV','REGRA_VLR','S = OS pode ficar sem valor','N'),
 (2,'PMOB','REGRA_JORNADA','Regra de jornada','1'),
 (2,'PMOB','REGRA_SUG_PEDF','1 = novo pedido sem exigir meta','1'),
 (2,'PMOB','REGRA_MARGEM','S = pedido especial com margem','N'),
 (2,'PMOB','REGRA_SITUACAO','Situacao do pedido enviado','P'),
 (2,'PMOB','REGRA_TPRC','3 = tabela do cliente, 4 = todas','4'),
 (2,'PMOB','TPRC_ID','Tabela padrao','1'),
 (2,'PMOB','REGRA_FORMA','3 = forma do cliente','1'),
 (2,'PMOB','FORMA','Forma padrao','1'),
 (2,'PMOB','CVTO_ID','Condicao padrao','1'),
 (2,'PMOB','REGRA_PRECO','1 = preco e desconto editaveis','1'),
 (2,'PMOB','REGRA_DESC','S = desconto editavel','S'),
 (2,'PMOB','REGRA_PRAZO','2 = prazo por tabela de prazo','1'),
 (2,'PMOB','REGRA_FRAC','S = quantidade em caixas fechadas','N'),
 (2,'PMOB','REGRA_ABREV','S = descricao abreviada','N'),
 (2,'PMOB','REGRA_VIEW_FRETE','S = mostra frete/rastreio','N'),
 (2,'PMOB','REGRA_BON','2 = bonificacao exige venda enviada','1'),
 (2,'PMOB','REGRA_IMPOSTO','S = calcula impostos no servidor','N'),
 (2,'PMOB','REGRA_ESTOQUE','1 = sem consulta de estoque','1'),
 (2,'PMOB','REGRA_AUTH_ESTOQUE','1 nenhuma','1'),
 (2,'PMOB','REGRA_ESTQ','1 = oculta saldo','1'),
 (2,'PMOB','MSG_FISCAL','Mensagem fiscal do pedido',''),
 (2,'PMOB','REGRA_ROTA','1/2/3 = filtra dia de visita','0'),
 (2,'PMOB','REGRA_CLI_SIGN','2 = exige assinatura do prospect','1'),
 (2,'PMOB','REGRA_FRETE','1 = sem frete','1'),
 (2,'PMOB','REGRA_GEO_PEDF','S = exige GPS','N'),
 (2,'PMOB','REGRA_VEND','vendedor','1'),
 (2,'API','RFB_API','Token da consulta CNPJ','RFB-DEMO-TOKEN'),
 (2,'API','RFB_API_TIPO','1 = consulta pelo servidor','1'),
 (2,'SERV','REGRA_STATUS','Status inicial da OS','1'),
 (2,'SERV','REGRA_TIPO','Tipo padrao da OS','1'),
 (2,'SERV','REGRA_VLR','S = exige valor na OS','S');

-- ---------------------------------------------------------------------------------------------------
-- Generic tables (TabGen)
-- ---------------------------------------------------------------------------------------------------
INSERT INTO TAB_GEN (tb_tipo,tb_id,tb_descr,tb_tipo_lst,tb_usr_id,tb_dta_cad) VALUES
 ('MOTV_VDA',1,'CLIENTE COM ESTOQUE','',1,'02/01/2024'),
 ('MOTV_VDA',2,'CLIENTE FECHADO','',1,'02/01/2024'),
 ('MOTV_VDA',3,'PRECO ACIMA DA CONCORRENCIA','',1,'02/01/2024'),
 ('MOTV_ROTA',1,'FORA DA ROTA','',1,'02/01/2024'),
 ('MOTV_TROCA',1,'PRODUTO AVARIADO','',1,'02/01/2024'),
 ('MOTV_TROCA',2,'PRODUTO VENCIDO','',1,'02/01/2024'),
 ('OS_STATUS',1,'ABERTA','',1,'02/01/2024'),
 ('OS_STATUS',2,'EM ANDAMENTO','',1,'02/01/2024'),
 ('OS_STATUS',3,'CONCLUIDA','',1,'02/01/2024'),
 ('OS_STATUS',4,'CANCELADA','',1,'02/01/2024'),
 ('OS_DEFEITO',1,'NAO LIGA','',1,'02/01/2024'),
 ('OS_DEFEITO',2,'RUIDO EXCESSIVO','',1,'02/01/2024'),
 ('OS_DIAG',1,'FONTE QUEIMADA','',1,'02/01/2024'),
 ('OS_DIAG',2,'ROLAMENTO GASTO','',1,'02/01/2024'),
 ('OS_CAUSA',1,'SOBRETENSAO','',1,'02/01/2024'),
 ('OS_CAUSA',2,'DESGASTE NATURAL','',1,'02/01/2024'),
 ('OS_SOLUCAO',1,'TROCA DA FONTE','',1,'02/01/2024'),
 ('OS_SOLUCAO',2,'TROCA DO ROLAMENTO','',1,'02/01/2024'),
 ('DOC_TIPO',1,'CONTRATO SOCIAL','',1,'02/01/2024'),
 ('DOC_TIPO',2,'COMPROVANTE DE ENDERECO','',1,'02/01/2024');

-- ---------------------------------------------------------------------------------------------------
-- Commercial structure
-- ---------------------------------------------------------------------------------------------------
INSERT INTO GRP_CLI (grpc_emp_id,grpc_id,grpc_descr) VALUES (1,1,'VAREJO'),(1,2,'ATACADO'),(2,1,'INDUSTRIA');
INSERT INTO ROTA (rot_emp_id,rot_tipo,rot_id,rot_descr,rot_email,rot_vend_id,rot_sup_id,rot_ger_id,rot_dia_fat,rot_flg_ativo,rot_usr_id,rot_dta_cad) VALUES
 (1,1,1,'ROTA CAMPINAS CENTRO','',10,20,30,2,'S',1,'02/01/2024'),
 (1,1,2,'ROTA SAO PAULO','',11,20,30,3,'S',1,'02/01/2024'),
 (2,1,1,'ROTA SERVICOS','',10,0,0,2,'S',1,'02/01/2024');
INSERT INTO SEGMENTO (seg_emp_id,seg_id,seg_descr,seg_usr_id,seg_dta_cad) VALUES (1,1,'SUPERMERCADO',1,'02/01/2024'),(1,2,'PADARIA',1,'02/01/2024'),(2,1,'INDUSTRIA',1,'02/01/2024');
INSERT INTO RAMO_ATV (ratv_emp_id,ratv_id,ratv_descr,ratv_usr_id,ratv_dta_cad) VALUES (1,1,'COMERCIO VAREJISTA',1,'02/01/2024'),(1,2,'COMERCIO ATACADISTA',1,'02/01/2024'),(2,1,'INDUSTRIA',1,'02/01/2024');
INSERT INTO TRANSP (tra_emp_id,tra_id,tra_id_org,tra_descr,tra_default,tra_usr_id,tra_dta_cad) VALUES
 (1,1,'T001','TRANSPORTADORA DEMO','S',1,'02/01/2024'),(1,2,'T002','RETIRA NO LOCAL','N',1,'02/01/2024'),(2,1,'T001','TRANSPORTADORA DEMO','S',1,'02/01/2024');

-- Payment forms and terms, operations and their links
INSERT INTO FORMA_PGTO (fpg_emp_id,fpg_id,fpg_descr,fpg_tipo,fpg_usr_id,fpg_dta_cad) VALUES
 (1,1,'DINHEIRO',1,1,'02/01/2024'),(1,2,'BOLETO BANCARIO',2,1,'02/01/2024'),(1,3,'CARTAO DE CREDITO',3,1,'02/01/2024'),
 (2,1,'BOLETO BANCARIO',2,1,'02/01/2024'),(2,2,'DINHEIRO',1,1,'02/01/2024');
INSERT INTO COND_VCTO (cvto_emp_id,cvto_id,cvto_id_org,cvto_descr,cvto_vlr_min,cvto_nr_parc,cvto_usr_id,cvto_dta_cad) VALUES
 (1,1,'001','A VISTA',0,'1',1,'02/01/2024'),(1,2,'030','30 DIAS',100,'1',1,'02/01/2024'),(1,3,'306','30/60 DIAS',300,'2',1,'02/01/2024'),
 (2,1,'030','30 DIAS',0,'1',1,'02/01/2024');
INSERT INTO COND_VCTO_F (cvfp_cvto_emp_id,cvfp_cvto_id,cvfp_fpg_emp_id,cvfp_fpg_id,cvfp_usr_id,cvfp_dta_cad) VALUES
 (1,1,1,1,1,'02/01/2024'),(1,1,1,3,1,'02/01/2024'),(1,2,1,2,1,'02/01/2024'),(1,3,1,2,1,'02/01/2024'),(1,2,1,3,1,'02/01/2024'),
 (2,1,2,1,1,'02/01/2024'),(2,1,2,2,1,'02/01/2024');
INSERT INTO FORMA_CVTO (fpcv_emp_id,fpcv_id,fpcv_fpg_emp_id,fpcv_fpg_id,fpcv_cvto_emp_id,fpcv_cvto_id,fpcv_opft_emp_id,fpcv_opft_id,fpcv_fil_emp_id,fpcv_fil_id,fpcv_grpc_id,fpcv_usr_id,fpcv_dta_cad) VALUES
 (1,1,1,2,1,2,1,1,1,1,1,1,'02/01/2024');
INSERT INTO OPER_FAT (opft_emp_id,opft_id,opft_id_org,opft_tipo_fat,opft_descr,opft_flg_vda,opft_flg_app,opft_flg_edt,opft_flg_wf,opft_orcp_prod_uk,opft_usr_id,opft_dta_cad) VALUES
 (1,1,'501',1,'VENDA DE MERCADORIA','N','S','S','N','N',1,'02/01/2024'),
 (1,2,'910',2,'BONIFICACAO','S','S','S','N','S',1,'02/01/2024'),
 (1,3,'949',18,'TROCA DE MERCADORIA','S','S','S','N','S',1,'02/01/2024'),
 (1,4,'917',1,'REMESSA EM CONSIGNACAO','N','N','S','N','N',1,'02/01/2024'),
 (2,1,'933',1,'PRESTACAO DE SERVICO','N','S','S','N','N',1,'02/01/2024');
INSERT INTO OPER_FAT_F (opfp_opft_emp_id,opfp_opft_id,opfp_fpg_emp_id,opfp_fpg_id,opfp_usr_id,opfp_dta_cad) VALUES
 (1,1,1,1,1,'02/01/2024'),(1,1,1,2,1,'02/01/2024'),(1,1,1,3,1,'02/01/2024'),(1,2,1,1,1,'02/01/2024'),(1,3,1,1,1,'02/01/2024'),
 (2,1,2,1,1,'02/01/2024'),(2,1,2,2,1,'02/01/2024');
INSERT INTO OPER_FAT_C (opcv_opft_emp_id,opcv_opft_id,opcv_cvto_emp_id,opcv_cvto_id,opcv_usr_id,opcv_dta_cad) VALUES
 (1,1,1,1,1,'02/01/2024'),(1,1,1,2,1,'02/01/2024'),(1,1,1,3,1,'02/01/2024'),(1,2,1,1,1,'02/01/2024'),(1,3,1,1,1,'02/01/2024'),
 (2,1,2,1,1,'02/01/2024');
INSERT INTO TAB_PRAZO (tprz_emp_id,tprz_id,tprz_descr,tprz_fpg_emp_id,tprz_fpg_id,tprz_pc_desc,tprz_pc_acresc,tprz_pc_desc_max,tprz_flg_def,tprz_usr_id,tprz_dta_cad) VALUES
 (1,1,'A VISTA - 3% DESCONTO',1,1,3.0,0.0,5.0,'S',1,'02/01/2024'),
 (1,2,'30 DIAS',1,2,0.0,0.0,2.0,'N',1,'02/01/2024');
INSERT INTO OPER_FAT_TP (optp_opft_emp_id,optp_opft_id,optp_tprz_emp_id,optp_tprz_id,optp_usr_id,optp_dta_cad) VALUES
 (1,1,1,1,1,'02/01/2024'),(1,1,1,2,1,'02/01/2024');
INSERT INTO REDE_REGRA (redr_rede_emp_id,redr_rede_id,redr_id,redr_fpg_id,redr_cvto_id,redr_tprc_id,redr_tipo,redr_usr_id,redr_dta_cad) VALUES
 (1,1,1,2,2,2,1,1,'02/01/2024');

-- ---------------------------------------------------------------------------------------------------
-- Customers (cli_vend_id = ESTR_COM.ec_id of the seller; cli_id_org = ERP code + store, e.g. 000001+01)
-- Customers area: cli_tipo 1 = pessoa física (CPF), 2 = pessoa jurídica (CNPJ), as EditarClienteVis reads
-- it in CLIENTE and CLIENTE_VIS (AcaoCliente "Atualizar Cliente" copies it across). Customer 4 is
-- visited weekly on Thursdays (cli_freq_vis 2, cli_dia_vis 5), for ConsCliente's visit-day filter.
-- Customer 6 has an accented name, which Foto sends as a photo's description.
-- ---------------------------------------------------------------------------------------------------
INSERT INTO CLIENTE (cli_emp_id,cli_id,cli_id_org,cli_fil_id_org,cli_cnpj,cli_ie,cli_cpf,cli_nome,cli_fantasia,cli_email,cli_contato,cli_fone_com,cli_fone_cel,cli_dta_nasc,
  cli_cep,cli_logradouro,cli_nr,cli_compl,cli_bairro,cli_cidade,cli_uf,cli_ref_id,cli_situacao,cli_tipo,cli_vend_id,cli_rot_id,cli_grp_id,cli_seg_id,cli_seg_descr,
  cli_ratv_id,cli_ratv_descr,cli_tprc_id,cli_forma,cli_cvto_id,cli_rota_id,cli_rede_id,cli_dia_vis,cli_freq_vis,cli_sem_vis,cli_seq_vis,cli_motv_id,
  cli_flg_nc,cli_flg_pos,cli_flg_pesq,cli_flg_com,cli_flg_icms,cli_flg_pref,cli_flg_revenda,cli_flg_fazenda,cli_flg_constr,cli_flg_habil,cli_flg_fis,cli_flg_frete,cli_flg_cad,
  cli_lim_cred,cli_dta_ult_compra,cli_dta_ult_atu,cli_dta_inat,cli_lat,cli_lng,cli_dta_cad,cli_usr_id) VALUES
 (1,1,'00000101','01','11.222.333/0001-81','244.555.666.111','','MERCADO BOA VISTA LTDA','MERCADO BOA VISTA','compras@boavista.example','MARIA SOUZA','(19) 3232-1000','(19) 99876-1000','',
  '13010-000','RUA BARAO DE JAGUARA','1000','','CENTRO','CAMPINAS','SP',0,1,2,10,1,1,1,'SUPERMERCADO',1,'COMERCIO VAREJISTA',1,2,2,1,0,2,1,0,1,0,
  'N','S','N','N','S','N','S','N','N','S','S','N','N',15000.0,strftime('%d/%m/%Y','now','localtime','-10 days'),'02/01/2024','',-22.9056,-47.0608,'02/01/2024',1),
 (1,2,'00000201','01','22.333.444/0001-81','244.555.666.222','','PADARIA SOL NASCENTE LTDA','PADARIA SOL NASCENTE','contato@solnascente.example','JOAO PEREIRA','(19) 3232-2000','(19) 99876-2000','',
  '13015-100','AVENIDA ANDRADE NEVES','250','LOJA 2','BOTAFOGO','CAMPINAS','SP',0,1,2,10,1,1,2,'PADARIA',1,'COMERCIO VAREJISTA',1,1,1,1,0,3,1,0,2,0,
  'N','N','N','N','S','N','S','N','N','S','S','N','S',5000.0,strftime('%d/%m/%Y','now','localtime','-40 days'),'02/01/2024','',-22.8990,-47.0700,'02/01/2024',1),
 (1,3,'00000301','01','33.444.555/0001-81','244.555.666.333','','COMERCIAL ESTRELA LTDA','ESTRELA ATACADO','financeiro@estrela.example','ANA LIMA','(19) 3232-3000','','',
  '13040-000','RUA DAS ESTRELAS','77','','JARDIM DO LAGO','CAMPINAS','SP',0,2,2,10,1,2,1,'SUPERMERCADO',2,'COMERCIO ATACADISTA',2,2,2,1,0,4,1,0,3,0,
  'N','N','N','N','S','N','S','N','N','N','N','N','N',0.0,'','02/01/2024',strftime('%d/%m/%Y','now','localtime','-90 days'),-22.9200,-47.0800,'02/01/2024',1),
 (1,4,'00000401','01','','','123.456.789-09','JOSE DA SILVA','EMPORIO DO JOSE','jose@emporio.example','JOSE DA SILVA','(11) 3000-4000','(11) 98765-4000','15/05/1975',
  '01310-100','AVENIDA PAULISTA','1500','SALA 10','BELA VISTA','SAO PAULO','SP',0,1,1,10,2,1,1,'SUPERMERCADO',1,'COMERCIO VAREJISTA',2,1,1,2,0,5,2,0,1,0,
  'N','N','N','N','N','N','N','N','S','S','S','N','N',2000.0,strftime('%d/%m/%Y','now','localtime','-5 days'),'02/01/2024','',-23.5614,-46.6559,'02/01/2024',1),
 (1,5,'00000501','02','44.555.666/0001-81','244.555.666.555','','LOJA PLANTAO LTDA','LOJA PLANTAO','loja@plantao.example','CARLOS DIAS','(11) 3000-5000','','',
  '01000-000','RUA DIREITA','10','','SE','SAO PAULO','SP',0,1,2,11,2,1,1,'SUPERMERCADO',1,'COMERCIO VAREJISTA',1,1,1,2,0,6,1,0,1,0,
  'N','N','N','N','S','N','S','N','N','S','S','N','N',1000.0,'','02/01/2024','',-23.5500,-46.6333,'02/01/2024',1),
 (1,6,'00000801','01','77.888.999/0001-81','244.555.666.777','','COMERCIAL SÃO JOÃO LTDA','SÃO JOÃO','compras@saojoao.example','LUCIA MENDES','(19) 3232-6000','','',
  '13050-000','RUA SÃO JOÃO','60','','VILA INDUSTRIAL','CAMPINAS','SP',0,1,2,10,1,1,1,'SUPERMERCADO',1,'COMERCIO VAREJISTA',1,1,1,1,0,4,2,0,4,0,
  'N','N','N','N','S','N','S','N','N','S','S','N','N',3000.0,'','02/01/2024','',-22.9150,-47.0550,'02/01/2024',1),
 (2,1,'00000601','01','55.666.777/0001-81','244.555.666.666','','INDUSTRIA HORIZONTE LTDA','HORIZONTE INDUSTRIA','manutencao@horizonte.example','PAULO ROCHA','(19) 3400-6000','(19) 99800-6000','',
  '13060-000','RODOVIA ANHANGUERA KM 100','S/N','GALPAO 3','DISTRITO INDUSTRIAL','CAMPINAS','SP',0,1,2,10,1,1,1,'INDUSTRIA',1,'INDUSTRIA',1,1,1,1,0,2,1,0,1,0,
  'N','N','N','N','S','N','N','N','N','S','S','N','N',20000.0,'','02/01/2024','',-22.8500,-47.1000,'02/01/2024',1),
 (2,2,'00000701','01','','','987.654.321-00','MARIA OLIVEIRA','MARIA OLIVEIRA','maria@oliveira.example','MARIA OLIVEIRA','','(19) 99700-7000','20/10/1980',
  '13020-000','RUA CONCEICAO','300','APTO 12','CENTRO','CAMPINAS','SP',0,1,1,10,1,1,1,'INDUSTRIA',1,'INDUSTRIA',1,1,1,1,0,3,1,0,2,0,
  'N','N','N','N','N','N','N','N','N','S','S','N','N',500.0,'','02/01/2024','',-22.9000,-47.0600,'02/01/2024',1);

INSERT INTO CLIENTE_DESC (cdes_cli_emp_id,cdes_cli_id,cdes_tprc_emp_id,cdes_tprc_id,cdes_lin_emp_id,cdes_lin_id,cdes_pc_desc,cdes_usr_id,cdes_dta_cad) VALUES
 (1,1,1,1,1,1,2.0,1,'02/01/2024');
INSERT INTO CLIENTE_DESC_GRP (cdes_cli_emp_id,cdes_cli_id,cdes_tprc_emp_id,cdes_tprc_id,cdes_grp_emp_id,cdes_grp_id,cdes_vlr_ref,cdes_pc_desc,cdes_tipo_desc,cdes_usr_id,cdes_dta_cad) VALUES
 (1,1,1,1,1,2,0.0,1.5,'1',1,'02/01/2024');
INSERT INTO CLIENTE_JORNADA (clij_cli_emp_id,clij_cli_id,clij_cli_nome,clij_tipo,clij_data,clij_hora,clij_obs,clij_motv_id,clij_lat,clij_lng,clij_usr_id,clij_dta_cad) VALUES
 (1,'1','MERCADO BOA VISTA LTDA','S',strftime('%d/%m/%Y','now','localtime','-1 days'),'10:30','VISITA REALIZADA',0,-22.9056,-47.0608,2,strftime('%d/%m/%Y','now','localtime','-1 days'));

-- Prospects (ClienteVis)
INSERT INTO CLIENTE_VIS (cli_emp_id,cli_id,cli_guid,cli_tipo,cli_situacao,cli_origem,cli_cnpj,cli_ie,cli_cpf,cli_nome,cli_fantasia,cli_email,cli_contato,cli_fone_com,cli_fone_cel,
  cli_cep,cli_logradouro,cli_nr,cli_compl,cli_bairro,cli_cidade,cli_uf,cli_vend_id,cli_vend_descr,cli_rot_id,cli_rot_descr,cli_seg_id,cli_seg_descr,cli_ratv_id,cli_ratv_descr,
  cli_freq_vis,cli_dia_vis,cli_sem_vis,cli_seq_vis,cli_lat,cli_lng,cli_obs,cli_flg_send,cli_flg_vis,cli_flg_pesq,cli_hash_pesq,cli_custom_fields,cli_usr_id,cli_dta_cad) VALUES
 (1,1,'PRSP0001',2,3,'APP','66.777.888/0001-81','','','CASA DE CARNES TOURO LTDA','ACOUGUE TOURO','contato@touro.example','RICARDO','(19) 3255-0001','(19) 99111-0001',
  '13030-000','RUA GUSTAVO AMBRUST','45','','NOVA CAMPINAS','CAMPINAS','SP',10,'VENDEDOR DEMO',1,'ROTA CAMPINAS CENTRO',1,'SUPERMERCADO',1,'COMERCIO VAREJISTA',
  1,3,1,1,-22.9100,-47.0500,'INTERESSE EM BEBIDAS','S','N','N','','AREA_M2:120;',2,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-3 days')),
 (1,2,'PRSP0002',1,2,'APP','','','111.444.777-35','ANTONIO FERREIRA','BAR DO TONHO','tonho@bar.example','ANTONIO','','(19) 99111-0002',
  '13031-000','RUA DOS BANDEIRANTES','900','','CAMBUI','CAMPINAS','SP',10,'VENDEDOR DEMO',1,'ROTA CAMPINAS CENTRO',2,'PADARIA',1,'COMERCIO VAREJISTA',
  1,4,1,2,-22.8950,-47.0450,'','S','N','N','','',2,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-2 days'));

INSERT INTO FORM_CFG (fcfg_table,fcfg_field,fcfg_rotulo,fcfg_tipo,fcfg_size,fcfg_valor,fcfg_default,fcfg_flg_req,fcfg_mascara,fcfg_ordem,fcfg_class,fcfg_help,fcfg_folder) VALUES
 ('CLIENTE_VIS','AREA_M2','Área da loja (m²)','N',6,'','0','N','','01','','Área de vendas em metros quadrados','ADICIONAL'),
 ('CLIENTE_VIS','CONCORRENTE','Fornecedor atual','C',40,'','','N','','02','','Principal fornecedor','ADICIONAL'),
 ('PEDIDO','ORDEM_COMPRA','Ordem de compra','C',20,'','','N','','01','','Número da OC do cliente','COMPLEMENTO');
INSERT INTO FORM_FOLDER (FOLD_TABLE,FOLD_DESCR,FOLD_FLG_ATIVO) VALUES ('CLIENTE_VIS','ADICIONAL','S'),('PEDIDO','COMPLEMENTO','S');

-- ---------------------------------------------------------------------------------------------------
-- Products, price tables, discounts, freight, combos
-- ---------------------------------------------------------------------------------------------------
INSERT INTO LIN_PROD (lin_emp_id,lin_id,lin_descr,lin_descr_pai) VALUES
 (1,1,'BEBIDAS','ALIMENTOS E BEBIDAS'),(1,2,'MERCEARIA','ALIMENTOS E BEBIDAS'),(1,3,'LIMPEZA','HIGIENE E LIMPEZA'),(2,1,'PECAS','MANUTENCAO');

INSERT INTO PRODUTO (prod_emp_id,prod_id,prod_fil_id,prod_tipo,prod_id_org,prod_cod_fabr,prod_descr,prod_abrev,prod_descr_com,prod_und_vda,prod_fator_cx,prod_ncm,prod_cest,
  prod_flg_ativo,prod_flg_est,prod_flg_promo,prod_cod_barra,prod_cod_dun14,prod_preco,prod_preco_min,prod_preco_bloq,prod_qtde_min,prod_saldo,prod_lin_id,prod_lin,
  prod_grp_id,prod_grp,prod_arq_img,prod_usr_id,prod_dta_cad,prod_und_est,prod_und_conv,prod_peso_liq,prod_peso_brt,prod_peso_brt_frete,prod_al_ipi,prod_pc_comis,prod_ind_corte,prod_custo) VALUES
 (1,1,1,'PA','P0001','F100','REFRIGERANTE COLA 2L','REFRI COLA 2L','Refrigerante sabor cola, garrafa PET 2 litros','CX',6,'22021000','0300700','S','S','N','7890000000011','17890000000018',
  48.00,42.00,0,1,120,1,'BEBIDAS',1,'REFRIGERANTES','produto.png',1,'02/01/2024','UN',6,12.0,12.6,12.6,0.0,3.0,'N',30.00),
 (1,2,1,'PA','P0002','F200','AGUA MINERAL 500ML','AGUA 500ML','Água mineral sem gás 500 ml','CX',12,'22011000','0300400','S','S','N','7890000000028','17890000000025',
  18.00,15.00,0,1,300,1,'BEBIDAS',2,'AGUAS','produto.png',1,'02/01/2024','UN',12,6.0,6.4,6.4,0.0,3.0,'N',9.00),
 (1,3,1,'PA','P0003','F300','ARROZ TIPO 1 5KG','ARROZ 5KG','Arroz branco tipo 1, pacote 5 kg','FD',6,'10063021','','S','S','N','7890000000035','17890000000032',
  150.00,135.00,0,1,40,2,'MERCEARIA',3,'GRAOS','produto.png',1,'02/01/2024','PC',6,30.0,30.3,30.3,0.0,2.0,'N',110.00),
 (1,4,1,'PA','P0004','F400','FEIJAO CARIOCA 1KG','FEIJAO 1KG','Feijão carioca tipo 1, pacote 1 kg','FD',10,'07133399','','S','S','N','7890000000042','17890000000049',
  85.00,76.00,0,1,0,2,'MERCEARIA',3,'GRAOS','produto.png',1,'02/01/2024','PC',10,10.0,10.2,10.2,0.0,2.0,'N',70.00),
 (1,5,1,'PA','P0005','F500','DETERGENTE NEUTRO 500ML','DETERG 500ML','Detergente líquido neutro 500 ml','CX',24,'34022000','1100100','S','S','N','7890000000059','17890000000056',
  52.80,48.00,0,1,60,3,'LIMPEZA',4,'DETERGENTES','produto.png',1,'02/01/2024','UN',24,12.0,12.5,12.5,5.0,4.0,'N',33.60),
 (1,6,1,'PA','P0006','F600','SABAO EM PO 1KG','SABAO PO 1KG','Sabão em pó multiação 1 kg','CX',20,'34025000','1100200','N','S','N','7890000000066','17890000000063',
  190.00,170.00,0,1,0,3,'LIMPEZA',4,'DETERGENTES','produto.png',1,'02/01/2024','UN',20,20.0,20.6,20.6,5.0,4.0,'N',140.00),
 (2,1,1,'PS','S0001','','FILTRO DE AR INDUSTRIAL','FILTRO AR','Filtro de ar para compressor industrial','UN',1,'84213990','','S','S','N','7890000000073','',
  120.00,100.00,0,1,15,1,'PECAS',1,'FILTROS','produto.png',1,'02/01/2024','UN',1,1.2,1.3,1.3,0.0,2.0,'N',70.00),
 (2,2,1,'PS','S0002','','ROLAMENTO 6205','ROLAM 6205','Rolamento rígido de esferas 6205','UN',1,'84821010','','S','S','N','7890000000080','',
  35.00,30.00,0,1,40,1,'PECAS',2,'ROLAMENTOS','produto.png',1,'02/01/2024','UN',1,0.2,0.25,0.25,0.0,2.0,'N',18.00),
 (2,3,1,'PS','S0003','','FONTE CHAVEADA 24V','FONTE 24V','Fonte chaveada 24 V 10 A','UN',1,'85044090','','S','S','N','7890000000097','',
  260.00,230.00,0,1,5,1,'PECAS',3,'ELETRICA','produto.png',1,'02/01/2024','UN',1,0.8,0.9,0.9,0.0,2.0,'N',150.00);

INSERT INTO TAB_PRECO (tprc_emp_id,tprc_id,tprc_descr,tprc_flg_ativo,tprc_flg_promo,tprc_dta_val,tprc_vlr_min,tprc_vlr_min_vis,tprc_prc_min,tprc_uf,tprc_vlr_km,tprc_vlr_min_frete,
  tprc_vlr_isento_frete,tprc_pc_comis,tprc_pc_desc,tprc_cvto_emp_id,tprc_cvto_id,tprc_tfre_emp_id,tprc_tfre_id,tprc_usr_id,tprc_dta_cad) VALUES
 (1,1,'TABELA VAREJO SP','S','N','31/12/2099',100.0,0.0,0.0,'SP',0.0,0.0,1000.0,3.0,5.0,1,2,1,1,1,'02/01/2024'),
 (1,2,'TABELA ATACADO SP','S','N','31/12/2099',500.0,0.0,0.0,'SP',0.0,0.0,2000.0,2.0,3.0,1,3,1,1,1,'02/01/2024'),
 (2,1,'TABELA SERVICOS','S','N','31/12/2099',0.0,0.0,0.0,'SP',0.0,0.0,0.0,2.0,10.0,2,1,0,0,1,'02/01/2024');

INSERT INTO TAB_PRECO_P (tprc_tprc_emp_id,tprc_tprc_id,tprc_prod_emp_id,tprc_prod_id,tprc_prod_descr,tprc_prod_und_vda,tprc_prc_com,tprc_prc_blq,tprc_prc_vda,tprc_pmc,tprc_prc_min,
  tprc_pc_desc,tprc_flg_ativo,tprc_flg_ecom,tprc_flg_promocao,tprc_pc_comis,tprc_pc_ind,tprc_pc_comis_1,tprc_usr_id,tprc_dta_cad) VALUES
 (1,1,1,1,'REFRIGERANTE COLA 2L','CX',30.00,0,48.00,0,42.00,5.0,'S','S','N',3.0,0,0,1,'02/01/2024'),
 (1,1,1,2,'AGUA MINERAL 500ML','CX',9.00,0,18.00,0,15.00,5.0,'S','S','N',3.0,0,0,1,'02/01/2024'),
 (1,1,1,3,'ARROZ TIPO 1 5KG','FD',110.00,0,150.00,0,135.00,5.0,'S','S','N',2.0,0,0,1,'02/01/2024'),
 (1,1,1,4,'FEIJAO CARIOCA 1KG','FD',70.00,0,85.00,0,76.00,5.0,'S','S','S',2.0,0,0,1,'02/01/2024'),
 (1,1,1,5,'DETERGENTE NEUTRO 500ML','CX',33.60,0,52.80,0,48.00,5.0,'S','S','N',4.0,0,0,1,'02/01/2024'),
 (1,2,1,1,'REFRIGERANTE COLA 2L','CX',30.00,0,45.00,0,40.00,3.0,'S','N','N',2.0,0,0,1,'02/01/2024'),
 (1,2,1,2,'AGUA MINERAL 500ML','CX',9.00,0,16.50,0,14.00,3.0,'S','N','N',2.0,0,0,1,'02/01/2024'),
 (1,2,1,3,'ARROZ TIPO 1 5KG','FD',110.00,0,142.00,0,130.00,3.0,'S','N','N',2.0,0,0,1,'02/01/2024'),
 (2,1,2,1,'FILTRO DE AR INDUSTRIAL','UN',70.00,0,120.00,0,100.00,10.0,'S','N','N',2.0,0,0,1,'02/01/2024'),
 (2,1,2,2,'ROLAMENTO 6205','UN',18.00,0,35.00,0,30.00,10.0,'S','N','N',2.0,0,0,1,'02/01/2024'),
 (2,1,2,3,'FONTE CHAVEADA 24V','UN',150.00,0,260.00,0,230.00,10.0,'S','N','N',2.0,0,0,1,'02/01/2024');

INSERT INTO TAB_PRECO_FX (tpfx_tprc_emp_id,tpfx_tprc_id,tpfx_prod_emp_id,tpfx_prod_id,tpfx_prod_descr,tpfx_prod_und_vda,tpfx_fx_ini,tpfx_fx_fim,tpfx_prc_vda,tpfx_usr_id,tpfx_dta_cad) VALUES
 (1,1,1,1,'REFRIGERANTE COLA 2L','CX',10,99999,46.00,1,'02/01/2024');
INSERT INTO TAB_DESC (tdes_emp_id,tdes_id,tdes_descr,tdes_dta_vig,tdes_dta_val,tdes_flg_ativo,tdes_usr_id,tdes_dta_cad) VALUES
 (1,1,'DESCONTO POR VOLUME','01/01/2024','31/12/2099','S',1,'02/01/2024');
INSERT INTO TAB_DESC_FX (tdfx_tdes_emp_id,tdfx_tdes_id,tdfx_prod_emp_id,tdfx_prod_id,tdfx_prod_descr,tdfx_prod_und_vda,tdfx_fx_ini,tdfx_fx_fim,tdfx_pc_desc,tdfx_vlr_desc,tdfx_usr_id,tdfx_dta_cad) VALUES
 (1,1,1,2,'AGUA MINERAL 500ML','CX',24,47,2.0,0,1,'02/01/2024'),
 (1,1,1,2,'AGUA MINERAL 500ML','CX',48,99999,4.0,0,1,'02/01/2024');
INSERT INTO TAB_FRETE (tfre_emp_id,tfre_id,tfre_descr,tfre_flg_ativo,tfre_regra_calc,tfre_pc_rateio,tfre_tprc_emp_id,tfre_tprc_id,tfre_usr_id,tfre_dta_cad) VALUES
 (1,1,'FRETE POR PESO SP','S',1,0.0,1,1,1,'02/01/2024');
INSERT INTO TAB_FRETE_LOC (tflo_tfre_emp_id,tflo_tfre_id,tflo_uf,tflo_cidade,tflo_tipo_frete,tflo_vlr_kg,tflo_vlr_kg_terc,tflo_vlr_min,tflo_peso_min,tflo_pc_valor,tflo_usr_id,tflo_dta_cad) VALUES
 (1,1,'SP','CAMPINAS',1,0.15,0.20,30.0,0.0,0.0,1,'02/01/2024'),
 (1,1,'SP','SAO PAULO',1,0.25,0.30,50.0,0.0,0.0,1,'02/01/2024');
INSERT INTO TAB_FRETE_EMB (tfem_id,tfem_tfre_emp_id,tfem_tfre_id,tfem_lnk_id,tfem_emb,tfem_vlr_frete,tfem_usr_id,tfem_dta_cad) VALUES
 (1,1,1,'1','CX',1.50,1,'02/01/2024');
INSERT INTO TAB_COMBO (cbo_emp_id,cbo_id,cbo_descr,cbo_tprc_emp_id,cbo_tprc_id,cbo_fpg_emp_id,cbo_fpg_id,cbo_cvto_emp_id,cbo_cvto_id,cbo_dta_val,cbo_flg_ativo,cbo_usr_id,cbo_dta_cad) VALUES
 (1,1,'COMBO CESTA BASICA',1,1,1,2,1,2,'31/12/2099','S',1,'02/01/2024');
INSERT INTO TAB_COMBO_P (cbop_cbo_emp_id,cbop_cbo_id,cbop_prod_emp_id,cbop_prod_id,cbop_nivel,cbop_grp_emp_id,cbop_grp_id,cbop_opft_emp_id,cbop_opft_id,cbop_qtde,cbop_usr_id,cbop_dta_cad) VALUES
 (1,1,1,3,1,1,3,1,1,2,1,'02/01/2024'),(1,1,1,4,1,1,3,1,1,2,1,'02/01/2024');
INSERT INTO TAB_COMBO_S (cbos_cbo_emp_id,cbos_cbo_id,cbos_seg_emp_id,cbos_seg_id,cbos_usr_id,cbos_dta_cad) VALUES (1,1,1,1,1,'02/01/2024');
INSERT INTO FROTA (fro_emp_id,fro_id,fro_tipo,fro_nome,fro_marca,fro_modelo,fro_placa,fro_peso_brt,fro_usr_id,fro_dta_cad) VALUES
 (1,1,1,'CAMINHAO ENTREGA 01','VOLKSWAGEN','DELIVERY 9.170','ABC1D23',9000,1,'02/01/2024');

-- Stock per branch (api/produtoestoque) and tax rates per product (api/pedidoimposto)
INSERT INTO ESTOQUE (est_emp_id,est_fil_id_org,est_prod_id_org,est_saldo) VALUES
 (1,'01','P0001',100),(1,'02','P0001',20),(1,'01','P0002',300),(1,'01','P0003',40),(1,'01','P0004',0),(1,'01','P0005',60),(1,'02','P0005',12),(1,'01','P0006',0),
 (2,'01','S0001',15),(2,'01','S0002',40),(2,'01','S0003',5);
INSERT INTO PRODUTO_IMPOSTO (pimp_emp_id,pimp_prod_id_org,pimp_aliq_icms,pimp_aliq_icmr,pimp_aliq_subs,pimp_aliq_ipi,pimp_aliq_pis,pimp_aliq_cofins,pimp_aliq_suframa) VALUES
 (1,'P0001',18.0,0.0,12.0,4.0,1.65,7.6,0.0),
 (1,'P0002',18.0,0.0,0.0,0.0,1.65,7.6,0.0),
 (1,'P0003',7.0,0.0,0.0,0.0,0.0,0.0,0.0),
 (1,'P0004',7.0,0.0,0.0,0.0,0.0,0.0,0.0),
 (1,'P0005',18.0,2.0,0.0,5.0,1.65,7.6,0.0),
 (1,'P0006',18.0,2.0,0.0,5.0,1.65,7.6,0.0),
 (2,'S0001',18.0,0.0,0.0,10.0,1.65,7.6,0.0),
 (2,'S0002',18.0,0.0,0.0,5.0,1.65,7.6,0.0),
 (2,'S0003',18.0,0.0,0.0,15.0,1.65,7.6,0.0);

-- Product images (CatalogoProduto: DOC_ARQ query, doc_lnk_id = prod_id)
INSERT INTO DOC_ARQ (doc_id,doc_emp_id,doc_descr,doc_arq,doc_lnk_tipo,doc_lnk_id,doc_tipo,doc_usr_id,doc_dta_cad) VALUES
 (1,1,'FOTO REFRIGERANTE','arquivos/produtos/P0001.jpg','PRODUTO','1','IMG','1','02/01/2024'),
 (2,1,'FOTO AGUA','arquivos/produtos/P0002.jpg','PRODUTO','2','IMG','1','02/01/2024'),
 (3,1,'CONTRATO BOA VISTA','arquivos/clientes/00000101.pdf','CLIENTE','1','PDF','1','02/01/2024');

-- ---------------------------------------------------------------------------------------------------
-- Receivables, sales history, goals
-- ---------------------------------------------------------------------------------------------------
INSERT INTO CREC (crec_emp_id,crec_id,crec_id_org,crec_fil_id,crec_parc,crec_pref,crec_serie,crec_tipo,crec_forma,crec_pedf_emp_id,crec_pedf_id,crec_dta_emis,crec_dta_vcto,
  crec_dta_vctr,crec_dta_baixa,crec_vend_id,crec_vend_nome,crec_cli_emp_id,crec_cli_id,crec_cli_nome,crec_valor,crec_saldo) VALUES
 (1,1,'000123','1','1','NF','1','NF','BOLETO',1,1,strftime('%d/%m/%Y','now','localtime','-40 days'),strftime('%d/%m/%Y','now','localtime','-10 days'),strftime('%d/%m/%Y','now','localtime','-10 days'),'',10,'VENDEDOR DEMO',1,1,'MERCADO BOA VISTA LTDA',1250.50,1250.50),
 (1,2,'000124','1','1','NF','1','NF','BOLETO',1,2,strftime('%d/%m/%Y','now','localtime','-5 days'),strftime('%d/%m/%Y','now','localtime','+25 days'),strftime('%d/%m/%Y','now','localtime','+25 days'),'',10,'VENDEDOR DEMO',1,1,'MERCADO BOA VISTA LTDA',980.00,980.00),
 (1,3,'000090','1','1','NCC','1','NCC','CREDITO',1,0,strftime('%d/%m/%Y','now','localtime','-20 days'),strftime('%d/%m/%Y','now','localtime','+40 days'),strftime('%d/%m/%Y','now','localtime','+40 days'),'',10,'VENDEDOR DEMO',1,1,'MERCADO BOA VISTA LTDA',150.00,150.00),
 (1,4,'000130','1','1','NF','1','NF','BOLETO',1,3,strftime('%d/%m/%Y','now','localtime','-3 days'),strftime('%d/%m/%Y','now','localtime','+27 days'),strftime('%d/%m/%Y','now','localtime','+27 days'),'',10,'VENDEDOR DEMO',1,4,'JOSE DA SILVA',420.00,420.00),
 (1,5,'000131','1','2','NF','1','NF','BOLETO',1,0,strftime('%d/%m/%Y','now','localtime','-60 days'),strftime('%d/%m/%Y','now','localtime','-30 days'),strftime('%d/%m/%Y','now','localtime','-30 days'),'',11,'VENDEDOR PLANTAO',1,5,'LOJA PLANTAO LTDA',300.00,300.00),
 (2,1,'000501','1','1','NF','1','NF','BOLETO',2,0,strftime('%d/%m/%Y','now','localtime','-15 days'),strftime('%d/%m/%Y','now','localtime','+15 days'),strftime('%d/%m/%Y','now','localtime','+15 days'),'',10,'VENDEDOR DEMO',2,1,'INDUSTRIA HORIZONTE LTDA',780.00,780.00);

-- Sales history (Mov_Vda). mvda_tipo: 1 venda, 2 bonificação, 3 devolução. mvda_dta_emis ISO (compared as a date).
INSERT INTO MOV_VDA (mvda_pedf_emp_id,mvda_pedf_id,mvda_prod_emp_id,mvda_prod_id,mvda_prod_descr,mvda_prod_und_vda,mvda_lin_id,mvda_grp_id,mvda_cli_emp_id,mvda_cli_id,mvda_cli_nome,
  mvda_cli_fantasia,mvda_cli_cidade,mvda_cli_uf,mvda_vend_id,mvda_forma,mvda_forma_descr,mvda_cvto_id,mvda_cvto_descr,mvda_nf,mvda_serie_nf,mvda_chave_nfe,mvda_dta_emis,mvda_origem,
  mvda_qtde,mvda_vlr_unit,mvda_vlr_item,mvda_preco_medio,mvda_vlr_dev,mvda_vlr_imp,mvda_vlr_liq,mvda_vlr_desc,mvda_pc_desc,mvda_vlr_mc,mvda_tprc_id,mvda_vlr_tprc,mvda_situacao,mvda_tipo) VALUES
 (1,1,1,1,'REFRIGERANTE COLA 2L','CX',1,1,1,1,'MERCADO BOA VISTA LTDA','MERCADO BOA VISTA','CAMPINAS','SP',10,2,'BOLETO BANCARIO',2,'30 DIAS',123,'1','35250111111111000191550010000001231000001230',
  strftime('%Y-%m-%dT00:00:00','now','localtime','-40 days'),'000123',10,46.00,460.00,46.00,0,0,460.00,20.00,4.17,160.00,1,48.00,'F','1'),
 (1,1,1,3,'ARROZ TIPO 1 5KG','FD',2,3,1,1,'MERCADO BOA VISTA LTDA','MERCADO BOA VISTA','CAMPINAS','SP',10,2,'BOLETO BANCARIO',2,'30 DIAS',123,'1','35250111111111000191550010000001231000001230',
  strftime('%Y-%m-%dT00:00:00','now','localtime','-40 days'),'000123',5,145.00,725.00,145.00,0,0,725.00,25.00,3.33,175.00,1,150.00,'F','1'),
 (1,2,1,2,'AGUA MINERAL 500ML','CX',1,2,1,1,'MERCADO BOA VISTA LTDA','MERCADO BOA VISTA','CAMPINAS','SP',10,2,'BOLETO BANCARIO',2,'30 DIAS',124,'1','35250111111111000191550010000001241000001240',
  strftime('%Y-%m-%dT00:00:00','now','localtime','-5 days'),'000124',40,17.50,700.00,17.50,0,0,700.00,20.00,2.78,340.00,1,18.00,'F','1'),
 (1,2,1,5,'DETERGENTE NEUTRO 500ML','CX',3,4,1,1,'MERCADO BOA VISTA LTDA','MERCADO BOA VISTA','CAMPINAS','SP',10,2,'BOLETO BANCARIO',2,'30 DIAS',124,'1','35250111111111000191550010000001241000001240',
  strftime('%Y-%m-%dT00:00:00','now','localtime','-5 days'),'000124',5,52.80,264.00,52.80,0,0,264.00,0,0,96.00,1,52.80,'F','1'),
 (1,3,1,2,'AGUA MINERAL 500ML','CX',1,2,1,1,'MERCADO BOA VISTA LTDA','MERCADO BOA VISTA','CAMPINAS','SP',10,1,'DINHEIRO',1,'A VISTA',125,'1','35250111111111000191550010000001251000001250',
  strftime('%Y-%m-%dT00:00:00','now','localtime','-5 days'),'000125',2,0.00,0.00,0.00,0,0,0.00,0,0,0,1,18.00,'F','2'),
 (1,4,1,1,'REFRIGERANTE COLA 2L','CX',1,1,1,1,'MERCADO BOA VISTA LTDA','MERCADO BOA VISTA','CAMPINAS','SP',10,2,'BOLETO BANCARIO',2,'30 DIAS',126,'1','35250111111111000191550010000001261000001260',
  strftime('%Y-%m-%dT00:00:00','now','localtime','-2 days'),'000126',1,46.00,46.00,46.00,46.00,0,-46.00,0,0,0,1,48.00,'F','3'),
 (1,5,1,1,'REFRIGERANTE COLA 2L','CX',1,1,1,4,'JOSE DA SILVA','EMPORIO DO JOSE','SAO PAULO','SP',10,1,'DINHEIRO',1,'A VISTA',130,'1','35250111111111000191550010000001301000001300',
  strftime('%Y-%m-%dT00:00:00','now','localtime','-3 days'),'000130',5,47.00,235.00,47.00,0,0,235.00,5.00,2.08,85.00,2,45.00,'F','1'),
 (1,5,1,4,'FEIJAO CARIOCA 1KG','FD',2,3,1,4,'JOSE DA SILVA','EMPORIO DO JOSE','SAO PAULO','SP',10,1,'DINHEIRO',1,'A VISTA',130,'1','35250111111111000191550010000001301000001300',
  strftime('%Y-%m-%dT00:00:00','now','localtime','-3 days'),'000130',2,92.50,185.00,92.50,0,0,185.00,0,0,45.00,2,85.00,'F','1'),
 (2,1,2,1,'FILTRO DE AR INDUSTRIAL','UN',1,1,2,1,'INDUSTRIA HORIZONTE LTDA','HORIZONTE INDUSTRIA','CAMPINAS','SP',10,1,'BOLETO BANCARIO',1,'30 DIAS',501,'1','35250122222222000101550010000005011000005010',
  strftime('%Y-%m-%dT00:00:00','now','localtime','-15 days'),'000501',4,120.00,480.00,120.00,0,0,480.00,0,0,200.00,1,120.00,'F','1');

INSERT INTO META_VDA (vendedor_cod,vendedor,rota,cliente_cod,cliente,linha,produto_cod,produto_nome,venda,devolucao,venda_liq,carteira,lacuna,venda_tot,meta,pc_meta,flag_sel) VALUES
 (10,'VENDEDOR DEMO','ROTA CAMPINAS CENTRO',1,'MERCADO BOA VISTA LTDA','BEBIDAS',1,'REFRIGERANTE COLA 2L',460.00,46.00,414.00,1000.00,586.00,414.00,1000.00,41.4,'N');

-- ---------------------------------------------------------------------------------------------------
-- Orders already on the server (ORC_VDA / ORC_VDA_P / ORC_VDA_S) and cut-order items (PED_COL_C)
-- ---------------------------------------------------------------------------------------------------
INSERT INTO ORC_VDA (orc_emp_id,orc_id,orc_fil_id,orc_tipo_cli,orc_cli_emp_id,orc_cli_id,orc_cli_ref_id,orc_vend_id,orc_vend_descr,orc_tra_emp_id,orc_tra_id,orc_tra_descr,
  orc_opft_emp_id,orc_opft_id,orc_opft_descr,orc_opft_tipo_fat,orc_tprc_emp_id,orc_tprc_id,orc_tprc_descr,orc_cvto_emp_id,orc_cvto_id,orc_cvto_descr,orc_dta_emis,orc_dta_entr,
  orc_forma,orc_fpg_descr,orc_obs,orc_usr_id,orc_dta_cad,orc_situacao,orc_flg_frete,orc_tipo_frete,orc_vlr_frete,orc_vlr_tot,orc_peso_tot,orc_vol_tot,orc_cli_cnpj,orc_cli_nome,
  orc_cli_fant,orc_cidade,orc_uf,orc_origem,orc_imei,orc_nr_ctrl,orc_nr_ctrl_vda,orc_flg_int,orc_id_int,orc_id_pai,orc_flg_esp,orc_margem_cor,orc_app_ver,orc_custom_fields) VALUES
 (1,1,1,1,1,1,0,10,'VENDEDOR DEMO',1,1,'TRANSPORTADORA DEMO',1,1,'VENDA DE MERCADORIA',1,1,1,'TABELA VAREJO SP',1,2,'30 DIAS',
  strftime('%d/%m/%Y','now','localtime','-6 days'),strftime('%d/%m/%Y','now','localtime','-4 days'),2,'BOLETO BANCARIO','ENTREGAR PELA MANHA',2,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-6 days'),
  'F','N',1,0,964.00,64.6,45,'11.222.333/0001-81','MERCADO BOA VISTA LTDA','MERCADO BOA VISTA','CAMPINAS','SP','APP','','TKORC00000000001','','5','123',0,'N','WhiteSmoke','206',''),
 (1,2,1,2,1,4,0,10,'VENDEDOR DEMO',1,2,'RETIRA NO LOCAL',1,1,'VENDA DE MERCADORIA',1,1,2,'TABELA ATACADO SP',1,1,'A VISTA',
  strftime('%d/%m/%Y','now','localtime','-2 days'),strftime('%d/%m/%Y','now','localtime','+3 days'),1,'DINHEIRO','',2,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-2 days'),
  'P','N',2,0,420.00,38.5,7,'123.456.789-09','JOSE DA SILVA','EMPORIO DO JOSE','SAO PAULO','SP','APP','','TKORC00000000002','','1','',0,'N','WhiteSmoke','206','');

INSERT INTO ORC_VDA_P (orcp_orc_emp_id,orcp_orc_id,orcp_tprc_emp_id,orcp_tprc_id,orcp_prod_emp_id,orcp_prod_id,orcp_prod_descr,orcp_prod_peso,orcp_qtde,orcp_und_vda,orcp_vlr_min,
  orcp_vlr_unit,orcp_vlr_item,orcp_usr_id,orcp_dta_cad,orcp_pc_desc,orcp_vlr_desc,orcp_vlr_tprc,orcp_aliq_icms,orcp_vlr_icms,orcp_aliq_subs,orcp_vlr_subs,orcp_aliq_ipi,orcp_vlr_ipi,orcp_seq,orcp_peso) VALUES
 (1,1,1,1,1,2,'AGUA MINERAL 500ML',6.4,40,'CX',15.00,17.50,700.00,2,strftime('%d/%m/%Y','now','localtime','-6 days'),2.78,20.00,18.00,18.0,126.00,0,0,0,0,1,256.0),
 (1,1,1,1,1,5,'DETERGENTE NEUTRO 500ML',12.5,5,'CX',48.00,52.80,264.00,2,strftime('%d/%m/%Y','now','localtime','-6 days'),0,0,52.80,18.0,47.52,0,0,5.0,13.20,2,62.5),
 (1,2,1,2,1,1,'REFRIGERANTE COLA 2L',12.6,5,'CX',40.00,45.00,225.00,2,strftime('%d/%m/%Y','now','localtime','-2 days'),0,0,45.00,18.0,40.50,12.0,27.00,4.0,9.00,1,63.0),
 (1,2,1,2,1,3,'ARROZ TIPO 1 5KG',30.3,2,'FD',130.00,97.50,195.00,2,strftime('%d/%m/%Y','now','localtime','-2 days'),31.34,89.00,142.00,7.0,13.65,0,0,0,0,2,60.6);

INSERT INTO ORC_VDA_S (orcs_orc_emp_id,orcs_orc_id,orcs_orc_situacao,orcs_dta_sit,orcs_situacao,orcs_pedf_id,orcs_nf,orcs_obs,orcs_usr_id,orcs_dta_cad) VALUES
 (1,1,'F',strftime('%d/%m/%Y','now','localtime','-5 days'),'5',123,'000124','FATURADO NO ERP',1,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-5 days')),
 (1,2,'P',strftime('%d/%m/%Y','now','localtime','-2 days'),'1',0,'','AGUARDANDO APROVACAO',1,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-2 days'));

INSERT INTO PED_COL_C (pedc_id,pedc_emp_id,pedc_id_org,pedc_dta_emis,pedc_descr,pedc_cli_emp_id,pedc_cli_id,pedc_cli_ref_id,pedc_opft_emp_id,pedc_opft_id,pedc_tprc_emp_id,pedc_tprc_id,
  pedc_prod_emp_id,pedc_prod_id,pedc_prod_id_org,pedc_prod_descr,pedc_qtde,pedc_vlr_unit,pedc_vlr_item,pedc_pc_desc,pedc_usr_id,pedc_dta_cad,pedc_ind_corte) VALUES
 (1,1,'PC0001',strftime('%Y-%m-%dT00:00:00','now','localtime','-1 days'),'PEDIDO COLETADO PC0001',1,1,0,1,1,1,1,1,1,'P0001','REFRIGERANTE COLA 2L',10,48.00,480.00,0,2,strftime('%Y-%m-%dT%H:%M:%S','now','localtime','-1 days'),''),
 (2,1,'PC0001',strftime('%Y-%m-%dT00:00:00','now','localtime','-1 days'),'PEDIDO COLETADO PC0001',1,1,0,1,1,1,1,1,3,'P0003','ARROZ TIPO 1 5KG',4,150.00,600.00,0,2,strftime('%Y-%m-%dT%H:%M:%S','now','localtime','-1 days'),''),
 (3,1,'PC0002',strftime('%Y-%m-%dT00:00:00','now','localtime','-1 days'),'PEDIDO COLETADO PC0002',1,1,0,1,1,1,1,1,2,'P0002','AGUA MINERAL 500ML',24,18.00,432.00,0,2,strftime('%Y-%m-%dT%H:%M:%S','now','localtime','-1 days'),'');

-- ---------------------------------------------------------------------------------------------------
-- Visits
-- ---------------------------------------------------------------------------------------------------
INSERT INTO VISITA_T (vist_id,vist_descr,vist_usr_id,vist_usr_nome,vist_dta_cad) VALUES
 (1,'VISITA COMERCIAL',1,'ADMINISTRADOR DEMO','2024-01-02T08:00:00'),(2,'VISITA TECNICA',1,'ADMINISTRADOR DEMO','2024-01-02T08:00:00'),(3,'PROSPECCAO',1,'ADMINISTRADOR DEMO','2024-01-02T08:00:00');
INSERT INTO VISITA_M (vism_id,vism_descr,vism_flg_ok,vism_usr_id,vism_usr_nome,vism_dta_cad) VALUES
 (1,'APRESENTACAO DE PRODUTOS','S',1,'ADMINISTRADOR DEMO','2024-01-02T08:00:00'),(2,'COBRANCA','N',1,'ADMINISTRADOR DEMO','2024-01-02T08:00:00');
INSERT INTO VISITA (vis_id,vis_vis_id,vis_cli_emp_id,vis_cli_id,vis_cli_cnpj,vis_cli_email,vis_cli_telefone,vis_cli_endereco,vis_cli_contato,vis_cli_setor,vis_cli_distr,
  vis_tipo,vis_status,vis_status_descr,vis_motv_id,vis_motv_descr,vis_data,vis_obs,vis_obs_gestor,vis_lat,vis_lng,vis_usr_id_fin,vis_dta_fin,vis_usr_id_acao,vis_dta_acao,
  vis_usr_id,vis_dta_cad,vis_nr_ctrl,vis_flg_send,vis_flg_end) VALUES
 (1,1,1,'1','11.222.333/0001-81','compras@boavista.example','(19) 3232-1000','RUA BARAO DE JAGUARA, 1000','MARIA SOUZA','COMPRAS','CAMPINAS',
  1,'P','PENDENTE','1','APRESENTACAO DE PRODUTOS',strftime('%Y-%m-%dT09:00:00','now','localtime','-2 days'),'APRESENTAR LINHA DE LIMPEZA','',-22.9056,-47.0608,0,'0001-01-01T00:00:00',0,'0001-01-01T00:00:00',
  2,strftime('%Y-%m-%dT09:00:00','now','localtime','-2 days'),'VIS0001','S','S'),
 (2,2,1,'4','123.456.789-09','jose@emporio.example','(11) 3000-4000','AVENIDA PAULISTA, 1500','JOSE DA SILVA','LOJA','SAO PAULO',
  2,'F','FINALIZADA','2','COBRANCA',strftime('%Y-%m-%dT14:00:00','now','localtime','-10 days'),'COBRANCA DO TITULO 000130','OK',-23.5614,-46.6559,2,strftime('%Y-%m-%dT15:00:00','now','localtime','-10 days'),2,strftime('%Y-%m-%dT14:30:00','now','localtime','-10 days'),
  2,strftime('%Y-%m-%dT14:00:00','now','localtime','-10 days'),'VIS0002','S','S');
INSERT INTO VISITA_N (visn_id,visn_vis_id,visn_data,visn_nota,visn_usr_id,visn_usr_nome,visn_dta_cad) VALUES
 (1,1,strftime('%Y-%m-%dT09:30:00','now','localtime','-2 days'),'CLIENTE PEDIU AMOSTRAS',2,'VENDEDOR DEMO',strftime('%Y-%m-%dT09:30:00','now','localtime','-2 days')),
 (2,2,strftime('%Y-%m-%dT14:30:00','now','localtime','-10 days'),'TITULO NEGOCIADO',2,'VENDEDOR DEMO',strftime('%Y-%m-%dT14:30:00','now','localtime','-10 days'));
INSERT INTO VISITA_P (visp_id,visp_vis_id,visp_prod_emp_id,visp_prod_id,visp_prod_descr,visp_prod_und_vda,visp_prod_id_forn,visp_qtde,visp_usr_id,visp_usr_nome,visp_dta_cad) VALUES
 (1,1,1,5,'DETERGENTE NEUTRO 500ML','CX','F500',2,2,'VENDEDOR DEMO',strftime('%Y-%m-%dT09:30:00','now','localtime','-2 days'));

-- ---------------------------------------------------------------------------------------------------
-- Service orders and their tables
-- ---------------------------------------------------------------------------------------------------
INSERT INTO ORDEM_SERV_T (ost_id,ost_descr,ost_flg_ativo,ost_usr_id,ost_dta_cad) VALUES
 (1,'CORRETIVA','S',1,'2024-01-02T08:00:00'),(2,'PREVENTIVA','S',1,'2024-01-02T08:00:00'),(3,'INSTALACAO','S',1,'2024-01-02T08:00:00');
INSERT INTO GRP_BEM (grpb_id,grpb_descr) VALUES (1,'VEICULOS'),(2,'EQUIPAMENTOS EM COMODATO');
INSERT INTO BEM (bem_grpb_id,bem_id,bem_seq,bem_situacao,bem_descr,bem_abrev,bem_chapa,bem_placa,bem_chassi,bem_dta_aquis,bem_qtde,bem_valor,bem_marca,bem_modelo,bem_ano,bem_flg_ativo,bem_flg_comodato,bem_usr_id,bem_dta_cad) VALUES
 (1,1,1,'A','VAN DE SERVICO 01','VAN 01','PAT0001','DEF4G56','9BWZZZ377VT004251','02/01/2023',1,120000.0,'RENAULT','MASTER','2023','S','N',1,'02/01/2024'),
 (2,2,1,'A','GELADEIRA EXPOSITORA 01','GELAD 01','PAT0002','','','02/01/2023',1,6500.0,'METALFRIO','VB40','2023','S','S',1,'02/01/2024');
INSERT INTO EQUIPAMENTO (eqpt_id,eqpt_descr,eqpt_flg_ativo,eqpt_tipo,eqpt_marca,eqpt_modelo,eqpt_ano,eqpt_cor,eqpt_placa,eqpt_chassi,eqpt_nr_pat,eqpt_cli_id,eqpt_usr_id,eqpt_dta_cad) VALUES
 (1,'COMPRESSOR PARAFUSO 20HP','S',1,'SCHULZ','SRP 3020','2021','AZUL','','SCH2021001','PAT1001',1,1,'02/01/2024'),
 (2,'PAINEL ELETRICO CCM','S',2,'WEG','CCM-01','2020','CINZA','','WEG2020777','PAT1002',1,1,'02/01/2024'),
 (3,'GELADEIRA EXPOSITORA VB40','S',1,'METALFRIO','VB40','2023','BRANCA','','MF2023555','PAT0002',1,1,'02/01/2024');
INSERT INTO MAO_OBRA (maob_id,maob_descr,maob_vlr_hora,maob_vlr_custo,maob_cli_id) VALUES
 (1,'TECNICO MECANICO',120.00,60.00,0),(2,'TECNICO ELETRICISTA',150.00,75.00,0),(3,'AJUDANTE',60.00,30.00,0);
INSERT INTO ORDEM_SERV (_token_org,_token_ret,os_id,os_os_id,os_emp_id,os_tipo,os_tipo_descr,os_status,os_status_descr,os_cli_emp_id,os_cli_id,os_cli_nome,os_cli_cnpj,os_cto_id,
  os_vend_id,os_vend_descr,os_opft_emp_id,os_opft_id,os_opft_descr,os_cvto_emp_id,os_cvto_id,os_cvto_descr,os_forma,os_fpg_descr,os_dta_emis,os_hora_emis,os_dta_prev,os_hora_prev,
  os_obs,os_obs_defeito,os_obs_diag,os_obs_causa,os_obs_solucao,os_vlr_tot,os_nr_ctrl,os_lat,os_lng,os_flg_send,os_flg_end,os_usr_id,os_usr_id_enc,os_dta_cad) VALUES
 ('TKOS000000000001','TKOS000000000001',1,1,2,1,'CORRETIVA',2,'EM ANDAMENTO',2,1,'INDUSTRIA HORIZONTE LTDA','55.666.777/0001-81',0,10,'VENDEDOR DEMO',2,1,'PRESTACAO DE SERVICO',2,1,'30 DIAS',1,'BOLETO BANCARIO',
  strftime('%d/%m/%Y','now','localtime','-3 days'),8.30,strftime('%d/%m/%Y','now','localtime','+2 days'),17.00,'COMPRESSOR PARANDO','NAO LIGA','FONTE QUEIMADA','SOBRETENSAO','',
  520.00,'OS0001',-22.85,-47.10,'S','S',2,0,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-3 days'));
INSERT INTO ORDEM_SERV (_token_org,_token_ret,os_id,os_os_id,os_emp_id,os_tipo,os_tipo_descr,os_status,os_status_descr,os_cli_emp_id,os_cli_id,os_cli_nome,os_cli_cnpj,os_cto_id,
  os_vend_id,os_vend_descr,os_opft_emp_id,os_opft_id,os_opft_descr,os_cvto_emp_id,os_cvto_id,os_cvto_descr,os_forma,os_fpg_descr,os_dta_emis,os_hora_emis,os_dta_prev,os_hora_prev,
  os_obs,os_obs_defeito,os_obs_diag,os_obs_causa,os_obs_solucao,os_vlr_tot,os_nr_ctrl,os_lat,os_lng,os_flg_send,os_flg_end,os_usr_id,os_usr_id_enc,os_dta_cad) VALUES
 ('TKOS000000000002','TKOS000000000002',2,2,1,2,'PREVENTIVA',1,'ABERTA',1,1,'MERCADO BOA VISTA LTDA','11.222.333/0001-81',0,10,'VENDEDOR DEMO',1,1,'VENDA DE MERCADORIA',1,2,'30 DIAS',2,'BOLETO BANCARIO',
  strftime('%d/%m/%Y','now','localtime','-1 days'),10.00,strftime('%d/%m/%Y','now','localtime','+5 days'),10.00,'REVISAO DA GELADEIRA EM COMODATO','','','','',
  120.00,'OS0002',-22.9056,-47.0608,'S','S',2,0,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-1 days'));
INSERT INTO ORDEM_SERV_E (ose_os_id,ose_eqpt_id,eqpt_descr,eqpt_nr_pat,eqpt_placa,eqpt_chassi,ose_usr_id,ose_dta_cad) VALUES
 (2,3,'GELADEIRA EXPOSITORA VB40','PAT0002','','MF2023555',2,strftime('%d/%m/%Y','now','localtime','-1 days'));
INSERT INTO ORDEM_SERV_M (osm_os_id,osm_maob_id,maob_descr,osm_qtde,osm_vlr_unit,osm_vlr_desc,osm_vlr_item,osm_usr_id,osm_dta_cad) VALUES
 (2,1,'TECNICO MECANICO',1,120.00,0,120.00,2,strftime('%d/%m/%Y','now','localtime','-1 days'));
INSERT INTO ORDEM_SERV_E (ose_os_id,ose_eqpt_id,eqpt_descr,eqpt_nr_pat,eqpt_placa,eqpt_chassi,ose_usr_id,ose_dta_cad) VALUES
 (1,1,'COMPRESSOR PARAFUSO 20HP','PAT1001','','SCH2021001',2,strftime('%d/%m/%Y','now','localtime','-3 days'));
INSERT INTO ORDEM_SERV_D (osd_os_id,osd_tb_tipo,osd_tb_id,osd_tb_descr,osd_usr_id,osd_dta_cad) VALUES
 (1,'OS_DEFEITO',1,'NAO LIGA',2,strftime('%d/%m/%Y','now','localtime','-3 days')),(1,'OS_DIAG',1,'FONTE QUEIMADA',2,strftime('%d/%m/%Y','now','localtime','-3 days'));
INSERT INTO ORDEM_SERV_M (osm_os_id,osm_maob_id,maob_descr,osm_qtde,osm_vlr_unit,osm_vlr_desc,osm_vlr_item,osm_usr_id,osm_dta_cad) VALUES
 (1,2,'TECNICO ELETRICISTA',2,150.00,0,300.00,2,strftime('%d/%m/%Y','now','localtime','-3 days'));
INSERT INTO ORDEM_SERV_P (osp_os_id,osp_tprc_id,osp_prod_emp_id,osp_prod_id,prod_descr,prod_und_vda,osp_ind_tot,osp_qtde,osp_vlr_unit,osp_vlr_desc,osp_vlr_item,osp_usr_id,osp_dta_cad) VALUES
 (1,1,2,3,'FONTE CHAVEADA 24V','UN','S',1,220.00,0,220.00,2,strftime('%d/%m/%Y','now','localtime','-3 days'));
INSERT INTO ORDEM_SERV_B (osb_os_id,osb_bem_id,bem_descr,bem_chapa,bem_placa,bem_chassi,osb_usr_id,osb_dta_cad) VALUES
 (1,1,'VAN DE SERVICO 01','PAT0001','DEF4G56','9BWZZZ377VT004251',2,strftime('%d/%m/%Y','now','localtime','-3 days'));

-- ---------------------------------------------------------------------------------------------------
-- Surveys (prospect download), messages, links
-- ---------------------------------------------------------------------------------------------------
INSERT INTO GRP_PESQ (grp_id,grp_descr,grp_tipo,grp_ordem,grp_flg_perg,grp_flg_foto,grp_flg_prod,grp_flg_mat,grp_flg_area,grp_usr_id,grp_dta_cad) VALUES
 (1,'PESQUISA DE PONTO DE VENDA',1,'01','S','S','S','N','N',1,'02/01/2024');
INSERT INTO PESQ (pesq_emp_id,pesq_id,pesq_grp_id,pesq_descr,pesq_acao,pesq_alvo,pesq_peso,pesq_obs,pesq_dta_val,pesq_flg_ativo,pesq_usr_id,pesq_dta_cad) VALUES
 (1,1,1,'EXPOSICAO DE BEBIDAS',1,1,1.0,'','31/12/2099','S',1,'02/01/2024');
INSERT INTO PESQ_C (pesc_id,pesc_pesq_emp_id,pesc_pesq_id,pesc_pesc_id,pesc_descr,pesc_tipo,pesc_tipo_col,pesc_flg_foto,pesc_flg_ativo,pesc_lista,pesc_ordem,pesc_usr_id,pesc_dta_cad) VALUES
 (1,1,1,0,'POSSUI GELADEIRA EXPOSITORA?','L',1,'S','S','SIM;NAO','01',1,'02/01/2024'),
 (2,1,1,0,'QUANTIDADE DE FRENTES','N',2,'N','S','','02',1,'02/01/2024');
INSERT INTO PESQ_P (pesp_pesq_emp_id,pesp_pesq_id,pesp_prod_emp_id,pesp_prod_id,pesp_prod_descr,pesp_usr_id,pesp_dta_cad) VALUES
 (1,1,1,1,'REFRIGERANTE COLA 2L',1,'02/01/2024');

-- msg_usr_id_d = recipient user (USUARIO.ID_USUARIO or USUARIO_CLIENTE.ID_USUARIO_CLI); msg_lida 'N' = unread.
INSERT INTO MENSAGEM (msg_tipo,msg_id,msg_data,msg_usr_login,msg_title,msg_texto,msg_lida,msg_usr_id_d,msg_usr_id,msg_dta_cad) VALUES
 (1,1,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-1 days'),'admin','META DO MES','A META DE BEBIDAS FOI ATUALIZADA PARA R$ 1.000,00','N',2,1,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-1 days')),
 (1,2,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-3 hours'),'admin','NOVA TABELA','A TABELA VAREJO SP TEM NOVOS PRECOS A PARTIR DE HOJE','N',2,1,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-3 hours')),
 (1,3,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-5 days'),'admin','BOAS VINDAS','BEM-VINDO AO ZENRORIX','S',2,1,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-5 days')),
 (1,4,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-2 days'),'admin','PEDIDO FATURADO','SEU PEDIDO 1 FOI FATURADO','N',5001,1,strftime('%d/%m/%Y %H:%M:%S','now','localtime','-2 days'));

INSERT INTO USER_LINK (lnk_id,lnk_descr,lnk_url,lnk_emp_id) VALUES
 (1,'PORTAL DO VENDEDOR','https://portal.demo.example/vendedor',1),
 (2,'TABELA DE PRECOS PDF','https://portal.demo.example/tabelas/varejo.pdf',1),
 (3,'SUPORTE TECNICO','https://suporte.demo.example',2);

-- ---------------------------------------------------------------------------------------------------
-- Company register for the CNPJ look-up (api/cnpj)
-- ---------------------------------------------------------------------------------------------------
INSERT INTO RFB_CNPJ VALUES
 ('99888777000100','DISTRIBUIDORA NOVA ERA LTDA','NOVA ERA','13050-000','RUA DOUTOR QUIRINO','1500','SALA 5','CENTRO','CAMPINAS','SP','fiscal@novaera.example','(19) 3030-9900',
  '244999888777','ATIVA','10/03/2015','10/03/2015','206-2 - SOCIEDADE EMPRESARIA LIMITADA','150000.00','EMPRESA DE PEQUENO PORTE','4639-7/01','COMERCIO ATACADISTA DE PRODUTOS ALIMENTICIOS EM GERAL',
  '4635-4/02|COMERCIO ATACADISTA DE CERVEJA, CHOPE E REFRIGERANTE;4649-4/08|COMERCIO ATACADISTA DE PRODUTOS DE HIGIENE, LIMPEZA E CONSERVACAO DOMICILIAR','CARLOS ALBERTO NOVAES;BEATRIZ NOVAES'),
 ('12345678000195','MERCADINHO PRIMAVERA LTDA','PRIMAVERA','13070-000','AVENIDA JOHN BOYD DUNLOP','3000','','JARDIM IPAUSSURAMA','CAMPINAS','SP','contato@primavera.example','(19) 3277-1234',
  '244123456789','ATIVA','01/06/2018','01/06/2018','206-2 - SOCIEDADE EMPRESARIA LIMITADA','50000.00','MICRO EMPRESA','4712-1/00','COMERCIO VAREJISTA DE MERCADORIAS EM GERAL - MINIMERCADOS','',
  'ROBERTO PRIMAVERA');

-- ---------------------------------------------------------------------------------------------------
-- ERP (TOTVS Protheus): API user, TES and consignment movements for customer 000001/01 (cli_id_org 00000101)
-- ---------------------------------------------------------------------------------------------------
INSERT INTO SYS_USR (USR_ID,USR_CODIGO,USR_SENHA) VALUES ('000403','apiuser','03ac674216f3e15c761ee1a5e255f067953623c8b388b4459e13f978d7c846f4');
INSERT INTO SF4060 (F4_FILIAL,F4_CODIGO,F4_TEXTO,F4_PODER3,F4_ESTOQUE,D_E_L_E_T_,R_E_C_N_O_) VALUES
 ('01','501','REMESSA EM CONSIGNACAO','R','S',' ',1),
 ('01','001','RETORNO DE CONSIGNACAO','D','S',' ',2),
 ('01','502','VENDA','N','S',' ',3);
INSERT INTO SD2060 (D2_FILIAL,D2_DOC,D2_SERIE,D2_CLIENTE,D2_LOJA,D2_COD,D2_LOTECTL,D2_DTVALID,D2_QUANT,D2_TES,D2_EMISSAO,D_E_L_E_T_,R_E_C_N_O_) VALUES
 ('01','000900','1','000001','01','P0001','L2025001','20271231',10,'501',strftime('%Y%m%d','now','localtime','-30 days'),' ',1),
 ('01','000900','1','000001','01','P0002','L2025002','20271231',24,'501',strftime('%Y%m%d','now','localtime','-30 days'),' ',2),
 ('01','000901','1','000001','01','P0005','L2025005','20271231',6,'501',strftime('%Y%m%d','now','localtime','-20 days'),' ',3),
 ('01','000902','1','000001','01','P0003','L2025003','20271231',3,'501',strftime('%Y%m%d','now','localtime','-20 days'),'*',4),
 ('01','000903','1','000002','01','P0001','L2025001','20271231',7,'501',strftime('%Y%m%d','now','localtime','-20 days'),' ',5);
INSERT INTO SD1060 (D1_FILIAL,D1_DOC,D1_SERIE,D1_FORNECE,D1_LOJA,D1_COD,D1_LOTECTL,D1_DTVALID,D1_QUANT,D1_TES,D1_EMISSAO,D_E_L_E_T_,R_E_C_N_O_) VALUES
 ('01','000050','1','000001','01','P0001','L2025001','20271231',3,'001',strftime('%Y%m%d','now','localtime','-10 days'),' ',1);

-- ---------------------------------------------------------------------------------------------------
-- Order editor (issue 7): the first operation in the editor's list (REMESSA EM CONSIGNACAO, type 1)
-- takes payment forms, so a new order's defaults (forma of the customer, condition) can settle.
-- ---------------------------------------------------------------------------------------------------
INSERT INTO OPER_FAT_F (opfp_opft_emp_id,opfp_opft_id,opfp_fpg_emp_id,opfp_fpg_id,opfp_usr_id,opfp_dta_cad) VALUES
 (1,4,1,1,1,'02/01/2024'),(1,4,1,2,1,'02/01/2024');

-- ---------------------------------------------------------------------------------------------------
-- Sales history, invoice detail, consignment (issue 10): more movements for customer 000001/01.
-- P0004/L2025004: shipped on consignment (TES 501). P0003/L2025013: sold (TES 502), not shipped on
-- consignment. P0099/L2025099: shipped, but no such product in PRODUTO.
-- ---------------------------------------------------------------------------------------------------
INSERT INTO SD2060 (D2_FILIAL,D2_DOC,D2_SERIE,D2_CLIENTE,D2_LOJA,D2_COD,D2_LOTECTL,D2_DTVALID,D2_QUANT,D2_TES,D2_EMISSAO,D_E_L_E_T_,R_E_C_N_O_) VALUES
 ('01','000904','1','000001','01','P0004','L2025004','20271231',4,'501',strftime('%Y%m%d','now','localtime','-15 days'),' ',6),
 ('01','000906','1','000001','01','P0003','L2025013','20271231',2,'502',strftime('%Y%m%d','now','localtime','-15 days'),' ',8),
 ('01','000907','1','000001','01','P0099','L2025099','20271231',1,'501',strftime('%Y%m%d','now','localtime','-15 days'),' ',9);

-- ---------------------------------------------------------------------------------------------------
-- Service orders (issue 9): a service payment form (the OS editor offers only fpg_tipo 90 or
-- COMODATO) with its due conditions, and a level-1 service user (NIVEL_SERV 1, seller 10's customers).
-- ---------------------------------------------------------------------------------------------------
INSERT INTO FORMA_PGTO (fpg_emp_id,fpg_id,fpg_descr,fpg_tipo,fpg_usr_id,fpg_dta_cad) VALUES
 (1,4,'FATURA DE SERVICO',90,1,'02/01/2024'),(2,3,'FATURA DE SERVICO',90,1,'02/01/2024');
INSERT INTO COND_VCTO_F (cvfp_cvto_emp_id,cvfp_cvto_id,cvfp_fpg_emp_id,cvfp_fpg_id,cvfp_usr_id,cvfp_dta_cad) VALUES
 (1,1,1,4,1,'02/01/2024'),(1,2,1,4,1,'02/01/2024'),(2,1,2,3,1,'02/01/2024');
INSERT INTO USUARIO (ID_USUARIO,TENANT_ID,GRPU_ID,ROLE_ID,NOME,LOGIN,EMAIL,SENHA,TOKEN_LOGIN,TOKEN_PUSH,TELEFONE,CARGO,EQUIPE,
  IS_ADMINISTRADOR,NIVEL_EC,ID_EC,USR_PES_ID,NIVEL_EST,NIVEL_LOG,NIVEL_SERV,EMP_DEFAULT,FIL_DEFAULT,TURNO,
  USR_FLG_2FA,USR_FLG_JORN,USR_FLG_FIN,USR_FLG_ESTQ,USR_FLG_DESC,ATIVO,CAMINHO_FOTO) VALUES
 (9,'DEMO',2,'2','TECNICO DEMO','tecnico','tecnico@demo.example','03ac674216f3e15c761ee1a5e255f067953623c8b388b4459e13f978d7c846f4','','','(19) 99999-0009','TECNICO','EQUIPE CAMPINAS',
  '0','1',10,NULL,'1','1','1','1','1',1,'N','N','N','N','N',1,'');
INSERT INTO USUARIO_DIREITO (ID_USUARIO,TIPO,NIVEL,ID_DIREITO) VALUES (9,1,1,1);
-- Custom fields of the order (the editor reads FormCfg rows of table ORC_VDA).
INSERT INTO FORM_CFG (fcfg_table,fcfg_field,fcfg_rotulo,fcfg_tipo,fcfg_size,fcfg_valor,fcfg_default,fcfg_flg_req,fcfg_mascara,fcfg_ordem,fcfg_class,fcfg_help,fcfg_folder) VALUES
 ('ORC_VDA','CONTATO_REC','Contato no recebimento','C',30,'','','S','','01','','Quem recebe a mercadoria','ENTREGA'),
 ('ORC_VDA','TIPO_ENTREGA','Tipo de entrega','L',20,'1-NORMAL;2-URGENTE','1','N','','02','','Prioridade da entrega','ENTREGA');
INSERT INTO FORM_FOLDER (FOLD_TABLE,FOLD_DESCR,FOLD_FLG_ATIVO) VALUES ('ORC_VDA','ENTREGA','S');
-- The basket combo also gives a bonus line (operation 2, BONIFICACAO): 1 AGUA MINERAL per multiple.
INSERT INTO TAB_COMBO_P (cbop_cbo_emp_id,cbop_cbo_id,cbop_prod_emp_id,cbop_prod_id,cbop_nivel,cbop_grp_emp_id,cbop_grp_id,cbop_opft_emp_id,cbop_opft_id,cbop_qtde,cbop_usr_id,cbop_dta_cad) VALUES
 (1,1,1,2,1,1,2,1,2,1,1,'02/01/2024');
-- 30 DIAS is also open to DINHEIRO: an operation change (a cut order's injection) falls back to the
-- first payment form of the operation, and the retail table (tprc_cvto_id 2) forces 30 DIAS.
INSERT INTO COND_VCTO_F (cvfp_cvto_emp_id,cvfp_cvto_id,cvfp_fpg_emp_id,cvfp_fpg_id,cvfp_usr_id,cvfp_dta_cad) VALUES (1,2,1,1,1,'02/01/2024');
