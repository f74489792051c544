/*
 * Handles the NomencladorItem catalogue. HayItems reports whether any row exists, for example
 * before seeding, and AgregarRango inserts a whole batch with one save.
 */
using Microsoft.EntityFrameworkCore;
using RPQ.Domain.Entities;
using RPQ.Repository.Interfaces;

namespace RPQ.Repository.Impl;

public class NomencladorRepository : INomencladorRepository
{
    private readonly RpqDbContext _db;
    public NomencladorRepository(RpqDbContext db) => _db = db;

    public bool HayItems() => _db.NomencladorItems.Any();

    public void AgregarRango(IEnumerable<NomencladorItem> items)
    {
        _db.NomencladorItems.AddRange(items);
        _db.SaveChanges();
    }

    /// <summary>
    /// Untracked and ordered by Codigo, so editing the returned items does not persist them through
    /// this context.
    /// </summary>
    public IReadOnlyList<NomencladorItem> ObtenerTodos()
        => _db.NomencladorItems
              .AsNoTracking()
              .OrderBy(i => i.Codigo)
              .ToList();

    public NomencladorItem? ObtenerPorCodigo(string codigo)
        => _db.NomencladorItems.AsNoTracking().FirstOrDefault(i => i.Codigo == codigo);
}
