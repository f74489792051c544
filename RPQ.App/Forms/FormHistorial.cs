/*
 * Shows the resident's practices in one read-only grid per institution and lets the user add, edit
 * and delete them. The constructor creates a tab and a grid per institution, keyed by institution
 * Id in `_grids` and in each tab's `Tag`, then calls `Recargar`. `Recargar` fetches every
 * practice, groups them by institution, binds each grid to flattened `Fila` rows and writes the
 * row count into the tab title. Edit and delete act on the current row of the selected tab, fetch
 * the practice again by Id, and call `Recargar` after a confirmed change.
 */
using Microsoft.Extensions.DependencyInjection;
using RPQ.Domain;
using RPQ.Domain.Entities;
using RPQ.Services;
using RPQ.Services.Interfaces;

namespace RPQ.App.Forms;

/// <summary>
/// Historial de prácticas del residente, una pestaña por institución.
/// Permite alta, edición y borrado.
/// </summary>
public class FormHistorial : Form
{
    private readonly IServiceProvider _sp;
    private readonly IPracticaService _practicas;
    private readonly IResidenteService _residentes;
    private readonly SesionActual _sesion;
    private readonly TabControl _tabs = new() { Dock = DockStyle.Fill };
    private readonly Dictionary<int, DataGridView> _grids = new();

    public FormHistorial(IServiceProvider sp, IPracticaService practicas, IResidenteService residentes, SesionActual sesion)
    {
        _sp = sp;
        _practicas = practicas;
        _residentes = residentes;
        _sesion = sesion;

        Text = "Historial de prácticas";
        StartPosition = FormStartPosition.CenterParent;
        MinimumSize = new Size(940, 520);
        Size = new Size(1040, 620);
        Font = new Font("Segoe UI", 9.75f);

        // Barra de acciones
        var barra = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
        var bAlta = new ToolStripButton("➕ Nueva práctica");
        var bEditar = new ToolStripButton("✏️ Editar");
        var bBorrar = new ToolStripButton("🗑 Borrar");
        bAlta.Click += (_, _) => AbrirAlta(null);
        bEditar.Click += (_, _) => EditarSeleccionada();
        bBorrar.Click += (_, _) => BorrarSeleccionada();
        barra.Items.AddRange(new ToolStripItem[] { bAlta, new ToolStripSeparator(), bEditar, bBorrar });

        // Una pestaña por institución
        foreach (var inst in _residentes.ObtenerInstituciones(_sesion.ResidenteId))
        {
            var grid = CrearGrid();
            _grids[inst.Id] = grid;
            // The Id kept in `Tag` is what `Recargar` matches to find the tab whose title gets the
            // count.
            var tab = new TabPage(inst.Nombre) { Tag = inst.Id };
            tab.Controls.Add(grid);
            _tabs.TabPages.Add(tab);
        }

        Controls.Add(_tabs);
        Controls.Add(barra);

        // This label appears only when the resident has no institutions, so there are no grids to
        // act on.
        if (_tabs.TabPages.Count == 0)
            Controls.Add(new Label { Text = "Este residente no tiene instituciones cargadas.", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = SystemColors.GrayText });

        Recargar();
    }

