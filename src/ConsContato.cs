/*
 * Builds a scrollable page that shows the client record held in the shared App.CLI and lets the
 * user edit its contact name, e-mail, two phone numbers and visit schedule. The constructor
 * creates the controls and wires the phone-type pickers that swap input masks. It fills the
 * schedule pickers with items whose first character is the stored code, then calls Get_CLI to draw
 * a read-only summary and copy App.CLI into the inputs. On save, GravarCONTATO may read the GPS
 * position, writes the inputs back into App.CLI and sends it through DataService.Enviar_Contato,
 * popping the page when the returned status is "true". Both methods read and write App.CLI
 * directly, so the page reflects whatever record is there when it is constructed.
 */
using ZenroRix.Services;
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using System.Collections.Generic;

using System.ComponentModel.Design;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace ZenroRix;

public class ConsContato : ContentPage
{

    /// <summary>
    /// Created once per page in the constructor and used only by GravarCONTATO to send the edited
    /// record.
    /// </summary>
    private ZenroRix.Services.DataService _db;

    /// <summary>
    /// Holds the read-only summary built by Get_CLI; it is the first child of the page's stack and
    /// is cleared and rebuilt on each Get_CLI call.
    /// </summary>
    VerticalStackLayout slCLI;
    Entry edCLI_CONTATO;
    Entry edCLI_EMAIL;
    /// <summary>
    /// The two pickers choose the phone type for the entries below them: index 0 selects the
    /// landline mask and any other index the mobile mask.
    /// </summary>
    Picker dpFONE_COM;
    Picker dpFONE_CEL;
    Entry edCLI_FONE_COM;
    Entry edCLI_FONE_CEL;
    //Agenda Cliente
    Picker cli_freq_vis;
    Picker cli_dia_vis;
    Picker cli_sem_vis;
    Entry cli_seq_vis;
    //==
    Button btSAVE;

