/*
 * Dialog that builds a Practica from an institution, a date, a surgery from the nomenclature, a
 * diagnosis, an approach and an action, then hands it to the practice service. The constructor
 * fills the institution combo with the session resident's institutions and the surgery combo with
 * the full nomenclature, with nothing selected. CargarParaEdicion, called after construction,
 * switches the dialog to editing by storing the record's id and preselecting its values. Guardar
 * checks the selections and then registers or updates depending on that id. On success it closes
 * with OK; an ArgumentException keeps the dialog open with the message shown.
 */
using System.Windows.Forms;
using RPQ.Domain.Entities;
using RPQ.Domain.Enums;
using RPQ.Services;
using RPQ.Services.Interfaces;

namespace RPQ.App.Forms;

/// <summary>
/// Formulario de práctica: la cirugía se elige del nomenclador (lista con
/// búsqueda) y se muestran su nivel y especialidad junto a los demás datos.
/// </summary>
public class FormAltaPractica : Form
{
    private readonly INomencladorService _nomenclador;
    private readonly IPracticaService _practicas;

    private readonly DateTimePicker _dtpFecha = new() { Format = DateTimePickerFormat.Short, Width = 140 };
    private readonly ComboBox _cboInstitucion = new() { Width = 300, DropDownStyle = ComboBoxStyle.DropDownList };
    private readonly ComboBox _cboCirugia = new() { Width = 460 };
    private readonly Label _lblDerivado = new() { AutoSize = true, ForeColor = SystemColors.GrayText };
    private readonly TextBox _txtDiagnostico = new() { Multiline = true, Width = 460, Height = 60, ScrollBars = ScrollBars.Vertical };
    private readonly ComboBox _cboVia = new() { Width = 220 };
    private readonly ComboBox _cboActuacion = new() { Width = 220 };
    /// <summary>
    /// Null means a new practice. CargarParaEdicion sets it to the edited record's id, and Guardar
    /// uses it both as the Practica's Id and to choose Actualizar over Registrar.
    /// </summary>
    private int? _idEnEdicion;

    public FormAltaPractica(INomencladorService nomenclador, IPracticaService practicas,
                            IResidenteService residentes, SesionActual sesion)
    {
        _nomenclador = nomenclador;
        _practicas = practicas;

        // Each combo gets its own binding context, so its list is bound at once, before the
        // selections below and in CargarParaEdicion; under Mono, binding later resets them.
        _cboInstitucion.BindingContext = new BindingContext();
        _cboInstitucion.DisplayMember = "Texto";
        // Only the institutions returned for the session's resident are offered. Each one is
        // wrapped so the combo shows Nombre and keeps the whole entity in Valor.
        _cboInstitucion.DataSource = residentes.ObtenerInstituciones(sesion.ResidenteId)
            .Select(i => new ItemCombo<Institucion> { Valor = i, Texto = i.Nombre })
            .ToList();

        Text = "Nueva práctica";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Font = new Font("Segoe UI", 9.75f);

        // Items are sorted by description with a culture-aware, case-insensitive comparison. Each
        // is shown as description plus code, so description "Apendicectomía" with code 123 reads
        // "Apendicectomía (123)".
        var items = _nomenclador.ObtenerTodos()
            .OrderBy(i => i.Descripcion, StringComparer.CurrentCultureIgnoreCase)
            .Select(i => new ItemCombo<NomencladorItem>
            {
                Valor = i,
                Texto = i.Descripcion + " (" + i.Codigo + ")"
            })
            .ToList();
        // The combo stays editable so the user can type; SuggestAppend over ListItems completes
        // the text from the bound list.
        _cboCirugia.DropDownStyle = ComboBoxStyle.DropDown;
        _cboCirugia.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
        _cboCirugia.AutoCompleteSource = AutoCompleteSource.ListItems;
        _cboCirugia.DisplayMember = "Texto";
        _cboCirugia.BindingContext = new BindingContext();
        _cboCirugia.DataSource = items;
        // Clearing both index and text starts with no surgery chosen. The label then shows its
        // prompt, and Guardar refuses to save until one is picked.
        _cboCirugia.SelectedIndex = -1;
        _cboCirugia.Text = string.Empty;
        _cboCirugia.SelectedIndexChanged += (_, _) => ActualizarDerivado();

        ComboHelper.CargarEnum<ViaAbordaje>(_cboVia);
        ComboHelper.CargarEnum<Actuacion>(_cboActuacion);

        var btnGuardar = new Button { Text = "Guardar", AutoSize = true };
        btnGuardar.Click += (_, _) => Guardar();
        // Because the button has DialogResult.Cancel, clicking it closes the modal dialog with
        // Cancel without any handler.
        var btnCancelar = new Button { Text = "Cancelar", AutoSize = true, DialogResult = DialogResult.Cancel };

        var layout = new TableLayoutPanel
        {
            ColumnCount = 2,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = new Padding(16),
            Dock = DockStyle.Fill
        };

        Fila(layout, "Institución:", _cboInstitucion, 0);
        Fila(layout, "Fecha:", _dtpFecha, 1);
        Fila(layout, "Cirugía:", _cboCirugia, 2);

        // The derived label has no caption and sits in column 1 of row 3, directly under the
        // surgery combo.
        layout.Controls.Add(_lblDerivado, 1, 3);

        Fila(layout, "Diagnóstico:", _txtDiagnostico, 4);
        Fila(layout, "Vía de abordaje:", _cboVia, 5);
        Fila(layout, "Actuación:", _cboActuacion, 6);

        // With RightToLeft flow, the first-added Guardar lands at the right edge and Cancelar to
        // its left.
        var botones = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Top };
        botones.Controls.Add(btnGuardar);
        botones.Controls.Add(btnCancelar);
        layout.Controls.Add(botones, 1, 7);

