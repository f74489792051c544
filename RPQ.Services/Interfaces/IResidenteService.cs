/*
 * Lists, registers and updates residents, and reads or adds institutions for a given resident id.
 */
using RPQ.Domain.Entities;

namespace RPQ.Services.Interfaces;

public interface IResidenteService
{
    IReadOnlyList<Residente> ObtenerTodos();
    Residente Registrar(Residente residente);
    void Actualizar(Residente residente);
    IReadOnlyList<Institucion> ObtenerInstituciones(int residenteId);
    Institucion AgregarInstitucion(int residenteId, string nombre);
}
