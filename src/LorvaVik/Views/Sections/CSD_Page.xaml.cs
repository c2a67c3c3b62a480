/*
 * Shows the CSD model of the BarsVM resolved from the app's Autofac container, using it as the
 * page's binding source.
 */
using App2._710.Units.Econom;
using App2.ContentClassView.View;
using Autofac;
using LorvaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Binding = Xamarin.Forms.Binding;

namespace LorvaVik.Views.Sections
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CSD_Page : ContentPage
	{
		private CSD_model _model;
		/// <summary>
		/// Assigning also replaces BindingContext, so the page's bindings switch to the new model.
		/// </summary>
		public CSD_model model {
			get { return _model; }
			set {
				_model = value;
				BindingContext = _model;
			}
		}

		public CSD_Page()
		{
			InitializeComponent ();
			model = App.container.Resolve<BarsVM> ().CSD;
		}
	}
}
