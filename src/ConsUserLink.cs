/*
 * Shows the UserLink rows stored in the app's local SQLite database as a searchable list, and
 * opens a row's URL in the browser when it is tapped. The constructor builds the page and loads
 * the list once. Typing in the search bar or pressing the refresh toolbar item reloads it through
 * CONSULTAR. Get_Obj reads the whole table, filters it in memory by description, sorts it and
 * assigns it to the list view.
 */
using System;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using System.Collections.Generic;
using SQLite;


namespace ZenroRix;

public class ConsUserLink : ContentPage
{
    private ActivityIndicator aiPROG;
    private Label lbEMP;
    private ToolbarItem btREFRESH;
    private SearchBar edFIND;
    private ListView lstOBJ;

	public ConsUserLink()
	{
        aiPROG = new ActivityIndicator
        {
            IsVisible = false,
            IsRunning = false
        };

        edFIND = new SearchBar
        {
            Text = "",
            Placeholder = "Pesquisar",
            FontSize = 16,
        };
        Title = "Links Disponíveis";

        lbEMP = new Label { Text = App.TenantId, Margin = new Thickness(10, 5, 10, 5), FontAttributes = FontAttributes.Bold };

        
        btREFRESH = new ToolbarItem
        {
            Text = "",
            IconImageSource = "refresh.png"
        };
        btREFRESH.Clicked += BtREFRESH_Clicked;
        ToolbarItems.Add(btREFRESH);

        edFIND.TextChanged += EdFIND_TextChanged;


        lstOBJ = new ListView();
        // Each row binds lnk_descr and lnk_url by property name into a two-row grid, with the
        // description above the URL.
        lstOBJ.ItemTemplate = new DataTemplate(() =>
        {
            Frame FrmCard = new Frame

            {
            };

            Label lblDescr = new Label
            {
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
            };
            lblDescr.SetBinding(Label.TextProperty, "lnk_descr");
            Label lblUrl = new Label { FontSize = 11,
            };
            lblUrl.SetBinding(Label.TextProperty, "lnk_url");

            Grid grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(),
                    new RowDefinition()
                }
            };
            grid.Add(lblDescr, 0, 0);
            grid.Add(lblUrl, 0, 1);

            StackLayout main = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 2,
                Children =
                     {
                         new StackLayout
                         {
                            Margin = new Thickness(5),
                             Children =
                             {
                                 grid
                             }
                         },

                     }
            };

            FrmCard.Content = main;
            return new ViewCell { View = FrmCard };

        });
        // The tapped row is read from SelectedItem rather than the event args. A tap with no
        // selection, or an item that is not a UserLink, opens nothing.
        lstOBJ.ItemTapped += async (s, e) =>
        {
            if ((s as ListView).SelectedItem == null) return;

            var posicao = (s as ListView).SelectedItem as UserLink;

            // A lnk_url that is not an absolute URI does not open the browser.
            if (!Uri.TryCreate(posicao?.lnk_url, UriKind.Absolute, out var destino) || destino.IsFile) return;
            // File URIs are also rejected above, so only absolute non-file URIs reach the
            // launcher.
            await Launcher.OpenAsync(destino);
        };

        ScrollView Scroll = new ScrollView();
        Content = Scroll;

        StackLayout MAIN = new StackLayout
        {
            Padding = 5,
            Children =
                 {
                    aiPROG,
                    new Label { Text = "Descrição", FontSize = 16 },
                    edFIND,
                    lstOBJ,
                 }
        };


        Scroll.Content = MAIN;

        // The first load runs with the search bar's initial empty text, so no filter is applied.
        CONSULTAR();
    }
    private void EdFIND_TextChanged(object sender, TextChangedEventArgs e)
    {
        CONSULTAR();
    }
    private void BtREFRESH_Clicked(object sender, EventArgs e)
    {
        CONSULTAR();
    }
    /// <summary>
    /// Any exception that escapes Get_Obj is discarded here, so the constructor and both event
    /// handlers never see it.
    /// </summary>
    public void CONSULTAR()
    {
        try
        {
            Get_Obj(edFIND.Text);
        }
        catch (Exception)
        {
        }
    }
    public void Get_Obj(string nome)
    {
        aiPROG.IsVisible = true;
        aiPROG.IsRunning = true;
      
        try
        {
            // The search text is uppercased, but Contains is case-sensitive. So "abc" becomes
            // "ABC" and matches "XABCY" but not "xabcy". Null text throws here and is reported by
            // the catch below.
            nome = nome.ToUpper();
            SQLiteConnection db = new SQLiteConnection(App.DatabaseLocation, true);
            List<UserLink> post = db.Table<UserLink>().ToList();
            // The filter uses the untrimmed text, so a leading space must also appear in the
            // description. A row with a null lnk_descr makes the filter throw.
            if (!Funcoes.Vazio(nome.Trim())) post = post.Where(x => x.lnk_descr.Contains(nome)).ToList();
            db.Close();
            // The rows are sorted ascending by description. This ordering is lazy and runs when
            // the list view enumerates it.
            this.lstOBJ.ItemsSource = post.OrderBy(o => o.lnk_descr);
            

        }

        catch (Exception ex)
        {
            // Any failure while loading is shown as a warning with the exception message. The
            // indicator is still switched off afterwards.
            Funcoes.Aviso(ex.Message, "ATENÇÃO");
        }
        aiPROG.IsVisible = false;
        aiPROG.IsRunning = false;

    }

}
