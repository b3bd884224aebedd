/*
 * Stand-in for the effect compiler, which needs tools that can't be had here. It writes MonoGame's
 * compiled effect for OpenGL from hand-written GLSL. A .glfx file lists its parameters as
 * "@param <float|float3|float4|matrix|texture> <name>" lines, then "@vertex" and "@pixel" sections
 * of GLSL 1.10. The values live in one constant buffer, "Params", that both shaders see: each
 * parameter starts a vec4 (a matrix takes four), and the GLSL reads it by its own name through a
 * define; a texture is a sampler2D of that name in the pixel shader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace StandIns.Pipeline
{
    public class GlslEffectSource : ContentItem
    {
        public string Text;
    }

    [ContentImporter(".glfx", DisplayName = "GLSL Effect - stand-in", DefaultProcessor = "GlslEffectProcessor")]
    public class GlslEffectImporter : ContentImporter<GlslEffectSource>
    {
        public override GlslEffectSource Import(string filename, ContentImporterContext context)
        {
            return new GlslEffectSource { Text = File.ReadAllText(filename), Identity = new ContentIdentity(filename) };
        }
    }

    [ContentProcessor(DisplayName = "GLSL Effect - stand-in")]
    public class GlslEffectProcessor : ContentProcessor<GlslEffectSource, CompiledEffectContent>
    {
        class Param
        {
            public string Name, Type;
            public int Slot;
        }

        static readonly Dictionary<string, (byte cls, byte type, byte rows, byte cols, string glsl)> types = new()
        {
            ["float"] = (0, 3, 1, 1, "{0}.x"),
            ["float3"] = (1, 3, 1, 3, "{0}.xyz"),
            ["float4"] = (1, 3, 1, 4, "{0}"),
            ["matrix"] = (2, 3, 4, 4, "mat4({0}, {1}, {2}, {3})"),
            ["texture"] = (3, 7, 0, 0, null),
        };

        /// <summary>
        /// Nothing here compiles or checks the GLSL, unlike MonoGame's effect processor, which
        /// reports shader errors at build time. Errors in a .glfx file show only when the game
        /// loads the effect.
        /// </summary>
        public override CompiledEffectContent Process(GlslEffectSource input, ContentProcessorContext context)
        {
            var parameters = new List<Param>();
            var sections = new Dictionary<string, StringBuilder>();
            StringBuilder current = null;
            int slots = 0;
            foreach (string line in input.Text.Split('\n'))
            {
                string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 3 && words[0] == "@param")
                {
                    var p = new Param { Type = words[1], Name = words[2], Slot = slots };
                    slots += p.Type == "matrix" ? 4 : p.Type == "texture" ? 0 : 1;
                    parameters.Add(p);
                }
                else if (words.Length == 1 && (words[0] == "@vertex" || words[0] == "@pixel"))
                    sections[words[0]] = current = new StringBuilder();
                else
                    current?.AppendLine(line);
            }

            var header = new StringBuilder();
            header.AppendLine($"uniform vec4 Params[{Math.Max(slots, 1)}];");
            foreach (Param p in parameters.Where(p => p.Type != "texture"))
            {
                string[] rows = Enumerable.Range(p.Slot, 4).Select(i => $"Params[{i}]").ToArray();
                header.AppendLine($"#define {p.Name} " + string.Format(types[p.Type].glsl, rows));
            }
            string vertex = header + "uniform vec4 posFixup;\n" + sections["@vertex"];
            string pixel = header + string.Concat(parameters.Where(p => p.Type == "texture").Select(p => $"uniform sampler2D {p.Name};\n")) + sections["@pixel"];

            var body = new MemoryStream();
            var w = new BinaryWriter(body);

            // One constant buffer holding every value parameter.
            w.Write(1);
            w.Write("Params");
            w.Write((short)(Math.Max(slots, 1) * 16));
            var values = parameters.Where(p => p.Type != "texture").ToList();
            w.Write(values.Count);
            foreach (Param p in values)
            {
                w.Write(parameters.IndexOf(p));
                w.Write((ushort)(p.Slot * 16));
            }

            // The shaders: the vertex shader, then the pixel shader with its samplers.
            w.Write(2);
            WriteShader(w, true, vertex, new List<Param>(), parameters);
            WriteShader(w, false, pixel, parameters.Where(p => p.Type == "texture").ToList(), parameters);

            w.Write(parameters.Count);
            foreach (Param p in parameters)
            {
                var t = types[p.Type];
                w.Write(t.cls);
                w.Write(t.type);
                w.Write(p.Name);
                w.Write("");
                w.Write(0);
                w.Write(t.rows);
                w.Write(t.cols);
                w.Write(0);
                w.Write(0);
                // Every value parameter starts at zero. MonoGame's compiler keeps the initial
                // values given in an effect's source.
                for (int i = 0; i < t.rows * t.cols; i++)
                    w.Write(0f);
            }

            // One technique with one pass.
            w.Write(1);
            // Only technique Main with pass P0 and no render states is written, whatever the file
            // holds. An effect compiled by MonoGame keeps each technique and pass of its source,
            // with their states.
            w.Write("Main");
            w.Write(0);
            w.Write(1);
            w.Write("P0");
            w.Write(0);
            w.Write(0);
            w.Write(1);
            w.Write(false);
            w.Write(false);
            w.Write(false);
            w.Flush();

            byte[] bodyBytes = body.ToArray();
            var file = new MemoryStream();
            var f = new BinaryWriter(file);
            f.Write(Encoding.ASCII.GetBytes("MGFX"));
            f.Write((byte)10);
            f.Write((byte)0);
            f.Write(BitConverter.ToInt32(System.Security.Cryptography.SHA256.HashData(bodyBytes), 0));
            f.Write(bodyBytes);
            f.Write(Encoding.ASCII.GetBytes("MGFX"));
            f.Flush();
            return new CompiledEffectContent(file.ToArray());
        }

        static void WriteShader(BinaryWriter w, bool isVertex, string glsl, List<Param> samplers, List<Param> parameters)
        {
            byte[] code = Encoding.ASCII.GetBytes(glsl);
            w.Write(isVertex);
            w.Write(code.Length);
            w.Write(code);
            w.Write((byte)samplers.Count);
            for (int i = 0; i < samplers.Count; i++)
            {
                w.Write((byte)0);
                w.Write((byte)i);
                w.Write((byte)i);
                w.Write(false);
                w.Write(samplers[i].Name);
                w.Write((byte)parameters.IndexOf(samplers[i]));
            }
            w.Write((byte)1);
            w.Write((byte)0);

            // The vertex attributes a model's vertices carry, by their usage.
            var attributes = isVertex ? new[] { ("position", 0), ("normal", 3), ("texCoord", 2) }.Where(a => glsl.Contains("attribute vec") && glsl.Contains(" " + a.Item1 + ";")).ToArray() : new (string, int)[0];
            // Only attributes named position, normal or texCoord get a vertex usage, and any other
            // attribute the GLSL declares is left out. MonoGame's compiler takes every input the
            // shader has.
            w.Write((byte)attributes.Length);
            foreach (var (name, usage) in attributes)
            {
                w.Write(name);
                w.Write((byte)usage);
                w.Write((byte)0);
                w.Write((short)0);
            }
        }
    }

    /// <summary>
    /// A model processor that puts a GLSL effect (processor parameter Effect, a .glfx beside the
    /// model) on every mesh, with the material's texture as the effect's DiffuseTexture.
    /// </summary>
    [ContentProcessor(DisplayName = "Model with GLSL effect - stand-in")]
    public class EffectModelProcessor : ModelProcessor
    {
        public string Effect { get; set; }

        string folder;

        public override Microsoft.Xna.Framework.Content.Pipeline.Processors.ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            folder = Path.GetDirectoryName(input.Identity.SourceFilename);
            return base.Process(input, context);
        }

        protected override MaterialContent ConvertMaterial(MaterialContent material, ContentProcessorContext context)
        {
            var effect = new EffectMaterialContent();
            effect.CompiledEffect = context.BuildAsset<GlslEffectSource, CompiledEffectContent>(
                new ExternalReference<GlslEffectSource>(Path.Combine(folder, Effect)), "GlslEffectProcessor");
            if (material.Textures.TryGetValue("Texture", out var texture))
                effect.Textures.Add("DiffuseTexture", texture);
            return base.ConvertMaterial(effect, context);
        }
    }
}
