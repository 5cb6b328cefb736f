/*
 * Code-behind for the coupon-claimed report page, which only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace InventoryPlus.Views.Reports
{
	public partial class CouponClaimedReport : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector
	{
		public CouponClaimedReport()
		{
			InitializeComponent();
		}
	}
}
