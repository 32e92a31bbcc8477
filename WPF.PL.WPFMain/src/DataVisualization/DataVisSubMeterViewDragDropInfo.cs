/*
 * Carries a sub-meter view and a parameter set through a drag-and-drop event, with the tag views
 * derived from that set by ParmSetItem.GetTagViews at construction.
 */
using System.Collections.Generic;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
	public class DataVisSubMeterViewDragDropInfo
	{
		public DataVisSubMeterViewDragDropInfo(DataVisSubMeterView submeterview, ParmSetItem psi)
		{
			this.SubMeterView = submeterview;
			this.TagViews = ParmSetItem.GetTagViews(psi);
			this.ParmSet = psi;
		}
		public DataVisSubMeterView SubMeterView { get; set; }

		public ParmSetItem ParmSet { get; set; }
		public List<TagView> TagViews { get; set; }
	}
}
