/*
 * Abstract theme holding the colours, text size, shadow settings, opacities and fade duration that
 * UI elements read. Every setter goes through SetField, so listeners get PropertyChanged with the
 * property's name, and only when the value actually changes.
 */
using System.ComponentModel;
using RadialMenu.Controls.Base.Core;
using Color = Eto.Drawing.Color;

namespace RadialMenu.Controls.Base.Models
{
    public abstract class BaseUITheme : BasePropertyEventNotifier, INotifyPropertyChanged
    {
        /// <summary>
        /// Colours are parsed from CSS-style rgba strings when each theme instance is created.
        /// </summary>
        private Color _backgroundColor = Color.Parse("rgba(197, 197, 197, 1)");
        public Color BackgroundColor
        {
            get => _backgroundColor;
            // The name is passed explicitly with nameof, so the raised name does not depend on
            // CallerMemberName.
            set => SetField(ref _backgroundColor, value, nameof(BackgroundColor));
        }
    
        private Color _hoverBackgroundColor = Color.Parse("rgba(249, 249, 249, 1)");
        public Color HoverBackgroundColor
        {
            get => _hoverBackgroundColor;
            set => SetField(ref _hoverBackgroundColor, value, nameof(HoverBackgroundColor));
        }
    
        /// <summary>
        /// In these rgba strings alpha is a fraction from 0 to 1, so this disabled fill is partly
        /// transparent.
        /// </summary>
        private Color _disabledBackgroundColor = Color.Parse("rgba(84, 84, 84, 0.4)");
        public Color DisabledBackgroundColor
        {
            get => _disabledBackgroundColor;
            set => SetField(ref _disabledBackgroundColor, value, nameof(DisabledBackgroundColor));
        }
    
        private Color _textColor = Eto.Drawing.Colors.Black;
        public Color TextColor
        {
            get => _textColor;
            set => SetField(ref _textColor, value, nameof(TextColor));
        }

        /// <summary>
        /// The disabled text colour is black with partial alpha, so it fades against whatever lies
        /// behind it, not against a fixed grey.
        /// </summary>
        private Color _disabledTextColor = Color.Parse("rgba(0, 0, 0, 0.44)");
        public Color DisabledTextColor
        {
            get => _disabledTextColor;
            set => SetField(ref _disabledTextColor, value, nameof(DisabledTextColor));
        }
     
        private float _textSize = 10;
        public float TextSize
        {
            get => _textSize;
            set => SetField(ref _textSize, value, nameof(TextSize));
        }

        /// <summary>
        /// The shadow colour carries its own alpha, which sets how dark the shadow is independently
        /// of the offsets and blur below.
        /// </summary>
        private Color _shadowColor = Color.Parse("rgba(76, 76, 76, 0.52)");
        public Color ShadowColor
        {
            get => _shadowColor;
            set => SetField(ref _shadowColor, value, nameof(ShadowColor));
        }
    
        private int _shadowOffsetX = 3;
        public int ShadowOffsetX
        {
            get => _shadowOffsetX;
            set => SetField(ref _shadowOffsetX, value, nameof(ShadowOffsetX));
        }
    
        private int _shadowOffsetY = 3;
        public int ShadowOffsetY
        {
            get => _shadowOffsetY;
            set => SetField(ref _shadowOffsetY, value, nameof(ShadowOffsetY));
        }
    
        private int _shadowBlur = 3;
        public int ShadowBlur
        {
            get => _shadowBlur;
            set => SetField(ref _shadowBlur, value, nameof(ShadowBlur));
        }
        
        /// <summary>
        /// DefaultOpacity and MaxOpacity are 0-255 alpha values. AnimatedUIModel blends between
        /// them by hover intensity, so with both at 200 hovering does not change opacity, only the
        /// fill colour.
        /// </summary>
        private int _defaultOpacity = 200;
        public int DefaultOpacity
        {
            get => _defaultOpacity;
            set => SetField(ref _defaultOpacity, value, nameof(DefaultOpacity));
        }
    
        private int _maxOpacity = 200;
        public int MaxOpacity
        {
            get => _maxOpacity;
            set => SetField(ref _maxOpacity, value, nameof(MaxOpacity));
        }
    
        /// <summary>
        /// Passed unchanged to StartAnimation as the hover fade duration.
        /// </summary>
        private int _fadeDuration = 150;
        public int FadeDuration
        {
            get => _fadeDuration;
            set => SetField(ref _fadeDuration, value, nameof(FadeDuration));
        }
    }
}
