/*
 * Edits one customer-visit record held in App.CLIV through a tabbed form: four fixed tabs built in
 * the constructor, plus extra tabs generated from FormCfg rows. The constructor lays out the
 * controls, applies masks, fills the pickers from SQLite lookup tables, builds the custom tabs and
 * copies App.CLIV into the controls. OnAppearing then either starts a blank record or reloads the
 * form. SALVAR validates the form, copies every control back into App.CLIV, writes it locally and,
 * for some origins, hands it to ENVIAR_VISITA for upload. CNPJ and CEP entries can fill the form
 * from remote lookups, and a filled RFB opening date locks the fields that lookup supplies.
 */
using System.Globalization;
using System.Net;
using System.Text;
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json;

namespace ZenroRix;


/// <summary>
/// App.CLIV must be set before construction. The title, the custom field values and the initial
/// form contents are all read from it, and every save writes back into that same shared object.
/// </summary>
public class EditarClienteVis : TabbedPage
{
    /// <summary>
    /// _db is used only by ENVIAR_VISITA to upload the record. Every local read and write opens its
    /// own SQLite connection instead.
    /// </summary>
    DataService? _db = new DataService();

    Microsoft.Maui.Controls.Label lbEMP;
    /// <summary>
    /// btNEW resets the form into a new record. btSAVE runs SALVAR. btRFB runs the CNPJ lookup, but
    /// only while the switch shows Pessoa Jurídica.
    /// </summary>
    Microsoft.Maui.Controls.ToolbarItem btNEW = new() { Text = "", IconImageSource = "add.png" };
    Microsoft.Maui.Controls.ToolbarItem btSAVE = new() { Text = "SALVAR", IconImageSource = "check.png" };
    Microsoft.Maui.Controls.ToolbarItem btRFB = new() { Text = "RFB", IconImageSource = "list_add.png" };
    /// <summary>
    /// sORIGEM comes from the caller. An empty value enables the CNPJ auto-lookup and the signature
    /// check before upload. Empty or "CLI" makes SALVAR upload after saving; any other value only
    /// saves locally.
    /// </summary>
    string? sORIGEM = "";

