/*
 * Builds short text labels for menu segments and submenus, as used in log lines. GetSubmenuLabel
 * reuses GetSegmentLabel to describe a submenu's parent.
 */
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;

namespace RadialMenu.Controls.RadialMenu.Utilities
{
    public static class ComponentInfo
    {
        public static string GetSegmentLabel(IElement segment)
        {
            if (segment == null) { return "null"; }

            if (segment is MenuItem item && item.Contents != null)
            {
                char label = item.Contents.Label;
                // A blank label is shown as a dash, so a segment labelled ' ' with ID 7 gives
                // '-'(7).
                return label == ' ' ? $"'-'({segment.ID})" : $"'{label}'({segment.ID})";
            }
            else
            {
                return segment.ID.ToString();
            }
        }
        public static string GetSubmenuLabel(IContainer submenu)
        {
            if (submenu == null) { return "null"; }

            string lvl = $"Level{submenu.Level}";
            string par = submenu.Parent != null ? $"Parent:{GetSegmentLabel(submenu.Parent)}" : "NoParent";
            string cln = submenu.IsCloned ? "CLONED" : "ORIGINAL";

            // Example: a level-2 clone with no parent gives Level2-NoParent-CLONED.
            return $"{lvl}-{par}-{cln}";
        }
    }
}
