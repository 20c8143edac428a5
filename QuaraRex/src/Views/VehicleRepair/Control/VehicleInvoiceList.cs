/*
 * Holds the invoice rows of one job and keeps running net and VAT totals for them. Rows come from
 * the store by work number or through Add, and each row is wired to RefreshView, which recomputes
 * the totals from every row and passes them to UpdateView. Save and Remove write through the
 * WorkDetails model and then start a reload of that model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseInterface;
using QuaraRex.Model;

namespace QuaraRex.Views.VehicleRepair.Control {
	public class VehicleInvoiceList : List<VehicleInvoiceItem> {
		private WorkDetails _workDetailDB;

		public VehicleInvoiceList() {
			this.TotalUnitPrice = 0.0;
			this.VATValue = 0.0;
			this._workDetailDB = DatabaseFactory.Model<WorkDetails>();
		}

		/// <summary>
		/// A null or empty work number gives an empty list with zero totals. UpdateView is still
		/// unset while this runs, because the object initializer runs after the constructor, so
		/// loading fires no callback.
		/// </summary>
		public VehicleInvoiceList( string workNumber, Action<VehicleInvoiceItem> removeRow ) : this() {
			if( string.IsNullOrEmpty(workNumber) ) {
				return;
			}

			foreach( WorkDetail workItem in this._workDetailDB.Data.Where(x => x.WorkNumber == workNumber) ) {
				this.Add(workItem, removeRow);
			}
		}

		#region Properties
		public Action<VehicleInvoiceList> UpdateView { get; set; }

		public bool HasChanged => this.Any(x => x.HasChanged);

		public double TotalUnitPrice { get; private set; }

		public double Total => Math.Round(this.TotalUnitPrice + this.VATValue, 2);
		public double VATValue { get; private set; }
		#endregion

		/// <summary>
		/// A row with no work number is given a new one and stored at once, so it has an ID. DQty
		/// is used as the quantity unless it is zero, in which case Qty is used.
		/// </summary>
		public WorkDetail Add( WorkDetail workItem, Action<VehicleInvoiceItem> removeRow ) {
			if( string.IsNullOrEmpty(workItem.WorkNumber) ) {
				workItem.WorkNumber = this._workDetailDB.NewWorkNumberRef();
				workItem.ID = this._workDetailDB.SetItem(workItem);
				DatabaseFactory.Model<WorkDetails>().GetItemAsync();
			}

			this.IncrementPrice(workItem.UnitPrice, workItem.DQty == 0 ? workItem.Qty : workItem.DQty, workItem.VAT);

			base.Add(new VehicleInvoiceItem(workItem) {
				RefreshView = this.RefreshView,
				RemoveRow = removeRow,
			});

			return this.Last().WorkItem;
		}

		public void RefreshView( VehicleInvoiceItem invoiceItem ) {
			this.TotalUnitPrice = 0;
			this.VATValue = 0.0;
			foreach( VehicleInvoiceItem item in this ) {
				this.IncrementPrice(item.UnitPriceDouble(), item.DQTY, item.VatDouble());
			}

			this.UpdateView?.Invoke(this);
		}

		/// <summary>
		/// Every row is stamped with the given work number and stored, and the ID returned by
		/// SetItem is kept. The method returns false for an empty list.
		/// </summary>
		public bool Save( WorkDetail workItem ) {
			foreach( VehicleInvoiceItem item in this ) {
				item.WorkItem.WorkNumber = workItem.WorkNumber;
				item.WorkItem.ID = this._workDetailDB.SetItem(item.NewWorkDetail(workItem));
			}

			DatabaseFactory.Model<WorkDetails>().GetItemAsync();

			return this.Count > 0;
		}

		/// <summary>
		/// This deletes only the stored record by ID; the row stays in the list until the caller
		/// removes it.
		/// </summary>
		public void Remove( WorkDetail workItem ) {
			this._workDetailDB.DeleteItem(workItem.ID);
			DatabaseFactory.Model<WorkDetails>().GetItemAsync();
		}

		/// <summary>
		/// With unitPrice 10, qty 3 and vat 20, the net total grows by 30 and VAT grows by 6, so
		/// Total is 36. A VAT of zero or less adds no VAT.
		/// </summary>
		private void IncrementPrice( double unitPrice, double qty, double vat ) {
			double extended = unitPrice * qty;
			this.TotalUnitPrice += extended;

			if( vat > 0.0 ) {
				this.VATValue += extended * vat / 100.0;
			}
		}
	}
}