        Controls.Add(layout);
        // Enter triggers Guardar and Esc triggers Cancelar.
        AcceptButton = btnGuardar;
        CancelButton = btnCancelar;

        ActualizarDerivado();
    }

    /// <summary>Carga los datos de una práctica existente para corregirla.</summary>
    public void CargarParaEdicion(Practica p)
    {
        // From here on, Guardar updates this id instead of registering a new practice.
        _idEnEdicion = p.Id;
        Text = "Editar práctica";
        _dtpFecha.Value = p.Fecha;
        _txtDiagnostico.Text = p.Diagnostico;
        ComboHelper.SeleccionarEnum(_cboVia, p.ViaAbordaje);
        ComboHelper.SeleccionarEnum(_cboActuacion, p.Actuacion);

        // Institutions are matched by Id. If none matches, the current selection stays as it is.
        foreach (ItemCombo<Institucion> item in _cboInstitucion.Items)
            if (item.Valor.Id == p.InstitucionId) { _cboInstitucion.SelectedItem = item; break; }

        // The surgery is matched by code. If no item has that code, no surgery is selected and
        // Guardar will ask for one.
        foreach (ItemCombo<NomencladorItem> item in _cboCirugia.Items)
            if (item.Valor.Codigo == p.CodigoCirugia) { _cboCirugia.SelectedItem = item; break; }

        // Refreshes the label for whatever surgery ended up selected, including the prompt when no
        // code matched.
        ActualizarDerivado();
    }

    /// <summary>
    /// Only an item picked from the bound list counts; free text that selects no item yields null.
    /// </summary>
    private NomencladorItem? CirugiaSeleccionada()
        => (_cboCirugia.SelectedItem as ItemCombo<NomencladorItem>)?.Valor;

    /// <summary>
    /// Muestra nivel y especialidad del nomenclador para que el residente los
    /// corrobore al cargar la práctica. Son datos que vienen de la tabla, no del
    /// código; si la lista cambia, cambia lo que se muestra acá.
    /// </summary>
    private void ActualizarDerivado()
    {
        var c = CirugiaSeleccionada();
        _lblDerivado.Text = c == null
            ? "Elegí una cirugía para ver su nivel y especialidad."
            : $"Nivel: {c.NivelComplejidad}   ·   Especialidad: {c.Especialidad}";
    }

    private void Guardar()
    {
        var cirugia = CirugiaSeleccionada();
        if (cirugia == null)
        {
            MessageBox.Show("Seleccioná una cirugía de la lista.", "Falta la cirugía",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        if (_cboInstitucion.SelectedItem is not ItemCombo<Institucion> inst)
        {
            MessageBox.Show("Seleccioná la institución.", "Falta la institución",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        // For a new practice the Id is 0. Fecha keeps only the date part of the picker's value.
        var p = new Practica
        {
            Id = _idEnEdicion ?? 0,
            InstitucionId = inst.Valor.Id,
            Fecha = _dtpFecha.Value.Date,
            Diagnostico = _txtDiagnostico.Text,
            CodigoCirugia = cirugia.Codigo,
            ViaAbordaje = ComboHelper.ValorSeleccionado<ViaAbordaje>(_cboVia),
            Actuacion = ComboHelper.ValorSeleccionado<Actuacion>(_cboActuacion)
        };

        // Only ArgumentException is caught here; any other exception from the service propagates
        // out of the click handler.
        try
        {
            if (_idEnEdicion == null) _practicas.Registrar(p);
            else _practicas.Actualizar(p);
            // OK tells the code that called ShowDialog that the save succeeded.
            DialogResult = DialogResult.OK;
            Close();
        }
        catch (ArgumentException ex)
        {
            MessageBox.Show(ex.Message, "Datos incompletos", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    /// <summary>
    /// Puts the caption in column 0 and the control in column 1 of the same row. The caption's top
    /// margin of 8 lines it up with the control beside it.
    /// </summary>
    private static void Fila(TableLayoutPanel layout, string etiqueta, Control control, int row)
    {
        layout.Controls.Add(new Label
        {
            Text = etiqueta, AutoSize = true, Anchor = AnchorStyles.Left,
            Margin = new Padding(3, 8, 12, 6)
        }, 0, row);
        layout.Controls.Add(control, 1, row);
    }
}
