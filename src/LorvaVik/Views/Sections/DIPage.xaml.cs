/*
 * Builds a Xamarin.Forms page whose bindings target the DI property of a BarsVM resolved from
 * App.container when the page is constructed.
 */
using Autofac;
using LorvaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorvaVik.Views.Sections {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DIPage : ContentPage {
        private DIVMModel _model;
        public DIVMModel model {
            set {
                this._model = value;
                // Assigning model also swaps the binding context, so the XAML bindings follow the
                // new object.
                BindingContext = _model;
            }
            get => (_model);
        }

        public DIPage() {
            InitializeComponent();

            model = App.container.Resolve<BarsVM>().DI;
        }

    }
}
