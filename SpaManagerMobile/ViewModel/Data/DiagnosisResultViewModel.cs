/*
 * Wraps one diagnosis result, labelled by its diagnosis field, whose text description also drives
 * the checked state of checkbox fields.
 */
using System;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data
{
    public sealed class DiagnosisResultViewModel : BaseItemViewModel<DiagnosisResult>
    {
        public DiagnosisResultViewModel(DiagnosisResult item) : base(item)
        {
            InvokePropertyChanged(nameof(IsSet));
        }

        /// <summary>
        /// Null when the result has no diagnosis field.
        /// </summary>
        public string Label => DataItem.DiagnosisField?.DisplayName;

        public string Description
        {
            get => DataItem.Description;
            set
            {
                DataItem.Description = value;
                InvokePropertyChanged(nameof(Description));
                InvokePropertyChanged(nameof(IsSet));

                // DiagnosisField must be set here. For checkbox fields, any non-empty description
                // counts as checked and an empty or null one as unchecked.
                if(DataItem.DiagnosisField.FieldType == DiagnosisFieldType.Checkbox)
                {
                    DataItem.IsChecked = !String.IsNullOrEmpty(Description);
                }
            }
        }

        public bool IsSet => !string.IsNullOrEmpty(Description);
    }
}
