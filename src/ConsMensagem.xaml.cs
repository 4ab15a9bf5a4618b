/*
 * Shows the locally stored messages in a list built entirely in code, and marks a message as read
 * when it is tapped. The constructor builds the title and the templated ListView, then loads rows
 * through Get_MSG, which shows only unread messages unless the page was opened with lTodas set.
 * Selecting a row updates it locally, sends it to the server through Enviar_Mensagem, shows the
 * server's reply and reloads the list, so in unread mode the message just read drops out.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace ZenroRix;

public partial class ConsMensagem : ContentPage
{
	private Label lbTIT;
    private ListView lstMSG;
    /// <summary>
    /// When false, Get_MSG keeps only unread messages; set once from the constructor argument.
    /// </summary>
    bool lAll;

    DataService _db = new DataService();
    public ConsMensagem(bool lTodas = false)
	{
		Title = "Mensagens";
		try
		{
            lAll = lTodas;
            lbTIT = new Label
            {
                Text = "MENSAGENS",
                Margin = new Thickness(0, 5, 5, 20),
                FontAttributes = FontAttributes.Bold
            };

            // *** DEFINIR ITEM_TEMPLATE *******
            lstMSG = new ListView();
            // Each row shows date and time side by side in two equal columns, with the message
            // text below them.
            lstMSG.ItemTemplate = new DataTemplate(() =>
            {
                var temp_stack = new VerticalStackLayout
                {
                    Spacing = 5,
                    Padding = new Thickness(5)
                };
                var lbData = new Label 
                { 
                    FontAttributes = FontAttributes.Bold
                };
                lbData.SetBinding(Label.TextProperty, "msg_data");
                var lbHora = new Label
                {
                    HorizontalOptions = LayoutOptions.End
                };
                lbHora.SetBinding(Label.TextProperty, "message_time");

                var lbTexto = new Label();
                lbTexto.SetBinding(Label.TextProperty, "msg_texto");
                var tb_item = new Grid()
                {
                    Padding = new Thickness(0),
                    RowDefinitions =
                {
                    new RowDefinition
                   {
                   }
                },
                    ColumnDefinitions =
                {
                       new ColumnDefinition{ Width = new GridLength(2, GridUnitType.Star) },
                       new ColumnDefinition{ Width = new GridLength(2, GridUnitType.Star) }
                }
                };
                tb_item.Add(lbData, 0, 0);
                tb_item.Add(lbHora, 1, 0);

                var tb_item_msg = new Grid()
                {
                    Padding = new Thickness(0),
                    RowDefinitions =
                {
                    new RowDefinition
                   {
                   }
                },
                    ColumnDefinitions =
                {
                       new ColumnDefinition{ Width = new GridLength(2, GridUnitType.Star) }
                }
                };

                tb_item_msg.Add(lbTexto, 0, 0);

                temp_stack.Children.Add(tb_item);
                temp_stack.Children.Add(tb_item_msg);

                var border = new Border();
                // The row background binds to flag_cor on each message, so the color comes from
                // the data.
                border.SetBinding(Border.BackgroundColorProperty, "flag_cor");
                border.Content = temp_stack;

                return new ViewCell { View = border };

            });
            lstMSG.ItemSelected += OnSelection;

			Content = new ScrollView
            {
                Content = new VerticalStackLayout
                {
                    Margin = new Thickness(10),
                    Padding = new Thickness(5),
                    Spacing = 10,
                    Children = { lbTIT, lstMSG }
                }
            };

            // Called without awaiting; the list fills once the local read finishes.
            Get_MSG();

        }
		catch (Exception) {}      
	}

    /// <summary>
    /// *** GET MENSAGENS LOCAL
    /// </summary>
    /// <returns></returns>
    public async Task Get_MSG()
    {
        try
        {
            var msgs = DB.GetTable<Mensagem>().ToList();
            if (!lAll)
            {
                // Unread messages carry msg_lida "N"; OnSelection sets "S", which removes them
                // from this filtered view.
                msgs = msgs.Where(x => x.msg_lida == "N").ToList();
            }
            // Newest messages come first, ordered by registration date.
            msgs = msgs.OrderByDescending(o => o.msg_dta_cad).ToList();
            lstMSG.ItemsSource = msgs;
        }
        catch (Exception ex) { await Funcoes.Aviso(ex.Message, "ATENÇÃO"); }
    }

    /// <summary>
    /// ***SELECIONAR ITEM DA LISTA
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void OnSelection(object sender, SelectedItemChangedEventArgs e)
    {
        // Nothing to do when no item is selected, such as when the selection is cleared.
        if (e.SelectedItem == null)
            return;

        Mensagem mensg = e.SelectedItem as Mensagem;
        // The read flag is saved locally before the send, so it stays "S" whatever the server
        // replies.
        mensg.msg_lida = "S";
        DB.Update(ref mensg);
        StatusService ret = new StatusService();
       ret = await _db.Enviar_Mensagem(mensg);
        // The server's message is shown for either status, and the list is reloaded afterwards.
        if (ret.status == "true")
        {
            await Funcoes.Mensagem(ret.message, "ATENÇÃO");
        }
        else
        {
            await Funcoes.Mensagem(ret.message, "ATENÇÃO");
        }
        await Get_MSG();
    }
}
