/*
 * Marker attribute with no data; a property may carry it several times.
 */
using System;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel.Util
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class SourcePropertyAttribute : Attribute
    {
        public SourcePropertyAttribute()
        {
        }
    }
}
