using System;
using UnityEngine;

namespace Dordevel.Helpers.Attributes
{
    // Inspector hint: the field is shown read-only (or hidden when hide is set) unless the int field conditionIntField equals conditionIntValue.
    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : PropertyAttribute
    {
        public string conditionIntField;
        public int conditionIntValue;
        public bool hide;
    }
}
