/*
 * Residente records and their Institucion list: listing, lookup by Id, insert, update, and adding
 * an institution.
 */
using RPQ.Domain.Entities;

namespace RPQ.Repository.Interfaces;

public interface IResidenteRepository
{
    IReadOnlyList<Residente> ObtenerTodos();
    Residente? ObtenerPorId(int id);
    void Agregar(Residente residente);
    void Actualizar(Residente residente);
    IReadOnlyList<Institucion> ObtenerInstituciones(int residenteId);
    void AgregarInstitucion(Institucion institucion);
}
