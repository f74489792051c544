/*
 * Creates, updates, deletes and reads Practica records, listed per residente or fetched by Id.
 */
using RPQ.Domain.Entities;

namespace RPQ.Repository.Interfaces;

public interface IPracticaRepository
{
    void Agregar(Practica practica);
    void Actualizar(Practica practica);
    void Eliminar(int id);
    IReadOnlyList<Practica> ObtenerPorResidente(int residenteId);
    Practica? ObtenerPorId(int id);
}
