/*
 * Builds a read-only statistics window with a tab control. The first tab shows the figures from
 * `estadisticas.Calcular()`, and one more tab per institution of the session's resident shows the
 * figures from `CalcularPara` with that institution's Id. Each tab comes from `CrearVista`, which
 * puts the total in a heading and lays out four count tables, each built by `CrearCuadro` from a
 * list of `ConteoItem`. All figures are read once in the constructor and are not recalculated
 * while the window is open.
 */
using RPQ.Domain;
using RPQ.Domain.Entities;
using RPQ.Services.Interfaces;
using RPQ.Services;

namespace RPQ.App.Forms;

/// <summary>
/// Estadísticas personales: totales generales y por cada institución donde trabajó el residente,
/// con desgloses por nivel, especialidad, vía de abordaje y actuación.
/// Vista de solo lectura.
/// </summary>
public class FormEstadisticas : Form
{
    public FormEstadisticas(IEstadisticasService estadisticas, IResidenteService residentes, SesionActual sesion)
    {
        Text = "Estadísticas personales";
        StartPosition = FormStartPosition.CenterParent;
        MinimumSize = new Size(760, 580);
        Size = new Size(820, 640);
        Font = new Font("Segoe UI", 9.75f);

        var tabs = new TabControl { Dock = DockStyle.Fill };
        
        // Pestaña consolidada
        var tabConsolidado = new TabPage("Todas las instituciones");
        tabConsolidado.Controls.Add(CrearVista(estadisticas.Calcular()));
        tabs.TabPages.Add(tabConsolidado);

        // Tabs follow the order that `ObtenerInstituciones` returns; a resident with no
        // institutions gets only the first tab.
        foreach (var institucion in residentes.ObtenerInstituciones(sesion.ResidenteId))
        {
            var tab = new TabPage(institucion.Nombre);
            tab.Controls.Add(CrearVista(estadisticas.CalcularPara(institucion.Id)));
            tabs.TabPages.Add(tab);
        }

        Controls.Add(tabs);
    }

    private static Control CrearVista(EstadisticasPersonales e)
    {
        var panel = new Panel { Dock = DockStyle.Fill };

        var lbl = new Label
        {
            Text = $"Total de cirugías realizadas: {e.Total}",
            Font = new Font("Segoe UI", 14, FontStyle.Bold),
            Dock = DockStyle.Top,
            Height = 44,
            Padding = new Padding(16, 12, 16, 6)
        };

        // Two rows and two columns at 50% each split the view into four equal quadrants at any
        // window size.
        var tabla = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            ColumnCount = 2,
            RowCount = 2,
            Padding = new Padding(10)
        };
        tabla.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
        tabla.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
        tabla.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
        tabla.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));

        // `Add` takes column, then row, so these boxes fill top-left, top-right, bottom-left and
        // bottom-right.
        tabla.Controls.Add(CrearCuadro("Por nivel", e.PorNivel), 0, 0);
        tabla.Controls.Add(CrearCuadro("Por especialidad", e.PorEspecialidad), 1, 0);
        tabla.Controls.Add(CrearCuadro("Por vía de abordaje", e.PorViaAbordaje), 0, 1);
        tabla.Controls.Add(CrearCuadro("Por actuación", e.PorActuacion), 1, 1);

        // The Fill table is added before the Top label because WinForms docks the last-added
        // control first, so the label takes its 44 pixels and the table fills the rest.
        panel.Controls.Add(tabla);
        panel.Controls.Add(lbl);
        return panel;
    }

    private static Control CrearCuadro(string titulo, IReadOnlyList<ConteoItem> datos)
    {
        var caja = new GroupBox { Text = titulo, Dock = DockStyle.Fill, Padding = new Padding(6) };
        var grid = new DataGridView
        {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false,
            AllowUserToResizeRows = false, RowHeadersVisible = false, AutoGenerateColumns = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
            AllowUserToResizeColumns = false
        };
        // `AutoGenerateColumns` is off, so only these two columns appear, and `nameof` ties each
        // `DataPropertyName` to its `ConteoItem` property.
        grid.Columns.Add(new DataGridViewTextBoxColumn
        {
            HeaderText = "Categoría", DataPropertyName = nameof(ConteoItem.Categoria),
            AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
        });
        grid.Columns.Add(new DataGridViewTextBoxColumn
        {
            HeaderText = "Cantidad", DataPropertyName = nameof(ConteoItem.Cantidad), Width = 90,
            DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleRight }
        });
        // An empty list shows the two headers with no rows.
        grid.DataSource = datos.ToList();
        caja.Controls.Add(grid);
        return caja;
    }
}
