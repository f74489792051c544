using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RPQ.App.Forms;
using RPQ.Export;
using RPQ.Repository;
using RPQ.Repository.Impl;
using RPQ.Repository.Interfaces;
using RPQ.Services;
using RPQ.Services.Impl;
using RPQ.Services.Interfaces;

namespace RPQ.App;

/// <summary>
/// Armado único de dependencias: aquí y solo aquí se sabe qué clase concreta
/// atiende a cada interfaz. Cambiar un componente es tocar una sola línea de
/// este archivo.
/// </summary>
public static class CompositionRoot
{
    public static ServiceProvider Build()
    {
        var services = new ServiceCollection();

        // The context and its options are scoped, so each scope gets one context, shared by every
        // scoped service resolved from it.
        services.AddDbContext<RpqDbContext>(
            o => o.UseSqlite(RutasApp.CadenaConexion),
            ServiceLifetime.Scoped, ServiceLifetime.Scoped);

        // Singleton, so the resident chosen at startup is the same object every form and service
        // reads.
        services.AddSingleton<SesionActual>();

        // Repositorios y servicios aportan la ida y vuelta con la base y la orquestación.
        services.AddScoped<INomencladorRepository, NomencladorRepository>();
        services.AddScoped<IConfigRepository, ConfigRepository>();
        services.AddScoped<IPracticaRepository, PracticaRepository>();
        services.AddScoped<IResidenteRepository, ResidenteRepository>();

        services.AddScoped<INomencladorService, NomencladorService>();
        services.AddScoped<IPracticaService, PracticaService>();
        services.AddScoped<IResidenteService, ResidenteService>();
        services.AddScoped<IEstadisticasService, EstadisticasService>();
        services.AddScoped<IExcelExporter, ExcelExporter>();
        services.AddScoped<IReporteService, ReporteService>();

        // Los formularios también salen todos por acá, con sus dependencias
        // resueltas: el código de apertura no construye nada a mano.
        services.AddTransient<FormSeleccionResidente>();
        services.AddTransient<FormResidente>();
        services.AddTransient<FormPrincipal>();
        services.AddTransient<FormAltaPractica>();
        services.AddTransient<FormHistorial>();
        services.AddTransient<FormEstadisticas>();

        // The caller owns the provider and must dispose it.
        return services.BuildServiceProvider();
    }
}
