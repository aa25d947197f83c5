// Stand-in for the animator controllers and clips of the game's art (not here): <Shipped>/animators.txt lists, per
// animator (the end of its path, "*" standing for any one name in it) and trigger, the animation events its clip sends,
// to an object by relative path: "<animator path> <trigger>[@<seconds>] <target path> <function> [<argument>]". An event
// comes a frame after the trigger, or at its time in the clip ("@<seconds>": that much game time later). The trigger
// "(entry)" stands for the state an animator plays when it comes on, "<bool>=<true|false>" for the clip that a bool
// parameter set to that value plays; ". Play <state>" names the state a clip leads to. A clip's curves are calls too:
// SetActive (the target object's) or a property's setter ("set_alpha 0" on a canvas group).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine.StandIn
{
    public static class AnimatorControllers
    {
        private static List<string[]> rules;

        internal static void Enter(Animator animator)
        {
            Trigger(animator, Animator.StringToHash("(entry)"));
        }

        // A trigger, or a bool parameter set to a value.
        internal static void Trigger(Animator animator, int trigger, bool? value = null)
        {
            rules = rules ?? Read();
            var path = PathOf(animator.transform);
            foreach (var rule in rules.Where(r => Matches(r[1], trigger, value) && Regex.IsMatch(path, "(^|/)" + Regex.Escape(r[0]).Replace("\\*", "[^/]*") + "$")))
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
                    if (value == null) animator.ResetTrigger(trigger);
                    foreach (var receiver in new object[] { target }.Concat(target.GetComponents<Component>()))
                    {
                        var method = receiver.GetType().GetMethod(rule[3], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        method?.Invoke(receiver, method.GetParameters().Length == 0 ? null : method.GetParameters().Select((p, i) =>
                            i > 0 ? Type.Missing : Convert.ChangeType(rule[4], p.ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray());
                    }
                });
            }
        }

        // A rule's "<trigger>" or "<bool>=<value>", before its "@<seconds>".
        private static bool Matches(string key, int trigger, bool? value)
        {
            var parts = key.Split('@')[0].Split('=');
            return Animator.StringToHash(parts[0]) == trigger && (value == null ? parts.Length == 1 : parts.Length == 2 && bool.Parse(parts[1]) == value);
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
