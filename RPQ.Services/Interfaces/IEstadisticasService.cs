using RPQ.Domain;

namespace RPQ.Services.Interfaces;

public interface IEstadisticasService
{
    /// <summary>
    /// Statistics over all of the session resident's practices, across every institution.
    /// </summary>
    EstadisticasPersonales Calcular();

    /// <summary>Estadísticas de las cirugías hechas en una institución del residente de la sesión.</summary>
    EstadisticasPersonales CalcularPara(int institucionId);
}
