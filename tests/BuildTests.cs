using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace PrilaRen.Tests
{
    public class BuildTests
    {
        [Fact]
        public void Retang2_typed_at_the_example_draws_the_rectangle_turned_45_degrees()
        {
            // The answers are the command name and the two points, given in order at the prompts.
            Drawing.Answer("Retang2", "0,0", "100,50");
            Assert.Contains("point1=(0,0,0),point2=(100,50,0)", Drawing.Output(() => Example.Program.Main()));
            var lines = Drawing.All<Line>();
            Assert.Equal(4, lines.Count);
            // Its Sampler turns the diagonal back by 45 degrees, builds the axis-aligned box, and turns the box by 45 degrees about point1.
            var corners = lines.SelectMany(l => new[] { l.StartPoint, l.EndPoint }).ToList();
            // Both typed points end up as corners of the turned rectangle.
            Assert.Contains(corners, p => p.IsEqualTo(new Point3d(100, 50, 0), new Tolerance(1e-9, 1e-9)));
            Assert.Contains(corners, p => p.IsEqualTo(Point3d.Origin, new Tolerance(1e-9, 1e-9)));
            foreach (var l in lines)
            {
                var angle = (l.EndPoint - l.StartPoint).GetNormal();
                // Equal |x| and |y| in a unit direction means the side runs at 45° or 135°.
                Assert.True(Math.Abs(Math.Abs(angle.X) - Math.Abs(angle.Y)) < 1e-9, "every side runs at 45 degrees");
            }
        }

        [Fact]
        public void Retang2_ends_with_nothing_drawn_when_the_first_prompt_gets_Enter()
        {
            Drawing.Answer("Retang2", "");
            Drawing.Output(() => Example.Program.Main());
            Assert.Empty(Drawing.All<Entity>());
        }

        [Fact]
        public void Retang_adds_the_four_axis_aligned_lines_of_RectDrawJig()
        {
            // The corners (10,20) and (110,70) give a box of 100 by 50, with a perimeter of 2·(100
            // + 50) = 300.
            Drawing.Open("10,20", "110,70");
            new BratetecDataBase().Retang();
            var lines = Drawing.All<Line>();
            Assert.Equal(4, lines.Count);
            Assert.All(lines, l => Assert.True(l.StartPoint.X == l.EndPoint.X || l.StartPoint.Y == l.EndPoint.Y));
            Assert.Equal(300, lines.Sum(l => l.Length), 9);
        }
    }
}
