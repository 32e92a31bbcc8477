// Stand-in for AxisPlane (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// An axis of the 3D plot box: maps the axis range onto [-Extension, Extension], gives the
    /// grid line offsets of its major units and holds the flat model that draws the axis line.
    /// </summary>
    internal class AxisPlane : IAxis
    {
        readonly Axis _axis;
        readonly View _view;
        readonly AxisType _type;
        Plane _plane;
        double _min = double.NaN, _max = double.NaN;
        object[] _labels;
        double[] _labelValues;

        public AxisPlane(Axis axis, View view, AxisType type)
        {
            _axis = axis;
            _view = view;
            _type = type;
            Extension = 1;
            AxisSize = 0.2;
            Koef = 1;
        }

        /// <summary>The chart axis this plane shows.</summary>
        public Axis Axis
        {
            get { return _axis; }
        }

        public AxisType AxisType
        {
            get { return _type; }
        }

        public C1Chart Chart { get; set; }

        /// <summary>Half length of the axis in view units.</summary>
        public double Extension { get; set; }

        /// <summary>Thickness of the axis model.</summary>
        public double AxisSize { get; set; }

        /// <summary>Scale of the labels against the view.</summary>
        public double Koef { get; set; }

        public Visibility Visibility
        {
            get { return Visible ? Visibility.Visible : Visibility.Hidden; }
        }

        public double Min
        {
            get { return _min; }
            set { _min = value; _plane = null; }
        }

        public double Max
        {
            get { return _max; }
            set { _max = value; _plane = null; }
        }

        public bool Visible
        {
            get { return _axis == null || _axis.Visible; }
            set { if (_axis != null) _axis.Visible = value; }
        }

        public string AnnoFormat
        {
            get { return _axis != null ? _axis.AnnoFormat : null; }
        }

        public double MajorUnit
        {
            get { return _axis != null ? _axis.MajorUnit : double.NaN; }
        }

        public double LogBase
        {
            get { return _axis != null ? _axis.LogBase : double.NaN; }
        }

        public bool IsTime
        {
            get { return _axis != null && _axis.IsTime; }
        }

        public string FormatAnnotation(object value)
        {
            return _axis != null ? _axis.FormatAnnotation(value) : Convert.ToString(value);
        }

        public int GetMajorCount()
        {
            return _axis != null ? _axis.GetMajorCount() : 10;
        }

        public void SetItemLabels(double[] values, object[] labels)
        {
            _labelValues = values;
            _labels = labels;
        }

        /// <summary>Maps a data value onto the axis: Min to -Extension, Max to +Extension.</summary>
        public double DataToPlotDirect(double value)
        {
            if (double.IsNaN(_min) || double.IsNaN(_max) || _max == _min)
                return 0;
            return -Extension + 2 * Extension * (value - _min) / (_max - _min);
        }

        /// <summary>Takes the fixed range of the chart axis, if any.</summary>
        public void InitValueRange()
        {
            _min = _axis != null ? _axis.Min : double.NaN;
            _max = _axis != null ? _axis.Max : double.NaN;
        }

        /// <summary>Hands the range in use back to the chart axis.</summary>
        public void ApplyValueRange()
        {
            if (_axis != null)
            {
                _axis.DataMin = _min;
                _axis.DataMax = _max;
            }
        }

        public void ClearCache()
        {
            _plane = null;
        }

        public void InitUnits()
        {
            _labels = null;
            _labelValues = null;
        }

        /// <summary>Sets the item labels: one label a unit from 0.</summary>
        public void SetLabels(object[] labels)
        {
            if (labels == null)
                return;
            var values = new double[labels.Length];
            for (int i = 0; i < values.Length; i++)
                values[i] = i;
            SetItemLabels(values, labels);
        }

        /// <summary>Computes the labels when none were set.</summary>
        public void GetUnits()
        {
            if (_labels == null && !double.IsNaN(_min) && !double.IsNaN(_max))
            {
                var v = ValueLabels.Create(_min, _max, this);
                SetItemLabels(v.ValuesList, v.DisplayValue);
            }
        }

        /// <summary>Turns the tick labels towards the camera; the plain axis keeps them as they are.</summary>
        public void CheckTicks(Matrix3D transform, Point3D cameraPosition)
        {
        }

        /// <summary>Offsets of the grid lines from the low end of the axis, in view units.</summary>
        public double[] GetGridLines()
        {
            GetUnits();
            if (_labelValues == null || double.IsNaN(_min) || double.IsNaN(_max) || _max == _min)
                return null;
            var res = new double[_labelValues.Length];
            for (int i = 0; i < res.Length; i++)
                res[i] = DataToPlotDirect(_labelValues[i]) + Extension;
            return res;
        }

        /// <summary>The flat model that draws the axis along the low edge of the box.</summary>
        public Plane AxPlane
        {
            get
            {
                if (_plane == null)
                {
                    double x = _view.AxisX.Extension, y = _view.AxisY.Extension, z = _view.AxisZ.Extension;
                    double t = 0.02 * AxisSize;
                    Brush b = (_axis != null ? _axis.Foreground : null) ?? Brushes.Black;
                    Material m = new DiffuseMaterial(b);
                    switch (_type)
                    {
                        case AxisType.X:
                            _plane = new Plane(new Point3D(-x, -y, z), new Point3D(x, -y, z), new Point3D(x, -y - t, z), new Point3D(-x, -y - t, z), m);
                            break;
                        case AxisType.Y:
                            _plane = new Plane(new Point3D(-x - t, y, z), new Point3D(-x, y, z), new Point3D(-x, -y, z), new Point3D(-x - t, -y, z), m);
                            break;
                        default:
                            _plane = new Plane(new Point3D(x, -y, -z), new Point3D(x, -y, z), new Point3D(x, -y - t, z), new Point3D(x, -y - t, -z), m);
                            break;
                    }
                    _plane.BackMaterial = m;
                }
                return _plane;
            }
        }
    }
}
