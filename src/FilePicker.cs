/*
 * Lets the user attach PDF or image files to whichever record the origin code picks ("cli", "cliv"
 * or "os"), upload them and list what has been attached. The constructor builds the page and fills
 * the list once; the upload button runs SEND_FILE, which picks a file, reads it into bytes, asks
 * for confirmation, sends it through DataService and, on success, records a FileStorage row
 * locally. CARREGAR_ALBUM then rebuilds the list from those local rows. All three methods branch
 * on the same origin code and read the matching App record (CLI, CLIV or OS), so that record must
 * be set before the page opens.
 */
using ZenroRix.Models;
using ZenroRix.Services;
using SQLite;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace ZenroRix;

public class FilePicker : ContentPage
{
    private Button btCLOSE;
    private Button btSEND_FILE;
    private DataService _db = new DataService();
    private Label lbTIT;
    /// <summary>
    /// Origin code set once in the constructor and compared by SEND_FILE and CARREGAR_ALBUM to
    /// choose the record, the upload target and the list filter.
    /// </summary>
    private string _file_origem;
    /// <summary>
    /// Cleaned name of the file last picked; it is used for the confirmation text, the upload
    /// description and the local FileStorage row.
    /// </summary>
    private string _file_name = "";

    /// <summary>
    /// Holds one framed row per attached file and is refilled by CARREGAR_ALBUM after each upload
    /// attempt.
    /// </summary>
    private VerticalStackLayout cvALBUM;

    public FilePicker(string FileOrigem)
    {
        Title = "Enviar Anexos";

        try
        {
            _file_origem = FileOrigem;

            cvALBUM = new VerticalStackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = 5
            };

            ScrollView scrollView = new()
            {
                Content = cvALBUM,
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = ScrollOrientation.Vertical
            };

            // A fixed height keeps the file list from growing past 300 units, so the upload button
            // below stays in place.
            scrollView.HeightRequest = 300;


            // The title shows the name field of whichever App record matches the origin.
            if (_file_origem == "cli")
                lbTIT = new Label
                {
                    Text = App.CLI.cli_fantasia + " ",
                    Margin = 10,
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center
                };

            if (_file_origem == "cliv")
                lbTIT = new Label
                {
                    Text = App.CLIV.cli_nome + " ",
                    Margin = 10,
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center
                };

            if (_file_origem == "os")
                lbTIT = new Label
                {
                    Text = App.OS.os_cli_nome + " ",
                    Margin = 10,
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center
                };

            btCLOSE = new Button
            {
                ImageSource = "cancel.png",
                Text = "SAIR",
                FontSize = 18,
                HorizontalOptions = LayoutOptions.End
            };
            btCLOSE.Clicked += async (s, e) => 
            { 
                await Navigation.PopAsync(); 
            };

            btSEND_FILE = new Button
            {
                Text = "ENVIAR DOCUMENTOS",
                ImageSource = "upload.png",
                Padding = new(10, 20),
                FontAttributes = FontAttributes.Bold,
                ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Top, 0)
            };
            btSEND_FILE.Clicked += async (s, e) => { await SEND_FILE(); };

            ScrollView scrollView2 = new();



            // The page content is an outer scroll view wrapping the title, the inner file list, a
            // 2-unit divider and the upload button.
            Content = scrollView2;

            VerticalStackLayout vsGeral3 = new()
            {
                 Padding = 10,
                 Spacing = 10,
                 Children = 
                 { 
                    lbTIT,
                    scrollView, new BoxView
                    { 
                        HeightRequest = 2
                    }, btSEND_FILE
                 }
            };

