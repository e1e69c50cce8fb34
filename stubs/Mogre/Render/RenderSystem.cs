// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>A render system: holds its config options and the render states the code sets.</summary>
    public class RenderSystem
    {
        private readonly string mName;
        private readonly Dictionary<string, string> mOptions = new Dictionary<string, string>();
        private SceneBlendFactor[] mSeparateSceneBlending;
        private CompareFunction mAlphaReject = CompareFunction.CMPF_ALWAYS_PASS;
        private byte mAlphaRejectValue;

        internal RenderSystem(string name)
        {
            mName = name;
            mOptions["Full Screen"] = "No";
            mOptions["Video Mode"] = "800 x 600 @ 32-bit colour";
        }

        internal string Name { get { return mName; } }

        /// <summary>The options as set (name to value).</summary>
        internal IDictionary<string, string> ConfigOptions { get { return mOptions; } }

        public void SetConfigOption(string name, string value)
        {
            mOptions[name] = value;
        }

        /// <summary>Video Mode "W x H ..." as width and height.</summary>
        internal void GetVideoMode(out uint width, out uint height)
        {
            width = 800;
            height = 600;
            string mode;
            if (!mOptions.TryGetValue("Video Mode", out mode)) return;
            string[] parts = mode.Split(new char[] { 'x', '@', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            uint w, h;
            if (parts.Length >= 2 && uint.TryParse(parts[0], out w) && uint.TryParse(parts[1], out h))
            {
                width = w;
                height = h;
            }
        }

        public void Reinitialise() { }

        public void _setSeparateSceneBlending(SceneBlendFactor sourceFactor, SceneBlendFactor destFactor, SceneBlendFactor sourceFactorAlpha, SceneBlendFactor destFactorAlpha)
        {
            mSeparateSceneBlending = new SceneBlendFactor[] { sourceFactor, destFactor, sourceFactorAlpha, destFactorAlpha };
        }

        public void _setAlphaRejectSettings(CompareFunction func, byte value, bool alphaToCoverage)
        {
            mAlphaReject = func;
            mAlphaRejectValue = value;
        }
    }

    /// <summary>The render systems the root offers.</summary>
    public class RenderSystemList : List<RenderSystem>
    {
    }
}
