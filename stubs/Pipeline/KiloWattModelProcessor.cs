/*
 * Content processor of the KiloWatt stand-in: the animation sets of a model file become the
 * clips of an AnimationSet, in file order, kept in the model's Tag as "AnimationSet"; the meshes
 * get the animated model effect (model.glfx beside the model, unless Effect names another).
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using KiloWatt.Animation.Animation;

namespace StandIns.Pipeline
{
    [ContentProcessor(DisplayName = "KiloWatt animated model - stand-in")]
    public class AnimationProcessor : EffectModelProcessor
    {
        public AnimationProcessor()
        {
            Effect = "model.glfx";
        }

        public override Microsoft.Xna.Framework.Content.Pipeline.Processors.ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            var set = new AnimationSet();
            var seen = new HashSet<string>();
            Collect(input, set, seen);

            var model = base.Process(input, context);
            model.Tag = new Dictionary<string, object> { ["AnimationSet"] = set };
            return model;
        }

        // A set that moves several frames arrives once on each of them: keep its first.
        static void Collect(NodeContent node, AnimationSet set, HashSet<string> seen)
        {
            foreach (var pair in node.Animations)
            {
                if (seen.Add(pair.Key))
                    set.Animations.Add(new Animation { Name = pair.Key, Duration = (float)pair.Value.Duration.TotalSeconds });
            }
            foreach (NodeContent child in node.Children)
                Collect(child, set, seen);
        }
    }
}
