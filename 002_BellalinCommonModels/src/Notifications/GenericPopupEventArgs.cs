/*
 * Carries a user id, a popup type, a title string id and a message to event handlers; the
 * properties are set only by the constructors.
 */
using System;
using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Notifications
{
    public sealed class GenericPopupEventArgs : EventArgs
    {
        public GenericPopupEventArgs(ulong userId, GenericPopupType genericPopupType, StringId title, ContentString message)
        {
            UserId = userId;
            GenericPopupType = genericPopupType;
            Title = title;
            Message = message;
        }

        /// <summary>
        /// Wraps a plain StringId message in a ContentString so both constructors expose the
        /// message as the same type.
        /// </summary>
        public GenericPopupEventArgs(ulong userId, GenericPopupType genericPopupType, StringId title, StringId message)
        {
            UserId = userId;
            GenericPopupType = genericPopupType;
            Title = title;
            Message = new ContentString(message);
        }

        public ulong UserId { get; private set; }

        public GenericPopupType GenericPopupType { get; private set; }

        public StringId Title { get; private set; }

        public ContentString Message { get; private set; }
    }
}
