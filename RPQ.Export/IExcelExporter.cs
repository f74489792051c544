/*
 * Contract for writing a resident's report to an Excel file.
 */
using RPQ.Domain;

namespace RPQ.Export
{
    public interface IExcelExporter
    {
        void Generar(string rutaArchivo, ReporteResidente datos, byte[]? logoPng = null);
    }
}
