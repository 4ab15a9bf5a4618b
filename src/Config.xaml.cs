/*
 * Loads the stored base URL, timeout and theme preferences into this page's controls, applies the
 * stored theme, and wires two buttons. The save button runs AVANCAR, which requires a selected
 * URL, writes all three preferences back, reapplies the theme and closes the page. The other
 * button runs RECRIAR_BASE, which calls DB.CreateDatabase only after the user confirms a data-loss
 * warning.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

namespace ZenroRix;

public partial class Config : ContentPage
{

    StringBuilder sbSQL = new StringBuilder();
    List<ProdutoConsignado> lstProd = new List<ProdutoConsignado>();
    List<EstoqueConsignado> lstESTQ = new List<EstoqueConsignado>();
    TenantService _tenant = ZenroRix.Aplicacao.Funcoes.GetAmbiente();
    DataService _db = new DataService();


    public Config()
	{
		InitializeComponent();
        try
        {
            //Configuração 🛠
            ZenroRix.Aplicacao.Funcoes.PosicionaPicker(cboURL, Preferences.Default.Get("ZenroRix:UrlBase", ""));
            // A timeout of 300 is shown when none has been stored yet. It is edited as text and
            // parsed back with Funcoes.Get_Int on save.
            this.edTIMEOUT.Text= Preferences.Default.Get("ZenroRix:TimeOut", 300).ToString();
            ZenroRix.Aplicacao.Funcoes.PosicionaPicker(cboTEMA, Preferences.Default.Get("ZenroRix:AppTheme", ""));
            // Only the exact labels "Modo Claro" and "Modo Escuro" change UserAppTheme. Any other
            // selection leaves the current theme as it is.
            if (cboTEMA.SelectedItem != null)
            {
                if (cboTEMA.SelectedItem.ToString() == "Modo Claro") { Application.Current.UserAppTheme = AppTheme.Light; }
                if (cboTEMA.SelectedItem.ToString() == "Modo Escuro") { Application.Current.UserAppTheme = AppTheme.Dark; }
            }
            ToolTipProperties.SetText(btNext, "Clique em SALVAR para Confirmar sua Configuração");
            // Both handlers are attached once, here in the constructor.
            btNext.Clicked += async (s, e) =>
            {
                await AVANCAR();
            };

            ToolTipProperties.SetText(btConfig, "Criar/Recriar Base de Dados do App");
            btConfig.Clicked += async (s, e) =>
            {
                await RECRIAR_BASE();
            };
        }
        catch (Exception ex)
        {

        }

    }

    private async Task AVANCAR()
    {
        try
        {
            if (this.cboURL.SelectedItem == null) { await Funcoes.Mensagem("SELECIONE URL !", "ATENÇÃO");  return; }
            // With no theme selected an empty string is stored. That is the value the constructor
            // passes to PosicionaPicker on the next load.
            String _URL = this.cboURL.SelectedItem.ToString(),_TEMA=this.cboTEMA.SelectedItem?.ToString() ?? "";
            Int32 _TIMEOUT = Funcoes.Get_Int(this.edTIMEOUT.Text);
            Preferences.Default.Set("ZenroRix:UrlBase", _URL);
            Preferences.Default.Set("ZenroRix:TimeOut", _TIMEOUT);
            Preferences.Default.Set("ZenroRix:AppTheme", _TEMA);
            // Repeats the constructor's theme mapping so the saved choice takes effect before the
            // page closes.
            if (cboTEMA.SelectedItem != null)
            {
                if (cboTEMA.SelectedItem.ToString() == "Modo Claro") { Application.Current.UserAppTheme = AppTheme.Light; }
                if (cboTEMA.SelectedItem.ToString() == "Modo Escuro") { Application.Current.UserAppTheme = AppTheme.Dark; }
            }
            await Funcoes.Mensagem("AMBIENTE SALVO !", "ATENÇÃO");
            await Navigation.PopAsync();
        }
        catch (Exception ex)
        {

        }
    }

    private async Task RECRIAR_BASE()
    {
        try
        {
            if (await Funcoes.Sn("CRIAR BASE DE DADOS", "Essa Ação Recria o Banco de Dados do App.\nTodos os Dados Atuais serão perdidos\n\nCONFIRMA CRIAR/RECRIAR BANCO DE DADOS?") == true)
            {
                // A message appears only when the call returns true. Exceptions fall through to
                // the catch below, which shows their text.
                if (DB.CreateDatabase() == true) { await Funcoes.Mensagem("BANCO DE DADOS CRIADO COM SUCESSO !!!", "ATENÇÃO"); }
            }
        }
        catch (Exception ex)
        {
            await Funcoes.Mensagem("ERRO AO CRIAR BANCO DE DADOS:\n" + ex.Message, "ATENÇÃO");
        }
    }
}
