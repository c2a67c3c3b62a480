/*
 * Xamarin.Forms view whose undo and redo buttons pass the request to the IntContent object set as
 * its BindingContext.
 */
using App2.ViewModels;
using System;
using Termostat.ContentClasess;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App2.ContentClassView.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtintTextBox : ContentView
    {
        public ExtintTextBox()
        {
            // Loads the compiled XAML layout.
            InitializeComponent();
        }
        /// <summary>
        /// The cast throws if BindingContext is not an IntContent, and a null BindingContext throws
        /// on the call; Redo below works the same way.
        /// </summary>
        void UndoButton_Click(object sender, System.EventArgs e)
        {
            ((IntContent)this.BindingContext).Undo();
        }
        void RedoButton_Click(object sender, System.EventArgs e)
        {
            ((IntContent)this.BindingContext).Redo();
        }

        private void This_BindingContextChanged(object sender, System.EventArgs e)
        {

        }

        private void EnText_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}