    public ConsContato(Cliente cliente)
    {
        _db = new ZenroRix.Services.DataService();

        slCLI = new VerticalStackLayout { };

        edCLI_CONTATO = new Entry { Placeholder = "Nome de Contato" };
        edCLI_EMAIL = new Entry { Placeholder = "E-mail", Keyboard = Keyboard.Email };

        dpFONE_COM = new Picker();
        dpFONE_CEL = new Picker();
        edCLI_FONE_COM = new Entry { Placeholder = "Informe Telefone", Keyboard = Keyboard.Telephone };
        edCLI_FONE_CEL = new Entry { Placeholder = "Informe TeleFone", Keyboard = Keyboard.Telephone };

        //AGENDA DE VISITAS
        cli_freq_vis = new Picker { Title = "Frequência" };
        cli_dia_vis = new Picker { Title = "Dia de Visita" };
        cli_sem_vis = new Picker { Title = "Semana Base" };
        cli_seq_vis = new Entry { Text = "", Placeholder = "Sequência", Keyboard = Keyboard.Numeric, FontAttributes = FontAttributes.Bold };




        Title = "Editar Contato";
        btSAVE = new Button { Text = "ATUALIZAR CONTATO", ImageSource = "check.png", HeightRequest = 80 };
        // GravarCONTATO runs only when the awaited call returns true; it handles its own errors,
        // so its bool result is not inspected here.
        btSAVE.Clicked += async (sender, e) =>
        {
            if (await Funcoes.Sn("DADOS DE CONTATO", "Confirma a Atualização do Cliente?"))
            {
                await GravarCONTATO();
            }
        };

        // Phone-1 starts with the landline mask and phone-2 with the mobile one; the pickers below
        // reapply a mask and clear the text whenever the phone type changes.
        Utils.AddMask(edCLI_FONE_COM, "(XX) XXXX.XXXX", "");
        Utils.AddMask(edCLI_FONE_CEL, "(XX) X XXXX.XXXX", "");

        // Items are added in a fixed order because the SelectedIndexChanged handler relies on
        // index 0 being the landline entry.
        dpFONE_COM.Items.Clear();
        dpFONE_COM.Items.Add("TeleFone Fixo");
        dpFONE_COM.Items.Add("TeleFone Celular");
        dpFONE_COM.SelectedIndex = 0;
        // SelectedIndex is set before this handler is attached, so the initial selection clears
        // nothing; later changes reapply the mask and empty the text, discarding a number typed in
        // the old format.
        dpFONE_COM.SelectedIndexChanged += (s, e) => {
            var select = s as Picker;
            if (select.SelectedIndex == 0)
            {
                Utils.AddMask(edCLI_FONE_COM, "(XX) XXXX.XXXX", "");
                edCLI_FONE_COM.Text = "";
            } else
            {
                Utils.AddMask(edCLI_FONE_COM, "(XX) X XXXX.XXXX", "");
                edCLI_FONE_COM.Text = "";
            }
        };


        dpFONE_CEL.Items.Clear();
        dpFONE_CEL.Items.Add("TeleFone Fixo");
        dpFONE_CEL.Items.Add("TeleFone Celular");
        dpFONE_CEL.SelectedIndex = 2;
        dpFONE_CEL.SelectedIndexChanged += (s, e) => {
            var select = s as Picker;
            if (select.SelectedIndex == 0)
            {
                Utils.AddMask(edCLI_FONE_CEL, "(XX) XXXX.XXXX", "");
                edCLI_FONE_CEL.Text = "";
            }
            else
            {
                Utils.AddMask(edCLI_FONE_CEL, "(XX) X XXXX.XXXX", "");
                edCLI_FONE_CEL.Text = "";
            }
        };



        //AGENDA DE VISITAS
        cli_freq_vis = new Picker { Title = "Frequência", IsVisible = true, Margin = new Thickness(0, 0) };
        cli_dia_vis = new Picker { Title = "Dia de Visita", IsVisible = true, Margin = new Thickness(0, 0) };
        cli_sem_vis = new Picker { Title = "Semana Base", IsVisible = true, Margin = new Thickness(0, 0) };

        // Each item starts with a single-digit code followed by '.', which Get_CLI uses to
        // position the picker and GravarCONTATO reads back with Substring(0, 1); for example
        // "3.Quinzenal" is saved as 3.
        List<string> lstA3 = new List<string>();
        lstA3.Add("1.Diária");
        lstA3.Add("2.Semanal");
        lstA3.Add("3.Quinzenal");
        lstA3.Add("4.Mensal");

        cli_freq_vis.ItemsSource = lstA3;
        cli_freq_vis.SelectedIndex = 0;

        // Day codes run from 0 to 7, with 0 meaning every day, so all of them stay single digits
        // and survive the one-character read on save.
        List<string> lstA4 = new List<string>();
        lstA4.Add("0.Todos");
        lstA4.Add("1.Domingo");
        lstA4.Add("2.Segunda");
        lstA4.Add("3.Terça");
        lstA4.Add("4.Quarta");
        lstA4.Add("5.Quinta");
        lstA4.Add("6.Sexta");
        lstA4.Add("7.Sábado");

        cli_dia_vis.ItemsSource = lstA4;
        cli_dia_vis.SelectedIndex = 0;

        List<string> lstA5 = new List<string>();
        lstA5.Add("1.Primeira");
        lstA5.Add("2.Segunda");
        lstA5.Add("3.Terceira");
        lstA5.Add("4.Quarta");

        cli_sem_vis.ItemsSource = lstA5;
        cli_sem_vis.SelectedIndex = 0;
        //===========

        ScrollView svCad = new ScrollView();
        // The page content is the ScrollView, and slCad is placed inside it once the stack is
        // built.
        Content = svCad;

        StackLayout slCad = new StackLayout
        {
            Padding = 5,
            Children =
            {
                slCLI,
                
               
                new Label{Text="Nome de Contato"},
                edCLI_CONTATO,
                new Label{Text="E-mail"},
                edCLI_EMAIL,
                new Label{Text="Telefone-1"},
                dpFONE_COM,
                edCLI_FONE_COM,
                new Label{Text="Telefone-2"},
                dpFONE_CEL,
                edCLI_FONE_CEL,


                //AGENDA DE VISITAS
                new Label{Text="VISITAS" },
                cli_freq_vis,
                cli_sem_vis,
                cli_dia_vis,
                new Label{Text="Sequência" },
                cli_seq_vis,

                btSAVE
            }
        };

        svCad.Content = slCad;

        // Get_CLI must run after every control exists, because it fills the entries and pickers
        // created above.
        Get_CLI();
    }


