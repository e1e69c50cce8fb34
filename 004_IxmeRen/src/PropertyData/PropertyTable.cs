#region Using Directives

using System.Collections.Generic;
using System.Drawing.Design;
using System.Collections;

#endregion

namespace IxmeRen.PropertyData
{
    /// <summary>
    /// A basic dynamic collection of properties.
    /// </summary>
    /// <remarks>
    ///		List of properties used in object inspector.
    /// </remarks>
    public class PropertyTable : PropertyBag
    {
        #region Member variables

        /// <summary>
        /// Values are keyed by property name. A name that was never set reads back as null, because
        /// the Hashtable indexer returns null for a missing key.
        /// </summary>
        private Hashtable propValues;

        #endregion

        #region Overridden Methods

        public PropertyTable()
        {
            propValues = new Hashtable();
        }

        /// <summary>
        ///	Indexer to add dynamic objects as if this were a dictionary.
        /// </summary>
        public object this[string key]
        {
            get { return propValues[key]; }
            set { propValues[key] = value; }
        }

        protected override void OnGetValue(PropertySpecEventArgs e)
        {
            // The property grid and the string indexer share one entry per name. A spec with no
            // stored value hands null to the base handler.
            e.Value = propValues[e.Property.Name];
            base.OnGetValue(e);
        }

        protected override void OnSetValue(PropertySpecEventArgs e)
        {
            // Stored before the base handler runs, so the new value is already readable through
            // the indexer at that point.
            propValues[e.Property.Name] = e.Value;
            base.OnSetValue(e);
        }
        #endregion
    }
}
