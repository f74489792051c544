using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RPQ.App;
using RPQ.Domain.Entities;
using RPQ.Domain.Enums;
using RPQ.Repository;
using RPQ.Services;
using RPQ.Services.Interfaces;
using Xunit;

// Each test points XDG_DATA_HOME at its own folder, which is process-wide: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RPQ.Tests;

/// <summary>
/// The program's services as Program.Main joins them: CompositionRoot.Build(), one scope, the
/// database migrated and the catalogue imported, on a database in a new temporary folder.
/// </summary>
public sealed class Programa : IDisposable
{
    private readonly ServiceProvider _provider;
    private readonly IServiceScope _scope;

    public string Carpeta { get; } = Path.Combine(Path.GetTempPath(), "rpq-tests", Guid.NewGuid().ToString("N"));
    public int Importados { get; }

    public Programa()
    {
        // Under Mono, LocalApplicationData follows XDG_DATA_HOME, so RutasApp points into Carpeta.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Carpeta);
        _provider = CompositionRoot.Build();
        _scope = _provider.CreateScope();
        Get<RpqDbContext>().Database.Migrate();
        Importados = Get<INomencladorService>().ImportarSiEsNecesario();
    }

    public T Get<T>() where T : notnull => _scope.ServiceProvider.GetRequiredService<T>();

    /// <summary>Registers a resident with the given institutions and makes it the session's.</summary>
    public Residente Entrar(string nombre, params string[] instituciones)
    {
        var residente = Get<IResidenteService>().Registrar(new Residente
        {
            Nombre = nombre,
            Instituciones = instituciones.Select(n => new Institucion { Nombre = n }).ToList(),
        });
        Get<SesionActual>().Residente = residente;
        return residente;
    }

    public Institucion Institucion(string nombre)
        => Get<IResidenteService>().ObtenerInstituciones(Get<SesionActual>().ResidenteId).Single(i => i.Nombre == nombre);

    public static Practica Nueva(Institucion institucion, DateTime fecha, string codigo = "CG-001",
                                 ViaAbordaje via = ViaAbordaje.Abierta, Actuacion actuacion = Actuacion.Cirujano)
        => new Practica
        {
            InstitucionId = institucion.Id, Fecha = fecha, CodigoCirugia = codigo,
            Diagnostico = "Apendicitis aguda", ViaAbordaje = via, Actuacion = actuacion,
        };

    public Practica Registrar(Institucion institucion, DateTime fecha, string codigo = "CG-001",
                              ViaAbordaje via = ViaAbordaje.Abierta, Actuacion actuacion = Actuacion.Cirujano)
    {
        var practica = Nueva(institucion, fecha, codigo, via, actuacion);
        Get<IPracticaService>().Registrar(practica);
        return practica;
    }

    /// <summary>The controls inside a form or panel, at every depth.</summary>
    public static IEnumerable<Control> Controles(Control padre)
        => padre.Controls.Cast<Control>().SelectMany(c => Controles(c).Prepend(c));

    public static Button Boton(Control padre, string texto) => Controles(padre).OfType<Button>().Single(b => b.Text == texto);

    /// <summary>Runs accion on the dialog of type T once its modal loop shows it.</summary>
    public static void AlAbrir<T>(Action<T> accion) where T : Form
    {
        var reloj = new System.Windows.Forms.Timer { Interval = 50 };
        reloj.Tick += (_, _) =>
        {
            if (Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible) is not { } dialogo) return;
            reloj.Dispose();
            accion(dialogo);
        };
        reloj.Start();
    }

    public void Dispose()
    {
        _scope.Dispose();
        _provider.Dispose();
        try { Directory.Delete(Carpeta, true); } catch (IOException) { }
    }
}
