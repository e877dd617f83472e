namespace Bellalin.Common.Models.Resources
{
    /// <summary>
    /// A localized string id with the arguments that fill it.
    /// </summary>
    public class StringDescription : IStringDescription
    {
        public StringDescription(StringId stringId, params object[] arguments)
        {
            this.StringId = stringId;
            this.Arguments = arguments;
        }

        public StringId StringId { get; private set; }

        public object[] Arguments { get; private set; }

        /// <summary>Set when the text changed, until a view has redrawn it.</summary>
        public bool IsDirty { get; set; }
    }
}
