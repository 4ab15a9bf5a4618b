/*
 * Shows, captures, stores and uploads images tied to one record, chosen by the origin key passed
 * to the constructor. The constructor builds the layout, takes the title from the App static
 * record for that origin, wires the handlers and then loads the album. A camera tap runs
 * TIRAR_FOTO, which copies the photo into the cache directory and builds a FileStorage row linked
 * by origin. Strokes on the drawing surface refresh the shared oIMG_STREAM, which OBTER_ASSINATURA
 * writes out as a file. ENVIAR_FOTO and CLEAR_FOTO both act on the rows that match the origin.
 * Every path that changes rows ends by calling CARREGAR_ALBUM, which redraws the album and resets
 * button visibility.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Linq;
using System.Runtime;
namespace ZenroRix
{
    public class Foto : ContentPage
    {
        /// <summary>
        /// Every method branches on an exact, case-sensitive match of this key against cli, cliv,
        /// clip, pesq, pesc, psku, os, com, orc or vis. The App record for the matching origin is
        /// read at each call, so it must still hold the record while the page is open.
        /// </summary>
        string _origem_foto;
        /// <summary>
        /// Read only in ENVIAR_FOTO, where accents are removed before it goes to Send_File as the
        /// description argument.
        /// </summary>
        string _descr_foto;
        Button btCLOSE;
        Button btSEND_FOTO;
        Button btCLEAR_FOTO;
        Label lbTIT;
        /// <summary>
        /// Holds one Image per row in _album and is rebuilt from scratch on each load. Its 250
        /// height matches the HeightRequest given to each image.
        /// </summary>
        HorizontalStackLayout cvALBUM;

        /// <summary>
        /// Used only for the Send_File upload in ENVIAR_FOTO.
        /// </summary>
        Services.DataService _db = new Services.DataService();
        Image imgFOTO = new Image
        {
            Source = "camera_add.png",
            WidthRequest = 32,
            HeightRequest = 32,
        };
        /// <summary>
        /// Hidden by default. The constructor shows it for cli, os, orc and vis, the same origins
        /// for which OBTER_ASSINATURA fills the link fields.
        /// </summary>
        Image imgSIGN = new Image
        {
            IsVisible = false,
            Source = "edit.png",
            WidthRequest = 32,
            HeightRequest = 32,
        };
        /// <summary>
        /// Holds the save button and the drawing surface. A tap on imgSIGN toggles it, and a saved
        /// signature hides it.
        /// </summary>
        Frame fraSIGN = new Frame
        {
            IsVisible = false,
            HeightRequest = 300,
        };
        VerticalStackLayout slSIGN = new VerticalStackLayout();
        DrawingView oSIGN = new DrawingView();
        /// <summary>
        /// Buffer of the latest rendered drawing, shared by the stroke handler and
        /// OBTER_ASSINATURA. Before any stroke it is empty, and OBTER_ASSINATURA writes whatever it
        /// holds.
        /// </summary>
        MemoryStream oIMG_STREAM = new MemoryStream();
        /// <summary>
        /// Path of the last captured copy. TIRAR_FOTO resets it to "" before each capture and
        /// treats "" as a failed capture.
        /// </summary>
        string _file_name = "";
        /// <summary>
        /// Rows found by the last load. ENVIAR_FOTO sends a copy of this list, so it uploads what
        /// is on screen rather than running a fresh query.
        /// </summary>
        List<FileStorage> _album = new List<FileStorage>();
        /// <summary>
        /// origemFoto picks the title, the link fields and the filters. descrFoto is used only on
        /// upload. Exceptions raised while building are caught without a message.
        /// </summary>
        public Foto(string origemFoto, string descrFoto)
        {

            Title = "Tirar Fotos";
            try
            {
                _origem_foto = origemFoto;
                _descr_foto = descrFoto;
                cvALBUM = new HorizontalStackLayout { HeightRequest = 250, HorizontalOptions = LayoutOptions.Fill, Margin = 5 };


                // The checks are independent ifs, but the keys are distinct strings, so at most
                // one builds lbTIT. Each label takes a name from the App record for that origin.
                if (_origem_foto == "cli")
                {
                    imgSIGN.IsVisible = true;
                    lbTIT = new Label
                    {
                        Text = App.CLI.cli_fantasia + " ",
                        Margin = 10,
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center
                    };
                }
                if (_origem_foto == "cliv")
                {
                    lbTIT = new Label
                    {
                        Text = App.CLIV.cli_nome + " ",
                        Margin = 10,
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center
                    };
                }
                if (_origem_foto == "clip")
                {
                    lbTIT = new Label
                    {
                        Text = App.CLIP.cli_nome + " ",
                        Margin = 10,
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center
                    };
                }
                // The pesq title reads the client name from App.CLIP, so App.CLIP must be set as
                // well as App.PESQ.
                if (_origem_foto == "pesq")
                {
                    lbTIT = new Label
                    {
                        Text = App.CLIP.cli_fantasia + "\n" + App.PESQ.pesq_descr + " ",
                        Margin = 10,
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center
                    };
                }
                if (_origem_foto == "pesc")
                {
                    lbTIT = new Label
                    {
                        Text = App.PESC.pesc_descr + " ",
                        Margin = 10,
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center
                    };
                }
                // Three records are joined with line breaks: App.CLIP, App.PESQ and App.PSKU. All
                // three must be set.
                if (_origem_foto == "psku")
                {
                    lbTIT = new Label
                    {
                        Text = $"{App.CLIP.cli_fantasia}\n{App.PESQ.pesq_descr}\n{App.PSKU.psku_descr} ",
                        Margin = 10,
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalTextAlignment = TextAlignment.Center
                    };
                }
                // The ?? "" turns a null client name into an empty title. This origin also shows
                // the signature icon.
                if (_origem_foto == "os")
                {
                    imgSIGN.IsVisible = true;
                    lbTIT = new Label
                    {
                        Text = App.OS.os_cli_nome ?? "",
                        Margin = 10,
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalTextAlignment = TextAlignment.Center
                    };
                }
                if (_origem_foto == "com")
                {
                    lbTIT = new Label
                    {
                        Text = App.COM.com_cli_nome ?? "",
                        Margin = 10,
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalTextAlignment = TextAlignment.Center
                    };
                }
                if (_origem_foto == "orc")
                {
                    imgSIGN.IsVisible = true;
                    lbTIT = new Label
                    {
                        Text = App.PEDF.pedf_cli_nome ?? "",
                        Margin = 10,
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalTextAlignment = TextAlignment.Center
                    };
                }
                if (_origem_foto == "vis")
                {
                    imgSIGN.IsVisible = true;
                    lbTIT = new Label
                    {
                        Text = App.VIS.vis_cli_nome ?? "",
                        Margin = 10,
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center
                    };
                }
                btCLOSE = new Button { ImageSource = "cancel.png", Text = "SAIR", HorizontalOptions = LayoutOptions.End };
                btCLOSE.Clicked += async (s, e) => await Navigation.PopAsync();

                btSEND_FOTO = new Button
                {
                    Text = "ENVIAR",
                    ImageSource = "upload.png",
                    Margin = 10,
                    FontAttributes = FontAttributes.Bold,
                    ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Right, 0)
                };
                // ENVIAR_FOTO runs only when Funcoes.Sn returns true for the confirmation.
                btSEND_FOTO.Clicked += async (s, e) =>
                {
                    if (await Funcoes.Sn("Envio de Documentos", "CONFIRMA O ENVIO DE FOTOS?"))
                        await ENVIAR_FOTO();
                };
                // Stays hidden until CARREGAR_ALBUM finds rows for an origin that allows sending.
                btSEND_FOTO.IsVisible = false;

                btCLEAR_FOTO = new Button
                {
                    Text = "Limpar",
                    ImageSource = "delete.png",
                    Margin = 10,
                    FontAttributes = FontAttributes.Bold,
                    ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Right, 0)
                };
                // The album is cleared only after the user confirms.
                btCLEAR_FOTO.Clicked += async (s, e) =>
                {
                    if (await Funcoes.Sn("Limpeza de Album", "CONFIRMA A LIMPEZA DO ALBUM?"))
                        CLEAR_FOTO();
                };
                btCLEAR_FOTO.IsVisible = false;

                // TIRAR_FOTO is async void, so the tap handler does not wait for it. Its errors
                // are shown inside it.
                var target = new TapGestureRecognizer();
                imgFOTO.GestureRecognizers.Add(target);
                target.Tapped += (s, e) =>
                {
                    TIRAR_FOTO();
                };

                oSIGN = new DrawingView
                {
                    HeightRequest = 300,
                    BackgroundColor = Color.Parse("AliceBlue"),
                    LineWidth = 2,
                    IsMultiLineModeEnabled = true
                };
                // After each finished stroke, the whole drawing is rendered at 300x300 and
                // replaces the buffer. SetLength(0) matters when the new image is shorter than the
                // old one, since stale trailing bytes would otherwise stay after it.
                oSIGN.DrawingLineCompleted += async (s, e) =>
                {
                    using var stream = await oSIGN.GetImageStream(300, 300);
                    oIMG_STREAM.SetLength(0);
                    await stream.CopyToAsync(oIMG_STREAM);
                };
                var target_sign = new TapGestureRecognizer();
                imgSIGN.GestureRecognizers.Add(target_sign);
                // Lines are cleared on every tap, whether the frame opens or closes, so each
                // opening starts on a blank surface.
                target_sign.Tapped += (s, e) =>
                {
                    oSIGN.Lines.Clear();
                    fraSIGN.IsVisible = !fraSIGN.IsVisible;
                };
                // Saves the current buffer as an album row through OBTER_ASSINATURA.
                var btOBTER_SIGN = new Button { Text = "Obter Assinatura" };
                btOBTER_SIGN.Clicked += async (s, e) => await OBTER_ASSINATURA();
                slSIGN.Children.Add(btOBTER_SIGN);
                slSIGN.Children.Add(oSIGN);
                fraSIGN.Content = slSIGN;

                // Two equal columns in one row: the camera icon on the left, the signature icon on
                // the right.
                Grid fot = new Grid
                {
                    RowDefinitions = {
                        new RowDefinition()
                    },
                    ColumnDefinitions = {
                        new ColumnDefinition(),
                        new ColumnDefinition()
                    },
                };
                fot.Add(imgFOTO, 0, 0);
                fot.Add(imgSIGN, 1, 0);
                // Send sits in the left column and clear in the right. Either can be hidden by
                // CARREGAR_ALBUM.
                Grid btns = new Grid
                {
                    RowDefinitions = {
                        new RowDefinition()
                    },
                    ColumnDefinitions = {
                        new ColumnDefinition(),
                        new ColumnDefinition()
                    },
                };
                btns.Add(btSEND_FOTO, 0, 0);
                btns.Add(btCLEAR_FOTO, 1, 0);

                // The outer scroll moves the page vertically. The album gets its own horizontal
                // scroll so the 250-high images sit side by side.
                ScrollView sv = new ScrollView();
                Content = sv;
                var albumScroll = new ScrollView
                {
                    Content = cvALBUM,
                    HorizontalOptions = LayoutOptions.Fill,
                    Orientation = ScrollOrientation.Horizontal
                };
                sv.Content = new VerticalStackLayout
                {
                    Padding = new Thickness(10),
                    Spacing = 20,
                    Children = {
                        lbTIT,
                        new BoxView { HeightRequest = 2 },
                        albumScroll,
                        new VerticalStackLayout
                        {
                            Spacing = 10,
                            Padding = 10,
                            Children = {
                                fot,
                                fraSIGN,
                                btns
                        }
                        },
                    }
                };
                // Runs last because CARREGAR_ALBUM writes into cvALBUM and the two buttons, which
                // must already exist.
                CARREGAR_ALBUM();
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Reads the whole FileStorage table and filters it in memory by origin. cli, cliv and clip
        /// match on type and link id. pesq, pesc and psku also need fsto_hash equal to
        /// App.CLIP.cli_hash_pesq. os, com, orc and vis need both hash and link id equal to the
        /// record id. Example: clip with cli_id 57 keeps rows with type "clip" and link id "57".
        /// </summary>
        void CARREGAR_ALBUM()
        {
            try
            {
                // Views are gathered first and the panel is replaced only after the query, so a
                // failure while reading leaves the previous album on screen.
                ObservableCollection<View> _oView = [];
                using SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation, true);
                {
                    var list_album = conn.Table<FileStorage>().ToList();
                    if (_origem_foto == "cli")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "cli" && x.fsto_lnk_id == App.CLI.cli_cnpj).ToList();
                    if (_origem_foto == "cliv")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "cliv" && x.fsto_lnk_id == App.CLIV.cli_guid).ToList();
                    if (_origem_foto == "clip")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "clip" && x.fsto_lnk_id == App.CLIP.cli_id.ToString()).ToList();
                    if (_origem_foto == "pesq")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "pesq" && x.fsto_hash == App.CLIP.cli_hash_pesq && x.fsto_lnk_id == App.PESQ.pesq_id.ToString()).ToList();
                    if (_origem_foto == "pesc")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "pesc" && x.fsto_hash == App.CLIP.cli_hash_pesq && x.fsto_lnk_id == App.PESC.pesc_id.ToString()).ToList();
                    // Rows for psku carry the type "pesp", the same string TIRAR_FOTO writes for
                    // this origin.
                    if (_origem_foto == "psku")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "pesp" && x.fsto_hash == App.CLIP.cli_hash_pesq && x.fsto_lnk_id == App.PSKU.psku_id.ToString()).ToList();
                    if (_origem_foto == "os")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "os" && x.fsto_hash == App.OS.os_os_id.ToString() && x.fsto_lnk_id == App.OS.os_os_id.ToString()).ToList();
                    if (_origem_foto == "com")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "com" && x.fsto_hash == App.COM.com_com_id.ToString() && x.fsto_lnk_id == App.COM.com_com_id.ToString()).ToList();
                    if (_origem_foto == "orc")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "orc" && x.fsto_hash == App.PEDF.pedf_pedf_id.ToString() && x.fsto_lnk_id == App.PEDF.pedf_pedf_id.ToString()).ToList();
                    if (_origem_foto == "vis")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "vis" && x.fsto_hash == App.VIS.vis_id.ToString() && x.fsto_lnk_id == App.VIS.vis_id.ToString()).ToList();
                    // Keeps the filtered rows for ENVIAR_FOTO.
                    _album = list_album;

                    foreach (var item in list_album)
                    {
                        // The stored file path is the image source, so an image shows only while
                        // its file exists on the device.
                        var _img = new Image
                        {
                            Source = item.fsto_arq,
                            Aspect = Aspect.Fill,
                            HorizontalOptions = LayoutOptions.Fill,
                        };
                        _img.HeightRequest = 250;
                        _img.Aspect = Aspect.Fill;
                        _oView.Add(_img);
                    }
                }
                cvALBUM.Children.Clear();
                foreach (var item in _oView)
                {
                    cvALBUM.Children.Add(item);
                }
                // Send appears only when there are rows and the origin is one of six keys.
                // Example: pesq with three rows shows clear but not send.
                btSEND_FOTO.IsVisible = _oView.Count() > 0 && (
                                            _origem_foto == "cli" || _origem_foto == "cliv" || _origem_foto == "os" || _origem_foto == "com" || _origem_foto == "orc" || _origem_foto == "vis"
                                            );

                // Clear shows for any origin that has at least one row.
                btCLEAR_FOTO.IsVisible = _oView.Count() > 0;
            }
            catch (Exception e) { }
        }
        /// <summary>
        /// A null photo, as when capture is cancelled, returns "", and TIRAR_FOTO reports that as
        /// not captured. The copy keeps the picker's file name inside the cache directory. On error
        /// it shows the message and returns "".
        /// </summary>
        async Task<string> LoadPhotoAsync(FileResult photo)
        {
            string PhotoPath = "";
            try
            {
                if (photo == null)
                    return PhotoPath;
                // save the file into local storage
                var newFile = Path.Combine(FileSystem.CacheDirectory, photo.FileName);
                // The using blocks dispose both streams before the path is set, so the copy is
                // complete when the path is returned.
                using (var stream = await photo.OpenReadAsync())
                using (var newStream = File.OpenWrite(newFile))
                    await stream.CopyToAsync(newStream);
                PhotoPath = newFile;
            }
            catch (Exception e)
            {
                Funcoes.Aviso(e.Message);
            }
            return PhotoPath;
        }
        /// <summary>
        /// Called from the tap handler. Each failure ends in a message and returns before any row
        /// is built.
        /// </summary>
        async void TIRAR_FOTO()
        {
            try
            {
                // On Android, only the status of the Photos permission is checked and no prompt is
                // raised. Other platforms go straight to capture.
                if (Microsoft.Maui.Devices.DeviceInfo.Current.Platform == DevicePlatform.Android)
                {
                    if (await GetPhotoLibraryPermission() == false)
                    {
                        await Funcoes.Mensagem("DISPOSITIVO SEM PERMISSÃO DE CAMERA OU STORAGE !", "ATENÇÃO");
                        return;
                    }
                }
                // The random name ending in .jpeg becomes fsto_descr. The file itself keeps the
                // name given by the picker.
                string _token = Funcoes.GerarToken(8) + ".jpeg";
                // Cleared first so a failed capture cannot reuse the previous path.
                _file_name = "";
                try
                {
                    var photo = await MediaPicker.CapturePhotoAsync();
                    _file_name = await LoadPhotoAsync(photo);
                    if (_file_name == "")
                    {
                        await Funcoes.Mensagem("FOTO NÃO CAPTURADA", "ATENÇÃO");
                        return;
                    }
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                    await Funcoes.Mensagem(fnsEx.Message, "ATENÇÃO");
                    return;
                }
                catch (PermissionException pEx)
                {
                    await Funcoes.Mensagem(pEx.Message, "ATENÇÃO");
                    return;
                }
                catch (Exception ex)
                {
                    await Funcoes.Mensagem(ex.Message, "ATENÇÃO");
                    return;
                }
                // For most origins, hash and link id both hold the record id. The survey origins
                // use the client's cli_hash_pesq as hash and the item id as link id, matching the
                // filters in CARREGAR_ALBUM.
                var reg = new FileStorage();
                if (_origem_foto == "cli")
                {
                    reg.fsto_lnk_tipo = "cli";
                    reg.fsto_hash = App.CLI.cli_cnpj;
                    reg.fsto_lnk_id = App.CLI.cli_cnpj;
                }
                if (_origem_foto == "cliv")
                {
                    reg.fsto_lnk_tipo = "cliv";
                    reg.fsto_hash = App.CLIV.cli_guid;
                    reg.fsto_lnk_id = App.CLIV.cli_guid;
                }
                if (_origem_foto == "clip")
                {
                    reg.fsto_lnk_tipo = "clip";
                    reg.fsto_hash = App.CLIP.cli_id.ToString();
                    reg.fsto_lnk_id = App.CLIP.cli_id.ToString();
                }
                if (_origem_foto == "pesq")
                {
                    reg.fsto_lnk_tipo = "pesq";
                    reg.fsto_hash = App.CLIP.cli_hash_pesq.ToString();
                    reg.fsto_lnk_id = App.PESQ.pesq_id.ToString();
                }
                if (_origem_foto == "pesc")
                {
                    reg.fsto_lnk_tipo = "pesc";
                    reg.fsto_hash = App.CLIP.cli_hash_pesq.ToString();
                    reg.fsto_lnk_id = App.PESC.pesc_id.ToString();
                }
                if (_origem_foto == "psku")
                {
                    reg.fsto_lnk_tipo = "pesp";
                    reg.fsto_hash = App.CLIP.cli_hash_pesq.ToString();
                    reg.fsto_lnk_id = App.PSKU.psku_id.ToString();
                }
                if (_origem_foto == "os")
                {
                    reg.fsto_lnk_tipo = "os";
                    reg.fsto_hash = Funcoes.Get_Str(App.OS.os_os_id);
                    reg.fsto_lnk_id = Funcoes.Get_Str(App.OS.os_os_id);
                }
                if (_origem_foto == "com")
                {
                    reg.fsto_lnk_tipo = "com";
                    reg.fsto_hash = Funcoes.Get_Str(App.COM.com_com_id);
                    reg.fsto_lnk_id = Funcoes.Get_Str(App.COM.com_com_id);
                }
                if (_origem_foto == "orc")
                {
                    reg.fsto_lnk_tipo = "orc";
                    reg.fsto_hash = Funcoes.Get_Str(App.PEDF.pedf_pedf_id);
                    reg.fsto_lnk_id = Funcoes.Get_Str(App.PEDF.pedf_pedf_id);
                }
                if (_origem_foto == "vis")
                {
                    reg.fsto_lnk_tipo = "vis";
                    reg.fsto_hash = Funcoes.Get_Str(App.VIS.vis_id);
                    reg.fsto_lnk_id = Funcoes.Get_Str(App.VIS.vis_id);
                }
                // This path is what the album shows and what ENVIAR_FOTO and CLEAR_FOTO read and
                // delete.
                reg.fsto_arq = _file_name;
                reg.fsto_descr = _token;
                DB.Insert(ref reg);
                // Reloads so the new photo and the buttons appear.
                CARREGAR_ALBUM();
            }
            catch (Exception conn)
            {
                await Funcoes.Mensagem(conn.Message, "ATENÇÃO");
                return;
            }
        }
        /// <summary>
        /// Returns true only for Granted. Denied, Restricted, Unknown and any other status give
        /// false.
        /// </summary>
        private async Task<bool> GetPhotoLibraryPermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.Photos>();

            return status == PermissionStatus.Granted;
        }
        /// <summary>
        /// Writes the buffer as a .png into the app data directory, unlike photos, which are copied
        /// into the cache. Link fields are set only for cli, orc, os and vis, the origins that show
        /// the signature icon. The local _file_name hides the field of the same name. Exceptions
        /// are dropped without a message.
        /// </summary>
        async Task OBTER_ASSINATURA()
        {
            try
            {
                string _token = Funcoes.GerarToken(8) + ".png";
                string _file_name = Path.Combine(FileSystem.AppDataDirectory, _token);
                // ToArray copies the whole buffer whatever its position, so the stream does not
                // need rewinding after CopyToAsync.
                await File.WriteAllBytesAsync(_file_name, oIMG_STREAM.ToArray());

                var reg = new FileStorage();
                if (_origem_foto == "cli")
                {
                    reg.fsto_lnk_tipo = "cli";
                    reg.fsto_hash = App.CLI.cli_cnpj;
                    reg.fsto_lnk_id = App.CLI.cli_cnpj;
                }
                if (_origem_foto == "orc")
                {
                    reg.fsto_lnk_tipo = "orc";
                    reg.fsto_hash = App.PEDF.pedf_pedf_id.ToString();
                    reg.fsto_lnk_id = App.PEDF.pedf_pedf_id.ToString();
                }
                if (_origem_foto == "os")
                {
                    reg.fsto_lnk_tipo = "os";
                    reg.fsto_hash = Funcoes.Get_Str(App.OS.os_os_id);
                    reg.fsto_lnk_id = Funcoes.Get_Str(App.OS.os_os_id);
                }
                if (_origem_foto == "vis")
                {
                    reg.fsto_lnk_tipo = "vis";
                    reg.fsto_hash = Funcoes.Get_Str(App.VIS.vis_id);
                    reg.fsto_lnk_id = Funcoes.Get_Str(App.VIS.vis_id);
                }

                reg.fsto_arq = _file_name;
                reg.fsto_descr = _token;
                DB.Insert(ref reg);
                // Hides the frame once the row is built, then the reload shows the signature in
                // the album.
                fraSIGN.IsVisible = false;
                CARREGAR_ALBUM();
            }
            catch (Exception conn) { }
        }

        /// <summary>
        /// Uploads the image rows of the current album one by one. A row and its file are removed
        /// only after the server reports success, so rows that fail stay in place and are tried
        /// again next time.
        /// </summary>
        async Task ENVIAR_FOTO()
        {
            try
            {
                // Counts only uploads the server accepted; the total goes into the final message.
                int _ct = 0;
                using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation, true))
                {
                    // A copy of the list is iterated, so a reload during the loop cannot change
                    // what is sent.
                    var _files = _album.ToList();

                    foreach (var _file in _files)
                    {
                        try
                        {
                            // Checks the upper-cased path for the substring anywhere. Example:
                            // "/cache/img_1.jpg" becomes ".../IMG_1.JPG" and matches "JPG". Rows
                            // whose path has none of the three are skipped and stay in place.
                            if (_file.fsto_arq.ToUpper().Contains("JPEG") || _file.fsto_arq.ToUpper().Contains("JPG") || _file.fsto_arq.ToUpper().Contains("PNG"))
                            {
                                byte[] _send_list = File.ReadAllBytes(_file.fsto_arq);
                                // By default the id is the row hash, an underscore, then
                                // day-month-year and hour-minute-second digits split by a space.
                                // The origins below replace it.
                                string _id_hash = _file.fsto_hash + "_" + DateTime.Now.ToString("ddMMyyyy HHmmss");
                                // For these origins the server id is the bare link id (for a visit,
                                // the server's visit id), with no time stamp.
                                if (_origem_foto == "cliv")
                                    _id_hash = _file.fsto_lnk_id;
                                if (_origem_foto == "os")
                                    _id_hash = _file.fsto_lnk_id;
                                if (_origem_foto == "orc")
                                    _id_hash = _file.fsto_lnk_id;
                                if (_origem_foto == "vis")
                                    _id_hash = Funcoes.Get_Str(App.VIS.vis_vis_id);
                                // When Funcoes.Vazio reports the id as empty, nothing is sent and
                                // the row stays.
                                if (!Funcoes.Vazio(_id_hash))
                                {
                                    // A popup is shown for each file and hidden after each
                                    // attempt, whether the upload succeeded or not.
                                    Funcoes.ShowPopup("Aguarde. Enviando Foto...", "", true, true);
                                    var r = new StatusService();
                                    var ret_exec = await _db.Send_File(_file.fsto_lnk_tipo, Funcoes.RemoverAcentuacao(_descr_foto), "jpeg", _id_hash, _send_list);
                                    // Only the exact status string "true" counts as success. Any
                                    // other value keeps the file and the row.
                                    if (ret_exec.status == "true")
                                    {
                                        // The file is removed before the row is passed to
                                        // DB.Delete.
                                        File.Delete(_file.fsto_arq);
                                        var _del = _file;
                                        DB.Delete(ref _del);
                                        _ct++;
                                    }
                                    Funcoes.HidePopup();
                                }
                            }
                        }
                        // A file that is gone or an upload that throws is reported, and the files
                        // after it are still sent.
                        catch (Exception ex)
                        {
                            Funcoes.HidePopup();
                            await Funcoes.Mensagem(ex.Message, "ATENÇÃO");
                        }
                    }
                }
                // Reloads so accepted rows leave the album and the buttons update.
                CARREGAR_ALBUM();
                await Funcoes.Mensagem($"{_ct} Arquivos Enviados !!!", "ATENÇÃO");
            }
            catch (Exception conn) { }
        }
        /// <summary>
        /// Deletes the file and passes each matching row to DB.Delete, whether or not it was sent.
        /// For com, orc, os and vis it matches on type and hash alone, not link id. The catch sits
        /// outside the loop, so an exception stops the rows after it.
        /// </summary>
        void CLEAR_FOTO()
        {
            try
            {
                using SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation, true);
                {
                    var list_album = conn.Table<FileStorage>().ToList();
                    if (_origem_foto == "cli")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "cli" && x.fsto_lnk_id == App.CLI.cli_cnpj).ToList();
                    if (_origem_foto == "cliv")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "cliv" && x.fsto_lnk_id == App.CLIV.cli_guid).ToList();
                    if (_origem_foto == "clip")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "clip" && x.fsto_lnk_id == App.CLIP.cli_id.ToString()).ToList();
                    if (_origem_foto == "pesq")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "pesq" && x.fsto_hash == App.CLIP.cli_hash_pesq && x.fsto_lnk_id == App.PESQ.pesq_id.ToString()).ToList();
                    if (_origem_foto == "pesc")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "pesc" && x.fsto_hash == App.CLIP.cli_hash_pesq && x.fsto_lnk_id == App.PESC.pesc_id.ToString()).ToList();
                    if (_origem_foto == "psku")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "pesp" && x.fsto_hash == App.CLIP.cli_hash_pesq && x.fsto_lnk_id == App.PSKU.psku_id.ToString()).ToList();
                    if (_origem_foto == "com")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "com" && x.fsto_hash == App.COM.com_com_id.ToString()).ToList();
                    if (_origem_foto == "orc")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "orc" && x.fsto_hash == App.PEDF.pedf_pedf_id.ToString()).ToList();
                    if (_origem_foto == "os")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "os" && x.fsto_hash == App.OS.os_os_id.ToString()).ToList();
                    if (_origem_foto == "vis")
                        list_album = list_album.Where(x => x.fsto_lnk_tipo == "vis" && x.fsto_hash == App.VIS.vis_id.ToString()).ToList();
                    foreach (var item in list_album)
                    {
                        // Deleting a file that no longer exists does not throw, so the row still
                        // goes to DB.Delete.
                        File.Delete(item.fsto_arq);
                        var _del = item;
                        DB.Delete(ref _del);
                    }
                }
                // Reloads so the emptied album hides both buttons.
                CARREGAR_ALBUM();
            }
            catch (Exception conn) { }
        }
    }
}
