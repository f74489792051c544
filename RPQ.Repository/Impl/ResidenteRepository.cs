/*
 * Stores Residente records and the Institucion rows that belong to each one. Queries are untracked
 * and load Instituciones, inserts save immediately, and Actualizar copies contact fields onto the
 * entity found by Id.
 */
using Microsoft.EntityFrameworkCore;
using RPQ.Domain.Entities;
using RPQ.Repository.Interfaces;

namespace RPQ.Repository.Impl;

public class ResidenteRepository : IResidenteRepository
{
    private readonly RpqDbContext _db;

    public ResidenteRepository(RpqDbContext db) => _db = db;

    /// <summary>
    /// Each residente comes with its Instituciones, sorted by Nombre.
    /// </summary>
    public IReadOnlyList<Residente> ObtenerTodos()
        => _db.Residentes
              .AsNoTracking()
              .Include(r => r.Instituciones)
              .OrderBy(r => r.Nombre)
              .ToList();

    public Residente? ObtenerPorId(int id)
        => _db.Residentes
              .AsNoTracking()
              .Include(r => r.Instituciones)
              .FirstOrDefault(r => r.Id == id);

    public void Agregar(Residente residente)
    {
        _db.Residentes.Add(residente);
        _db.SaveChanges();
    }

    public void Actualizar(Residente residente)
    {
        // An unknown Id throws. Instituciones are left untouched here and are only added through
        // AgregarInstitucion.
        var existente = _db.Residentes.Find(residente.Id)
            ?? throw new InvalidOperationException($"No existe el residente con Id {residente.Id}.");
        existente.Nombre    = residente.Nombre;
        existente.Dni       = residente.Dni;
        existente.Matricula = residente.Matricula;
        existente.Mail      = residente.Mail;
        existente.Telefono  = residente.Telefono;
        _db.SaveChanges();
    }

    /// <summary>
    /// Uses the ResidenteId key directly, so a residente with no institutions gives an empty list.
    /// </summary>
    public IReadOnlyList<Institucion> ObtenerInstituciones(int residenteId)
        => _db.Instituciones
              .AsNoTracking()
              .Where(i => i.ResidenteId == residenteId)
              .OrderBy(i => i.Nombre)
              .ToList();

    public void AgregarInstitucion(Institucion institucion)
    {
        // Evitamos que EF trate a un Residente nuevo (Id=0) y lo inserte en cascada.
        institucion.Residente = null!;
        // Since the navigation was cleared, institucion.ResidenteId alone links it to a residente
        // and must refer to one that already exists.
        _db.Instituciones.Add(institucion);
        _db.SaveChanges();
    }
}
