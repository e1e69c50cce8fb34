namespace LanvoRio.SmallTactics.Scene {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("EndRollSettings", Namespace="", IsNullable=false)]
    public partial class EndRollSettingsType {
        
        private EndRollObjectListType endRollDefaultsField;
        
        private EndRollObjectListType endRollObjectListField;
        
        private string captionFontField;
        
        private float captionHeightField;
        
        private bool captionHeightFieldSpecified;
        
        private string textFontField;
        
        private float textHeightField;
        
        private bool textHeightFieldSpecified;
        
        private float lineSpacingField;
        
        private bool lineSpacingFieldSpecified;
        
        private float imageSpacingField;
        
        private bool imageSpacingFieldSpecified;
        
        private float textSpacingField;
        
        private bool textSpacingFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EndRollObjectListType EndRollDefaults {
            get {
                return this.endRollDefaultsField;
            }
            set {
                this.endRollDefaultsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EndRollObjectListType EndRollObjectList {
            get {
                return this.endRollObjectListField;
            }
            set {
                this.endRollObjectListField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string captionFont {
            get {
                return this.captionFontField;
            }
            set {
                this.captionFontField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float captionHeight {
            get {
                return this.captionHeightField;
            }
            set {
                this.captionHeightField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool captionHeightSpecified {
            get {
                return this.captionHeightFieldSpecified;
            }
            set {
                this.captionHeightFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string textFont {
            get {
                return this.textFontField;
            }
            set {
                this.textFontField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float textHeight {
            get {
                return this.textHeightField;
            }
            set {
                this.textHeightField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool textHeightSpecified {
            get {
                return this.textHeightFieldSpecified;
            }
            set {
                this.textHeightFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float lineSpacing {
            get {
                return this.lineSpacingField;
            }
            set {
                this.lineSpacingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool lineSpacingSpecified {
            get {
                return this.lineSpacingFieldSpecified;
            }
            set {
                this.lineSpacingFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float imageSpacing {
            get {
                return this.imageSpacingField;
            }
            set {
                this.imageSpacingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool imageSpacingSpecified {
            get {
                return this.imageSpacingFieldSpecified;
            }
            set {
                this.imageSpacingFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float textSpacing {
            get {
                return this.textSpacingField;
            }
            set {
                this.textSpacingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool textSpacingSpecified {
            get {
                return this.textSpacingFieldSpecified;
            }
            set {
                this.textSpacingFieldSpecified = value;
            }
        }
    }
}
