/*
 * Shifts planar coordinates by a fixed X/Y offset in one of two directions, to or from the Novatel
 * frame. The list-of-doubles NovatelFix does the actual work, and every other overload funnels its
 * points through it. When a point is judged to be latitude/longitude, it is projected to UTM,
 * shifted there in metres, and projected back into the same zone and hemisphere. The Field
 * overloads rebuild whole field records with every geometry shifted.
 */
using System;
using System.Collections.Generic;
using Tecgraf.FieldData;

namespace AGInterfaces.Models {

	internal static class NOVATEL {
		
		public static string ESRI_SIRCON8987 = "GEOGCS[\"SIRGAS-CON_SIR17P01\",\r\n" +
				"    DATUM[\"SIRGAS_Continuously_Operating_Network_SIR17P01\",\r\n" +
				"        SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],\r\n" +
				"    PRIMEM[\"Greenwich\",0.0],\r\n" +
				"    UNIT[\"Degree\",0.0174532925199433]]";

		private static double diffDIST = +0.32766;
		private static double diffANG = +286.65398666;
		private static double diffX = +0.0939043333;
		private static double diffY = -0.313913;
		internal enum NovatelType { Others2Novatel, Novatel2Others }
		internal static List<double> NovatelFix(List<double> CoordXY, NovatelType Type) {
			// A null list or one without exactly two values comes back as the same reference,
			// unchanged.
			if (CoordXY?.Count != 2) return CoordXY;
			double x1 = CoordXY[0], y1 = CoordXY[1];
			bool IsLatLong = false;
			int zoneUTM = 0;
			string hemisf = "S";
			if (CoordXY.ToTcgPoint().IsLatLong()) {
				IsLatLong = true;
				// The list's values go in reversed, second element first, while FindUTMZone below
				// takes them in list order.
				var ret = Tecgraf.FieldData.CoordinateSystemConversion.ToUtm(CoordXY[1], CoordXY[0], false);
				x1 = ret.X; y1 = ret.Y;
				// The zone and hemisphere are kept so that ToLatLong can project the shifted point
				// back into the same UTM zone; the defaults of 0 and "S" are only read on this
				// lat/long path.
				Tecgraf.FieldData.CoordinateSystemConversion.FindUTMZone(CoordXY[0], CoordXY[1], out zoneUTM, out hemisf);
			}
			List<double> CoorNovatelXY = new List<double>();
			var x = 0.0; var y = 0.0;
			switch (Type) {
				// Example: x1 = 500000, y1 = 7000000 gives 500000.0939043333 and 6999999.686087.
				// Novatel2Others subtracts the same offsets, so it undoes this shift.
				case NovatelType.Others2Novatel: x = x1 + diffX; y = y1 + diffY; break;
				case NovatelType.Novatel2Others: x = x1 - diffX; y = y1 - diffY; break;
			}
			if (!IsLatLong) { CoorNovatelXY.Add(x); CoorNovatelXY.Add(y); } else {
				var ret2 = Tecgraf.FieldData.CoordinateSystemConversion.ToLatLong(x, y, zoneUTM, hemisf);
				CoorNovatelXY.Add(ret2.X);
				CoorNovatelXY.Add(ret2.Y);
			}
			return CoorNovatelXY;
		}
		internal static Point NovatelFix(Point point, NovatelType Type) {
			// The inner call always gets exactly two values, so indexing the result is in range.
			List<double> listReturn = NovatelFix(new List<double>() { point.X, point.Y }, Type);
			return new Point(listReturn[0], listReturn[1]);
		}

		internal static List<Point> NovatelFix(List<Point> points, NovatelType Type) {
			List<Point> list = new List<Point>();
			foreach (var item in points) {
				List<double> listReturn = NovatelFix(new List<double>() { item.X, item.Y }, Type);
				list.Add(new Point(listReturn[0], listReturn[1]));
			}
			return list;
		}
		/// <summary>
		/// Builds a new Field rather than changing the input; only the properties listed here are
		/// carried over.
		/// </summary>
		internal static Field NovatelFix(Field field, NovatelType Type) {
			Field fieldRet = new Field() {
				ClientName = field.ClientName,
				FarmName = field.FarmName,
				FieldName = field.FieldName,
			};
			foreach (var AB in field.ABCurves) {
				var AB_1 = new ABCurve() {
					Heading = AB.Heading,
					Length = AB.Length,
					Name = AB.Name,
					Points = NovatelFix(AB.Points, Type),
				};
				fieldRet.ABCurves.Add(AB_1);
			}
			foreach (var AB in field.ABLines) {
				var AB_1 = new ABLine() {
					Heading = AB.Heading,
					Length = AB.Length,
					Name = AB.Name,
					A = NovatelFix(AB.A, Type),
					B = NovatelFix(AB.B, Type),
				};
				fieldRet.ABLines.Add(AB_1);
			}
			foreach (var adap in field.Adaptives) {
				var adap_1 = new AdaptiveCurve() {
					Group = adap.Group,
					Length = adap.Length,
					Name = adap.Name,
					Points = NovatelFix(adap.Points, Type),
				};
				fieldRet.Adaptives.Add(adap_1);
			}
			foreach (var b in field.Boundaries) {
				var b_1 = new Boundary() {
					Area = b.Area,
					Name = b.Name,
					Passable = b.Passable,
					Rate = b.Rate,
					Type = b.Type,
					Points = NovatelFix(b.Points, Type),
				};
				fieldRet.Boundaries.Add(b_1);
			}
			foreach (var h in field.Headlands) {
				var h_1 = new Headland() {
					BoundaryID = h.BoundaryID,
					Name = h.Name,
					Offset = h.Offset,
					Rate = h.Rate,
					Type = h.Type,
					Points = NovatelFix(h.Points, Type),
				};
				fieldRet.Headlands.Add(h_1);
			}
			foreach (var f in field.Flags) {
				var f_1 = new Flag() {
					Name = f.Name,
					Point = NovatelFix(f.Point, Type),
				};
				fieldRet.Flags.Add(f_1);
			}
			return fieldRet;
		}
		internal static List<Field> NovatelFix(List<Field> fields, NovatelType Type) {
			// Null or empty input returns the same reference, not a new list.
			if (fields == null || fields.Count == 0) return fields;
			List<Field> list = new List<Field>();
			foreach (var f in fields) {
				list.Add(NovatelFix(f, Type));
			}
			return list;
		}
	}
}
