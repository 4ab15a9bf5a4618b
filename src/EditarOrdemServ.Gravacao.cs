/*
 * Stores a service order being edited on this tabbed page, and its child rows, in the local SQLite
 * database, then reloads the page lists from those tables. The child rows are equipment, defect,
 * diagnosis, cause and solution details, and labour. The methods share the current App.OS,
 * App.USR, App.CLI and App.EMP, plus page fields such as the sREGRA_ rule strings, _lat/_lng and
 * nVLR_TOT_OS. The add and confirm methods for children first call SALVAR_OS(false) when
 * App.OS.os_id is 0, so the child rows get a stored parent id. Each change is refused for level
 * "1" users once os_flg_send is "S". After a write, the matching ATUALIZAR_ method requeries the
 * rows for App.OS.os_id and rebinds its list.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using SQLite;

namespace ZenroRix;

//****************************************************************

public partial class EditarOrdemServ : TabbedPage
{
    //************************************************************

    public async Task Get_Eqpt(string nome)
    {
        try
        {
            // The search text is uppercased because the Contains filters below compare ordinally
            // and case-sensitively, so only stored text in upper case can match it.
            nome = Funcoes.Get_Str(nome).ToUpper();

            // Filtering runs in memory over a copy of the page's tbEqpt collection, and only
            // equipment whose active flag is "S" is offered.
            List<Equipamento> tb = tbEqpt.ToList();

            tb = tb.Where(x => x.eqpt_flg_ativo == "S").ToList();

            // When the trimmed text is empty, the text filter is skipped and every active item
            // stays a candidate, up to the 20 bound below.
            if (!Funcoes.Vazio(nome.Trim()))
            {
                // A row matches when the text appears anywhere in its description, asset number or
                // plate.
                tb = tb.Where(x => x.eqpt_descr.Contains(nome) || x.eqpt_nr_pat.Contains(nome) || x.eqpt_placa.Contains(nome)).ToList();
            }

            // For service level "1", the chosen billing operation narrows the list. Operations
            // whose description starts with REMESSA show only equipment with client id 0, and any
            // other operation shows only the current client's equipment. With no operation
            // selected, the cast yields null, the access throws, and the catch shows the message.
            if (App.USR.usr_nivel_serv == "1")
            {
                if ((this.os_opft_id.SelectedItem as OperFat).opft_descr.ToUpper().StartsWith("REMESSA"))
                {
                    tb = tb.Where(x => x.eqpt_cli_id == 0).ToList();
                }
                else
                {
                    tb = tb.Where(x => x.eqpt_cli_id == App.CLI.cli_id).ToList();
                }
            }

            // LINQ OrderBy is stable, so the final order is by description, and items with equal
            // descriptions keep the higher client id first from this earlier sort.
            tb = tb.OrderByDescending(o => o.eqpt_cli_id).ToList();
            tb = tb.OrderBy(o => o.eqpt_descr).ToList();

            // Only the first 20 matches are bound to the result list.
            this.lstEQPT.ItemsSource = tb.Take(20).ToList();
        }
        catch (Exception ex)
        {
            // Errors are shown in a dialog and are not propagated to the caller.
            await Funcoes.Mensagem(ex.Message, "ATENÇÃO");
        }
    }

    //************************************************************

    public async Task Get_OS()
    {
        try
        {
            // Clears the coordinates that SALVAR_OS copies into os_lat/os_lng, so values from an
            // earlier load are not written with this order.
            _lat = 0.0;
            _lng = 0.0;
            // For users above level 1, the end and sent flags are reset to "N" in memory only, and
            // they reach the database on the next SALVAR_OS update.
            if (Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1 || (App.OS.os_situacao == "P" && App.OS.os_situacao == "E"))
            {
                App.OS.os_flg_end = "N";
                App.OS.os_flg_send = "N";
            }
            // An order with an id fills the controls from App.OS, while id 0 means a new order and
            // goes to New_OS.
            if (App.OS.os_id > 0)
            {
                // The id is shown zero-padded to six digits, e.g. 42 becomes "000042".
                this.os_id.Text = App.OS.os_id.ToString("000000");
                this.os_cli_nome.Text = App.CLI.cli_fantasia;
                // DateTime.Parse uses the current culture, while SALVAR_OS stores dates as
                // "dd/MM/yyyy", so loading depends on a culture that reads day first.
                this.os_dta_emis.Date = DateTime.Parse(App.OS.os_dta_emis);
                // Only users above level 1 get the forecast, approval, entry and closing dates
                // loaded. A missing or invalid forecast falls back to the emission date, and the
                // other three fall back to now.
                if (Funcoes.Get_Int(App.USR.usr_nivel_serv) > 1)
                {
                    if (Funcoes.IsDate(Funcoes.Get_Str(App.OS.os_dta_prev)))
                    {
                        this.os_dta_prev.Date = DateTime.Parse(App.OS.os_dta_prev);
                    }
                    else
                    {
                        this.os_dta_prev.Date = DateTime.Parse(App.OS.os_dta_emis);
                    }

                    if (Funcoes.IsDate(Funcoes.Get_Str(App.OS.os_dta_aprov)))
                    {
                        this.os_dta_aprov.Date = DateTime.Parse(App.OS.os_dta_aprov);
                    }
                    else
                    {
                        this.os_dta_aprov.Date = DateTime.Now;
                    }

                    if (Funcoes.IsDate(Funcoes.Get_Str(App.OS.os_dta_ent)))
                    {
                        this.os_dta_ent.Date = DateTime.Parse(App.OS.os_dta_ent);
                    }
                    else
                    {
                        this.os_dta_ent.Date = DateTime.Now;
                    }

                    if (Funcoes.IsDate(Funcoes.Get_Str(App.OS.os_dta_enc)))
                    {
                        this.os_dta_enc.Date = DateTime.Parse(App.OS.os_dta_enc);
                    }
                    else
                    {
                        this.os_dta_enc.Date = DateTime.Now;
                    }
                }
                this.os_obs_defeito.Text = App.OS.os_obs_defeito;
                this.os_obs_diag.Text = App.OS.os_obs_diag;
                this.os_obs_causa.Text = App.OS.os_obs_causa;
                this.os_obs_solucao.Text = App.OS.os_obs_solucao;
                this.os_obs.Text = App.OS.os_obs;
                this.os_cto_id.Text = App.OS.os_cto_id.ToString();
                this.os_token.Text = App.OS._token_ret;
                this.os_os_id.Text = App.OS.os_os_id.ToString("000000");

                // VALORES VINDO DO BANCO DE DADOS                 
                Funcoes.PosicionaPicker(this.os_tipo, App.OS.os_tipo_descr);
                // These pickers are positioned by the stored description text, not by id, so a
                // renamed entry would leave its picker unpositioned by this call.
                Funcoes.PosicionaPicker(this.os_status, App.OS.os_status_descr);
                Funcoes.PosicionaPicker(this.os_vend_id, App.OS.os_vend_descr);
                Funcoes.PosicionaPicker(this.os_opft_id, App.OS.os_opft_descr);
                Funcoes.PosicionaPicker(this.os_fpg_id, App.OS.os_fpg_descr);
                Funcoes.PosicionaPicker(this.os_cvto_id, App.OS.os_cvto_descr);

                // Rules "1" and "2" enable the salesperson picker and "3" disables it. Any other
                // value leaves its enabled state as it was.
                if (sREGRA_VEND == "1")
                {
                    this.os_vend_id.IsEnabled = true;
                }

                if (sREGRA_VEND == "2")
                {
                    this.os_vend_id.IsEnabled = true;
                }

                if (sREGRA_VEND == "3")
                {
                    this.os_vend_id.IsEnabled = false;
                }

                // Loads the labour and product items, which also recompute the order total that
                // SALVAR_OS checks when closing.
                await ATUALIZAR_MAOB();
                await ATUALIZAR_PROD();
            }
            else
            {
                // A new order gets its defaults from New_OS before the GPS rule below is applied.
                New_OS();
            }

            // REGRAS GEORGRAFIA
            if (sREGRA_GEO_PEDF == "S")
            {
                // Under geo rule "S", the position is captured after the load. A false result only
                // prompts the user to enable GPS, and loading is not undone.
                bool bRET = await GravarPosicaoGPS();

                if (!bRET)
                {
                    await Funcoes.Mensagem("*** HABILITE O GPS DO DISPOSITIVO ***", "ATENÇÃO");
                }
            }

        }
        catch (Exception ex)
        {
            Funcoes.Aviso(ex.Message);
        }
    }

    //************************************************************

    async Task<bool> SALVAR_OS(bool lClose)
    {
        // lSave stays false on every validation failure or exception, and callers such as
        // SALVAR_EQPT stop adding child rows when it is false.
        bool lSave = false;

        try
        {
            // CONTROLE VALOR
            if (sREGRA_VLR != "S")
            {
                // Unless the value rule is "S", closing (lClose true) needs a positive
                // nVLR_TOT_OS. A plain save of an order with a zero total passes, and the
                // child-save methods rely on this to create the order before any item exists.
                if ((nVLR_TOT_OS <= 0) && lClose)
                {
                    await Funcoes.Mensagem("OPERAÇÃO INVÁLIDA. ORDEM DE SERVIÇO ZERADO OU SEM ITENS", "ATENÇÃO");
                    return false;
                }
            }

            // Payment form and due condition must both be selected, because their SelectedItem is
            // cast without a check below.
            if (this.os_fpg_id.SelectedItem == null)
            {
                await Funcoes.Mensagem("FORMAS DE PAGAMENTO INDISPONÍVEIS !!!", "ATENÇÃO");
                return false;
            }

            if (this.os_cvto_id.SelectedItem == null)
            {
                await Funcoes.Mensagem("CONDIÇÕES DE VENCIMENTO INDISPONÍVEIS !!!", "ATENÇÃO");
                return false;
            }

            //CONTROLE PREVISÃO x EMISSÃO
            if (this.os_dta_prev.Date < this.os_dta_emis.Date)
            {
                // Equal dates pass, and only a forecast earlier than the emission date is
                // rejected.
                await Funcoes.Mensagem("INFORME DATA DE PREVISÃO MAIOR QUE DATA DE EMISSÃO!!!", "ATENÇÃO");
                return false;
            }

            // CONTROLE INSERT / UPDATE
            bool lInserir = false;

            // These casts assume the type, status, salesperson and operation pickers have
            // selections. A null selection throws into the catch, which shows the message and
            // returns false.
            string os_tipo = ((OrdemServT)this.os_tipo.SelectedItem).ost_id.ToString();
            string os_status = ((TabGen)this.os_status.SelectedItem).tb_id.ToString();
            string os_vend_id = ((EstrCom)this.os_vend_id.SelectedItem).ec_id.ToString();
            string os_vend_descr = ((EstrCom)this.os_vend_id.SelectedItem).ec_descr;
            string os_opft_id = ((OperFat)this.os_opft_id.SelectedItem).opft_id.ToString();
            string os_opft_tipo_fat = ((OperFat)this.os_opft_id.SelectedItem).opft_tipo_fat.ToString();
            string os_opft_flg_vda = ((OperFat)this.os_opft_id.SelectedItem).opft_flg_vda.ToString();
            string os_opft_descr = ((OperFat)this.os_opft_id.SelectedItem).opft_descr;
            string os_nr_ctrl = "";
            if (this.os_nr_ctrl.SelectedItem != null)
            {
                // Only the first 8 characters of the selected control item are kept. Shorter text
                // makes Substring throw, and the catch turns that into a message and a false
                // result.
                os_nr_ctrl = this.os_nr_ctrl.SelectedItem.ToString().Substring(0, 8);
            }
            string os_forma = ((FormaPgto)this.os_fpg_id.SelectedItem).fpg_id.ToString();
            string os_fpg_descr = ((FormaPgto)this.os_fpg_id.SelectedItem).fpg_descr;
            string os_cvto_id = ((CondVcto)this.os_cvto_id.SelectedItem).cvto_id.ToString();
            string os_cvto_descr = ((CondVcto)this.os_cvto_id.SelectedItem).cvto_descr;

            // CONTROLE OS EXISTENTE
            int dCODIGO = Funcoes.Get_Int(App.OS.os_id);
            // An existing order is updated, but a level-1 user cannot change it once it is flagged
            // sent.
            if (dCODIGO > 0)
            {
                lInserir = false;
                if ((App.OS.os_flg_send == "S") && (App.USR.usr_nivel_serv == "1"))
                {
                    await Funcoes.Mensagem("ALTERAÇÃO INVÁLIDA. OS JÁ INTEGRADA", "ATENÇÃO");
                    return false;
                }
            }
            else
            {
                lInserir = true;
                // A new id is the largest local os_id plus 1, or 1 for an empty table. For
                // example, stored ids 3 and 7 give 8.
                using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
                {
                    if (conexao.Table<OrdemServ>().Count() > 0)
                    {
                        dCODIGO = Funcoes.Get_Int(conexao.Table<OrdemServ>().Max(x => x.os_id));
                    }
                    dCODIGO++;
                }
            }

            // TOKEN INTEGRAÇÃO
            if (Funcoes.Vazio(App.OS._token_org))
            {
                // The origin token is generated only when empty, so later saves keep the same
                // 8-character token.
                App.OS._token_org = Funcoes.GerarToken(8);
            }

            // ASSOCIA VALORES
            App.OS.os_emp_id = App.EMP.emp_id;
            // From here App.OS is changed in place. The child-save methods read App.OS.os_id as
            // the parent key for their rows.
            App.OS.os_id = dCODIGO;
            App.OS.os_tipo = Funcoes.Get_Int(os_tipo);
            App.OS.os_tipo_descr = ((OrdemServT)this.os_tipo.SelectedItem).ost_descr;
            App.OS.os_status = Funcoes.Get_Int(os_status);
            App.OS.os_status_descr = ((TabGen)this.os_status.SelectedItem).tb_descr;
            App.OS.os_cli_emp_id = App.EMP.emp_id;
            App.OS.os_cli_id = App.CLI.cli_id;
            App.OS.os_cli_nome = App.CLI.cli_fantasia;
            App.OS.os_vend_id = Funcoes.Get_Int(os_vend_id);
            App.OS.os_vend_descr = os_vend_descr;
            App.OS.os_opft_emp_id = App.EMP.emp_id;
            App.OS.os_opft_id = Funcoes.Get_Int(os_opft_id);
            App.OS.os_opft_descr = os_opft_descr;
            App.OS.os_forma = Funcoes.Get_Int(os_forma);
            App.OS.os_fpg_descr = os_fpg_descr;
            App.OS.os_cvto_emp_id = App.EMP.emp_id;
            App.OS.os_cvto_id = Funcoes.Get_Int(os_cvto_id);
            App.OS.os_cvto_descr = os_cvto_descr;
            // Dates are stored as "dd/MM/yyyy" strings, the day-first form that Get_OS parses back
            // with DateTime.Parse.
            App.OS.os_dta_emis = Funcoes.Get_Date(this.os_dta_emis.Date, "dd/MM/yyyy");
            App.OS.os_dta_prev = Funcoes.Get_Date(this.os_dta_prev.Date, "dd/MM/yyyy");
            // Accents are removed from the free-text notes before they are stored.
            App.OS.os_obs_defeito = Funcoes.RemoverAcentuacao(this.os_obs_defeito.Text);
            App.OS.os_obs_diag = Funcoes.RemoverAcentuacao(this.os_obs_diag.Text);
            App.OS.os_obs_causa = Funcoes.RemoverAcentuacao(this.os_obs_causa.Text);
            App.OS.os_obs_solucao = Funcoes.RemoverAcentuacao(this.os_obs_solucao.Text);
            App.OS.os_obs = Funcoes.RemoverAcentuacao(this.os_obs.Text);
            App.OS.os_os_id = Funcoes.Get_Int(this.os_os_id.Text);
            App.OS.os_nr_ctrl = os_nr_ctrl;
            App.OS.os_cto_id = Funcoes.Get_Int(this.os_cto_id.Text);
            App.OS.os_lat = _lat;
            App.OS.os_lng = _lng;
            App.OS.os_usr_id = Funcoes.Get_Int(App.USR.usr_id);
            // The registration timestamp is overwritten on every save, updates included.
            App.OS.os_dta_cad = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

            // Only new orders have their flags set to not ended and not sent, so updates keep
            // whatever flags App.OS already holds.
            if (lInserir)
            {
                App.OS.os_flg_end = "N";
                App.OS.os_flg_send = "N";
            }

            // Closing marks the order as ended. A plain save never turns an "S" end flag back to
            // "N".
            if (lClose)
            {
                App.OS.os_flg_end = "S";
            }

            // GRAVAR.
            if (lInserir)
            {
                // New orders are inserted and existing ones updated, and the call's result becomes
                // the method's return value.
                lSave = DB.Insert<OrdemServ>(ref App.OS);
            }
            else
            {
                lSave = DB.Update<OrdemServ>(ref App.OS);
            }
        }
        catch (Exception ex)
        {
            await Funcoes.Mensagem(ex.Message, "ATENÇÃO");
        }

        return lSave;
    }

    //************************************************************

    async Task SALVAR_EQPT(int _eqpt_id)
    {
        try
        {
            // CONTROLE INSERT
            if (App.OS.os_id == 0)
            {
                // The order is saved first without closing. If that save fails validation, the
                // equipment is not added.
                bool lRET = await SALVAR_OS(false);

                if (!lRET)
                {
                    return;
                }
            }

            // CONTROLE EXPORTAÇÃO
            if ((App.OS.os_flg_send == "S") && (App.USR.usr_nivel_serv == "1"))
            {
                // A level-1 user cannot add equipment to an order already flagged sent.
                await Funcoes.Mensagem("ALTERAÇÃO INVÁLIDA. ORDEM DE SERVIÇO JÁ INTEGRADA", "ATENÇÃO");
                return;
            }

            // GRAVAR - EQUIPAMENTO
            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                // An equipment item can appear only once per order, and a second add is rejected
                // with a message.
                var lEXIST = conexao.Table<OrdemServE>().Where(i => i.ose_os_id == App.OS.os_id && i.ose_eqpt_id == _eqpt_id).Count();
                if (lEXIST > 0)
                {
                    await Funcoes.Mensagem("EQUIPAMENTO JÁ EXISTE NA OS !!!", "ATENÇÃO");

                    conexao.Close();
                    return;
                }

                // Equipment details are copied into the child row, so the list can show them from
                // OrdemServE alone. An id missing from the table leaves EQPT null, and the
                // initializer then throws into the catch.
                var EQPT = conexao.Table<Equipamento>().FirstOrDefault(X => X.eqpt_id == _eqpt_id);

                OrdemServE newRecord = new OrdemServE
                {
                    ose_os_id = App.OS.os_id,
                    ose_eqpt_id = EQPT.eqpt_id,
                    eqpt_descr = EQPT.eqpt_descr,
                    eqpt_nr_pat = EQPT.eqpt_nr_pat,
                    eqpt_placa = EQPT.eqpt_placa,
                    eqpt_chassi = EQPT.eqpt_chassi,
                };
                DB.Insert<OrdemServE>(ref newRecord);

                // DISPARA A ATULIZAÇÃO DA OS
                await ATUALIZAR_EQPT();
                // The search field is cleared only after a successful add and list refresh.
                this.edEQPT_DESCR.Text = "";
            }

        }
        catch (Exception ex) {
            Funcoes.Aviso(ex.Message);
        }
    }

    //************************************************************

    async Task EXCLUIR_EQPT()
    {
        try
        {
            // CONTROLE EXPORTAÇÃO
            if ((App.OS.os_flg_send == "S") && (App.USR.usr_nivel_serv == "1"))
            {
                await Funcoes.Mensagem("EXCLUSÃO INVÁLIDA. ORDEM DE SERVIÇO JÁ INTEGRADA !!!", "ATENÇÃO");
                return;
            }

            // EXCLUIR
            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                // Iterates the rows that ATUALIZAR_EQPT last bound to lstOSE and deletes only
                // those ticked through _flag. Any exception in this method is swallowed without a
                // message.
                foreach (object item in this.lstOSE.ItemsSource)
                {
                    OrdemServE obj = item as OrdemServE;
                    if (obj._flag)
                    {
                        DB.Delete<OrdemServE>(ref obj);
                    }
                }

                // FECHA ARQUIVO
                conexao.Close();
            }

            await ATUALIZAR_EQPT();
        }
        catch (Exception)
        {
        }
    }

    //************************************************************

    async Task CONFIRMAR_EQPT()
    {
        try
        {
            // CONTROLE EXPORTAÇÃO
            if ((App.OS.os_flg_send == "S") && (App.USR.usr_nivel_serv == "1"))
            {
                await Funcoes.Mensagem("CONFIRMAÇÃO INVÁLIDA. ORDEM DE SERVIÇO JÁ INTEGRADA !!!", "ATENÇÃO");
                return;
            }

            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                foreach (object item in this.lstOSE.ItemsSource)
                {
                    OrdemServE obj = item as OrdemServE;
                    // Every listed row is written back, ticked or not, carrying any edits held by
                    // the bound items.
                    DB.Update<OrdemServE>(ref obj);
                }

                // FECHA ARQUIVO
                conexao.Close();
            }

            // DISPARA A ATULIZAÇÃO DA OS
            await ATUALIZAR_EQPT();

        }
        catch (Exception )
        {
        }
    }

    //************************************************************

    async Task ATUALIZAR_EQPT()
    {
        try
        {
            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                // The whole table is read and then filtered in memory by the current order id.
                List<OrdemServE> tb = conexao.Table<OrdemServE>().ToList();
                tb = tb.Where(i => i.ose_os_id == App.OS.os_id).ToList();

                this.lstOSE.ItemsSource = tb;
            }

        }
        catch (Exception ex)
        {
            await Funcoes.Mensagem(ex.Message, "ATENÇÃO");
        }
    }

    //************************************************************

    async Task CONFIRMAR_ACAO()
    {
        try
        {
            // CONTROLE INSERT
            if (App.OS.os_id == 0)
            {
                // As for equipment and labour, the action rows need a stored parent id.
                if (!await SALVAR_OS(false))
                {
                    return;
                }
            }

            // CONTROLE EXPORTAÇÃO
            if (App.OS.os_flg_send == "S" && App.USR.usr_nivel_serv == "1")
            {
                await Funcoes.Mensagem("CONFIRMAÇÃO INVÁLIDA. ORDEM DE SERVIÇO JÁ INTEGRADA !!!", "ATENÇÃO");
                return;
            }

            // ZERA DETALHE
            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                // Detail rows are replaced as a set. Every stored row for the order is deleted,
                // then rows are recreated from the ticked items in the four lists, so an unticked
                // item disappears after confirming.
                List<OrdemServD> objFV = conexao.Table<OrdemServD>().Where(x => x.osd_os_id == App.OS.os_id).ToList();

                DB.DeleteAll<OrdemServD>(ref objFV);
            }

            // DEFEITO
            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                // Each item must be a TabGen, since the foreach casts it. The osd_tb_tipo tag
                // tells the four kinds of detail apart within one table.
                foreach (TabGen obj in lstDEFEITO.ItemsSource)
                {
                    if (obj._flag)
                    {
                        OrdemServD newRecord = new OrdemServD
                        {
                            osd_os_id = App.OS.os_id,
                            osd_tb_tipo = "OS_DEFEITO",
                            osd_tb_id = obj.tb_id,
                            osd_usr_id = Funcoes.Get_Int(App.USR.usr_id),
                            osd_dta_cad = DateTime.Now.ToString("dd/MM/yyyy"),
                        };
                        DB.Insert<OrdemServD>(ref newRecord);
                    }
                }
            }

            // DIAGNOSTICO
            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                // Same pattern as the defect block, tagged OS_DIAG.
                foreach (TabGen obj in lstDIAG.ItemsSource)
                {
                    if (obj._flag)
                    {
                        OrdemServD newRecord = new OrdemServD
                        {
                            osd_os_id = App.OS.os_id,
                            osd_tb_tipo = "OS_DIAG",
                            osd_tb_id = obj.tb_id,
                            osd_usr_id = Funcoes.Get_Int(App.USR.usr_id),
                            osd_dta_cad = DateTime.Now.ToString("dd/MM/yyyy"),
                        };
                        DB.Insert<OrdemServD>(ref newRecord);
                    }
                }
            }

            // CAUSA
            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                // Same pattern, tagged OS_CAUSA.
                foreach (TabGen obj in lstCAUSA.ItemsSource)
                {
                    if (obj._flag)
                    {
                        OrdemServD newRecord = new OrdemServD
                        {
                            osd_os_id = App.OS.os_id,
                            osd_tb_tipo = "OS_CAUSA",
                            osd_tb_id = obj.tb_id,
                            osd_usr_id = Funcoes.Get_Int(App.USR.usr_id),
                            osd_dta_cad = DateTime.Now.ToString("dd/MM/yyyy"),
                        };
                        DB.Insert<OrdemServD>(ref newRecord);
                    }
                }
            }

            // SOLUCAO
            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                // Same pattern, tagged OS_SOLUCAO.
                foreach (TabGen obj in lstSOLUCAO.ItemsSource)
                {
                    if (obj._flag)
                    {
                        OrdemServD newRecord = new OrdemServD
                        {
                            osd_os_id = App.OS.os_id,
                            osd_tb_tipo = "OS_SOLUCAO",
                            osd_tb_id = obj.tb_id,
                            osd_usr_id = Funcoes.Get_Int(App.USR.usr_id),
                            osd_dta_cad = DateTime.Now.ToString("dd/MM/yyyy"),
                        };
                        DB.Insert<OrdemServD>(ref newRecord);
                    }
                }
            }

        }
        catch (Exception ex)
        {
            await Funcoes.Mensagem(ex.Message, "ATENÇÃO");
        }
    }

    //************************************************************

    async Task SALVAR_MAOB(int _maob_id, double _qtde, double _vlr_unit)
    {
        try
        {
            // CONTROLE INSERT
            if (App.OS.os_id == 0)
            {
                // The order is created first when it has no id yet, so the labour row has a
                // parent. A failed save ends here.
                bool lRET = await SALVAR_OS(false);

                if (!lRET)
                {
                    return;
                }
            }

            // CONTROLE EXPORTAÇÃO
            if ((App.OS.os_flg_send == "S") && (App.USR.usr_nivel_serv == "1"))
            {
                // A level-1 user cannot change labour on an order already flagged sent.
                await Funcoes.Mensagem("ALTERAÇÃO INVÁLIDA. ORDEM DE SERVIÇO JÁ INTEGRADA", "ATENÇÃO");
                return;
            }

            // GRAVAR - ELIMINA TODOS QUE FOREM IGUAIS, DEPOIS INSERE NOVAMENTE
            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                // Any row with the same order and labour id is removed before inserting, so each
                // labour type appears at most once per order with the latest quantity and price.
                OrdemServM delRecord = conexao.Table<OrdemServM>().Where(i => i.osm_os_id == App.OS.os_id && i.osm_maob_id == _maob_id).FirstOrDefault();
                DB.Delete<OrdemServM>(ref delRecord);

                // The labour description is copied from MaoObra into the child row for display.
                MaoObra MAOB = conexao.Table<MaoObra>().FirstOrDefault(X => X.maob_id == _maob_id);

                // The item value is quantity times unit price. For example, 2.5 at 40.0 gives
                // 100.0.
                OrdemServM newRecord = new OrdemServM
                {
                    osm_os_id = App.OS.os_id,
                    osm_maob_id = MAOB.maob_id,
                    maob_descr = MAOB.maob_descr,
                    osm_qtde = _qtde,
                    osm_vlr_unit = _vlr_unit,
                    osm_vlr_item = (_qtde * _vlr_unit),
                    osm_usr_id = Funcoes.Get_Int(App.USR.usr_id),
                    osm_dta_cad = DateTime.Now.ToString("dd/MM/yyyy"),
                };
                DB.Insert<OrdemServM>(ref newRecord);
            }

            // DISPARA A ATULIZAÇÃO DA OS
            await ATUALIZAR_MAOB();

        }
        catch (Exception ex) {
            Funcoes.Aviso(ex.Message);
        }
    }

    //************************************************************

    async Task EXCLUIR_MAOB()
    {
        try
        {
            // CONTROLE EXPORTAÇÃO
            if ((App.OS.os_flg_send == "S") && (App.USR.usr_nivel_serv == "1"))
            {
                await Funcoes.Mensagem("EXCLUSÃO INVÁLIDA. ORDEM DE SERVIÇO JÁ INTEGRADA !!!", "ATENÇÃO");
                return;
            }

            // EXCLUIR
            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                // Only rows ticked through _flag in the currently bound lstOSM list are deleted.
                // Any exception in this method is swallowed without a message.
                foreach (object item in this.lstOSM.ItemsSource)
                {
                    OrdemServM obj = item as OrdemServM;
                    if (obj._flag)
                    {
                        DB.Delete<OrdemServM>(ref obj);
                    }
                }

                // FECHA ARQUIVO
                conexao.Close();
            }

            await ATUALIZAR_MAOB();
        }
        catch (Exception)
        {
        }
    }

    //************************************************************

    async Task ATUALIZAR_MAOB()
    {
        try
        {
            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                // The whole labour table is read and then filtered in memory by the current order
                // id.
                List<OrdemServM> tb = conexao.Table<OrdemServM>().ToList();
                tb = tb.Where(i => i.osm_os_id == App.OS.os_id).ToList();

                this.lstOSM.ItemsSource = tb;

                // The total is recomputed after each labour reload, keeping in step the value that
                // SALVAR_OS checks on close. Any exception here is swallowed.
                await TOTALIZAR_OS();
            }
        }
        catch (Exception)
        {
        }
    }

    //****************************************************************
}
