/*
 * Models a trail effect that is built from a Lua table and written back out. The constructor reads
 * each setting under the same key that WriteProperties later writes. It converts Blending from an
 * integer and keeps the texture as a data path inside a TextureReference. Update events of that
 * reference are relayed as this trail's own BeforeUpdate and AfterUpdate, and a message box
 * appears when the path cannot be found.
 */
using NLua;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;

namespace FXToolRM.FX
{
    /// <summary>
    /// Read from and written as its integer value, so the member numbers are the stored codes for
    /// Blending.
    /// </summary>
    public enum EffectBlending
    {
        NoBlending = 0,
        AlphaBlend = 1,
        AdditiveBlend = 2,
        MultiplyBlend = 3,
        AdditiveAlphaBlend = 4,
    }

    public class TrailEffect : Effect
    {
        public override EffectStyle Style { get; } = EffectStyle.Trail;
        /// <summary>
        /// Raised with this trail itself, whereas SprayEffect passes the referenced effect.
        /// </summary>
        public event EffectUpdate BeforeUpdate;
        public event EffectUpdate AfterUpdate;

        public bool Billboard { get; set; }
        public EffectBlending Blending { get; set; }
        public Color ColourHead { get; set; }
        public Color ColourTail { get; set; }
        public float DeathRate { get; set; }
        public float Duration { get; set; }
        public float FadeOutTime { get; set; }
        public float Length { get; set; }
        public float LengthEpsilon { get; set; }
        public float LineDistance { get; set; }

        /// <summary>
        /// These attributes give a property grid the texture editor and converter; the initialiser
        /// makes Texture non-null before the constructor assigns its DataPath.
        /// </summary>
        [Editor(typeof(TextureReferenceEditor), typeof(UITypeEditor)),
        TypeConverter(typeof(TextureConverter))]
        public TextureReference Texture { get; set; } = new TextureReference();
        public float Width { get; set; }
        public float WidthEpsilon { get; set; }

        protected internal TrailEffect(string filename, string name, LuaTable table)
            : base(filename, name, table)
        {
            Billboard = GetPropertyValue<bool>("Billboard", false);
            Blending = (EffectBlending)GetPropertyValue<int>("Blending", 0);
            // Color.Black is the fallback supplied for both colours.
            ColourHead = GetPropertyValue<Color>("ColourHead", Color.Black);
            ColourTail = GetPropertyValue<Color>("ColourTail", Color.Black);
            DeathRate = GetPropertyValue<float>("DeathRate", 0);
            Duration = GetPropertyValue<float>("Duration", 0);
            FadeOutTime = GetPropertyValue<float>("FadeOutTime", 0);
            Length = GetPropertyValue<float>("Length", 0);
            LengthEpsilon = GetPropertyValue<float>("LengthEpsilon", 0);
            LineDistance = GetPropertyValue<float>("LineDistance", 0);
            Texture.DataPath = GetPropertyValue<string>("Texture", "");
            Width = GetPropertyValue<float>("Width", 0);
            WidthEpsilon = GetPropertyValue<float>("WidthEpsilon", 0);

            // Subscribed after DataPath is set, so anything that assignment may raise during
            // loading is neither relayed nor reported as a missing texture.
            Texture.BeforeUpdate += TextureReference_BeforeUpdate;
            Texture.AfterUpdate += TextureReference_AfterUpdate;
        }

        void TextureReference_BeforeUpdate(TextureReference reference)
        {
            if (BeforeUpdate != null) BeforeUpdate(this);
        }

        void TextureReference_AfterUpdate(TextureReference reference)
        {
            // A missing texture only triggers a warning; AfterUpdate is raised regardless.
            if (!reference.IsValid)
                MessageBox.Show("The referenced texture \"" + reference.DataPath + "\" does not exist in the current data paths.");
            if (AfterUpdate != null) AfterUpdate(this);
        }

        protected override void WriteProperties(StreamWriter sw)
        {
            // Each call takes the next index, so Length gets 0 and LineDistance 12; the order
            // here, not the constructor's order, sets the indexes.
            int i = 0;
            WriteProperty(sw, i++, "Length", Length);
            WriteProperty(sw, i++, "Width", Width);
            WriteProperty(sw, i++, "Blending", (int)Blending);
            // Only the texture's data path is written.
            WriteProperty(sw, i++, "Texture", Texture.DataPath);
            WriteProperty(sw, i++, "ColourHead", ColourHead);
            WriteProperty(sw, i++, "ColourTail", ColourTail);
            WriteProperty(sw, i++, "Billboard", Billboard);
            WriteProperty(sw, i++, "DeathRate", DeathRate);
            WriteProperty(sw, i++, "FadeOutTime", FadeOutTime);
            WriteProperty(sw, i++, "Duration", Duration);
            WriteProperty(sw, i++, "LengthEpsilon", LengthEpsilon);
            WriteProperty(sw, i++, "WidthEpsilon", WidthEpsilon);
            WriteProperty(sw, i++, "LineDistance", LineDistance);
        }
    }
}
