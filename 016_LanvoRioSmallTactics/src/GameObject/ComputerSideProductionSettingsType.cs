namespace LanvoRio.SmallTactics.GameObject {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("ComputerSideProductionSettings", Namespace="", IsNullable=false)]
    public partial class ComputerSideProductionSettingsType {
        
        private ProductProportionType[] productProportionField;
        
        private string dummyField;
        
        [System.Xml.Serialization.XmlElementAttribute("ProductProportion", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ProductProportionType[] ProductProportion {
            get {
                return this.productProportionField;
            }
            set {
                this.productProportionField = value;
            }
        }
        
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
}
