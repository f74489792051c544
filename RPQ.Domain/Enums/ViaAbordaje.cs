using System.ComponentModel;

namespace RPQ.Domain.Enums;

/// <summary>Cómo se abordó la cirugía. Se guarda como texto (ver RpqDbContext).</summary>
public enum ViaAbordaje
{
    [Description("Abierta (convencional)")] Abierta,
    [Description("Laparoscópica")] Laparoscopica,
    [Description("Endoscópica")] Endoscopica,
    [Description("Percutánea")] Percutanea,
}
