/*
 * Login page built on the native login view, signing in by email and password through LoginApp.
 * Button taps either reveal the mail form in place or push the Facebook, recovery or sign-up
 * pages. A valid submit shows the loading view and calls doLogin with this page, and the two
 * LoginApp_ handlers hide it again. After a good login a modal page pops itself, and otherwise the
 * app's main page is replaced.
 */
using System;
using System.Collections.Generic;
using telteBex.components;
using Xamarin.Forms;

namespace telteBex.page
{
    //login screen: the native BaseLoginView
    public class login : SimplePage
    {
        public login(bool _isModal = false, bool _showMailForm = false)
        {
            isModalPage = _isModal;
            initPageView("loginstart", LangApp.l("Login"), "base");
            setBarNav(false);
            // This runs after initPageView because showMailForm reads the login view from vp.
            if (_showMailForm)
            {
                showMailForm();
            }
        }

        /// <summary>
        /// Used both by the constructor and by the mail_button tap; it reveals the form together
        /// with the recovery and sign-in buttons.
        /// </summary>
        public void showMailForm()
        {
            BaseLoginView login_view = (BaseLoginView)vp.getElement("LoginView");
            login_view.form_view.Show();
            login_view.recovery_button.Show();
            login_view.signin_button.Show();
        }

        public async void BaseLoginView_BaseButtonView_Click(Dictionary<String, object> args)
        {
            // A tag that matches no case does nothing.
            switch (args["tag"]?.ToString())
            {
                case "mail_button":
                    showMailForm();
                    break;
                case "fb_button":
                    // The Facebook page is a plain SimplePage whose web view starts loading
                    // Define.FB_LOGIN_URL before the page is pushed.
                    SimplePage fblogin = new SimplePage("fblogin", "Facebook Login", "base");
                    fblogin.vp.baseWebView.loadUrl(Define.FB_LOGIN_URL);
                    await pushPage(fblogin, false);
                    break;
                case "recovery_button":
                    await pushPage(new recovery(), false);
                    break;
                case "signin_button":
                    await pushPage(new signin(), false);
                    break;
            }
        }

        public void BaseLoginView_didSubmit(Dictionary<String, object> args)
        {
            if (!(bool)args["isValid"])
            {
                Utils.viewAlert(this, LangApp.l("Attenzione"), LangApp.l("Non hai inserito correttamente tutti i dati"));
                return;
            }
            Dictionary<String, object> data = (Dictionary<String, object>)args["data"];
            vp.LoadingView(true);
            LoginApp.GetLoginApp().doLogin(data["email"]?.ToString() ?? "", data["password"]?.ToString() ?? "", this);
        }

        public void LoginApp_didLoginAction(Dictionary<string, object> args)
        {
            vp.LoadingView(false);
            // Success is read from LoginApp's own state, not from args.
            if (!LoginApp.GetLoginApp().isLoged())
            {
                Utils.viewAlert(this, LangApp.l("Attenzione"), LangApp.l("Username e/o password non validi"));
                return;
            }
            // isModalPage comes from the constructor, so login(true) returns to the page beneath
            // it instead of resetting the app.
            if (isModalPage)
            {
                popPage(true);
            }
            else
            {
                Application.Current.MainPage = Define.getMainView();
            }
        }

        public void LoginApp_didErrorLoginAction(Dictionary<string, object> args)
        {
            vp.LoadingView(false);
            Utils.viewAlert(this, LangApp.l("Attenzione"), LangApp.l("Username e/o password non validi"));
        }
    }
}
