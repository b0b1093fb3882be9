// Stand-in for Odin Inspector (Sirenix.OdinInspector): editor attributes that do nothing here.
using System;

namespace Sirenix.OdinInspector
{
    public enum Units { Millisecond, Second, Meter, Fps }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class UnitAttribute : Attribute { public UnitAttribute(Units unit) { } public UnitAttribute(Units base_, Units display) { } }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class RequiredListLengthAttribute : Attribute { public RequiredListLengthAttribute(int length) { } }
}
