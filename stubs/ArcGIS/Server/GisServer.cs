// Replacement for the ArcGIS Server map and feature services that the app names. Each service
// (the path segment after "/services/") is one JSON file in the ArcGIS REST feature-set shape, in
// the folder that GIS_SERVER_DATA names, by default the sample data shipped in data/. Reached
// in-process; saved edits change its data in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Tasks;

namespace ESRI.ArcGIS.Client.Server
{
    public static class GisServer
    {
        static readonly Dictionary<string, List<Graphic>> Services = new Dictionary<string, List<Graphic>>();

        static List<Graphic> Features(string url)
        {
            string folder = Environment.GetEnvironmentVariable("GIS_SERVER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "ServerData");
            string path = Path.Combine(folder, Regex.Match(url, "/services/([^/]+)/").Groups[1].Value + ".json");
            if (Services.TryGetValue(path, out List<Graphic> features))
                return features;
            if (!File.Exists(path))
                throw new Exception("Service not found: " + url);
            features = new List<Graphic>();
            foreach (JsonElement item in JsonDocument.Parse(File.ReadAllText(path)).RootElement.GetProperty("features").EnumerateArray())
            {
                Graphic graphic = new Graphic { Geometry = item.TryGetProperty("geometry", out JsonElement g) ? ReadGeometry(g) : null };
                foreach (JsonProperty p in item.GetProperty("attributes").EnumerateObject())
                    graphic.Attributes[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                        : p.Value.ValueKind == JsonValueKind.Number ? (p.Value.TryGetInt32(out int i) ? i : (object)p.Value.GetDouble()) : null;
                features.Add(graphic);
            }
            return Services[path] = features;
        }

        static Geometry.Geometry ReadGeometry(JsonElement g)
        {
            if (g.TryGetProperty("x", out JsonElement x))
                return new MapPoint(x.GetDouble(), g.GetProperty("y").GetDouble());
            Geometry.Geometry shape = g.TryGetProperty("paths", out JsonElement parts) ? new Polyline() : (Geometry.Geometry)new Polygon();
            foreach (JsonElement part in (parts.ValueKind == JsonValueKind.Array ? parts : g.GetProperty("rings")).EnumerateArray())
            {
                PointCollection points = new PointCollection();
                foreach (JsonElement p in part.EnumerateArray())
                    points.Add(new MapPoint(p[0].GetDouble(), p[1].GetDouble()));
                (shape is Polyline line ? line.Paths : ((Polygon)shape).Rings).Add(points);
            }
            return shape;
        }

        public static FeatureSet Query(string url, Query query)
        {
            FeatureSet set = new FeatureSet();
            foreach (Graphic feature in Features(url))
            {
                if (query.Where != null && !WhereClause.Matches(query.Where, feature.Attributes))
                    continue;
                // Here a feature passes when its extent overlaps the query geometry's extent.
                // ArcGIS Server tests the shapes themselves, so features that only lie near a
                // drawn shape are also returned.
                if (query.Geometry != null && (feature.Geometry == null || !query.Geometry.Extent.Intersects(feature.Geometry.Extent)))
                    continue;
                // The result shares the stored feature's geometry object, so changing it changes
                // the service's data in memory. Features from ArcGIS Server arrive as separate
                // copies.
                Graphic result = new Graphic { Geometry = query.ReturnGeometry ? feature.Geometry : null };
                foreach (KeyValuePair<string, object> pair in feature.Attributes.Where(o => query.OutFields.Contains("*") || query.OutFields.Contains(o.Key)))
                    result.Attributes[pair.Key] = pair.Value;
                set.Features.Add(result);
            }
            return set;
        }

        /// <summary>
        /// The layer's graphics become the service's features; new ones get the next OBJECTID. Each
        /// holds every field of the service, null where it has no value.
        /// </summary>
        public static void Save(string url, IEnumerable<Graphic> graphics)
        {
            List<Graphic> features = Features(url);
            string[] fields = features.SelectMany(o => o.Attributes.Keys).Distinct().ToArray();
            int next = features.Select(o => o.Attributes.TryGetValue("OBJECTID", out object id) ? Convert.ToInt32(id) : 0).DefaultIfEmpty(0).Max() + 1;
            List<Graphic> saved = graphics.Select(o => new Graphic { Geometry = o.Geometry }).ToList();
            foreach ((Graphic graphic, Graphic copy) in graphics.Zip(saved))
            {
                foreach (KeyValuePair<string, object> pair in graphic.Attributes)
                    copy.Attributes[pair.Key] = pair.Value;
                if (!copy.Attributes.ContainsKey("OBJECTID"))
                    copy.Attributes["OBJECTID"] = next++;
                foreach (string field in fields.Where(o => !copy.Attributes.ContainsKey(o)))
                    copy.Attributes[field] = null;
            }
            features.Clear();
            features.AddRange(saved);
        }
    }

    /// <summary>
    /// Evaluates the where clauses the app writes: comparisons with = and Like ('%' any text, '_'
    /// one character), AND, OR (AND binds tighter) and parentheses; '' is a quote inside a string.
    /// </summary>
    public class WhereClause
    {
        static readonly Regex Token = new Regex(@"\s*('(?:[^']|'')*'|[()=]|[^\s()=']+)");
        readonly List<string> _tokens;
        readonly IDictionary<string, object> _attributes;
        int _position;

        WhereClause(string where, IDictionary<string, object> attributes)
        {
            _tokens = Token.Matches(where).Select(o => o.Groups[1].Value).ToList();
            _attributes = attributes;
        }

        public static bool Matches(string where, IDictionary<string, object> attributes)
        {
            WhereClause clause = new WhereClause(where, attributes);
            bool result = clause.Or();
            if (clause._position != clause._tokens.Count)
                throw new FormatException("Invalid where clause: " + where);
            return result;
        }

        bool Accept(string token)
        {
            if (_position >= _tokens.Count || !_tokens[_position].Equals(token, StringComparison.OrdinalIgnoreCase))
                return false;
            _position++;
            return true;
        }

        string Next()
        {
            if (_position >= _tokens.Count)
                throw new FormatException("Unexpected end of where clause");
            return _tokens[_position++];
        }

        bool Or()
        {
            bool result = And();
            while (Accept("OR"))
                result = And() | result;
            return result;
        }

        bool And()
        {
            bool result = Primary();
            while (Accept("AND"))
                result = Primary() & result;
            return result;
        }

        bool Primary()
        {
            if (Accept("("))
            {
                bool inner = Or();
                if (!Accept(")"))
                    throw new FormatException("Missing )");
                return inner;
            }
            string left = Operand();
            // Both sides compare as text here, so a number field holding 7 does not match CODE =
            // 007, unlike SQL on ArcGIS Server.
            if (Accept("="))
                return left != null && left == Operand();
            // Other operators such as <>, <, IN, IS NULL or NOT end the parse with a
            // FormatException here, where ArcGIS Server accepts them.
            if (!Accept("LIKE"))
                throw new FormatException("Expected = or Like");
            string pattern = "^" + Regex.Escape(Operand()).Replace("%", ".*").Replace("_", ".") + "$";
            return left != null && Regex.IsMatch(left, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        string Operand()
        {
            string token = Next();
            if (token.StartsWith("'"))
                return token.Substring(1, token.Length - 2).Replace("''", "'");
            if (char.IsDigit(token[0]))
                return token;
            if (!_attributes.TryGetValue(token, out object value))
                throw new FormatException("Unknown field " + token);
            return value == null ? null : value.ToString();
        }
    }
}
