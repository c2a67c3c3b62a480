/*
 * Xamarin.Forms page that takes the Smsm model from the container-resolved BarsVM and uses it as
 * the page's binding context.
 */
using App2.ContentClassView.View;
using Autofac;
using LorvaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorvaVik.Views.Sections
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SMS_ManagementPage : ContentPage
	{
		private smsmModel _model;
		public smsmModel model
		{
			get { return _model; }
			set
			{
				_model = value;
				// Every assignment of model also rebinds the page, so XAML bindings follow
				// whichever object was set last.
				BindingContext = _model;
			}
		}

		public SMS_ManagementPage()
		{
			InitializeComponent();
			model = App.container.Resolve<BarsVM>().Smsm;
		}	
	}
}
