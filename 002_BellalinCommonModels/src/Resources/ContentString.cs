namespace Bellalin.Common.Models.Resources
{
    /// <summary>
    /// A text to show: either final text (ValueId is Unknown), a localized string id, or a
    /// localized string id with a plain value as its argument.
    /// </summary>
    public struct ContentString
    {
        public ContentString(string valueString)
            : this(StringId.Unknown, valueString)
        {
        }

        public ContentString(StringId valueId)
            : this(valueId, null)
        {
        }

        public ContentString(StringId valueId, string valueString)
            : this(valueId, valueString, StringId.Unknown, StringId.Unknown, StringId.Unknown)
        {
        }

        private ContentString(StringId valueId, string valueString, StringId altValueString0, StringId altValueString1, StringId altValueString2)
        {
            this.ValueId = valueId;
            this.ValueString = valueString;
            this.AltValueString0 = altValueString0;
            this.AltValueString1 = altValueString1;
            this.AltValueString2 = altValueString2;
        }

        public StringId ValueId { get; private set; }

        public string ValueString { get; private set; }

        public StringId AltValueString0 { get; private set; }

        public StringId AltValueString1 { get; private set; }

        public StringId AltValueString2 { get; private set; }
    }
}
