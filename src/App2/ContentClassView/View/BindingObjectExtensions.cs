/*
 * Reads the Binding set on a bindable property, and that binding's expression object, by
 * reflecting over non-public Xamarin.Forms members.
 */
using System.Reflection;
using Xamarin.Forms;

namespace App2.ContentClassView.View
{
    public static class BindingObjectExtensions
    {
        public static Binding GetBinding(this BindableObject self, BindableProperty property)
        {
            MethodInfo getContext = typeof(BindableObject).GetTypeInfo().GetDeclaredMethod("GetContext");
            // Each null-conditional step returns null instead of throwing when a member is missing
            // or the property has no context.
            object ctx = getContext?.Invoke(self, new object[] { property });
            FieldInfo bindingField = ctx?.GetType().GetTypeInfo().GetDeclaredField("Binding");
            object bindingValue = bindingField?.GetValue(ctx);
            return bindingValue as Binding;
        }

        public static object GetBindingExpression(this Binding self)
        {
            // Gives null when self is null or lacks this field.
            var field = self?.GetType().GetTypeInfo().GetDeclaredField("_expression");
            return field?.GetValue(self);
        }
    }
}
