using Xamarin.Forms;

namespace telteBex.page
{
    //navigation page of the app
    public class nav : NavigationPage
    {
        public nav(Page root) : base(root)
        {
        }

        //call native OnAppear of the shown page
        public void OnAppear()
        {
            if (CurrentPage is SimplePage)
            {
                ((SimplePage)CurrentPage).OnAppear();
            }
        }
    }
}
