// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>An emitter of a particle system: its type and parameters as the script or code set them.</summary>
    public class ParticleEmitter
    {
        internal readonly Dictionary<string, string> Parameters = new Dictionary<string, string>();

        internal ParticleEmitter(string type)
        {
            Type = type;
            Enabled = true;
            Colour = ColourValue.White;
        }

        internal string Type { get; private set; }
        public bool Enabled { get; set; }
        public ColourValue Colour { get; set; }
        public float EmissionRate { get; set; }
        internal float MinParticleVelocity { get; private set; }
        internal float MaxParticleVelocity { get; private set; }

        internal void SetParticleVelocity(float speed) { MinParticleVelocity = MaxParticleVelocity = speed; }
        public void SetParticleVelocity(float min, float max) { MinParticleVelocity = min; MaxParticleVelocity = max; }

        internal bool SetParameter(string name, string value) { Parameters[name] = value; return true; }

        internal ParticleEmitter Clone()
        {
            ParticleEmitter e = new ParticleEmitter(Type);
            e.Enabled = Enabled;
            e.Colour = Colour;
            e.EmissionRate = EmissionRate;
            e.SetParticleVelocity(MinParticleVelocity, MaxParticleVelocity);
            foreach (KeyValuePair<string, string> p in Parameters) e.Parameters[p.Key] = p.Value;
            return e;
        }
    }

    /// <summary>An affector of a particle system: its type and parameters.</summary>
    public class ParticleAffector
    {
        internal readonly Dictionary<string, string> Parameters = new Dictionary<string, string>();

        internal ParticleAffector(string type) { Type = type; }

        internal string Type { get; private set; }

        public bool SetParameter(string name, string value) { Parameters[name] = value; return true; }

        internal ParticleAffector Clone()
        {
            ParticleAffector a = new ParticleAffector(Type);
            foreach (KeyValuePair<string, string> p in Parameters) a.Parameters[p.Key] = p.Value;
            return a;
        }
    }

    /// <summary>A particle system (or template): emitters, affectors and settings. No particles are simulated.</summary>
    public class ParticleSystem : MovableObject
    {
        private readonly List<ParticleEmitter> mEmitters = new List<ParticleEmitter>();
        private readonly List<ParticleAffector> mAffectors = new List<ParticleAffector>();
        internal readonly Dictionary<string, string> Parameters = new Dictionary<string, string>();

        internal ParticleSystem(string name, string resourceGroup) : base(name)
        {
            ResourceGroupName = resourceGroup;
            Origin = "";
            MaterialName = "BaseWhite";
            DefaultWidth = 10f;
            DefaultHeight = 10f;
            ParticleQuota = 10;
        }

        public override string MovableType { get { return "ParticleSystem"; } }

        public string ResourceGroupName { get; private set; }
        public string Origin { get; internal set; }
        internal string MaterialName { get; set; }
        public float DefaultWidth { get; set; }
        public float DefaultHeight { get; set; }
        internal uint ParticleQuota { get; set; }

        internal ParticleEmitter AddEmitter(string emitterType)
        {
            ParticleEmitter e = new ParticleEmitter(emitterType);
            mEmitters.Add(e);
            return e;
        }

        public ParticleEmitter GetEmitter(ushort index)
        {
            if (index >= mEmitters.Count)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "Emitter index out of bounds!", "ParticleSystem::getEmitter");
            return mEmitters[index];
        }

        internal ParticleAffector AddAffector(string affectorType)
        {
            ParticleAffector a = new ParticleAffector(affectorType);
            mAffectors.Add(a);
            return a;
        }

        public ParticleAffector GetAffector(ushort index)
        {
            if (index >= mAffectors.Count)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "Affector index out of bounds!", "ParticleSystem::getAffector");
            return mAffectors[index];
        }

        internal bool SetParameter(string name, string value) { Parameters[name] = value; return true; }

        /// <summary>Takes the template's settings, emitters and affectors.</summary>
        internal void CopyFrom(ParticleSystem template)
        {
            Origin = template.Origin;
            MaterialName = template.MaterialName;
            DefaultWidth = template.DefaultWidth;
            DefaultHeight = template.DefaultHeight;
            ParticleQuota = template.ParticleQuota;
            foreach (KeyValuePair<string, string> p in template.Parameters) Parameters[p.Key] = p.Value;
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

        public static ParticleSystemManager Singleton { get { return sSingleton ?? new ParticleSystemManager(); } }

        internal ParticleSystem CreateTemplate(string name, string resourceGroup)
        {
            return mTemplates.Add(name, new ParticleSystem(name, resourceGroup),
                "ParticleSystem template with name '" + name + "' already exists.", "ParticleSystemManager::createTemplate");
        }

        internal ParticleSystem GetTemplate(string name) { return mTemplates.Find(name); }

        public void RemoveTemplate(string name, bool deleteTemplate = true) { mTemplates.Remove(name); }

        public ParticleSystemTemplateIterator GetTemplateIterator() { return new ParticleSystemTemplateIterator(mTemplates.Values); }

        /// <summary>Reads a .particle script (a stream of a resource file) into the templates.</summary>
        public void ParseScript(DataStreamPtr stream, string groupName)
        {
            ScriptNames.ParseParticles(stream, groupName);
        }

        internal void RemoveGroup(string group)
        {
            foreach (ParticleSystem t in mTemplates.Values)
                if (t.ResourceGroupName == group) mTemplates.Remove(t.Name);
        }
    }
}
