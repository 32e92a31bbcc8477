// Stand-in for FrameworkElement3D (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// A 3D element of the chart. It builds one <see cref="GeometryModel3D"/> (from CreateModel or
    /// from a <see cref="Shape3D"/>), with its material, its centre and the data point it stands for.
    /// In the 2D canvas it serves as the hit area shown over the element under the mouse.
    /// </summary>
    public class FrameworkElement3D : PlotElement
    {
        /// <summary>Centre of the element in view units.</summary>
        protected Point3D _center;
        GeometryModel3D _model;
        Material _material;
        Shape3D _shape;

        public FrameworkElement3D()
        {
        }

        /// <summary>An element whose geometry comes from a 3D shape.</summary>
        public FrameworkElement3D(Shape3D shape)
        {
            _shape = shape;
        }

        /// <summary>Gets or sets the material; defaults to a diffuse material of the fill.</summary>
        public Material Material
        {
            get
            {
                if (_material == null && Fill != null)
                    _material = new DiffuseMaterial(Fill);
                return _material;
            }
            set
            {
                _material = value;
                if (_model != null)
                    _model.Material = value;
            }
        }

        /// <summary>Gets or sets the centre of the element.</summary>
        public Point3D Center
        {
            get { return _center; }
            set { _center = value; }
        }

        /// <summary>The point a label of the element is placed at.</summary>
        internal Point3D LabelCenter
        {
            get { return _center; }
        }

        /// <summary>Gets or sets the transform applied to the mesh once it is built.</summary>
        internal ITransformMesh TransformMesh { get; set; }

        internal bool IsMouseOverInternal { get; set; }

        /// <summary>The model of the element; built on first use.</summary>
        public GeometryModel3D Model
        {
            get
            {
                if (_model == null)
                {
                    _model = CreateModel();
                    if (_model != null && TransformMesh != null)
                        TransformMesh.TransformMesh(_model.Geometry as MeshGeometry3D);
                }
                return _model;
            }
        }

        /// <summary>Builds the model; by default from the element's 3D shape.</summary>
        protected virtual GeometryModel3D CreateModel()
        {
            if (_shape == null)
                return null;
            Geometry3D g = _shape.Geometry;
            if (g == null)
                return null;
            _center = _shape.Center;
            return new GeometryModel3D(g, Material);
        }

        /// <summary>Renders the element's shape from the context.</summary>
        protected override bool Render(RenderContext rc)
        {
            if (_shape != null)
                ((ISupportRender)_shape).a(rc);
            _model = null;
            return true;
        }

        /// <summary>Moves the element's centre to the origin (x, y, z is the centre).</summary>
        protected virtual Transform3D TransformCenter(double x, double y, double z)
        {
            return new TranslateTransform3D(-x, -y, -z);
        }

        /// <summary>Moves the element back from the origin to its centre.</summary>
        protected virtual Transform3D TransformCenterBack(double x, double y, double z)
        {
            return new TranslateTransform3D(x, y, z);
        }

        /// <summary>Takes fill, stroke and material from a shape style.</summary>
        internal void ApplyShapeStyle(ShapeStyle ss)
        {
            if (ss == null)
                return;
            if (ss.Fill != null)
            {
                Fill = ss.Fill;
                Material = new DiffuseMaterial(ss.Fill);
            }
            if (ss.Stroke != null)
                Stroke = ss.Stroke;
        }
    }
}
