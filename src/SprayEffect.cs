/*
 * Models a spray effect that is built from a Lua table and written back out. The constructor reads
 * each setting by a lowercase key with a fallback value of the expected type, and converts integer
 * codes to the EmitterDirection and ParticleDynamics enumerations. The nested particle effect is
 * held by name in an EffectReference. That reference's update events are relayed through the
 * spray's own BeforeUpdate and AfterUpdate events, and a message box appears when the name cannot
 * be resolved. WriteProperties writes the same settings in a fixed order with capitalised keys.
 */
using System.Linq;
using NLua;
using System.IO;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace FXToolRM.FX
{
    /// <summary>
    /// Stored as its integer value: the constructor casts the emitter_direction number to this type
    /// and WriteProperties casts it back, so existing data reads the same only while these numbers
    /// stay unchanged.
    /// </summary>
    public enum EmitterDirection
    {
        Default = 0,
        Up = 1,
        Down = 2,
    }

    /// <summary>
    /// Read from particle_dynamics and written back as an int, so each member's number is the
    /// stored code; the cast is unchecked, so a number outside 0 to 10 is kept as is and written
    /// back unchanged.
    /// </summary>
    public enum ParticleDynamics
    {

        [Description("Particles travel at a constant velocity and trajectory for the duration of the effect.")]
        Default = 0,


        [Description("Particles are affected by gravity but disappear when they collide with the ground.")]
        Gravity_GroundDisappear = 1,


        [Description("Particles are affected by gravity but will bounce off the ground.")]
        Gravity_GroundBounce = 2,


        [Description("Particles are affected by gravity but will stick to the ground and stay in place.")]
        Gravity_GroundStick = 3,


        [Description("Particles are affected by wind.")]
        Wind = 4,


        [Description("Particles will align themselves to the surface of the water plane, and if given a speed, will travel outwards from the center of the effect.")]
        Water = 5,


        [Description("All particles created will stay local to an emitter’s orientation and translation.")]
        StayLocal = 6,


        [Description("Particles will align themselves to the surface of the ground plane, and if given a speed, will follow the contours of the landscape.")]
        StayOnGround = 7,


        [Description("Particles are affected by gravity but will ignore the ground plane.")]
        Gravity_IgnoreGround = 8,


        [Description("Particles will align itself to the highest surface.")]
        Elevate = 9,


        [Description("Particles will be attracted back to the emitter.")]
        EmitterAttract = 10,
    }



    /// <summary>
    /// The Style override fixes this effect's kind to Spray, and its settings mirror the keys of
    /// its Lua table.
    /// </summary>
    public class SprayEffect : Effect
    {
        public override EffectStyle Style { get; } = EffectStyle.Spray;
        /// <summary>
        /// Both events are raised with the effect the ParticleFX reference points to, not with this
        /// spray, before and after that reference updates.
        /// </summary>
        public event EffectUpdate BeforeUpdate;
        public event EffectUpdate AfterUpdate;

        /// <summary>
        /// Keyframe properties without a setter are assigned once in the constructor, and the
        /// instance they hold cannot be replaced afterwards; ParticleSpeed is the only keyframe
        /// property with a setter.
        /// </summary>
        public FloatKeyframes EmitterDeviation { get; }
        public EmitterDirection EmitterDirection { get; set; }
        public float EmitterDrag { get; set; }
        public float EmitterDuration { get; set; }
        public float EmitterInheritVelocity { get; set; }
        public bool EmitterLoop { get; set; }
        public VectorKeyframes EmitterOffset { get; }
        public FloatKeyframes EmitterRate { get; }
        public FloatKeyframes EmitterRateLODPercent { get; }
        public FloatKeyframes EmitterRotationRate { get; }
        public bool EmitterScaleSpeed { get; set; }
        public VectorKeyframes EmitterVolume { get; }
        public FloatKeyframes GravwellStrength { get; }
        public FloatKeyframes ParticleScale { get; }
        public ParticleDynamics ParticleDynamics { get; set; }
        public FloatKeyframes ParticleSpeed { get; set; }


        /// <summary>
        /// These attributes give a property grid the custom editor and converter for this value;
        /// the initialiser creates the reference before the constructor body assigns its Name.
        /// </summary>
        [Editor(typeof(EffectReferenceEditor), typeof(UITypeEditor)),
        TypeConverter(typeof(EffectConverter))]
        public EffectReference ParticleFX { get; set; } = new EffectReference();
        public bool ForceFirst { get; set; }

        /// <summary>
        /// Keys are read in lowercase, for example emitter_rate_lod%, while WriteProperties writes
        /// them capitalised, so a new setting needs both spellings kept in step.
        /// </summary>
        protected internal SprayEffect(string filename, string name, LuaTable table)
            : base(filename, name, table)
        {
            this.EmitterDeviation = this.GetPropertyValue<FloatKeyframes>("emitter_deviation", new FloatKeyframes());
            this.EmitterDirection = (EmitterDirection)this.GetPropertyValue<int>("emitter_direction", 0);
            this.EmitterDrag = this.GetPropertyValue<float>("emitter_drag", 0);
            this.EmitterDuration = this.GetPropertyValue<float>("emitter_duration", 0);
            this.EmitterInheritVelocity = this.GetPropertyValue<float>("emitter_inheritvelocity", 0);
            this.EmitterLoop = this.GetPropertyValue<bool>("emitter_loop", false);
            this.EmitterOffset = this.GetPropertyValue<VectorKeyframes>("emitter_offset", new VectorKeyframes());
            this.EmitterRate = this.GetPropertyValue<FloatKeyframes>("emitter_rate", new FloatKeyframes());
            this.EmitterRateLODPercent = this.GetPropertyValue<FloatKeyframes>("emitter_rate_lod%", new FloatKeyframes());
            this.EmitterRotationRate = this.GetPropertyValue<FloatKeyframes>("emitter_rotrate", new FloatKeyframes());
            this.EmitterScaleSpeed = this.GetPropertyValue<bool>("emitter_scalespeed", false);
            this.EmitterVolume = this.GetPropertyValue<VectorKeyframes>("emitter_volume", new VectorKeyframes());
            this.GravwellStrength = this.GetPropertyValue<FloatKeyframes>("gravwell_strength", new FloatKeyframes());
            this.ParticleScale = this.GetPropertyValue<FloatKeyframes>("particle_scale", new FloatKeyframes());
            this.ParticleDynamics = (ParticleDynamics)this.GetPropertyValue<int>("particle_dynamics", 0);
            this.ParticleFX.Name = this.GetPropertyValue<string>("particle_fx", "");
            this.ParticleSpeed = this.GetPropertyValue<FloatKeyframes>("particle_speed", new FloatKeyframes());
            this.ForceFirst = this.GetPropertyValue<bool>("force_first", false);

            // Handlers are attached only after Name has been assigned above, so any update that
            // assignment may raise is not relayed to this spray's subscribers.
            ParticleFX.BeforeUpdate += EffectReference_BeforeUpdate;
            ParticleFX.AfterUpdate += EffectReference_AfterUpdate;
        }

        void EffectReference_BeforeUpdate(EffectReference reference)
        {
            // Passes reference.Effect, so subscribers receive the referenced effect rather than
            // this spray.
            if (BeforeUpdate != null) BeforeUpdate(reference.Effect);
        }

        void EffectReference_AfterUpdate(EffectReference reference)
        {
            // An unresolved name is reported with a modal message box, but AfterUpdate is still
            // raised afterwards with whatever reference.Effect holds.
            if (!reference.IsValid)
                MessageBox.Show("The referenced effect \"" + reference.Name + "\" does not exist in the current data paths.");
            if (AfterUpdate != null) AfterUpdate(reference.Effect);
        }

        protected override void WriteProperties(StreamWriter sw)
        {
            // i is incremented once per call, so each property's index comes from its position in
            // this list: Emitter_Duration gets 0, Emitter_Loop 1, up to Force_First at 17;
            // inserting or reordering lines shifts every later index.
            int i = 0;
            WriteProperty(sw, i++, "Emitter_Duration", EmitterDuration);
            WriteProperty(sw, i++, "Emitter_Loop", EmitterLoop);
            WriteProperty(sw, i++, "Emitter_ScaleSpeed", EmitterScaleSpeed);
            // Enums are written as their integer values, matching the casts used when reading.
            WriteProperty(sw, i++, "Emitter_Direction", (int)EmitterDirection);
            WriteProperty(sw, i++, "Emitter_InheritVelocity", EmitterInheritVelocity);
            WriteProperty(sw, i++, "Emitter_Drag", EmitterDrag);
            WriteProperty(sw, i++, "Emitter_Rate", EmitterRate);
            WriteProperty(sw, i++, "Emitter_Rate_LOD%", EmitterRateLODPercent);
            WriteProperty(sw, i++, "Emitter_Deviation", EmitterDeviation);
            WriteProperty(sw, i++, "Emitter_Volume", EmitterVolume);
            WriteProperty(sw, i++, "Emitter_Offset", EmitterOffset);
            WriteProperty(sw, i++, "Particle_Speed", ParticleSpeed);
            WriteProperty(sw, i++, "Emitter_RotRate", EmitterRotationRate);
            // Only the reference's name is saved, not the settings of the referenced effect.
            WriteProperty(sw, i++, "Particle_Fx", ParticleFX.Name);
            WriteProperty(sw, i++, "Particle_Dynamics", (int)ParticleDynamics);
            WriteProperty(sw, i++, "Gravwell_Strength", GravwellStrength);
            WriteProperty(sw, i++, "Particle_Scale", ParticleScale);
            WriteProperty(sw, i++, "Force_First", ForceFirst);
        }

    }
}
