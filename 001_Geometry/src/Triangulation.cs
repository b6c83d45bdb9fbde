/*
 * Triangulates a contour with ear clipping in exact rational arithmetic and turns the output back
 * into double-based Triangle objects. Each output vertex gets its vertIdx from the contour point
 * it matches within Point3 tolerance, and those indices become the triangle's Indices.
 */
using EarClipperLib;
using PeterO.Numbers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Geometry
{
    public static class Triangulation
    {
        public static List<Triangle> TriangulateContour(List<Point3> contour)
        {
            List<Triangle> triangles = new List<Triangle>();
            // Converts through decimal, which throws for NaN, infinity or values beyond decimal's
            // range.
            var points = contour.Select(p => new Vector3m((ERational)(decimal)p.X, (ERational)(decimal)p.Y, (ERational)(decimal)p.Z)).ToList();
            // Set up the EarClipping algorithm
            EarClipping triangulator = new EarClipping();
            triangulator.SetPoints(points, null, null);

            // Perform the triangulation
            try
            {
                triangulator.Triangulate();
            }
            catch (Exception)
            {
                    throw;
            }
            var triangleVertices = triangulator.Result;

            // The result is a flat list with three vertices per triangle.
            if (triangleVertices.Count < 3 || triangleVertices.Count % 3 != 0)
                throw new InvalidOperationException("The triangulation did not produce a valid number of points.");

            // Generate triangles from the triangulation
            for (int i = 0; i < triangleVertices.Count; i += 3)
            {
                Vector3m v0 = triangleVertices[i];
                Vector3m v1 = triangleVertices[i + 1];
                Vector3m v2 = triangleVertices[i + 2];

                Point3 p0 = new Point3((double)v0.X, (double)v0.Y, (double)v0.Z);
                Point3 p1 = new Point3((double)v1.X, (double)v1.Y, (double)v1.Z);
                Point3 p2 = new Point3((double)v2.X, (double)v2.Y, (double)v2.Z);
                // Each contour point can set at most one of the three vertices. The scan covers
                // every contour point, so with duplicates the last match wins.
                foreach (Point3 p in contour)
                {
                    if (p.Equals(p0)) { p0.vertIdx = p.vertIdx; }
                    else if (p.Equals(p1)) { p1.vertIdx = p.vertIdx; }
                    else if (p.Equals(p2)) { p2.vertIdx = p.vertIdx; }
                }

                // Create a triangle with the given points
                Triangle triangle = new Triangle(p0, p1, p2);
                // If a vertex matched no contour point, its vertIdx is still null and the cast
                // throws InvalidOperationException.
                triangle.Indices = new int[] { (int)p0.vertIdx, (int)p1.vertIdx, (int)p2.vertIdx };
                triangles.Add(triangle);
            }
            return triangles;
        }
    }
}
