/*
 * Holds four strings describing one property of a named scene node: the node name, property name,
 * value and type name, all set by the constructor.
 */
namespace IxmeRen.Scenes
{
    class NodeProperty
    {
        public string nodeName;
        public string propertyNm;
        public string valueName;
        public string typeName;

        public NodeProperty(string node, string propertyName, string value, string type)
        {
            nodeName = node;
            propertyNm = propertyName;
            valueName = value;
            typeName = type;
        }
    }
}
