using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace FXToolRM.FX
{
    /// <summary>
    /// Names another effect by its script, art/fx/&lt;name&gt;.lua in a data path.
    /// </summary>
    public class EffectReference
    {
        public event EffectReferenceUpdate BeforeUpdate;
        public event EffectReferenceUpdate AfterUpdate;

        string name = "";

        public string Name
        {
            get { return name; }
            set
            {
                if (BeforeUpdate != null) BeforeUpdate(this);
                name = value;
                if (AfterUpdate != null) AfterUpdate(this);
            }
        }

        string Filename
        {
            get { return Effect.FindDataFile(Path.Combine("art", "fx", Name + ".lua")); }
        }

        /// <summary>
        /// The effect loaded from the script the name names, or null where there is none.
        /// </summary>
        public Effect Effect
        {
            get { return IsValid ? Effect.Load(Filename) : null; }
        }

        public bool IsValid
        {
            get { return Filename != null; }
        }
    }

    /// <summary>
    /// Shows a reference as its name, and sets typed text as the name of the reference the grid
    /// holds, so that the handlers attached to it stay.
    /// </summary>
    public class EffectConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var reference = (EffectReference)context.PropertyDescriptor.GetValue(context.Instance);
            reference.Name = (string)value;
            return reference;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string)) return ((EffectReference)value).Name;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Picks an effect script and takes its name.
    /// </summary>
    public class EffectReferenceEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var reference = (EffectReference)value;
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = "Effect scripts (*.lua)|*.lua";
                dialog.InitialDirectory = Effect.DataPaths.Select(p => Path.Combine(p, "art", "fx")).FirstOrDefault();
                if (dialog.ShowDialog() == DialogResult.OK)
                    reference.Name = Path.GetFileNameWithoutExtension(dialog.FileName);
            }
            return reference;
        }
    }
}
