using RPQ.Domain.Entities;

namespace RPQ.Services.Interfaces;

public interface INomencladorService
{
    /// <summary>
    /// Carga el nomenclador del JSON embebido si la tabla está vacía. Idempotente:
    /// en ejecuciones posteriores no hace nada. Devuelve cuántos ítems se importaron.
    /// </summary>
    int ImportarSiEsNecesario();

    /// <summary>
    /// Returns the full catalogue. ObtenerPorCodigo returns null when no item has that code.
    /// </summary>
    IReadOnlyList<NomencladorItem> ObtenerTodos();

    NomencladorItem? ObtenerPorCodigo(string codigo);
}
