/*
 * Stores Practica records and reads them with Cirugia and Institucion loaded. Each write saves at
 * once. Reads are untracked, so changes must go through Actualizar, which loads the tracked entity
 * by Id and copies the editable fields onto it.
 */
using Microsoft.EntityFrameworkCore;
using RPQ.Domain.Entities;
using RPQ.Repository.Interfaces;

namespace RPQ.Repository.Impl;

public class PracticaRepository : IPracticaRepository
{
    private readonly RpqDbContext _db;
    public PracticaRepository(RpqDbContext db) => _db = db;

    public void Agregar(Practica practica)
    {
        // No permitimos que EF intente agregar navegaciones existentes en cascada
        // (NomencladorItem / Residente / Institucion ya existen en BD).
        practica.Cirugia = null!;
        practica.Residente = null!;
        practica.Institucion = null!;
        // The caller's object is changed: after this call its navigations are null, so
        // CodigoCirugia, ResidenteId and InstitucionId must already hold the links.
        _db.Practicas.Add(practica);
        _db.SaveChanges();
    }

    public void Actualizar(Practica practica)
    {
        // Find loads the entity by key, and an unknown Id throws instead of inserting.
        var existente = _db.Practicas.Find(practica.Id)
            ?? throw new InvalidOperationException($"No existe la práctica con Id {practica.Id}.");
        // ResidenteId is not copied, so an update never moves a practice to another residente.
        existente.Fecha          = practica.Fecha;
        existente.Diagnostico    = practica.Diagnostico;
        existente.CodigoCirugia  = practica.CodigoCirugia;
        existente.InstitucionId  = practica.InstitucionId;
        existente.ViaAbordaje    = practica.ViaAbordaje;
        existente.Actuacion      = practica.Actuacion;
        _db.SaveChanges();
    }

    /// <summary>
    /// Deleting an Id that does not exist does nothing and raises no error.
    /// </summary>
    public void Eliminar(int id)
    {
        var p = _db.Practicas.Find(id);
        if (p is null) return;
        _db.Practicas.Remove(p);
        _db.SaveChanges();
    }

    /// <summary>
    /// Newest Fecha first, and practices on the same Fecha list the higher Id first, which keeps
    /// the order stable.
    /// </summary>
    public IReadOnlyList<Practica> ObtenerPorResidente(int residenteId)
        => _db.Practicas
              .AsNoTracking()
              .Include(p => p.Cirugia)
              .Include(p => p.Institucion)
              .Where(p => p.ResidenteId == residenteId)
              .OrderByDescending(p => p.Fecha)
              .ThenByDescending(p => p.Id)
              .ToList();

    public Practica? ObtenerPorId(int id)
        => _db.Practicas
              .AsNoTracking()
              .Include(p => p.Cirugia)
              .Include(p => p.Institucion)
              .FirstOrDefault(p => p.Id == id);
}
