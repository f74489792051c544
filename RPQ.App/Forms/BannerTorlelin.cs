using System.Drawing;
using System.Reflection;

namespace RPQ.App.Forms;

/// <summary>
/// Franja superior de todas las pantallas: logo a la derecha y leyenda.
/// El logo sale del recurso embebido logo_torlelin.
/// </summary>
public static class BannerTorlelin
{
    private static readonly Color Celeste = Color.FromArgb(47, 111, 176);

    /// <summary>
    /// conTitulo adds the title label and makes the banner 150 px tall instead of 120.
    /// </summary>
    public static Panel Crear(bool conTitulo)
    {
        var panel = new Panel
        {
            Dock = DockStyle.Top,
            Height = conTitulo ? 150 : 120,
            BackColor = Celeste,
            Padding = new Padding(16, 8, 12, 8)
        };

        var logo = CargarLogo();
        // If the logo resource is missing, the banner is shown without an image rather than
        // failing.
        if (logo != null)
        {
            panel.Controls.Add(new PictureBox
            {
                Image = logo, SizeMode = PictureBoxSizeMode.Zoom, Dock = DockStyle.Right,
                Width = 240, BackColor = Color.Transparent
            });
        }

        panel.Controls.Add(new Label
        {
            Text = "El presente instrumento fue provisto por la Fundación Ejemplo Sur",
            ForeColor = Color.White,
            Font = new Font("Segoe UI", 9.75f, FontStyle.Italic),
            AutoSize = false, Dock = DockStyle.Bottom, Height = 24, TextAlign = ContentAlignment.MiddleLeft
        });

        if (conTitulo)
        {
            panel.Controls.Add(new Label
            {
                Text = "Registro de Prácticas Quirúrgicas",
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 15f, FontStyle.Bold),
                AutoSize = false, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft
            });
        }

        return panel;
    }

    /// <summary>
    /// Matches any embedded resource whose name contains logo_torlelin, ignoring case, so the
    /// namespace prefix in the resource name does not matter. The first match wins. Returns null
    /// when there is none.
    /// </summary>
    public static Image? CargarLogo()
    {
        var asm = typeof(BannerTorlelin).Assembly;
        var recurso = asm.GetManifestResourceNames()
            .FirstOrDefault(n => n.IndexOf("logo_torlelin", StringComparison.OrdinalIgnoreCase) >= 0);
        if (recurso == null) return null;
        // The stream stays open: GDI+ reads the image from it for as long as the image lives.
        var stream = asm.GetManifestResourceStream(recurso)!;
        return Image.FromStream(stream);
    }
}
