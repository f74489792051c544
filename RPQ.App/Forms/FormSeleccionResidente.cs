/*
 * Shows the welcome screen, where the user picks a residente from the stored list. Entrar, a
 * double-click, or Enter confirms the choice. ResidenteElegido is set and the dialog closes with
 * OK. The Nuevo and Editar buttons open a FormResidente from the service provider. Afterwards the
 * list is rebuilt from the service, and the created or edited residente is selected again.
 */
using Microsoft.Extensions.DependencyInjection;
using RPQ.Domain.Entities;
using RPQ.Services.Interfaces;

namespace RPQ.App.Forms;

/// <summary>
/// Pantalla de bienvenida: quien usa el programa se elige a sí mismo de la lista de residentes ya
/// cargados, o crea uno nuevo / edita los datos del propio.
/// </summary>
public class FormSeleccionResidente : Form
{
    private readonly IServiceProvider _sp;
    private readonly IResidenteService _residentes;
    public Residente? ResidenteElegido { get; private set; }

    private readonly ListBox _lista = new ListBox { Width = 380, Height = 200, IntegralHeight = false };

    public FormSeleccionResidente(IServiceProvider sp, IResidenteService residentes)
    {
        _sp = sp;
        _residentes = residentes;

        Text = "¿Quién sos?";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterScreen;
        MaximizeBox = false;
        MinimizeBox = false;
        ClientSize = new Size(560, 400);
        Font = new Font("Segoe UI", 9.75F);

        // Items are ItemCombo<Residente>, so the list shows Texto while Seleccionado reads Valor.
        _lista.DisplayMember = nameof(ItemCombo<Residente>.Texto);
        _lista.DoubleClick += (_, _) => Entrar();

        var btnEntrar = new Button { Text = "Entrar", AutoSize = true };
        btnEntrar.Click += (_, _) => Entrar();
        var btnNuevo = new Button { Text = "Nuevo residente…", AutoSize = true };
        btnNuevo.Click += (_, _) => NuevoResidente();
        var btnEditar = new Button { Text = "Editar…", AutoSize = true };
        btnEditar.Click += (_, _) => EditarResidente();

        var panelBotones = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.TopDown,
            AutoSize = true,
            Margin = new Padding(12, 0, 0, 0)
        };
        panelBotones.Controls.Add(btnEntrar);
        panelBotones.Controls.Add(btnNuevo);
        panelBotones.Controls.Add(btnEditar);

        var panelCentro = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true, Padding = new Padding(16) };
        panelCentro.Controls.Add(_lista);
        panelCentro.Controls.Add(panelBotones);

        var lblSaludo = new Label
        {
            Text = "Elegí tu nombre de la lista, o creá uno nuevo:",
            AutoSize = true,
            Padding = new Padding(16, 12, 16, 0)
        };

        var panelPrincipal = new Panel { Dock = DockStyle.Fill };
        panelPrincipal.Controls.Add(panelCentro);
        panelPrincipal.Controls.Add(lblSaludo);
        // Places the list and buttons below the greeting label, which shares the same plain panel.
        panelCentro.Location = new Point(0, 32);

        Controls.Add(panelPrincipal);
        Controls.Add(BannerTorlelin.Crear(false));

        AcceptButton = btnEntrar;
        Recargar();
    }

    /// <summary>
    /// Rebinds the whole list from ObtenerTodos on each call. If seleccionarId matches a loaded Id,
    /// that row is selected. Otherwise the selection left by the binding stays as is.
    /// </summary>
    private void Recargar(int? seleccionarId = null)
    {
        var items = _residentes.ObtenerTodos()
            .Select(r => new ItemCombo<Residente>
            {
                Valor = r,
                Texto = string.IsNullOrWhiteSpace(r.Matricula) ? r.Nombre : $"{r.Nombre}  (Mat. {r.Matricula})"
            }).ToList();
        _lista.DataSource = items;
        if (seleccionarId is int id)
        {
            for (var i = 0; i < items.Count; i++)
                if (items[i].Valor.Id == id) { _lista.SelectedIndex = i; break; }
        }
    }

    /// <summary>
    /// Returns null when nothing is selected.
    /// </summary>
    private Residente? Seleccionado() => (_lista.SelectedItem as ItemCombo<Residente>)?.Valor;

    private void Entrar()
    {
        var r = Seleccionado();
        if (r is null)
        {
            MessageBox.Show("Elegí un residente o creá uno nuevo.", "Seleccioná", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        ResidenteElegido = r;
        DialogResult = DialogResult.OK;
        Close();
    }

    private void NuevoResidente()
    {
        using var frm = _sp.GetRequiredService<FormResidente>();
        // The list is reloaded only on OK with a result, selecting the Id of the record returned
        // by Registrar.
        if (frm.ShowDialog(this) == DialogResult.OK && frm.Resultado is not null)
            Recargar(seleccionarId: frm.Resultado.Id);
    }

    private void EditarResidente()
    {
        var r = Seleccionado();
        if (r is null)
        {
            MessageBox.Show("Elegí un residente para editar.", "Editar", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        // CargarParaEdicion has to run before ShowDialog so the dialog opens in edit mode with
        // this residente's Id.
        using var frm = _sp.GetRequiredService<FormResidente>();
        frm.CargarParaEdicion(r);
        // It reloads on OK and on Cancel alike, keeping the edited residente selected:
        // institutions added before a Cancel were already saved.
        frm.ShowDialog(this);
        Recargar(seleccionarId: r.Id);
    }
}
