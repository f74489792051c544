using System.ComponentModel;

namespace RPQ.Domain.Enums;

/// <summary>Papel del residente en la cirugía. Se guarda como texto (ver RpqDbContext).</summary>
public enum Actuacion
{
    [Description("Cirujano")] Cirujano,
    [Description("Primer ayudante")] PrimerAyudante,
    [Description("Segundo ayudante")] SegundoAyudante,
}
