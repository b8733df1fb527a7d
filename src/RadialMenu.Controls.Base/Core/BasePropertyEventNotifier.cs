/*
 * Base for observable objects. SetField stores a value and raises PropertyChanged only when the
 * value differs by Equals, and reports whether it changed. The property name defaults to the
 * calling member.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RadialMenu.Controls.Base.Core
{
    public class BasePropertyEventNotifier
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (Equals(field, value))
                return false;
            
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
