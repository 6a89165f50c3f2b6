// Stand-in for the Arc and RegularPolygon shapes of Microsoft.Expression.Drawing (Blend SDK).
// Both fill the space they are given: Arc draws the ring sector from StartAngle to EndAngle
// (degrees, 0 at the top, clockwise) with the given thickness, RegularPolygon draws a polygon
// (InnerRadius 1) or a star (InnerRadius below 1) with PointCount points, the first one at the top.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]
[assembly: XmlnsPrefix("http://schemas.microsoft.com/expression/2010/drawing", "ed")]

namespace Microsoft.Expression.Shapes
{
    public enum UnitType
    {
        Pixel,
        Percent,
    }

    public abstract class PrimitiveShape : Shape
    {
        protected const FrameworkPropertyMetadataOptions GeometryOptions =
            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender;

        /// <summary>The box the shape is drawn in: its laid-out size, or Width/Height before layout.</summary>
        protected Rect Bounds
        {
            get
            {
                double w = RenderSize.Width > 0 ? RenderSize.Width : (double.IsNaN(Width) ? 0 : Width);
                double h = RenderSize.Height > 0 ? RenderSize.Height : (double.IsNaN(Height) ? 0 : Height);
                double inset = Stroke == null ? 0 : StrokeThickness / 2;
                return new Rect(inset, inset, Math.Max(0, w - 2 * inset), Math.Max(0, h - 2 * inset));
            }
        }

        /// <summary>Point on the ellipse inscribed in the box, at an angle in degrees from the top, clockwise.</summary>
        protected static Point PointAt(Rect box, double angle, double scale)
        {
            double rad = angle * Math.PI / 180;
            return new Point(box.X + box.Width / 2 * (1 + scale * Math.Sin(rad)),
                             box.Y + box.Height / 2 * (1 - scale * Math.Cos(rad)));
        }
    }

    public class Arc : PrimitiveShape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            "StartAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, GeometryOptions));

        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
            "EndAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(90.0, GeometryOptions));

        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register(
            "ArcThickness", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, GeometryOptions));

        public static readonly DependencyProperty ArcThicknessUnitProperty = DependencyProperty.Register(
            "ArcThicknessUnit", typeof(UnitType), typeof(Arc), new FrameworkPropertyMetadata(UnitType.Pixel, GeometryOptions));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        public UnitType ArcThicknessUnit
        {
            get { return (UnitType)GetValue(ArcThicknessUnitProperty); }
            set { SetValue(ArcThicknessUnitProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                Rect box = Bounds;
                double sweep = EndAngle - StartAngle;
                double radius = Math.Min(box.Width, box.Height) / 2;
                if (radius <= 0 || sweep == 0)
                {
                    return Geometry.Empty;
                }
                // Thickness as a share of the radius: 1 fills the sector to the centre.
                double share = ArcThicknessUnit == UnitType.Percent ? ArcThickness : ArcThickness / radius;
                share = Math.Max(0, Math.Min(1, share));
                double inner = 1 - share;
                if (Math.Abs(sweep) >= 360)
                {
                    GeometryGroup ring = new GeometryGroup();
                    ring.FillRule = FillRule.EvenOdd;
                    Point c = new Point(box.X + box.Width / 2, box.Y + box.Height / 2);
                    ring.Children.Add(new EllipseGeometry(c, box.Width / 2, box.Height / 2));
                    ring.Children.Add(new EllipseGeometry(c, box.Width / 2 * inner, box.Height / 2 * inner));
                    return ring;
                }
                bool large = Math.Abs(sweep) > 180;
                SweepDirection outward = sweep > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                SweepDirection back = sweep > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext ctx = geometry.Open())
                {
                    ctx.BeginFigure(PointAt(box, StartAngle, 1), true, true);
                    ctx.ArcTo(PointAt(box, EndAngle, 1), new Size(box.Width / 2, box.Height / 2), 0, large, outward, true, false);
                    if (inner > 0)
                    {
                        ctx.LineTo(PointAt(box, EndAngle, inner), true, false);
                        ctx.ArcTo(PointAt(box, StartAngle, inner), new Size(box.Width / 2 * inner, box.Height / 2 * inner), 0, large, back, true, false);
                    }
                    else
                    {
                        ctx.LineTo(PointAt(box, 0, 0), true, false);
                    }
                }
                geometry.Freeze();
                return geometry;
            }
        }
    }

    public class RegularPolygon : PrimitiveShape
    {
        public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register(
            "PointCount", typeof(double), typeof(RegularPolygon), new FrameworkPropertyMetadata(6.0, GeometryOptions));

        public static readonly DependencyProperty InnerRadiusProperty = DependencyProperty.Register(
            "InnerRadius", typeof(double), typeof(RegularPolygon), new FrameworkPropertyMetadata(1.0, GeometryOptions));

        public double PointCount
        {
            get { return (double)GetValue(PointCountProperty); }
            set { SetValue(PointCountProperty, value); }
        }

        public double InnerRadius
        {
            get { return (double)GetValue(InnerRadiusProperty); }
            set { SetValue(InnerRadiusProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                Rect box = Bounds;
                int count = (int)Math.Round(PointCount);
                if (count < 3 || box.Width <= 0 || box.Height <= 0)
                {
                    return Geometry.Empty;
                }
                double inner = Math.Max(0, Math.Min(1, InnerRadius));
                bool star = inner < 1;
                double step = 360.0 / count;
                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext ctx = geometry.Open())
                {
                    ctx.BeginFigure(PointAt(box, 0, 1), true, true);
                    for (int i = 0; i < count; i++)
                    {
                        if (star)
                        {
                            ctx.LineTo(PointAt(box, i * step + step / 2, inner), true, false);
                        }
                        if (i + 1 < count)
                        {
                            ctx.LineTo(PointAt(box, (i + 1) * step, 1), true, false);
                        }
                    }
                }
                geometry.Freeze();
                return geometry;
            }
        }
    }
}
