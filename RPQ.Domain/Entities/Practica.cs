using RPQ.Domain.Enums;

namespace RPQ.Domain.Entities;

/// <summary>Cirugía del nomenclador en la que participó el residente, en una de sus instituciones.</summary>
public class Practica
{
    public int Id { get; set; }
    public DateTime Fecha { get; set; }
    public string Diagnostico { get; set; } = "";
    public string CodigoCirugia { get; set; } = "";
    public NomencladorItem Cirugia { get; set; } = null!;
    public int ResidenteId { get; set; }
    public Residente Residente { get; set; } = null!;
    public int InstitucionId { get; set; }
    public Institucion Institucion { get; set; } = null!;
    public ViaAbordaje ViaAbordaje { get; set; }
    public Actuacion Actuacion { get; set; }
}
