/*
 * Validates and stores a resident's surgical practices, scoping new records and listings to the
 * resident held in SesionActual. Registrar and Actualizar both run Validar before touching the
 * repository. Validar checks the surgery code against the catalog and the institution against the
 * session resident's institutions. Reading SesionActual.ResidenteId throws when no resident is
 * selected, so a resident must be chosen before these calls.
 */
using RPQ.Domain.Entities;
using RPQ.Repository.Interfaces;
using RPQ.Services.Interfaces;

namespace RPQ.Services.Impl;

public class PracticaService : IPracticaService
{
    private readonly IPracticaRepository _repo;
    private readonly INomencladorRepository _nomenclador;
    private readonly IResidenteRepository _residentes;
    private readonly SesionActual _sesion;

    public PracticaService(IPracticaRepository repo, INomencladorRepository nomenclador,
                           IResidenteRepository residentes, SesionActual sesion)
    {
        _repo = repo;
        _nomenclador = nomenclador;
        _residentes = residentes;
        _sesion = sesion;
    }

    public void Registrar(Practica practica)
    {
        // Overwrites whatever owner the caller set, and does so before validation, so a new
        // practice always belongs to the session resident.
        practica.ResidenteId = _sesion.ResidenteId;
        Validar(practica);
        _repo.Agregar(practica);
    }

    public void Actualizar(Practica practica)
    {
        // Ids of zero or less are rejected; ResidenteId is not reassigned here and keeps whatever
        // the caller's object holds.
        if (practica.Id <= 0) throw new ArgumentException("La práctica a actualizar no tiene Id válido.", nameof(practica));
        Validar(practica);
        _repo.Actualizar(practica);
    }

    public void Eliminar(int id) => _repo.Eliminar(id);

    /// <summary>
    /// Lists only the session resident's practices; EstadisticasService and ReporteService build on
    /// this list.
    /// </summary>
    public IReadOnlyList<Practica> ObtenerTodas() => _repo.ObtenerPorResidente(_sesion.ResidenteId);

    public Practica? ObtenerPorId(int id) => _repo.ObtenerPorId(id);

    private void Validar(Practica practica)
    {
        // Checks run in this order and the first failure throws an ArgumentException. The trim at
        // the end runs only once all of them pass, so a rejected practice is left unchanged.
        if (practica.Fecha == default)
            throw new ArgumentException("La fecha es obligatoria.");

        if (string.IsNullOrWhiteSpace(practica.Diagnostico))
            throw new ArgumentException("El diagnóstico es obligatorio.");

        // La cirugía debe salir del nomenclador: se valida contra la tabla, no se confía en
        // que el código que llega tenga la descripción correcta.
        if (string.IsNullOrWhiteSpace(practica.CodigoCirugia))
            throw new ArgumentException("Debe seleccionar la cirugía del nomenclador.");
        if (_nomenclador.ObtenerPorCodigo(practica.CodigoCirugia) is null)
            throw new ArgumentException($"El código de cirugía '{practica.CodigoCirugia}' no existe en el nomenclador.");

        if (practica.InstitucionId <= 0)
            throw new ArgumentException("Debe seleccionar la institución.");

        // La institución tiene que pertenecer a las del residente: no se acepta un id libre
        // que aterrice en la práctica de otro residente.
        var delResidente = _residentes.ObtenerInstituciones(_sesion.ResidenteId);
        // Compared by Id against the session resident's institutions: id 7 is rejected when that
        // resident only has institutions 3 and 4.
        if (!delResidente.Any(i => i.Id == practica.InstitucionId))
            throw new ArgumentException("La institución seleccionada no pertenece al residente.");

        practica.Diagnostico = practica.Diagnostico.Trim();
    }
}
