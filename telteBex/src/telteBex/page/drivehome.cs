namespace telteBex.page
{
    //home page: the web page "home"
    public class drivehome : SimplePage
    {
        public drivehome()
        {
            initPageView("drivehome", LangApp.l("Home"), "base");
            setBarNav(false);
        }
    }
}
