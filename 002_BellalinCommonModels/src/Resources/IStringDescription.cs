namespace Bellalin.Common.Models.Resources
{
    /// <summary>
    /// A localized string id with the arguments that fill it.
    /// </summary>
    public interface IStringDescription
    {
        StringId StringId { get; }

        object[] Arguments { get; }

        /// <summary>Set when the text changed, until a view has redrawn it.</summary>
        bool IsDirty { get; set; }
    }
}
