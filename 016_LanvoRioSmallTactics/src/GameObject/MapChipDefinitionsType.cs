/*
 * Describes the XML layout of a list of map chip definitions so that XmlSerializer can read or
 * write it. The root element MapChipDefinitions holds any number of MapChipDefinition child
 * elements, each carrying three string attributes: symbol, type and materialName. The root also
 * carries a string attribute named dummy. The properties are plain get/set wrappers around private
 * fields with no checks, so values arrive exactly as the XML gives them.
 */
using System;

namespace LanvoRio.SmallTactics.GameObject
{
    // ------------------------------------------------------------------------
    // MapChipDefinitionsType
    // <remarks/>
    [  System.Xml.Serialization.XmlRootAttribute("MapChipDefinitions", Namespace="", IsNullable=false)]
    [  System.ComponentModel.DesignerCategoryAttribute("code")]
    [  System.Diagnostics.DebuggerStepThroughAttribute()]
    [  System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [  System.SerializableAttribute()]
    public class MapChipDefinitionsType {
        
        /// <summary>
        /// Backs the repeated MapChipDefinition elements, one array entry per child element in
        /// document order; it is null on an instance built with new.
        /// </summary>
        private MapChipDefinitionType[] mapChipDefinitionField;
        
        /// <summary>
        /// Holds the root's dummy attribute, which stays null when the attribute is absent.
        /// </summary>
        private string dummyField;
        
        /// <remarks/>
        [  System.Xml.Serialization.XmlElementAttribute("MapChipDefinition", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MapChipDefinitionType[] MapChipDefinition {
            get {
                return this.mapChipDefinitionField;
            }
            set {
                this.mapChipDefinitionField = value;
            }
        }
        
        /// <remarks/>
        [  System.Xml.Serialization.XmlAttributeAttribute()]
        public string dummy {
            get {
                return this.dummyField;
            }
            set {
                this.dummyField = value;
            }
        }
    }
    
    // ------------------------------------------------------------------------
    // MapChipDefinitionType
    // <remarks/>
    [  System.ComponentModel.DesignerCategoryAttribute("code")]
    [  System.Diagnostics.DebuggerStepThroughAttribute()]
    [  System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [  System.SerializableAttribute()]
    public class MapChipDefinitionType {
        
        /// <summary>
        /// Holds the symbol attribute of one definition; like type and materialName it is a plain
        /// string, not parsed or validated here.
        /// </summary>
        private string symbolField;
        
        private string typeField;
        
        private string materialNameField;
        
        /// <remarks/>
        [  System.Xml.Serialization.XmlAttributeAttribute()]
        public string symbol {
            get {
                return this.symbolField;
            }
            set {
                this.symbolField = value;
            }
        }
        
        /// <remarks/>
        [  System.Xml.Serialization.XmlAttributeAttribute()]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        [  System.Xml.Serialization.XmlAttributeAttribute()]
        public string materialName {
            get {
                return this.materialNameField;
            }
            set {
                this.materialNameField = value;
            }
        }
    }

}