    //=========================================================================
    private void Get_CLI()
    {
        // Any exception while building the summary or filling the inputs is caught and ignored,
        // leaving whatever was added up to that point.
        try
        {
            // Clearing first lets the summary be rebuilt without duplicating rows.
            slCLI.Children.Clear();
            // The title text is the same in all three branches; both flagged cases use a 10-unit
            // vertical margin, while the default case uses 0 and font size 22.
            if (App.CLI.cli_flg_pos == "S")
            {
                slCLI.Children.Add(new Label { Text = App.CLI.cli_id.ToString() + " " + App.CLI.cli_fantasia, Margin = new Thickness(10, 10), FontAttributes = FontAttributes.Bold });
            }
            else if (App.CLI.cli_flg_nc == "S")
            {
                slCLI.Children.Add(new Label { Text = App.CLI.cli_id.ToString() + " " + App.CLI.cli_fantasia, Margin = new Thickness(10, 10), FontAttributes = FontAttributes.Bold });
            }
            else
            {
                slCLI.Children.Add(new Label { Text = App.CLI.cli_id.ToString() + " " + App.CLI.cli_fantasia, Margin = new Thickness(10, 0), FontSize = 22, FontAttributes = FontAttributes.Bold });
            }

            // Each summary row is its own Grid with equal-width columns; vA0 puts the document
            // number on the left and the contact on the right.
            Grid vA0 = new Grid { };
            vA0.RowDefinitions.Add(new RowDefinition());
            vA0.ColumnDefinitions.Add(new ColumnDefinition());
            vA0.ColumnDefinitions.Add(new ColumnDefinition());
            slCLI.Children.Add(new Label { Text = App.CLI.cli_nome, Margin = new Thickness(10, 0) });

            // CNPJ is shown when Funcoes.Vazio reports it as not empty; otherwise CPF is shown,
            // even if it is empty as well.
            if (!Funcoes.Vazio(App.CLI.cli_cnpj))
            {
                vA0.Add(new Label { Text = "CNPJ: " + App.CLI.cli_cnpj, Margin = new Thickness(10, 0) }, 0, 0);
            }
            else
            {
                vA0.Add(new Label { Text = "CPF: " + App.CLI.cli_cpf, Margin = new Thickness(10, 0) }, 0, 0);
            }

            vA0.Add(new Label { Text = "Contato: " + App.CLI.cli_contato, Margin = new Thickness(10, 0), HorizontalOptions = LayoutOptions.End }, 1, 0);



            //EMAIL/FONE
            Grid vA1 = new Grid { };
            vA1.RowDefinitions.Add(new RowDefinition());
            vA1.ColumnDefinitions.Add(new ColumnDefinition());
            vA1.ColumnDefinitions.Add(new ColumnDefinition());
            vA1.Add(new Label { Text = "Fone-1:  " + App.CLI.cli_fone_com, Margin = new Thickness(10, 0) }, 0, 0);
            vA1.Add(new Label { Text = "Fone-2:  " + App.CLI.cli_fone_cel, Margin = new Thickness(10, 0), HorizontalOptions = LayoutOptions.End }, 1, 0);

            Grid vA2 = new Grid { };
            vA2.RowDefinitions.Add(new RowDefinition());
            vA2.ColumnDefinitions.Add(new ColumnDefinition());
            vA2.Add(new Label { Text = "Email: " + App.CLI.cli_email, Margin = new Thickness(10, 0) }, 0, 0);


            //ENDEREÇO
            Grid vA3 = new Grid { };
            vA3.RowDefinitions.Add(new RowDefinition());
            vA3.ColumnDefinitions.Add(new ColumnDefinition());
            vA3.Add(new Label { Text = $"End: {App.CLI.cli_endereco} {App.CLI.cli_nr} ", Margin = new Thickness(10, 0) }, 0, 0);

            //CIDADE/UF
            Grid vA4 = new Grid { };
            vA4.RowDefinitions.Add(new RowDefinition());
            vA4.ColumnDefinitions.Add(new ColumnDefinition());
            vA4.ColumnDefinitions.Add(new ColumnDefinition());
            vA4.ColumnDefinitions.Add(new ColumnDefinition());
            vA4.Add(new Label { Text = App.CLI.cli_bairro, Margin = new Thickness(10, 0) }, 0, 0);
            vA4.Add(new Label { Text = App.CLI.cli_cidade, Margin = new Thickness(10, 0), HorizontalOptions = LayoutOptions.Center }, 1, 0);
            vA4.Add(new Label { Text = App.CLI.cli_uf, Margin = new Thickness(10, 0), HorizontalOptions = LayoutOptions.End }, 2, 0);


            //RAMO
            Grid vR1 = new Grid { };
            vR1.RowDefinitions.Add(new RowDefinition());
            vR1.ColumnDefinitions.Add(new ColumnDefinition());
            vR1.ColumnDefinitions.Add(new ColumnDefinition());
            vR1.Add(new Label { Text = App.CLI.cli_seg_descr + " ", Margin = new Thickness(10, 0) }, 0, 0);
            vR1.Add(new Label { Text = $"{App.CLI.cli_ratv_descr} ", Margin = new Thickness(10, 0), HorizontalTextAlignment = TextAlignment.End }, 1, 0);

            // The grids are appended after the title and name labels, giving the order
            // document/contact, phones, e-mail, address, district/city/state, segment/activity.
            slCLI.Add(vA0);

            slCLI.Add(vA1);
            slCLI.Add(vA2);
            slCLI.Add(vA3);
            slCLI.Add(vA4);

            slCLI.Add(vR1);

            //=== CAMPOS
            edCLI_CONTATO.Text = App.CLI.cli_contato;
            edCLI_EMAIL.Text = App.CLI.cli_email;
            edCLI_FONE_COM.Text = App.CLI.cli_fone_com;
            edCLI_FONE_CEL.Text = App.CLI.cli_fone_cel;

            //sAGENDA
            Funcoes.PosicionaPicker(cli_freq_vis, ".", Funcoes.Get_Str(App.CLI.cli_freq_vis));
            // Each picker is passed the stored number as text together with the '.' that separates
            // each item's code from its label.
            Funcoes.PosicionaPicker(cli_dia_vis, ".", Funcoes.Get_Str(App.CLI.cli_dia_vis));
            Funcoes.PosicionaPicker(cli_sem_vis, ".", Funcoes.Get_Str(App.CLI.cli_sem_vis));
            cli_seq_vis.Text = Funcoes.Get_Str(App.CLI.cli_seq_vis);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Saves the edited contact in this order: coordinates, copying the fields into App.CLI, the
    /// update call, the remote send, then navigation or a message. An error at any step shows
    /// ex.Message and keeps the page open.
    /// </summary>
    public async Task<bool> GravarCONTATO()
    {
        var _ret = false;
        try
        {
            // The coordinates default to the stored ones, so on a platform other than Android, or
            // with a null GPS reading, the previous position is kept.
            double _lat = App.CLI.cli_lat;
            double _lng = App.CLI.cli_lng;

            // Medium accuracy with a 5-second timeout limits how long the save waits for a
            // position fix.
            var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(5));

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                var location = await Geolocation.GetLocationAsync(request);
                if (location != null)
                {
                    _lat = location.Latitude;
                    _lng = location.Longitude;
                }
                else
                {
                    // A missing fix only produces a warning; saving continues with the stored
                    // coordinates.
                    Funcoes.Aviso("POSIÇÃO GPS NÃO COLETADA !!!");
                }
            }

            App.CLI.cli_lat = _lat;
            App.CLI.cli_lng = _lng;
            App.CLI.cli_contato = edCLI_CONTATO.Text;
            App.CLI.cli_email = edCLI_EMAIL.Text;
            App.CLI.cli_fone_com = edCLI_FONE_COM.Text;
            App.CLI.cli_fone_cel = edCLI_FONE_CEL.Text;

            //Agenda de Visitas
            App.CLI.cli_freq_vis = Funcoes.Get_Int(cli_freq_vis.SelectedItem.ToString().Substring(0, 1));
            // Only the first character of each selected item is parsed, so "5.Quinta" gives 5; the
            // codes must stay single digits for this to work.
            App.CLI.cli_dia_vis = Funcoes.Get_Int(cli_dia_vis.SelectedItem.ToString().Substring(0, 1));
            App.CLI.cli_sem_vis = Funcoes.Get_Int(cli_sem_vis.SelectedItem.ToString().Substring(0, 1));
            // The sequence comes from free numeric text converted by Funcoes.Get_Int, not from a
            // picker.
            App.CLI.cli_seq_vis = Funcoes.Get_Int(cli_seq_vis.Text);

            // The current user's id from App.USR is written onto the client before the record is
            // updated.
            App.CLI.cli_usr_id = Funcoes.Get_Int(App.USR.usr_id);
            App.CLI.cli_flg_cad = "N";
            DB.Update(ref App.CLI);

            // The popup is shown only after the update call, so it covers just the network send.
            Funcoes.ShowPopup("Aguarde. Atualizando Contato", "", true, true);

            StatusService _status = new StatusService();
            _status = await _db.Enviar_Contato(App.CLI);

            // The popup is hidden here when Enviar_Contato returns; if that call throws, the catch
            // below hides it.
            Funcoes.HidePopup();

            // Status is compared as the string "true"; on success the page is popped and then the
            // message is awaited, otherwise the page stays open with the message.
            if (_status.status == "true")
            {
                await Navigation.PopAsync();
                await Funcoes.Mensagem(_status.message, "ATENÇÃO");
            }
            else
            {
                await Funcoes.Mensagem(_status.message, "ATENÇÃO");
            }
        }
        catch (Exception ex)
        {
            // HidePopup also runs when the failure happened before the popup was shown, for
            // example during the GPS read.
            Funcoes.HidePopup();
            await Funcoes.Mensagem(ex.Message, "ATENÇÃO");
        }

        return _ret;
    }
}
