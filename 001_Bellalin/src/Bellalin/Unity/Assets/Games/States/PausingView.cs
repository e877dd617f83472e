/*
 * Pause popup that labels its commands by localizing their ids. For InGameMenu9 it fills the
 * format placeholder with the localized match mode name.
 */
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Resources;

namespace Bellalin.Unity.Assets.Games.States
{
    public class PausingView : PopupMenu
    {
        private Pausing pausing;

        public PausingView()
        {
        }

        protected override string GetLabelFor(ICommand command)
        {
            if (command.Id != StringId.InGameMenu9)
            {
                return Strings.Localize(command.Id, new object[0]);
            }
            return string.Format(Strings.Localize(StringId.InGameMenu9, new object[0]), Strings.Localize(this.pausing.MatchModeName, new object[0]));
        }

        protected override void OnInitialize()
        {
            // The cast throws if the data context is not a Pausing. It is stored before base
            // initialization, so it is already set if labels are requested during that step.
            this.pausing = (Pausing)base.DataContext;
            base.OnInitialize();
        }
    }
}