    Microsoft.Maui.Controls.Label cli_guid = new Microsoft.Maui.Controls.Label() { Text = "", FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_nome = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Nome", MaxLength = 100, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_fantasia = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Fantasia", MaxLength = 100, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    /// <summary>
    /// Off means Pessoa Física: the CPF entry is shown and the record is saved with cli_tipo 1. On
    /// means Pessoa Jurídica: CNPJ and IE are shown and cli_tipo is saved as 2.
    /// </summary>
    Microsoft.Maui.Controls.Switch cli_tipo = new Microsoft.Maui.Controls.Switch() { IsToggled = false, HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center };
    Microsoft.Maui.Controls.Entry cli_cpf = new Microsoft.Maui.Controls.Entry() { Keyboard = Microsoft.Maui.Keyboard.Numeric, Text = "", Placeholder = "CPF", FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    /// <summary>
    /// MaxLength 18 matches the full mask "XX.XXX.XXX/XXXX-XX", which is 14 digits plus 4
    /// separators. The TextChanged handler waits for exactly this length before starting the
    /// lookup.
    /// </summary>
    Microsoft.Maui.Controls.Entry cli_cnpj = new Microsoft.Maui.Controls.Entry() { Keyboard = Microsoft.Maui.Keyboard.Numeric, Text = "", Placeholder = "CNPJ", MaxLength = 18, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_ie = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Inscrição Estadual", FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_email = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "E-mail", Keyboard = Microsoft.Maui.Keyboard.Email, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_fone_com = new Microsoft.Maui.Controls.Entry() { Keyboard = Microsoft.Maui.Keyboard.Numeric, Text = "", Placeholder = "Telefone Comercial", FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_fone_cel = new Microsoft.Maui.Controls.Entry() { Keyboard = Microsoft.Maui.Keyboard.Numeric, Text = "", Placeholder = "Telefone Celular", FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };

    /// <summary>
    /// These hidden entries carry RFB lookup results. CONSULTAR_RFB or Get_CLI fill them and SALVAR
    /// copies them into App.CLIV. They sit in the first tab's layout but are never shown. A
    /// non-empty cli_rfb_data locks editing when a record is loaded.
    /// </summary>
    Microsoft.Maui.Controls.Entry cli_rfb_sit = new Microsoft.Maui.Controls.Entry() { IsVisible = false };
    Microsoft.Maui.Controls.Entry cli_rfb_dta_sit = new Microsoft.Maui.Controls.Entry() { IsVisible = false };
    Microsoft.Maui.Controls.Entry cli_rfb_data = new Microsoft.Maui.Controls.Entry() { IsVisible = false };
    Microsoft.Maui.Controls.Entry cli_rfb_nat = new Microsoft.Maui.Controls.Entry() { IsVisible = false };
    Microsoft.Maui.Controls.Entry cli_rfb_cap = new Microsoft.Maui.Controls.Entry() { IsVisible = false };
    Microsoft.Maui.Controls.Entry cli_rfb_porte = new Microsoft.Maui.Controls.Entry() { IsVisible = false };
    Microsoft.Maui.Controls.Entry cli_rfb_qsa = new Microsoft.Maui.Controls.Entry() { IsVisible = false };
    Microsoft.Maui.Controls.Entry cli_rfb_cnae = new Microsoft.Maui.Controls.Entry() { IsVisible = false };
    Microsoft.Maui.Controls.Entry cli_rfb_cnae_sec = new Microsoft.Maui.Controls.Entry() { IsVisible = false };

    /// <summary>
    /// The commercial address block is always visible, and its CEP entry can trigger the CEP
    /// lookup. The delivery (_e) and billing (_c) blocks below start hidden and are revealed by
    /// their checkboxes.
    /// </summary>
    Microsoft.Maui.Controls.StackLayout slEND = new Microsoft.Maui.Controls.StackLayout() { IsVisible = true };
    Microsoft.Maui.Controls.Entry cli_cep = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "CEP", Keyboard = Microsoft.Maui.Keyboard.Numeric, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_logradouro = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Logradouro", MaxLength = 35, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_nr = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Número", MaxLength = 5, Keyboard = Microsoft.Maui.Keyboard.Numeric, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_compl = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Complemento", MaxLength = 40, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_bairro = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Bairro", MaxLength = 40, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_cidade = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Cidade", MaxLength = 60, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    /// <summary>
    /// Items have the form "XX-Name". SALVAR stores the first two characters, so "SP-São Paulo"
    /// saves "SP", and the default index 0 saves "AC" if the user never picks a state.
    /// </summary>
    Microsoft.Maui.Controls.Picker cli_uf = new Microsoft.Maui.Controls.Picker() { IsVisible = true, FontAttributes = FontAttributes.Bold, Items = { "AC-Acre", "AL-Alagoas", "AM-Amazonas", "AP-Amapá", "BA-Bahia", "CE-Ceará", "DF-Distrito Federal", "ES-Espírito Santo", "GO-Goiás", "MA-Maranhão", "MT-Mato Grosso", "MS-Mato Grosso do Sul", "MG-Minas Gerais", "PA-Pará", "PB-Paraíba", "PE-Pernambuco", "PI-Piauí", "RJ-Rio de Janeiro", "RN-Rio Grande do Norte", "RS-Rio Grande do Sul", "RO-Rondônia", "SC-Santa Catarina", "SP-São Paulo", "SE-Sergipe", "TO-Tocantins" } };

    Microsoft.Maui.Controls.StackLayout slEND_E = new Microsoft.Maui.Controls.StackLayout() { IsVisible = false };
    Microsoft.Maui.Controls.Entry cli_cep_e = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "CEP", Keyboard = Microsoft.Maui.Keyboard.Numeric, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_logradouro_e = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Logradouro", FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_nr_e = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Número", Keyboard = Microsoft.Maui.Keyboard.Numeric, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_compl_e = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Complemento", FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_bairro_e = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Bairro", FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_cidade_e = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Cidade", FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Picker cli_uf_e = new Microsoft.Maui.Controls.Picker() { IsVisible = true, FontAttributes = FontAttributes.Bold, Items = { "AC-Acre", "AL-Alagoas", "AM-Amazonas", "AP-Amapá", "BA-Bahia", "CE-Ceará", "DF-Distrito Federal", "ES-Espírito Santo", "GO-Goiás", "MA-Maranhão", "MT-Mato Grosso", "MS-Mato Grosso do Sul", "MG-Minas Gerais", "PA-Pará", "PB-Paraíba", "PE-Pernambuco", "PI-Piauí", "RJ-Rio de Janeiro", "RN-Rio Grande do Norte", "RS-Rio Grande do Sul", "RO-Rondônia", "SC-Santa Catarina", "SP-São Paulo", "SE-Sergipe", "TO-Tocantins" } };

    /// <summary>
    /// These four lookup pickers and the three schedule pickers are recreated in the constructor,
    /// with margins, before MontarCombos sets their item sources.
    /// </summary>
    Microsoft.Maui.Controls.Picker cli_vend_id = new Microsoft.Maui.Controls.Picker();
    Microsoft.Maui.Controls.Picker cli_rot_id = new Microsoft.Maui.Controls.Picker();
    Microsoft.Maui.Controls.Picker cli_seg_id = new Microsoft.Maui.Controls.Picker();
    Microsoft.Maui.Controls.Picker cli_ratv_id = new Microsoft.Maui.Controls.Picker();
    Microsoft.Maui.Controls.Picker cli_freq_vis = new Microsoft.Maui.Controls.Picker();
    Microsoft.Maui.Controls.Picker cli_dia_vis = new Microsoft.Maui.Controls.Picker();
    Microsoft.Maui.Controls.Picker cli_sem_vis = new Microsoft.Maui.Controls.Picker();
    /// <summary>
    /// Sequence is free numeric text. SALVAR converts it with Get_Int into cli_seq_vis.
    /// </summary>
    Microsoft.Maui.Controls.Entry cli_seq_vis = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Sequência", Keyboard = Microsoft.Maui.Keyboard.Numeric, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };

    Microsoft.Maui.Controls.Entry cli_contato = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Nome de Contato", FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };

    Microsoft.Maui.Controls.StackLayout slEND_C = new Microsoft.Maui.Controls.StackLayout() { IsVisible = false };
    Microsoft.Maui.Controls.Entry cli_cep_c = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "CEP", Keyboard = Microsoft.Maui.Keyboard.Numeric, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_logradouro_c = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Logradouro", FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_nr_c = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Número", Keyboard = Microsoft.Maui.Keyboard.Numeric, FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_compl_c = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Complemento", FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_bairro_c = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Bairro", FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Entry cli_cidade_c = new Microsoft.Maui.Controls.Entry() { Text = "", Placeholder = "Cidade", FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
    Microsoft.Maui.Controls.Picker cli_uf_c = new Microsoft.Maui.Controls.Picker() { IsVisible = true, FontAttributes = FontAttributes.Bold, Items = { "AC-Acre", "AL-Alagoas", "AM-Amazonas", "AP-Amapá", "BA-Bahia", "CE-Ceará", "DF-Distrito Federal", "ES-Espírito Santo", "GO-Goiás", "MA-Maranhão", "MT-Mato Grosso", "MS-Mato Grosso do Sul", "MG-Minas Gerais", "PA-Pará", "PB-Paraíba", "PE-Pernambuco", "PI-Piauí", "RJ-Rio de Janeiro", "RN-Rio Grande do Norte", "RS-Rio Grande do Sul", "RO-Rondônia", "SC-Santa Catarina", "SP-São Paulo", "SE-Sergipe", "TO-Tocantins" } };

    Microsoft.Maui.Controls.Editor cli_obs = new Microsoft.Maui.Controls.Editor() { Text = "", Placeholder = "Observações", FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold, VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand };

    /// <summary>
    /// Coordinates from the most recent GetGeolocation call. They stay 0 when no location was
    /// obtained, and SALVAR writes them to cli_lat and cli_lng.
    /// </summary>
    double _lat = 0;
    double _lng = 0;

    public EditarClienteVis(string _origem)
    {
        // Reads App.CLIV directly, so a null App.CLIV fails construction here.
        Title = "Editar " + App.CLIV.cli_nome;
        sORIGEM = _origem;

        _lat = 0;
        _lng = 0;

        lbEMP = new Microsoft.Maui.Controls.Label { Text = App.TenantId, Margin = new Thickness(10, 5, 10, 5), FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold };
        btNEW.Clicked += BtNEW_Clicked;
        this.ToolbarItems.Add(btNEW);

        this.ToolbarItems.Add(btSAVE);
        // The save handler is async. Validation messages, the local write and the optional upload
        // all run from SALVAR.
        btSAVE.Clicked += async (s, e) => { await SALVAR(); };
        this.ToolbarItems.Add(btRFB);
        // Does nothing while the switch is off, so a Pessoa Física record never triggers the RFB
        // lookup from the toolbar.
        btRFB.Clicked += async (s, e) => { if (cli_tipo.IsToggled) await CONSULTAR_RFB(cli_cnpj.Text); };

        // Runs only when IsToggled actually changes value. Each change reapplies the masks, clears
        // both document numbers and shows the entries for the new type. Switching to Pessoa Física
        // also calls BloqueiaEdicao(true), which re-enables any fields a RFB lookup had locked.
        cli_tipo.Toggled += (sender, e) =>
        {
            SetarMascaras();
            cli_cpf.Text = "";
            cli_cnpj.Text = "";
            cli_cpf.IsVisible = false;
            cli_cnpj.IsVisible = false;
            cli_ie.IsVisible = false;
            if ((sender as Microsoft.Maui.Controls.Switch).IsToggled)
            {
                cli_cnpj.IsVisible = true;
                cli_ie.IsVisible = true;
            }
            else
            {
                cli_cpf.IsVisible = true;
                BloqueiaEdicao(true);
            }
        };
        // SetCursorToEnd keeps the caret after the last character while masked text is
        // reformatted.
        cli_fone_com.TextChanged += (s, e) => { Utils.SetCursorToEnd(cli_fone_com); };
        cli_fone_cel.TextChanged += (s, e) => { Utils.SetCursorToEnd(cli_fone_cel); };
        cli_cpf.TextChanged += (s, e) => { Utils.SetCursorToEnd(cli_cpf); };
        // The auto-lookup starts when the masked CNPJ reaches 18 characters, e.g.
        // "12.345.678/0001-90". It applies only to a record without a server id (cli_id 0) and
        // only when the page was opened with an empty origin.
        cli_cnpj.TextChanged += async (s, e) => { Utils.SetCursorToEnd(cli_cnpj); if (cli_cnpj.Text.Length == 18 && App.CLIV.cli_id == 0 && Funcoes.Vazio(sORIGEM)) await CONSULTAR_RFB(cli_cnpj.Text); };
        // Each text change at 8 or more characters starts a CEP lookup, but only for a record that
        // has not yet received a server id.
        cli_cep.TextChanged += async (s, e) =>
        {
            Utils.SetCursorToEnd(cli_cep);
            var cep = s as Microsoft.Maui.Controls.Entry;
            if (cep.Text.Length >= 8 && App.CLIV.cli_id == 0) await CONSULTAR_CEP(cep.Text);
        };
        cli_cep_c.TextChanged += (s, e) => { Utils.SetCursorToEnd(cli_cep_c); };

        // The new instances must exist before g3 and the tab layouts take references to them and
        // before MontarCombos assigns their items. Otherwise the visible pickers would differ from
        // the ones SALVAR reads.
        cli_vend_id = new Microsoft.Maui.Controls.Picker() { IsVisible = true, Margin = new Thickness(5, 0) };
        cli_rot_id = new Microsoft.Maui.Controls.Picker() { IsVisible = true, Margin = new Thickness(5, 0) };
        cli_seg_id = new Microsoft.Maui.Controls.Picker() { IsVisible = true, Margin = new Thickness(5, 0) };
        cli_ratv_id = new Microsoft.Maui.Controls.Picker() { IsVisible = true, Margin = new Thickness(5, 0) };

        cli_freq_vis = new Microsoft.Maui.Controls.Picker() { IsVisible = true, Margin = new Thickness(0, 0) };
        cli_dia_vis = new Microsoft.Maui.Controls.Picker() { IsVisible = true, Margin = new Thickness(0, 0) };
        cli_sem_vis = new Microsoft.Maui.Controls.Picker() { IsVisible = true, Margin = new Thickness(0, 0) };
        // g3 lays out the four visit-schedule controls as caption-over-control pairs in two
        // columns.
        var g3 = new Microsoft.Maui.Controls.Grid();
        g3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        g3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        g3.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        g3.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        g3.Add(new Microsoft.Maui.Controls.Label { Text = "VISITA-FREQUÊNCIA" }, 0, 0);
        g3.Add(new Microsoft.Maui.Controls.Label { Text = "VISITA-DIA" }, 1, 0);
        g3.Add(cli_freq_vis, 0, 1);
        g3.Add(cli_dia_vis, 1, 1);
        g3.Add(new Microsoft.Maui.Controls.Label { Text = "VISITA-SEMANA" }, 0, 2);
        g3.Add(new Microsoft.Maui.Controls.Label { Text = "VISITA-SEQUÈNCIA" }, 1, 2);
        g3.Add(cli_sem_vis, 0, 3);
        g3.Add(cli_seq_vis, 1, 3);

        // Preselecting index 0 ensures each UF picker has a SelectedItem, so SALVAR's Substring(0,
        // 2) always has text to read.
        cli_uf.SelectedIndex = 0;
        cli_uf_e.SelectedIndex = 0;
        cli_uf_c.SelectedIndex = 0;


        // Each address block is cleared and then filled with alternating caption labels and input
        // controls in the same order: CEP, street, number, complement, district, city, UF.
        slEND.Children.Clear();
        slEND.Add(new Microsoft.Maui.Controls.Label { Text = "CEP" });
        slEND.Add(cli_cep);
        slEND.Add(new Microsoft.Maui.Controls.Label { Text = "Endereço" });
        slEND.Add(cli_logradouro);
        slEND.Add(new Microsoft.Maui.Controls.Label { Text = "Número" });
        slEND.Add(cli_nr);
        slEND.Add(new Microsoft.Maui.Controls.Label { Text = "Complemento" });
        slEND.Add(cli_compl);
        slEND.Add(new Microsoft.Maui.Controls.Label { Text = "Bairro" });
        slEND.Add(cli_bairro);
        slEND.Add(new Microsoft.Maui.Controls.Label { Text = "Cidade" });
        slEND.Add(cli_cidade);
        slEND.Add(new Microsoft.Maui.Controls.Label { Text = "UF" });
        slEND.Add(cli_uf);

        // The delivery and billing checkboxes are locals. Only their CheckedChanged handlers link
        // them to slEND_E and slEND_C.
        Microsoft.Maui.Controls.CheckBox cbENTREGA = new Microsoft.Maui.Controls.CheckBox();
        slEND_E.Children.Clear();
        slEND_E.Add(new Microsoft.Maui.Controls.Label { Text = "CEP" });
        slEND_E.Add(cli_cep_e);
        slEND_E.Add(new Microsoft.Maui.Controls.Label { Text = "Endereço" });
        slEND_E.Add(cli_logradouro_e);
        slEND_E.Add(new Microsoft.Maui.Controls.Label { Text = "Número" });
        slEND_E.Add(cli_nr_e);
        slEND_E.Add(new Microsoft.Maui.Controls.Label { Text = "Complemento" });
        slEND_E.Add(cli_compl_e);
        slEND_E.Add(new Microsoft.Maui.Controls.Label { Text = "Bairro" });
        slEND_E.Add(cli_bairro_e);
        slEND_E.Add(new Microsoft.Maui.Controls.Label { Text = "Cidade" });
        slEND_E.Add(cli_cidade_e);
        slEND_E.Add(new Microsoft.Maui.Controls.Label { Text = "UF" });
        slEND_E.Add(cli_uf_e);

        Microsoft.Maui.Controls.CheckBox cbCOBRANCA = new Microsoft.Maui.Controls.CheckBox();
        slEND_C.Children.Clear();
        slEND_C.Add(new Microsoft.Maui.Controls.Label { Text = "CEP" });
        slEND_C.Add(cli_cep_c);
        slEND_C.Add(new Microsoft.Maui.Controls.Label { Text = "Endereço" });
        slEND_C.Add(cli_logradouro_c);
        slEND_C.Add(new Microsoft.Maui.Controls.Label { Text = "Número" });
        slEND_C.Add(cli_nr_c);
        slEND_C.Add(new Microsoft.Maui.Controls.Label { Text = "Complemento" });
        slEND_C.Add(cli_compl_c);
        slEND_C.Add(new Microsoft.Maui.Controls.Label { Text = "Bairro" });
        slEND_C.Add(cli_bairro_c);
        slEND_C.Add(new Microsoft.Maui.Controls.Label { Text = "Cidade" });
        slEND_C.Add(cli_cidade_c);
        slEND_C.Add(new Microsoft.Maui.Controls.Label { Text = "UF" });
        slEND_C.Add(cli_uf_c);

        // Visibility is flipped rather than read from the checkbox. It stays in step because the
        // checkbox starts unchecked and the block starts hidden. Hidden blocks are still filled by
        // Get_CLI and saved by SALVAR.
        cbENTREGA.CheckedChanged += (s, e) =>
        {
            slEND_E.IsVisible = !slEND_E.IsVisible;
        };
        cbCOBRANCA.CheckedChanged += (s, e) =>
        {
            slEND_C.IsVisible = !slEND_C.IsVisible;
        };

        // Each fixed tab wraps a padded StackLayout in a ScrollView inside a Frame. Custom tabs
        // from MontarAbas skip the Frame, which is the shape OBTER_CUSTOM_FIELDS expects.
        var p1 = new Microsoft.Maui.Controls.ScrollView();
        var p2 = new Microsoft.Maui.Controls.ScrollView();
        var p3 = new Microsoft.Maui.Controls.ScrollView();
        var p4 = new Microsoft.Maui.Controls.ScrollView();

        var p1_2 = new Microsoft.Maui.Controls.StackLayout { Padding = new Thickness(10, 10, 10, 10) };
        p1_2.Children.Add(new Microsoft.Maui.Controls.Label { Text = "TIPO" });
        var slTIPO = new Microsoft.Maui.Controls.StackLayout { Orientation = StackOrientation.Horizontal };
        slTIPO.Children.Add(new Microsoft.Maui.Controls.Label { Text = "Pessoa Física", HorizontalTextAlignment = TextAlignment.Start });
        slTIPO.Children.Add(cli_tipo);
        slTIPO.Children.Add(new Microsoft.Maui.Controls.Label { Text = "Pessoa Jurídica", HorizontalTextAlignment = TextAlignment.End });
        p1_2.Children.Add(slTIPO);
        p1_2.Children.Add(cli_cpf);
        p1_2.Children.Add(cli_cnpj);
        p1_2.Children.Add(new Microsoft.Maui.Controls.Label { Text = "NOME" }); p1_2.Children.Add(cli_nome);
        p1_2.Children.Add(cli_fantasia);
        p1_2.Children.Add(cli_ie);
        p1_2.Children.Add(new Microsoft.Maui.Controls.Label { Text = "E-MAIL" }); p1_2.Children.Add(cli_email);
        p1_2.Children.Add(new Microsoft.Maui.Controls.Label { Text = "TELEFONE COMERCIAL" }); p1_2.Children.Add(cli_fone_com);
        p1_2.Children.Add(new Microsoft.Maui.Controls.Label { Text = "TELEFONE CELULAR" }); p1_2.Children.Add(cli_fone_cel);

        p1_2.Children.Add(new Microsoft.Maui.Controls.Label { Text = "CONTATO" }); p1_2.Children.Add(cli_contato);
        p1_2.Children.Add(new Microsoft.Maui.Controls.BoxView { HeightRequest = 1 });
        // The TOKEN label displays cli_guid. SALVAR reads the token back from this label,
        // upper-cased, so the label is the only source of the record's token on save.
        p1_2.Children.Add(new Microsoft.Maui.Controls.Label { Text = "TOKEN" }); p1_2.Children.Add(cli_guid);
        p1_2.Children.Add(cli_rfb_sit);
        p1_2.Children.Add(cli_rfb_dta_sit);
        p1_2.Children.Add(cli_rfb_data);
        p1_2.Children.Add(cli_rfb_nat);
        p1_2.Children.Add(cli_rfb_cap);
        p1_2.Children.Add(cli_rfb_porte);
        p1_2.Children.Add(cli_rfb_qsa);
        p1_2.Children.Add(cli_rfb_cnae);
        p1_2.Children.Add(cli_rfb_cnae_sec);

        var p2_2 = new Microsoft.Maui.Controls.StackLayout { Padding = new Thickness(10, 10, 10, 10) };
        p2_2.Children.Add(new Microsoft.Maui.Controls.Label { Text = "ENDEREÇO COMERCIAL" }); p2_2.Children.Add(slEND);
        p2_2.Children.Add(new Microsoft.Maui.Controls.BoxView { HeightRequest = 1 });
        p2_2.Children.Add(new Microsoft.Maui.Controls.Label { Text = "ENDEREÇO DE ENTREGA" });
        p2_2.Children.Add(cbENTREGA);
        p2_2.Children.Add(slEND_E);
        p2_2.Children.Add(new Microsoft.Maui.Controls.BoxView { HeightRequest = 1 });
        p2_2.Children.Add(new Microsoft.Maui.Controls.Label { Text = "ENDEREÇO DE COBRANÇA" });
        p2_2.Children.Add(cbCOBRANCA);
        p2_2.Children.Add(slEND_C);
        p2_2.Children.Add(new Microsoft.Maui.Controls.BoxView { HeightRequest = 1 });

        var p3_2 = new Microsoft.Maui.Controls.StackLayout { Padding = new Thickness(10, 10, 10, 10) };
        p3_2.Children.Add(new Microsoft.Maui.Controls.Label { Text = "VENDEDOR/RCA" });
        p3_2.Children.Add(cli_vend_id);
        p3_2.Children.Add(new Microsoft.Maui.Controls.Label { Text = "ROTA" });
        p3_2.Children.Add(cli_rot_id);
        p3_2.Children.Add(new Microsoft.Maui.Controls.Label { Text = "SEGMENTO/CANAL" });
        p3_2.Children.Add(cli_seg_id);

        p3_2.Children.Add(new Microsoft.Maui.Controls.Label { Text = "SUB-CANAL" });
        p3_2.Children.Add(cli_ratv_id);

        p3_2.Children.Add(new Microsoft.Maui.Controls.BoxView { HeightRequest = 1 });
        p3_2.Children.Add(g3);

        var p4_2 = new Microsoft.Maui.Controls.StackLayout { Padding = new Thickness(10, 10, 10, 10) };
        p4_2.Children.Add(new Microsoft.Maui.Controls.Label { Text = "OBSERVAÇÕES" }); p4_2.Children.Add(cli_obs);

        p1.Content = p1_2;
        p2.Content = p2_2;
        p3.Content = p3_2;
        p4.Content = p4_2;

        // These four fixed tabs are added before MontarAbas appends one tab per custom folder, so
        // custom tabs always come after them.
        this.Children.Add(new ContentPage { Title = "Cliente", IconImageSource = "cliente.png", Content = new Frame { Content = p1 } });
        this.Children.Add(new ContentPage { Title = "Endereços", IconImageSource = "mapa.png", Content = new Frame { Content = p2 } });
        this.Children.Add(new ContentPage { Title = "Comercial", IconImageSource = "area.png", Content = new Frame { Content = p3 } });
        this.Children.Add(new ContentPage { Title = "Outros", IconImageSource = "more_h.png", Content = new Frame { Content = p4 } });

        // Order matters. Masks come first, then picker sources, then the custom tabs, which read
        // App.CLIV.cli_custom_fields. Last, Get_CLI copies App.CLIV into controls whose pickers
        // now have items to position.
        SetarMascaras();
        MontarCombos();
        MontarAbas();
        Get_CLI();
    }
    /// <summary>
    /// Clears the CNPJ and CPF text before attaching the masks, so any document number already
    /// typed is lost. Runs at construction and on every type switch. Errors are shown to the user
    /// through Funcoes.Aviso instead of being thrown.
    /// </summary>
    protected void SetarMascaras()
    {
        try
        {
            cli_cnpj.Text = "";
            cli_cpf.Text = "";
            Utils.AddMask(cli_cnpj, "XX.XXX.XXX/XXXX-XX", "");
            Utils.AddMask(cli_cpf, "XXX.XXX.XXX-XX", "");
            Utils.AddMask(cli_fone_com, "(XX) XXXX.XXXX", "");
            Utils.AddMask(cli_fone_cel, "(XX) X XXXX.XXXX", "");
            Utils.AddMask(cli_cep, "XXXXX-XXX", "");
        }
        catch (Exception ex) { Funcoes.Aviso(ex.Message); }
    }
    /// <summary>
    /// Fills the three fixed schedule lists, whose items begin with a one-digit code that SALVAR
    /// extracts. It then loads the commercial lookup lists for the current company (App.EMP.emp_id)
    /// from SQLite, each sorted by description and displayed through that description property. Any
    /// failure is swallowed, leaving the remaining pickers empty.
    /// </summary>
    protected void MontarCombos()
    {
        try
        {
            var l1 = new List<string>();
            l1.Add("1.Diária");
            l1.Add("2.Semanal");
            l1.Add("3.Quinzenal");
            l1.Add("4.Mensal");
            cli_freq_vis.ItemsSource = l1;
            cli_freq_vis.SelectedIndex = 0;

            var l2 = new List<string>();
            l2.Add("0.Todos");
            l2.Add("1.Domingo");
            l2.Add("2.Segunda");
            l2.Add("3.Terça");
            l2.Add("4.Quarta");
            l2.Add("5.Quinta");
            l2.Add("6.Sexta");
            l2.Add("7.Sábado");
            cli_dia_vis.ItemsSource = l2;
            cli_dia_vis.SelectedIndex = 0;

            var l3 = new List<string>();
            l3.Add("1.Primeira");
            l3.Add("2.Segunda");
            l3.Add("3.Terceira");
            l3.Add("4.Quarta");
            cli_sem_vis.ItemsSource = l3;
            cli_sem_vis.SelectedIndex = 0;

            using (var conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                // Only EstrCom rows with ec_tipo 1 are listed. The picker holds the row objects
                // themselves, so SALVAR can cast SelectedItem back and read ec_id.
                var clin = conn.Table<EstrCom>().Where(c => c.ec_emp_id == App.EMP.emp_id && c.ec_tipo == 1).OrderBy(o => o.ec_descr).ToList();
                cli_vend_id.ItemsSource = clin;
                cli_vend_id.ItemDisplayBinding = new Microsoft.Maui.Controls.Binding("ec_descr");
                // A selection is set only when rows exist. An empty picker keeps SelectedItem
                // null, and SALVAR then leaves cli_vend_id unchanged.
                if (cli_vend_id.Items.Count > 0) cli_vend_id.SelectedIndex = 0;

                var roto = conn.Table<Rota>().Where(c => c.rot_emp_id == App.EMP.emp_id).ToList();
                roto = roto.OrderBy(o => o.rot_descr).ToList();
                cli_rot_id.ItemsSource = roto;
                cli_rot_id.ItemDisplayBinding = new Microsoft.Maui.Controls.Binding("rot_descr");
                if (cli_rot_id.Items.Count > 0) cli_rot_id.SelectedIndex = 0;

                var segs = conn.Table<Segmento>().Where(c => c.seg_emp_id == App.EMP.emp_id).ToList();
                segs = segs.OrderBy(o => o.seg_descr).ToList();
                cli_seg_id.ItemsSource = segs;
                cli_seg_id.ItemDisplayBinding = new Microsoft.Maui.Controls.Binding("seg_descr");
                cli_seg_id.SelectedIndex = 0;
                if (cli_seg_id.Items.Count > 0) cli_seg_id.SelectedIndex = 0;

                var ratvs = conn.Table<RamoAtv>().Where(c => c.ratv_emp_id == App.EMP.emp_id).ToList();
                ratvs = ratvs.OrderBy(o => o.ratv_descr).ToList();
                cli_ratv_id.ItemsSource = ratvs;
                cli_ratv_id.ItemDisplayBinding = new Microsoft.Maui.Controls.Binding("ratv_descr");
                if (cli_ratv_id.Items.Count > 0) cli_ratv_id.SelectedIndex = 0;

                conn.Close();
            }
        }
        catch (Exception) { }
    }
    protected void MontarAbas()
    {
        try
        {
            using (var conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                var folds = conn.Table<FormCfg>().Where(t => t.fcfg_table == "CLIENTE_VIS").ToList().Select(x => x.fcfg_folder).Distinct().ToList();
                foreach (var _folder in folds)
                {
                    // The folder's rows are loaded into memory before being ordered by fcfg_ordem,
                    // so equal order numbers keep their database order.
                    var fcfgl = conn.Table<FormCfg>().Where(t => t.fcfg_table == "CLIENTE_VIS" && t.fcfg_folder == _folder).ToList().OrderBy(o => o.fcfg_ordem);
                    var l = new Microsoft.Maui.Controls.StackLayout { Padding = new Thickness(10) };
                    foreach (var regs in fcfgl)
                    {
                        var r = new Microsoft.Maui.Controls.Label { Text = regs.fcfg_rotulo };
                        // A fcfg_flg_req of "S" only colours the caption. SALVAR performs no check
                        // on custom fields.
                        if (regs.fcfg_flg_req == "S") { r.TextColor = Microsoft.Maui.Graphics.Color.Parse("DarkOrange"); }
                        l.Add(r);
                        if (regs.fcfg_tipo == "C")
                        {
                            var ent_campo = new Microsoft.Maui.Controls.Entry { Placeholder = regs.fcfg_rotulo, MaxLength = regs.fcfg_size };
                            ent_campo.AutomationId = regs.fcfg_field;//Campo da Tabela
                            ent_campo.Text = OBTER_CUSTOM_VALUE(regs.fcfg_field);
                            // The "email" and "cnpj" mask names only change the keyboard. Only the
                            // phone masks attach a formatting mask and the caret handler.
                            if (regs.fcfg_mascara == "email") ent_campo.Keyboard = Keyboard.Email;
                            if (regs.fcfg_mascara == "cnpj") ent_campo.Keyboard = Keyboard.Numeric;
                            if (regs.fcfg_mascara == "phone")
                            {
                                Utils.AddMask(ent_campo, "(XX) XXXX.XXXX", "");
                                ent_campo.TextChanged += (s, e) => { Utils.SetCursorToEnd(ent_campo); };
                            }
                            if (regs.fcfg_mascara == "cellphone")
                            {
                                Utils.AddMask(ent_campo, "(XX) X XXXX.XXXX", "");
                                ent_campo.TextChanged += (s, e) => { Utils.SetCursorToEnd(ent_campo); };
                            }
                            l.Add(ent_campo);
                        }
                        if (regs.fcfg_tipo == "N" || regs.fcfg_tipo == "I")
                        {
                            var ent_campo = new Microsoft.Maui.Controls.Entry { Placeholder = regs.fcfg_rotulo, MaxLength = regs.fcfg_size };
                            ent_campo.AutomationId = regs.fcfg_field;//Campo da Tabela
                            ent_campo.Text = OBTER_CUSTOM_VALUE(regs.fcfg_field);
                            ent_campo.Keyboard = Keyboard.Numeric;
                            // "#0" attaches the integer mask and "moeda" the currency mask. Any
                            // other mask value leaves a plain numeric entry.
                            if (regs.fcfg_mascara == "#0") Utils.AddMask(ent_campo, "integer", "");
                            if (regs.fcfg_mascara == "moeda") Utils.AddMask(ent_campo, "currency", "");
                            l.Add(ent_campo);
                        }
                        if (regs.fcfg_tipo == "D")
                        {
                            var ent_campo = new Microsoft.Maui.Controls.DatePicker();
                            ent_campo.AutomationId = regs.fcfg_field;//Campo da Tabela
                            var d2 = OBTER_CUSTOM_VALUE(regs.fcfg_field);
                            // A stored value is read with the "dd/MM/yyyy" format it is saved in; one
                            // that is not a valid date falls back to today, so the field is saved
                            // with today's date unless the user changes it.
                            if (DateTime.TryParseExact(d2, "dd/MM/yyyy", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dtValor))
                                ent_campo.Date = dtValor;
                            else
                                ent_campo.Date = DateTime.Now;
                            l.Add(ent_campo);
                        }
                        // Multi-line fields get a fixed 100-unit height and the same size limit,
                        // caption and stored value as text entries.
                        if (regs.fcfg_tipo == "M")
                        {
                            var ent_campo = new Microsoft.Maui.Controls.Editor();
                            ent_campo.AutomationId = regs.fcfg_field;//Campo da Tabela
                            ent_campo.MaxLength = regs.fcfg_size;
                            ent_campo.Placeholder = regs.fcfg_rotulo;
                            ent_campo.HeightRequest = 100;
                            ent_campo.Text = OBTER_CUSTOM_VALUE(regs.fcfg_field);
                            l.Add(ent_campo);
                        }
                        if (regs.fcfg_tipo == "L")
                        {
                            var ent_campo = new Microsoft.Maui.Controls.Picker();
                            ent_campo.AutomationId = regs.fcfg_field;//Campo da Tabela
                            // fcfg_valor lists the options separated by ';', and empty pieces such
                            // as the one after a trailing ';' are skipped. For an item like
                            // "2-Mensal", OBTER_CUSTOM_FIELDS stores only "2". An item without '-'
                            // is stored whole.
                            var valores = regs.fcfg_valor.Split(';');
                            foreach (var v in valores)
                                if (!Funcoes.Vazio(v)) ent_campo.Items.Add(v);
                            var d = OBTER_CUSTOM_VALUE(regs.fcfg_field);
                            // The stored code is handed back with "-" as separator, the same
                            // character OBTER_CUSTOM_FIELDS cuts at when saving.
                            Funcoes.PosicionaPicker(ent_campo, "-", d);
                            l.Add(ent_campo);
                        }
                    }
                    var p = new Microsoft.Maui.Controls.ScrollView();
                    p.Content = l;
                    // The "custom_folder" AutomationId marks this page for OBTER_CUSTOM_FIELDS.
                    // The fixed tabs do not carry it, so they are never serialised there.
                    this.Children.Add(new ContentPage { Title = _folder, IconImageSource = "more_h.png", AutomationId = "custom_folder", Content = p });
                }
            }
        }
        catch (Exception) { throw; }
    }
    /// <summary>
    /// Runs on every appearance, including a return from a pushed page. It first refreshes the
    /// coordinates. It then starts a new record when App.CLIV has no cli_guid, or otherwise refills
    /// the controls from App.CLIV, replacing edits not yet copied into it. Because a new token
    /// lives only in the label until saved, an unsaved new record gets a fresh token each time the
    /// page reappears.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        try
        {
            await GetGeolocation();
            if (Funcoes.Vazio(App.CLIV.cli_guid))
            {
                NEW_CLIENTE();
            }
            else
                Get_CLI();
        }
        catch (Exception) { }
    }
    /// <summary>
    /// Requires a name, an e-mail and a commercial phone, then a valid CPF or CNPJ depending on the
    /// switch. Each failure shows a message and returns before anything is written. It then copies
    /// every control into App.CLIV, writes the record locally and, for origin "CLI" or empty,
    /// uploads it. Exceptions are swallowed.
    /// </summary>
    private async Task SALVAR()
    {
        try
        {
            if (Funcoes.Vazio(cli_nome.Text))
            {
                Funcoes.Mensagem("Informe Nome do Cliente", "ATENÇÃO");
                return;
            }
            if (Funcoes.Vazio(cli_email.Text))
            {
                Funcoes.Mensagem("Informe E-mail do Cliente", "ATENÇÃO");
                return;
            }
            if (Funcoes.Vazio(cli_fone_com.Text))
            {
                Funcoes.Mensagem("Informe Telefone-1 do Cliente", "ATENÇÃO");
                return;
            }
            if (cli_tipo.IsToggled == false)
            {
                if (!Validacao.CheckCpf(cli_cpf.Text)) { Funcoes.Mensagem("Informe CPF Válido", "ATENÇÃO"); return; }
            }
            else
            {
                if (!Validacao.CheckCnpj(cli_cnpj.Text)) { Funcoes.Mensagem("Informe CNPJ Válido", "ATENÇÃO"); return; }
            }

            // Custom fields are serialised before the connection opens, so their string is ready
            // when App.CLIV is filled.
            string sCustom = OBTER_CUSTOM_FIELDS();

            var lInsert = false;
            using (var conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                var vi = App.CLIV._id;
                var vid = App.CLIV.cli_id;
                // A record whose _id is 0 is new, and its key becomes the table's highest _id plus
                // one. For example, a maximum of 7 gives 8, and an empty table gives 0 + 1 = 1.
                // Otherwise the existing _id and cli_id are kept.
                if (App.CLIV._id == 0)
                {
                    lInsert = true;
                    if (conn.Table<ClienteVis>().Count() > 0)
                        vi = Funcoes.Get_Int(conn.Table<ClienteVis>().Max(x => x._id));
                    vi = vi + 1;
                }
                App.CLIV._id = vi;
                App.CLIV.cli_emp_id = App.EMP.emp_id;
                App.CLIV.cli_id = vid;
                // The token comes from the label, where NEW_CLIENTE or Get_CLI placed it, and is
                // upper-cased for storage.
                App.CLIV.cli_guid = Funcoes.Get_Str(cli_guid.Text).ToUpper();
                App.CLIV.cli_nome = Funcoes.Get_Str(cli_nome.Text).ToUpper();
                App.CLIV.cli_fantasia = Funcoes.Get_Str(cli_fantasia.Text).ToUpper();
                // Every save sets cli_situacao to 2 and cli_flg_send to "N". The record counts as
                // not sent until ENVIAR_VISITA succeeds and sets "S".
                App.CLIV.cli_situacao = 2;
                App.CLIV.cli_tipo = 1;
                if (cli_tipo.IsToggled) App.CLIV.cli_tipo = 2;
                App.CLIV.cli_cpf = Funcoes.Get_Str(cli_cpf.Text);
                App.CLIV.cli_cnpj = Funcoes.Get_Str(cli_cnpj.Text);
                App.CLIV.cli_ie = Funcoes.Get_Str(cli_ie.Text);
                // E-mail is the only contact text lowered. Names, address parts and observations
                // are upper-cased.
                App.CLIV.cli_email = Funcoes.Get_Str(cli_email.Text).ToLower();
                App.CLIV.cli_fone_com = Funcoes.Get_Str(cli_fone_com.Text);
                App.CLIV.cli_fone_cel = Funcoes.Get_Str(cli_fone_cel.Text);
                App.CLIV.cli_contato = Funcoes.Get_Str(cli_contato.Text).ToUpper();
                // Lookup ids come from the selected row objects. With no selection, the value
                // already in App.CLIV is kept.
                if (cli_vend_id.SelectedItem != null) App.CLIV.cli_vend_id = Funcoes.Get_Int((cli_vend_id.SelectedItem as EstrCom).ec_id);
                if (cli_rot_id.SelectedItem != null) App.CLIV.cli_rot_id = Funcoes.Get_Int((cli_rot_id.SelectedItem as Rota).rot_id);
                if (cli_seg_id.SelectedItem != null) App.CLIV.cli_seg_id = Funcoes.Get_Int((cli_seg_id.SelectedItem as Segmento).seg_id);
                if (cli_ratv_id.SelectedItem != null) App.CLIV.cli_ratv_id = Funcoes.Get_Int(((RamoAtv)cli_ratv_id.SelectedItem).ratv_id);
                App.CLIV.cli_freq_vis = Funcoes.Get_Int(cli_freq_vis.SelectedItem.ToString().Substring(0, 1));
                App.CLIV.cli_dia_vis = Funcoes.Get_Int(cli_dia_vis.SelectedItem.ToString().Substring(0, 1));
                App.CLIV.cli_sem_vis = Funcoes.Get_Int(cli_sem_vis.SelectedItem.ToString().Substring(0, 1));
                App.CLIV.cli_seq_vis = Funcoes.Get_Int(cli_seq_vis.Text);
                App.CLIV.cli_cep = Funcoes.Get_Str(cli_cep.Text);
                App.CLIV.cli_logradouro = Funcoes.Get_Str(cli_logradouro.Text).ToUpper();
                // The house number passes through Get_Int and back to text, so what is stored is
                // the integer form of the typed value.
                App.CLIV.cli_nr = Funcoes.Get_Int(cli_nr.Text).ToString();
                App.CLIV.cli_compl = Funcoes.Get_Str(cli_compl.Text).ToUpper();
                App.CLIV.cli_bairro = Funcoes.Get_Str(cli_bairro.Text).ToUpper();
                App.CLIV.cli_cidade = Funcoes.Get_Str(cli_cidade.Text).ToUpper();
                // Only the two-letter prefix of the UF item is kept, e.g. "RJ" from "RJ-Rio de
                // Janeiro".
                App.CLIV.cli_uf = Funcoes.Get_Str(cli_uf.SelectedItem.ToString().Substring(0, 2)).ToUpper();
                App.CLIV.cli_cep_e = Funcoes.Get_Str(cli_cep_e.Text);
                App.CLIV.cli_logradouro_e = Funcoes.Get_Str(cli_logradouro_e.Text).ToUpper();
                App.CLIV.cli_nr_e = Funcoes.Get_Int(cli_nr_e.Text).ToString();
                App.CLIV.cli_compl_e = Funcoes.Get_Str(cli_compl_e.Text).ToUpper();
                App.CLIV.cli_bairro_e = Funcoes.Get_Str(cli_bairro_e.Text).ToUpper();
                App.CLIV.cli_cidade_e = Funcoes.Get_Str(cli_cidade_e.Text).ToUpper();
                App.CLIV.cli_uf_e = Funcoes.Get_Str(cli_uf_e.SelectedItem.ToString().Substring(0, 2)).ToUpper();
                App.CLIV.cli_cep_c = Funcoes.Get_Str(cli_cep_c.Text);
                App.CLIV.cli_logradouro_c = Funcoes.Get_Str(cli_logradouro_c.Text).ToUpper();
                App.CLIV.cli_nr_c = Funcoes.Get_Int(cli_nr_c.Text).ToString();
                App.CLIV.cli_compl_c = Funcoes.Get_Str(cli_compl_c.Text).ToUpper();
                App.CLIV.cli_bairro_c = Funcoes.Get_Str(cli_bairro_c.Text).ToUpper();
                App.CLIV.cli_cidade_c = Funcoes.Get_Str(cli_cidade_c.Text).ToUpper();
                App.CLIV.cli_uf_c = Funcoes.Get_Str(cli_uf_c.SelectedItem.ToString().Substring(0, 2)).ToUpper();
                App.CLIV.cli_rfb_sit = Funcoes.Get_Str(cli_rfb_sit.Text);
                App.CLIV.cli_rfb_dta_sit = Funcoes.Get_Str(cli_rfb_dta_sit.Text);
                App.CLIV.cli_rfb_data = Funcoes.Get_Str(cli_rfb_data.Text);
                App.CLIV.cli_rfb_nat = Funcoes.Get_Str(cli_rfb_nat.Text);
                App.CLIV.cli_rfb_cap = Funcoes.Get_Str(cli_rfb_cap.Text);
                App.CLIV.cli_rfb_porte = Funcoes.Get_Str(cli_rfb_porte.Text);
                App.CLIV.cli_rfb_qsa = Funcoes.Get_Str(cli_rfb_qsa.Text);
                App.CLIV.cli_rfb_cnae = Funcoes.Get_Str(cli_rfb_cnae.Text);
                App.CLIV.cli_rfb_cnae_sec = Funcoes.Get_Str(cli_rfb_cnae_sec.Text);
                App.CLIV.cli_fone_cel = Funcoes.Get_Str(cli_fone_cel.Text);
                App.CLIV.cli_contato = Funcoes.Get_Str(cli_contato.Text);
                App.CLIV.cli_obs = Funcoes.Get_Str(cli_obs.Text).ToUpper();
                App.CLIV.cli_lat = _lat;
                App.CLIV.cli_lng = _lng;
                App.CLIV.cli_custom_fields = sCustom;
                // cli_dta_cad is stamped with the local time of each save, in "dd/MM/yyyy
                // HH:mm:ss", and not only on the first save.
                App.CLIV.cli_usr_id = Funcoes.Get_Int(App.USR.usr_id);
                App.CLIV.cli_dta_cad = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                App.CLIV.cli_flg_send = "N";
                // DB.Insert is used for a newly keyed record and DB.Update otherwise. Both receive
                // App.CLIV by reference.
                if (lInsert) DB.Insert(ref App.CLIV);
                else DB.Update(ref App.CLIV);
                conn.Close();
            }
            // The upload runs only after the local write, so a failed upload still leaves the
            // record saved with flag "N".
            if (sORIGEM == "CLI" || sORIGEM == "")
                await ENVIAR_VISITA();
        }
        catch (Exception) { }
    }
    /// <summary>
    /// Serialises the inputs of every custom tab into "field:value;" pairs. For example, an entry
    /// for column campo1 holding "12;3" becomes "campo1:123;". Semicolons and colons are stripped
    /// because OBTER_CUSTOM_VALUE splits on them. Pickers with no selection are left out, and
    /// children without an AutomationId, such as captions, are skipped. On an exception, the pairs
    /// gathered so far are returned.
    /// </summary>
    private string OBTER_CUSTOM_FIELDS()
    {
        string sRet = "";
        try
        {
            foreach (ContentPage vp in this.Children)
            {
                if (vp.AutomationId == "custom_folder")
                {
                    var p = vp.Content as ScrollView;
                    var s = p.Content as StackLayout;
                    foreach (var item in s.Children)
                    {
                        if (!Funcoes.Vazio(item.AutomationId))
                        {
                            if (item is Microsoft.Maui.Controls.Entry)
                            {
                                string d = (item as Microsoft.Maui.Controls.Entry).Text;
                                d = d.Replace(";", "");
                                d = d.Replace(":", "");
                                sRet = sRet + item.AutomationId + ":" + d + ";";
                            }
                            if (item is Microsoft.Maui.Controls.DatePicker)
                            {
                                // Dates use "dd/MM/yyyy", the format MontarAbas parses when
                                // rebuilding the date picker.
                                string d = (item as Microsoft.Maui.Controls.DatePicker).Date.Value.ToString("dd/MM/yyyy");
                                d = d.Replace(";", "");
                                d = d.Replace(":", "");
                                sRet = sRet + item.AutomationId + ":" + d + ";";
                            }
                            if (item is Microsoft.Maui.Controls.Editor)
                            {
                                string d = (item as Microsoft.Maui.Controls.Editor).Text;
                                d = d.Replace(";", "");
                                d = d.Replace(":", "");
                                sRet = sRet + item.AutomationId + ":" + d + ";";
                            }
                            if (item is Microsoft.Maui.Controls.Picker)
                            {
                                if ((item as Microsoft.Maui.Controls.Picker).SelectedItem != null)
                                {
                                    string d = (item as Microsoft.Maui.Controls.Picker).SelectedItem.ToString();
                                    // Only the text before the first '-' is kept, so list items of
                                    // the form "code-label" store just their code.
                                    int n = d.IndexOf("-");
                                    if (n >= 0)
                                    {
                                        d = d.Substring(0, n);
                                        d = d.Replace(";", "");
                                        d = d.Replace(":", "");
                                        sRet = sRet + item.AutomationId + ":" + d + ";";
                                    }
                                    else
                                    {
                                        d = d.Replace(";", "");
                                        d = d.Replace(":", "");
                                        sRet = sRet + item.AutomationId + ":" + d + ";";
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception) { }
        return sRet;
    }
    /// <summary>
    /// Finds sFIELD in App.CLIV.cli_custom_fields by splitting on ';' and then on ':'. With
    /// "a:1;b:2;a:3;" and sFIELD "a", the result is "3", because a later match overwrites an
    /// earlier one. Text after a second ':' in a pair is ignored. A pair without ':' throws, and
    /// the catch returns whatever was found before it. A missing field or a null string gives "".
    /// </summary>
    private string OBTER_CUSTOM_VALUE(string sFIELD)
    {
        string sRet = "";
        try
        {
            if (App.CLIV.cli_custom_fields != null)
            {

                var f = App.CLIV.cli_custom_fields.Split(';');
                foreach (var item in f)
                {
                    if (!Funcoes.Vazio(item))
                    {
                        var a1 = item.Split(':')[0];
                        var a2 = item.Split(':')[1];
                        if (a1 == sFIELD)
                        {
                            sRet = a2;
                        }
                    }
                }
            }
        }
        catch (Exception) { }
        return sRet;
    }
    void BtNEW_Clicked(object sender, System.EventArgs e) { NEW_CLIENTE(); }
    /// <summary>
    /// Resets the coordinates to 0 before asking, so a failed, denied or timed-out request leaves
    /// 0,0 for the next save. The request uses medium accuracy with a 5-second limit. Returns true
    /// only when a location arrived.
    /// </summary>
    async Task<bool> GetGeolocation()
    {
        bool lRet = false;
        _lat = 0; _lng = 0;
        try
        {
            var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(5));
            var location = await Geolocation.GetLocationAsync(request);
            if (location != null)
            {
                _lat = location.Latitude;
                _lng = location.Longitude;
                lRet = true;
            }
        }
        catch (Exception) { }
        return lRet;
    }
    /// <summary>
    /// Replaces App.CLIV with a new ClienteVis, so its _id is 0 and the next save inserts it. The
    /// form is reset and the label gets a new 8-character token. Setting the switch false and then
    /// true makes the Toggled handler run at least once: both changes fire if it was on, and only
    /// the second fires if it was off. Either way the form ends in Pessoa Jurídica mode with the
    /// masks reapplied.
    /// </summary>
    private void NEW_CLIENTE()
    {
        try
        {
            App.CLIV = new ClienteVis();
            cli_guid.Text = Funcoes.GerarToken(8);
            cli_nome.Text = "";
            cli_tipo.IsToggled = false;
            cli_cpf.Text = "";
            cli_cnpj.Text = "";
            cli_ie.Text = "";
            cli_fantasia.Text = "";
            cli_cpf.IsVisible = false;
            cli_cnpj.IsVisible = false;
            cli_ie.IsVisible = false;
            cli_tipo.IsToggled = true;
            if (cli_tipo.IsToggled)
            {
                cli_cnpj.IsVisible = true;
                cli_ie.IsVisible = true;
            }
            else
            {
                cli_cpf.IsVisible = true;
            }
            cli_email.Text = "";
            cli_fone_com.Text = "";
            cli_fone_cel.Text = "";
            cli_cep.Text = "";
            cli_logradouro.Text = "";
            cli_compl.Text = "";
            cli_bairro.Text = "";
            cli_cidade.Text = "";
            cli_uf.SelectedIndex = 0;
            cli_cep_e.Text = "";
            cli_logradouro_e.Text = "";
            cli_compl_e.Text = "";
            cli_bairro_e.Text = "";
            cli_cidade_e.Text = "";
            cli_uf_e.SelectedIndex = 0;
            cli_cep_c.Text = "";
            cli_logradouro_c.Text = "";
            cli_compl_c.Text = "";
            cli_bairro_c.Text = "";
            cli_cidade_c.Text = "";
            cli_uf_c.SelectedIndex = 0;
            // Lookup pickers return to their first row only when they have rows, which keeps an
            // empty list's SelectedIndex untouched.
            if (cli_vend_id.Items.Count > 0) cli_vend_id.SelectedIndex = 0;
            if (cli_rot_id.Items.Count > 0) cli_rot_id.SelectedIndex = 0;
            if (cli_seg_id.Items.Count > 0) cli_seg_id.SelectedIndex = 0;
            if (cli_ratv_id.Items.Count > 0) cli_ratv_id.SelectedIndex = 0;
            cli_freq_vis.SelectedIndex = 0;
            cli_dia_vis.SelectedIndex = 0;
            cli_sem_vis.SelectedIndex = 0;
            cli_seq_vis.Text = "";
            cli_contato.Text = "";
            cli_obs.Text = "";
            cli_rfb_sit.Text = "";
            cli_rfb_dta_sit.Text = "";
            cli_rfb_data.Text = "";
            cli_rfb_nat.Text = "";
            cli_rfb_cap.Text = "";
            cli_rfb_porte.Text = "";
            cli_rfb_qsa.Text = "";
            cli_rfb_cnae.Text = "";
            cli_rfb_cnae_sec.Text = "";
        }
        catch (Exception) { }
    }
    /// <summary>
    /// Copies App.CLIV into the controls. Get_Str wraps most values, while the delivery and billing
    /// address texts are assigned as they are. Lookup pickers are positioned by the stored
    /// description fields such as cli_vend_descr, not by ids. When cli_rfb_data holds an RFB
    /// opening date, the fields that lookup supplies are disabled.
    /// </summary>
    public void Get_CLI()
    {
        try
        {
            cli_guid.Text = Funcoes.Get_Str(App.CLIV.cli_guid);
            cli_nome.Text = Funcoes.Get_Str(App.CLIV.cli_nome);
            cli_fantasia.Text = Funcoes.Get_Str(App.CLIV.cli_fantasia);
            cli_cpf.Text = Funcoes.Get_Str(App.CLIV.cli_cpf);
            cli_cnpj.Text = Funcoes.Get_Str(App.CLIV.cli_cnpj);

            // The switch is on for cli_tipo 2 and off for any other value, including the 0 of a
            // new object.
            cli_tipo.IsToggled = App.CLIV.cli_tipo == 2;
            cli_cpf.IsVisible = false;
            cli_cnpj.IsVisible = false;
            if (cli_tipo.IsToggled)
            {
                cli_cnpj.IsVisible = true;
                cli_ie.IsVisible = true;
            }
            else
            {
                cli_cpf.IsVisible = true;
            }
            cli_ie.Text = Funcoes.Get_Str(App.CLIV.cli_ie);
            
            cli_email.Text = Funcoes.Get_Str(App.CLIV.cli_email);
            cli_fone_com.Text = Funcoes.Get_Str(App.CLIV.cli_fone_com);
            cli_fone_cel.Text = Funcoes.Get_Str(App.CLIV.cli_fone_cel);
            cli_contato.Text = Funcoes.Get_Str(App.CLIV.cli_contato);
            cli_cep.Text = Funcoes.Get_Str(App.CLIV.cli_cep);
            cli_logradouro.Text = Funcoes.Get_Str(App.CLIV.cli_logradouro);
            cli_nr.Text = Funcoes.Get_Str(App.CLIV.cli_nr);
            cli_compl.Text = Funcoes.Get_Str(App.CLIV.cli_compl);
            cli_bairro.Text = Funcoes.Get_Str(App.CLIV.cli_bairro);
            cli_cidade.Text = Funcoes.Get_Str(App.CLIV.cli_cidade);
            Funcoes.PosicionaPicker(cli_uf, "-", Funcoes.Get_Str(App.CLIV.cli_uf));
            cli_cep_e.Text = App.CLIV.cli_cep_e;
            cli_logradouro_e.Text = App.CLIV.cli_logradouro_e;
            cli_nr_e.Text = App.CLIV.cli_nr_e;
            cli_compl_e.Text = App.CLIV.cli_compl_e;
            cli_bairro_e.Text = App.CLIV.cli_bairro_e;
            cli_cidade_e.Text = App.CLIV.cli_cidade_e;
            Funcoes.PosicionaPicker(cli_uf_e, "-", App.CLIV.cli_uf_e);
            cli_cep_c.Text = App.CLIV.cli_cep_c;
            cli_logradouro_c.Text = App.CLIV.cli_logradouro_c;
            cli_nr_c.Text = App.CLIV.cli_nr_c;
            cli_compl_c.Text = App.CLIV.cli_compl_c;
            cli_bairro_c.Text = App.CLIV.cli_bairro_c;
            cli_cidade_c.Text = App.CLIV.cli_cidade_c;
            Funcoes.PosicionaPicker(cli_uf_c, "-", App.CLIV.cli_uf_c);
            Funcoes.PosicionaPicker(cli_vend_id, Funcoes.Get_Str(App.CLIV.cli_vend_descr));
            Funcoes.PosicionaPicker(cli_rot_id, Funcoes.Get_Str(App.CLIV.cli_rot_descr));
            Funcoes.PosicionaPicker(cli_seg_id, Funcoes.Get_Str(App.CLIV.cli_seg_descr));
            Funcoes.PosicionaPicker(cli_ratv_id, Funcoes.Get_Str(App.CLIV.cli_ratv_descr));
            // The schedule codes are passed with "." as separator, the character that follows each
            // code in the "code.label" items built by MontarCombos.
            Funcoes.PosicionaPicker(cli_freq_vis, ".", Funcoes.Get_Str(App.CLIV.cli_freq_vis));
            Funcoes.PosicionaPicker(cli_dia_vis, ".", Funcoes.Get_Str(App.CLIV.cli_dia_vis));
            Funcoes.PosicionaPicker(cli_sem_vis, ".", Funcoes.Get_Str(App.CLIV.cli_sem_vis));
            cli_seq_vis.Text = Funcoes.Get_Str(App.CLIV.cli_seq_vis);
            cli_obs.Text = Funcoes.Get_Str(App.CLIV.cli_obs);
            cli_rfb_sit.Text = Funcoes.Get_Str(App.CLIV.cli_rfb_sit);
            cli_rfb_dta_sit.Text = Funcoes.Get_Str(App.CLIV.cli_rfb_dta_sit);
            cli_rfb_data.Text = Funcoes.Get_Str(App.CLIV.cli_rfb_data);
            cli_rfb_nat.Text = Funcoes.Get_Str(App.CLIV.cli_rfb_nat);
            cli_rfb_cap.Text = Funcoes.Get_Str(App.CLIV.cli_rfb_cap);
            cli_rfb_porte.Text = Funcoes.Get_Str(App.CLIV.cli_rfb_porte);
            cli_rfb_qsa.Text = Funcoes.Get_Str(App.CLIV.cli_rfb_qsa);
            cli_rfb_cnae.Text = Funcoes.Get_Str(App.CLIV.cli_rfb_cnae);
            cli_rfb_cnae_sec.Text = Funcoes.Get_Str(App.CLIV.cli_rfb_cnae_sec);
            // A stored RFB opening date means the data came from a lookup, so
            // BloqueiaEdicao(false) locks the fields it supplied.
            if (!Funcoes.Vazio(cli_rfb_data.Text))
                BloqueiaEdicao(false);
        }
        catch (Exception) { }
    }
    /// <summary>
    /// Sets IsEnabled on name, trade name, CNPJ and the commercial CEP, street, district, city and
    /// UF to lEnabled. True enables them and false locks them. CPF, IE, e-mail, phones, number and
    /// complement are never touched.
    /// </summary>
    public void BloqueiaEdicao(bool lEnabled)
    {
        cli_nome.IsEnabled = lEnabled;
        cli_fantasia.IsEnabled = lEnabled;
        cli_cnpj.IsEnabled = lEnabled;
        cli_cep.IsEnabled = lEnabled;
        cli_logradouro.IsEnabled = lEnabled;
        cli_bairro.IsEnabled = lEnabled;
        cli_cidade.IsEnabled = lEnabled;
        cli_uf.IsEnabled = lEnabled;
    }
    /// <summary>
    /// Unlocks the lookup fields, validates the CNPJ, and reads the RFB_API and RFB_API_TIPO
    /// Parametro rows for the current company. With a connection and type "1", it queries through
    /// Get_CNPJ, sending the RFB_API value as the token parameter. On success it fills identity,
    /// address, contact and hidden RFB entries, confirms, and locks the fields again. An empty
    /// RFB_API or any other type ends without a message.
    /// </summary>
    public async Task CONSULTAR_RFB(string sCNPJ)
    {
        try
        {
            BloqueiaEdicao(true);
            if (Funcoes.Vazio(sCNPJ))
            {
                await Funcoes.Mensagem("Informe CNPJ a consultar !!!", "ATENÇÃO");
                return;
            }
            if (Validacao.CheckCnpj(sCNPJ) == false)
            {
                await Funcoes.Mensagem("Informe CNPJ VÁLIDO !!!", "ATENÇÃO");
                return;
            }
            using (var conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                // If either parameter row is absent, FirstOrDefault gives null, reading sys_valor
                // throws, and the outer catch ends the lookup silently.
                var sUrlConsultCnpj = (conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "API" && p.sys_campo == "RFB_API")).sys_valor;
                var sAPI_TIPO = (conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "API" && p.sys_campo == "RFB_API_TIPO")).sys_valor;
                if (!Funcoes.Vazio(sUrlConsultCnpj))
                {
                    if (!Funcoes.IsConnected())
                    {
                        Funcoes.Aviso("*** DISPOSITIVO NÃO CONECTADO ***"); return;
                    }
                    if (sAPI_TIPO == "1")
                    {
                        Funcoes.ShowPopup("Aguarde\nConsultando Receita...", "", true, true);
                        // An empty reply from Get_CNPJ deserialises to null, so rt.status throws
                        // and the outer catch ends the call. The popup is hidden before that
                        // check, so it still closes.
                        var rt = JsonConvert.DeserializeObject<HUBDEV_Ret>(await Get_CNPJ("cnpj", sUrlConsultCnpj, sCNPJ));
                        Funcoes.HidePopup();
                        if (rt.status)
                        {
                            cli_nome.Text = Funcoes.Get_Str(rt.result.nome);
                            cli_fantasia.Text = Funcoes.Get_Str(rt.result.fantasia).ToUpper();
                            cli_fantasia.Text = Funcoes.Get_Str(rt.result.fantasia).ToUpper();
                            cli_cep.Text = Funcoes.RemoverMascara(Funcoes.Get_Str(rt.result.cep));
                            cli_logradouro.Text = Funcoes.RemoverAcentuacao(Funcoes.Get_Str(rt.result.logradouro)).ToUpper();
                            cli_nr.Text = Funcoes.Get_Str(rt.result.numero);
                            cli_logradouro.Text = Funcoes.RemoverAcentuacao(Funcoes.Get_Str(rt.result.logradouro)).ToUpper();
                            cli_compl.Text = Funcoes.RemoverAcentuacao(Funcoes.Get_Str(rt.result.complemento)).ToUpper();
                            cli_bairro.Text = Funcoes.RemoverAcentuacao(Funcoes.Get_Str(rt.result.bairro)).ToUpper();
                            cli_cidade.Text = Funcoes.RemoverAcentuacao(Funcoes.Get_Str(rt.result.municipio)).ToUpper();
                            Funcoes.PosicionaPicker(cli_uf, "-", Funcoes.RemoverAcentuacao(Funcoes.Get_Str(rt.result.uf)).ToUpper());
                            cli_email.Text = Funcoes.Get_Str(rt.result.email);
                            cli_fone_com.Text = Funcoes.RemoverMascara(Funcoes.Get_Str(rt.result.telefone));
                            // IE is taken from the state-of-origin registration in the response.
                            cli_ie.Text = Funcoes.Get_Str(rt.result.inscricoes_estaduais.ie_uf_origem);

                            cli_rfb_sit.Text = Funcoes.Get_Str(rt.result.situacao);
                            cli_rfb_dta_sit.Text = Funcoes.Get_Str(rt.result.dt_situacao_cadastral);
                            cli_rfb_data.Text = Funcoes.Get_Str(rt.result.abertura);
                            cli_rfb_nat.Text = Funcoes.Get_Str(rt.result.natureza_juridica);
                            cli_rfb_cap.Text = Funcoes.Get_Str(rt.result.capital_social);
                            // Failures while reading activities, partners or size are contained
                            // here, so the success message and field locking still happen. Values
                            // written before the failure remain.
                            try
                            {
                                cli_rfb_cnae.Text = Funcoes.Get_Str(rt.result.atividade_principal.code) + "." + Funcoes.Get_Str(rt.result.atividade_principal.text);
                                string sJson = "";
                                if (rt.result.quadro_socios != null)
                                {
                                    foreach (var s in rt.result.quadro_socios)
                                    {
                                        // Each partner becomes one accent-free line ending in
                                        // "\n", so two partners give two lines in cli_rfb_qsa.
                                        sJson = sJson + Funcoes.RemoverAcentuacao(s) + "\n";
                                    }
                                }
                                cli_rfb_qsa.Text = sJson;
                                cli_rfb_porte.Text = Funcoes.Get_Str(rt.result.porte);
                                sJson = "";
                                if (rt.result.atividade_secundarias != null)
                                {
                                    foreach (HUBDEV_atividade s in rt.result.atividade_secundarias)
                                    {
                                        // Secondary activities are written one per line as
                                        // code.text, matching the code.text form used for the main
                                        // activity.
                                        sJson = sJson + Funcoes.RemoverAcentuacao(s.code) + "." + Funcoes.RemoverAcentuacao(s.text) + "\n";
                                    }
                                }
                                cli_rfb_cnae_sec.Text = sJson;
                            }
                            catch (Exception) { }
                            await Funcoes.Mensagem("CONSULTA REALIZADA COM SUCESSO !!!", "CONSULTA RECEITA FEDERAL");
                            // Locking after a successful fill keeps the RFB-supplied name and
                            // address from being edited until the type switch is changed.
                            BloqueiaEdicao(false);
                            return;
                        }
                        else
                        {
                            await Funcoes.Mensagem("CNPJ Digitado não localizado na base da receita ou aguarde alguns minutos para realizar nova consulta !!", "ATENÇÃO");
                        }
                    }
                }
            }
        }
        catch (Exception) { }
    }
    /// <summary>
    /// Requires a non-empty CEP and a connection. It then downloads the ViaCEP JSON for that CEP
    /// synchronously. When the reply carries a cep, it fills the commercial CEP, street, district
    /// and city and positions the UF picker with '-' as separator. Number and complement are left
    /// as they are. The popup is hidden after the try block, covering success and exceptions.
    /// </summary>
    public async Task CONSULTAR_CEP(string sCEP)
    {
        try
        {
            if (Funcoes.Vazio(sCEP))
            {
                await Funcoes.Mensagem("Informe CEP a consultar !!!", "ATENÇÃO");
                return;
            }
            using (var conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                if (!Funcoes.IsConnected())
                {
                    Funcoes.Aviso("*** DISPOSITIVO NÃO CONECTADO ***"); return;
                }
                Funcoes.ShowPopup("Aguarde. Consultando CEP...", "", true, true);
                string url = "https://viacep.com.br/ws/" + sCEP + "/json/";
                ViaCep viuser =
                JsonConvert.DeserializeObject<ViaCep>(new WebClient
                { Encoding = Encoding.UTF8 }.DownloadString(url));
                // A reply without a cep leaves every address field untouched and shows no message.
                if (!Funcoes.Vazio(viuser.cep))
                {
                    cli_cep.Text = Funcoes.Get_Str(viuser.cep);
                    cli_logradouro.Text = Funcoes.Get_Str(viuser.logradouro);
                    cli_bairro.Text = Funcoes.Get_Str(viuser.bairro);
                    cli_cidade.Text = Funcoes.Get_Str(viuser.localidade);
                    Funcoes.PosicionaPicker(cli_uf, "-", Funcoes.Get_Str(viuser.uf));
                }
            }
        }
        catch (Exception) { }
        Funcoes.HidePopup();
    }
    /// <summary>
    /// Builds a client with base App.UrlBase plus "/api/" and sends a GET to the endpoint with the
    /// token and CNPJ as query parameters. The request carries the user's bearer token, tenant id
    /// and user id headers. Returns the body on a success status and "" on any other status or
    /// exception. The CNPJ is sent exactly as passed, mask characters included.
    /// </summary>
    private async Task<string> Get_CNPJ(string _endpoint, string _token, string _cnpj)
    {
        string lRet = "";
        try
        {
            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(App.UrlBase + "/api/");
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Authorization", string.Format("Bearer {0}", App.USR.accessToken));
            client.DefaultRequestHeaders.Add("TenantId", App.USR.usr_tenant_id);
            client.DefaultRequestHeaders.Add("UsuarioId", App.USR.usr_id);
            HttpResponseMessage response = await client.GetAsync(_endpoint + "?token=" + _token + "&cnpj=" + _cnpj);
            if (response.IsSuccessStatusCode)
            {
                lRet = await response.Content.ReadAsStringAsync();
            }
        }
        catch (Exception) { }
        return lRet;
    }
    /// <summary>
    /// Uploads App.CLIV through _db.Enviar_ClienteVis. On status "true", the returned token and id
    /// replace cli_guid and cli_id, the record is marked sent with "S", it is updated locally and
    /// the page closes. Otherwise the server message is shown and the record stays "N".
    /// </summary>
    private async Task ENVIAR_VISITA()
    {
        var lenv = true;
        try
        {
            // The signature rule applies only for an empty origin. Origin "CLI" goes straight to
            // the upload.
            if (Funcoes.Vazio(sORIGEM))
            {
                // The signature file is looked up by the current cli_guid, so it must have been
                // saved under the token the record holds now.
                var sSign = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), App.CLIV.cli_guid + "_signature.png");
                var sParam = "";
                using (var conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                {
                    sParam = conn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_CLI_SIGN")?.sys_valor;
                }
                // The upload is blocked when REGRA_CLI_SIGN is "2", the tenant is not the one
                // excluded here by name, and no signature file exists. Any other parameter value,
                // or a missing row (null), lets it proceed.
                if ((sParam == "2" && App.TenantId != "BRINOVIK" && !File.Exists(sSign)))
                {
                    if ((await Funcoes.Sn("ATENÇÃO !!!", "ARQUIVO DE ASSINATURA NÃO LOCALIZADO PARA O CLIENTE\nPROCEDA COM A COLETA DE ASSINATURA DO MESMO !!!")) == true)
                    {
                        // Answering yes opens the capture page. The upload is skipped either way,
                        // and the user must save again after capturing.
                        await Navigation.PushAsync(new Foto("cliv", "FOTO VISITA"));
                    }
                    return;
                }
            }
            // After SALVAR a record's _id is at least 1, so this guard passes for every record
            // SALVAR has just written.
            if (App.CLIV._id > 0 & lenv)
            {
                StatusService rsp = new StatusService();
                Funcoes.ShowPopup("AGUARDE. Enviando Visita...", "", true, true);
                rsp = await _db.Enviar_ClienteVis(App.CLIV);
                Funcoes.HidePopup();
                // The server's status arrives as the text "true". The token and id it returns
                // become the record's identity for later saves and lookups.
                if (rsp.status == "true")
                {
                    App.CLIV.cli_guid = rsp.token;
                    App.CLIV.cli_id = rsp.id;
                    App.CLIV.cli_flg_send = "S";
                    DB.Update(ref App.CLIV);
                    await Funcoes.Mensagem(rsp.message, "ATENÇÃO");
                    await Navigation.PopAsync();
                }
                else
                {
                    await Funcoes.Mensagem(rsp.message, "ATENÇÃO");
                }
            }
        }
        catch (Exception) { }
        // HidePopup runs again after the try, so the popup also closes when the upload throws.
        Funcoes.HidePopup();
    }
}
