/*
 * Method attribute naming the popup scene root that a screenshot method opens and how many seconds
 * to wait before capture, defaulting to 2; at most one is allowed per method.
 */
using System;
using System.ComponentModel;

namespace Alsanor.Adv5.Testing
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    [DisplayName("Screenshot")]
    public class Screenshot : Attribute
    {
        public Screenshot(Type type, float duration = 2.0f)
        {
            SceneRootType = type;
            Duration = duration;
        }
        
        public Type SceneRootType { get; private set; }
        public float Duration { get; private set; }
    }
}
