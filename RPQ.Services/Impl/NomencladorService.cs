/*
 * Fills the surgery catalog table from a JSON file embedded in this assembly the first time the
 * table is found empty, and otherwise passes lookups straight to INomencladorRepository. The
 * import writes the items first and only then records the import time in the configuration store.
 */
using System.Reflection;
using System.Text.Json;
using RPQ.Domain.Entities;
using RPQ.Repository.Interfaces;
using RPQ.Services.Interfaces;

namespace RPQ.Services.Impl;

public class NomencladorService : INomencladorService
{
    // Nombre del recurso embebido (ver <EmbeddedResource> en RPQ.Services.csproj).
    private const string RecursoJson = "nomenclador.json";
    private readonly INomencladorRepository _repo;
    private readonly IConfigRepository _config;

    public NomencladorService(INomencladorRepository repo, IConfigRepository config)
    {
        _repo = repo;
        _config = config;
    }

    public int ImportarSiEsNecesario()
    {
        // Any existing item skips the import and reports 0, so a partly filled table is never
        // topped up.
        if (_repo.HayItems()) return 0;

        var items = LeerRecursoEmbebido();
        _repo.AgregarRango(items);
        // Stored in the round-trip "O" format, and reached only after AgregarRango returns, so a
        // failed insert leaves no marker.
        _config.Guardar("NomencladorImportado", DateTime.Now.ToString("O"));
        return items.Count;
    }

    public IReadOnlyList<NomencladorItem> ObtenerTodos() => _repo.ObtenerTodos();

    public NomencladorItem? ObtenerPorCodigo(string codigo) => _repo.ObtenerPorCodigo(codigo);

    private static List<NomencladorItem> LeerRecursoEmbebido()
    {
        var asm = typeof(NomencladorService).Assembly;
        // Manifest resource names carry a namespace prefix, so the name is matched by suffix,
        // ignoring case, and the first match wins.
        var nombreCompleto = asm.GetManifestResourceNames()
            .FirstOrDefault(n => n.EndsWith(RecursoJson, StringComparison.OrdinalIgnoreCase))
            ?? throw new InvalidOperationException(
                $"No se encontró el recurso embebido '{RecursoJson}' en {asm.FullName}.");

        using var stream = asm.GetManifestResourceStream(nombreCompleto)!;

        // Protege contra variaciones de mayúsculas/minúsculas en el JSON.
        var opciones = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        var lista = JsonSerializer.Deserialize<List<NomencladorItem>>(stream, opciones);
        // A JSON "null" or an empty array both stop the import with an exception, so nothing is
        // added and no import time is saved.
        if (lista is null || lista.Count == 0)
            throw new InvalidOperationException("El JSON del nomenclador embebido está vacío o es inválido.");

        return lista;
    }
}
