/*
 * Event data giving the numeric id of a user and the kind of generic popup they cancelled, both
 * fixed at construction.
 */
using Bellalin.Common.Models.Notifications;
using System;

namespace Bellalin.Common.Models.Notifications
{
    public sealed class GenericPopupCancelledEventArgs : EventArgs
    {
        public GenericPopupCancelledEventArgs(ulong userId, GenericPopupType genericPopupType)
        {
            UserId = userId;
            GenericPopupType = genericPopupType;
        }

        public ulong UserId { get; private set; }

        public GenericPopupType GenericPopupType { get; private set; }
    }
}
