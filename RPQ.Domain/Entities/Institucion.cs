/*
 * Links one named institution to the single resident who owns it, through ResidenteId.
 */
namespace RPQ.Domain.Entities;

/// <summary>Institución donde rota un residente.</summary>
public class Institucion
{
    public int Id { get; set; }
    public string Nombre { get; set; } = "";
    public int ResidenteId { get; set; }
    public Residente Residente { get; set; } = null!;
}
