/*
 * List cell view whose layout comes from build-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace telteBex.views.partials
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListCellGame : ContentView
	{
		public ListCellGame()
		{
			// Builds the XAML-declared layout.
			InitializeComponent();
		}
	}
}