    // ------------------------------------------------------------
    // Grid
    // ------------------------------------------------------------
    private DataGridView CrearGrid()
    {
        var grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            MultiSelect = false,
            AutoGenerateColumns = true,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            RowHeadersVisible = false
        };
        // `RowIndex` is -1 for a header double-click, so only data rows start an edit.
        grid.CellDoubleClick += (_, e) => { if (e.RowIndex >= 0) EditarSeleccionada(); };
        // Mono binds the grid again when its handle is created, which regenerates the columns, so
        // the columns are formatted after every binding.
        grid.DataBindingComplete += (_, _) => FormatearColumnas(grid);
        return grid;
    }

    private static void FormatearColumnas(DataGridView grid)
    {
        // Generated columns carry the names of `Fila`'s properties, and each pattern check skips a
        // name that is absent instead of throwing; `Id` stays bound for lookups but hidden.
        if (grid.Columns["Id"] is { } idCol) idCol.Visible = false;
        if (grid.Columns["Fecha"] is { } fCol)
        {
            fCol.DefaultCellStyle.Format = "dd/MM/yyyy";
            // Taking the date column out of fill mode keeps it at a fixed 90 pixels while the
            // others share the remaining width.
            fCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            fCol.Width = 90;
        }
        // `FillWeight` is relative to the default of 100, so Cirugia gets 2.2 times and
        // Diagnostico 1.6 times the width of Nivel, Especialidad, Via or Actuacion.
        if (grid.Columns["Cirugia"] is { } cCol) cCol.FillWeight = 220;
        if (grid.Columns["Diagnostico"] is { } dCol) dCol.FillWeight = 160;
    }

    /// <summary>Recarga todas las pestañas agrupando por institución.</summary>
    private void Recargar()
    {
        var todas = _practicas.ObtenerTodas();
        // Grouping once by `InstitucionId` gives each grid its own list; a practice whose
        // institution has no tab is not shown.
        var porInstitucion = todas.GroupBy(p => p.InstitucionId).ToDictionary(g => g.Key, g => g.ToList());

        foreach (var (institucionId, grid) in _grids.Select(p => (p.Key, p.Value)))
        {
            // An institution without practices gets an empty list, which clears rows left from an
            // earlier binding.
            var lista = porInstitucion.TryGetValue(institucionId, out var l) ? l : new List<Practica>();
            grid.DataSource = lista.Select(p => new Fila
            {
                Id = p.Id,
                Fecha = p.Fecha,
                Cirugia = p.Cirugia is null ? p.CodigoCirugia : $"{p.Cirugia.Descripcion} ({p.Cirugia.Codigo})",
                Nivel = p.Cirugia?.NivelComplejidad.ToString() ?? "",
                Especialidad = p.Cirugia?.Especialidad ?? "",
                Via = p.ViaAbordaje.Descripcion(),
                Actuacion = p.Actuacion.Descripcion(),
                Diagnostico = p.Diagnostico
            }).ToList();

            // Contador en el título de la pestaña
            var tabIdx = _tabs.TabPages.Cast<TabPage>().ToList().FindIndex(t => (int?)t.Tag == institucionId);
            // The title is rebuilt from the institution's name, not from the current tab text, so
            // a reload turns "Name (3)" into "Name (4)" rather than "Name (3) (4)".
            if (tabIdx >= 0) _tabs.TabPages[tabIdx].Text = $"{ObtenerNombreTab(institucionId)} ({lista.Count})";
        }
    }

    private string ObtenerNombreTab(int institucionId) =>
        _residentes.ObtenerInstituciones(_sesion.ResidenteId).FirstOrDefault(i => i.Id == institucionId)?.Nombre ?? "";

    // ------------------------------------------------------------
    // Acciones sobre la pestaña activa
    // ------------------------------------------------------------
    private DataGridView? GridActual() =>
        _tabs.SelectedTab?.Controls.OfType<DataGridView>().FirstOrDefault();

    private Practica? PracticaSeleccionada()
    {
        var grid = GridActual();
        // A `Fila` holds only display values and the Id, so the full `Practica` is fetched again
        // by Id; no tab, no current row or an unbound row yields null.
        if (grid?.CurrentRow?.DataBoundItem is not Fila fila) return null;
        return _practicas.ObtenerPorId(fila.Id);
    }

    private void AbrirAlta(Practica? paraEditar)
    {
        // The dialog is resolved from the service provider and disposed when the method returns; a
        // null argument opens it for a new practice, and the grids reload only on OK.
        using var dlg = _sp.GetRequiredService<FormAltaPractica>();
        if (paraEditar is not null) dlg.CargarParaEdicion(paraEditar);
        if (dlg.ShowDialog(this) == DialogResult.OK) Recargar();
    }

    private void EditarSeleccionada()
    {
        var p = PracticaSeleccionada();
        if (p is null) { MessageBox.Show("Seleccioná una práctica.", "Editar", MessageBoxButtons.OK, MessageBoxIcon.Information); return; }
        AbrirAlta(p);
    }

    private void BorrarSeleccionada()
    {
        var p = PracticaSeleccionada();
        if (p is null) { MessageBox.Show("Seleccioná una práctica.", "Borrar", MessageBoxButtons.OK, MessageBoxIcon.Information); return; }
        // Nothing is deleted unless the user answers Yes; the date and surgery code identify the
        // record in the prompt.
        var r = MessageBox.Show($"¿Borrar la práctica del {p.Fecha:dd/MM/yyyy} ({p.CodigoCirugia})?", "Confirmar borrado", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
        if (r != DialogResult.Yes) return;
        _practicas.Eliminar(p.Id);
        Recargar();
    }

    /// <summary>Fila aplanada para el grid.</summary>
    private sealed class Fila
    {
        public int Id { get; init; }
        public DateTime Fecha { get; init; }
        public string Cirugia { get; init; } = "";
        public string Nivel { get; init; } = "";
        public string Especialidad { get; init; } = "";
        public string Via { get; init; } = "";
        public string Actuacion { get; init; } = "";
        public string Diagnostico { get; init; } = "";
    }
}
