/*
 * Describes a diagnosis form and the answers to it. Groups hold ordered fields, a field has a
 * display type and dropdown options, and a DiagnosisResult holds one customer's answer for one
 * field. The back links from option to field and from field to group are left out of JSON, so
 * serializing a group moves down to its children and never back up. The helper methods on
 * DiagnosisResult compare, test and copy only the answer values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts
{
  public enum DiagnosisFieldType
  {
    /// <summary>
    /// Numbering starts at 1, so a field whose FieldType was never set holds 0, which is not one of
    /// the named types.
    /// </summary>
    Subtitle = 1,
    Text,
    Checkbox,
    Dropdown,
    Toes,
    ToeGaps
  }

  public class DiagnosisField : BaseItem
  {
    public string DisplayName { get; set; }

    [JsonIgnore]
    public DiagnosisGroup DiagnosisGroup { get; set; }
    public DiagnosisFieldType FieldType { get; set; }
    public IList<DiagnosisFieldOption> Options { get; set; }
    public int TextRows { get; set; }

    public int OrdinalNumber { get; set; }
  }

  public class DiagnosisFieldOption : BaseItem
  {
    [JsonIgnore]
    public DiagnosisField DiagnosisField { get; set; }

    public int Value { get; set; }
  }

  public class DiagnosisGroup : BaseItem
  {
    public string DisplayName { get; set; }
    public IList<DiagnosisField> Fields { get; set; }

    public int OrdinalNumber { get; set; }
  }

  public class DiagnosisResult : BaseItem
  {
    public Customer Customer { get; set; }

    public DiagnosisField DiagnosisField { get; set; }

    public bool IsChecked { get; set; }
    public int OptionValue { get; set; }
    public string Description { get; set; }

    public bool L1Checked { get; set; }
    public bool L2Checked { get; set; }
    public bool L3Checked { get; set; }
    public bool L4Checked { get; set; }
    public bool L5Checked { get; set; }
    public bool R1Checked { get; set; }
    public bool R2Checked { get; set; }
    public bool R3Checked { get; set; }
    public bool R4Checked { get; set; }
    public bool R5Checked { get; set; }

    #region Utility methods

    /// <summary>
    /// Compares only the answer values and ignores Id, Customer and DiagnosisField, unlike Equals,
    /// which compares type and Id; passing null throws.
    /// </summary>
    public bool IsSameAs(DiagnosisResult other)
    {
      return
        other.IsChecked == IsChecked &&
          other.OptionValue == OptionValue &&
          other.Description == Description &&
          other.L1Checked == L1Checked &&
          other.L2Checked == L2Checked &&
          other.L3Checked == L3Checked &&
          other.L4Checked == L4Checked &&
          other.L5Checked == L5Checked &&
          other.R1Checked == R1Checked &&
          other.R2Checked == R2Checked &&
          other.R3Checked == R3Checked &&
          other.R4Checked == R4Checked &&
          other.R5Checked == R5Checked;
      }

    /// <summary>
    /// True when every answer is at its default; an empty Description string counts as empty, just
    /// as null does.
    /// </summary>
    public bool IsEmpty()
    {
      return
        (
        !IsChecked &&
        OptionValue == 0 &&
        string.IsNullOrEmpty(Description) &&
        L1Checked == false &&
        L2Checked == false &&
        L3Checked == false &&
        L4Checked == false &&
        L5Checked == false &&
        R1Checked == false &&
        R2Checked == false &&
        R3Checked == false &&
        R4Checked == false &&
        R5Checked == false);

    }

    /// <summary>
    /// Copies only the answer values, so the clone has Id 0, no Customer and no DiagnosisField, and
    /// Equals never treats it as equal to the source.
    /// </summary>
    public DiagnosisResult Clone()
    {
      return new DiagnosisResult
      {
        IsChecked = IsChecked,
        Description = Description,
        OptionValue = OptionValue,
        L1Checked = L1Checked,
        L2Checked = L2Checked,
        L3Checked = L3Checked,
        L4Checked = L4Checked,
        L5Checked = L5Checked,
        R1Checked = R1Checked,
        R2Checked = R2Checked,
        R3Checked = R3Checked,
        R4Checked = R4Checked,
        R5Checked = R5Checked
      };
    }

    #endregion
  }

  public class ImageInfo : BaseItem
  {
    public string Description { get; set; }

    public int Rotation { get; set; }
  }
}
