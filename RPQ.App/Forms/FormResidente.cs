/*
 * Builds a dialog to create or edit a residente, along with the list of institutions where they
 * rotate. It works in one of two modes. After CargarParaEdicion sets _idEnEdicion, each
 * institution added is saved through the service at once, and Guardar calls Actualizar. Without
 * that call, institutions stay in the list with Id 0 until Guardar sends everything to Registrar.
 * On success, Resultado holds the residente and DialogResult is OK. Any ArgumentException from the
 * service is shown as a warning and leaves the dialog open.
 */
using RPQ.Domain;
using RPQ.Domain.Entities;
using RPQ.Services.Interfaces;

namespace RPQ.App.Forms;

/// <summary>
/// Alta/edición de un residente con sus instituciones. Lo usa la pantalla de bienvenida tanto
/// para editar a un residente existente como para cargar uno nuevo (que queda seleccionado al volver).
/// </summary>
public class FormResidente : Form
{
    private readonly IResidenteService _residentes;
    /// <summary>
    /// Null means create mode. When it holds the stored Id of the residente being edited,
    /// AgregarInstitucion and Guardar switch to their edit paths.
    /// </summary>
    private int? _idEnEdicion;

    /// <summary>
    /// Set only after a successful Guardar. Callers should read it only when ShowDialog returned
    /// OK.
    /// </summary>
    public Residente? Resultado { get; private set; }

    private readonly TextBox _txtNombre = new TextBox { Width = 340 };
    private readonly TextBox _txtDni = new TextBox { Width = 340 };
    private readonly TextBox _txtMatricula = new TextBox { Width = 340 };
    private readonly TextBox _txtMail = new TextBox { Width = 340 };
    private readonly TextBox _txtTelefono = new TextBox { Width = 340 };

    private readonly ListBox _lstInstituciones = new ListBox { Width = 260, Height = 96, IntegralHeight = false };
    private readonly TextBox _txtInstitucion = new TextBox { Width = 180 };

    public FormResidente(IResidenteService residentes)
    {
        _residentes = residentes;

        Text = "Residente";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Font = new Font("Segoe UI", 9.75F);

        var layout = new TableLayoutPanel
        {
            ColumnCount = 2,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = new Padding(16),
            Dock = DockStyle.Fill
        };

        // Puts the caption in column 0 and the control in column 1 of the given row. The
        // institutions panel (row 5) and the button bar (row 6) are added directly to column 1, so
        // they have no caption.
        void Fila(string etiqueta, Control ctrl, int row)
        {
            layout.Controls.Add(new Label { Text = etiqueta, AutoSize = true, Anchor = AnchorStyles.Left,
                Margin = new Padding(3, 8, 12, 6) }, 0, row);
            layout.Controls.Add(ctrl, 1, row);
        }

        Fila("Nombre y apellido:", _txtNombre, 0);
        Fila("DNI:", _txtDni, 1);
        Fila("Matrícula:", _txtMatricula, 2);
        Fila("Mail:", _txtMail, 3);
        Fila("Teléfono:", _txtTelefono, 4);

        // Instituciones donde rota el residente.
        var btnAgregarInst = new Button { Text = "Agregar", AutoSize = true };
        btnAgregarInst.Click += (_, _) => AgregarInstitucion();
        var btnQuitarInst = new Button { Text = "Quitar", AutoSize = true };
        btnQuitarInst.Click += (_, _) => QuitarInstitucion();

        var filaNueva = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true };
        filaNueva.Controls.Add(_txtInstitucion);
        filaNueva.Controls.Add(btnAgregarInst);

