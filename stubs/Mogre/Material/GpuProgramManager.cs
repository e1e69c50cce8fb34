// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>A GPU program as declared by a .program script (or a .material script).</summary>
    public class GpuProgram : ResourcePtr
    {
        internal GpuProgram(string name, string group) : base(name, group)
        {
            SyntaxCode = "";
        }

        public string SyntaxCode { get; set; }
    }

    /// <summary>The handle callers hold on a GPU program (the program itself here).</summary>
    public class GpuProgramPtr : GpuProgram
    {
        internal GpuProgramPtr(string name, string group) : base(name, group) { }
    }

    /// <summary>GPU programs by name.</summary>
    public class GpuProgramManager : ResourceManager
    {
        private static GpuProgramManager sSingleton;

        internal GpuProgramManager() { sSingleton = this; }

        public static GpuProgramManager Singleton { get { return sSingleton ?? new GpuProgramManager(); } }

        public GpuProgramPtr GetByName(string name) { return (GpuProgramPtr)Find(name); }

        internal GpuProgramPtr Declare(string name, string group)
        {
            return Register(new GpuProgramPtr(name, group));
        }
    }
}
