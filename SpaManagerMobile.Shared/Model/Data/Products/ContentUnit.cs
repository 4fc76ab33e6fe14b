/*
 * Content unit that carries only the Id and Name it inherits from BaseItem.
 */
namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products
{
  public class ContentUnit : BaseItem
  {
  }
}
