/*
 * Hosts a window from GDIMetaLib.dll inside a Windows Forms control and exchanges serialized
 * CDDObject data with it, and builds a property editor for .NET objects on top of that.
 * MetaControl creates its window with the library's class, then passes meta and data as byte
 * streams through P/Invoke calls keyed by the window handle. The window reports edits by sending a
 * message whose LParam holds the changed key. MetaPropertyControl turns each added property into a
 * meta entry through a converter chosen by type name, and sends the collected meta in Build. It
 * pushes current values with ReloadData and writes edits back to the source object when a change
 * message arrives.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;
using SyriTec;

namespace MetaControls
{
    /// <summary>
    /// The window handle goes to every native call as a 32-bit int; reading Handle creates the
    /// window if it does not exist yet.
    /// </summary>
    public class MetaControl : Control
    {
        const int WS_CHILD = 0x40000000;
        const int WS_VISIBLE = 0x10000000;
        const int WS_CLIPCHILDREN = 0x02000000;

        /// <summary>
        /// Backing delegate for OnDataChanged; WndProc invokes it with the key string of the
        /// changed value, and it stays null while nobody subscribes.
        /// </summary>
        DataChangeHandler DataChange;

        public event DataChangeHandler OnDataChanged
        {
            add
            {
                DataChange += value;
            }
            remove
            {
                DataChange -= value;
            }
        }

        /// <summary>
        /// Used only in CreateParams, to check that GDIMetaLib.dll can be loaded before the window
        /// asks for its class.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("GDIMetaLib.dll")]
        public static extern void CreateWin32Class(int iHandle);

        [DllImport("GDIMetaLib.dll")]
        extern static unsafe public void CreateFromMeta(int iHandle, void* pData, int iSize);

        [DllImport("GDIMetaLib.dll")]
        extern static unsafe public void CreateFromMetaData(int iHandle, void* pMeta, int iMetaSize, void* pData, int iDataSize);

        [DllImport("GDIMetaLib.dll")]
        extern static unsafe public void SetDataToControl(int iHandle, void* pData, int iSize);

        /// <summary>
        /// Returns a pointer to the serialized data and writes its byte count through the second
        /// argument; a null pointer means there is nothing to read.
        /// </summary>
        [DllImport("GDIMetaLib.dll")]
        extern static unsafe public void* GetDataFromControl(int iHandle, int* pData);

        /// <summary>
        /// Shared data object: SetData replaces it with the caller's instance, and GetData clears
        /// and refills that same instance, so the object handed to SetData is later overwritten by
        /// GetData.
        /// </summary>
        CDDObject m_Data = new CDDObject();

        public MetaControl()
            : base()
        {
        }

        /// <summary>
        /// Arrow keys count as input keys so WinForms delivers them to the native window instead of
        /// using them to move focus between controls.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    {
                        return true;
                    }
                default:
                    {
                        return base.IsInputKey(keyData);
                    }
            }
        }

        /// <summary>
        /// Serializes the meta into a fresh stream and forwards it; the stream's position after
        /// writing serves as the byte length.
        /// </summary>
        public void CreateFromMeta(CDDObject pMeta)
        {
            CDataStream ds = new CDataStream();

            pMeta.ToDataStream(ds);

            CreateFromMetaStream(ds);
        }

        public void CreateFromMeta(CDDObject pMeta, CDDObject pData)
        {
            CDataStream ds = new CDataStream();
            CDataStream ds2 = new CDataStream();

            pMeta.ToDataStream(ds);
            pData.ToDataStream(ds2);

            CreateFromMetaStream(ds, ds2);
        }

        unsafe public void CreateFromMetaStream(CDataStream pMeta)
        {
            // GetPosition is passed as the size, so the stream must not be rewound between
            // serialization and this call.
            CreateFromMeta(Handle.ToInt32(), pMeta.GetBaseData(), pMeta.GetPosition());
        }

        unsafe public void CreateFromMetaStream(CDataStream pMeta, CDataStream pData)
        {
            CreateFromMetaData(Handle.ToInt32(), pMeta.GetBaseData(), pMeta.GetPosition(), pData.GetBaseData(), pData.GetPosition());
        }

        /// <summary>
        /// If the native side returns no buffer, the previous m_Data comes back unchanged;
        /// otherwise the buffer is parsed into the cleared m_Data.
        /// </summary>
        unsafe public CDDObject GetData()
        {
            int iLength;

            void* pMem = GetDataFromControl(Handle.ToInt32(), &iLength);

            // Basically take pointer, create datastream and then turn it into a CDDObject
            if (pMem == null)
            {
                return m_Data;
            }

            CDataStream ds = new CDataStream(pMem, iLength);

            m_Data.Clear();

            m_Data.FromDataStream(ds);

            return m_Data;
        }

        unsafe public void SetData(CDDObject pData)
        {
            m_Data = pData;

            // Grab Data pointer from meta
            CDataStream ds = new CDataStream();
            m_Data.ToDataStream(ds);

            // The control receives serialized bytes, not the object, so later edits to pData reach
            // the control only through another SetData.
            SetDataToControl(Handle.ToInt32(), ds.GetBaseData(), ds.GetPosition());
        }

        protected override void CreateHandle()
        {
            base.CreateHandle();

            // Runs after base.CreateHandle so a valid handle exists; CreateParams has already been
            // read by then, so the window already has the MetaControl class if the library loaded.
            CreateWin32Class(Handle.ToInt32());
        }

        protected override void WndProc(ref Message m)
        {
            // Message 0x0400 from the native window carries the changed key as an ANSI string in
            // LParam; every message, this one included, still goes on to base.WndProc.
            if (m.Msg == 0x0400)
            {
                if (DataChange != null)
                {
                    DataChange(Marshal.PtrToStringAnsi(m.LParam));
                }
            }
            base.WndProc(ref m);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams param = base.CreateParams;

                // Only when the library loads are the class name and the child, clip-children and
                // visible styles set; otherwise the default Control parameters are returned
                // unchanged.
                if (LoadLibrary("GDIMetaLib.dll") != IntPtr.Zero)
                {
                    param.ClassName = "MetaControl";
                    param.Style = WS_CHILD | WS_CLIPCHILDREN | WS_VISIBLE;
                }
                return param;
            }
        }
    }

    /// <summary>
    /// m_Meta collects one entry per added property, and m_PropertyDict maps each entry's ID to the
    /// object and converter behind it; that same ID is the key of the value in the data object.
    /// </summary>
    public class MetaPropertyControl : MetaControl
    {
        public MetaPropertyControl()
            : base()
        {
            // Every native change message is routed to InternalDataChange, which ignores keys that
            // were never added.
            OnDataChanged += new DataChangeHandler(InternalDataChange);

            // Converters are looked up by Type.Name, so keys must match the short CLR type name;
            // the Enum entry catches enum types through their base type in InternalAdd.
            RegisterTypeConverter("Int32", new IntPropertyConverter());
            RegisterTypeConverter("Single", new FloatPropertyConverter());
            RegisterTypeConverter("String", new StringPropertyConverter());
            RegisterTypeConverter("Color", new ColorPropertyConverter());
            BoolPropertyConverter boolprop = new BoolPropertyConverter();
            RegisterTypeConverter("bool", boolprop);
            RegisterTypeConverter("Boolean", boolprop);
            RegisterTypeConverter("Enum", new EnumPropertyConverter());
        }

        public void RegisterTypeConverter(string sTypeName, PropertyConverter propconv)
        {
            // The first registration for a name wins and later ones are ignored, so callers cannot
            // replace the converters registered in the constructor.
            if (m_ConverterDict.ContainsKey(sTypeName))
            {
                return;
            }

            m_ConverterDict[sTypeName] = propconv;
        }

        // Clears the control and destroys data
        public void Clear()
        {
            // Converters stay registered; only the meta and the property map are emptied before
            // the native control is rebuilt with empty meta and empty data.
            m_Meta.Clear();
            m_PropertyDict.Clear();

            CreateFromMeta(m_Meta);
            SetData(new CDDObject());
        }

        /// <summary>
        /// Fetches the control's current data, overwrites each added property's key with the
        /// object's current value, and sends the whole set back, so keys tied to no property keep
        /// their control values.
        /// </summary>
        public void ReloadData()
        {
            CDDObject DataObj = GetData();

            Dictionary<string, PropInfo>.ValueCollection values = m_PropertyDict.Values;

            foreach (PropInfo prop in values)
            {
                prop.propconv.SetDDFromObject(prop.desc, prop.obj, DataObj, prop.KeyID);
            }

            SetData(DataObj);
        }

        // Adds all Properties of the object that are valid
        public void Add(Object obj)
        {
            // Hidden and read-only properties are skipped; for the rest the descriptor's
            // Description becomes the caption and help stays empty, and InternalAdd silently drops
            // unsupported types.
            PropertyDescriptorCollection PropDescCol = TypeDescriptor.GetProperties(obj);

            for (int i = 0; i < PropDescCol.Count; i++)
            {
                PropertyDescriptor PropDesc = PropDescCol[i];

                if (PropDesc.IsBrowsable == false || PropDesc.IsReadOnly == true)
                {
                    continue;
                }

                InternalAdd(PropDesc, obj, PropDesc.Name, PropDesc.Category, PropDesc.Description, "");
            }
        }
        // Adds single property
        public CDDObject Add(Object obj, string sValue)
        {
            PropertyDescriptorCollection PropDescCol = TypeDescriptor.GetProperties(obj);

            // Find is case-sensitive, and sValue becomes both the meta ID and the data key.
            PropertyDescriptor PropDesc = PropDescCol.Find(sValue, false);

            return InternalAdd(PropDesc, obj, sValue, PropDesc.Category, PropDesc.Description, "");
        }
        // Adds single property and sets category
        public CDDObject Add(Object obj, string sValue, string sCategory)
        {
            PropertyDescriptorCollection PropDescCol = TypeDescriptor.GetProperties(obj);

            PropertyDescriptor PropDesc = PropDescCol.Find(sValue, false);

            return InternalAdd(PropDesc, obj, sValue, sCategory, PropDesc.Description, "");
        }

        public CDDObject Add(Object obj, string sValue, string sCategory, string sCaption)
        {
            PropertyDescriptorCollection PropDescCol = TypeDescriptor.GetProperties(obj);

            PropertyDescriptor PropDesc = PropDescCol.Find(sValue, false);

            return InternalAdd(PropDesc, obj, sValue, sCategory, sCaption, "");
        }

        public CDDObject Add(Object obj, string sValue, string sCategory, string sCaption, string sHelp)
        {
            PropertyDescriptorCollection PropDescCol = TypeDescriptor.GetProperties(obj);

            PropertyDescriptor PropDesc = PropDescCol.Find(sValue, false);

            return InternalAdd(PropDesc, obj, sValue, sCategory, sCaption, sHelp);
        }

        /// <summary>
        /// Sends the collected meta to the native control; properties added afterwards appear only
        /// after Build is called again.
        /// </summary>
        public void Build()
        {
            CreateFromMeta(m_Meta);
        }

        /// <summary>
        /// Reads the control's full data, writes the value under sKey back into the owning object
        /// through its converter, then raises OnPropertyChange.
        /// </summary>
        void InternalDataChange(string sKey)
        {
            if (m_PropertyDict.ContainsKey(sKey) == false)
            {
                return;
            }

            PropInfo prop = m_PropertyDict[sKey];

            // Gets the Control Data and sets the object
            CDDObject DataObj = GetData();

            prop.propconv.SetObjectFromDD(prop.desc, prop.obj, DataObj, sKey);

            if (PropChange != null)
            {
                PropChange(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns null when the ID is already present, when no converter matches the type or its
        /// base type, or when the converter refuses the current value; otherwise appends the entry
        /// to MetaList and records a PropInfo.
        /// </summary>
        CDDObject InternalAdd(PropertyDescriptor propdesc, Object obj, string sValueID, string sCategory, string sCaption, string sHelp)
        {
            if (m_PropertyDict.ContainsKey(sValueID) == true)
            {
                return null;
            }

            CDDObject PropMeta = new CDDObject();

            Type type = propdesc.PropertyType;

            // First process the meta and see if its valid
            // also note that it writes out the meta key

            string sTypeName = type.Name;

            PropertyConverter pConv;

            // if this type is not registered, then check to see if it is an enum
            if (m_ConverterDict.ContainsKey(sTypeName) == false)
            {
                // possibly enum is the base type

                if (type.BaseType == null)
                {
                    return null;
                }

                // Example: a ContentAlignment property has no converter under its own name, its
                // BaseType is System.Enum, so the name becomes Enum and EnumPropertyConverter is
                // picked; a class deriving directly from Object falls back to Object and is
                // rejected.
                sTypeName = type.BaseType.Name;

                if (m_ConverterDict.ContainsKey(sTypeName) == false)
                {
                    return null;
                }

                pConv = m_ConverterDict[sTypeName];
            }
            else
            {
                pConv = m_ConverterDict[sTypeName];
            }

            // SetMetaFromObject writes the Type tag and may refuse the property; SetDDFromObject
            // then stores the current value under the Default key of the same meta entry.
            if (pConv.SetMetaFromObject(propdesc, obj, PropMeta) == false)
            {
                return null;
            }

            pConv.SetDDFromObject(propdesc, obj, PropMeta, "Default");

            PropMeta.SetString("Group", sCategory);
            PropMeta.SetString("Caption", sCaption);
            PropMeta.SetString("ID", sValueID);
            PropMeta.SetString("Help", sHelp);

            // Now Add in meta, and construct new meta

            List<CDDObject> MetaList = m_Meta.GetDDList("MetaList");

            // MetaList is read, extended and written back, and created empty on the first add.
            if (MetaList == null)
            {
                MetaList = new List<CDDObject>();
            }

            MetaList.Add(PropMeta);

            m_Meta.SetDDList("MetaList", MetaList);

            PropInfo Info = new PropInfo();

            Info.propconv = pConv;
            Info.desc = propdesc;
            Info.obj = obj;
            Info.KeyID = sValueID;

            m_PropertyDict.Add(sValueID, Info);

            return PropMeta;
        }

        /// <summary>
        /// Links one meta ID to the descriptor, target object and converter that move its value in
        /// both directions.
        /// </summary>
        private class PropInfo
        {
            public PropertyDescriptor desc;
            public Object obj;
            public PropertyConverter propconv;
            public string KeyID;
        }

        private CDDObject m_Meta = new CDDObject();
        private Dictionary<string, PropInfo> m_PropertyDict = new Dictionary<string, PropInfo>();

        private Dictionary<string, PropertyConverter> m_ConverterDict = new Dictionary<string, PropertyConverter>();

        EventHandler PropChange;

        public event EventHandler OnPropertyChange
        {
            add
            {
                PropChange += value;
            }
            remove
            {
                PropChange -= value;
            }
        }
    }

    public delegate void DataChangeHandler(string sKey);
}
