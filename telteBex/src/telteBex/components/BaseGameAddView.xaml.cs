/*
 * Builds a two-step "create a game room" screen and forwards what happens on it to this view's
 * delegate. In step 1 the user fills in a form described by getDictForms. Step 2 shows share and
 * search controls and two flow lists. buildData must run before goOnStep, because it hands the
 * element descriptions to form_view, configures both lists, and stacks everything into Content.
 * The handler methods are called by child components through BaseView's reflection dispatch, and
 * each re-raises its event through onEvtData. goOnStep then switches which group and list
 * containers are visible.
 */
using OneSignalSDK.Xamarin;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using DLToolkit.Forms.Controls;
using Xamarin.Forms;

namespace telteBex.components
{
    public class BaseGameAddView : BaseView
    {

        /// <summary>
        /// Rebuilt from scratch on every getDictForms call. It holds the ordered element
        /// descriptions that form_view receives in buildData.
        /// </summary>
        List<Dictionary<string, object>> _dictForms = new List<Dictionary<string, object>>();

      
        /// <summary>
        /// Contains both the Step1 and Step2 groups. goOnStep looks these groups up by name, so it
        /// only works after buildData has built this form.
        /// </summary>
        public BaseFormView form_view = new BaseFormView();
        /// <summary>
        /// Records the step last shown by goOnStep. It starts at 1 because Step1 is visible and
        /// Step2 is declared hidden when the form is built.
        /// </summary>
        public int _step = 1;

        /// <summary>
        /// Search results list. It is wrapped in lisSt and is only visible as part of step 2.
        /// </summary>
        public BaseFlowListView listSearch = new BaseFlowListView();


        /// <summary>
        /// List shown under adduserTextLb. It is wrapped in lisStAdd and, like the search list, is
        /// only visible in step 2.
        /// </summary>
        public BaseFlowListView listAddedUser = new BaseFlowListView();

        /// <summary>
        /// goOnStep switches the visibility of these wrappers, not of the lists inside them.
        /// </summary>
        StackLayout lisSt = new StackLayout();
        StackLayout lisStAdd = new StackLayout();

        /// <summary>
        /// Heading placed between the two lists. Visibility is controlled through its topBoxLabel.
        /// </summary>
        public BaseLabel adduserTextLb = new BaseLabel();

        /// <summary>
        /// Both constructors set _Name because BaseView uses it as the prefix of every delegate
        /// method this view dispatches to. For example, onEvtData("didSubmit", ...) looks for
        /// BaseGameAddView_didSubmit on the delegate.
        /// </summary>
        public BaseGameAddView() : base(null)
        {
            this._Name = "BaseGameAddView";
        }
        public BaseGameAddView(object _del) : base(_del)
        {
            this._Name = "BaseGameAddView";
        }

