// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>A material: techniques of passes of texture units, as scripts or code set them.</summary>
    public class Material : ResourcePtr
    {
        public class TechniqueIterator : Implementation.VectorIterator<Technique>
        {
            internal TechniqueIterator(IEnumerable<Technique> items) : base(items) { }
        }

        private readonly List<Technique> mTechniques = new List<Technique>();

        internal Material(string name, string group) : base(name, group)
        {
            ReceiveShadows = true;
        }

        public bool ReceiveShadows { get; set; }

        internal Technique CreateTechnique()
        {
            Technique t = new Technique(this);
            mTechniques.Add(t);
            return t;
        }

        public ushort NumTechniques { get { return (ushort)mTechniques.Count; } }

        public Technique GetTechnique(ushort index)
        {
            if (index >= mTechniques.Count)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "Index out of bounds.", "Material::getTechnique");
            return mTechniques[index];
        }

        public TechniqueIterator GetTechniqueIterator() { return new TechniqueIterator(mTechniques); }
        internal void RemoveAllTechniques() { mTechniques.Clear(); }

        /// <summary>Copies the techniques of another material into this one.</summary>
        internal void CopyFrom(Material other)
        {
            // Copies only the techniques and ReceiveShadows, whereas Ogre copies every material
            // setting, such as LOD and shadow options, when it clones a material.
            mTechniques.Clear();
            foreach (Technique t in other.mTechniques) mTechniques.Add(t.Clone(this));
            ReceiveShadows = other.ReceiveShadows;
        }

        public MaterialPtr Clone(string newName) { return Clone(newName, false, ""); }

        internal MaterialPtr Clone(string newName, bool changeGroup, string newGroup)
        {
            MaterialPtr copy = MaterialManager.Singleton.Create(newName, changeGroup ? newGroup : Group);
            copy.CopyFrom(this);
            return copy;
        }

        /// <summary>
        /// Ogre's compile sorts techniques into supported and unsupported ones; here every
        /// technique counts as supported, so it only calls Load.
        /// </summary>
        public void Compile() { Load(); }

        public void SetAmbient(float r, float g, float b) { foreach (Technique t in mTechniques) foreach (Pass p in t.GetPassIterator()) p.SetAmbient(r, g, b); }
        public void SetDiffuse(float r, float g, float b, float a) { foreach (Technique t in mTechniques) foreach (Pass p in t.GetPassIterator()) p.SetDiffuse(r, g, b, a); }
    }

    /// <summary>The handle callers hold on a material (the material itself here).</summary>
    public class MaterialPtr : Material
    {
        internal MaterialPtr(string name, string group) : base(name, group) { }
    }
}
