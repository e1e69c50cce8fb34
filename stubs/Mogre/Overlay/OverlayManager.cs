// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>
    /// Overlays and overlay elements (and element templates) by name, from .overlay scripts or
    /// code; duplicates and missing names fail as in Ogre (a missing overlay gives null).
    /// </summary>
    public class OverlayManager
    {
        private static OverlayManager sSingleton;
        private readonly NameMap<Overlay> mOverlays = new NameMap<Overlay>();
        private readonly NameMap<OverlayElement> mInstances = new NameMap<OverlayElement>();
        private readonly NameMap<OverlayElement> mTemplates = new NameMap<OverlayElement>();

        internal OverlayManager() { sSingleton = this; }

        /// <summary>
        /// When no manager exists yet, this getter makes one, so it never gives null in this stub;
        /// in Ogre the overlay manager exists only once it has been created at start-up.
        /// </summary>
        public static OverlayManager Singleton { get { return sSingleton ?? new OverlayManager(); } }

        // ---- overlays ----

        public Overlay Create(string name)
        {
            return mOverlays.Add(name, new Overlay(name), "Overlay with name '" + name + "' already exists!", "OverlayManager::create");
        }

        public Overlay GetByName(string name) { return mOverlays.Find(name); }

        public void Destroy(Overlay overlay)
        {
            mOverlays.Remove(mOverlays.Get(overlay.Name, "Overlay with name '" + overlay.Name + "' not found.", "OverlayManager::destroy").Name);
        }

        public void DestroyAll() { mOverlays.Clear(); }

        // ---- elements ----

        private NameMap<OverlayElement> Elements(bool isTemplate) { return isTemplate ? mTemplates : mInstances; }

        /// <summary>A new element of type "Panel", "BorderPanel" or "TextArea".</summary>
        public OverlayElement CreateOverlayElement(string typeName, string instanceName, bool isTemplate = false)
        {
            if (Elements(isTemplate).Contains(instanceName))
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_DUPLICATE_ITEM, "OverlayElement with name " + instanceName + " already exists.", "OverlayManager::createOverlayElement");
            OverlayElement e;
            switch (typeName)
            {
                case "Panel": e = new PanelOverlayElement(instanceName); break;
                case "BorderPanel": e = new BorderPanelOverlayElement(instanceName); break;
                case "TextArea": e = new TextAreaOverlayElement(instanceName); break;
                default:
                    throw OgreException.Raise(OgreException.ExceptionCodes.ERR_ITEM_NOT_FOUND, "Cannot locate factory for element type " + typeName, "OverlayManager::createOverlayElement");
            }
            return Elements(isTemplate).Add(instanceName, e, null, null);
        }

        /// <summary>A new element copied from a template (children too, named "instance/child").</summary>
        internal OverlayElement CreateOverlayElementFromTemplate(string templateName, string typeName, string instanceName, bool isTemplate = false)
        {
            OverlayElement template = string.IsNullOrEmpty(templateName) ? null : GetOverlayElement(templateName, true);
            OverlayElement e = CreateOverlayElement(string.IsNullOrEmpty(typeName) ? template.TypeName : typeName, instanceName, isTemplate);
            if (template != null) CopyTemplate(template, e, isTemplate);
            return e;
        }

        internal void CopyTemplate(OverlayElement template, OverlayElement target, bool isTemplate)
        {
            target.CopyFromTemplate(template);
            OverlayContainer from = template as OverlayContainer, to = target as OverlayContainer;
            if (from == null || to == null) return;
            foreach (OverlayElement child in from.Children)
            {
                OverlayElement copy = CreateOverlayElement(child.TypeName, target.Name + "/" + child.Name, isTemplate);
                CopyTemplate(child, copy, isTemplate);
                to.AddChild(copy);
            }
        }

        public OverlayElement GetOverlayElement(string name, bool isTemplate = false)
        {
            return Elements(isTemplate).Get(name, "OverlayElement with name " + name + " not found.", "OverlayManager::getOverlayElement");
        }

        internal void DestroyOverlayElement(string name, bool isTemplate = false)
        {
            OverlayElement e = GetOverlayElement(name, isTemplate);
            Elements(isTemplate).Remove(name);
            if (e.Parent != null) e.Parent.Children.Remove(e);
            e.Parent = null;
        }

        public void DestroyOverlayElement(OverlayElement element, bool isTemplate = false) { DestroyOverlayElement(element.Name, isTemplate); }

        public void DestroyAllOverlayElements(bool isTemplate = false) { Elements(isTemplate).Clear(); }

        /// <summary>Reads an .overlay script (a stream of a resource file): its overlays, elements and templates.</summary>
        public void ParseScript(DataStreamPtr stream, string groupName)
        {
            ScriptNames.ParseOverlays(stream, groupName);
        }
    }
}
