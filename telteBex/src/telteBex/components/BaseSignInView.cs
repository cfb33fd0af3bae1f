/*
 * Drives a four-step sign-up form built from dictionary descriptions. getDictForms lists the
 * controls and places them in the StackLayout groups Step1 to Step4, and buildData hands that list
 * to a BaseFormView and shows it. Button clicks arrive in BaseFormView_ButtonView_Click, which
 * checks the fields of the current step with canGoOnStep, switches the visible group through
 * goOnStep, and reports the form values, validation errors and step number through onEvtData. The
 * _step field is the shared state: canGoOnStep reads it to pick which fields to check, and
 * goOnStep writes it whenever it shows a group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

namespace telteBex.components {
	public class BaseSignInView : BaseView {
		List<Dictionary<string, Object>> _dictForms = new List<Dictionary<string, Object>>();
		/// <summary>
		/// Fixed time-range options, each with display Text and a string Value from "1" to "4".
		/// </summary>
		private List<Dictionary<string, Object>> _hours = new List<Dictionary<string, Object>>() {
			new Dictionary<string, Object>() {
				["Text"] = "00:00 - 06:00",
				["Value"] = "1"
			},
			new Dictionary<string, Object>() {
				["Text"] = "06:00 - 12:00",
				["Value"] = "2"
			},
			new Dictionary<string, Object>() {
				["Text"] = "12:00 - 18:00",
				["Value"] = "3"
			},
			new Dictionary<string, Object>() {
				["Text"] = "18:00 - 24:00",
				["Value"] = "4"
			}
		};

		/// <summary>
		/// Default topic options as Text/Value pairs; getDictForms replaces the whole list when the
		/// shared common data holds any tags. Values are strings and are not consecutive: they jump
		/// from "9" to "17".
		/// </summary>
		private List<Dictionary<string, Object>> _tags = new List<Dictionary<string, Object>>() {
			new Dictionary<string, Object>() {
				["Text"] = "Food",
				["Value"] = "1"
			},
			new Dictionary<string, Object>() {
				["Text"] = "Sport",
				["Value"] = "2"
			},
			new Dictionary<string, Object>() {
				["Text"] = "Entertainment",
				["Value"] = "3"
			},
			new Dictionary<string, Object>() {
				["Text"] = "Gossip",
				["Value"] = "4"
			},
			new Dictionary<string, Object>() {
				["Text"] = "Calcio",
				["Value"] = "5"
			},
			new Dictionary<string, Object>() {
				["Text"] = "Cinema",
				["Value"] = "6"
			},
			new Dictionary<string, Object>() {
				["Text"] = "TV",
				["Value"] = "7"
			},
			new Dictionary<string, Object>() {
				["Text"] = "Comicità",
				["Value"] = "8"
			},
			new Dictionary<string, Object>() {
				["Text"] = "Serie",
				["Value"] = "9"
			},
			new Dictionary<string, Object>() {
				["Text"] = "Travel",
				["Value"] = "17"
			},
			new Dictionary<string, Object>() {
				["Text"] = "Beauty",
				["Value"] = "18"
			},
			new Dictionary<string, Object>() {
				["Text"] = "Lifestyle",
				["Value"] = "19"
			},
			new Dictionary<string, Object>() {
				["Text"] = "Fitness",
				["Value"] = "20"
			},
			new Dictionary<string, Object>() {
				["Text"] = "News",
				["Value"] = "21"
			}
		};
		/// <summary>
		/// One form instance that buildData fills and that the step methods read and toggle groups
		/// on, so those methods depend on buildData having run first.
		/// </summary>
		public BaseFormView form_view = new BaseFormView();
		/// <summary>
		/// Current step, starting at 1; canGoOnStep checks fields against it and goOnStep moves it
		/// forward. It is public, so outside code can also change which fields the next click
		/// checks.
		/// </summary>
		public int _step = 1;
		public BaseSignInView() : base(null) {
			_Name = "BaseSignInView";
		}
		public BaseSignInView(Object _del) : base(_del) {
			_Name = "BaseSignInView";
		}
		/// <summary>
		/// Refreshes the topic list from shared data, then returns a new description list for the
		/// whole form. Each Group entry opens a named container, and later entries join it by
		/// putting that name under Group. Step1 is the only group declared without IsVisible =
		/// false.
		/// </summary>
		public List<Dictionary<string, Object>> getDictForms() {
			// Each loaded tag must hold string values under name and id, because the casts below
			// throw InvalidCastException otherwise.
			List<Dictionary<string, Object>> tags = LoginApp.GetLoginApp().getCommon("tags");
			// An empty result keeps the default topics; a non-empty one clears them first, so no
			// default remains beside the loaded ones.
			if (tags.Count > 0) {
				this._tags.Clear();
				for (var i = 0; i < tags.Count; i++) {
					Dictionary<string, Object>item = tags[i];
					this._tags.Add(new Dictionary<string, Object>() {
						["Text"] = (string)item["name"],
						["Value"] = (string)item["id"]
					});
				}
			}

			// Entries are listed group by group, and each control follows the Group entry whose
			// name it carries.
			this._dictForms = new List<Dictionary<string, Object>>(){
				new Dictionary<string, Object>() {
					// Type StackLayout here matches the StackLayout casts that goOnStep applies to
					// the group elements.
					["Component"] = "Group",
					["Name"] = "Step1",
					["Type"] = "StackLayout",
					["Padding"] = 0f
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseLabel",
					["Text"] = LangApp.l("I tuoi dati"),
					["ClassStyle"] = "labelHeader",
					["TextSize"] = 20f,
					["Group"] = "Step1",
					["Wrap"] = FlexWrap.Wrap,
					["Direction"] = FlexDirection.Row
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseInputView",
					["Key"] = "name",
					["Delegate"] = "this",
					["Label"] = LangApp.l("Nome")+"*",
					["Tag"] = "name_input",
					["Placeholder"] = "Mario",
					["typesValidable"] = new List<string>(){ "IsRequired" },
					["IsValidable"] = true,
					["Group"] = "Step1"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseInputView",
					["Key"] = "lastname",
					["Delegate"] = "this",
					["Label"] = LangApp.l("Cognome")+"*",
					["Tag"] = "lastname_input",
					["Placeholder"] = "Rossi",
					["IsRequired"] = true,
					["IsValidable"] = true,
					["Group"] = "Step1"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseInputView",
					["Key"] = "email",
					["Delegate"] = "this",
					["Keyboard"] = "email",
					["Label"] = LangApp.l("Email")+"*",
					["Tag"] = "email_input",
					["Placeholder"] = "mario.rossi@test.email",
					["IsEmail"] = true,
					["IsRequired"] = true,
					["IsValidable"] = true,
					["Group"] = "Step1"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseInputView",
					["Key"] = "password",
					["Delegate"] = "this",
					["Label"] = LangApp.l("Password")+"*",
					["Tag"] = "password_input",
					["Placeholder"] = "*********",
					["IsPassword"] = true,
					["IsRequired"] = true,
					["IsValidable"] = true,
					["HasMinRequired"] = 8,
					["Group"] = "Step1"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseInputView",
					["Key"] = "confirmation_password",
					["Delegate"] = "this",
					["Label"] = LangApp.l("Ripeti password")+"*",
					["Tag"] = "confirmation_password_input",
					["Placeholder"] = "*********",
					["IsPassword"] = true,
					["IsRequired"] = true,
					["IsValidable"] = true,
					["HasMinRequired"] = 8,
					["Group"] = "Step1"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseCheckboxView",
					["Key"] = "privacy",
					["Delegate"] = "this",
					["Tag"] = "privacy_checkbox",
					["Label"] = LangApp.l("Consenso privacy. Leggi i termini.")+"*",
					["LabelSpan"] = "Consenso privacy*",
					["IsRequired"] = true,
					["IsValidable"] = true,
					["Group"] = "Step1"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseCheckboxView",
					["Key"] = "eula",
					["Delegate"] = "this",
					["Tag"] = "eula_checkbox",
					["Label"] = LangApp.l("Consenso EULA. Leggi i termini.")+"*",
					["LabelSpan"] = "Consenso privacy*",
					["IsRequired"] = true,
					["IsValidable"] = true,
					["Group"] = "Step1"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseCheckboxView",
					["Key"] = "newsletter",
					["Delegate"] = "this",
					["Tag"] = "newsletter_checkbox",
					["Label"] = LangApp.l("Consenti l'iscrizione alla newsletter. Leggi i termini."),
					["LabelSpan"] = "Consenso newsletter",
					["IsRequired"] = false,
					["IsValidable"] = true,
					["Group"] = "Step1"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseButtonView",
					["Key"] = "step_1",
					["Delegate"] = "this",
					["Tag"] = "send_registration_step_1",
					["Text"] = LangApp.l("AVANTI"),
					["Group"] = "Step1"
				},
				new Dictionary<string, Object>() {
					["Component"] = "Group",
					["Name"] = "Step2",
					["Type"] = "StackLayout",
					["Padding"] = 0f,
					["IsVisible"] = false,
					["Wrap"] = FlexWrap.Wrap,
					["Direction"] = FlexDirection.Row
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseLabel",
					["Text"] = LangApp.l("Conosciamoci meglio"),
					["ClassStyle"] = "labelHeader",
					["TextSize"] = 20f,
					["Group"] = "Step2"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BasePickerView",
					["Key"] = "gender",
					["Delegate"] = "this",
					["Label"] = LangApp.l("Sesso"),
					["Tag"] = "gender",
					["Placeholder"] = LangApp.l("sesso"),
					["PickerType"] = "picker",
					["IsRequired"] = false,
					["IsValidable"] = false,
					["Value"] = "1",
					["Group"] = "Step2",
					["Items"] = new List<string>(){ "1|Uomo", "2|Donna"}
				},
				new Dictionary<string, Object>() {
					["Component"] = "BasePickerView",
					["Key"] = "birthday",
					["Delegate"] = "this",
					["Label"] = LangApp.l("Data di Nascita"),
					["Tag"] = "birthday_input",
					["Placeholder"] = "Birthday",
					["PickerType"] = "date",
					["IsRequired"] = false,
					["IsValidable"] = true,
					["Group"] = "Step2",
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseInputView",
					["Key"] = "height",
					["Delegate"] = "this",
					["Keyboard"] = "numeric",
					["Label"] = LangApp.l("Altezza (cm)"),
					["Tag"] = "height_input",
					["Placeholder"] = "180",
					["IsRequired"] = false,
					["IsValidable"] = true,
					["Group"] = "Step2"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseInputView",
					["Key"] = "weight",
					["Delegate"] = "this",
					["Keyboard"] = "numeric",
					["Label"] = LangApp.l("Peso (kg)"),
					["Tag"] = "weight_input",
					["Placeholder"] = "70",
					["IsRequired"] = false,
					["IsValidable"] = true,
					["Group"] = "Step2"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseLabel",
					["Text"] = "1/2",
					["ClassStyle"] = "labelStepSignIn",
					["TextSize"] = 10f,
					["TextAlign"] = TextAlignment.Center,
					["Group"] = "Step2"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseButtonView",
					["Key"] = "step_2",
					["Delegate"] = "this",
					["Tag"] = "send_registration_step_2",
					["Text"] = "AVANTI",
					["Group"] = "Step2"
				},
				new Dictionary<string, Object>() {
					["Component"] = "Group",
					["Name"] = "Step3",
					["Type"] = "StackLayout",
					["Padding"] = 0f,
					["IsVisible"] = false,
					["Wrap"] = FlexWrap.Wrap,
					["Direction"] = FlexDirection.Row
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseLabel",
					["Text"] = LangApp.l("Verifica utente"),
					["ClassStyle"] = "labelHeader",
					["TextSize"] = 20f,
					["Group"] = "Step3"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseLabel",
					["Text"] = LangApp.l("Inserisci qui il codice di verifica che ti è stato inviato tramite email"),
					["ClassStyle"] = "labelHeader",
					["TextSize"] = 14f,
					["Group"] = "Step3"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseInputView",
					["Key"] = "sms_code",
					["Delegate"] = "this",
					["Label"] = LangApp.l("Codice"),
					["Tag"] = "sms_code_input",
					["Placeholder"] = "1234",
					["IsRequired"] = true,
					["IsValidable"] = true,
					["Group"] = "Step3"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseLabel",
					["Text"] = "2/2",
					["ClassStyle"] = "labelStepSignIn",
					["TextSize"] = 10f,
					["TextAlign"] = TextAlignment.Center,
					["Group"] = "Step3"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseButtonView",
					["Key"] = "resendCode",
					["Delegate"] = "this",
					["Tag"] = "resendCode",
					["Text"] = LangApp.l("Reinvia il codice"),
					["Group"] = "Step3"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseButtonView",
					["Key"] = "step_3",
					["Delegate"] = "this",
					["Tag"] = "send_registration_step_3",
					["Text"] = LangApp.l("AVANTI"),
					["IsSubmit"] = true,
					["Group"] = "Step3"
				},
				new Dictionary<string, Object>() {
					["Component"] = "Group",
					["Name"] = "Step4",
					["Type"] = "StackLayout",
					["Padding"] = 0f,
					["IsVisible"] = false,
					["Wrap"] = FlexWrap.Wrap,
					["Direction"] = FlexDirection.Row
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseImage",
					["Image"] = Define.logoD,
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseLabel",
					["Text"] = LangApp.l("Welcome!"),
					["ClassStyle"] = "labelHeader",
					["TextSize"] = 20f,
					["Group"] = "Step4",
					["TextAlign"] = TextAlignment.Center
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseLabel",
					["Text"] = LangApp.l("Continua su ")+Define.nameApp,
					["ClassStyle"] = "labelHeader",
					["TextSize"] = 14f,
					["TextAlign"] = TextAlignment.Center,
					["Group"] = "Step4"
				},
				new Dictionary<string, Object>() {
					["Component"] = "BaseButtonView",
					["Key"] = "step_4",
					["Delegate"] = "this",
					["Tag"] = "send_registration_step_4",
					["Text"] = LangApp.l("INIZIA"),
					["Group"] = "Step4"
				}
			};

			return this._dictForms;
		}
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
		/// Passes the whole map on to form_view.setValues without changes.
		/// </summary>
		public override void setValues(Dictionary<string, Object> args) {
			this.form_view.setValues(args);
		}

		public override void setValue(Object val) {
		}
		/// <summary>
		/// Logs the submitted values and passes them on unchanged as didSubmit.
		/// </summary>
		public void BaseFormView_didSubmit(Dictionary<string, Object> args) {
			Utils.print_r("BaseFormView_didSubmit", args);
			onEvtData("didSubmit", args);
		}
		/// <summary>
		/// Logs checkbox label taps and passes them on under the event name
		/// BaseFormView_CheckboxView_LabelClick.
		/// </summary>
		public void BaseFormView_CheckboxView_LabelClick(Dictionary<string, Object> args) {
			Utils.print_r("CheckboxView_LabelClick", args);
			onEvtData("BaseFormView_CheckboxView_LabelClick", args);
		}
		/// <summary>
		/// Only logs the arguments; it sends no event.
		/// </summary>
		public void ButtonView_onClick(Dictionary<string, Object> args) {
			Utils.print_r("ButtonView_Click", args);
		}

		/// <summary>
		/// Handles every form button by its tag. The final-step button is passed on as
		/// BaseFormView_BaseButtonView_Click. The resend button reports values with no validation
		/// and no step change. Any other tag moves on only if canGoOnStep accepts the current step.
		/// Worked case: with _step at 3, tapping send_registration_step_3 passes the sms_code
		/// check, goOnStep sets _step to 4, and the event carries step 4. So step holds the step
		/// reached, not the one just checked.
		/// </summary>
		public void BaseFormView_ButtonView_Click(Dictionary<string, Object> args) {
			Utils.print_r("BaseButtonView_Click_2", args);
			// Arguments with no tag entry are ignored entirely.
			if (args.TryGetValue("tag", out Object value)) {
				if (value.ToString() == "send_registration_step_4") {
					this.onEvtData("BaseFormView_BaseButtonView_Click", args);
					return;
				}
				// Resending keeps the user on the same step: args gets the current values, errors
				// and unchanged _step, then goes out as sendRegistrationStep.
				if (value.ToString() == "resendCode") {
					Dictionary<string, Object>data = form_view.formValues();
					Dictionary<string, Object>errors = form_view.errorValidationFormFields();
					// These writes change the caller's dictionary in place, adding or overwriting
					// data, errors and step.
					args["data"] = data;
					args["errors"] = errors;
					args["step"] = this._step;
					this.onEvtData("sendRegistrationStep", args);
					return;
				}
				// For the step_0 and step_1 tags, goOnStep repeats this same check, so a
				// successful click on those buttons validates and logs twice.
				if (canGoOnStep(this._step)) {
					goOnStep(value.ToString());
					Dictionary<string, Object>data = form_view.formValues();
					Dictionary<string, Object>errors = form_view.errorValidationFormFields();
					args["data"] = data;
					args["errors"] = errors;
					args["step"] = this._step;
					this.onEvtData("sendRegistrationStep", args);
				}
			}
		}
		/// <summary>
		/// Shows exactly one of the four step groups and sets _step to match, chosen by the tag of
		/// the button pressed. The casts assume getGroupElement returns the StackLayout groups
		/// declared in getDictForms. An unknown tag leaves both _step and visibility as they were.
		/// </summary>
		public void goOnStep(string tag) {
			switch (tag) {
				// Returns to the first group; like step_1, it refuses to move when the current
				// step fails its check.
				case "send_registration_step_0":
					if (canGoOnStep(this._step) == false)
						return;
					this._step = 1;
					((StackLayout)this.form_view.getGroupElement("Step1")).IsVisible = true;
					((StackLayout)this.form_view.getGroupElement("Step2")).IsVisible = false;
					((StackLayout)this.form_view.getGroupElement("Step3")).IsVisible = false;
					((StackLayout)this.form_view.getGroupElement("Step4")).IsVisible = false;
					break;
				// Leaving the first group checks it again, then shows Step3 with _step set to 3.
				case "send_registration_step_1":
					if (canGoOnStep(this._step) == false)
						return;
					this._step = 3;
					((StackLayout)this.form_view.getGroupElement("Step1")).IsVisible = false;
					((StackLayout)this.form_view.getGroupElement("Step2")).IsVisible = false;
					((StackLayout)this.form_view.getGroupElement("Step3")).IsVisible = true;
					((StackLayout)this.form_view.getGroupElement("Step4")).IsVisible = false;
					break;
				// Step2's button moves on to Step3 with no check of its own here; it relies on the
				// caller's canGoOnStep.
				case "send_registration_step_2":
					this._step = 3;
					((StackLayout)this.form_view.getGroupElement("Step1")).IsVisible = false;
					((StackLayout)this.form_view.getGroupElement("Step2")).IsVisible = false;
					((StackLayout)this.form_view.getGroupElement("Step3")).IsVisible = true;
					((StackLayout)this.form_view.getGroupElement("Step4")).IsVisible = false;
					break;
				// Step3's button is the one marked IsSubmit in the form list; it shows the final
				// Step4 group.
				case "send_registration_step_3":
					this._step = 4;
					((StackLayout)this.form_view.getGroupElement("Step1")).IsVisible = false;
					((StackLayout)this.form_view.getGroupElement("Step2")).IsVisible = false;
					((StackLayout)this.form_view.getGroupElement("Step3")).IsVisible = false;
					((StackLayout)this.form_view.getGroupElement("Step4")).IsVisible = true;
					break;
				// The final tag changes nothing here, because BaseFormView_ButtonView_Click sends
				// its event and returns before calling goOnStep.
				case "send_registration_step_4":
					break;
			}
		}

		/// <summary>
		/// Returns whether the fields of the given step pass, showing an alert and returning false
		/// at the first failure. It reads the current values and the form's validation errors. The
		/// alerts need _delegate to be a ContentPage for the cast to succeed. Steps other than 1, 2
		/// and 3 run no checks and return true.
		/// </summary>
		public bool canGoOnStep(int step) {
			Dictionary<string, Object>data = form_view.formValues();
			Dictionary<string, Object>errors = form_view.errorValidationFormFields();
			// Logs the values with every key containing password removed, so neither password nor
			// confirmation_password reaches the log.
			Utils.print_r("canGoOnStep.data", data.Where(kv => !kv.Key.Contains("password")).ToDictionary(kv => kv.Key, kv => kv.Value));
			Utils.print_r("canGoOnStep.errors", errors);
			// Step 1 runs its checks in a fixed order: field errors, password format, matching
			// confirmation, then both consents. The first failing check decides which alert the
			// user sees.
			if (step == 1) {
				if (errors.ContainsKey("name") ||
				errors.ContainsKey("lastname") ||
				errors.ContainsKey("email") ||
				errors.ContainsKey("password") ||
				errors.ContainsKey("confirmation_password")) {
					Utils.viewAlert((ContentPage)_delegate, LangApp.l("Attenzione"), LangApp.l("Completa i campi correttamente prima di proseguire", null));
					return false;
				}
				// These indexers need formValues to contain password, confirmation_password,
				// privacy and eula keys, because a missing key throws KeyNotFoundException; a null
				// value becomes an empty string instead.
				if (Utils.checkPasswordFormat(data["password"]?.ToString() ?? "")==false) {
					Utils.viewAlert((ContentPage)_delegate, LangApp.l("Attenzione"), LangApp.l("La password deve contenere almeno dagli 8 ai 21 caratteri e comprendere una lettera maiuscola, una lettera minuscola, un numero e un carattere speciale (es. ?!@) ", null));
					return false;
				}
				// Both sides are compared as strings after the same null-to-empty step, so two
				// null values count as equal here.
				if ((data["password"]?.ToString() ?? "") != (data["confirmation_password"]?.ToString() ?? "")) {
					Utils.viewAlert((ContentPage)_delegate, LangApp.l("Attenzione"), LangApp.l("La conferma password non coincide", null));
					return false;
				}
				// A consent counts only when getInt turns its value into exactly 1; any other
				// number stops the step.
				if (Utils.getInt(data["privacy"]?.ToString() ?? "") != 1) {
					Utils.viewAlert((ContentPage)_delegate, LangApp.l("Attenzione"), LangApp.l("Non hai accettato i termini della privacy", null));
					return false;
				}
				if (Utils.getInt(data["eula"]?.ToString() ?? "") != 1) {
					Utils.viewAlert((ContentPage)_delegate, LangApp.l("Attenzione"), LangApp.l("Non hai accettato i termini EULA", null));
					return false;
				}
			}
			else if (step == 2) {
				// Step 2 looks only at validation errors for its four fields; gender is marked
				// IsValidable = false in the form list.
				if (errors.ContainsKey("birthday") ||
				errors.ContainsKey("height") ||
				errors.ContainsKey("weight") ||
				errors.ContainsKey("gender")
				) {
					Utils.viewAlert((ContentPage)_delegate, LangApp.l("Attenzione"), LangApp.l("Completa i campi correttamente prima di proseguire", null));
					return false;
				}
			}
			else if (step == 3) {
				// Step 3 relies on the form's own validation of sms_code, which is marked
				// IsRequired in the list.
				if (errors.ContainsKey("sms_code")) {
					Utils.viewAlert((ContentPage)_delegate, LangApp.l("Attenzione"), LangApp.l("Non hai insertito correttamente il codice di verifica"));
					return false;
				}
			}
			// Reached when no check failed, or when step is outside 1 to 3.
			return true;
		}
	}
}
