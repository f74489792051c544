using RPQ.Domain.Entities;

namespace RPQ.Domain;

/// <summary>Datos del reporte Excel: el residente y una sección por cada una de sus instituciones.</summary>
public class ReporteResidente
{
    public required Residente Residente { get; init; }
    public DateTime GeneradoEn { get; init; }
    public required IReadOnlyList<ReporteInstitucion> Instituciones { get; init; }
}

/// <summary>Prácticas y estadísticas de una institución del residente.</summary>
public class ReporteInstitucion
{
    public required Institucion Institucion { get; init; }
    public required IReadOnlyList<Practica> Practicas { get; init; }
    public required EstadisticasPersonales Estadisticas { get; init; }
}
