namespace C1.WPF.C1Chart
{
	/// <summary>
	/// Represents the collection of axes, which are contained in the 
	/// <see cref="ChartView"/>.
	/// </summary>
	public class AxisCollection : System.Collections.ObjectModel.Collection<Axis>
	{
		private ChartView _view;
		internal ChartView View
		{
			get
			{
				return _view;
			}
			set
			{
				_view = value;
			}
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="AxisCollection"/> 
		/// class.
		/// </summary>
		public AxisCollection()
		{
		}

		/// <summary>
		/// Gets the <see cref="Axis"/> given by its name.
		/// </summary>
		/// <param name="name">Name of the axis.</param>
		public Axis this[string name]
		{
			get
			{
				foreach (Axis a in this)
				{
					if (a.Name == name)
					{
						return a;
					}
				}
				return null;
			}
		}

		protected override void InsertItem(int index, Axis item)
		{
			base.InsertItem(index, item);
			_view.AddAxisView(item);
			ChartViewport2D nd = _view.ViewElement as ChartViewport2D;
			if (nd != null)
				nd.AddAxisView(item);
			Changed();
		}

		protected override void RemoveItem(int index)
		{
			if (index < 2)
			{
				return;
			}
			ChartViewport2D nd = _view.ViewElement as ChartViewport2D;
			if (nd != null)
			{
				Axis a = this[index];
				nd.RemoveAxisView(a);
			}
			_view.RemoveAxisView(this[index]);
			base.RemoveItem(index);
			Changed();
		}

		protected override void ClearItems()
		{
			while (this.Count > 2)
			{
				RemoveItem(this.Count - 1);
			}
		}

		private void Changed()
		{
			if (_view.Chart != null)
			{
				_view.Chart._needLayout = true;
				_view.Chart.InvalidateLayout();
			}
		}
	}
}
