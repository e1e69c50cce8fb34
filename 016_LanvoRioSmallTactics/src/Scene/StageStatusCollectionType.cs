namespace LanvoRio.SmallTactics.Scene {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("StageStatusCollection", Namespace="", IsNullable=false)]
    public partial class StageStatusCollectionType {
        
        private StageStatusType[] stageStatusField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("StageStatus", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public StageStatusType[] StageStatus {
            get {
                return this.stageStatusField;
            }
            set {
                this.stageStatusField = value;
            }
        }
    }
}
