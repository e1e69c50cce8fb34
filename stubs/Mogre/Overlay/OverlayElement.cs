// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    public enum GuiMetricsMode { GMM_RELATIVE, GMM_PIXELS, GMM_RELATIVE_ASPECT_ADJUSTED }

    public enum GuiHorizontalAlignment { GHA_LEFT, GHA_CENTER, GHA_RIGHT }

    public enum GuiVerticalAlignment { GVA_TOP, GVA_CENTER, GVA_BOTTOM }

    /// <summary>
    /// A 2D element of an overlay, held as data: position and size (in the element's metrics mode,
    /// as set), alignment, caption, material, visibility, parent.
    /// </summary>
    public class OverlayElement : Implementation.Wrapper
    {
        private readonly string mName;
        private readonly string mTypeName;
        private string mMaterialName = "";
        private bool mVisible = true;

        internal OverlayElement(string typeName, string name)
        {
            mTypeName = typeName;
            mName = name;
            Caption = "";
        }

        internal string Name { get { return mName; } }
        internal string TypeName { get { return mTypeName; } }
        public OverlayContainer Parent { get; internal set; }

        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public GuiMetricsMode MetricsMode { get; set; }
        public GuiHorizontalAlignment HorizontalAlignment { get; set; }
        public GuiVerticalAlignment VerticalAlignment { get; set; }
        public virtual string Caption { get; set; }

        public void SetPosition(float left, float top) { Left = left; Top = top; }
        public void SetDimensions(float width, float height) { Width = width; Height = height; }

        public void Show() { mVisible = true; }
        public void Hide() { mVisible = false; }
        public bool IsVisible { get { return mVisible; } }

        /// <summary>The material name; setting a name no material has is an error, as in Ogre.</summary>
        public string MaterialName
        {
            get { return mMaterialName; }
            set { mMaterialName = string.IsNullOrEmpty(value) ? "" : MaterialManager.Singleton.RequireName(value, "OverlayElement::setMaterialName"); }
        }

        public MaterialPtr GetMaterial() { return MaterialManager.Singleton.GetByName(mMaterialName); }

        /// <summary>Sets a property by its script name (left, top, width, height, material, caption, ...).</summary>
        internal virtual bool SetParameter(string name, string value)
        {
            switch (name)
            {
                case "left": Left = ScriptNames.ParseFloat(value); return true;
                case "top": Top = ScriptNames.ParseFloat(value); return true;
                case "width": Width = ScriptNames.ParseFloat(value); return true;
                case "height": Height = ScriptNames.ParseFloat(value); return true;
                case "material": MaterialName = value; return true;
                case "caption": Caption = value; return true;
                case "metrics_mode":
                    MetricsMode = value == "pixels" ? GuiMetricsMode.GMM_PIXELS : (value == "relative_aspect_adjusted" ? GuiMetricsMode.GMM_RELATIVE_ASPECT_ADJUSTED : GuiMetricsMode.GMM_RELATIVE);
                    return true;
                case "horz_align":
                    HorizontalAlignment = value == "center" ? GuiHorizontalAlignment.GHA_CENTER : (value == "right" ? GuiHorizontalAlignment.GHA_RIGHT : GuiHorizontalAlignment.GHA_LEFT);
                    return true;
                case "vert_align":
                    VerticalAlignment = value == "center" ? GuiVerticalAlignment.GVA_CENTER : (value == "bottom" ? GuiVerticalAlignment.GVA_BOTTOM : GuiVerticalAlignment.GVA_TOP);
                    return true;
                case "visible":
                    mVisible = value == "true";
                    return true;
            }
            return false;
        }

        /// <summary>Copies the settings of a template element (children are copied by the container).</summary>
        internal virtual void CopyFromTemplate(OverlayElement template)
        {
            Left = template.Left; Top = template.Top; Width = template.Width; Height = template.Height;
            MetricsMode = template.MetricsMode;
            HorizontalAlignment = template.HorizontalAlignment;
            VerticalAlignment = template.VerticalAlignment;
            Caption = template.Caption;
            mMaterialName = template.mMaterialName;
            mVisible = template.mVisible;
        }
    }

    /// <summary>An element that holds child elements.</summary>
    public class OverlayContainer : OverlayElement
    {
        private readonly List<OverlayElement> mChildren = new List<OverlayElement>();

        internal OverlayContainer(string typeName, string name) : base(typeName, name) { }

        public void AddChild(OverlayElement elem)
        {
            if (mChildren.Exists(c => c.Name == elem.Name))
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_DUPLICATE_ITEM, "Child with name " + elem.Name + " already defined.", "OverlayContainer::addChild");
            if (elem.Parent != null) elem.Parent.mChildren.Remove(elem);
            mChildren.Add(elem);
            elem.Parent = this;
        }

        internal IList<OverlayElement> Children { get { return mChildren; } }
    }

    /// <summary>A plain rectangle with a material; keeps its UV coordinates.</summary>
    public class PanelOverlayElement : OverlayContainer
    {
        private float mU1, mV1, mU2 = 1f, mV2 = 1f;

        internal PanelOverlayElement(string name) : this("Panel", name) { }
        internal PanelOverlayElement(string typeName, string name) : base(typeName, name) { }

        public void SetUV(float u1, float v1, float u2, float v2) { mU1 = u1; mV1 = v1; mU2 = u2; mV2 = v2; }

        internal override bool SetParameter(string name, string value)
        {
            if (name == "uv_coords")
            {
                float[] f = ScriptNames.ParseFloats(value);
                if (f.Length == 4) SetUV(f[0], f[1], f[2], f[3]);
                return true;
            }
            return base.SetParameter(name, value);
        }

        internal override void CopyFromTemplate(OverlayElement template)
        {
            base.CopyFromTemplate(template);
            PanelOverlayElement p = template as PanelOverlayElement;
            if (p != null) SetUV(p.mU1, p.mV1, p.mU2, p.mV2);
        }
    }

    /// <summary>A panel with a border.</summary>
    internal class BorderPanelOverlayElement : PanelOverlayElement
    {
        /// <summary>
        /// BorderPanel keeps no border settings in this stub, so border_size, border_material and
        /// the other border parameters reach the panel's SetParameter and give false, unlike Ogre,
        /// whose border panel stores a border size and a border material.
        /// </summary>
        internal BorderPanelOverlayElement(string name) : base("BorderPanel", name) { }
    }
}
