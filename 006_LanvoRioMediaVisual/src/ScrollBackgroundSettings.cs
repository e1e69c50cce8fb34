namespace LanvoRio.Media.Visual
{
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("ScrollBackgroundSettings", Namespace="", IsNullable=false)]
    public partial class ScrollBackgroundSettingsType {
        
        private MapChipListType mapChipListField;
        
        private MapChipTableType mapChipTableField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MapChipListType MapChipList {
            get {
                return this.mapChipListField;
            }
            set {
                this.mapChipListField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MapChipTableType MapChipTable {
            get {
                return this.mapChipTableField;
            }
            set {
                this.mapChipTableField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class MapChipListType {
        
        private MapChipType[] mapChipField;
        
        private int chipWidthField;
        
        private bool chipWidthFieldSpecified;
        
        private int chipHeightField;
        
        private bool chipHeightFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute("MapChip", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MapChipType[] MapChip {
            get {
                return this.mapChipField;
            }
            set {
                this.mapChipField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int chipWidth {
            get {
                return this.chipWidthField;
            }
            set {
                this.chipWidthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool chipWidthSpecified {
            get {
                return this.chipWidthFieldSpecified;
            }
            set {
                this.chipWidthFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int chipHeight {
            get {
                return this.chipHeightField;
            }
            set {
                this.chipHeightField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool chipHeightSpecified {
            get {
                return this.chipHeightFieldSpecified;
            }
            set {
                this.chipHeightFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class MapChipType {
        
        private string idField;
        
        private string materialNameField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string materialName {
            get {
                return this.materialNameField;
            }
            set {
                this.materialNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class MapChipTableType {
        
        private MapChipRowType[] mapChipRowField;
        
        private float originOffsetXField;
        
        private bool originOffsetXFieldSpecified;
        
        private float originOffsetYField;
        
        private bool originOffsetYFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute("MapChipRow", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MapChipRowType[] MapChipRow {
            get {
                return this.mapChipRowField;
            }
            set {
                this.mapChipRowField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float originOffsetX {
            get {
                return this.originOffsetXField;
            }
            set {
                this.originOffsetXField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool originOffsetXSpecified {
            get {
                return this.originOffsetXFieldSpecified;
            }
            set {
                this.originOffsetXFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float originOffsetY {
            get {
                return this.originOffsetYField;
            }
            set {
                this.originOffsetYField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool originOffsetYSpecified {
            get {
                return this.originOffsetYFieldSpecified;
            }
            set {
                this.originOffsetYFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class MapChipRowType {
        
        private int repeatCountField;
        
        private bool repeatCountFieldSpecified;
        
        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int repeatCount {
            get {
                return this.repeatCountField;
            }
            set {
                this.repeatCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool repeatCountSpecified {
            get {
                return this.repeatCountFieldSpecified;
            }
            set {
                this.repeatCountFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
