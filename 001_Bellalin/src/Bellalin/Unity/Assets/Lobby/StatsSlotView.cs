/*
 * Fills a lobby stats slot's two text fields once when the view is initialized, then again every
 * frame through OnUpdate. The title is always set. The body shows either the slot's hidden message
 * or one localized "label: value" line per stat definition, in definition order.
 */
using System.Text;
using Bellalin.Common.Models.Lobby;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Resources;
using TMPro;

namespace Bellalin.Unity.Assets.Lobby
{
    /// <summary>
    /// A stats slot: its title, then one line per stat ("label: value" in the stat's format). When
    /// the slot hides its stats (e.g. nothing played yet) its hidden message shows instead.
    /// </summary>
    public class StatsSlotView : SlotViewBase<StatsSlot>
    {
        public TMP_Text TitleText;
        public TMP_Text StatsText;

        protected override void OnInitialize()
        {
            this.SupportsReset = true;
            // Filling the text here means the first frame already shows the slot's text.
            this.OnUpdate();
        }

        protected override void OnUpdate()
        {
            this.TitleText.text = this.DataContext.Title.Localize();

            StringId hidden = this.DataContext.HiddenString;
            // Both Null and CaretPlayer count as "no hidden message", so the stats list is drawn
            // for either of them.
            if (hidden != StringId.Null && hidden != StringId.CaretPlayer)
            {
                // A StringId argument is localized before it goes into the message; any other
                // argument is passed as it is.
                object argument = this.DataContext.HiddenStringArg is StringId
                    ? ((StringId)this.DataContext.HiddenStringArg).Localize()
                    : this.DataContext.HiddenStringArg;
                this.StatsText.text = hidden.Localize(argument);
                return;
            }

            var lines = new StringBuilder();
            foreach (StatValuePair definition in this.DataContext.StatDefinitions)
            {
                // A slot with no stats object shows 0 for every definition.
                int value = this.DataContext.Stats != null ? this.DataContext.Stats.Get(definition.Stat) : 0;
                // The newline goes between lines only, so the text has no trailing line break.
                if (lines.Length > 0)
                {
                    lines.Append('\n');
                }
                lines.Append(definition.Label.Localize());
                lines.Append(": ");
                lines.Append(definition.StatFormat.Localize(value));
            }
            this.StatsText.text = lines.ToString();
        }
    }
}