        /// <summary>
        /// Returns a newly built list on each call and also stores it in _dictForms. The greeting
        /// reads userData()["name"]; the Dictionary indexer throws KeyNotFoundException when the
        /// logged-in user's data has no "name" entry.
        /// </summary>
        public List<Dictionary<string, object>> getDictForms() {

            Dictionary<string, object> useData = LoginApp.GetLoginApp().userData();
            String namM = "Ciao " + useData["name"] + ", qui puoi creare una Stanza dove incontrare i tuoi amici e giocare. Se crei questa stanza Pubblica, permetterai ad altri di poterla vedere e unirsi alla tua partita! Buon gioco";

            // The deck picker gets a single option. Each item string, like the other pickers'
            // items, joins a code and an Italian label with '|'.
            List<String> typeGames = new List<string>() { "2|Generico", };

            // Order matters. The two "Group" entries declare containers: Step1 is visible, and
            // Step2 starts hidden through IsVisible false. Each later entry names its container in
            // "Group". Lookup keys such as "name", "modetype" and "applydate" identify the form
            // fields.
            _dictForms = new List<Dictionary<string, object>>() {
                new Dictionary<string, object>() {
                    { "Component", "Group" },
                    { "Name", "Step1" },
                    { "Type", "StackLayout" },
                    { "Padding", 0f }
                
                },
                new Dictionary<string, object>() {
                    { "Component", "BaseLabel" },
                    { "Text", "Crea un nuovo gioco" },
                    { "ClassStyle", "labelHeader" },
                    { "Group", "Step1" },
                    { "TextSize", 20f },
                    
                    
                },
                
                new Dictionary<string, object>() {
                    { "Component", "BaseLabel" },
                    { "Text", namM },
                    { "ClassStyle", "labelHeader" },
                    { "Group", "Step1" },
                    { "TextSize", 14f },


                },

                new Dictionary<string, object>() {
                    { "Component", "BaseInputView" },
                    { "Key", "name" },
                    { "Label", "Nome" },
                    { "Delegate", "this" },
                    { "Tag", "name_ipt" },
                    { "Placeholder", "game ..." },
                    { "IsRequired", true } ,
                    { "Group", "Step1" },
                },
                
                new Dictionary<string, object>() {
                    { "Component", "BasePickerView" },
                    { "Key", "modetype" },
                    { "Delegate", "this" },
                    
                    { "Label", "Come vuoi giocare?" },
                    { "Tag", "modetype_ipt" },
                    { "Placeholder", "..." },
                    { "PickerType", "picker" },
                    { "Group", "Step1" },
                    { "IsRequired", true } ,
                    { "IsValidable", false } ,
                    { "Value", "1" },

                    
                    { "Items", new List<String>() {
                        "centralized|decidi che domanda fare" ,
                        "distributed|decidi a chi fare la domanda"
                    }
                    },

                },
                new Dictionary<string, object>() {
                    { "Component", "BasePickerView" },
                    { "Key", "publication" },
                    { "Delegate", "this" },
                    
                    { "Label", "Vuoi che la stanza sia" },
                    { "Tag", "publication_ipt" },
                    { "Placeholder", "..." },
                    { "PickerType", "picker" },
                    { "Group", "Step1" },
                    { "IsRequired", true } ,
                    { "IsValidable", false } ,
                    { "Value", "1" },

                    
                    { "Items", new List<String>() {
                        "public|Pubblica" ,
                        "private|Privata"
                    }
                    },

                },

                new Dictionary<string, object>() {
                    { "Component", "BasePickerView" },
                    { "Key", "cardsbox" },
                    { "Delegate", "this" },
                    
                    { "Label", "Mazzo di carte" },
                    { "Tag", "cardsbox_ipt" },
                    { "Placeholder", "..." },
                    { "PickerType", "picker" },
                    { "Group", "Step1" },
                    { "IsRequired", true } ,
                    { "IsValidable", false } ,
                    { "Value", "1" },

                    
                    { "Items", typeGames
                    },

                },
                
                new Dictionary<string, object>() {
                    { "Component", "BaseLabel" },
                    { "Text", "Quante volte ti vuoi incontrare per giocare?" },
                    { "ClassStyle", "labelHeader" },
                    { "Group", "Step1" },
                    { "TextSize", 14f }

                },
                
                new Dictionary<string, object>() {
                    { "Component", "BasePickerView" },
                    { "Key", "applytype" },
                    { "Delegate", "this" },

                    { "Label", "" },
                    { "Tag", "applytype_ipt" },
                    { "Placeholder", "..." },
                    { "PickerType", "picker" },
                    { "Group", "Step1" },
                    { "IsRequired", true } ,
                    { "IsValidable", false } ,
                    { "Value", "1" },

                    
                    { "Items", new List<String>() {
                        "one|un volta" ,
                        "daily|ogni giorno",
                        "weekly|ogni settimana",
                        "mountly|ogni mese",
                        
                    }
                    },

                },

                new Dictionary<string, object>() {
                    { "Component", "BasePickerView" },
                    { "Key", "applydateSelect" },
                    { "Delegate", "this" },

                    { "Label", "Quando vuoi iniziare?" },
                    { "Tag", "applytypeSel_ipt" },
                    { "Placeholder", "..." },
                    { "PickerType", "picker" },
                    { "Group", "Step1" },
                    { "IsRequired", true } ,
                    { "IsValidable", false } ,
                    { "Value", "1" },
                    
                    { "Items", new List<String>() {
                        "1|adesso" ,
                        "2|30 minuti",
                        "3|1 ora",
                        "4|3 ore",
                        "5|domani",
                        "6|personalizzata",
                        
                    }
                    },

                },

                new Dictionary<string, object>() {
                    { "Component", "BasePickerView" },
                    { "Key", "applydate" },
                    { "IsHidden", true },
                    { "Label", "g/m/a" },
                    { "Delegate", "this" },
                    { "Tag", "applydate_ipt" },
                    { "Placeholder", "..." },
                    { "PickerType", "date" },
                  
                    { "IsRequired", true } ,
                    { "IsValidable", true } ,
                    { "Group", "Step1" },
                },

                new Dictionary<string, object>() {
                    { "Component", "BasePickerView" },
                    { "Key", "applytime" },
                    { "IsHidden", true },
                    { "Label", "h:m:s" },
                    { "Delegate", "this" },
                    { "Tag", "applydate_ipt" },
                    { "Placeholder", "..." },
                    { "PickerType", "time" },
                  
                    { "IsRequired", true } ,
                    { "IsValidable", true } ,
                    { "Group", "Step1" },
                },


                 new Dictionary<string, object>() {
                    { "Component", "BaseLabel" },
                    { "Text", "Fai sapere ai partecipanti qualcosa in più su questa partita" },
                    { "ClassStyle", "labelHeader" },
                    { "Group", "Step1" },
                    { "TextSize", 14f }

                },

                new Dictionary<string, object>() {
                    { "Component", "BaseInputView" },
                    { "Key", "description" },
                    { "Label", "" },
                    { "Delegate", "this" },
                    { "Tag", "descr_ipt" },
                    { "Placeholder", "..." },
                    { "IsRequired", true } ,
                    { "IsTextarea", true } ,
                    { "Group", "Step1" },
                },

                 new Dictionary<string, object>() {
                    { "Component", "BaseButtonView" },
                    { "Key", "submit" },
                    { "Delegate", "this" },
                    { "Tag", "send_room" },
                    { "Text", "INVIA" },
                    { "IsSubmit", true } ,
                    { "Group", "Step1" },
                },

                new Dictionary<string, object>() {
                    { "Component", "Group" },
                    { "Name", "Step2" },
                    { "IsVisible", false },
                    { "Type", "StackLayout" },
                    { "Padding", 0f }
                
                },
                new Dictionary<string, object>() {
                    { "Component", "BaseLabel" },
                    { "Text", "Nuova stanza creata!" },
                    { "ClassStyle", "labelHeader" },
                    { "Group", "Step2" },
                    { "TextSize", 28f }


                },
                

                
                new Dictionary<string, object>() {
                    { "Component", "BaseLabel" },
                    { "Text", "Condividi codice con i tuoi amici" },
                    { "ClassStyle", "labelHeader" },
                    { "Group", "Step2" },
                    { "TextSize", 14f }


                },

                new Dictionary<string, object>() {
                    { "Component", "BaseButtonView" },
                    { "Key", "send_share_code" },
                    { "Delegate", "this" },
                    { "Tag", "send_share_code" },
                    { "Text", "Condividi codice stanza" },
                    { "Group", "Step2" },
                },

                new Dictionary<string, object>() {
                    { "Component", "BaseLabel" },
                    { "Text", "Cerca e aggiungi tra gli utenti" },
                    { "ClassStyle", "labelHeader" },
                    { "Group", "Step2" },
                    { "TextSize", 14f }


                },
                
                new Dictionary<string, object>() {
                    { "Component", "BaseInputView" },
                    { "Key", "search" },
                    { "Delegate", "this" },
                    { "Tag", "search_ipt" },
                    { "Placeholder", "Mario Rossi ..." },
                    { "Group", "Step2" }
                },
            };

            // The same list instance stays in _dictForms until the next call replaces it.
            return _dictForms;

        }

