/*
 * Builds a triangle mesh for a ring-shaped 3D pie slice, a slice with a hole, as a flat list of
 * vertices that are not shared. CreateMeshInfo samples the slice's arc at evenly spaced angles.
 * For each span between two neighbouring angles it emits a bottom face, a top face, an outer wall
 * and an inner wall. The first and last spans also close the slice with radial end caps. Triangle
 * indices simply number the vertices in order, and CreateGeometry turns the result into a WPF
 * MeshGeometry3D.
 */
namespace C1.WPF.C1Chart
{
    using System.Windows;
    using System.Windows.Media.Media3D;

    internal class PieMesh2
    {
        /// <summary>
        /// Angular resolution for a full circle; a slice gets sample angles in proportion to its
        /// share of 360 degrees.
        /// </summary>
        static int segmentsPerCircle = 180;

        public static MeshInfo CreateMeshInfo(PieInfo pie)
        {
            MeshInfo meshInfo = default(MeshInfo);
            double sweep = pie.Sweep;
            double angle = pie.Angle;
            double height = pie.Height;
            double radius = pie.RadiusX;
            // pie.InnerRadius is a fraction of the outer radius, so 0.5 with a radius of 0.4 gives
            // a hole of radius 0.2. Only RadiusX is read, so the ring is circular.
            double innerRadius = radius * pie.InnerRadius;
            Point3D center = new Point3D(pie.Center.X, pie.Center.Y, 0);
            // Example: a 90 degree sweep gives 90 / 360 * 180 = 45 sample angles. The sign of the
            // sweep is dropped here and kept in step instead.
            int segments = (int)System.Math.Round(System.Math.Abs(sweep) / 360 * segmentsPerCircle);
            // At least two sample angles are needed so that there is one span and the division by
            // segments - 1 below is never by zero. A zero sweep therefore yields one degenerate
            // span.
            if (segments < 2)
            {
                segments = 2;
            }
            // Step between sample angles in degrees, signed like the sweep. With 45 samples over
            // 90 degrees it is 90 / 44, about 2.05 degrees, and the last sample lands exactly on
            // angle + sweep.
            double step = sweep / (segments - 1);
            // The slab is centred on Z = 0 and spans height in total, half below and half above.
            double halfHeight = 0.5 * height;
            double startAngle = angle;
            // Sizes both arrays at 24 vertices per segment. The loop writes 24 per span between
            // adjacent samples, plus six for each of the two end caps.
            int count = segments * 24;
            Point3D[] positions = new Point3D[count];
            Point[] texCoords = new Point[count];
            int index = 0;
            int seg;
            double angle1, cos1, sin1, outerX1, outerY1, innerX1, innerY1;
            Point outerTex1, innerTex1;
            double angle2, cos2, sin2, outerX2, outerY2, innerX2, innerY2;
            Point outerTex2, innerTex2;

            // Each pass covers the span from sample seg to seg + 1 and computes both edges afresh
            // rather than carrying the second edge over.
            for (seg = 0; seg < segments - 1; seg++)
            {
                angle1 = (startAngle + step * seg) * MathConsts.deg2rad;
                cos1 = System.Math.Cos(angle1);
                sin1 = System.Math.Sin(angle1);
                outerX1 = center.X + (radius * cos1);
                outerY1 = center.Y + (radius * sin1);
                innerX1 = center.X + (innerRadius * cos1);
                innerY1 = center.Y + (innerRadius * sin1);
                // Texture coordinates map the outer circle onto a circle of radius 0.5 centred in
                // the unit square, and the inner edge onto a circle scaled by InnerRadius. A
                // texture is therefore laid on the slice as it would be on the full disc.
                outerTex1 = new Point(0.5 + 0.5 * cos1, 0.5 + 0.5 * sin1);
                innerTex1 = new Point(0.5 + pie.InnerRadius * 0.5 * cos1, 0.5 + pie.InnerRadius * 0.5 * sin1);
                angle2 = (startAngle + step * (seg + 1)) * MathConsts.deg2rad;
                cos2 = System.Math.Cos(angle2);
                sin2 = System.Math.Sin(angle2);
                outerX2 = center.X + (radius * cos2);
                outerY2 = center.Y + (radius * sin2);
                innerX2 = center.X + (innerRadius * cos2);
                innerY2 = center.Y + (innerRadius * sin2);
                outerTex2 = new Point(0.5 + 0.5 * cos2, 0.5 + 0.5 * sin2);
                innerTex2 = new Point(0.5 + pie.InnerRadius * 0.5 * cos2, 0.5 + pie.InnerRadius * 0.5 * sin2);

                // Bottom face at Z = -halfHeight: two triangles forming the quad between the inner
                // and outer edges of this span.
                texCoords[index] = innerTex1;
                positions[index++] = new Point3D(innerX1, innerY1, center.Z - halfHeight);
                texCoords[index] = outerTex2;
                positions[index++] = new Point3D(outerX2, outerY2, center.Z - halfHeight);
                texCoords[index] = outerTex1;
                positions[index++] = new Point3D(outerX1, outerY1, center.Z - halfHeight);
                texCoords[index] = innerTex1;
                positions[index++] = new Point3D(innerX1, innerY1, center.Z - halfHeight);
                texCoords[index] = innerTex2;
                positions[index++] = new Point3D(innerX2, innerY2, center.Z - halfHeight);
                texCoords[index] = outerTex2;
                positions[index++] = new Point3D(outerX2, outerY2, center.Z - halfHeight);

                // The top face uses the same four corners in the opposite vertex order from the
                // bottom, so the two faces point opposite ways along Z.
                texCoords[index] = innerTex1;
                positions[index++] = new Point3D(innerX1, innerY1, center.Z + halfHeight);
                texCoords[index] = outerTex1;
                positions[index++] = new Point3D(outerX1, outerY1, center.Z + halfHeight);
                texCoords[index] = outerTex2;
                positions[index++] = new Point3D(outerX2, outerY2, center.Z + halfHeight);
                texCoords[index] = innerTex1;
                positions[index++] = new Point3D(innerX1, innerY1, center.Z + halfHeight);
                texCoords[index] = outerTex2;
                positions[index++] = new Point3D(outerX2, outerY2, center.Z + halfHeight);
                texCoords[index] = innerTex2;
                positions[index++] = new Point3D(innerX2, innerY2, center.Z + halfHeight);

                // Outer wall quad, then inner wall quad. The inner wall's vertex order is reversed
                // relative to the outer one, so the two walls face opposite ways.
                texCoords[index] = outerTex1;
                positions[index++] = new Point3D(outerX1, outerY1, center.Z - halfHeight);
                texCoords[index] = outerTex2;
                positions[index++] = new Point3D(outerX2, outerY2, center.Z - halfHeight);
                texCoords[index] = outerTex2;
                positions[index++] = new Point3D(outerX2, outerY2, center.Z + halfHeight);
                texCoords[index] = outerTex1;
                positions[index++] = new Point3D(outerX1, outerY1, center.Z - halfHeight);
                texCoords[index] = outerTex2;
                positions[index++] = new Point3D(outerX2, outerY2, center.Z + halfHeight);
                texCoords[index] = outerTex1;
                positions[index++] = new Point3D(outerX1, outerY1, center.Z + halfHeight);
                texCoords[index] = innerTex1;
                positions[index++] = new Point3D(innerX1, innerY1, center.Z - halfHeight);
                texCoords[index] = innerTex2;
                positions[index++] = new Point3D(innerX2, innerY2, center.Z + halfHeight);
                texCoords[index] = innerTex2;
                positions[index++] = new Point3D(innerX2, innerY2, center.Z - halfHeight);
                texCoords[index] = innerTex1;
                positions[index++] = new Point3D(innerX1, innerY1, center.Z - halfHeight);
                texCoords[index] = innerTex1;
                positions[index++] = new Point3D(innerX1, innerY1, center.Z + halfHeight);
                texCoords[index] = innerTex2;
                positions[index++] = new Point3D(innerX2, innerY2, center.Z + halfHeight);

                // The first span closes the slice at its start angle with a radial quad between
                // the inner and outer edges. No texture coordinates are set for these six
                // vertices.
                if (seg == 0)
                {
                    positions[index++] = new Point3D(outerX1, outerY1, center.Z - halfHeight);
                    positions[index++] = new Point3D(outerX1, outerY1, center.Z + halfHeight);
                    positions[index++] = new Point3D(innerX1, innerY1, center.Z - halfHeight);
                    positions[index++] = new Point3D(outerX1, outerY1, center.Z + halfHeight);
                    positions[index++] = new Point3D(innerX1, innerY1, center.Z + halfHeight);
                    positions[index++] = new Point3D(innerX1, innerY1, center.Z - halfHeight);
                }
                // The last span closes the slice at its end angle, with the winding reversed
                // relative to the start cap. With exactly two samples, both caps are added in the
                // same pass.
                if (seg == segments - 2)
                {
                    positions[index++] = new Point3D(outerX2, outerY2, center.Z - halfHeight);
                    positions[index++] = new Point3D(innerX2, innerY2, center.Z - halfHeight);
                    positions[index++] = new Point3D(outerX2, outerY2, center.Z + halfHeight);
                    positions[index++] = new Point3D(outerX2, outerY2, center.Z + halfHeight);
                    positions[index++] = new Point3D(innerX2, innerY2, center.Z - halfHeight);
                    positions[index++] = new Point3D(innerX2, innerY2, center.Z + halfHeight);
                }
            }
            // Vertices are not shared: every consecutive triple of positions is one triangle, so
            // the index list is just 0, 1, 2 and so on.
            int[] indices = new int[count];
            for (int idx = 0; idx < count; idx++)
            {
                indices[idx] = idx;
            }
            meshInfo.Positions = positions;
            meshInfo.TriangleIndices = indices;
            meshInfo.TextureCoordinates = texCoords;
            return meshInfo;
        }

        /// <summary>
        /// Builds the mesh data and converts it to a WPF geometry in one call.
        /// </summary>
        public static MeshGeometry3D CreateGeometry(PieInfo pie)
        {
            return CreateMeshInfo(pie).ToGeometry();
        }
    }
}
