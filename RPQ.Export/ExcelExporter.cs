/*
 * Builds one resident's Excel report with ClosedXML: a "Resumen" sheet first, then one sheet per
 * institution in the order of datos.Instituciones, saved to the given path only after every sheet
 * exists. Each institution sheet lists its practices newest first and then stacks statistics
 * tables through Cuadro, which returns the next free row so blocks never overlap. NombreHojaUnico
 * checks the names already in the workbook, so the final sheet names depend on the order in which
 * sheets are added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using RPQ.Domain;
using RPQ.Domain.Entities;

namespace RPQ.Export
{
    /// <summary>
    /// Genera el Excel con: hoja "Resumen" (con resumen por institución) y una hoja
    /// por institución con el listado de prácticas, de la más reciente a la más antigua
    /// (fecha, código, cirugía, nivel, especialidad, vía de abordaje, actuación, diagnóstico),
    /// y las estadísticas agrupadas por nivel, especialidad,
    /// vía de abordaje y tipo de actuación.
    /// Toda hoja incluye el encabezado institucional fijo.
    /// </summary>
    public class ExcelExporter : IExcelExporter
    {
        /// <summary>
        /// Celeste fills or colours the fixed header line; CelesteClaro is the light fill for table
        /// header rows.
        /// </summary>
        private static readonly XLColor Celeste = XLColor.FromArgb(0x2F, 0x6F, 0xB0);
        private static readonly XLColor CelesteClaro = XLColor.FromArgb(0xE8, 0xEF, 0xF9);

        /// <summary>
        /// The summary sheet is added before the institution sheets, so an institution named
        /// "Resumen" becomes "Resumen 2"; the workbook is disposed by the using declaration after
        /// SaveAs.
        /// </summary>
        public void Generar(string rutaArchivo, ReporteResidente datos, byte[]? logoPng = null)
        {
            using var wb = new XLWorkbook();
            HojaResumen(wb, datos, logoPng);
            foreach (var ri in datos.Instituciones)
                HojaInstitucion(wb, datos.Residente, ri, datos.GeneradoEn);
            wb.SaveAs(rutaArchivo);
        }

        private static void HojaResumen(XLWorkbook wb, ReporteResidente datos, byte[]? logoPng)
        {
            var ws = wb.Worksheets.Add("Resumen");
            var r = datos.Residente;

            // Encabezado institucional (fijo)
            ws.Range(1, 1, 1, 6).Merge();
            // The text goes into A1, the top-left cell of the merged A1:F1 range, which is the
            // cell the merge displays.
            ws.Cell(1, 1).Value = "El presente instrumento fue provisto por la Sociedad Modelo del Ejemplo";
            ws.Cell(1, 1).Style.Font.Bold = true;
            ws.Cell(1, 1).Style.Font.FontColor = XLColor.White;
            ws.Cell(1, 1).Style.Fill.BackgroundColor = Celeste;
            ws.Cell(1, 1).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            ws.Row(1).Height = 22;

            // The logo is optional; a null or empty array skips the picture entirely.
            if (logoPng != null && logoPng.Length > 0)
            {
                using var ms = new MemoryStream(logoPng);
                // Anchored at E3, to the right of the title in column A; a logo 440 pixels wide
                // gets scale 0.5 and ends up 220 wide.
                var pic = ws.AddPicture(ms).MoveTo(ws.Cell(3, 5));
                // lo achico si es muy ancho
                if (pic.Width > 220) pic.Scale(220.0 / pic.Width);
            }

            ws.Cell(3, 1).Value = "Registro de Prácticas Quirúrgicas";
            ws.Cell(3, 1).Style.Font.Bold = true;
            ws.Cell(3, 1).Style.Font.FontSize = 15;

            ws.Cell(5, 1).Value = "Residente:";
            ws.Cell(5, 2).Value = r.Nombre;
            ws.Cell(6, 1).Value = "DNI:";
            ws.Cell(6, 2).Value = r.Dni;
            ws.Cell(7, 1).Value = "Matrícula:";
            ws.Cell(7, 2).Value = r.Matricula;
            ws.Cell(8, 1).Value = "Mail:";
            ws.Cell(8, 2).Value = r.Mail;
            ws.Cell(9, 1).Value = "Teléfono:";
            ws.Cell(9, 2).Value = r.Telefono;
            ws.Cell(10, 1).Value = "Generado:";
            // Written as formatted text, unlike the practice dates, which are stored as native
            // dates.
            ws.Cell(10, 2).Value = datos.GeneradoEn.ToString("dd/MM/yyyy HH:mm");
            ws.Range(5, 1, 10, 1).Style.Font.Bold = true;

            // Resumen por institución
            int fila = 12;
            // The table starts at row 12; with three institutions their rows are 13 to 15 and the
            // total lands on row 16.
            ws.Cell(fila, 1).Value = "Institución";
            ws.Cell(fila, 2).Value = "Prácticas";
            ws.Range(fila, 1, fila, 2).Style.Font.Bold = true;
            ws.Range(fila, 1, fila, 2).Style.Fill.BackgroundColor = CelesteClaro;
            fila++;
            foreach (var ri in datos.Instituciones)
            {
                ws.Cell(fila, 1).Value = ri.Institucion.Nombre;
                ws.Cell(fila, 2).Value = ri.Practicas.Count;
                fila++;
            }
            ws.Cell(fila, 1).Value = "Total";
            // Recomputed as the sum over all institutions; an empty list gives 0.
            ws.Cell(fila, 2).Value = datos.Instituciones.Sum(i => i.Practicas.Count);
            ws.Range(fila, 1, fila, 2).Style.Font.Bold = true;
            ws.Range(fila, 1, fila, 2).Style.Border.TopBorder = XLBorderStyleValues.Thin;

            ws.Column(1).Width = 42;
            ws.Column(2).Width = 14;
        }

        private static void HojaInstitucion(XLWorkbook wb, Residente residente, ReporteInstitucion ri, DateTime generadoEn)
        {
            // The institution name is cleaned and made unique before Add, because Excel limits
            // sheet names in length and characters and needs them distinct.
            var ws = wb.Worksheets.Add(NombreHojaUnico(wb, ri.Institucion.Nombre));

            // Encabezado institucional fijo
            ws.Range(1, 1, 1, 8).Merge();
            // Merged across eight columns to match the eight columns of the practice table.
            ws.Cell(1, 1).Value = "El presente instrumento fue provisto por la Sociedad Modelo del Ejemplo";
            ws.Cell(1, 1).Style.Font.Italic = true;
            ws.Cell(1, 1).Style.Font.FontColor = Celeste;

            ws.Cell(2, 1).Value = $"Institución: {ri.Institucion.Nombre}";
            ws.Cell(2, 1).Style.Font.Bold = true;
            ws.Cell(2, 1).Style.Font.FontSize = 13;
            ws.Cell(3, 1).Value = $"Residente: {residente.Nombre}   ·   Total de prácticas: {ri.Practicas.Count}";
            ws.Cell(3, 1).Style.Font.Bold = true;

            // Tabla de prácticas (más recientes primero)
            int fila = 5;
            // The header sits on row 5; its order must match the column numbers written for each
            // practice below.
            string[] encabezados = { "Fecha", "Código", "Cirugía", "Nivel", "Especialidad", "Vía de abordaje", "Actuación", "Diagnóstico" };
            for (int c = 0; c < encabezados.Length; c++)
            {
                var celda = ws.Cell(fila, c + 1);
                celda.Value = encabezados[c];
                celda.Style.Font.Bold = true;
                celda.Style.Fill.BackgroundColor = CelesteClaro;
                celda.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            }
            fila++;

            // Practices on the same date are ordered by descending Id.
            var ordenadas = ri.Practicas.OrderByDescending(p => p.Fecha).ThenByDescending(p => p.Id);
            foreach (var p in ordenadas)
            {
                ws.Cell(fila, 1).Value = p.Fecha;                       // date nativo
                ws.Cell(fila, 1).Style.DateFormat.Format = "dd/MM/yyyy";
                ws.Cell(fila, 2).Value = p.CodigoCirugia;
                // A practice without Cirugia gets empty description and specialty cells.
                ws.Cell(fila, 3).Value = p.Cirugia?.Descripcion ?? "";
                ws.Cell(fila, 4).Value = p.Cirugia?.NivelComplejidad;    // número (nativo Excel)
                ws.Cell(fila, 5).Value = p.Cirugia?.Especialidad ?? "";
                ws.Cell(fila, 6).Value = p.ViaAbordaje.Descripcion();
                ws.Cell(fila, 7).Value = p.Actuacion.Descripcion();
                ws.Cell(fila, 8).Value = p.Diagnostico;
                fila++;
            }

            // Estadísticas agrupadas
            fila++;
            ws.Cell(fila, 1).Value = "ESTADÍSTICAS";
            ws.Cell(fila, 1).Style.Font.Bold = true;
            ws.Cell(fila, 1).Style.Font.FontSize = 12;
            fila += 2;
            // Each call starts at the row returned by the previous one, so the four blocks follow
            // one another.
            fila = Cuadro(ws, fila, "Por nivel", ri.Estadisticas.PorNivel);
            fila = Cuadro(ws, fila, "Por especialidad", ri.Estadisticas.PorEspecialidad);
            fila = Cuadro(ws, fila, "Por vía de abordaje", ri.Estadisticas.PorViaAbordaje);
            fila = Cuadro(ws, fila, "Por actuación", ri.Estadisticas.PorActuacion);

            // Description and diagnosis get fixed widths so long texts do not widen them; the
            // other columns auto-fit after all data is written.
            ws.Column(3).Width = 55;
            ws.Column(8).Width = 40;
            ws.Columns(1, 2).AdjustToContents();
            ws.Columns(4, 7).AdjustToContents();
            // Keeps rows 1 to 5, the header lines through the table header, visible while
            // scrolling.
            ws.SheetView.FreezeRows(5);
        }

        /// <summary>
        /// Writes a title row, a header row and one row per item, then returns the row after one
        /// blank line; starting at 20 with three items uses rows 20 to 24 and returns 26.
        /// </summary>
        private static int Cuadro(IXLWorksheet ws, int fila, string titulo, IReadOnlyList<ConteoItem> datos)
        {
            ws.Cell(fila, 1).Value = titulo;
            ws.Cell(fila, 1).Style.Font.Bold = true;
            fila++;
            ws.Cell(fila, 1).Value = "Categoría";
            ws.Cell(fila, 2).Value = "Cantidad";
            ws.Range(fila, 1, fila, 2).Style.Font.Bold = true;
            ws.Range(fila, 1, fila, 2).Style.Fill.BackgroundColor = CelesteClaro;
            fila++;
            foreach (var d in datos)
            {
                ws.Cell(fila, 1).Value = d.Categoria;
                ws.Cell(fila, 2).Value = d.Cantidad;
                fila++;
            }
            return fila + 1;
        }

        /// <summary>
        /// Removes the listed characters and trims, falls back to "Institución" when nothing is
        /// left, then appends " 2", " 3" and so on until the name is unused.
        /// </summary>
        private static string NombreHojaUnico(XLWorkbook wb, string nombre)
        {
            // Excel: máx 31 chars y sin [ ] : * ? / \
            char[] invalidos = { '[', ']', ':', '*', '?', '/', '\\' };
            var limpio = new string(nombre.Where(c => !invalidos.Contains(c)).ToArray()).Trim();
            if (limpio.Length == 0) limpio = "Institución";
            // Cutting to 28 leaves room for a suffix such as " 2" or " 10" within 31 characters.
            if (limpio.Length > 28) limpio = limpio[..28];
            var nombreFinal = limpio;
            int n = 2;
            while (wb.Worksheets.Contains(nombreFinal))
                nombreFinal = $"{limpio} {n++}";
            return nombreFinal;
        }
    }
}
