namespace RPQ.Services.Interfaces;

/// <summary>
/// Both members throw InvalidOperationException when the session has no resident selected.
/// </summary>
public interface IReporteService
{
    /// <summary>Nombre de archivo por defecto para exportar (ej: "RPQ_Nombre_Apellido_20260701.xlsx"), sin caracteres inválidos.</summary>
    string NombreArchivoSugerido();

    /// <summary>Genera y guarda el Excel de prácticas del residente de la sesión en la ruta dada.</summary>
    void ExportarExcel(string rutaArchivo);
}
