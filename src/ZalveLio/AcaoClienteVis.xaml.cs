/*
 * Builds a scrolling action page, entirely in code, for the client held in App.CLIV. The page has
 * a header with the client's id, trade name, name and CNPJ or CPF, then a column of action
 * buttons, then a block of photo buttons. The photo block is read from the local SQLite table:
 * each TabGen row of type DOC_TIPO gets its own button, and a single generic Fotos button is used
 * when there are none. Every photo button first calls GerarHashPesq, which stamps the client with
 * a per-day search hash through DB.Update, and then pushes the Foto page with the "cliv" context.
 */
using System;
using System.Linq;
using ZenroRix;
using ZenroRix.Services;
using ZenroRix.Models;
using Microsoft.Maui.ApplicationModel.Communication;
using ZenroRix.Aplicacao;
using Microsoft.Maui.Controls.Shapes;


namespace ZalveLio;

/// <summary>
/// Página de ação para visitas de clientes, que permite realizar operações como check-in, edição, pedidos e assinatura.
/// </summary>
public partial class AcaoClienteVis : ContentPage
{
    private DataService _db = new DataService();
    private StackLayout slCLI = new StackLayout();
    private StackLayout slFOTO = new StackLayout();
    private Button btCHECK;
    private Button btEDIT;
    private Button btPEDC;
    private Button btPHOTO;
    private Button btSIGN;
    private Button btFILE;

    /// <summary>
    /// Inicializa uma nova instância da página de ação para visitas de clientes.
    /// </summary>
    public AcaoClienteVis()
    {
        Title = "Ação Visitas";

        // Every branch on cli_flg_vis adds the same bold header, the id followed by the trade
        // name, as the first child of slCLI.
        if (App.CLIV.cli_flg_vis == "S")
        {
            slCLI.Add(
            new Label
            {
                Text = App.CLIV.cli_id + " " + App.CLIV.cli_fantasia,
                Margin = new Thickness(10, 10),
                FontAttributes = FontAttributes.Bold,
            });

        }
        else if (App.CLIV.cli_flg_vis == "C")
        {
            slCLI.Add(
            new Label
            {
                Text = App.CLIV.cli_id + " " + App.CLIV.cli_fantasia,
                Margin = new Thickness(10, 10),
                FontAttributes = FontAttributes.Bold,
            });

        }
        else
        {
            slCLI.Add(
            new Label
            {
                Text = App.CLIV.cli_id + " " + App.CLIV.cli_fantasia,
                Margin = new Thickness(10, 10),
                FontAttributes = FontAttributes.Bold,

            });

        }

        // The grid has one row and two equal star columns, and the document label below always
        // goes in cell (0,0).
        var gridCLI = new Grid();
        gridCLI.RowDefinitions.Add(new RowDefinition());
        gridCLI.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        gridCLI.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        // The name label is added before gridCLI is appended further down, so the header order is:
        // id and trade name, then name, then CNPJ or CPF.
        slCLI.Add(
        new Label
        {
            Text = App.CLIV.cli_nome,
            Margin = new Thickness(10, 0),
        });

        // CNPJ is shown whenever Funcoes.Vazio reports it non-empty; otherwise the CPF label takes
        // the same cell, even if the CPF itself is empty.
        if (!Funcoes.Vazio(App.CLIV.cli_cnpj))
        {
            gridCLI.Add(
                new Label
                {
                    Text = "CNPJ: " + @App.CLIV.cli_cnpj,
                    Margin = new Thickness(10, 0),
                }, 0, 0);
        }
        else
        {
            gridCLI.Add(
                new Label
                {
                    Text = "CPF: " + @App.CLIV.cli_cpf,
                    Margin = new Thickness(10, 0),
                }, 0, 0);
        }

        slCLI.Add(gridCLI);

        // Every action button stacks its image above the text with zero spacing, and each
        // AutomationId matches the button's field name.
        btCHECK = new Button
        {
            AutomationId = "btCHECK",
            Text = "Visitar",
            ImageSource = "visita.png",
            Padding = new Thickness(10, 20),
            ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Top, 0)
        };

