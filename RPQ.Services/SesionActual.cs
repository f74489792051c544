using RPQ.Domain.Entities;

namespace RPQ.Services;

/// <summary>
/// Estado de la sesión actual: qué residente está usando la aplicación.
/// Es por proceso. Se crea una vez (Singleton en el DI) y todos los servicios
/// consultan <see cref="ResidenteId"/> en lugar de pasarlo por parámetro, así
/// todo queda acotado al residente seleccionado sin repetir el dato en cada llamada.
/// </summary>
public class SesionActual
{
    /// <summary>Residente seleccionado. Null si todavía no se eligió uno.</summary>
    public Residente? Residente { get; set; }

    /// <summary>
    /// Id del residente de la sesión. Lanza si no hay uno seleccionado; quien llega
    /// hasta acá sin residente tiene un bug de flujo, no un error recuperable.
    /// </summary>
    public int ResidenteId =>
        (Residente ?? throw new InvalidOperationException("No hay un residente seleccionado en la sesión."))
            .Id;
}
