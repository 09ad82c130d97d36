/*
 * Loads sample scripts from a data folder beside the test binaries and checks the values read, the
 * saved text and its round trip, the update events raised through references, the property grid's
 * converters, reference validity and style parsing. Each test starts from a data path list holding
 * only that folder, because the list is static and shared by every test.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FXToolRM.FX;
using Xunit;

namespace FXToolRM.Tests
{
    public class EffectTests
    {
        static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        static readonly string Scripts = Path.Combine(Data, "art", "fx");

        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test and
        /// drops any data path an earlier test left behind.
        /// </summary>
        public EffectTests()
        {
            Effect.DataPaths.Clear();
            Effect.DataPaths.Add(Data);
        }

        [Fact]
        public void OpensSprayWithDefaultsForAbsentKeysAndKeysInAnyCase()
        {
            // Property names are looked up ignoring case, and any name the script lacks falls back
            // to the default the subclass passes to GetPropertyValue.
            var spray = (SprayEffect)Effect.Load(Path.Combine(Scripts, "sample_spray.lua"));

            Assert.Equal("sample_spray", spray.Name);
            Assert.True(spray.EmitterLoop);
            // Float keyframes are flattened time, value pairs read two by two until the first
            // missing index: (0, 10) then (1, 25.5).
            Assert.Equal(new[] { 0f, 10, 1, 25.5f }, spray.EmitterRate.SelectMany(k => new[] { k.Time, k.Value }));
            // Vector keyframes come back ordered by entry name, so entry_00 (0, 0.5, 0, -1) comes
            // before entry_01 (1, 0, 2, 0) whatever order Lua gives the keys in.
            Assert.Equal(new[] { 0f, 0.5f, 0, -1, 1, 0, 2, 0 }, spray.EmitterOffset.SelectMany(k => new[] { k.Time, k.X, k.Y, k.Z }));
            Assert.Equal(ParticleDynamics.Gravity_GroundBounce, spray.ParticleDynamics);
            Assert.Equal("sample_trail", spray.ParticleFX.Name);
            Assert.Equal(0, spray.EmitterDuration);
            Assert.Empty(spray.EmitterVolume);
            Assert.False(spray.ForceFirst);
        }

        [Fact]
        public void OpensTrail()
        {
            var trail = (TrailEffect)Effect.Load(Path.Combine(Scripts, "sample_trail.lua"));

            Assert.Equal(0.25f, trail.Length);
            Assert.Equal(EffectBlending.AdditiveAlphaBlend, trail.Blending);
            Assert.Equal("DATA:art/fx/placeholder.tga", trail.Texture.DataPath);
            // Colour tables store red, green, blue, alpha at indices 1 to 4, each scaled by 255
            // and rounded: 0.5019608 × 255 rounds to 128.
            Assert.Equal(Color.FromArgb(255, 255, 128, 0), trail.ColourHead);
            Assert.Equal(Color.Black, trail.ColourTail);
            Assert.True(trail.Billboard);
        }

        [Theory]
        [InlineData("sample_spray", "\tproperty_10 = {name = \"Emitter_Offset\", type = \"VARTYPE_ARRAY_TIMEVECTOR3\", value = {entry_00 = {0, 0.5, 0, -1}, entry_01 = {1, 0, 2, 0},},},")]
        [InlineData("sample_trail", "\tproperty_04 = {name = \"ColourHead\", type = \"VARTYPE_COLOUR\", value = {1, 0.5019608, 0, 1},},")]
        public void SavesInTheScriptFormatAndReloadsToTheSameValues(string name, string line)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // German culture writes 0,5 for a half, so the expected lines only match if every
            // number is written with the invariant culture; the finally block restores the
            // thread's culture for later tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var saved = Path.GetTempFileName();
                var resaved = Path.GetTempFileName();
                Effect.Load(Path.Combine(Scripts, name + ".lua")).Save(saved);
                // Saving a reloaded save and comparing the two texts shows that every value
                // survives a load and save unchanged.
                Effect.Load(saved).Save(resaved);

                var text = File.ReadAllText(saved);
                Assert.StartsWith("fx = {", text);
                Assert.Contains(line + Environment.NewLine, text);
                Assert.Equal(text, File.ReadAllText(resaved));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ParticleFXNameChangeRaisesUpdatesWithTheOldAndNewEffects()
        {
            var spray = (SprayEffect)Effect.Load(Path.Combine(Scripts, "sample_spray.lua"));
            Effect before = null, after = null;
            spray.BeforeUpdate += effect => before = effect;
            spray.AfterUpdate += effect => after = effect;

            // The test asserts that the handler before the change gets the effect of the old
            // script and the handler after it gets the effect of the new one.
            spray.ParticleFX.Name = "sample_spray";

            Assert.IsType<TrailEffect>(before);
            Assert.Equal("sample_trail", before.Name);
            Assert.IsType<SprayEffect>(after);
            Assert.Equal("sample_spray", after.Name);
        }

        [Fact]
        public void TextureChangeRaisesUpdatesWithTheTrail()
        {
            var trail = (TrailEffect)Effect.Load(Path.Combine(Scripts, "sample_trail.lua"));
            Effect before = null, after = null;
            trail.BeforeUpdate += effect => before = effect;
            trail.AfterUpdate += effect => after = effect;

            // Setting the same data path still raises both events, as the setter does not compare
            // the old and new values.
            trail.Texture.DataPath = "DATA:art/fx/placeholder.tga";

            Assert.Same(trail, before);
            Assert.Same(trail, after);
        }

        [Theory]
        [InlineData("sample_spray", "ParticleFX", "sample_trail", "sample_spray")]
        [InlineData("sample_trail", "Texture", "DATA:art/fx/placeholder.tga", "DATA:art/fx/sample_trail.lua")]
        public void GridShowsReferenceAsTextAndSetsTypedTextOnTheSameReference(string name, string property, string shown, string typed)
        {
            var effect = Effect.Load(Path.Combine(Scripts, name + ".lua"));
            var updates = 0;
            // The event is found by reflection on the loaded effect's runtime type, so one test
            // body serves both subclasses.
            effect.GetType().GetEvent("AfterUpdate").AddEventHandler(effect, (EffectUpdate)(e => updates++));
            var grid = new PropertyGrid { SelectedObject = effect };
            var item = (ITypeDescriptorContext)grid.SelectedGridItem.Parent.GridItems.Cast<GridItem>().Single(i => i.Label == property);
            var reference = item.PropertyDescriptor.GetValue(effect);

            Assert.Equal(shown, item.PropertyDescriptor.Converter.ConvertToString(item, reference));
            // The converter returns the reference it changed, not a new object, and exactly one
            // AfterUpdate follows; the typed texture path is taken even though it names a script.
            Assert.Same(reference, item.PropertyDescriptor.Converter.ConvertFromString(item, typed));
            Assert.Equal(typed, item.PropertyDescriptor.Converter.ConvertToString(item, reference));
            Assert.Equal(1, updates);
        }

        [Fact]
        public void ReferencesAreValidOnlyForFilesInTheDataPaths()
        {
            Assert.True(new EffectReference { Name = "sample_trail" }.IsValid);
            Assert.Null(new EffectReference { Name = "missing" }.Effect);
            Assert.True(new TextureReference { DataPath = "DATA:art/fx/placeholder.tga" }.IsValid);
            Assert.False(new TextureReference { DataPath = "DATA:art/fx/missing.tga" }.IsValid);
            // The file exists, but a data path without the DATA: prefix is never valid.
            Assert.False(new TextureReference { DataPath = "art/fx/placeholder.tga" }.IsValid);
        }

        [Fact]
        public void StylesOtherThanSprayAndTrailLoadNoEffect()
        {
            var script = Path.GetTempFileName();
            File.WriteAllText(script, "fx = { style = \"STYLE_LENSFLARE\", properties = {} }");

            Assert.Equal(EffectStyle.LensFlare, Effect.ParseStyle("STYLE_LENSFLARE"));
            Assert.Equal(EffectStyle.Invalid, Effect.ParseStyle("STYLE_UNKNOWN"));
            // LensFlare parses as a style, but Load has no class for it and returns null.
            Assert.Null(Effect.Load(script));
        }
    }
}
