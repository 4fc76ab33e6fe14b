/*
 * Holds a working copy of a data item and tracks edits to it by reflection. The constructor copies
 * every readable and writable property with a non-null value from the given item into a new
 * instance. PreserveState then snapshots those properties, and HasChanges compares the current
 * values with that snapshot. Subclasses expose DataItem through bindable properties and can
 * override PrepareReturn to write extra state back before ReturnDataItem hands the copy out.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Util;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data
{
    public class BaseDataViewModel<T> : BaseViewModel where T:new()
    {
        /// <summary>
        /// The Where filter is deferred, so it runs again each time this sequence is enumerated.
        /// </summary>
        private readonly IEnumerable<PropertyInfo> _props;

        private IDictionary<string, object> _initialValues;

        protected T DataItem;

        public BaseDataViewModel(T item)
        {
            // Get all settable properties of the item type.
            _props = typeof(T)
                .GetProperties()
                .Where(x => x.CanWrite && x.CanRead);

            // Copy over data from the provided item object.
            if( item != null )
            {
                DataItem = new T();
                foreach( var prop in _props )
                {
                    // Copy the property value, if present.
                    var value = prop.GetValue(item);
                    // Null values are skipped, so the new instance keeps its own default for those
                    // properties.
                    if(value == null)
                        continue;

                    prop.SetValue(DataItem, value);
                }
            }

            // Store all settable properties of the item instance,
            // so we can check for changes later on.
            PreserveState();
        }

        public void PreserveState()
        {
            // Calling this again makes the current values the new baseline for HasChanges.
            _initialValues = new Dictionary<string, object>();
            if( DataItem == null )
                return;
            foreach( var prop in _props )
            {
                var value = prop.GetValue(DataItem);
                _initialValues.Add(prop.Name, value);
            }
        }

        public virtual bool HasChanges
        {
            get
            {
                foreach( var prop in _props )
                {
                    var current = prop.GetValue(DataItem);
                    var initial = _initialValues[prop.Name];
                    // object.Equals is used, so values of types that do not override Equals match
                    // only when they are the same reference.
                    if( Equals(current, initial) )
                        continue;
                    return true;
                }

                return false;
            }
        }

        protected virtual void PrepareReturn()
        { }
        public T ReturnDataItem()
        {
            PrepareReturn();
            return DataItem;
        }

        public T GetDataItem()
        {
            return DataItem;
        }
    }
}
