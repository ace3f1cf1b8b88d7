// Stand-in for Cyotek.Windows.Forms.ColorPickerDialog (NuGet package Cyotek.Windows.Forms.ColorPicker,
// which is not served here). Only the members ColorSettingsForm uses: Color, ShowAlphaChannel,
// ShowDialog(owner) and Dispose. It hands on to WinForms' ColorDialog, which has no alpha channel.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Cyotek.Windows.Forms
{
    public sealed class ColorPickerDialog : IDisposable
    {
        private readonly ColorDialog dialog = new ColorDialog { FullOpen = true };

        /// <summary>
        /// The color shown when the dialog opens, and the chosen one after OK.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// With the alpha channel shown the chosen color keeps the alpha of Color (ColorDialog
        /// cannot edit it); without it the chosen color is opaque.
        /// </summary>
        public bool ShowAlphaChannel { get; set; }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            dialog.Color = Color;
            DialogResult result = dialog.ShowDialog(owner);
            if (result == DialogResult.OK)
            {
                Color = ShowAlphaChannel ? Color.FromArgb(Color.A, dialog.Color) : Color.FromArgb(255, dialog.Color);
            }
            return result;
        }

        public void Dispose()
        {
            dialog.Dispose();
        }
    }
}