        var panelInst = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
        panelInst.Controls.Add(new Label
        {
            Text = "Instituciones donde rota (al menos una):",
            AutoSize = true,
            Margin = new Padding(0, 4, 0, 2)
        });
        panelInst.Controls.Add(filaNueva);
        var filaLista = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true, WrapContents = false };
        filaLista.Controls.Add(_lstInstituciones);
        filaLista.Controls.Add(btnQuitarInst);
        panelInst.Controls.Add(filaLista);

        layout.Controls.Add(panelInst, 1, 5);

        var btnGuardar = new Button { Text = "Guardar", AutoSize = true };
        btnGuardar.Click += (_, _) => Guardar();
        var btnCancelar = new Button { Text = "Cancelar", AutoSize = true, DialogResult = DialogResult.Cancel };
        // RightToLeft flow places the first control added, Guardar, at the far right, with
        // Cancelar to its left.
        var barBotones = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
        barBotones.Controls.Add(btnGuardar);
        barBotones.Controls.Add(btnCancelar);
        layout.Controls.Add(barBotones, 1, 6);

        Controls.Add(layout);
        // Enter triggers Guardar from any field, including the new-institution box. Escape or
        // Cancelar closes the dialog with Cancel and saves nothing through Guardar.
        AcceptButton = btnGuardar;
        CancelButton = btnCancelar;
    }

    /// <summary>
    /// Call this once, before ShowDialog. It sets edit mode and appends the institutions without
    /// clearing the list, sorted by name.
    /// </summary>
    public void CargarParaEdicion(Residente r)
    {
        _idEnEdicion = r.Id;
        Text = "Editar residente";
        _txtNombre.Text = r.Nombre;
        _txtDni.Text = r.Dni;
        _txtMatricula.Text = r.Matricula;
        _txtMail.Text = r.Mail;
        _txtTelefono.Text = r.Telefono;
        foreach (var inst in r.Instituciones.OrderBy(i => i.Nombre))
            _lstInstituciones.Items.Add(new InstitucionItem(inst.Id, inst.Nombre));
    }

    private void AgregarInstitucion()
    {
        var nombre = _txtInstitucion.Text.Trim();
        if (nombre.Length == 0) return;
        // Duplicates are compared case-insensitively in the current culture. A repeated name only
        // clears the text box and adds nothing.
        if (_lstInstituciones.Items.Cast<InstitucionItem>().Any(i => string.Equals(i.Nombre, nombre, StringComparison.CurrentCultureIgnoreCase)))
        {
            _txtInstitucion.Clear();
            return;
        }

        // In edit mode, the institution is saved immediately and listed with the Id the service
        // returns. In create mode, Id 0 marks it as unsaved.
        if (_idEnEdicion is int id)
        {
            try
            {
                var guardada = _residentes.AgregarInstitucion(id, nombre);
                _lstInstituciones.Items.Add(new InstitucionItem(guardada.Id, guardada.Nombre));
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(ex.Message, "Institución", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Returning here keeps the typed name in the box so the user can correct it.
                return;
            }
        }
        else
        {
            _lstInstituciones.Items.Add(new InstitucionItem(0, nombre));
        }

        _txtInstitucion.Clear();
    }

    private void QuitarInstitucion()
    {
        if (_lstInstituciones.SelectedItem is not InstitucionItem item) return;
        // Only unsaved items (Id 0) can be removed. Saved ones stay because nothing here deletes
        // them from storage.
        if (item.Id != 0)
        {
            MessageBox.Show("No se puede quitar una institución ya guardada (podría tener prácticas asociadas).",
                "Institución", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        _lstInstituciones.Items.Remove(item);
    }

    private void Guardar()
    {
        try
        {
            if (_idEnEdicion is int id)
            {
                var r = new Residente
                {
                    Id = id,
                    Nombre = _txtNombre.Text,
                    Dni = _txtDni.Text,
                    Matricula = _txtMatricula.Text,
                    Mail = _txtMail.Text,
                    Telefono = _txtTelefono.Text
                };
                // Only the personal fields go to Actualizar. The institution list is then copied
                // into Resultado, with the list's Id values and this residente's Id.
                _residentes.Actualizar(r);
                // Las instituciones agregadas en edición ya se guardaron al instante; acá solo se
                // refleja en el resultado lo que está en la lista.
                r.Instituciones = _lstInstituciones.Items.Cast<InstitucionItem>()
                    .Select(i => new Institucion { Id = i.Id, ResidenteId = id, Nombre = i.Nombre }).ToList();
                Resultado = r;
            }
            else
            {
                var r = new Residente
                {
                    Nombre = _txtNombre.Text,
                    Dni = _txtDni.Text,
                    Matricula = _txtMatricula.Text,
                    Mail = _txtMail.Text,
                    Telefono = _txtTelefono.Text,
                    Instituciones = _lstInstituciones.Items.Cast<InstitucionItem>()
                        .Select(i => new Institucion { Nombre = i.Nombre }).ToList()
                };
                // Create mode sends names only; Ids stay at their defaults. Resultado is whatever
                // Registrar returns, so the caller gets the stored Id from there.
                Resultado = _residentes.Registrar(r);
            }
            DialogResult = DialogResult.OK;
            Close();
        }
        catch (ArgumentException ex)
        {
            // A validation failure from either path keeps the dialog open with the data as typed.
            MessageBox.Show(ex.Message, "Faltan datos", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    /// <summary>
    /// ToString supplies the ListBox display text. Being a record, it compares by value, so
    /// Items.Remove drops the first entry equal in both Id and name.
    /// </summary>
    private sealed record InstitucionItem(int Id, string Nombre)
    {
        public override string ToString() => Nombre;
    }
}
