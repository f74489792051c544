/*
 * Calls the resident and practice services, and the practice and resident repositories, on a full
 * Programa to pin down their validation and normalization. This covers trimming, turning null into
 * empty, dropping blank and duplicate institutions, the exact ArgumentException messages, the
 * session as owner of each practice, and the repositories' ordering and handling of unknown ids.
 * Each test gets a fresh database, so checks that a list is empty only see that test's own writes.
 */
using RPQ.Domain.Entities;
using RPQ.Repository.Interfaces;
using RPQ.Services.Interfaces;
using Xunit;

namespace RPQ.Tests;

/// <summary>The rules that the resident and practice jobs rest on.</summary>
public class ReglasResidentesYPracticasTests
{
    [Fact]
    public void RegistrarResidente_LimpiaLosDatosYLasInstituciones()
    {
        using var programa = new Programa();
        // Spaces are trimmed and null fields become empty strings. The blank institution is
        // dropped, and "HOSPITAL NORTE" is dropped as a case-insensitive duplicate of the trimmed
        // "Hospital Norte".
        var r = programa.Get<IResidenteService>().Registrar(new Residente
        {
            Nombre = "  Ana Pérez ", Dni = " 30111222 ", Matricula = null!, Mail = null!, Telefono = "  ",
            Instituciones =
            {
                new Institucion { Nombre = " Hospital Norte " }, new Institucion { Nombre = "  " },
                new Institucion { Nombre = "HOSPITAL NORTE" }, new Institucion { Nombre = "Clínica Sur" },
            },
        });

        var guardado = programa.Get<IResidenteRepository>().ObtenerPorId(r.Id)!;
        Assert.Equal(("Ana Pérez", "30111222", "", "", ""),
                     (guardado.Nombre, guardado.Dni, guardado.Matricula, guardado.Mail, guardado.Telefono));
        // The names are sorted before comparing, because the stored order is not what is being
        // tested.
        Assert.Equal(new[] { "Clínica Sur", "Hospital Norte" }, guardado.Instituciones.Select(i => i.Nombre).OrderBy(n => n));
    }

    [Fact]
    public void Residente_RechazaNombreEnBlancoYFaltaDeInstituciones()
    {
        using var programa = new Programa();
        var residentes = programa.Get<IResidenteService>();

        var sinNombre = Assert.Throws<ArgumentException>(() => residentes.Registrar(new Residente
            { Nombre = " ", Instituciones = { new Institucion { Nombre = "Hospital Norte" } } }));
        Assert.Equal("El nombre es obligatorio.", sinNombre.Message);
        var sinInstitucion = Assert.Throws<ArgumentException>(() => residentes.Registrar(new Residente
            { Nombre = "Ana", Instituciones = { new Institucion { Nombre = "  " } } }));
        Assert.Equal("Cargá al menos una institución.", sinInstitucion.Message);
        // A rejected registration leaves nothing saved.
        Assert.Empty(residentes.ObtenerTodos());

        var ana = programa.Entrar("Ana", "Hospital Norte");
        // Updating is validated the same way: a blank name is rejected even for an existing
        // resident.
        Assert.Throws<ArgumentException>(() => residentes.Actualizar(new Residente { Id = ana.Id, Nombre = "" }));
        Assert.Throws<ArgumentException>(() => residentes.AgregarInstitucion(ana.Id, " "));
    }

