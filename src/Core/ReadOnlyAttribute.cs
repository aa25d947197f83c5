using System;
using UnityEngine;

namespace Alsanor.Adv5.Core {
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Enum)]
    public class ReadOnlyAttribute : PropertyAttribute {
    }
}