        /// <summary>
        /// Builds the whole view in a fixed order: base data, then the form, then the search list,
        /// the heading, the added-users list, and finally Content. Calling it again creates a new
        /// form description and a new content stack, but it reuses the same child components.
        /// </summary>
        public override void buildData(Dictionary<string, object> parameters)
        {

           
            // BaseView.baseData applies the identity keys here. Its style pass acts on Content,
            // and Content is only assigned at the end of this method.
            base.buildData(parameters);
            

            
            // The delegate is set before the elements are built, so components created from the
            // descriptions can report to this view.
            form_view.setDelegate(this);
            form_view.setFormElement(getDictForms());
            form_view.buildElemsAndForm();
            


            // Set this view as the delegate first; the list's key and tag are then passed in as
            // build parameters.
            listSearch.setDelegate(this);
            listSearch.buildData(new Dictionary<string, object>(){
                { "Key", "searchList" },
                { "Tag", "searchList" },
            });

            // These FlowListView settings (three columns, 80 minimum column width, 100 row height,
            // 200 high) are applied after buildData. refresh() is called once they are all set.
            listSearch._listFlow.HasUnevenRows = true;
            listSearch._listFlow.FlowColumnMinWidth = 80;

            listSearch._listFlow.RowHeight = 100;

            listSearch._listFlow.HeightRequest = 200;
            listSearch._listFlow.FlowColumnCount = 3;

            listSearch._listFlow.FlowColumnExpand = FlowColumnExpand.None;

            listSearch._listFlow.FlowUseAbsoluteLayoutInternally = true;
            listSearch._listFlow.SeparatorVisibility = SeparatorVisibility.Default;


            listSearch._listFlow.BackgroundColor = Color.LightGray;
            listSearch.refresh();

            // Hidden until goOnStep(2). Its 200 height matches the search list's HeightRequest.
            lisSt.IsVisible = false;
            lisSt.HeightRequest = 200;

            lisSt.Children.Add(listSearch);

            // The Style entry passes a 15-unit Margin on all sides to the label's own styling.
            adduserTextLb.setDelegate(this);
            adduserTextLb.buildData(new Dictionary<string, object>(){
                { "Tag", "adduserTextLb" },
                { "IsVisible", false },
                { "Text", "Utenti invitati nella stanza" },
                { "ClassStyle", "labelHeader" },
                { "TextSize", 14f },
                { "Style", new Dictionary<string, object>(){
                    {"Margin", new Thickness(15,15,15,15)}
                } }


            });

            // goOnStep shows and hides the label through topBoxLabel, so it is hidden here as well
            // for step 1.
            adduserTextLb.topBoxLabel.IsVisible = false;



            // Gives this list its own _Name before it is built. Under BaseView's Name_event
            // lookup, its events then resolve to different delegate methods than those of
            // listSearch.
            listAddedUser._Name = "BaseFlowListViewAdded";
            listAddedUser.setDelegate(this);
            listAddedUser.buildData(new Dictionary<string, object>(){
                { "Key", "addedUserList" },
                { "Tag", "addedUserList" },
            });

            // Same grid as the search list, but twice as high (400 instead of 200).
            listAddedUser._listFlow.HasUnevenRows = true;
            listAddedUser._listFlow.FlowColumnMinWidth = 80;

            listAddedUser._listFlow.RowHeight = 100;

            listAddedUser._listFlow.HeightRequest = 400;
            listAddedUser._listFlow.FlowColumnCount = 3;

            listAddedUser._listFlow.FlowColumnExpand = FlowColumnExpand.None;

            listAddedUser._listFlow.FlowUseAbsoluteLayoutInternally = true;
            listAddedUser._listFlow.SeparatorVisibility = SeparatorVisibility.Default;


            listAddedUser._listFlow.BackgroundColor = Color.LightGray;
            listAddedUser.refresh();

            // Hidden until step 2, with a 400 height to match listAddedUser.
            lisStAdd.IsVisible = false;
            lisStAdd.HeightRequest = 400;

            lisStAdd.Children.Add(listAddedUser);


            // Vertical order on screen: form, search list, heading, then the added-users list.
            StackLayout content = new StackLayout();
            content.Children.Add(form_view);
            
            content.Children.Add(lisSt);
            content.Children.Add(adduserTextLb);
            content.Children.Add(lisStAdd);

            // Replaces any previous Content, so only the stack built in this call is shown.
            this.Content = content;


        }

