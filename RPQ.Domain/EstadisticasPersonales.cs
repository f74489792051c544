namespace RPQ.Domain;

/// <summary>Total de cirugías y sus desgloses por nivel, especialidad, vía de abordaje y actuación.</summary>
public class EstadisticasPersonales
{
    public int Total { get; init; }
    public required IReadOnlyList<ConteoItem> PorNivel { get; init; }
    public required IReadOnlyList<ConteoItem> PorEspecialidad { get; init; }
    public required IReadOnlyList<ConteoItem> PorViaAbordaje { get; init; }
    public required IReadOnlyList<ConteoItem> PorActuacion { get; init; }
}
