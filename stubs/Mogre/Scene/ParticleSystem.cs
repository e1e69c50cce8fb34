// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>An emitter of a particle system: its settings as the code sets them.</summary>
    public class ParticleEmitter
    {
        internal ParticleEmitter()
        {
            Enabled = true;
            Colour = ColourValue.White;
        }

        public bool Enabled { get; set; }
        public ColourValue Colour { get; set; }
        public float EmissionRate { get; set; }
        internal float MinParticleVelocity { get; private set; }
        internal float MaxParticleVelocity { get; private set; }

        public void SetParticleVelocity(float min, float max) { MinParticleVelocity = min; MaxParticleVelocity = max; }

        internal ParticleEmitter Clone() { return (ParticleEmitter)MemberwiseClone(); }
    }

    /// <summary>An affector of a particle system: its parameters as the code sets them.</summary>
    public class ParticleAffector
    {
        internal readonly Dictionary<string, string> Parameters = new Dictionary<string, string>();

        /// <summary>
        /// Stores any name and always returns true. Ogre's affectors return false for a parameter
        /// they do not define.
        /// </summary>
        public bool SetParameter(string name, string value) { Parameters[name] = value; return true; }

        internal ParticleAffector Clone()
        {
            ParticleAffector a = new ParticleAffector();
            foreach (KeyValuePair<string, string> p in Parameters) a.Parameters[p.Key] = p.Value;
            return a;
        }
    }

    /// <summary>A particle system (or template): emitters, affectors and settings. No particles are simulated.</summary>
    public class ParticleSystem : MovableObject
    {
        private readonly List<ParticleEmitter> mEmitters = new List<ParticleEmitter>();
        private readonly List<ParticleAffector> mAffectors = new List<ParticleAffector>();

        internal ParticleSystem(string name, string resourceGroup) : base(name)
        {
            ResourceGroupName = resourceGroup;
            Origin = "";
            DefaultWidth = 10f;
            DefaultHeight = 10f;
        }

        public override string MovableType { get { return "ParticleSystem"; } }

        public string ResourceGroupName { get; private set; }
        public string Origin { get; internal set; }
        public float DefaultWidth { get; set; }
        public float DefaultHeight { get; set; }

        internal ParticleEmitter AddEmitter()
        {
            ParticleEmitter e = new ParticleEmitter();
            mEmitters.Add(e);
            return e;
        }

        public ParticleEmitter GetEmitter(ushort index)
        {
            if (index >= mEmitters.Count)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "Emitter index out of bounds!", "ParticleSystem::getEmitter");
            return mEmitters[index];
        }

        internal ParticleAffector AddAffector()
        {
            ParticleAffector a = new ParticleAffector();
            mAffectors.Add(a);
            return a;
        }

        public ParticleAffector GetAffector(ushort index)
        {
            if (index >= mAffectors.Count)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "Affector index out of bounds!", "ParticleSystem::getAffector");
            return mAffectors[index];
        }

        /// <summary>Takes the template's settings, emitters and affectors.</summary>
        internal void CopyFrom(ParticleSystem template)
        {
            Origin = template.Origin;
            DefaultWidth = template.DefaultWidth;
            DefaultHeight = template.DefaultHeight;
            foreach (ParticleEmitter e in template.mEmitters) mEmitters.Add(e.Clone());
            foreach (ParticleAffector a in template.mAffectors) mAffectors.Add(a.Clone());
        }
    }

    /// <summary>Particle system templates, from .particle scripts or code.</summary>
    public class ParticleSystemManager
    {
        public class ParticleSystemTemplateIterator : Implementation.MapIterator<string, ParticleSystem>
        {
            internal ParticleSystemTemplateIterator(IEnumerable<ParticleSystem> items) : base(Pairs(items, p => p.Name)) { }
        }

        private static ParticleSystemManager sSingleton;
        private readonly NameMap<ParticleSystem> mTemplates = new NameMap<ParticleSystem>();

        internal ParticleSystemManager() { sSingleton = this; }

        /// <summary>
        /// With no manager yet, this makes a new one, which becomes the singleton. Mogre's
        /// Singleton instead gives null until the manager has been created.
        /// </summary>
        public static ParticleSystemManager Singleton { get { return sSingleton ?? new ParticleSystemManager(); } }

        internal ParticleSystem CreateTemplate(string name, string resourceGroup)
        {
            return mTemplates.Add(name, new ParticleSystem(name, resourceGroup),
                "ParticleSystem template with name '" + name + "' already exists.", "ParticleSystemManager::createTemplate");
        }

        internal ParticleSystem GetTemplate(string name) { return mTemplates.Find(name); }

        /// <summary>
        /// deleteTemplate has no effect here. Ogre uses it to decide whether the template object is
        /// freed. Here the template simply leaves the map either way.
        /// </summary>
        public void RemoveTemplate(string name, bool deleteTemplate = true) { mTemplates.Remove(name); }

        public ParticleSystemTemplateIterator GetTemplateIterator() { return new ParticleSystemTemplateIterator(mTemplates.Values); }

        /// <summary>Reads a .particle script (a stream of a resource file) into the templates.</summary>
        public void ParseScript(DataStreamPtr stream, string groupName)
        {
            ScriptNames.ParseParticles(stream, groupName);
        }
    }
}