        /// <summary>
        /// Re-raises a list tap to this view's delegate, which looks for a method named
        /// BaseGameAddView_listViewItemTapped. The args dictionary passes through unchanged.
        /// </summary>
        public void BaseListView_OnListViewItemTapped(Dictionary<string, object> args)
        {
         
            onEvtData("listViewItemTapped", args);
        }

        
        /// <summary>
        /// Same as above for flow-list taps, dispatched as BaseGameAddView_listViewFlowItemTapped.
        /// </summary>
        public void BaseFlowListView_OnListViewFlowItemTapped(Dictionary<string, object> args)
        {
            onEvtData("listViewFlowItemTapped", args);
        }

        /// <summary>
        /// Hands incoming values to the form so its fields can be filled from one dictionary.
        /// </summary>
        public override void setValues(Dictionary<string, object> args)
        {
            form_view.setValues(args);
        }

        /// <summary>
        /// Deliberately empty. Single values are ignored by this view; only setValues reaches the
        /// form.
        /// </summary>
        public override void setValue(object val)
        {

        }

        /// <summary>
        /// Form submission reaches the delegate as BaseGameAddView_didSubmit, with the form's args
        /// unchanged.
        /// </summary>
        public void BaseFormView_didSubmit(Dictionary<string, object> args)
        {
            onEvtData("didSubmit", args);
        }

