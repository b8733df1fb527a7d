/*
 * Named collection types for the menu model: lists of submenus, lists of positioned elements, and
 * a map from an integer key to submenu lists, whose Root is the first submenu stored under key 0.
 */
using RadialMenu.Controls.AnimationFramework.Core;
using RadialMenu.Controls.RadialMenu.Models.Dragging;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using RadialMenu.Controls.RadialMenu.Models.Settings;
using System;
using System.Collections.Generic;

namespace RadialMenu.Controls.RadialMenu.Models.Menus
{
    public class Submenus : List<Submenu>
    {
        public Submenus() : base()
        {
        }

    }
    public class UIElements : List<IPositionnedElement>
    {
        public UIElements() : base()
        {

        }

    }
    /// <summary>
    /// Dictionnary&lt;int node_id,Submenus submenus&gt;
    /// </summary>
    public class MenuContents : Dictionary<int, Submenus>
    {
        public Submenu Root
        {
            get
            {
                // Root needs key 0 to be present and to hold at least one submenu. An empty map,
                // or an empty list under key 0, throws instead of returning null.
                if (ContainsKey(0) && this[0].Count > 0)
                {
                    return this[0][0];
                }
                else
                {
                    throw new Exception("No root in menu hierarchy");
                }
            }
        }
        public MenuContents() : base()
        {
        }

    }
}
