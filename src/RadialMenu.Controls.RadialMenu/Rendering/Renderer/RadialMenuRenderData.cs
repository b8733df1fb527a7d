using System.Collections.Generic;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using RadialMenu.Settings;

namespace RadialMenu.Controls.RadialMenu.Rendering.Renderer;

/// <summary>
/// What the radial menu renderer draws: the menu's submenus by level, the positioned UI elements (the central circle) and the shadow.
/// </summary>
public record RadialMenuRenderData(MenuContents Menu, List<IPositionnedElement> UIElements, ShadowSettings? Shadow);
