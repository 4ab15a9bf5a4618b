/*
 * Records why the current customer (App.CLI) did not buy, with the device position. Each time the
 * page appears, the picker is refilled with the "MOTV_VDA" reasons and a GPS lookup starts that
 * writes into _lat and _lng. Confirming deletes the customer's occurrences dated today, inserts
 * one new occurrence with the chosen reason, the coordinates and the user, then updates the
 * customer record and closes the page. The coordinates saved are whatever the fields hold at that
 * moment, because the GPS lookup is never awaited.
 */
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.StyleSheets;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.Graphics;
using System.Threading.Tasks;
using ZenroRix.Services;
using ZenroRix.Models;
using System.Linq;
using Microsoft.Maui.Platform;

namespace ZenroRix;

public class MotivoCliente : ContentPage
{
    /// <summary>
    /// Shows the customer as "id.name", for example 15 and "ACME" give "15.ACME". It is read only
    /// once, at construction.
    /// </summary>
    Label lbCLI;

    DataService _db = new DataService();

	Picker dpMOTV;
	Button btOK;

    /// <summary>
    /// Last GPS fix. It is reset to 0 at the start of every lookup and stays 0 when no location is
    /// returned.
    /// </summary>
    double _lat;
    double _lng;

	public MotivoCliente()
	{

        Title = "Motivos de Não Compra";

        try
        {

            // App.CLI must already be set. An exception anywhere here is swallowed by the empty
            // catch below, leaving the page without content.
            lbCLI = new Label
            {
                Text = App.CLI.cli_id.ToString() + "." + App.CLI.cli_nome,
                Margin = new Thickness(10, 5, 10, 5),
                FontSize = 20,
                FontAttributes = FontAttributes.Bold
            };

            #region " Motivo "


            dpMOTV = new Picker
            {
                Title = "MOTIVOS",
                IsVisible = true
            };

            #endregion


            btOK = new Button
            {
                Text = "CONFIRMAR",
                HeightRequest = 80,
            };
            btOK.Clicked += (s, e) => {

                ZenroRix.Models.TabGen oTAB = new ZenroRix.Models.TabGen();
                // Does nothing if no reason is selected or the list is empty; the handler has no catch
                // of its own.
                oTAB = (TabGen)dpMOTV.SelectedItem;
                if (oTAB == null) return;
                int _seq = oTAB.tb_id;
                string _hist = oTAB.tb_descr;

                #region " Histórico Cliente "
                // Loads the whole occurrence table and filters it in memory by company, customer
                // and today's date. The date is compared as a dd/MM/yyyy string, so it only
                // matches rows written in that same format.
                List<ClienteOco> tCLIO = DB.GetTable<ClienteOco>().ToList();
                tCLIO = tCLIO.Where(c => c.clio_cli_emp_id == App.CLI.cli_emp_id
                                       && c.clio_cli_id == App.CLI.cli_id
                                       && c.clio_dta_oco == DateTime.Now.ToString("dd/MM/yyyy")).ToList();

                if (tCLIO.Count > 0)
                {
                    // Deletes today's occurrences of any type for this customer. Confirming twice
                    // on the same day therefore keeps only the latest reason.
                    DB.DeleteAll(ref tCLIO);
                }

                ClienteOco oCLIO = new ClienteOco();
                oCLIO.clio_cli_emp_id = App.CLI.cli_emp_id;
                oCLIO.clio_cli_id = App.CLI.cli_id;
                oCLIO.clio_tipo = 1; // Motivos de não compra (tabgen.tb_tipo = MOTV_VDA)
                oCLIO.clio_dta_oco = DateTime.Now.ToString("dd/MM/yyyy");
                oCLIO.clio_hora_oco = DateTime.Now.ToString("HH:mm:ss");
                oCLIO.clio_descr = _hist;
                oCLIO.clio_nr_doc = "MOTVNC";
                oCLIO.clio_motv_id = _seq;
                // If confirm is pressed before the GPS lookup finishes, or the lookup failed, both
                // values are saved as 0.
                oCLIO.clio_lat = _lat;
                oCLIO.clio_lng = _lng;
                oCLIO.clio_usr_id = Aplicacao.Funcoes.Get_Int(App.USR.usr_id);
                oCLIO.clio_dta_cad = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

                DB.Insert(ref oCLIO);
                #endregion

                #region " Atualiza cabeçalho "
                // Changes the shared App.CLI object and then persists it, so other pages see the
                // new reason and the "S" flag.
                App.CLI.cli_motv_id = _seq;
                App.CLI.cli_flg_nc = "S";
                DB.Update(ref App.CLI);
                #endregion

                Navigation.PopAsync();

            };

            #region " Layout "
            var scrollView = new ScrollView();
            Content = scrollView;

            var pageversc = new VerticalStackLayout
            {
                Padding = new Thickness(10),
                Spacing = 10
            };
            pageversc.Children.Add(lbCLI);
            pageversc.Children.Add(dpMOTV);            
            pageversc.Children.Add(btOK);
            scrollView.Content = pageversc;
            #endregion

        }
        catch (Exception )
        {

        }

    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        try
        {

            // Get_GPS is async void: it returns at its first await, so the picker is set up
            // without waiting for the location.
            Get_MOTV();
            Get_GPS();

            dpMOTV.SelectedIndex = 0;

        }
        catch (Exception)
        {

        }
    }

    public void Get_MOTV()
    {
        try
        {

            List<ZenroRix.Models.TabGen> tMOTV = DB.GetTable<ZenroRix.Models.TabGen>().ToList();
            tMOTV = tMOTV.Where(f => f.tb_tipo == "MOTV_VDA" ).ToList(); // Tabela fixa, não alterar o nome
            if (tMOTV != null)
            {
                List<ZenroRix.Models.TabGen> mGEN = new List<ZenroRix.Models.TabGen>();

                foreach (Models.TabGen gen in tMOTV)
                {
                    // Copies only the id and description. The click handler reads nothing else
                    // from SelectedItem.
                    mGEN.Add(new Models.TabGen { tb_id = gen.tb_id, tb_descr = gen.tb_descr });
                }
                dpMOTV.ItemsSource = mGEN;
                dpMOTV.ItemDisplayBinding = new Binding("tb_descr");

                if (mGEN.Count > 0)
                {
                    dpMOTV.SelectedIndex = 0;
                }
            }

        }
        catch (Exception ex)
        {
            // A load failure is shown to the user, and the picker keeps its previous items.
            Aplicacao.Funcoes.Aviso(ex.Message);
        }
    }

    public async Task<bool> GravarPosicaoGPS()
    {
        bool _ret = false;
        try
        {

            _lat = 0;
            _lng = 0;
            // Uses medium accuracy with a 5-second timeout. A null result or an exception leaves
            // both values at 0 and returns false.
            Location location = await Geolocation.Default.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(5)));
            if (location != null)
            {
                _lat = location.Latitude;
                _lng = location.Longitude;
                _ret = true;

            }


        }
        catch (Exception)
        {

        }
        return _ret;
    }
    public async void Get_GPS()
    {
        try
        {
            // The success flag is discarded; the coordinates reach the page only through the
            // fields.
            await GravarPosicaoGPS();
        }
        catch (Exception)
        {

        }
    }

}
