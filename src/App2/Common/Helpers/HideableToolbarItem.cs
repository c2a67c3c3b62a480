using Xamarin.Forms;

namespace App2.Common.Helpers
{
    /// <summary>
    /// A toolbar item that can be hidden: IsVisible takes it out of its page's ToolbarItems and
    /// puts it back. Parent names that page.
    /// </summary>
    public class HideableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(HideableToolbarItem), true, propertyChanged: OnIsVisibleChanged);

        Page page;

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is Page parent) page = parent;
        }

        static void OnIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var item = (HideableToolbarItem)bindable;
            if (item.page == null) return;
            var items = item.page.ToolbarItems;
            if ((bool)newValue && !items.Contains(item))
                items.Add(item);
            else if (!(bool)newValue)
                items.Remove(item);
        }
    }
}
