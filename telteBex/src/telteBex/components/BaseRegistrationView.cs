/*
 * Builds a fixed registration form from a list of dictionaries, one per control, and shows it on
 * the page. buildData hands the list from getDictForms to a BaseFormView, then puts that form in
 * the page content. The two handler methods pass events from the form back out through onEvtData
 * and onEvtInvoke. getDictForms builds a new list on every call, and the order of entries there is
 * the order the form receives them.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace telteBex.components {
	public class BaseRegistrationView : BaseView {
		/// <summary>
		/// Holds the latest list built by getDictForms; it starts empty and is replaced, not
		/// appended to, on each call.
		/// </summary>
		List<Dictionary<string, Object>> _dictForms = new List<Dictionary<string, Object>>();
		/// <summary>
		/// One form instance reused by buildData; it is public, so callers can reach it after the
		/// form is built.
		/// </summary>
		public BaseFormView form_view = new BaseFormView();
		public BaseRegistrationView() : base(null) {
			_Name = "BaseRegistrationView";
		}
		public BaseRegistrationView(Object _del) : base(_del) {
			_Name = "BaseRegistrationView";
		}
		/// <summary>
		/// Returns a new list of control descriptions. Every entry names its control type under
		/// Component, and input, picker and checkbox entries also carry a Key. Validation settings
		/// such as IsRequired or HasMinRequired = 8 sit in the same dictionary as the display
		/// settings. Picker items are written as value|text strings, for example "2|Milano", and
		/// the city Value "1" matches the part before the bar of the first item.
		/// </summary>
		public List<Dictionary<string, Object>> getDictForms() {
			this._dictForms = new List<Dictionary<string, Object>>() {
				new Dictionary<string, Object>() {
					// The header entry has no Key and carries only display settings.
					["Component"] = "BaseLabel",
					["Text"] = "Registration",
					["ClassStyle"] = "labelHeader",
					["TextSize"] = 30f
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseInputView",
					["Key"] = "name",
					["Delegate"] = "this",
					["Label"] = "Name",
					["Tag"] = "name_input",
					["Placeholder"] = "Nome",
					["typesValidable"] = new List<string>(){ "IsRequired" },
					["IsValidable"] = true
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseInputView",
					["Key"] = "lastname",
					["Delegate"] = "this",
					["Label"] = "Lastname",
					["Tag"] = "lastname_input",
					["Placeholder"] = "Cognome",
					["IsRequired"] = true,
					["IsValidable"] = true
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseInputView",
					["Key"] = "email",
					["Delegate"] = "this",
					["Label"] = "Email",
					["Tag"] = "email_input",
					["Placeholder"] = "Email",
					["Keyboard"] = "email",
					["IsEmail"] = true,
					["IsRequired"] = true,
					["IsValidable"] = true
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseInputView",
					["Key"] = "password",
					["Delegate"] = "this",
					["Label"] = "Password",
					["Tag"] = "password_input",
					["Placeholder"] = "Password",
					["IsPassword"] = true,
					["IsRequired"] = true,
					["IsValidable"] = true,
					["HasMinRequired"] = 8
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseInputView",
					["Key"] = "confirmation_password",
					["Delegate"] = "this",
					["Label"] = "Confirm password",
					["Tag"] = "confirmation_password_input",
					["Placeholder"] = "Conferma password",
					["IsPassword"] = true,
					["IsRequired"] = true,
					["IsValidable"] = true,
					["HasMinRequired"] = 8
				},
				new Dictionary<string, Object>() {
					["Component"] = "BasePickerView",
					["Key"] = "birthdate",
					["Delegate"] = "this",
					["Label"] = "BirthDate",
					["Tag"] = "birthdate",
					["Placeholder"] = "birthdate",
					["PickerType"] = "date",
					["IsRequired"] = true,
					["Value"] = "1983-06-30"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BasePickerView",
					["Key"] = "birthtime",
					["Delegate"] = "this",
					["Label"] = "BirthTime",
					["Tag"] = "birthtime",
					["Placeholder"] = "birthtime",
					["PickerType"] = "time",
					["IsRequired"] = true,
					["Value"] = "11:30"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BasePickerView",
					["Key"] = "city",
					["Delegate"] = "this",
					["Label"] = "City",
					["Tag"] = "city",
					["Placeholder"] = "city",
					["PickerType"] = "picker",
					["IsRequired"] = true,
					["Value"] = "1",
					["Items"] = new List<string>(){ "1|Roma", "2|Milano", "3|Napoli"}
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseCheckboxView",
					["Key"] = "privacy",
					["Delegate"] = "this",
					["Tag"] = "privacy_checkbox",
					["Label"] = "Consenso privacy",
					["IsRequired"] = true,
					["IsValidable"] = true
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseCheckboxView",
					["Key"] = "tos",
					["Delegate"] = "this",
					["Tag"] = "privacy_checkbox",
					["Label"] = "Consenso trattamento dati personali",
					["IsRequired"] = true,
					["IsValidable"] = true
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseButtonView",
					["Key"] = "send",
					["Delegate"] = "this",
					["Tag"] = "send_registration_button",
					["Text"] = "INVIA",
					["IsSubmit"] = true
				}
			};

			return this._dictForms;
		}
		/// <summary>
		/// Runs baseData first, then gives form_view this view as its delegate and a freshly built
		/// element list, and asks it to build. The form then becomes the only child of a new
		/// StackLayout that replaces Content. A second call reuses the same form_view with a new
		/// list.
		/// </summary>
		override public void buildData(Dictionary<string, Object> parameters) {
			baseData(parameters);

			form_view.setDelegate(this);
			form_view.setFormElement(this.getDictForms());
			form_view.buildElemsAndForm();

			StackLayout content = new StackLayout{
				Children = {
					form_view
				}
			};

			this.Content = content;
		}

		/// <summary>
		/// Logs the submitted values and passes them on unchanged under the event name didSubmit.
		/// </summary>
		public void BaseFormView_didSubmit(Dictionary<string, Object> args) {
			Utils.print_r("BaseFormView_didSubmit", args);
			onEvtData("didSubmit", args);
		}

		/// <summary>
		/// Passes the click arguments straight to onEvtInvoke without reading them.
		/// </summary>
		public void ButtonView_Click(Dictionary<string, Object> args) {
			
			this.onEvtInvoke(args);
		}
	}
}
