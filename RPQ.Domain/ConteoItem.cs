namespace RPQ.Domain;

/// <summary>Una fila de estadística: categoría y cantidad de cirugías.</summary>
public sealed record ConteoItem(string Categoria, int Cantidad);
