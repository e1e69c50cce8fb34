namespace LanvoRio.SmallTactics.GameObject
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("BulletDefinitions", Namespace="", IsNullable=false)]
    public partial class BulletDefinitionsType {
        
        private BulletDefinitionType[] bulletDefinitionField;
        
        private string dummyField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BulletDefinition", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public BulletDefinitionType[] BulletDefinition {
            get {
                return this.bulletDefinitionField;
            }
            set {
                this.bulletDefinitionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string dummy {
            get {
                return this.dummyField;
            }
            set {
                this.dummyField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class BulletDefinitionType {
        
        private string typeField;
        
        private float powerField;
        
        private bool powerFieldSpecified;
        
        private float speedField;
        
        private bool speedFieldSpecified;
        
        private float travelRangeField;
        
        private bool travelRangeFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float power {
            get {
                return this.powerField;
            }
            set {
                this.powerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool powerSpecified {
            get {
                return this.powerFieldSpecified;
            }
            set {
                this.powerFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float speed {
            get {
                return this.speedField;
            }
            set {
                this.speedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool speedSpecified {
            get {
                return this.speedFieldSpecified;
            }
            set {
                this.speedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float travelRange {
            get {
                return this.travelRangeField;
            }
            set {
                this.travelRangeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool travelRangeSpecified {
            get {
                return this.travelRangeFieldSpecified;
            }
            set {
                this.travelRangeFieldSpecified = value;
            }
        }
    }
}
