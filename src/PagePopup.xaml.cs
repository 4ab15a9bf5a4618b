/*
 * A popup whose whole content is defined in its XAML and loaded by InitializeComponent.
 */
using CommunityToolkit.Maui.Views;

namespace ZenroRix;

public partial class PagePopup : Popup
{
	public PagePopup()
	{
		InitializeComponent();
	}
}
