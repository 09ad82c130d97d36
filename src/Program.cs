using System;
using System.Linq;
using System.Windows.Forms;
using FXToolRM.FX;

namespace FXToolRM
{
    static class Program
    {
        /// <summary>
        /// FXToolRM.exe &lt;script.lua&gt; &lt;data folder&gt;...: edits the script in a property grid
        /// and saves it back to its file.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Effect.DataPaths.AddRange(args.Skip(1));
            var effect = Effect.Load(args[0]);

            var form = new Form { Text = effect.Filename, Width = 480, Height = 640 };
            var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = effect };
            var save = new Button { Dock = DockStyle.Bottom, Text = "Save" };
            save.Click += (sender, e) => effect.Save(effect.Filename);
            form.Controls.Add(grid);
            form.Controls.Add(save);
            Application.Run(form);
        }
    }
}
