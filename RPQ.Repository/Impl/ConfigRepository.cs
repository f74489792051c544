/*
 * Stores string settings in the Config table by key. Obtener returns null for an unknown key, and
 * Guardar writes a value and saves right away.
 */
using RPQ.Domain.Entities;
using RPQ.Repository.Interfaces;

namespace RPQ.Repository.Impl;

public class ConfigRepository : IConfigRepository
{
    private readonly RpqDbContext _db;
    public ConfigRepository(RpqDbContext db) => _db = db;

    public string? Obtener(string clave)
        => _db.Config.FirstOrDefault(c => c.Clave == clave)?.Valor;

    /// <summary>
    /// An unknown key adds a new entry and a known key is overwritten in place, so each key keeps
    /// one value.
    /// </summary>
    public void Guardar(string clave, string valor)
    {
        var e = _db.Config.FirstOrDefault(c => c.Clave == clave);
        if (e is null)
        {
            _db.Config.Add(new ConfigEntry { Clave = clave, Valor = valor });
        }
        else
        {
            e.Valor = valor;
        }
        _db.SaveChanges();
    }
}
