/*
 * Shows a web view for either a URL or raw HTML. When the type argument is empty or "L", _url is
 * loaded as an address. When it is "H", _url is rendered as markup. Any other value leaves the
 * view's source unset.
 */
using CommunityToolkit.Maui;

namespace ZenroRix;

public partial class WebBrowser : ContentPage
{
	private string _url_to_navigate = "";
	private string _tipo_navigate = "";
	private bool _can_navigate = true;
	public WebBrowser(string _title, string _url="", string _tipo="")
	{
		InitializeComponent();

        try
        {
            Title = _title;
            _url_to_navigate = _url;
			_tipo_navigate = _tipo;

			if (Aplicacao.Funcoes.Vazio(_tipo_navigate))
			{
				_tipo_navigate = "L"; // LINKED
			}

			if (_tipo_navigate == "L") // Linked
			{
				oWeb.Source = _url_to_navigate;
			}
			if (_tipo_navigate == "H") // Html
			{
				HtmlWebViewSource oSource = new HtmlWebViewSource();
				oSource.Html = _url_to_navigate;
				oWeb.Source = oSource;
			}
		}
        catch (Exception )
        {

        }

	}
}
