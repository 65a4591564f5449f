/*
 * Converts guidance patterns and flag reference layers from a loaded ADAPT catalog into
 * Featuresets. ExtraiGuidances and the first ExtraiFlags take a Trajetorias and look up each of
 * its GuidancePatternIds in _catalog.GuidancePatterns. They turn each pattern's points into LINHAS
 * lines or SpatialValue points. The second ExtraiFlags reads the shapes of ShapeReferenceLayer
 * objects instead. Every method checks a first coordinate with IMPORT.CS_CHECK, stores the
 * returned EPSG code in the shared EPSG_OUT field, and builds the result with ToFeatureset, tagged
 * with CLIENTE, FAZENDA and TALHAO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;

using MessageBox = System.Windows.Forms.MessageBox;

using Tecgraf.FieldData;
using Tecgraf.FieldData.Algorithm;
using Tecgraf.FieldData.Algorithm.Gps;
using Tecgraf.FieldData.Trajectories;
using Tecgraf.GeoAPI;
using Tecgraf.IO.Base;
using Tecgraf.IO.API;
using Tecgraf.Utils;

using AGK_Translation_Loader;
using AgGateway.ADAPT.ISOv4Plugin.ObjectModel;
using FMT = Tecgraf.FieldData.Trajectories.ADAPT;
using AgGateway.ADAPT.ISOv4Plugin;
using AgGateway.ADAPT.ApplicationDataModel.ADM;
using AgGateway.ADAPT.ApplicationDataModel.Catalog;
using AgGateway.ADAPT.ApplicationDataModel.Shapes;
using AgGateway.ADAPT.ApplicationDataModel.LoggedData;
using AgGateway.ADAPT.ApplicationDataModel.Logistics;
using AgGateway.ADAPT.ApplicationDataModel.Prescriptions;
using AgGateway.ADAPT.ApplicationDataModel.Representations;
using AgGateway.ADAPT.ApplicationDataModel.Products;
using AgGateway.ADAPT.ApplicationDataModel.Equipment;
using AgGateway.ADAPT.ApplicationDataModel.ReferenceLayers;
using AgGateway.ADAPT.ApplicationDataModel.Guidance;
using AgGateway.ADAPT.ApplicationDataModel.Documents;

using Point = AgGateway.ADAPT.ApplicationDataModel.Shapes.Point;
using LineString = AgGateway.ADAPT.ApplicationDataModel.Shapes.LineString;
using MultiPoint = AgGateway.ADAPT.ApplicationDataModel.Shapes.MultiPoint;
using MultiPolygon = AgGateway.ADAPT.ApplicationDataModel.Shapes.MultiPolygon;

namespace AGInterfaces.Models
{
    internal partial class ADAPT
    {
        /// <summary>
        /// Chooses the branch for every id by comparing guidances.TIPO with the string I18n.TXT
        /// returns for each pattern key, so one call handles one kind of pattern: lines for AB
        /// lines and curves, points for pivots. If no pattern is found for an id, the method
        /// returns at once with sucesso false, and anything already collected for earlier ids is
        /// dropped.
        /// </summary>
        private (bool sucesso, Featureset geoJson) ExtraiGuidances(Trajetorias guidances)
        {
            // Starts as a line featureset. The pivot branch swaps it for a point featureset, and
            // this GeometryType is what the line conversion below reads.
            Featureset geoJson = new Featureset(GeometryType.LINE);
            bool sucesso = false;
            List<LINHAS> LLinhas = new List<LINHAS>();
            // Only the pivot branch adds to this list.
            List<SpatialValue> LOnPosition = new List<SpatialValue>();
            foreach (int gpId in guidances.GuidancePatternIds)
            {
                var gp = _catalog.GuidancePatterns.Find(x => x.Id.ReferenceId == gpId);
                if (gp == null)
                {
                    return (sucesso, geoJson);
                }
                if (guidances.TIPO == I18n.TXT("@Adapt_obj_AbLine"))
                {
                    var abline = (AbLine)gp;
                    // A zero X or Y in point A skips this pattern, and the remaining ids are still
                    // read.
                    if (abline.A.X == 0)
                        continue;
                    if (abline.A.Y == 0)
                        continue;
                    // An AB line becomes a two-point line from A to B, tagged "LAB".
                    var pontos = new List<Point> { abline.A, abline.B };
                    LLinhas.Add(new LINHAS(pontos, "LAB", guidances.NOME));
                }
                else if (guidances.TIPO == I18n.TXT("@Adapt_obj_AbCurve"))
                {
                    var shape1 = true;
                    var abcurve = (AbCurve)gp;
                    // A zero X or Y in the first point of the first shape leaves the loop over ids
                    // through break, so later ids are not read, but lines gathered so far still
                    // reach the conversion below. If Points is null, the ?. comparison yields
                    // false and there is no break. An empty Shape list throws here.
                    if (abcurve.Shape[0].Points?[0].X == 0)
                        break;
                    if (abcurve.Shape[0].Points?[0].Y == 0)
                        break;
                    if (shape1)
                    {
                        // Only the last shape of the curve is kept, as one "CAB" line; for
                        // example, a curve with three shapes adds just the points of Shape[2].
                        LLinhas.Add(new LINHAS(abcurve.Shape[abcurve.Shape.Count - 1].Points, "CAB", guidances.NOME));
                    }
                    else
                    {
                        for (int i = 0; i < abcurve.Shape.Count; i++)
                        {
                            var shape = abcurve.Shape[i];
                            if (shape.Points?[0].X != 0 && shape.Points?[0].Y != 0)
                            {
                                if (i == 0)
                                    LLinhas.Add(new LINHAS(shape.Points.Skip(1).ToList(), "CAB", guidances.NOME));
                                else
                                    LLinhas.Add(new LINHAS(shape.Points, "CAB", guidances.NOME));
                            }
                        }
                    }
                }
                else if (guidances.TIPO == I18n.TXT("@Adapt_obj_AdaptiveCurve"))
                {
                    // Adaptive curves are read through the AbCurve type, and every shape of the
                    // curve becomes its own "ADA" line.
                    var curva = (AbCurve)gp;
                    foreach (LineString line in curva.Shape)
                    {
                        // The Count check comes first, so an empty shape is skipped instead of
                        // throwing. Unlike the AB curve branch, a zero point only skips this shape.
                        if (line.Points.Count != 0 && line.Points?[0].X != 0 && line.Points?[0].Y != 0)
                        {
                            LLinhas.Add(new LINHAS(line.Points, "ADA", guidances.NOME));
                        }
                    }
                }
                else if (guidances.TIPO == I18n.TXT("@Adapt_obj_Pivot"))
                {
                    // A pivot is stored only as its center point. Y goes to latitude and X to
                    // longitude, and the timestamp is left at the default DateTime.
                    geoJson = new Featureset(GeometryType.POINT);

                    var pivot = (PivotGuidancePattern)gp;
                    var center_x = pivot.Center.X;
                    var center_y = pivot.Center.Y;
                    var center_z = pivot.Center.Z;

                    // NAME comes from the pattern's Description, and TYPE is the translated pivot
                    // label.
                    var lAtts = new List<MeterValue>()
                        {
                            new MeterValue{key = "NAME", value = pivot.Description},
                            new MeterValue{key = "TYPE", value = I18n.TXT("@Adapt_obj_Pivot")}
                        };

                    var val = new SpatialValue
                    {
                        productId = null,
                        latitude = center_y,
                        longitude = center_x,
                        elevation = center_z,
                        atts = lAtts,
                        timeStamp = new DateTime()
                    };

                    lock (LOnPosition)
                        LOnPosition.Add(val);
                }
            }

            if (LLinhas.Count > 0)
            {
                // CS_CHECK receives the latitude and longitude of the first point of the first
                // line, plus the current EPSG_OUT; no other point is checked. Its second item
                // becomes the new EPSG_OUT, which later calls on this object also see, and a false
                // first item ends the method with sucesso false.
                var chk = IMPORT.CS_CHECK(LLinhas[0].PONTOS[0].Y, LLinhas[0].PONTOS[0].X, EPSG_OUT);
                EPSG_OUT = chk.Item2;
                if (!chk.Item1)
                    return (false, geoJson);
                geoJson.EPSG = EPSG_OUT;
                // ToFeatureset returns a new featureset that replaces geoJson. The GeometryType
                // passed is LINE unless the pivot branch ran.
                geoJson = ToFeatureset(
                    LLinhas,
                    CLIENTE,
                    FAZENDA,
                    TALHAO,
                    null,
                    geoJson.GeometryType,
                    null,
                    EPSG_OUT);
                sucesso = true;
            }

            if (LOnPosition.Count > 0)
            {
                // Pivot centers are checked in the same way, using the first stored center; its
                // latitude is the pattern's Y value.
                var chk = IMPORT.CS_CHECK(LOnPosition[0].latitude, LOnPosition[0].longitude, EPSG_OUT);
                EPSG_OUT = chk.Item2;
                if (!chk.Item1)
                    return (false, geoJson);
                geoJson.EPSG = EPSG_OUT;
                geoJson = ToFeatureset(
                    LOnPosition,
                    CLIENTE,
                    FAZENDA,
                    TALHAO,
                    null,
                    EPSG_OUT);
                sucesso = true;
            }

            return (sucesso, geoJson);
        }

        /// <summary>
        /// Handles flag patterns stored as AB curves. When TIPO matches the translated flags label,
        /// each pattern adds the points of its last shape as one "FLG" line. With any other TIPO
        /// the list stays empty, and the method returns sucesso false with an empty point
        /// featureset. The rules for zero points and missing ids are the same as in the AB curve
        /// branch of ExtraiGuidances.
        /// </summary>
        private (bool sucesso, Featureset geoJson) ExtraiFlags(Trajetorias guidances)
        {
            Featureset geoJson = new Featureset(GeometryType.POINT);
            bool sucesso = false;
            List<LINHAS> LLinhas = new List<LINHAS>();
            List<SpatialValue> LOnPosition = new List<SpatialValue>();
            foreach (int gpId in guidances.GuidancePatternIds)
            {
                var gp = _catalog.GuidancePatterns.Find(x => x.Id.ReferenceId == gpId);
                if (gp == null)
                {
                    return (sucesso, geoJson);
                }
                if (guidances.TIPO == I18n.TXT("@Adapt_obj_Flags"))
                {
                    var shape1 = true;
                    var abcurve = (AbCurve)gp;
                    if (abcurve.Shape[0].Points?[0].X == 0)
                        break;
                    if (abcurve.Shape[0].Points?[0].Y == 0)
                        break;
                    if (shape1)
                    {
                        LLinhas.Add(new LINHAS(abcurve.Shape[abcurve.Shape.Count - 1].Points, "FLG", guidances.NOME));
                    }
                    else
                    {
                        for (int i = 0; i < abcurve.Shape.Count; i++)
                        {
                            var shape = abcurve.Shape[i];
                            if (shape.Points?[0].X != 0 && shape.Points?[0].Y != 0)
                            {
                                if (i == 0)
                                    LLinhas.Add(new LINHAS(shape.Points.Skip(1).ToList(), "FLG", guidances.NOME));
                                else
                                    LLinhas.Add(new LINHAS(shape.Points, "FLG", guidances.NOME));
                            }
                        }
                    }
                }
            }

            if (LLinhas.Count > 0)
            {
                // geoJson.GeometryType here is POINT, as set at the start of the method, and it is
                // the type handed to ToFeatureset below.
                var chk = IMPORT.CS_CHECK(LLinhas[0].PONTOS[0].Y, LLinhas[0].PONTOS[0].X, EPSG_OUT);
                EPSG_OUT = chk.Item2;
                if (!chk.Item1)
                    return (false, geoJson);
                geoJson.EPSG = EPSG_OUT;
                geoJson = ToFeatureset(
                    LLinhas,
                    CLIENTE,
                    FAZENDA,
                    TALHAO,
                    null,
                    geoJson.GeometryType,
                    null,
                    EPSG_OUT);
                sucesso = true;
            }

            return (sucesso, geoJson);
        }

        /// <summary>
        /// Reads flags from reference layers, sorting each ShapeLookup shape by type. A MultiPoint
        /// gives points, each MultiPolygon exterior ring gives a polygon tagged "BIN", and a
        /// LineString gives a line tagged "ADA"; other shape types are ignored. Every layer with a
        /// handled shape needs at least one TimeScope, because TimeScopes[0] is read without a
        /// check.
        /// </summary>
        private (bool sucesso, Featureset geoJson) ExtraiFlags(Flags LFlags)
        {
            Featureset geoJson = new Featureset(default(GeometryType));
            bool sucesso = false;
            List<SpatialValue> LOnPosition = new List<SpatialValue>();
            List<LINHAS> LPolygons = new List<LINHAS>();
            List<LINHAS> LLinhas = new List<LINHAS>();

            // data and data1 keep the timestamp of the last layer that added a polygon or a line.
            // When layers differ, earlier timestamps are overwritten.
            DateTime data1;
            DateTime data;
            data1 = new DateTime();
            data = new DateTime();
            foreach (ShapeReferenceLayer PolygonInfo in LFlags.FLAGS)
            {
                foreach (ShapeLookup spline in PolygonInfo.ShapeLookups)
                {
                    var tipo = spline.Shape.Type;
                    switch (tipo)
                    {
                        case ShapeTypeEnum.MultiPoint:
                            // Replaces the featureset with a new point featureset each time a
                            // MultiPoint is met.
                            geoJson = new Featureset(GeometryType.POINT);
                            var points = ((MultiPoint)spline.Shape).Points;
                            foreach (var p in points)
                            {
                                var center_x = p.X;
                                var center_y = p.Y;
                                var center_z = p.Z;

                                // Uses the start time of the layer's first TimeScope, converted to
                                // local time, or the default DateTime when TimeStamp1 is null.
                                var time = PolygonInfo.TimeScopes[0].TimeStamp1?.ToLocalTime() ?? new DateTime();

                                var lAtts = new List<MeterValue>()
                                {
                                    new MeterValue{key = "NAME", value = LFlags.NOME},
                                    new MeterValue{key = "TYPE", value = I18n.TXT("@Adapt_obj_Flags")}
                                };

                                var val = new SpatialValue
                                {
                                    productId = null,
                                    latitude = center_y,
                                    longitude = center_x,
                                    elevation = center_z,
                                    atts = lAtts,
                                    timeStamp = time
                                };

                                lock (LOnPosition)
                                    LOnPosition.Add(val);
                            }
                            break;
                        case ShapeTypeEnum.MultiPolygon:
                            foreach (var poly in ((MultiPolygon)spline.Shape).Polygons)
                            {
                                // Only the exterior ring of each polygon is kept. The name passes
                                // through NomeAmigavel, while the point attributes use LFlags.NOME
                                // as it is.
                                LPolygons.Add(new LINHAS(poly.ExteriorRing.Points, "BIN", NomeAmigavel(LFlags.NOME)));
                            }
                            data = PolygonInfo.TimeScopes[0].TimeStamp1?.ToLocalTime() ?? new DateTime();
                            break;
                        case ShapeTypeEnum.LineString:
                            var line = (LineString)spline.Shape;
                            LLinhas.Add(new LINHAS(line.Points, "ADA", NomeAmigavel(LFlags.NOME)));
                            data1 = PolygonInfo.TimeScopes[0].TimeStamp1?.ToLocalTime() ?? new DateTime();
                            break;
                    }
                }
            }

            // The three blocks run in the order points, polygons, lines, and each one that has
            // data replaces geoJson, so with mixed shapes the last non-empty kind wins. For
            // example, one layer holding a MultiPoint of three points and a LineString fills
            // LOnPosition with 3 values and LLinhas with 1. The point featureset is built first,
            // then replaced by the line featureset that is returned. A failed check in a later
            // block returns false together with the featureset from an earlier block.
            if (LOnPosition.Count > 0)
            {
                // Each block passes on the EPSG_OUT left by the block before it, so a code set
                // while checking points is the starting value for the polygon check.
                var chk = IMPORT.CS_CHECK(LOnPosition[0].latitude, LOnPosition[0].longitude, EPSG_OUT);
                EPSG_OUT = chk.Item2;
                if (!chk.Item1)
                    return (false, geoJson);
                geoJson.EPSG = EPSG_OUT;
                geoJson = ToFeatureset(
                    LOnPosition,
                    CLIENTE,
                    FAZENDA,
                    TALHAO,
                    null,
                    EPSG_OUT);
                sucesso = true;
            }

            if (LPolygons.Count > 0)
            {
                var chk = IMPORT.CS_CHECK(LPolygons[0].PONTOS[0].Y, LPolygons[0].PONTOS[0].X, EPSG_OUT);
                EPSG_OUT = chk.Item2;
                if (!chk.Item1)
                    return (false, geoJson);
                geoJson.EPSG = EPSG_OUT;
                // Polygons carry the flags label as their type and the timestamp of the last
                // polygon layer.
                geoJson = ToFeatureset(
                    LPolygons,
                    CLIENTE,
                    FAZENDA,
                    TALHAO,
                    I18n.TXT("@Adapt_obj_Flags"),
                    GeometryType.POLYGON,
                    data,
                    EPSG_OUT);
                sucesso = true;
            }

            if (LLinhas.Count > 0)
            {
                var chk = IMPORT.CS_CHECK(LLinhas[0].PONTOS[0].Y, LLinhas[0].PONTOS[0].X, EPSG_OUT);
                EPSG_OUT = chk.Item2;
                if (!chk.Item1)
                    return (false, geoJson);
                geoJson.EPSG = EPSG_OUT;
                // Lines carry the flags label and data1, the timestamp of the last layer that held
                // a LineString.
                geoJson = ToFeatureset(
                    LLinhas,
                    CLIENTE,
                    FAZENDA,
                    TALHAO,
                    I18n.TXT("@Adapt_obj_Flags"),
                    GeometryType.LINE,
                    data1,
                    EPSG_OUT);
                sucesso = true;
            }

            return (sucesso, geoJson);
        }
    }
}