    /// <summary>
    /// Each case starts from a valid practice and breaks exactly one field, so the message
    /// identifies which check fired.
    /// </summary>
    [Theory]
    [InlineData("fecha", "La fecha es obligatoria.")]
    [InlineData("diagnostico", "El diagnóstico es obligatorio.")]
    [InlineData("cirugia", "Debe seleccionar la cirugía del nomenclador.")]
    [InlineData("codigo", "El código de cirugía 'NO-EXISTE' no existe en el nomenclador.")]
    [InlineData("institucion", "Debe seleccionar la institución.")]
    [InlineData("ajena", "La institución seleccionada no pertenece al residente.")]
    public void RegistrarPractica_RechazaCadaDatoInvalido(string caso, string mensaje)
    {
        using var programa = new Programa();
        programa.Entrar("Beto", "Hospital Oeste");
        var ajena = programa.Institucion("Hospital Oeste");
        // Entrar makes Ana the session resident. Beto's institution is therefore "ajena" for her.
        programa.Entrar("Ana", "Hospital Norte");
        var practica = Programa.Nueva(programa.Institucion("Hospital Norte"), new DateTime(2026, 12, 1));
        switch (caso)
        {
            case "fecha": practica.Fecha = default; break;
            case "diagnostico": practica.Diagnostico = "  "; break;
            // An empty code gets the "select a surgery" message, while a code missing from the
            // catalogue gets its own message naming the code.
            case "cirugia": practica.CodigoCirugia = ""; break;
            case "codigo": practica.CodigoCirugia = "NO-EXISTE"; break;
            case "institucion": practica.InstitucionId = 0; break;
            case "ajena": practica.InstitucionId = ajena.Id; break;
        }

        var error = Assert.Throws<ArgumentException>(() => programa.Get<IPracticaService>().Registrar(practica));
        Assert.Equal(mensaje, error.Message);
        // A failed registration saves nothing.
        Assert.Empty(programa.Get<IPracticaService>().ObtenerTodas());
    }

    [Fact]
    public void Practica_ElDuenoSaleDeLaSesionYActualizarPideId()
    {
        using var programa = new Programa();
        var beto = programa.Entrar("Beto", "Hospital Oeste");
        var ana = programa.Entrar("Ana", "Hospital Norte");
        var practica = Programa.Nueva(programa.Institucion("Hospital Norte"), new DateTime(2026, 12, 1));
        // This ResidenteId is ignored: the saved practice belongs to the session resident, Ana,
        // and its diagnosis is trimmed.
        practica.ResidenteId = beto.Id;
        practica.Diagnostico = "  Apendicitis  ";
        var practicas = programa.Get<IPracticaService>();

        practicas.Registrar(practica);
        var guardada = practicas.ObtenerPorId(practica.Id)!;
        Assert.Equal((ana.Id, "Apendicitis"), (guardada.ResidenteId, guardada.Diagnostico));

        // An Id of 0 marks a practice that has not been saved, so Actualizar rejects it with an
        // ArgumentException.
        guardada.Id = 0;
        Assert.Throws<ArgumentException>(() => practicas.Actualizar(guardada));
    }

    [Fact]
    public void Repositorios_OrdenPorFechaEIdYIdsDesconocidos()
    {
        using var programa = new Programa();
        var ana = programa.Entrar("Ana", "Hospital Norte");
        var norte = programa.Institucion("Hospital Norte");
        var primera = programa.Registrar(norte, new DateTime(2026, 12, 1));
        var segunda = programa.Registrar(norte, new DateTime(2026, 12, 1));
        var anterior = programa.Registrar(norte, new DateTime(2026, 11, 1));
        var repo = programa.Get<IPracticaRepository>();

        // The newest date comes first. Within the same date the higher Id comes first, so the
        // second practice precedes the first.
        Assert.Equal(new[] { segunda.Id, primera.Id, anterior.Id }, repo.ObtenerPorResidente(ana.Id).Select(p => p.Id));

        var desconocida = Programa.Nueva(norte, new DateTime(2026, 12, 1));
        desconocida.Id = 999;
        // At repository level, updating an unknown id throws InvalidOperationException rather than
        // inserting.
        Assert.Throws<InvalidOperationException>(() => repo.Actualizar(desconocida));
        Assert.Throws<InvalidOperationException>(() =>
            programa.Get<IResidenteRepository>().Actualizar(new Residente { Id = 999, Nombre = "Nadie" }));

        // Deleting an unknown id does nothing and throws nothing; all three practices remain.
        repo.Eliminar(999);
        Assert.Equal(3, repo.ObtenerPorResidente(ana.Id).Count);
    }
}
