/*
 * Builds the print preview for one job. UpdateView<T> resolves a WorkDetail, or a work number
 * string, to a job. It then either loads the stored layout through MVVMControl or uses
 * InvoiceSkinView, binds that skin's model to the job and wraps its view in a DocumentElement for
 * a new PrintPreViewModel. OnIdle copies the skin's HasChanged into ApplyData, and Apply calls the
 * skin's Save before the base handling.
 */
using System;
using System.Linq;
using System.Windows;
using DatabaseInterface;
using QuaraRex.Document.DefaultPreviewSkin;
using QuaraRex.Model;
using NNPrinter;
using CynoRel;
using CynoRel.Script;
using TallaRio;

namespace QuaraRex.Views.VehicleRepair {
	/// <summary>
	/// Print preview for one job, built from the layout named "InvoiceSkin" (else the default
	/// InvoiceSkinView); Apply saves edits made in that layout.
	/// </summary>
	public class VehicleRepairInvoiceViewModel : WindowViewModel {
		private MVVMControl _mVVMcontrol;
		private ISkinViewModel _skinViewModel;

		public VehicleRepairInvoiceViewModel() {
		}

		protected override void OnWindowLoaded(object sender, RoutedEventArgs e) {
			base.OnWindowLoaded(sender, e);
		}

		protected override void OnIdle(object sender, EventArgs e) {
			base.OnIdle(sender, e);

			// Until UpdateView has produced a skin model, ApplyData keeps its current value.
			if( this._skinViewModel == null ) {
				return;
			}

			this.ApplyData = this._skinViewModel.HasChanged;
		}

		/// <summary>
		/// Unlike the details window, this never consults the base check; only the skin's change
		/// state counts.
		/// </summary>
		protected override bool ApplyCanExecute( object parameter ) {
			return this.ApplyData;
		}

		protected override void ApplyExecute( object parameter ) {
			this._skinViewModel.Save();
			base.ApplyExecute(parameter);
		}

		/// <summary>
		/// Any item that is neither a WorkDetail nor a string, or a work number with no stored job,
		/// returns early and leaves any earlier preview in place.
		/// </summary>
		public override void UpdateView<T>(T item) {
			WorkDetail workItem = item as WorkDetail;
			if( item is string ) {
				workItem = DatabaseFactory.Model<WorkDetails>().Data.FirstOrDefault(x => x.WorkNumber == item.ToString());
			}

			if( workItem == null ) {
				return;
			}

			this.DataModel = new PrintPreViewModel();
			SkinLayout skinLayout = DatabaseFactory.Model<SkinLayouts>().Data.FirstOrDefault(x => x.Name == "InvoiceSkin");
			// Without the layout the default invoice preview (InvoiceSkinView) is the skin.
			if( skinLayout == null ) {
				InvoiceSkinView invoiceSkinView = new InvoiceSkinView();
				invoiceSkinView.DataModel.UpdateView(workItem);
				this._skinViewModel = invoiceSkinView.DataModel;
				this.DataModel.UpdateView(PageLayout.A4s, 90, new DocumentElement(invoiceSkinView));
				return;
			}

			this._mVVMcontrol = new MVVMControl(skinLayout);
			this._mVVMcontrol.Model.GetControl();
			this._mVVMcontrol.ViewModel.UpdateView(workItem);
			// If the layout's control is not an ISkinViewModel, the cast yields null and OnIdle
			// then leaves ApplyData unchanged.
			this._skinViewModel = this._mVVMcontrol.Model.Control as ISkinViewModel;

			this.DataModel.UpdateView(PageLayout.A4s, 90, new DocumentElement(this._mVVMcontrol.View));
		}

		public object SelectedPrinter {
			get { return this.GetValue<object>(); }
			set { this.SetValue(value); }
		}

		public PrintPreViewModel DataModel {
			get { return this.GetValue<PrintPreViewModel>(); }
			set { this.SetValue(value); }
		}
	}
}
