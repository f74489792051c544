/*
 * Main window for the active resident: a header with the resident's name and registration data,
 * and a column of buttons that open the other screens as modal dialogs. Each dialog is resolved
 * from the `IServiceProvider` and disposed after it closes. `SesionActual` is the shared state
 * that holds the active resident. Editing the resident or switching to another one writes the new
 * resident into the session and then refreshes the header, because the labels are filled only by
 * `RefrescarEncabezado`. Exporting asks for a file path, writes the Excel report and offers to
 * open it.
 */
using Microsoft.Extensions.DependencyInjection;
using RPQ.Services.Interfaces;
using RPQ.Services;

namespace RPQ.App.Forms;

/// <summary>
/// Pantalla principal. Ofrece las acciones principales del residente (alta, historial,
/// estadísticas y exportación) y los accesos complementarios.
/// </summary>
public class FormPrincipal : Form
{
    private readonly IServiceProvider _sp;
    private readonly SesionActual _sesion;
    private readonly Label _lblResidente = new() { AutoSize = true, Font = new Font("Segoe UI", 12f, FontStyle.Bold) };
    private readonly Label _lblMatriculaDni = new() { AutoSize = true, ForeColor = SystemColors.GrayText };

    public FormPrincipal(IServiceProvider sp, SesionActual sesion)
    {
        _sp = sp;
        _sesion = sesion;

        Text = "Registro de Prácticas Quirúrgicas";
        StartPosition = FormStartPosition.CenterScreen;
        MinimumSize = new Size(820, 640);
        Size = new Size(820, 640);
        Font = new Font("Segoe UI", 9.75f);

        var banner = BannerTorlelin.Crear(true);

        // Encabezado: residente activo
        var encabezado = new Panel { Dock = DockStyle.Top, Height = 60, Padding = new Padding(24, 10, 24, 8) };
        _lblResidente.Location = new Point(24, 10);
        _lblMatriculaDni.Location = new Point(24, 36);
        encabezado.Controls.Add(_lblResidente);
        encabezado.Controls.Add(_lblMatriculaDni);

        // Acciones principales (apiladas verticalmente)
        var acciones = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            ColumnCount = 1,
            AutoScroll = true,
            Padding = new Padding(24, 12, 24, 12)
        };
        // With a single column, each added button takes the next row, so they stack in this order,
        // and `AutoScroll` lets the list scroll when it does not fit.
        acciones.Controls.Add(CrearBoton("➕  Nueva práctica", (_, _) => NuevaPractica()));
        acciones.Controls.Add(CrearBoton("📋  Historial de prácticas", (_, _) => AbrirHistorial()));
        acciones.Controls.Add(CrearBoton("📊  Estadísticas", (_, _) => AbrirEstadisticas()));
        acciones.Controls.Add(CrearBoton("📤  Exportar reporte (Excel)", (_, _) => Exportar()));
        acciones.Controls.Add(CrearBoton("✏️  Editar mis datos", (_, _) => EditarDatos()));
        acciones.Controls.Add(CrearBoton("🔄  Cambiar de residente", (_, _) => CambiarResidente()));

        // The Fill panel is added first because WinForms docks the last-added controls first, so
        // the header is placed at the top before the actions take the remaining space.
        Controls.Add(acciones);
        Controls.Add(encabezado);
        Controls.Add(banner);

