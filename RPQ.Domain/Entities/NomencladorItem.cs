namespace RPQ.Domain.Entities;

/// <summary>Cirugía del nomenclador: código, descripción, especialidad y nivel de complejidad.</summary>
public class NomencladorItem
{
    public string Codigo { get; set; } = "";
    public string Descripcion { get; set; } = "";
    public string Especialidad { get; set; } = "";
    public int NivelComplejidad { get; set; }
}