        /// <summary>
        /// Picker changes, such as the start-time choice, are forwarded as selectedIndexChanged.
        /// </summary>
        public void BaseFormView_PickerView_SelectedIndexChanged(Dictionary<string, object> args)
        {
            onEvtData("selectedIndexChanged", args);
        }

        /// <summary>
        /// Text edits in the form inputs, for example the search field, are forwarded as
        /// textChanged.
        /// </summary>
        public void BaseFormView_InputView_TextChanged(Dictionary<string, object> args)
        {
            onEvtData("textChanged", args);
        }
        /// <summary>
        /// Only printed; unlike BaseFormView_ButtonView_Click, it does not forward anything to the
        /// delegate.
        /// </summary>
        public void ButtonView_onClick(Dictionary<string, object> args)
        {
            Utils.print_r("ButtonView_Click", args);
        }

        /// <summary>
        /// The name has the &lt;parent _Name&gt;_&lt;child event method&gt; shape that onEvtInvoke
        /// builds when a form child's event bubbles up. The click is printed and then forwarded as
        /// buttonClick.
        /// </summary>
        public void BaseFormView_ButtonView_Click(Dictionary<string, object> args)
        {
            Utils.print_r("BaseButtonView_Click_SS", args);

            onEvtData("buttonClick", args);
        }

        /// <summary>
        /// Switches between the two steps by visibility alone, so values typed into step 1 stay in
        /// the form. Each group element is cast to StackLayout, which matches the "Type" declared
        /// for both groups.
        /// </summary>
        public void goOnStep(int step)
        {
            // Any value other than 1 or 2 matches no case: nothing changes and _step keeps its old
            // value.
            switch (step)
            {
                case 1:
                    _step = step;
                    
                    (((StackLayout)form_view.getGroupElement("Step1"))).IsVisible = true;

                    
                    (((StackLayout)form_view.getGroupElement("Step2"))).IsVisible = false;
                    // Step 1 hides both list containers and the heading, so only the form's first
                    // group remains.
                    lisSt.IsVisible = false;
                    lisStAdd.IsVisible = false;
                    adduserTextLb.topBoxLabel.IsVisible = false;


                    break;
                // Step 2 hides the form's first group and shows the second group, both list
                // containers and the heading.
                case 2:
                    _step = step;
                    
                    (((StackLayout)form_view.getGroupElement("Step1"))).IsVisible = false;

                    (((StackLayout)form_view.getGroupElement("Step2"))).IsVisible = true;
                    lisSt.IsVisible = true;
                    lisStAdd.IsVisible = true;
                    adduserTextLb.topBoxLabel.IsVisible = true;

                    break;
            }

        }
    }
}
