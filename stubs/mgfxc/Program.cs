// Stand-in for MonoGame's effect compiler mgfxc, which needs Windows (Wine + d3dcompiler) and can't run here.
// It does not compile HLSL: each *.glsl file in the input folder is a hand-written GLSL pixel shader that uses
// MojoShader's names (vFrontColor, vTexCoord0, ps_s0), and its `uniform float|bool|int` lines are the effect's
// parameters. It writes <name>.xnb per file: an uncompressed XNB (reader EffectReader) wrapping MGFX v10 bytes
// for OpenGL, as MonoGame 3.8.3 DesktopGL's Content.Load<Effect>(name) reads them.
// Usage: dotnet run --project stubs/mgfxc -- stubs/mgfxc src/JetboardJoust/DesktopGL/Content

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Mgfxc
{
    /// <summary>
    /// Builds placeholder effect .xnb files from GLSL pixel shaders.
    /// </summary>
    public static class Program
    {
        // MonoGame's EffectParameterClass / EffectParameterType values.
        const byte ClassScalar = 0, ClassObject = 3;
        const byte TypeBool = 1, TypeInt32 = 2, TypeSingle = 3, TypeTexture2D = 7;

        /// <summary>
        /// Converts every *.glsl in args[0] into args[1]/&lt;name&gt;.xnb.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mgfxc <folder with *.glsl> <output folder>");
                return 1;
            }
            Directory.CreateDirectory(args[1]);
            string[] files = Directory.GetFiles(args[0], "*.glsl");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                string name = Path.GetFileNameWithoutExtension(file);
                string glsl = File.ReadAllText(file).Replace("\r\n", "\n");
                string output = Path.Combine(args[1], name + ".xnb");
                File.WriteAllBytes(output, WrapXnb(BuildMgfx(glsl)));
                Console.WriteLine(file + " -> " + output);
            }
            return 0;
        }

        /// <summary>
        /// MGFX v10 (OpenGL): one pixel shader, the uniforms as scalar parameters plus the sampler's
        /// texture, one technique "SpriteDrawing" with one pass that keeps the SpriteBatch vertex shader.
        /// </summary>
        static byte[] BuildMgfx(string glsl)
        {
            var parameters = new List<(string Name, byte Type)>();
            foreach (Match m in Regex.Matches(glsl, @"^\s*uniform\s+(float|bool|int)\s+([^;]+);", RegexOptions.Multiline))
            {
                byte type = m.Groups[1].Value == "float" ? TypeSingle : m.Groups[1].Value == "bool" ? TypeBool : TypeInt32;
                foreach (string n in m.Groups[2].Value.Split(','))
                {
                    parameters.Add((n.Trim(), type));
                }
            }

            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            w.Write(0);                                 // constant buffers: none, nothing reads the parameters
            w.Write(1);                                 // shaders
            w.Write(false);                             // pixel shader
            byte[] code = Encoding.ASCII.GetBytes(glsl);
            w.Write(code.Length);
            w.Write(code);
            w.Write((byte)1);                           // samplers
            w.Write((byte)0);                           // SamplerType.Sampler2D
            w.Write((byte)0);                           // texture slot
            w.Write((byte)0);                           // sampler slot
            w.Write(false);                             // no sampler state: SpriteBatch's stays
            w.Write("ps_s0");
            w.Write((byte)parameters.Count);            // the texture parameter, added last
            w.Write((byte)0);                           // constant buffers used
            w.Write((byte)0);                           // attributes (pixel shader has none)

            w.Write(parameters.Count + 1);
            foreach (var p in parameters)
            {
                w.Write(ClassScalar);
                w.Write(p.Type);
                w.Write(p.Name);
                w.Write("");                            // semantic
                w.Write(0);                             // annotations
                w.Write((byte)1);                       // rows
                w.Write((byte)1);                       // columns
                w.Write(0);                             // elements
                w.Write(0);                             // struct members
                w.Write(0f);                            // value (MojoShader keeps bool and int as float too)
            }
            w.Write(ClassObject);
            w.Write(TypeTexture2D);
            w.Write("SpriteTexture");
            w.Write("");
            w.Write(0);
            w.Write((byte)0);
            w.Write((byte)0);
            w.Write(0);
            w.Write(0);

            w.Write(1);                                 // techniques
            w.Write("SpriteDrawing");
            w.Write(0);                                 // annotations
            w.Write(1);                                 // passes
            w.Write("P0");
            w.Write(0);                                 // annotations
            w.Write(-1);                                // vertex shader: none
            w.Write(0);                                 // pixel shader index
            w.Write(false);                             // blend state
            w.Write(false);                             // depth-stencil state
            w.Write(false);                             // rasterizer state
            w.Flush();
            byte[] bodyBytes = body.ToArray();

            var mgfx = new MemoryStream();
            var h = new BinaryWriter(mgfx);
            h.Write(Encoding.ASCII.GetBytes("MGFX"));
            h.Write((byte)10);                          // MGFX version of MonoGame 3.8.3
            h.Write((byte)0);                           // profile: OpenGL
            h.Write(Fnv1a(bodyBytes));                  // effect key: MonoGame caches effects by it
            h.Write(bodyBytes);
            h.Write(Encoding.ASCII.GetBytes("MGFX"));
            h.Flush();
            return mgfx.ToArray();
        }

        /// <summary>
        /// Uncompressed XNB v5 for DesktopGL holding one Effect (EffectReader: int length + MGFX bytes).
        /// </summary>
        static byte[] WrapXnb(byte[] mgfx)
        {
            var content = new MemoryStream();
            var w = new BinaryWriter(content);
            w.Write7BitEncodedInt(1);                   // type readers
            w.Write("Microsoft.Xna.Framework.Content.EffectReader");
            w.Write(0);                                 // reader version
            w.Write7BitEncodedInt(0);                   // shared resources
            w.Write7BitEncodedInt(1);                   // primary object: reader #1
            w.Write(mgfx.Length);
            w.Write(mgfx);
            w.Flush();

            var xnb = new MemoryStream();
            var x = new BinaryWriter(xnb);
            x.Write(Encoding.ASCII.GetBytes("XNBd"));   // 'd' = DesktopGL
            x.Write((byte)5);                           // XNB version
            x.Write((byte)0);                           // flags: Reach, uncompressed
            x.Write(10 + (int)content.Length);          // file size
            x.Write(content.ToArray());
            x.Flush();
            return xnb.ToArray();
        }

        static int Fnv1a(byte[] data)
        {
            uint hash = 2166136261;
            foreach (byte b in data)
            {
                hash = (hash ^ b) * 16777619;
            }
            return (int)hash;
        }
    }
}
