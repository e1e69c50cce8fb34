// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Mogre
{
    /// <summary>
    /// Reads Ogre's resource scripts for what they declare: .program (GPU programs), .material
    /// (materials with techniques, passes, texture units), .fontdef (fonts), .particle (particle
    /// templates with emitters and affectors), .compositor (compositor names) and .overlay
    /// (overlays, elements, templates). Scripts are read into a tree of statements and blocks.
    /// </summary>
    internal static class ScriptNames
    {
        /// <summary>A statement (its words) with the block that follows it, if any.</summary>
        internal class Statement
        {
            public string Line;
            public string[] Words;
            public List<Statement> Block;

            /// <summary>The text after the first word.</summary>
            public string Rest
            {
                get
                {
                    int sp = Line.IndexOfAny(new char[] { ' ', '\t' });
                    return sp < 0 ? "" : Line.Substring(sp + 1).Trim();
                }
            }
        }

        internal static void RegisterLoaders(ResourceGroupManager rgm)
        {
            rgm._registerScriptLoader(".program", 50, ParsePrograms);
            rgm._registerScriptLoader(".material", 100, ParseMaterials);
            rgm._registerScriptLoader(".fontdef", 200, ParseFonts);
            rgm._registerScriptLoader(".particle", 1000, ParseParticles);
            rgm._registerScriptLoader(".compositor", 1100, ParseCompositors);
            rgm._registerScriptLoader(".overlay", 1100, ParseOverlays);
        }

        // ---- reading the statement tree ----

        internal static List<Statement> Read(DataStreamPtr stream)
        {
            string text;
            using (StreamReader reader = new StreamReader(stream.Stream)) text = reader.ReadToEnd();
            Stack<List<Statement>> open = new Stack<List<Statement>>();
            List<Statement> current = new List<Statement>();
            List<Statement> top = current;
            bool inComment = false;
            foreach (string rawLine in text.Split('\n'))
            {
                string line = rawLine;
                if (inComment)
                {
                    int end = line.IndexOf("*/", StringComparison.Ordinal);
                    if (end < 0) continue;
                    line = line.Substring(end + 2);
                    inComment = false;
                }
                int block = line.IndexOf("/*", StringComparison.Ordinal);
                if (block >= 0 && line.IndexOf("*/", block, StringComparison.Ordinal) < 0) { inComment = true; line = line.Substring(0, block); }
                int comment = line.IndexOf("//", StringComparison.Ordinal);
                if (comment >= 0) line = line.Substring(0, comment);
                int start = 0;
                for (int i = 0; i <= line.Length; i++)
                {
                    char c = i < line.Length ? line[i] : '\n';
                    if (c != '{' && c != '}' && c != '\n') continue;
                    string part = line.Substring(start, i - start).Trim();
                    if (part.Length > 0)
                    {
                        Statement st = new Statement();
                        st.Line = part;
                        // Words are split on spaces and tabs only, and quote marks get no special
                        // handling. So a quoted name with spaces becomes several words, and a
                        // "//", "{" or "}" inside quotes still cuts the text. Ogre's script lexer
                        // reads a quoted string as one token.
                        st.Words = part.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        current.Add(st);
                    }
                    if (c == '{')
                    {
                        Statement owner = current.Count > 0 ? current[current.Count - 1] : null;
                        if (owner == null || owner.Block != null) { owner = new Statement(); owner.Line = ""; owner.Words = new string[0]; current.Add(owner); }
                        owner.Block = new List<Statement>();
                        open.Push(current);
                        current = owner.Block;
                    }
                    else if (c == '}' && open.Count > 0)
                    {
                        current = open.Pop();
                    }
                    start = i + 1;
                }
            }
            return top;
        }

        /// <summary>The name a top-level statement declares: "keyword Name" or just "Name".</summary>
        private static string DeclaredName(Statement st, string keyword)
        {
            if (st.Words.Length >= 2 && st.Words[0] == keyword) return st.Rest;
            return st.Line;
        }

        internal static float ParseFloat(string s)
        {
            float f;
            return float.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
        }

        internal static float[] ParseFloats(string s)
        {
            List<float> values = new List<float>();
            foreach (string w in s.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)) values.Add(ParseFloat(w));
            return values.ToArray();
        }

        internal static ColourValue ParseColour(string s)
        {
            float[] f = ParseFloats(s);
            return new ColourValue(f.Length > 0 ? f[0] : 0f, f.Length > 1 ? f[1] : 0f, f.Length > 2 ? f[2] : 0f, f.Length > 3 ? f[3] : 1f);
        }

        // ---- programs ----

        internal static void ParsePrograms(DataStreamPtr stream, string group)
        {
            foreach (Statement st in Read(stream)) DeclareProgram(st, group, stream.Name);
        }

        private static bool DeclareProgram(Statement st, string group, string origin)
        {
            // Only vertex_program and fragment_program declarations are taken here, and of their
            // attributes only syntax is read. Ogre's program scripts also declare geometry
            // programs and apply the other program attributes.
            if (st.Words.Length < 2 || (st.Words[0] != "vertex_program" && st.Words[0] != "fragment_program")) return false;
            GpuProgramPtr p = GpuProgramManager.Singleton.Declare(st.Words[1], group);
            p.Origin = origin;
            if (st.Block != null)
                foreach (Statement a in st.Block)
                    if (a.Words.Length >= 2 && a.Words[0] == "syntax") p.SyntaxCode = a.Rest;
            return true;
        }

        // ---- materials ----

        internal static void ParseMaterials(DataStreamPtr stream, string group)
        {
            foreach (Statement st in Read(stream))
            {
                if (DeclareProgram(st, group, stream.Name)) continue;
                if (st.Words.Length < 2 || st.Words[0] != "material" || st.Block == null) continue;
                string header = st.Rest;
                string parent = null;
                int colon = header.IndexOf(':');
                if (colon >= 0)
                {
                    parent = header.Substring(colon + 1).Trim();
                    header = header.Substring(0, colon).Trim();
                }
                MaterialPtr mat = MaterialManager.Singleton.GetByName(header);
                if (mat == null) mat = MaterialManager.Singleton.Create(header, group);
                mat.RemoveAllTechniques();
                MaterialPtr parentMat = parent == null ? null : MaterialManager.Singleton.GetByName(parent);
                if (parentMat != null) mat.CopyFrom(parentMat);
                mat.Origin = stream.Name;
                int techIndex = 0;
                foreach (Statement a in st.Block)
                {
                    if (a.Words.Length == 0 || a.Words[0] != "technique" || a.Block == null) continue;
                    Technique t = techIndex < mat.NumTechniques ? mat.GetTechnique((ushort)techIndex) : mat.CreateTechnique();
                    techIndex++;
                    ReadTechnique(t, a.Block);
                }
            }
        }

        private static void ReadTechnique(Technique t, List<Statement> block)
        {
            int passIndex = 0;
            foreach (Statement a in block)
            {
                if (a.Words.Length == 0 || a.Words[0] != "pass" || a.Block == null) continue;
                Pass p = passIndex < t.NumPasses ? t.GetPass((ushort)passIndex) : t.CreatePass();
                passIndex++;
                ReadPass(p, a.Block);
            }
        }

        /// <summary>
        /// Only program references and texture units are read from a pass here, and in a texture
        /// unit only texture, anim_texture and cubic_texture. Ogre's material scripts apply every
        /// pass and texture unit attribute, such as colours, blending and filtering.
        /// </summary>
        private static void ReadPass(Pass p, List<Statement> block)
        {
            int unitIndex = 0;
            foreach (Statement a in block)
            {
                if (a.Words.Length == 0) continue;
                switch (a.Words[0])
                {
                    case "vertex_program_ref": if (a.Words.Length > 1) p.SetVertexProgram(a.Words[1]); break;
                    case "fragment_program_ref": if (a.Words.Length > 1) p.SetFragmentProgram(a.Words[1]); break;
                    case "texture_unit":
                        if (a.Block == null) break;
                        TextureUnitState t = unitIndex < p.NumTextureUnitStates ? p.GetTextureUnitState((ushort)unitIndex) : p.CreateTextureUnitState();
                        unitIndex++;
                        ReadTextureUnit(t, a.Block);
                        break;
                }
            }
        }

        private static void ReadTextureUnit(TextureUnitState t, List<Statement> block)
        {
            foreach (Statement a in block)
            {
                if (a.Words.Length < 2) continue;
                string[] w = a.Words;
                switch (w[0])
                {
                    case "texture":
                        TextureType type = TextureType.TEX_TYPE_2D;
                        if (w.Length > 2 && w[2] == "1d") type = TextureType.TEX_TYPE_1D;
                        else if (w.Length > 2 && w[2] == "3d") type = TextureType.TEX_TYPE_3D;
                        else if (w.Length > 2 && w[2] == "cubic") type = TextureType.TEX_TYPE_CUBE_MAP;
                        t.SetTextureName(w[1], type);
                        break;
                    case "anim_texture":
                        uint frames;
                        if (w.Length == 4 && uint.TryParse(w[2], out frames)) t.SetAnimatedTextureName(w[1], frames, ParseFloat(w[3]));
                        else
                        {
                            List<string> names = new List<string>();
                            for (int i = 1; i < w.Length - 1; i++) names.Add(w[i]);
                            t.SetFrames(names, ParseFloat(w[w.Length - 1]));
                        }
                        break;
                    case "cubic_texture":
                        if (w.Length == 3) t.SetCubicTextureName(w[1], w[2] == "combinedUVW");
                        else if (w.Length == 8)
                        {
                            t.SetCubicTextureName(w[1], false);
                            t.SetFrames(new string[] { w[1], w[2], w[3], w[4], w[5], w[6] }, 0f);
                            t.MarkCubic();
                        }
                        break;
                }
            }
        }

        // ---- fonts ----

        internal static void ParseFonts(DataStreamPtr stream, string group)
        {
            foreach (Statement st in Read(stream))
            {
                if (st.Block == null || st.Line.Length == 0) continue;
                FontManager.Singleton.Create(DeclaredName(st, "font"), group).Origin = stream.Name;
            }
        }

        // ---- particle systems ----

        internal static void ParseParticles(DataStreamPtr stream, string group)
        {
            foreach (Statement st in Read(stream))
            {
                if (st.Block == null || st.Line.Length == 0) continue;
                ParticleSystem ps = ParticleSystemManager.Singleton.CreateTemplate(DeclaredName(st, "particle_system"), group);
                ps.Origin = stream.Name;
                foreach (Statement a in st.Block)
                {
                    if (a.Words.Length < 2) continue;
                    // Only the number of emitters and affectors is kept here. The type word after
                    // "emitter" or "affector", the attributes in their blocks and the system's own
                    // attributes are not used. Ogre creates each emitter or affector of its type
                    // and applies those attributes.
                    if (a.Words[0] == "emitter") ps.AddEmitter();
                    else if (a.Words[0] == "affector") ps.AddAffector();
                }
            }
        }

        // ---- compositors ----

        internal static void ParseCompositors(DataStreamPtr stream, string group)
        {
            // Only the compositor's name is registered here. Its techniques, targets and passes
            // are not read, while Ogre's compositor scripts build them.
            foreach (Statement st in Read(stream))
                if (st.Block != null && st.Words.Length >= 2 && st.Words[0] == "compositor")
                    CompositorManager.Singleton.Create(st.Rest, group).Origin = stream.Name;
        }

        // ---- overlays ----

        internal static void ParseOverlays(DataStreamPtr stream, string group)
        {
            OverlayManager om = OverlayManager.Singleton;
            foreach (Statement st in Read(stream))
            {
                if (st.Line.Length == 0) continue;
                if (st.Words[0] == "template")
                {
                    ReadElement(st, 1, null, null, true);
                    continue;
                }
                if (st.Block == null) continue;
                Overlay overlay = om.Create(DeclaredName(st, "overlay"));
                foreach (Statement a in st.Block)
                {
                    if (a.Words.Length == 0) continue;
                    if (a.Words[0] == "zorder" && a.Words.Length > 1) overlay.ZOrder = (ushort)ParseFloat(a.Words[1]);
                    else if (a.Words[0] == "container" || a.Words[0] == "element") ReadElement(a, 0, overlay, null, false);
                }
            }
        }

        /// <summary>"container|element Type(Name) [: Template]" with its block of attributes and children.</summary>
        private static void ReadElement(Statement st, int first, Overlay overlay, OverlayContainer parent, bool isTemplate)
        {
            string header = string.Join(" ", st.Words, first + 1, st.Words.Length - first - 1);
            int open = header.IndexOf('('), close = header.IndexOf(')');
            if (open < 0 || close < open) return;
            string type = header.Substring(0, open).Trim();
            string name = header.Substring(open + 1, close - open - 1).Trim();
            string rest = header.Substring(close + 1).Trim();
            string template = rest.StartsWith(":") ? rest.Substring(1).Trim() : null;
            OverlayElement e = OverlayManager.Singleton.CreateOverlayElementFromTemplate(template, type, name, isTemplate);
            if (parent != null) parent.AddChild(e);
            else if (overlay != null && e is OverlayContainer) overlay.Add2D((OverlayContainer)e);
            if (st.Block == null) return;
            foreach (Statement a in st.Block)
            {
                if (a.Words.Length == 0) continue;
                if (a.Words[0] == "container" || a.Words[0] == "element") ReadElement(a, 0, null, e as OverlayContainer, isTemplate);
                else e.SetParameter(a.Words[0], a.Rest);
            }
        }
    }
}
