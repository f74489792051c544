/*
 * The NomencladorItem catalogue: an emptiness check, a batch insert, and lookups by code.
 */
using RPQ.Domain.Entities;

namespace RPQ.Repository.Interfaces;

public interface INomencladorRepository
{
    bool HayItems();
    void AgregarRango(IEnumerable<NomencladorItem> items);
    IReadOnlyList<NomencladorItem> ObtenerTodos();
    NomencladorItem? ObtenerPorCodigo(string codigo);
}