            scrollView2.Content = vsGeral3;
        }
        catch (Exception f) { }


        // Runs after the try block, so the list is filled once cvALBUM exists.
        CARREGAR_ALBUM();
    }

  

    /// <summary>
    /// PickAsync returns null when the user cancels; in that case nothing is sent, but the list is
    /// still reloaded at the end.
    /// </summary>
    private async Task SEND_FILE()
    {
        try
        {
            // Each platform names file types in its own way: iOS and WinUI take extensions,
            // Android takes MIME types.
            Dictionary<DevicePlatform, IEnumerable<string>> platformFileType = new Dictionary<DevicePlatform, IEnumerable<string>> {
            { DevicePlatform.iOS, new[] { "public.my.comic.extension", ".pdf", ".png", ".jpeg", ".jpg" } },
            { DevicePlatform.Android, new[] { "application/pdf", "image/jpeg", "image/png" } },
                    { DevicePlatform.WinUI, new[] { ".pdf", ".png", ".jpeg", ".jpg" } }
                };

            var fileType = new FilePickerFileType(platformFileType);
            PickOptions options = new() { PickerTitle = "Selecione Arquivo", FileTypes = fileType };

            var file = await Microsoft.Maui.Storage.FilePicker.Default.PickAsync(options);

            if (file != null)
            {
                // The type is found from the upper-cased name's ending, so "Nota.PDF" gives "pdf".
                // With no match it stays "unkonw", which is not a substring of "pdf.jpg.jpeg.png",
                // so the check below rejects the file.
                string _tipo = "unkonw";
                if (file.FileName.ToUpper().EndsWith("PDF")) _tipo = "pdf";
                if (file.FileName.ToUpper().EndsWith("JPG")) _tipo = "jpg";
                if (file.FileName.ToUpper().EndsWith("JPEG")) _tipo = "jpeg";
                if (file.FileName.ToUpper().EndsWith("PNG")) _tipo = "png";

                if (!"pdf.jpg.jpeg.png".Contains(_tipo))
                {
                    await Aplicacao.Funcoes.Mensagem("*** ANEXO INVÁLIDO ***", "ATENÇÃO");
                    // This return leaves the method before the list reload at its end.
                    return;
                }

                // Accents and spaces are removed from the name before it is used in the upload
                // description and the local record.
                _file_name = Aplicacao.Funcoes.RemoverAcentuacao(file.FileName).Replace(" ", "");
                if (_file_name.Length > 100) _file_name = _file_name.Substring(100);

                // The whole file is copied into memory because Send_File takes the content as a
                // byte array.
                var stream = await file.OpenReadAsync();

                using MemoryStream ms = new MemoryStream();
                stream.CopyTo(ms);

                var bytes = ms.ToArray();

                ms.Close(); ms.Dispose();
                stream.Close(); stream.Dispose();

                // Nothing is uploaded unless the user confirms; the wait popup stays up only while
                // Send_File runs.
                if (await Aplicacao.Funcoes.Sn("Envio de Anexo", "CONFIRMA O ENVIO DO ANEXO " + _file_name + " ?"))
                {
                    Aplicacao.Funcoes.ShowPopup("Aguarde. Enviando Arquivo...", "", true, true);

                    string _hash = "";
                    if (_file_origem == "cli") _hash = App.CLI.cli_id.ToString();
                    // For "cliv" the key is the guid plus the current time, e.g. guid "g1" at
                    // 14:05:09 on 3 Mar 2024 gives "g1_03032024 140509", so each upload for that
                    // record gets a distinct key.
                    if (_file_origem == "cliv") _hash = App.CLIV.cli_guid + "_" + DateTime.Now.ToString("ddMMyyyy HHmmss");
                    if (_file_origem == "os") _hash = App.OS.os_os_id.ToString();

                    StatusService status = new StatusService();

                    // The origin code is sent in upper case as the upload category, with the
                    // cleaned file name after "Anexos ".
                    if (_file_origem == "cli") status = await _db.Send_File("CLI", "Anexos " + _file_name, _tipo, _hash, bytes);
                    
                    if (_file_origem == "cliv") status = await _db.Send_File("CLIV", "Anexos " + _file_name, _tipo, _hash, bytes);
                    
                    if (_file_origem == "os") status = await _db.Send_File("OS", "Anexos " + _file_name, _tipo, _hash, bytes);

                     Aplicacao.Funcoes.HidePopup();

                    // Only the text "true" counts as success; any other status shows the service's
                    // message and saves nothing locally.
                    if (status.status == "true")
                    {
                        await Aplicacao.Funcoes.Mensagem("*** ANEXO ENVIADO ***", "ATENÇÃO");


                        // The local row is linked by type and id to the same record the list
                        // filter below matches, so the new file shows up on reload. Its
                        // description keeps the upload key, which for "cliv" includes the
                        // timestamp.
                        var x = new FileStorage();
                        if (_file_origem == "cli")
                        {
                            x.fsto_lnk_tipo = "cli";
                            x.fsto_hash = App.CLI.cli_id.ToString();
                            x.fsto_lnk_id = App.CLI.cli_id.ToString();
                        }


                        if (_file_origem == "cliv")
                        {
                            x.fsto_lnk_tipo = "cliv";
                            x.fsto_hash = App.CLIV.cli_guid;
                            x.fsto_lnk_id = App.CLIV.cli_guid;
                        }

                        if (_file_origem == "os")
                        {
                            x.fsto_lnk_tipo = "os";
                            x.fsto_hash = App.OS.os_os_id.ToString();
                            x.fsto_lnk_id = App.OS.os_os_id.ToString();
                        }

                        x.fsto_arq = _file_name;
                        x.fsto_descr = _hash;
                         
                        DB.Insert(ref x);
                    }
                    else
                        await Aplicacao.Funcoes.Mensagem(status.message, "ATENÇÃO");

                }


                file = null;
            }

            file = null;

        }
        catch (Exception f)
        {
            // Hiding the popup here too means a failure during upload does not leave the wait
            // popup on screen.
            Aplicacao.Funcoes.HidePopup();
            await Aplicacao.Funcoes.Mensagem(f.Message, "ATENÇÃO");
        }

        // The list is refreshed after every finished attempt, whether it was sent, refused or
        // failed.
        CARREGAR_ALBUM();
    }

    /// <summary>
    /// Reads every FileStorage row from the local SQLite database, keeps those whose link type and
    /// id match the current origin record, and turns each one into a framed row. The filtering is
    /// done in memory after loading the whole table.
    /// </summary>
    private void CARREGAR_ALBUM()
    {
        try
        {
            ObservableCollection<View> itens = new();

            using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation))
            {
                var dados = conn.Table<FileStorage>().ToList();

                if (_file_origem == "cli")
                {
                    dados = dados.Where(x => x.fsto_lnk_tipo == "cli" && x.fsto_lnk_id == App.CLI.cli_id.ToString()).ToList();
                }

                if (_file_origem == "cliv")
                {
                    dados = dados.Where(x => x.fsto_lnk_tipo == "cliv" && x.fsto_lnk_id == App.CLIV.cli_guid).ToList();

                }

                if (_file_origem == "os")
                {
                    dados = dados.Where(x => x.fsto_lnk_tipo == "os" && x.fsto_lnk_id == App.OS.os_os_id.ToString()).ToList();
                }


                foreach (var x in dados)
                {
                    Grid grid = new()
                    {
                        Padding = new Thickness(5, 5)
                    };

                    grid.RowDefinitions.Add(new RowDefinition());
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
                    grid.ColumnDefinitions.Add(new ColumnDefinition());

                    // The label shows the description (the upload key) on the first line and the
                    // file name on the second.
                    var lbFILE = new Label { Text = x.fsto_descr + "\n" + x.fsto_arq };

                    // The file name is used as the image source; PDFs get the "pdf.png" icon
                    // instead, since they cannot be shown as an image.
                    var img = new Image
                    {
                        Source = x.fsto_arq,
                        Aspect = Aspect.AspectFit,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };

                    if (x.fsto_arq.ToLower().EndsWith("pdf"))
                        img.Source = "pdf.png";

                    img.WidthRequest = 32;
                    img.HeightRequest = 32;

                    grid.Add(img, 0, 0);
                    grid.Add(lbFILE, 1, 0);

                    Frame fr = new()
                    { 
                        CornerRadius = 5, Margin = 5,
                        Content = grid
                    };

                    itens.Add(fr);
                }
            }

            // The new rows are built completely before the old ones are cleared, so an error while
            // reading leaves the previous list in place.
            cvALBUM.Children.Clear();

            foreach (var x in itens)
                cvALBUM.Children.Add(x);

        }
        catch (Exception f) { }
    }




}
