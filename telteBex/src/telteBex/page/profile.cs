/*
 * Shows the signed-in user's profile screen, built on SimplePage. The BaseMenuView header is
 * hidden on load. When the page appears for a logged-in user, the header is filled with avatar and
 * full name after a one-second delay and then shown. Taps on list rows are routed by index to the
 * user editor, the contacts page, a logout confirmation or a two-step account deletion. Deletion
 * is sent through loadData as a named exec request. Its reply goes to didLoadDataDelete or
 * didErrorLoadDataDelete, both of which clear the loading view; a success logs the user out and
 * opens the login prompt.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using telteBex.page;
using telteBex.theme;
using telteBex.components;

using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
 
using Newtonsoft.Json;

namespace telteBex.page
{
    public class profile:SimplePage
    {  
        /// <summary>
        /// Builds the page from the "profilo" template with a localized title and the "base"
        /// layout, then turns the navigation bar on.
        /// </summary>
        public profile()
        {   
            initPageView("profilo",LangApp.l("Profilo"),"base");
            setBarNav(true);  //init BarNav content
        }
 

        //call native simplepage
        public override void OnLoad()
        {
            base.OnLoad();

            // The header is hidden here and only shown again at the end of getLoadData, so it
            // stays hidden until name and image have been set.
            BaseMenuView base_menu_view =(BaseMenuView)vp.getElement("BaseMenuView"); 
            base_menu_view.Hide();

        } 
 
        protected override void OnAppearing()
        { 
            base.OnAppearing();
            // Only a logged-in user gets the white backgrounds and the delayed load; otherwise the
            // header stays hidden.
            if(LoginApp.GetLoginApp().isLoged())
            {   
                BaseMenuView base_menu_view =(BaseMenuView)vp.getElement("BaseMenuView");

                base_menu_view.menu_list._list.BackgroundColor =Utils.color("FFFFFF");
                base_menu_view.Content.BackgroundColor =Utils.color("FFFFFF");
                Content.BackgroundColor =Utils.color("FFFFFF");

                // Not awaited: OnAppearing returns at once and the header fills about a second
                // later.
                loadDelay();
            }        
        }

        /// <summary>
        /// Waits one second, then runs getLoadData on the main thread because it changes views.
        /// Being async void, it cannot be awaited by callers.
        /// </summary>
        public async void loadDelay()
        {
            await Task.Delay(1000);
            Device.BeginInvokeOnMainThread (() => {
                getLoadData(true); 
            });
        } 


        /// <summary>
        /// Reads avatar, first name and last name from the login user data, updates the shared
        /// BaseMenuView, then shows it and ends the loading state.
        /// </summary>
        public void getLoadData(bool loadActive = true)
        {
            string avatar = (string)LoginApp.GetLoginApp().userData()["avatar"];

            string firstname = (string)LoginApp.GetLoginApp().userData()["name"];
            string lastname = (string)LoginApp.GetLoginApp().userData()["lastname"];
 
            Utils.log("image",avatar);
     
            // A malformed avatar string makes new Uri throw. The empty catch keeps the previous
            // menu image and still lets the name and Show steps below run.
            try
            {   
                // An empty avatar skips the image. A null avatar passes this test and makes new
                // Uri throw, which the catch absorbs.
                if(avatar != "")
                {
                    BaseMenuView base_menu_view =(BaseMenuView)vp.getElement("BaseMenuView");
                    base_menu_view.menu_image.setValue(ImageSource.FromUri(new Uri(avatar)));
                }
                 
            }catch (Exception)
            {
            }

            // The label below joins first and last name with one space, so "Anna" and "" give
            // "Anna ".
            BaseMenuView base_menu_view_2 =(BaseMenuView)vp.getElement("BaseMenuView");
            base_menu_view_2.menu_list._list.BackgroundColor =Utils.color("FFFFFF");
            base_menu_view_2.menu_list.Content.BackgroundColor =Utils.color("FFFFFF");

          
            ((BaseMenuView)vp.getElement("BaseMenuView")).menu_label.setValue(firstname +" "+ lastname);


            ((BaseMenuView)vp.getElement("BaseMenuView")).Show();


            // Runs after the header is shown, ending the loading indicator for this page.
            vp.LoadingView(false);
        }
      
        //base button click
        public async void BaseButtonView_Click(Dictionary<String, object> args)
        {
            Utils.print_r("BaseButtonView_Click (profile)",args);
            // Only the tag "menu_edit" acts; a missing tag or any other tag is just logged.
            if(args.TryGetValue("tag", out object tag))
            { 
                if(tag.ToString() == "menu_edit")
                {  
                    await pushPage(new user(), false, true);
                }
            }
        }

        public async void BaseListView_OnListViewItemTapped(Dictionary<string, object> _args)
        {  
            // ItemIndex is the row position, so behaviour follows row order: 0 edits user data, 1
            // opens contacts, 2 asks for logout, 3 starts account deletion, and any other index
            // does nothing.
            int id = ((ItemTappedEventArgs)_args["eventArgs"]).ItemIndex; 
            Utils.log("BaseListView_OnListViewItemTapped::id",id);  

            if(id == 0)
            {   
                await pushPage(new user(), false, true);
            }else
            if(id == 1)
            {     
                await pushPage(new contacts(), false, true);
            }else
            if(id == 2)
            {   
                // "Annulla" is the cancel button and "Ok" the destructive one. The reply is
                // compared with the same localized strings, so the match holds in every language.
                string action_ask = await DisplayActionSheet(LangApp.l("Sei sicuro di voler eseguire il logout?"), LangApp.l("Annulla"), LangApp.l("Ok"));  
                if (!action_ask.Equals(LangApp.l("Annulla")))
                { 
                    if(action_ask.Equals(LangApp.l("Ok")))
                    {   
                        // Logout runs only when the returned text equals the localized Ok label.
                        // This page is passed to doLogout.
                        LoginApp.GetLoginApp().doLogout(this);
                    }
                }
            }else
            if(id == 3)
            { 
                deleteUser();
            }
        }

        public void LoginApp_didLogoutAction(Dictionary<string, object> _args)
        { 
            // Opens the login prompt over the app's main page only when isLogin is present and
            // false; if the key is missing or true, the screen stays as it is.
            if (_args.ContainsKey("isLogin") == true && (bool)_args["isLogin"] == false)
            { 
                ((App)Application.Current).getLogin().viewLoginPropt(((App)Application.Current).MainPage);
            }
        }


        public async void deleteUser()
        {
            // Deletion needs two confirmations. The first sheet's destructive choice opens a
            // stricter second sheet, and only that sheet's destructive choice sends the request
            // with Define.DELETED_TOKEN. Choosing "No, annulla" or dismissing either sheet ends
            // without a request.
            string delete_ask = await DisplayActionSheet(LangApp.l("Eliminazione utente, sei sicuro di volere eliminare il tuo utente?"), null, LangApp.l("No, annulla"), LangApp.l("Sì, elimina l'utente"));  
            
            if (delete_ask == LangApp.l("Sì, elimina l'utente"))
            { 
                string delete_ask2 = await DisplayActionSheet(LangApp.l("Il processo eliminerà tutti i tuoi dati personali, sei veramente sicuro di volere eliminare il tuo utente?"), null, LangApp.l("No, annulla"), LangApp.l("Sì, voglio eliminarlo"));  
                if (delete_ask2 == LangApp.l("Sì, voglio eliminarlo"))
                { 
                    getLoadDataDelete(new Dictionary<string, object>(){
                        {"delete_token",Define.DELETED_TOKEN}
                    }, true);
                }
            }
        } 
        
        
        public void getLoadDataDelete(Dictionary<string, object> _data,bool loadActive = true)
        {
            // A missing or null token becomes an empty string, so the request still carries the
            // field.
            string delete_token = (_data.ContainsKey("delete_token") &&  _data["delete_token"] != null) ? _data["delete_token"].ToString():"";
        

            // Exec call naming user.deleteuser, with the token both in the posted body and in the
            // info object. The success and error handler names are passed as strings.
            loadData("exec",new JObject(
                new JProperty("param", new JObject(
                    new JProperty("name","user.deleteuser")
                ))
                ,new JProperty("post", new JObject( 
                    new JProperty("deleted_token", delete_token)
                ))
                ,new JProperty("info", new JObject(
                    new JProperty("deleted_token", delete_token)
                ))
            ), loadActive,"didLoadDataDelete", "didErrorLoadDataDelete",null );
        }

        //Load delete please user
        public void didLoadDataDelete(Dictionary<string, object> dict, Dictionary<string, object> info)
        {
            // The raw response text is parsed and unwrapped by WServiceApp.getResultObj. Success
            // requires the exact string "True"; any other text leaves the user logged in.
            var data =   WServiceApp.getResultObj(Utils.jsonData(dict["data"].ToString()));

            Utils.print_r("didLoadDataDelete::id",data);

            if (data.ContainsKey("success") &&  (string)data["success"] == "True")
            { 
                // The local session is cleared before the login prompt opens on the main page.
                LoginApp.GetLoginApp().logout();
                ((App)Application.Current).getLogin().viewLoginPropt(((App)Application.Current).MainPage);
            }

            // Runs whether or not the delete succeeded.
            vp.LoadingView(false); 
        }

        //errore delete please user
        public void didErrorLoadDataDelete(Dictionary<string, object> dict, Dictionary<string, object> info)
        { 
            Utils.print_r("didErrorLoadDataDelete::id",dict);

            // Shows a generic retry-later alert; the user stays logged in.
            Utils.viewAlert(this,LangApp.l("Attenzione"),LangApp.l("Errore durante la richiesta. Riprova più tardi.")); 
 
            vp.LoadingView(false); 
        }

    }//end class 
}//end namespace
