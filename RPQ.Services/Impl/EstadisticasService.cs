/*
 * Builds a resident's surgery statistics from a list of practices, counting them by complexity
 * level, specialty, approach and role. Calcular and CalcularPara only choose the list from
 * IPracticaService.ObtenerTodas, either whole or filtered by institution. Both hand it to
 * CalcularDe, which does all the counting in memory.
 */
using RPQ.Domain;
using RPQ.Domain.Entities;
using RPQ.Domain.Enums;
using RPQ.Services.Interfaces;

namespace RPQ.Services.Impl;

public class EstadisticasService : IEstadisticasService
{
    private readonly IPracticaService _practicas;

    public EstadisticasService(IPracticaService practicas)
    {
        _practicas = practicas;
    }

    public EstadisticasPersonales Calcular()
    {
        return CalcularDe(_practicas.ObtenerTodas());
    }

    /// <summary>
    /// Filters in memory, so an institution id that no practice carries gives Total 0, empty level
    /// and specialty lists, and every approach and role listed with 0.
    /// </summary>
    public EstadisticasPersonales CalcularPara(int institucionId)
    {
        var practicas = _practicas.ObtenerTodas().Where(p => p.InstitucionId == institucionId).ToList();
        return CalcularDe(practicas);
    }

    // Las estadísticas se calculan con LINQ sobre la lista en memoria.
    public static EstadisticasPersonales CalcularDe(IReadOnlyList<Practica> practicas)
    {
        // Practices without a Cirugia are left out here and from the specialty counts, but still
        // count toward Total, approach and role. Only levels that occur appear, in ascending
        // order: two level-2 practices and one level-1 give "Nivel 1": 1, "Nivel 2": 2.
        var porNivel = practicas
            .Where(p => p.Cirugia is not null)
            .GroupBy(p => p.Cirugia!.NivelComplejidad)
            .OrderBy(g => g.Key)
            .Select(g => new ConteoItem($"Nivel {g.Key}", g.Count()))
            .ToList();

        // Se recorren TODAS las enum (no solo las que aparecen) para que el gráfico siempre
        // muestre todos los ítems, aunque la cantidad del residente sea 0.
        var porVia = Enum.GetValues(typeof(ViaAbordaje)).Cast<ViaAbordaje>()
            .Select(v => new ConteoItem(v.Descripcion(), practicas.Count(p => p.ViaAbordaje == v)))
            .ToList();

        var porActuacion = Enum.GetValues(typeof(Actuacion)).Cast<Actuacion>()
            .Select(a => new ConteoItem(a.Descripcion(), practicas.Count(p => p.Actuacion == a)))
            .ToList();

        // Ordered by count, highest first, with ties broken by specialty name so the order does
        // not vary between calls.
        var porEspecialidad = practicas
            .Where(p => p.Cirugia is not null)
            .GroupBy(p => p.Cirugia!.Especialidad)
            .Select(g => new ConteoItem(g.Key, g.Count()))
            .OrderByDescending(c => c.Cantidad).ThenBy(c => c.Categoria)
            .ToList();

        return new EstadisticasPersonales
        {
            Total = practicas.Count,
            PorNivel = porNivel,
            PorEspecialidad = porEspecialidad,
            PorViaAbordaje = porVia,
            PorActuacion = porActuacion,
        };
    }
}