        RefrescarEncabezado();
    }

    private Button CrearBoton(string texto, EventHandler onClick)
    {
        var b = new Button
        {
            Text = texto,
            TextAlign = ContentAlignment.MiddleLeft,
            Dock = DockStyle.Top,
            Height = 46,
            Margin = new Padding(0, 0, 0, 10),
            Font = new Font("Segoe UI", 11f),
            FlatStyle = FlatStyle.System,
            Padding = new Padding(12, 0, 0, 0)
        };
        b.Click += onClick;
        return b;
    }

    private void RefrescarEncabezado()
    {
        var r = _sesion.Residente;
        _lblResidente.Text = r?.Nombre ?? "";
        // Blank parts are dropped before joining, so the separator appears only between two
        // present values. For example, Matricula "123" with an empty Dni gives "Mat. 123", both
        // present give "Mat. 123   ·   DNI 456", and neither gives an empty string.
        _lblMatriculaDni.Text = r is null
            ? ""
            : string.Join("   ·   ", new[] {
                string.IsNullOrWhiteSpace(r.Matricula) ? null : "Mat. " + r.Matricula,
                string.IsNullOrWhiteSpace(r.Dni) ? null : "DNI " + r.Dni
            }.Where(s => s is not null));
    }

    private void NuevaPractica()
    {
        using var dlg = _sp.GetRequiredService<FormAltaPractica>();
        dlg.ShowDialog(this);
    }

    private void AbrirHistorial()
    {
        using var dlg = _sp.GetRequiredService<FormHistorial>();
        dlg.ShowDialog(this);
    }

    private void AbrirEstadisticas()
    {
        using var dlg = _sp.GetRequiredService<FormEstadisticas>();
        dlg.ShowDialog(this);
    }

    private void EditarDatos()
    {
        // With no active resident there is nothing to edit, so the dialog is not opened.
        if (_sesion.Residente is null) return;
        using var dlg = _sp.GetRequiredService<FormResidente>();
        dlg.CargarParaEdicion(_sesion.Residente);
        // The session's resident is replaced only on OK with a result. The labels do not follow
        // the session by themselves, so the header is refreshed by hand.
        if (dlg.ShowDialog(this) == DialogResult.OK && dlg.Resultado is not null)
        {
            _sesion.Residente = dlg.Resultado;
            RefrescarEncabezado();
        }
        // Institutions added before a Cancel were already saved, so the session reads them again.
        else
            _sesion.Residente.Instituciones = _sp.GetRequiredService<IResidenteService>()
                .ObtenerInstituciones(_sesion.Residente.Id).ToList();
    }

    private void CambiarResidente()
    {
        using var dlg = _sp.GetRequiredService<FormSeleccionResidente>();
        // The session changes only on OK with a chosen resident; a cancel leaves both the session
        // and the header as they were.
        if (dlg.ShowDialog(this) == DialogResult.OK && dlg.ResidenteElegido is not null)
        {
            _sesion.Residente = dlg.ResidenteElegido;
            RefrescarEncabezado();
        }
    }

    private void Exportar()
    {
        var reportes = _sp.GetRequiredService<IReporteService>();

        // The suggested name comes from the report service; with `AddExtension` and `DefaultExt`,
        // a name typed without an extension gets ".xlsx".
        using var save = new SaveFileDialog
        {
            Title = "Guardar reporte",
            Filter = "Excel (*.xlsx)|*.xlsx",
            DefaultExt = "xlsx",
            AddExtension = true,
            FileName = reportes.NombreArchivoSugerido()
        };
        // A cancelled save dialog ends the export before anything is written.
        if (save.ShowDialog(this) != DialogResult.OK) return;

        try
        {
            reportes.ExportarExcel(save.FileName);

            var r = MessageBox.Show("Reporte guardado en:\n" + save.FileName + "\n\n¿Querés abrirlo ahora?",
                "Reporte exportado", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
            // `UseShellExecute` hands the path to the operating system, which opens it with the
            // application registered for .xlsx files.
            if (r == DialogResult.Yes)
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(save.FileName) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            // The try block covers both the export and the launch of the file, so an exception
            // from either ends here with its message shown.
            MessageBox.Show("No se pudo exportar el reporte:\n" + ex.Message, "Error al exportar", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void Proximamente(string pantalla)
    {
        MessageBox.Show("«" + pantalla + "» estará disponible en la próxima versión.",
            "En construcción", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }
}
