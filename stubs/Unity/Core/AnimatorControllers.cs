// Stand-in for the animator controllers and clips of the game's art (not here): <Shipped>/animators.txt lists, per
// animator (the end of its path, "*" standing for any one name in it) and trigger, the animation events its clip sends,
// to an object by relative path: "<animator path> <trigger>[@<seconds>] <target path> <function> [<argument>...]". An
// event comes a frame after the trigger, or at its time in the clip ("@<seconds>": that much game time later). The
// trigger "(entry)" stands for the state an animator plays when it comes on, "<bool>=<true|false>" for the clip that a
// bool parameter set to that value plays; ". Play <state> [<layer>]" names the state a clip leads to. A clip's curves
// are calls too: SetActive (the target object's) or a property's setter ("set_alpha 0" on a canvas group).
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
        // A line of animators.txt, read once: the animator's path as a pattern, the trigger's (or bool's) hash, the bool's
        // value (none for a trigger), the event's time in the clip, and the call on the target.
        private class Rule
        {
            public Regex Animator;
            public int Trigger;
            public bool? Value;
            public float Seconds;
            public string Target, Function;
            public string[] Arguments;
        }

        private static List<Rule> rules;

        internal static void Enter(Animator animator)
        {
            Trigger(animator, Animator.StringToHash("(entry)"));
        }

        // A trigger, or a bool parameter set to a value.
        internal static void Trigger(Animator animator, int trigger, bool? value = null)
        {
            rules = rules ?? Read();
            var path = PathOf(animator.transform);
            foreach (var rule in rules.Where(r => r.Trigger == trigger && r.Value == value && r.Animator.IsMatch(path)))
            {
                var at = Time.time + rule.Seconds;
                Action send = null;
                Later.Do(send = () =>
                {
                    if (animator == null) return;
                    if (Time.time < at)
                    {
                        Later.Do(send);
                        return;
                    }
                    var target = Find(animator.transform, rule.Target);
                    if (target == null) return;
                    if (value == null) animator.ResetTrigger(trigger);
                    foreach (var receiver in new object[] { target }.Concat(target.GetComponents<Component>()))
                    {
                        var method = receiver.GetType().GetMethod(rule.Function, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        method?.Invoke(receiver, method.GetParameters().Length == 0 ? null : method.GetParameters().Select((p, i) =>
                            i >= rule.Arguments.Length ? Type.Missing : Convert.ChangeType(rule.Arguments[i], p.ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray());
                    }
                });
            }
        }

        private static List<Rule> Read()
        {
            var file = Path.Combine(Folders.Shipped, "animators.txt");
            if (!File.Exists(file)) return new List<Rule>();
            return File.ReadAllLines(file).Where(line => line.Trim().Length > 0 && !line.StartsWith("#")).Select(line =>
            {
                var fields = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
                var timed = fields[1].Split('@');
                var key = timed[0].Split('=');
                return new Rule
                {
                    Animator = new Regex("(^|/)" + Regex.Escape(fields[0]).Replace("\\*", "[^/]*") + "$"),
                    Trigger = Animator.StringToHash(key[0]),
                    Value = key.Length > 1 ? bool.Parse(key[1]) : (bool?)null,
                    Seconds = timed.Length > 1 ? float.Parse(timed[1], System.Globalization.CultureInfo.InvariantCulture) : 0f,
                    Target = fields[2],
                    Function = fields[3],
                    Arguments = fields.Skip(4).ToArray(),
                };
            }).ToList();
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
