// Stand-in for the third-party inspector add-ons (namespace ThirdParties): attributes that do nothing here.
using System;

namespace ThirdParties
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ToggleButtonsAttribute : Attribute
    {
        public ToggleButtonsAttribute(string trueText = "Yes", string falseText = "No", bool singleButton = false,
            float sizeCompensation = 1f, string trueIcon = "", string falseIcon = "", string backgroundColor = "",
            string falseColor = "", string trueTooltip = "", string falseTooltip = "") { }
    }
}
