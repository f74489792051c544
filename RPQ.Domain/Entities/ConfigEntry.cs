namespace RPQ.Domain.Entities;

/// <summary>Par clave/valor de configuración guardado en la base.</summary>
public class ConfigEntry
{
    public string Clave { get; set; } = "";
    public string Valor { get; set; } = "";
}
