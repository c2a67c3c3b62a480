/*
 * Shows a page bound to an ItemPageModel and opens a new finder page whenever a USB or Bluetooth
 * command message arrives.
 */
using System;
using System.ComponentModel;
using Autofac;
using LorvaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorvaVik.Views
{
	// Learn more about making custom code visible in the Xamarin.Forms previewer
	// by visiting https://aka.ms/xamarinforms-previewer
	[DesignTimeVisible(false)]
	public partial class DevItemsPage : ContentPage
	{
		private ItemPageModel  _model;

		public ItemPageModel Model
		{
			get => _model;
			// Assigning Model also resets BindingContext, so the XAML bindings follow whichever
			// model is set.
			set
			{
				_model = value;
				BindingContext = _model;
			}

		}

		public DevItemsPage()
		{
			InitializeComponent ();
			Model = new ItemPageModel();
			// The message name is the enum value's name, so senders must use that exact string and
			// a uint payload, which the handlers ignore.
			MessagingCenter.Subscribe<object, uint>(this,
				EventPoolEnum.EventPoolAllowedEvents.USBCommand.ToString(),
				OnUSBCommand);
			MessagingCenter.Subscribe<object, uint>(this,
				EventPoolEnum.EventPoolAllowedEvents.BlueToothCommand.ToString(),
				OnBlueToothCommand);
		}

		private async void OnUSBCommand(object arg1, uint arg2)
		{
			// Every message pushes a fresh page instance, so repeated messages stack duplicate
			// pages.
			await Navigation.PushAsync(new USBFinder());
		}

		private async void OnBlueToothCommand(object arg1, uint arg2)
		{
			await Navigation.PushAsync(new BlueToothFinder());
		}
	}
}
