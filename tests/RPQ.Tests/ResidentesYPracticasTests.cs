/*
 * Follows the user-facing jobs of selecting, creating and editing a resident, and of recording,
 * listing, correcting and deleting practices. Most of this goes through the services, and two
 * tests use the real forms resolved from the container. SesionActual ties them together: Entrar or
 * a direct assignment sets the current resident, and practice listings and the ownership of new
 * practices follow whichever resident it holds. Form tests show the form, find controls by type
 * and text, and answer modal dialogs through Programa.AlAbrir.
 */
using RPQ.App.Forms;
using RPQ.Domain.Entities;
using RPQ.Domain.Enums;
using RPQ.Services;
using RPQ.Services.Interfaces;
using Xunit;

namespace RPQ.Tests;

/// <summary>The jobs of the selector, the resident dialog, the practice dialog and the history.</summary>
public class ResidentesYPracticasTests
{
    [Fact]
    public void ElegirResidente_LaListaLosOrdenaPorNombreYLaSesionAcotaSusInstituciones()
    {
        using var programa = new Programa();
        programa.Entrar("Beto Gómez", "Hospital Oeste");
        programa.Entrar("Ana Pérez", "Hospital Norte", "Clínica Sur");
        var residentes = programa.Get<IResidenteService>();

        var lista = residentes.ObtenerTodos();
        // The list is sorted by name, not by registration order, and each resident comes with its
        // institutions loaded.
        Assert.Equal(new[] { "Ana Pérez", "Beto Gómez" }, lista.Select(r => r.Nombre));
        Assert.Equal(new[] { "Clínica Sur", "Hospital Norte" }, lista[0].Instituciones.Select(i => i.Nombre).OrderBy(n => n));

        programa.Get<SesionActual>().Residente = lista[1];
        // ObtenerInstituciones with the session's ResidenteId returns only that resident's
        // institutions.
        Assert.Equal("Hospital Oeste", residentes.ObtenerInstituciones(programa.Get<SesionActual>().ResidenteId).Single().Nombre);
    }

    [Fact]
    public void CrearResidente_GuardaSusDatosEInstituciones()
    {
        using var programa = new Programa();
        var nuevo = programa.Get<IResidenteService>().Registrar(new Residente
        {
            Nombre = "Ana Pérez", Dni = "30111222", Matricula = "4455", Mail = "ana@example.org", Telefono = "1155550000",
            Instituciones = { new Institucion { Nombre = "Hospital Norte" }, new Institucion { Nombre = "Clínica Sur" } },
        });

        var guardado = programa.Get<IResidenteService>().ObtenerTodos().Single();
        Assert.Equal(nuevo.Id, guardado.Id);
        Assert.Equal(("Ana Pérez", "30111222", "4455", "ana@example.org", "1155550000"),
                     (guardado.Nombre, guardado.Dni, guardado.Matricula, guardado.Mail, guardado.Telefono));
        Assert.Equal(2, guardado.Instituciones.Count);
    }

    [Fact]
    public void EditarResidente_GuardaLosDatosYLaInstitucionAgregada()
    {
        using var programa = new Programa();
        var ana = programa.Entrar("Ana Pérez", "Hospital Norte");
        var residentes = programa.Get<IResidenteService>();

        // Update trims the name. AgregarInstitucion trims too, and returns the institution with
        // its new Id.
        residentes.Actualizar(new Residente { Id = ana.Id, Nombre = " Ana Pérez Ruiz ", Dni = "30111223", Matricula = "4456" });
        var agregada = residentes.AgregarInstitucion(ana.Id, " Sanatorio Este ");

        var guardado = residentes.ObtenerTodos().Single();
        Assert.Equal(("Ana Pérez Ruiz", "30111223", "4456"), (guardado.Nombre, guardado.Dni, guardado.Matricula));
        Assert.True(agregada.Id > 0);
        Assert.Equal(new[] { "Hospital Norte", "Sanatorio Este" }, residentes.ObtenerInstituciones(ana.Id).Select(i => i.Nombre));
    }

    [Theory]
    [InlineData("Editar…")]
    [InlineData("✏️  Editar mis datos")]
    public void EditarResidente_LaInstitucionAgregadaAntesDeCancelarSeVeAlEditarDeNuevo(string editar)
    {
        using var programa = new Programa();
        programa.Entrar("Ana Pérez", "Hospital Norte");
        // The session's resident as the selector hands it on: read from the list, untracked.
        programa.Get<SesionActual>().Residente = programa.Get<IResidenteService>().ObtenerTodos().Single();
        using Form pantalla = editar == "Editar…" ? programa.Get<FormSeleccionResidente>() : programa.Get<FormPrincipal>();
        pantalla.Show();
        // Selecting the first item in every list picks the only resident, so the edit button has
        // someone to edit.
        foreach (var lista in Programa.Controles(pantalla).OfType<ListBox>()) lista.SelectedIndex = 0;

        // The handler is registered before the click, because PerformClick blocks inside the modal
        // loop. The timer then finds the dialog while it is showing.
        Programa.AlAbrir<FormResidente>(dialogo =>
        {
            var agregar = Programa.Boton(dialogo, "Agregar");
            agregar.Parent.Controls.OfType<TextBox>().Single().Text = "Clínica Sur";
            agregar.PerformClick();
            // The institution is added and then the dialog is cancelled. The next opening shows
            // whether the addition survived the cancel.
            Programa.Boton(dialogo, "Cancelar").PerformClick();
        });
        Programa.Boton(pantalla, editar).PerformClick();
        var listadas = new List<string>();
        Programa.AlAbrir<FormResidente>(dialogo =>
        {
            listadas.AddRange(Programa.Controles(dialogo).OfType<ListBox>().Single().Items.Cast<object>().Select(i => i.ToString()));
            Programa.Boton(dialogo, "Cancelar").PerformClick();
        });
        Programa.Boton(pantalla, editar).PerformClick();

        // Both institutions are listed, so the one added before Cancelar was kept and appears on
        // the second opening.
        Assert.Equal(new[] { "Clínica Sur", "Hospital Norte" }, listadas);
    }

