/*
 * Attaches, clears and runs validation rules on the appointment form's view-model fields, grouped
 * by step 1 (business unit, category, service), step 2 (date and time), and by person or company
 * requester details. The Add methods push rule objects into each field's Validations list, and the
 * Remove methods empty those lists. The Validate methods cast the page's BindingContext to
 * NewAppointmentViewModel and call each field's Validate(). ID-number rules are not set up with
 * the other person fields: they are rebuilt from the chosen ID type each time the ID-type picker
 * changes.
 */
using QuavoDor.Resx;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoDor
{
    public partial class NewAppointmentPage : ContentPage
    {      
        /// <summary>
        /// Step 2 has a single required field, the appointment date and time.
        /// </summary>
        private void AddStep2Validations(NewAppointmentViewModel viewModel)
        {
            viewModel.AppointmentDateTime.Validations.Add(new IsNotNullRule<DateTime> { ValidationMessage = AppResources.StringRequiredField });
        }
        /// <summary>
        /// IDNumber gets no rules here because they depend on the ID type chosen later. The picker
        /// handler below builds them, so until a type is picked IDNumber keeps whatever rules it
        /// already had. Each call to this method attaches one more handler to the picker.
        /// </summary>
        private void AddPersonValidations(NewAppointmentViewModel viewModel)
        {
            viewModel.SelectedIDNumberType.Validations.Add(new IsNotNullRule<LookupResponse> { ValidationMessage = AppResources.StringRequiredField });
            viewModel.FirstName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
            viewModel.FourthName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
            viewModel.MobileNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
            viewModel.MobileNumber.Validations.Add(new MobileNumberRule<string> { ValidationMessage = AppResources.StringInputValueIncorrectFormat });

            // On every picker change the ID-number rules are rebuilt for the new type, and then
            // the type itself is validated, so the picker's own result reflects the fresh
            // selection.
            PickerIDType.SelectedIndexChanged += (sender, args) =>
            {
                AddIDNumberValidations();
                ValidateIDType();
            };
        }

        /// <summary>
        /// Reads the selected ID type's ID and installs the matching IDNumber rules. It also
        /// installs matching behaviors on the EntryIDNumber entry.
        /// </summary>
        private void AddIDNumberValidations()
        {
            var viewModel = (NewAppointmentViewModel)BindingContext;

            // Every case first clears both the rule list and the entry behaviors, so rules from an
            // earlier type never pile up. For example, picking Iqama and then Passport first
            // leaves the required rule, the Iqama rule and a MaxLength 10 behavior. The Passport
            // pass then removes all three and adds only the required rule and the Passport rule.
            // An ID matching no case leaves the previous rules and behaviors in place.
            switch(viewModel.SelectedIDNumberType.Value.ID)
            {
                case (int)IDType.NationalID:
                    viewModel.IDNumber.Validations.Clear();
                    EntryIDNumber.Behaviors.Clear();
                    viewModel.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
                    viewModel.IDNumber.Validations.Add(new NationalIDRule<string> { ValidationMessage = AppResources.StringNationalIDFieldValidation });
                    // Only NationalID and Iqama get the MaxLength 10 behavior. GccId and Passport
                    // end with no behaviors, because theirs were cleared and none are added.
                    EntryIDNumber.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 10 });
                    break;
                case (int)IDType.Iqama:
                    viewModel.IDNumber.Validations.Clear();
                    EntryIDNumber.Behaviors.Clear();
                    viewModel.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
                    viewModel.IDNumber.Validations.Add(new IqamaRule<string> { ValidationMessage = AppResources.StringIqamaFieldValidation });
                    EntryIDNumber.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 10 });
                    break;
                case (int)IDType.GccId:
                    viewModel.IDNumber.Validations.Clear();
                    EntryIDNumber.Behaviors.Clear();
                    viewModel.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
                    viewModel.IDNumber.Validations.Add(new GCCCitizenIDRule<string> { ValidationMessage = AppResources.StringInputValueIncorrectFormat });
                    break;
                case (int)IDType.Passport:
                    viewModel.IDNumber.Validations.Clear();
                    EntryIDNumber.Behaviors.Clear();
                    viewModel.IDNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
                    viewModel.IDNumber.Validations.Add(new PassportRule<string> { ValidationMessage = AppResources.StringInputValueIncorrectFormat });
                    break;
            }
        }

        /// <summary>
        /// NumberOfTests gets no rule here, yet ValidateCompanyInformation still calls its
        /// Validate().
        /// </summary>
        private void AddCompanyValidations(NewAppointmentViewModel viewModel)
        {
            viewModel.SelectedRelatedToBusinessUnit.Validations.Add(new IsNotNullRule<LookupResponse> { ValidationMessage = AppResources.StringRequiredField });
            viewModel.RequesterName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
            viewModel.RequesterEmail.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
            viewModel.RequesterEmail.Validations.Add(new EmailRule<string> { ValidationMessage = AppResources.StringInputValueIncorrectFormat});
            viewModel.RequesterContactNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.StringRequiredField });
            viewModel.RequesterContactNumber.Validations.Add(new MobileNumberRule<string> { ValidationMessage = AppResources.StringInputValueIncorrectFormat });
        }

        /// <summary>
        /// Empties the three step-1 selection rule lists. Later Validate calls on them run with
        /// whatever rules are added afterwards.
        /// </summary>
        private void RemoveStep1Validations(NewAppointmentViewModel viewModel)
        {
            viewModel.SelectedBusinessUnit.Validations.Clear();
            viewModel.SelectedAppointmentCategory.Validations.Clear();
            viewModel.SelectedAppointmentService.Validations.Clear();
        }
        /// <summary>
        /// Also clears IDNumber, dropping the rules the picker handler installed. The behaviors on
        /// EntryIDNumber are left as they are.
        /// </summary>
        private void RemovePersonValidations(NewAppointmentViewModel viewModel)
        {
            viewModel.SelectedIDNumberType.Validations.Clear();
            viewModel.IDNumber.Validations.Clear();
            viewModel.FirstName.Validations.Clear();
            viewModel.FourthName.Validations.Clear();
            viewModel.MobileNumber.Validations.Clear();
        }
        private void RemoveCompanyValidations(NewAppointmentViewModel viewModel)
        {
            viewModel.SelectedRelatedToBusinessUnit.Validations.Clear();
            viewModel.NumberOfTests.Validations.Clear();
            viewModel.RequesterName.Validations.Clear();
            viewModel.RequesterEmail.Validations.Clear();
            viewModel.RequesterContactNumber.Validations.Clear();
        }

        /// <summary>
        /// Each check is stored in a local before the results are combined, so every field's
        /// Validate() runs even when an earlier one fails. Chaining the calls directly with
        /// &amp;&amp; would skip the fields after the first failure.
        /// </summary>
        private bool ValidatePersonInformation()
        {
            bool idTypeIdNumberValidator = ValidateIDTypeAndIDNumber();
            bool firstNameValidator = ValidateFirstName();
            bool fourthNameValidator = ValidateFourthName();
            bool mobileNumberValidator = ValidateMobileNumber();

            return
                idTypeIdNumberValidator
                && firstNameValidator
                && fourthNameValidator
                && mobileNumberValidator;
        }
        /// <summary>
        /// Used by the picker handler to check only the ID type, without touching the ID number.
        /// </summary>
        private bool ValidateIDType()
        {
            return ((NewAppointmentViewModel)BindingContext).SelectedIDNumberType.Validate();
        }
        /// <summary>
        /// IDNumber is validated only when the type passes, since its rules come from the type.
        /// With no valid type, this returns false and leaves IDNumber unvalidated.
        /// </summary>
        private bool ValidateIDTypeAndIDNumber()
        {
            bool idTypeValidator = ((NewAppointmentViewModel)BindingContext).SelectedIDNumberType.Validate();

            if (idTypeValidator)
                return ValidateIDNumber();

            return idTypeValidator;
        }
        private bool ValidateIDNumber()
        {
            return ((NewAppointmentViewModel)BindingContext).IDNumber.Validate();
        }
        private bool ValidateFirstName()
        {
            return ((NewAppointmentViewModel)BindingContext).FirstName.Validate();
        }
        private bool ValidateFourthName()
        {
            return ((NewAppointmentViewModel)BindingContext).FourthName.Validate();
        }
        private bool ValidateMobileNumber()
        {
            return ((NewAppointmentViewModel)BindingContext).MobileNumber.Validate();
        }

        /// <summary>
        /// Uses the same pattern as the person check: all five fields are validated first, then the
        /// results are combined.
        /// </summary>
        private bool ValidateCompanyInformation()
        {
            bool relatedToBusinessUnitValidator = ValidateRelatedToBusinessUnit();
            bool numberOfPersonsValidator = ValidateNoOfPersons();
            bool requesterNameValidator = ValidateRequesterName();
            bool requesterEmailValidator = ValidateRequesterEmail();
            bool requesterContactNumberValidator = ValidateRequesterContactNumber();

            return
                relatedToBusinessUnitValidator
                && numberOfPersonsValidator
                && requesterNameValidator
                && requesterEmailValidator
                && requesterContactNumberValidator;
        }
        private bool ValidateRelatedToBusinessUnit()
        {
            return ((NewAppointmentViewModel)BindingContext).SelectedRelatedToBusinessUnit.Validate();
        }
        private bool ValidateNoOfPersons()
        {
            return ((NewAppointmentViewModel)BindingContext).NumberOfTests.Validate();
        }
        private bool ValidateRequesterName()
        {
            return ((NewAppointmentViewModel)BindingContext).RequesterName.Validate();
        }
        private bool ValidateRequesterEmail()
        {
            return ((NewAppointmentViewModel)BindingContext).RequesterEmail.Validate();
        }
        private bool ValidateRequesterContactNumber()
        {
            return ((NewAppointmentViewModel)BindingContext).RequesterContactNumber.Validate();
        }

        /// <summary>
        /// All three step-1 selections are validated before their results are combined, so a
        /// failing business unit still lets the category and service be checked.
        /// </summary>
        private bool ValidateStep1()
        {
            bool businessUnitValidator = ValidateBusinessUnit();
            bool appointmentCategoryValidator = ValidateAppointmentCategory();
            bool appointmentServiceValidator = ValidateAppointmentService();
            
            return
                businessUnitValidator
                && appointmentCategoryValidator
                && appointmentServiceValidator;
        }
        private bool ValidateBusinessUnit()
        {
            return ((NewAppointmentViewModel)BindingContext).SelectedBusinessUnit.Validate();
        }
        private bool ValidateAppointmentCategory()
        {
            return ((NewAppointmentViewModel)BindingContext).SelectedAppointmentCategory.Validate();
        }
        private bool ValidateAppointmentService()
        {
            return ((NewAppointmentViewModel)BindingContext).SelectedAppointmentService.Validate();
        }

        /// <summary>
        /// Step 2 passes exactly when the appointment date and time passes its rules.
        /// </summary>
        private bool ValidateStep2()
        {           
            return ValidateAppointmentDateTime();
        }
        private bool ValidateAppointmentDateTime()
        {
            return ((NewAppointmentViewModel)BindingContext).AppointmentDateTime.Validate();
        }
    }
}
