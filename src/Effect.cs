using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using NLua;

namespace FXToolRM.FX
{
    /// <summary>
    /// An effect script: a style and a table of named, typed properties that each subclass reads
    /// in its constructor and writes back in <see cref="WriteProperties"/>.
    /// </summary>
    public abstract class Effect
    {
        /// <summary>
        /// The data folders (the game's, or a mod's) in which effect scripts and textures are
        /// looked up, first match first.
        /// </summary>
        public static List<string> DataPaths { get; } = new List<string>();

        public abstract EffectStyle Style { get; }
        public string Filename { get; }
        public string Name { get; }

        // Property values by name, ignoring case; the Lua tables among them live only as long as
        // the state that loaded them, so they are read in the constructors alone.
        readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        protected Effect(string filename, string name, LuaTable table)
        {
            this.Filename = filename;
            this.Name = name;
            foreach (LuaTable property in table.Values)
                properties[(string)property["name"]] = property["value"];
        }

        /// <summary>
        /// Loads a script into the subclass its style names; null for a style with no class here.
        /// </summary>
        public static Effect Load(string filename)
        {
            using (var lua = new Lua())
            {
                lua.DoFile(filename);
                var fx = (LuaTable)lua["fx"];
                var name = Path.GetFileNameWithoutExtension(filename);
                var table = (LuaTable)fx["properties"];
                switch (ParseStyle((string)fx["style"]))
                {
                    case EffectStyle.Spray: return new SprayEffect(filename, name, table);
                    case EffectStyle.Trail: return new TrailEffect(filename, name, table);
                    default: return null;
                }
            }
        }

        public static EffectStyle ParseStyle(string style)
        {
            foreach (EffectStyle s in Enum.GetValues(typeof(EffectStyle)))
                if (style == "STYLE_" + s.ToString().ToUpperInvariant()) return s;
            return EffectStyle.Invalid;
        }

        /// <summary>
        /// The full name of the file at a path relative to a data folder, or null where no data
        /// folder holds it.
        /// </summary>
        public static string FindDataFile(string path)
        {
            return DataPaths.Select(p => Path.Combine(p, path)).FirstOrDefault(File.Exists);
        }

        public void Save(string filename)
        {
            using (var sw = new StreamWriter(filename))
            {
                sw.WriteLine("fx = {");
                sw.WriteLine("\tstyle = \"STYLE_" + Style.ToString().ToUpperInvariant() + "\", properties = {");
                WriteProperties(sw);
                sw.WriteLine("\t},");
                sw.WriteLine("}");
            }
        }

        protected abstract void WriteProperties(StreamWriter sw);

        protected T GetPropertyValue<T>(string key, T defaultValue)
        {
            object value;
            if (!properties.TryGetValue(key, out value)) return defaultValue;
            if (typeof(T) == typeof(bool)) value = Convert.ToDouble(value) != 0;
            else if (typeof(T) == typeof(int)) value = Convert.ToInt32(value);
            else if (typeof(T) == typeof(float)) value = Convert.ToSingle(value);
            else if (typeof(T) == typeof(Color)) value = ReadColour((LuaTable)value);
            else if (typeof(T) == typeof(FloatKeyframes)) value = ReadFloatKeyframes((LuaTable)value);
            else if (typeof(T) == typeof(VectorKeyframes)) value = ReadVectorKeyframes((LuaTable)value);
            return (T)value;
        }

        static Color ReadColour(LuaTable table)
        {
            Func<int, int> channel = i => (int)Math.Round(Convert.ToDouble(table[i]) * 255);
            return Color.FromArgb(channel(4), channel(1), channel(2), channel(3));
        }

        static FloatKeyframes ReadFloatKeyframes(LuaTable table)
        {
            var keyframes = new FloatKeyframes();
            for (int i = 1; table[i] != null; i += 2)
                keyframes.Add(new FloatKeyframe { Time = Convert.ToSingle(table[i]), Value = Convert.ToSingle(table[i + 1]) });
            return keyframes;
        }

        static VectorKeyframes ReadVectorKeyframes(LuaTable table)
        {
            // Entries are named entry_00, entry_01...; Lua hands the keys over in no fixed order.
            var keyframes = new VectorKeyframes();
            foreach (var key in table.Keys.Cast<string>().OrderBy(k => k, StringComparer.Ordinal))
            {
                var entry = (LuaTable)table[key];
                keyframes.Add(new VectorKeyframe
                {
                    Time = Convert.ToSingle(entry[1]),
                    X = Convert.ToSingle(entry[2]),
                    Y = Convert.ToSingle(entry[3]),
                    Z = Convert.ToSingle(entry[4]),
                });
            }
            return keyframes;
        }

        protected void WriteProperty(StreamWriter sw, int index, string name, bool value)
        {
            WriteProperty(sw, index, name, "BOOL", value ? "1" : "0");
        }

        protected void WriteProperty(StreamWriter sw, int index, string name, int value)
        {
            WriteProperty(sw, index, name, "INT", value.ToString(CultureInfo.InvariantCulture));
        }

        protected void WriteProperty(StreamWriter sw, int index, string name, float value)
        {
            WriteProperty(sw, index, name, "FLOAT", Number(value));
        }

        protected void WriteProperty(StreamWriter sw, int index, string name, string value)
        {
            WriteProperty(sw, index, name, "STRING", "\"" + value + "\"");
        }

        protected void WriteProperty(StreamWriter sw, int index, string name, Color value)
        {
            WriteProperty(sw, index, name, "COLOUR", Table(string.Join(", ", new[] { value.R, value.G, value.B, value.A }.Select(c => Number(c / 255f)))));
        }

        protected void WriteProperty(StreamWriter sw, int index, string name, FloatKeyframes value)
        {
            WriteProperty(sw, index, name, "ARRAY_TIMEFLOAT", Table(string.Join(", ", value.SelectMany(k => new[] { Number(k.Time), Number(k.Value) }))));
        }

        protected void WriteProperty(StreamWriter sw, int index, string name, VectorKeyframes value)
        {
            WriteProperty(sw, index, name, "ARRAY_TIMEVECTOR3", Table(string.Join(" ", value.Select((k, i) =>
                string.Format("entry_{0:00} = {{{1}}},", i, string.Join(", ", new[] { k.Time, k.X, k.Y, k.Z }.Select(Number)))))));
        }

        void WriteProperty(StreamWriter sw, int index, string name, string type, string value)
        {
            sw.WriteLine("\tproperty_{0:00} = {{name = \"{1}\", type = \"VARTYPE_{2}\", value = {3}}},", index, name, type, value);
        }

        static string Number(float value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        // A table value is followed by a comma of its own inside the property.
        static string Table(string entries)
        {
            return "{" + entries + "},";
        }
    }
}
