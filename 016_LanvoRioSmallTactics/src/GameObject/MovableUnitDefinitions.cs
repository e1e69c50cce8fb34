using System;
using System.Xml.Serialization;

// 
// このソース コードは xsd によって自動的に生成されました、Version=2.0.50727.3038。
// 

namespace LanvoRio.SmallTactics.GameObject
{
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlRootAttribute("MovableUnitDefinitions", Namespace="", IsNullable=false)]
public class MovableUnitDefinitionsType {
    
    private MovableUnitDefinitionType[] movableUnitDefinitionField;
    
    private string dummyField;
    
    [System.Xml.Serialization.XmlElementAttribute("MovableUnitDefinition", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public MovableUnitDefinitionType[] MovableUnitDefinition {
        get {
            return this.movableUnitDefinitionField;
        }
        set {
            this.movableUnitDefinitionField = value;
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

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class MovableUnitDefinitionType {
    
    private string typeField;
    
    private float productionResourcesField;
    
    private bool productionResourcesFieldSpecified;
    
    private float hitPointField;
    
    private bool hitPointFieldSpecified;
    
    private float moveSpeedField;
    
    private bool moveSpeedFieldSpecified;
    
    private float fireIntervalField;
    
    private bool fireIntervalFieldSpecified;
    
    private float shootRangeField;
    
    private bool shootRangeFieldSpecified;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float productionResources {
        get {
            return this.productionResourcesField;
        }
        set {
            this.productionResourcesField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool productionResourcesSpecified {
        get {
            return this.productionResourcesFieldSpecified;
        }
        set {
            this.productionResourcesFieldSpecified = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float hitPoint {
        get {
            return this.hitPointField;
        }
        set {
            this.hitPointField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool hitPointSpecified {
        get {
            return this.hitPointFieldSpecified;
        }
        set {
            this.hitPointFieldSpecified = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float moveSpeed {
        get {
            return this.moveSpeedField;
        }
        set {
            this.moveSpeedField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool moveSpeedSpecified {
        get {
            return this.moveSpeedFieldSpecified;
        }
        set {
            this.moveSpeedFieldSpecified = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float fireInterval {
        get {
            return this.fireIntervalField;
        }
        set {
            this.fireIntervalField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool fireIntervalSpecified {
        get {
            return this.fireIntervalFieldSpecified;
        }
        set {
            this.fireIntervalFieldSpecified = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float shootRange {
        get {
            return this.shootRangeField;
        }
        set {
            this.shootRangeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool shootRangeSpecified {
        get {
            return this.shootRangeFieldSpecified;
        }
        set {
            this.shootRangeFieldSpecified = value;
        }
    }
}
}