    [Fact]
    public void RegistrarPractica_LaGuardaParaElResidenteDeLaSesionConSuCirugia()
    {
        using var programa = new Programa();
        var ana = programa.Entrar("Ana Pérez", "Hospital Norte");
        programa.Registrar(programa.Institucion("Hospital Norte"), new DateTime(2026, 12, 1), "CG-002",
                           ViaAbordaje.Laparoscopica, Actuacion.PrimerAyudante);

        // The listed practice comes back with its Institucion and Cirugia loaded from the
        // catalogue.
        var practica = programa.Get<IPracticaService>().ObtenerTodas().Single();
        Assert.Equal(ana.Id, practica.ResidenteId);
        Assert.Equal("Hospital Norte", practica.Institucion.Nombre);
        Assert.Equal(("Colecistectomía", 2, "Cirugía General"),
                     (practica.Cirugia.Descripcion, practica.Cirugia.NivelComplejidad, practica.Cirugia.Especialidad));
        Assert.Equal((ViaAbordaje.Laparoscopica, Actuacion.PrimerAyudante), (practica.ViaAbordaje, practica.Actuacion));
    }

    [Fact]
    public void Historial_MuestraLasMasRecientesPrimeroYCorrigeYBorra()
    {
        using var programa = new Programa();
        programa.Entrar("Ana Pérez", "Hospital Norte");
        var norte = programa.Institucion("Hospital Norte");
        var vieja = programa.Registrar(norte, new DateTime(2026, 11, 2));
        var nueva = programa.Registrar(norte, new DateTime(2026, 12, 2));
        var practicas = programa.Get<IPracticaService>();
        // The listing puts the most recent practice first.
        Assert.Equal(new[] { nueva.Id, vieja.Id }, practicas.ObtenerTodas().Select(p => p.Id));

        var corregida = practicas.ObtenerPorId(vieja.Id)!;
        corregida.Diagnostico = "Apendicitis perforada";
        // The correction changes both the diagnosis and the surgery code, and both are read back
        // after Actualizar.
        corregida.CodigoCirugia = "CG-006";
        practicas.Actualizar(corregida);
        Assert.Equal(("Apendicitis perforada", "CG-006"),
                     (practicas.ObtenerPorId(vieja.Id)!.Diagnostico, practicas.ObtenerPorId(vieja.Id)!.CodigoCirugia));

        practicas.Eliminar(nueva.Id);
        Assert.Equal(vieja.Id, practicas.ObtenerTodas().Single().Id);
    }

    [Fact]
    public void NuevaPractica_ElDialogoAbreSinCirugiaElegida()
    {
        using var programa = new Programa();
        programa.Entrar("Ana Pérez", "Hospital Norte");
        using var alta = programa.Get<FormAltaPractica>();
        alta.Show();

        // The one combo box with the DropDown style is taken to be the surgery field.
        var cirugia = Programa.Controles(alta).OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown);
        // It opens with nothing selected and no text.
        Assert.Equal((-1, ""), (cirugia.SelectedIndex, cirugia.Text));
    }

    [Fact]
    public void CambiarDeResidente_ElHistorialYLasNuevasPracticasSonDelElegido()
    {
        using var programa = new Programa();
        var ana = programa.Entrar("Ana Pérez", "Hospital Norte");
        programa.Registrar(programa.Institucion("Hospital Norte"), new DateTime(2026, 12, 1));
        var beto = programa.Entrar("Beto Gómez", "Hospital Oeste");
        var practicas = programa.Get<IPracticaService>();
        // Once Beto is the session resident, the listing no longer shows Ana's practice.
        Assert.Empty(practicas.ObtenerTodas());

        programa.Registrar(programa.Institucion("Hospital Oeste"), new DateTime(2026, 12, 2));
        Assert.Equal(beto.Id, practicas.ObtenerTodas().Single().ResidenteId);

        programa.Get<SesionActual>().Residente = ana;
        // Switching the session back to Ana shows only her practice again.
        Assert.Equal(ana.Id, practicas.ObtenerTodas().Single().ResidenteId);
    }
}
