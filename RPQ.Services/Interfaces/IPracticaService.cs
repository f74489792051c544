/*
 * Operations on a resident's surgical practices; the implementation validates writes and lists
 * only the session resident's practices.
 */
using RPQ.Domain.Entities;

namespace RPQ.Services.Interfaces;

public interface IPracticaService
{
    void Registrar(Practica practica);
    void Actualizar(Practica practica);
    void Eliminar(int id);
    IReadOnlyList<Practica> ObtenerTodas();
    Practica? ObtenerPorId(int id);
}
