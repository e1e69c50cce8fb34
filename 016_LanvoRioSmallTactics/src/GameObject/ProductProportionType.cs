namespace LanvoRio.SmallTactics.GameObject {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ProductProportionType {
        
        private float hpLeft_PercentField;
        
        private bool hpLeft_PercentFieldSpecified;
        
        private float meanProductionIntervalField;
        
        private bool meanProductionIntervalFieldSpecified;
        
        private float gunner_PercentField;
        
        private bool gunner_PercentFieldSpecified;
        
        private float missileLauncher_PercentField;
        
        private bool missileLauncher_PercentFieldSpecified;
        
        private float bomber_PercentField;
        
        private bool bomber_PercentFieldSpecified;
        
        private float laserGunner_PercentField;
        
        private bool laserGunner_PercentFieldSpecified;
        
        private float railGunner_PercentField;
        
        private bool railGunner_PercentFieldSpecified;
        
        private float durationField;
        
        private bool durationFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float hpLeft_Percent {
            get {
                return this.hpLeft_PercentField;
            }
            set {
                this.hpLeft_PercentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool hpLeft_PercentSpecified {
            get {
                return this.hpLeft_PercentFieldSpecified;
            }
            set {
                this.hpLeft_PercentFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float meanProductionInterval {
            get {
                return this.meanProductionIntervalField;
            }
            set {
                this.meanProductionIntervalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool meanProductionIntervalSpecified {
            get {
                return this.meanProductionIntervalFieldSpecified;
            }
            set {
                this.meanProductionIntervalFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float gunner_Percent {
            get {
                return this.gunner_PercentField;
            }
            set {
                this.gunner_PercentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool gunner_PercentSpecified {
            get {
                return this.gunner_PercentFieldSpecified;
            }
            set {
                this.gunner_PercentFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float missileLauncher_Percent {
            get {
                return this.missileLauncher_PercentField;
            }
            set {
                this.missileLauncher_PercentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool missileLauncher_PercentSpecified {
            get {
                return this.missileLauncher_PercentFieldSpecified;
            }
            set {
                this.missileLauncher_PercentFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float bomber_Percent {
            get {
                return this.bomber_PercentField;
            }
            set {
                this.bomber_PercentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool bomber_PercentSpecified {
            get {
                return this.bomber_PercentFieldSpecified;
            }
            set {
                this.bomber_PercentFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float laserGunner_Percent {
            get {
                return this.laserGunner_PercentField;
            }
            set {
                this.laserGunner_PercentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool laserGunner_PercentSpecified {
            get {
                return this.laserGunner_PercentFieldSpecified;
            }
            set {
                this.laserGunner_PercentFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float railGunner_Percent {
            get {
                return this.railGunner_PercentField;
            }
            set {
                this.railGunner_PercentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool railGunner_PercentSpecified {
            get {
                return this.railGunner_PercentFieldSpecified;
            }
            set {
                this.railGunner_PercentFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float duration {
            get {
                return this.durationField;
            }
            set {
                this.durationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool durationSpecified {
            get {
                return this.durationFieldSpecified;
            }
            set {
                this.durationFieldSpecified = value;
            }
        }
    }
}
