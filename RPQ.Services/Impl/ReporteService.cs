/*
 * Produces the resident's Excel report. It gathers the session resident, their institutions, each
 * institution's practices and per-institution statistics into a ReporteResidente, then hands that
 * to IExcelExporter together with the bytes from LogoTorlelin. Both public methods need a resident
 * selected in SesionActual and throw InvalidOperationException otherwise.
 */
using RPQ.Domain;
using RPQ.Domain.Entities;
using RPQ.Export;
using RPQ.Services.Interfaces;

namespace RPQ.Services.Impl;

public class ReporteService : IReporteService
{
    private readonly SesionActual _sesion;
    private readonly IResidenteService _residentes;
    private readonly IPracticaService _practicas;
    private readonly IEstadisticasService _estadisticas;
    private readonly IExcelExporter _exporter;

    public ReporteService(SesionActual sesion, IResidenteService residentes,
                          IPracticaService practicas, IEstadisticasService estadisticas,
                          IExcelExporter exporter)
    {
        _sesion = sesion;
        _residentes = residentes;
        _practicas = practicas;
        _estadisticas = estadisticas;
        _exporter = exporter;
    }

    // Nombre por defecto del archivo al exportar: "RPQ_<Residente>_<fecha>.xlsx", sin caracteres inválidos en el nombre.
    public string NombreArchivoSugerido()
    {
        var residente = _sesion.Residente ?? throw new InvalidOperationException("No hay un residente seleccionado.");
        // Splitting on invalid filename characters and joining the pieces drops those characters.
        // Trimming happens before spaces are replaced, so " Ana  Pérez/ " becomes "Ana__Pérez",
        // giving "RPQ_Ana__Pérez_<yyyyMMdd>.xlsx".
        var nombreSeguro = string.Concat(residente.Nombre.Split(Path.GetInvalidFileNameChars())).Trim().Replace(' ', '_');
        // A name made only of invalid characters or spaces falls back to "residente".
        if (string.IsNullOrEmpty(nombreSeguro)) nombreSeguro = "residente";
        return $"RPQ_{nombreSeguro}_{DateTime.Now:yyyyMMdd}.xlsx";
    }

    public void ExportarExcel(string rutaArchivo)
    {
        var residente = _sesion.Residente ?? throw new InvalidOperationException("No hay un residente seleccionado.");

        // Se cargan las prácticas una sola vez y se reparten por institución en memoria,
        // en lugar de ir a la base por cada institución.
        var todas = _practicas.ObtenerTodas();
        var instituciones = _residentes.ObtenerInstituciones(residente.Id);
        // Every institution yields a line, even one with no practices, and practices whose
        // institution is not in the list are left out of the report. In EstadisticasService,
        // CalcularPara reads the practices again through IPracticaService instead of using todas.
        var lineas = instituciones.Select(inst => new ReporteInstitucion
        {
            Institucion = inst,
            Practicas = todas.Where(p => p.InstitucionId == inst.Id).ToList(),
            Estadisticas = _estadisticas.CalcularPara(inst.Id),
        }).ToList();

        var reporte = new ReporteResidente
        {
            Residente = residente,
            GeneradoEn = DateTime.Now,
            Instituciones = lineas,
        };

        _exporter.Generar(rutaArchivo, reporte, LogoTorlelin.Bytes());
    }
}
