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
    /// Names a texture by its data path, DATA: and the file's path under a data folder.
    /// </summary>
    public class TextureReference
    {
        public event TextureReferenceUpdate BeforeUpdate;
        public event TextureReferenceUpdate AfterUpdate;

        string dataPath = "";

        public string DataPath
        {
            get { return dataPath; }
            set
            {
                if (BeforeUpdate != null) BeforeUpdate(this);
                dataPath = value;
                if (AfterUpdate != null) AfterUpdate(this);
            }
        }

        public bool IsValid
        {
            get { return DataPath.StartsWith("DATA:") && Effect.FindDataFile(DataPath.Substring("DATA:".Length)) != null; }
        }
    }

    /// <summary>
    /// Shows a reference as its data path, and sets typed text as the data path of the reference
    /// the grid holds, so that the handlers attached to it stay.
    /// </summary>
    public class TextureConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var reference = (TextureReference)context.PropertyDescriptor.GetValue(context.Instance);
            reference.DataPath = (string)value;
            return reference;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string)) return ((TextureReference)value).DataPath;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Picks a texture file under a data folder and takes its data path.
    /// </summary>
    public class TextureReferenceEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var reference = (TextureReference)value;
            using (var dialog = new OpenFileDialog())
            {
                dialog.InitialDirectory = Effect.DataPaths.FirstOrDefault();
                if (dialog.ShowDialog() != DialogResult.OK) return reference;
                // A file under no data folder has no data path and is not taken.
                var file = Path.GetFullPath(dialog.FileName);
                var folder = Effect.DataPaths.Select(p => Path.GetFullPath(p).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar)
                    .FirstOrDefault(p => file.StartsWith(p));
                if (folder != null)
                    reference.DataPath = "DATA:" + file.Substring(folder.Length).Replace(Path.DirectorySeparatorChar, '/');
            }
            return reference;
        }
    }
}
