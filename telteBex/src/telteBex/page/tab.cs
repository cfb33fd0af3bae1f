/*
 * Hosts the app's main tabs as a TabbedPage. On Android the bar sits at the bottom with swipe
 * paging and smooth scrolling off, and bar and tab colors come from the theme. The children start
 * empty and are cleared again when the page disappears while nobody is logged in. On appearing, a
 * logged-out user gets the login prompt, while a logged-in user gets a one-time premenu check.
 * Appearance is forwarded to nav children on every tab switch and, on Android, for the first two
 * appearances. Helpers select a tab by index, find the page shown inside the current tab and run
 * JavaScript in it.
 */
using System;
using System.Threading.Tasks;

using Newtonsoft.Json;

using Plugin.Settings; 
using Plugin.Media; 

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
 
using telteBex.theme;

namespace telteBex.page
{
    //tab class
    public class tab:Xamarin.Forms.TabbedPage
    {
        //page main
        NavigationPage np_home;
        NavigationPage np_game;
        NavigationPage np_chats;
        NavigationPage np_news;
        NavigationPage np_suggests;
        NavigationPage np_profile;
        NavigationPage np_meals;
        NavigationPage np_diary;
        NavigationPage np_dash;
        NavigationPage np_calc;
        NavigationPage np_find;
        
        //ios first call onload when system start, please don't remove this part
        int justStart = 0;
        
        //demo premenu
        bool premenuOn = false; 


        //init
        public tab()
        { 
        
            // These calls go through Android platform-specifics and have no effect on other
            // platforms.
            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom); 
            On<Android>().SetIsSmoothScrollEnabled(false);
            On<Android>().SetIsSwipePagingEnabled(false);
            //configure tab defailts  
            this.On<Android>().SetBarItemColor(AppTheme.getKeyColorFromString("AppGreyColor")); 
            this.On<Android>().SetBarSelectedItemColor(AppTheme.getKeyColorFromString("AppPrimaryColor")); 

            // Unselected tabs and bar text use the theme grey, and the bar background is white;
            // the selected color above applies on Android only.
            BarTextColor = AppTheme.getKeyColorFromString("AppGreyColor");  
            BarBackgroundColor = Color.White;  
            UnselectedTabColor = AppTheme.getKeyColorFromString("AppGreyColor");
            initTab();

        }
         
        private void initTab()
        { 
            // After clearing, the page has no tabs until children are added elsewhere.
            this.Children.Clear();
        }

        //set current tab child selected
        public void setTabCurrent(int index = 0)
        {
            // index must be within Children, or the indexer throws ArgumentOutOfRangeException;
            // even the default 0 needs at least one child.
            CurrentPage = this.Children[index];
        }
        
        //send javascript current page
        public void sendOnTabCurrent(string script)
        {   
            // The script runs in the page inside the current tab. A null script becomes empty, and
            // pages that are not SimplePage receive nothing.
            Xamarin.Forms.Page p = getCurrentPage();
            if(p is SimplePage)
            {
                ((SimplePage)p).vp.baseWebView.runJs(script ?? ""); 
            }
             
        }
    
     
        protected override void OnAppearing() 
        {  
             
            base.OnAppearing();

             

            // Dark theme switches the background to black; in light theme the background is left
            // unchanged.
            if(((App)Xamarin.Forms.Application.Current).isDarkTheme())
            {
                BackgroundColor = Color.Black;
            } 
             

   
            Utils.log(":::::::::Tab:OnAppear::"+this.ToString()); 
    
            // Logged out: the login prompt is anchored on the current tab page. Logged in: the
            // premenu check runs.
            if (!((App)Xamarin.Forms.Application.Current).getLogin().isLoged())
            { 
                ((App)Xamarin.Forms.Application.Current).getLogin().viewLoginPropt(CurrentPage);
            }else
            {
                onPremenu();
            }
              
            if(DeviceOs.IS_ANDROID)
            { 
                // justStart caps these Android calls at two; after that, only OnCurrentPageChanged
                // forwards OnAppear to a nav tab.
                if(CurrentPage is nav && justStart < 2)
                {
                    ((nav)CurrentPage).OnAppear(); 
                    justStart = justStart+1;
                }
            } 
        }

        private async void onPremenu()
        { 
            //premenu just one
            if(premenuOn) 
            { 
                return;
            }

            object show_premenu = Utils.loadData("premenu",false);
            // premenuOn limits this to one run per tab instance. The stored "premenu" setting,
            // read with a default of false, counts as not yet seen when it is null or its text is
            // "false"; any other value skips the block.
            if(show_premenu == null || ( show_premenu != null && show_premenu.ToString() == "false" ) )
            {
                premenuOn = true; 
                Device.BeginInvokeOnMainThread (async () => {
                    await Task.Delay(500); 
                });
            } 
        }

        protected override void OnDisappearing()
        {
            Utils.log(":::::::::Tab:OnDisappearing::"+this.ToString());
            
            // Disappearing while logged out empties the tabs, so the next login starts from an
            // empty tab set.
            if (!((App)Xamarin.Forms.Application.Current).getLogin().isLoged())
            { 
                initTab();
            }   

            base.OnDisappearing();
        }
   
        //call native OnAppear
        protected override void OnCurrentPageChanged()
        {
               
                
            Utils.log(":::::::::Tab:OnCurrentPageChanged::"+this.ToString());
            // Every tab switch tells a nav tab that it appeared; other page types get nothing
            // here.
            if (CurrentPage is nav)
            {
                ((nav)CurrentPage).OnAppear();  
            }
        }

        //get current page
        public Xamarin.Forms.Page getCurrentPage()
        {
            // For a nav tab, returns the page on top of its navigation stack; otherwise returns
            // the tab page itself.
            if (CurrentPage is nav)
            {
               return ((nav)CurrentPage).CurrentPage;  
            }
            return CurrentPage;
        } 
    } 
}
