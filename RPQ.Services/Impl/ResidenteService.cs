/*
 * Registers and updates residents and their institutions, normalizing text fields before handing
 * them to IResidenteRepository. Obligatorio is the shared check that rejects blank required names
 * and returns them trimmed.
 */
using RPQ.Domain.Entities;
using RPQ.Repository.Interfaces;
using RPQ.Services.Interfaces;

namespace RPQ.Services.Impl;

public class ResidenteService : IResidenteService
{
    private readonly IResidenteRepository _repo;

    public ResidenteService(IResidenteRepository repo)
    {
        _repo = repo;
    }

    public IReadOnlyList<Residente> ObtenerTodos() => _repo.ObtenerTodos();

    public Residente Registrar(Residente residente)
    {
        residente.Nombre = Obligatorio(residente.Nombre, "nombre");
        // Optional fields are stored as trimmed strings and never as null, so a null Dni becomes
        // "".
        residente.Dni = (residente.Dni ?? "").Trim();
        residente.Matricula = (residente.Matricula ?? "").Trim();
        residente.Mail = (residente.Mail ?? "").Trim();
        residente.Telefono = (residente.Telefono ?? "").Trim();

        // Institutions are rebuilt from their names alone: blanks are dropped and duplicates
        // removed ignoring case under the current culture, keeping the first spelling. For
        // example, " Hospital A", "hospital a" and "" become a single "Hospital A". Any Id or
        // ResidenteId on the input objects is not carried over.
        var instituciones = (residente.Instituciones ?? new List<Institucion>())
            .Select(i => (i.Nombre ?? "").Trim())
            .Where(n => n.Length > 0)
            .Distinct(StringComparer.CurrentCultureIgnoreCase)
            .Select(n => new Institucion { Nombre = n })
            .ToList();
        if (instituciones.Count == 0)
            throw new ArgumentException("Cargá al menos una institución.");
        residente.Instituciones = instituciones;

        _repo.Agregar(residente);
        return residente;
    }

    public void Actualizar(Residente residente)
    {
        // Only the name is checked and trimmed here; other fields and institutions go to the
        // repository as given.
        residente.Nombre = Obligatorio(residente.Nombre, "nombre");
        _repo.Actualizar(residente);
    }

    public IReadOnlyList<Institucion> ObtenerInstituciones(int residenteId) => _repo.ObtenerInstituciones(residenteId);

    public Institucion AgregarInstitucion(int residenteId, string nombre)
    {
        var institucion = new Institucion
        {
            ResidenteId = residenteId,
            Nombre = Obligatorio(nombre, "nombre de la institución"),
        };
        _repo.AgregarInstitucion(institucion);
        return institucion;
    }

    /// <summary>
    /// Throws ArgumentException for null, empty or whitespace-only input, naming the field in the
    /// message.
    /// </summary>
    private static string Obligatorio(string? valor, string campo)
    {
        if (string.IsNullOrWhiteSpace(valor))
            throw new ArgumentException($"El {campo} es obligatorio.");
        return valor.Trim();
    }
}
