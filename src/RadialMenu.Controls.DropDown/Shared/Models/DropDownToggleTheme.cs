/*
 * Toggle geometry values whose setters go through SetField. DropdownToggleControl listens to this
 * object's PropertyChanged: any change repaints, and a CornerRadius change also reconfigures the
 * shadow.
 */
using RadialMenu.Controls.Base.Core;

namespace RadialMenu.Controls.DropDown.Shared.Models
{
    public class DropDownToggleTheme : BasePropertyEventNotifier
    {
        private float _cornerRadius = 6f;
        private float _paddingHorizontal = 10f;
        private float _arrowSize = 6f;

        public float CornerRadius
        {
            get => _cornerRadius;
            set => SetField(ref _cornerRadius, value);
        }

        public float PaddingHorizontal
        {
            get => _paddingHorizontal;
            set => SetField(ref _paddingHorizontal, value);
        }

        public float ArrowSize 
        { 
            get => _arrowSize; 
            set => SetField(ref _arrowSize, value); 
        }
    }
}
