// Stand-in for the animator controllers and clips of the game's art (not here): <Shipped>/animators.txt lists, per
// animator (the end of its path) and trigger, the animation events its clip sends, to an object by relative path:
// "<animator path> <trigger>[@<seconds>] <target path> <function> [<int or text>]". An event comes a frame after the
// trigger, or at its time in the clip ("@<seconds>": that much game time later). The trigger "(entry)" stands for the
// state an animator plays when it comes on; ". Play <state>" names the state a clip leads to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static class AnimatorControllers
    {
        private static List<string[]> rules;

        internal static void Enter(Animator animator)
        {
            Trigger(animator, Animator.StringToHash("(entry)"));
        }

        internal static void Trigger(Animator animator, int trigger)
        {
            rules = rules ?? Read();
            var path = PathOf(animator.transform);
            foreach (var rule in rules.Where(r => Animator.StringToHash(r[1].Split('@')[0]) == trigger && (path == r[0] || path.EndsWith("/" + r[0]))))
            {
                var at = Time.time + (rule[1].Contains('@') ? float.Parse(rule[1].Split('@')[1], System.Globalization.CultureInfo.InvariantCulture) : 0f);
                Action send = null;
                Later.Do(send = () =>
                {
                    if (animator == null) return;
                    if (Time.time < at)
                    {
                        Later.Do(send);
                        return;
                    }
                    var target = Find(animator.transform, rule[2]);
                    if (target == null) return;
                    animator.ResetTrigger(trigger);
                    foreach (var component in target.GetComponents<Component>())
                    {
                        var method = component.GetType().GetMethod(rule[3], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        method?.Invoke(component, method.GetParameters().Length == 0 ? null : method.GetParameters().Select((p, i) =>
                            i > 0 ? Type.Missing : p.ParameterType == typeof(string) ? rule[4] : (object)int.Parse(rule[4])).ToArray());
                    }
                });
            }
        }

        private static List<string[]> Read()
        {
            var file = Path.Combine(Folders.Shipped, "animators.txt");
            if (!File.Exists(file)) return new List<string[]>();
            return File.ReadAllLines(file).Where(line => line.Trim().Length > 0 && !line.StartsWith("#"))
                .Select(line => line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries)).ToList();
        }

        private static string PathOf(Transform transform)
        {
            return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
        }

        // "." is the animator's own object, ".." its parent.
        private static GameObject Find(Transform from, string path)
        {
            foreach (var part in path.Split('/'))
            {
                if (from == null) return null;
                from = part == "." ? from : part == ".." ? from.parent : from.Find(part);
            }
            return from?.gameObject;
        }
    }
}
