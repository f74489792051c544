/*
 * Welcome dialog showing the logo, the title and a caption above an Ingresar button that closes
 * the dialog with OK. The logo, title and caption are docked to the top, and a filling panel below
 * them holds the button, which stays centered as the panel resizes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RPQ.App.Forms;

/// <summary>Pantalla inicial: logo, título y el botón para ingresar.</summary>
public class FormBienvenida : Form
{
    /// <summary>
    /// Same color as in BannerTorlelin, but defined separately here.
    /// </summary>
    private static readonly Color Celeste = Color.FromArgb(47, 111, 176);

    public FormBienvenida()
    {
        Text = "Registro de Prácticas Quirúrgicas";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterScreen;
        MaximizeBox = false;
        MinimizeBox = false;
        BackColor = Color.White;
        // The top-docked heights add up to 340 + 48 + 60 = 448, which leaves the button panel 600
        // by 172.
        ClientSize = new Size(600, 620);
        Font = new Font("Segoe UI", 9.75f);

        // CargarLogo returns null when no matching resource exists; the PictureBox then just shows
        // white space.
        var logo = BannerTorlelin.CargarLogo();
        var picLogo = new PictureBox
        {
            Image = logo,
            SizeMode = PictureBoxSizeMode.Zoom,
            Dock = DockStyle.Top,
            Height = 340,
            BackColor = Color.White
        };

        var lblTitulo = new Label
        {
            Text = "Registro de Prácticas Quirúrgicas",
            Font = new Font("Segoe UI", 18f, FontStyle.Bold),
            ForeColor = Celeste,
            Dock = DockStyle.Top,
            Height = 48,
            TextAlign = ContentAlignment.MiddleCenter
        };

        var lblLeyenda = new Label
        {
            Text = "El presente instrumento fue provisto por la Fundación Ejemplo Sur",
            Font = new Font("Segoe UI", 11f, FontStyle.Italic),
            ForeColor = SystemColors.ControlDarkDark,
            Dock = DockStyle.Top,
            Height = 60,
            TextAlign = ContentAlignment.MiddleCenter
        };

        var btnIngresar = new Button
        {
            Text = "Ingresar  ➜",
            Font = new Font("Segoe UI", 13f, FontStyle.Bold),
            ForeColor = Color.White,
            BackColor = Celeste,
            FlatStyle = FlatStyle.Flat,
            Size = new Size(220, 54),
            Anchor = AnchorStyles.None
        };
        btnIngresar.FlatAppearance.BorderSize = 0;
        // Clicking Ingresar, or pressing Enter through AcceptButton, closes the dialog with OK.
        btnIngresar.Click += (_, _) => { DialogResult = DialogResult.OK; Close(); };

        var panelBoton = new Panel { Dock = DockStyle.Fill };
        panelBoton.Controls.Add(btnIngresar);
        // The initial call places the button before the first layout, and the Resize handler keeps
        // it centered afterwards.
        panelBoton.Resize += (_, _) => CentrarBoton(panelBoton, btnIngresar);
        CentrarBoton(panelBoton, btnIngresar);

        // Docked controls added later take the outer positions, so picLogo ends up at the very
        // top, followed by the title and then the caption. The Fill panel gets whatever space
        // remains.
        Controls.Add(panelBoton);
        Controls.Add(lblLeyenda);
        Controls.Add(lblTitulo);
        Controls.Add(picLogo);

        AcceptButton = btnIngresar;
    }

    /// <summary>
    /// Centers the button horizontally and vertically but keeps it at least 8 from the top. With a
    /// 600 by 172 panel and a 220 by 54 button it lands at (190, 59). A panel only 60 high would
    /// give (60-54)/2 = 3, which is raised to 8.
    /// </summary>
    private static void CentrarBoton(Control cont, Control btn)
    {
        btn.Location = new Point(
            (cont.Width - btn.Width) / 2,
            Math.Max(8, (cont.Height - btn.Height) / 2));
    }
}
