/*
 * A Xamarin.Forms view with no members beyond an empty constructor.
 */
using Xamarin.Forms;

namespace App2.Controls
{
    public class ToolTipView : View
    {
        public ToolTipView()
        {

        }
    }
}
