/*
 * Edits the signed-in user's data, and also serves as the reset-password and new-user screens,
 * chosen by constructor flags; each mode has its own page template. Loaded user data has its
 * password removed and its private phone and email put under the plain keys before it is pushed
 * into the web view as the form's initial object. Profile saves, avatar saves and gallery saves
 * all go through one getLoadData overload, which builds a user.usermodify or user.passwordmodify
 * exec request from hand-built JSON. Photos come from the camera or the file picker and are
 * uploaded first. The returned location is then saved either as the avatar or into one of six
 * picture slots chosen by pictureIndex.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;

//file
using Plugin.Media;
using Plugin.Media.Abstractions;

using telteBex.theme;
using telteBex.components;

using System.IO;

namespace telteBex.page
{
    public class user:SimplePage
    {   
        /// <summary>
        /// new user() binds here rather than to the all-optional constructor, because C# prefers
        /// the overload that needs no defaults filled in. So the editor opened from profile gets a
        /// localized title, and BaseUserView is not hidden.
        /// </summary>
        public user()
        {   
            initPageView("user",LangApp.l("I tuoi dati"),"base");
        }  

        //reset password
        public user(bool _isResetPassword = false, bool _isNewUser = false)
        {   
            isResetPassword = _isResetPassword;
            isNewUser = _isNewUser;

            // Reset password takes priority over new user; with both flags false the plain user
            // template is used. Whichever branch runs, the user form is hidden afterwards.
            if(_isResetPassword)
            {
                initPageView("resetpassword","Reset password","base"); 
            }else
            if(!_isResetPassword & _isNewUser)
            {
                initPageView("newuser","Nuova registrazione","base"); 
            }else
            {   
                initPageView("user","I tuoi dati","base"); 
            }

            ((BaseUserView)vp.getElement("BaseUserView")).Hide(); 
        } 
         
        //call native simplepage
        public override void OnLoad()
        {  
            base.OnLoad();  

            // A new user's web form is flagged first. Then a logged-in user's data is loaded;
            // otherwise the inherited firstAppear flag is set instead.
            if(isNewUser)
            { 
                vp.baseWebView.runJs("setObjInsTemp({isNewUser:true});");
            } 


            if(LoginApp.GetLoginApp().isLoged())
            {
               getLoadData(true); 
            }else
            {
                firstAppear = true; 
            }
        } 
    /****************
    LOAD Data
    ****************/ 

        public void getLoadData( bool loadActive = true)
        {    
           Utils.print_r("user",LoginApp.GetLoginApp().userData());

            // The new-user flag is sent again here as well as in OnLoad, so each reload after a
            // save sets it once more.
            if(isNewUser)
            { 
                vp.baseWebView.runJs("setObjInsTemp({isNewUser:true});");
            }

            Dictionary<string, object> data = LoginApp.GetLoginApp().userData();
            
            // In reset-password mode, no user data is loaded into the form.
            if(!isResetPassword)
            { 
                // The password entry is removed before the dictionary is serialized, so it is left
                // out of the JSON sent to the web view.
                data.Remove("password");  

                // Indexing requires the phonePrivate and emailPrivate keys; if either is missing,
                // Dictionary throws KeyNotFoundException.
                data["phone"] = data["phonePrivate"];
                data["email"] = data["emailPrivate"];


               

                if(data["avatar"] != null)
                {
                    if(data["avatar"].ToString() != "")
                    {
                        setAvatar(data["avatar"]?.ToString() ?? "");
                    }
                } 

                // pictures must be a List<object>; any other type becomes null through "as", and
                // no slot is filled.
                setPictures(data.ContainsKey("pictures") ? data["pictures"] as List<object> : null);

                // The data is wrapped as {"profile": ...}. It is assigned to window.ObjInsTemp and
                // also passed to setObjInsTemp.
                string json = Utils.dictionaryToJsonString(new Dictionary<string, object>(){
                    {"profile",data}
                });

                vp.baseWebView.runJs("window.ObjInsTemp = "+json+";");   
                vp.baseWebView.runJs("setObjInsTemp("+json+");"); 
            } 
        } 

        /// <summary>
        /// Copies each entry's value into pictureFiles only when its key is one of the six slots.
        /// For example, {key:"p2", value:"a.jpg"} sets p2, while key "p9" changes nothing. Slots
        /// missing from the list keep their previous value, and an entry without "value" sets its
        /// slot to "".
        /// </summary>
        private void setPictures(List<object>_pictures = null)
        {

            if(_pictures != null)
            {
                for(int i = 0;i < _pictures.Count;i++)
                {
                    Dictionary<string, object> obj =  (Dictionary<string, object>)_pictures[i];
    

                    string k = obj.ContainsKey("key") ? obj["key"].ToString():"";
                    string v = obj.ContainsKey("value") ? obj["value"].ToString():"";
                    

                    if(pictureFiles.ContainsKey(k))
                    { 
                        pictureFiles[k] = v;
                    }
                }
            }
        }
    
        private void setAvatar(string _avatar)
        {
            // A non-empty avatar is converted to a 300x300 thumbnail URL by Define.getThumbUrl;
            // any exception from that call is swallowed.
            if (!Utils.isEmpty(_avatar))
            {
                try
                {  
                    _avatar = Define.getThumbUrl(_avatar,300,300);
                }catch (Exception)
                {
  
                }
            }
        }

    /****************
    SAVE Data
    ****************/ 
   
        //page signin - save
        public void BaseUserView_didSubmit(Dictionary<String, object> args)
        { 
            Utils.print_r("BaseUserView_didSubmit (signin)",args);

            Boolean isValid = (Boolean)args["isValid"];
            Dictionary<String, object> data = (Dictionary<String, object>)args["data"];

            // An invalid form shows a generic message, or a reset-specific one in reset mode, and
            // stops before any request.
            if (!isValid)
            {
                string messageErrorValidator = LangApp.l("Non hai inserito correttamente tutti i dati");
                if(isResetPassword)
                {
                    messageErrorValidator = LangApp.l("Non hai inserito correttamente tutti i dati per il cambio password");
                } 
                Utils.viewAlert(this,LangApp.l("Attenzione"),messageErrorValidator); 
                return; 
            }


            // Password rules apply only when a non-empty password was typed, so a profile save
            // without a new password skips both checks. The format is checked first, then equality
            // with confirmation_password.
            if(data.ContainsKey("password")) { if((data["password"]?.ToString() ?? "") != "") { 
            if (!Utils.checkPasswordFormat(data["password"]?.ToString() ?? "")) 
            { 
                Utils.viewAlert(this,LangApp.l("Attenzione"),LangApp.l("La password deve contenere almeno dagli 8 ai 21 caratteri e comprendere una lettera maiuscola, una lettera minuscola, un numero e un carattere speciale (es. ?!@) ")); 
                return; 
            }}}

            if(data.ContainsKey("password")) { if((data["password"]?.ToString() ?? "") != "") {
            if((data["password"]?.ToString() ?? "") != (data["confirmation_password"]?.ToString() ?? "")) 
            { 
                Utils.viewAlert(this,LangApp.l("Attenzione"),LangApp.l("La conferma password non coincide")); 
                return; 
            }}}
   
            vp.LoadingView(true);
            
            // Calls the dictionary overload with its defaults, which makes this a profile or
            // password save, not an avatar or picture save.
            getLoadData(data,true);
        }

        public void selectAvatar(string param)
        {
            fileChooser(param ?? "");
        }

        public void setPicture(string _args)
        { 
            // Expects a JSON string with "index" and "key". The index picks the slot p0..p5 that
            // the next upload fills, unless fileChooser is cancelled and resets it.
            Dictionary<string, object> args =  Utils.jsonToDictionary(Utils.jsonData(_args)); 
            pictureIndex = Utils.getInt(args["index"].ToString());
            fileChooser(args["key"]?.ToString() ?? "");
        }
        
        public void save(string _data)
        {
            Utils.print_r("save (user)",_data);

            // Data coming from the web view is sent as a plain profile save with the loading
            // indicator on.
            Dictionary<string, object> data =  Utils.jsonToDictionary(Utils.jsonData(_data));
            getLoadData(data,true,false,false);
        }
    
    /****************
    SAVE Data
    ****************/
        public void getLoadData(Dictionary<string, object> _data,bool loadActive = true,bool isAvatar = false,bool isPictures = false)
        {
            // Builds the inner JSON of the user object by string concatenation. Mode priority is
            // reset password, then avatar, then pictures, then profile fields, and each mode sends
            // only its own fields.
            string usermodify = "usermodify";
            string dat = "";

            if(isResetPassword)
            { 
                usermodify = "passwordmodify";
                dat = "\"password\" : \""+Utils.sJson(_data["password"])+"\"";
            }else 
            if(isAvatar)
            { 
                // In avatar mode with no uploaded location, the method returns without a request.
                if(avatarFile != null) { 
                dat = " \"avatar\" : \""+Utils.sJson(avatarFile)+"\""; } else { return; }

            }else 
            if(isPictures)
            {      
                if(pictureFiles != null) { 
                // The saved list always lists all six slots p0..p5 in order; empty slots go as "".
                dat = " \"pictures\" : [ "+
                "{ \"key\":\"p0\", \"value\":\""+pictureFiles["p0"]+"\" }, "+
                "{ \"key\":\"p1\", \"value\":\""+pictureFiles["p1"]+"\" }, "+
                "{ \"key\":\"p2\", \"value\":\""+pictureFiles["p2"]+"\" }, "+
                "{ \"key\":\"p3\", \"value\":\""+pictureFiles["p3"]+"\" }, "+
                "{ \"key\":\"p4\", \"value\":\""+pictureFiles["p4"]+"\" }, "+
                "{ \"key\":\"p5\", \"value\":\""+pictureFiles["p5"]+"\" }]"; } else { return; }  

            }
            else
            {
                //each item
                dat = " \"name\" : \""+Utils.sJson(_data["name"])+"\",\"lastname\" : \""+Utils.sJson(_data["lastname"])+"\" ";
        
                // New users send only name and lastname. Existing users also send email and, when
                // it is non-empty, password, so _data must contain both keys for them.
                if(!isNewUser)
                {
                    dat = dat+ " ,\"email\" : \""+Utils.sJson(_data["email"])+"\" ";  

                    if(!Utils.isEmpty(_data["password"]))
                    { 
                    dat = dat+ " ,\"password\" : \""+Utils.sJson(_data["password"]) +"\"";
                    }
                }
            }

             
            // The user JSON goes as the __ContentJson post field of an exec call named
            // user.usermodify or user.passwordmodify, with params "0". No handler names are given
            // here, and the didLoadData and didErrorLoadData overrides below handle the replies.
            loadData("exec",new JObject(
                new JProperty("param", new JObject(new JProperty("name","user."+usermodify),new JProperty("params","0"))),
                new JProperty("post", new JObject(new JProperty("__ContentJson","{ \"user\":{ "+dat+" } }")))
            ), loadActive); 
        }     

        //override
        public override void didLoadData(Dictionary<string,object> dict, Dictionary<string, object> info)
        {
            base.didLoadData(dict, info);

            // The reply is unwrapped like the other handlers; success needs the exact string
            // "True".
            var data =   WServiceApp.getResultObj(Utils.jsonData(dict["data"].ToString()));
 

            //reset password formato
            Dictionary<string, object> password_def = new Dictionary<string, object>(){
                {"password", ""},
                {"confirmation_password", ""}
            };  
            ((BaseUserView)vp.getElement("BaseUserView")).form_view.setValues(password_def);


            if (data.ContainsKey("success") &&  (string)data["success"] == "True")
            {
                if(isResetPassword)
                {
                    // Reset mode closes the page, passing true on success and false on failure.
                    this.popPage(true);
                }else
                { 
                    Utils.viewAlert(this,LangApp.l("Info"), LangApp.l("Dati salvati correttamente"));
                    // On success the returned user object replaces the stored user, and
                    // getLoadData(true) pushes it back into the web form. This also runs after
                    // avatar and picture saves.
                    LoginApp.GetLoginApp().setUser(((Dictionary<string, object>)data["user"])["obj"]);
                    getLoadData(true);
                }
            }else
            {
                if(isResetPassword)
                {
                    this.popPage(false); 
                }else
                { 
                    Utils.viewAlert(this,LangApp.l("Attenzione"),LangApp.l("Errore durante il salvataggio dei dati")); 
                }
            }

            Utils.print_r("didLoadData::id",data);
        }
        
        //override
        public override void didErrorLoadData(Dictionary<string,object> dict, Dictionary<string, object> info)
        {  
            base.didErrorLoadData(dict, info);
            // Ends loading and shows the save-error alert; pictureFiles and avatarFile keep their
            // current values.
            vp.LoadingView(false);

            Utils.viewAlert(this,LangApp.l("Attenzione"), LangApp.l("Errore durante il salvataggio dei dati"));
        } 
    
    /****************
    FILE UPLOAD
    ****************/ 
        //upload picture
        public void BaseUserView_BaseFormView_BaseButtonView_Click(Dictionary<String,object> args)
        {  
            Utils.print_r("BaseUserView_BaseFormView_BaseButtonView_Click (user)",args);
 
            // pictureIndex is left as it is, so unless an earlier tap set it, this upload becomes
            // the avatar.
            fileChooser(args["key"]?.ToString() ?? "");
        }

        public void BaseUserView_BaseFormView_BaseButtonImageView_Click(Dictionary<String,object> args)
        {  
            Utils.print_r("BaseUserView_BaseFormView_BaseButtonView_Click (user)",args);

            // The unboxing cast requires a boxed int; a long or string index throws
            // InvalidCastException.
            pictureIndex = (int)args["index"]; 
            fileChooser(args["key"]?.ToString() ?? "");
        } 

        //scegli nuova file
        public async void fileChooser(string entryname)
        {    
            // "Cancel" is an unlocalized cancel button, there is no destructive button, and the
            // two choices are compared with their localized labels.
            string action_pressed = await DisplayActionSheet(LangApp.l("Scegli un foto"), "Cancel", null, LangApp.l("Scatta nuova foto"), LangApp.l("Seleziona dal telefono"));

            if (action_pressed == LangApp.l("Scatta nuova foto"))
            {
                var filePath = await didFileCamera();

                if(filePath != null)
                {  
                    Utils.log("fileCamera.file",filePath);
                    getLoadDataUpload(new Dictionary<string, object>(){
                        {"file",filePath}
                    }, true);
                }

            }
            else if (action_pressed == LangApp.l("Seleziona dal telefono"))
            { 
                var filePath = await didFilePicker();

                if(filePath != null)
                {  
                    Utils.log("didFilePicker.file",filePath);
                    getLoadDataUpload(new Dictionary<string, object>(){
                        {"file",filePath}
                    }, true);
                }
            }
            else
            {
                // Cancelled: a picture chosen before does not claim the next upload.
                pictureIndex = -1;
            }
        }

        //picker
        public async Task<string> didFilePicker()
        {
            // Picked images are scaled to at most Define.maxWidthHeight. A null result means
            // nothing was picked, and fileChooser then skips the upload.
            var picker_result = await MediaUtils.filePickerObj(this,new PickMediaOptions() { 
                PhotoSize = PhotoSize.MaxWidthHeight, 
                MaxWidthHeight = Define.maxWidthHeight
            }); 

            if(picker_result == null)
            {
                return null;
            }else
            { 
                MediaFile file = (MediaFile)picker_result; 
                return file.Path;
            } 
        }

        //camera
        public async Task<string> didFileCamera()
        {
            var fileNamePhoto = "userphoto.jpg";
            var dir = "mediafile";
            // Camera shots are saved as userphoto.jpg in the mediafile directory at quality 60 and
            // scaled to Define.maxWidthHeight. The same name and directory appear both as
            // arguments and in the options.
            var picker_result = await MediaUtils.fileCameraObj(fileNamePhoto,dir,this,new StoreCameraMediaOptions(){
                Directory = "mediafile",
                Name = "userphoto.jpg",
                CompressionQuality = 60, 
                PhotoSize =  PhotoSize.MaxWidthHeight,
                MaxWidthHeight = Define.maxWidthHeight
            });
            if(picker_result == null)
            {
                return null;
            }else
            { 
                MediaFile file = (MediaFile)picker_result; 
                return file.Path;
            } 
        }
         

        //upload picture
        public void getLoadDataUpload(Dictionary<string, object> _data,bool loadActive = true)
        { 
            // A null file becomes an empty string and is still sent. The upload carries
            // Define.uploadToken, and its reply goes to the two named handlers.
            string file =  _data["file"]?.ToString() ?? "";
  
            loadData("upload",new JObject(
                new JProperty("param", new JObject(
                    new JProperty("name","image")
                    ,new JProperty("token",Define.uploadToken)
                ))
                ,new JProperty("post", new JObject(
                    new JProperty("uploadfile_avatar", file)
                ))
                ,new JProperty("info", new JObject(
                    new JProperty("uploadfile_avatar", file)
                ))
            ), loadActive,"didLoadDataUpload","didErrorLoadDataUpload");
        }
        
        //load upload data
        public void didLoadDataUpload(Dictionary<string,object> dict, Dictionary<string, object> info)
        {
            var data =   WServiceApp.getResultObj(Utils.jsonData(dict["data"].ToString()));

            Utils.print_r("didLoadDataUpload::id",data);
    
            vp.LoadingView(false);

            // pictureIndex 0 or more sends the location to a picture slot, otherwise it goes to
            // the avatar. For example, index 3 with location L sets p3 to L, resets the index to
            // -1 and sends all six slots in a second request.
            if(pictureIndex >= 0)
            { 
                pictureFiles["p"+pictureIndex.ToString()] = data["location"]?.ToString() ?? "";
                pictureIndex = -1;
                getLoadData(new Dictionary<string, object>(),true,false,true);
            }
            else
            {          
                // The uploaded location becomes avatarFile, and an avatar-only save follows.
                avatarFile = data["location"]?.ToString() ?? "";
                setAvatar(avatarFile);
                getLoadData(new Dictionary<string, object>(),true,true);
            }
        }

        //load upload error data
        public void didErrorLoadDataUpload(Dictionary<string,object> dict, Dictionary<string, object> info)
        { 
            Utils.print_r("didErrorLoadDataUpload::id",dict);

            Utils.viewAlert(this,LangApp.l("Attenzione"),LangApp.l("Errore durante il caricamento dei dati. Dimensione max consentita per le foto 30MB.")); 
            
            // On failure the pending target is dropped: the picture index goes back to -1, or
            // avatarFile becomes null, so a later avatar save sends nothing.
            if(pictureIndex >= 0)
            { 
                pictureIndex = -1;
            }else
            {
                avatarFile = null; 
            } 
 
            vp.LoadingView(false); 
        }
    
    
    /****************
    VAR
    ****************/ 

        //reset password
        private bool isResetPassword = false;  
        /// <summary>
        /// Set only by the two-flag constructor; it drives the newuser template, the web-form flag
        /// and the shorter save payload.
        /// </summary>
        private bool isNewUser = false;

        /// <summary>
        /// Location of the last uploaded avatar; null means none, and an avatar save then returns
        /// without a request.
        /// </summary>
        private string avatarFile = null;  
        /// <summary>
        /// Six fixed slots keyed p0..p5. setPictures fills only these keys, and every picture save
        /// sends all six.
        /// </summary>
        private Dictionary<string,string> pictureFiles = new Dictionary<string,string>(){ 
            {"p0", "" },
            {"p1", "" },
            {"p2", "" },
            {"p3", "" },
            {"p4", "" },
            {"p5", "" }
        };

        /// <summary>
        /// -1 means the next upload is the avatar; 0 to 5 select slot p0 to p5.
        /// </summary>
        private int pictureIndex = -1;
    }//end class 
}//end namespace
