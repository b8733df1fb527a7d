/*
 * Lets a UI element copy itself under a new ID and later take state back from another instance.
 */
using System;

namespace RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces
{
    public interface IClonable<TSelf> where TSelf : IUIElement
    {
        TSelf Clone(Guid newGuid);

        void RestoreStateFrom(TSelf fromInstance);
    }
}
