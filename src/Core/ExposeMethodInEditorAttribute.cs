using System;

namespace Alsanor.Adv5.Core
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExposeMethodInEditorAttribute : Attribute
    {
        public bool PlayModeOnly;
        public string Name;

        public ExposeMethodInEditorAttribute()
        {
            PlayModeOnly = true;
            Name = null;
        }

        public ExposeMethodInEditorAttribute(bool playModeOnly = true)
        {
            PlayModeOnly = playModeOnly;
            Name = null;
        }

        public ExposeMethodInEditorAttribute(string name)
        {
            PlayModeOnly = true;
            Name = name;
        }

        public ExposeMethodInEditorAttribute(string name, bool playModeOnly)
        {
            PlayModeOnly = playModeOnly;
            Name = name;
        }
    }
}