        btEDIT = new Button
        {
            AutomationId = "btEDIT",
            Text = "Editar",
            ImageSource = "cliente.png",
            Padding = new Thickness(10, 20),
            ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Top, 0)
        };

        btPEDC = new Button
        {
            AutomationId = "btPEDC",
            Text = "Pedido",
            ImageSource = "pedido.png",
            Padding = new Thickness(10, 20),
            ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Top, 0)
        };

        btSIGN = new Button
        {
            AutomationId = "btSIGN",
            Text = "Assinar",
            ImageSource = "edit.png",
            Padding = new Thickness(10, 20),
            ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Top, 0)
        };

        btPHOTO = new Button
        {
            AutomationId = "btPHOTO",
            Text = "Fotos",
            ImageSource = "camera.png",
            Padding = new Thickness(10, 20),
            ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Top, 0)
        };

        btFILE = new Button
        {
            AutomationId = "btFILE",
            Text = "Anexos",
            ImageSource = "camera.png",
            Padding = new Thickness(10, 20),
            ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Top, 0)
        };

        // Any exception from opening or reading the database is swallowed. In that case nothing is
        // added to slFOTO after the failure point, including the generic photo button.
        try
        {
            using (var db = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                // Only rows whose tb_tipo is exactly "DOC_TIPO" become document buttons; each
                // button is labelled and routed by its tb_descr.
                var lMOV = db.Table<TabGen>().Where(t => t.tb_tipo == "DOC_TIPO").ToList();
                foreach (TabGen _lnk in lMOV)
                {

                    // A single matching row is enough to hide the generic button, because this
                    // runs once per row. With zero rows it stays visible.
                    btPHOTO.IsVisible = false;

                    var btMOV = new Button
                    {
                        Text = _lnk.tb_descr,
                        ImageSource = "camera.png",
                        Padding = new Thickness(10, 20),
                        ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Top, 0)
                    };

                    slFOTO.Add(btMOV);
                    // foreach gives each iteration its own _lnk, so each handler opens Foto with
                    // its own row's description.
                    btMOV.Clicked += async (sender, e) =>
                    {
                        GerarHashPesq();
                        await Navigation.PushAsync(new Foto("cliv", _lnk.tb_descr));
                    };
                }

                // The generic Fotos button is added to the photo block only when no DOC_TIPO row
                // was found.
                if (btPHOTO.IsVisible)
                {
                    slFOTO.Add(btPHOTO);
                }
            }
        }
        catch (Exception)
        {
        }

        // btPHOTO and the document buttons live in slFOTO, not here, so only these five buttons
        // are passed to Funcoes.DisableButtons.
        var opcoes = new VerticalStackLayout
        {
            Spacing = 10,

            Children = {
                btCHECK, btEDIT, btPEDC, btSIGN, btFILE
            }
        };
        Funcoes.DisableButtons(opcoes, "AcaoClienteVis");

        btCHECK.Clicked += async (s, e) =>
        {

        };

        btEDIT.Clicked += async (s, e) =>
        {
            await Navigation.PushAsync(new EditarClienteVis(""));
        };

        // This handler only replaces App.PEDC with a new PedCol; it pushes no page.
        btPEDC.Clicked += (s, e) =>
        {
            App.PEDC = new PedCol();
        };

        btSIGN.Clicked += async (s, e) =>
        {
            await Navigation.PushAsync(new Foto("cliv", $"Assinatura{App.CLIV}"));
        };

        btPHOTO.Clicked += async (sender, e) =>
        {
            GerarHashPesq();
            await Navigation.PushAsync(new Foto("cliv", "Geral"));
        };

        btFILE.Clicked += async (sender, e) =>
        {
            await Navigation.PushAsync(new ZenroRix.FilePicker("cliv"));
        };

        // The scroll view becomes the page content now, and its inner layout is attached at the
        // end of the constructor.
        var scrollView = new ScrollView();
        Content = scrollView;

        // Children are stacked top to bottom: client header, action buttons, photo block.
        var layout = new StackLayout
        {
            Padding = new Thickness(10, 10, 10, 10),

            Children = {

                slCLI,
                opcoes,
                slFOTO
            }

        };

        scrollView.Content = layout;

    }

    /// <inheritdoc/>
    protected override void OnAppearing()
    {
        base.OnAppearing();

    }

    /// <summary>
    /// Gera e armazena o hash de pesquisa para o cliente atual.
    /// </summary>
    protected void GerarHashPesq()
    {
        try
        {
            // The hash is the client's guid, an underscore, then the current local date as
            // two-digit day, two-digit month and four-digit year with no separators. The value
            // therefore changes once per day.
            var _hash = App.CLIV.cli_guid + "_" + DateTime.Now.ToString("ddMMyyyy");
            var track = App.CLIV;
            track.cli_hash_pesq = _hash;
            // App.CLIV is replaced with track only when DB.Update returns true. If the update
            // fails or throws, the error is swallowed and the caller still navigates.
            if (DB.Update(ref track))
            {
                App.CLIV = track;

            };
        }
        catch (Exception) { }

    }
}
