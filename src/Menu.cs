using System;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using System.Collections.Generic;
using SQLite;

namespace ZenroRix;

/// <summary>
/// Main menu, opened after the company choice. Lists the local MenuApp entries of the login type
/// and opens the page that an entry's mn_url names.
/// </summary>
public class Menu : ContentPage
{
    private ListView lstMENU;

    public Menu(Empresa emp)
    {
        Title = Funcoes.Get_Str(emp.emp_nome);

        // Rights of the buttons of each form, read by Funcoes.DisableButtons.
        App.APPM = DB.GetTable<AppMenu>();
        // Branch of the session (sent with the stock requests): the user's default branch of this company.
        App.FIL = DB.GetTable<Filial>().FirstOrDefault(f => f.fil_emp_id == emp.emp_id && f.fil_id == Funcoes.Get_Int(App.USR.usr_fil_default)) ?? new Filial();

        lstMENU = new ListView();
        lstMENU.ItemTemplate = new DataTemplate(() =>
        {
            Image imgICO = new Image { WidthRequest = 32, HeightRequest = 32 };
            imgICO.SetBinding(Image.SourceProperty, "mn_ico");
            Label lblDescr = new Label { FontSize = 16, FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
            lblDescr.SetBinding(Label.TextProperty, "mn_descr");

            return new ViewCell
            {
                View = new HorizontalStackLayout { Padding = 5, Spacing = 10, Children = { imgICO, lblDescr } }
            };
        });
        lstMENU.ItemTapped += async (s, e) =>
        {
            var _menu = e.Item as MenuApp;
            if (_menu == null) return;

            var _page = AbrirPagina(_menu.mn_url);
            if (_page == null)
            {
                await Funcoes.Mensagem("OPÇÃO NÃO DISPONÍVEL: " + _menu.mn_url, "ATENÇÃO");
                return;
            }
            await Navigation.PushAsync(_page);
        };

        Content = new StackLayout { Padding = 5, Children = { lstMENU } };

        try
        {
            string _tipo = Funcoes.Get_Str(App.USR.usr_tipo_login);
            lstMENU.ItemsSource = DB.GetTable<MenuApp>().Where(m => m.mn_tipo == _tipo).OrderBy(m => m.mn_ordem).ToList();
        }
        catch (Exception) { }
    }

    /// <summary>
    /// The page that a menu entry's mn_url names, or null when no page has that name.
    /// </summary>
    public static Page AbrirPagina(string mn_url)
    {
        switch (Funcoes.Get_Str(mn_url).Trim())
        {
            case "ConsCliente": return new ConsCliente();
            case "ConsClienteVis": return new ConsClienteVis();
            case "ConsPedido": return new ConsPedido();
            case "ConsOrdemServ": return new ConsOrdemServ();
            case "ConsVisita": return new ConsVisita();
            case "ConsProduto": return new ConsProduto();
            case "CatalogoProduto": return new CatalogoProduto();
            case "ColetaConsignado": return new ColetaConsignado();
            case "ConsMensagem": return new ConsMensagem();
            case "ConsUserLink": return new ConsUserLink();
            case "Integracao": return new Integracao();
            case "Preferencia": return new Preferencia();
            default: return null;
        }
    }
}
