/*
 * Drives the statistics service, the report service and the Excel exporter through a full Programa
 * with a migrated database and an imported catalogue. It also calls EstadisticasService.CalcularDe
 * and ExcelExporter directly on in-memory data. Most tests start from ConPracticas: one resident
 * with two institutions and three practices, all in the first institution, so every count and cell
 * position asserted below can be traced back to those three rows. The exported workbook is
 * reopened with ClosedXML to read back sheet names, cells and pictures.
 */
using ClosedXML.Excel;
using RPQ.Domain;
using RPQ.Domain.Entities;
using RPQ.Domain.Enums;
using RPQ.Export;
using RPQ.Services;
using RPQ.Services.Impl;
using RPQ.Services.Interfaces;
using Xunit;

namespace RPQ.Tests;

/// <summary>The statistics and Excel report jobs of the main screen, and the rules they rest on.</summary>
public class EstadisticasYReporteTests
{
    /// <summary>
    /// The three practices are CG-002 laparoscopic as surgeon, TR-002 open as first assistant, and
    /// CG-001 laparoscopic as surgeon. Sanatorio Este is left empty so that its per-institution
    /// statistics come out as zero.
    /// </summary>
    private static Programa ConPracticas()
    {
        var programa = new Programa();
        programa.Entrar("Ana Pérez", "Hospital Norte", "Sanatorio Este");
        var norte = programa.Institucion("Hospital Norte");
        // The practices are registered out of date order, so the newest-first order on the
        // exported sheet is really exercised.
        programa.Registrar(norte, new DateTime(2026, 11, 20), "CG-002", ViaAbordaje.Laparoscopica);
        programa.Registrar(norte, new DateTime(2026, 12, 5), "TR-002", ViaAbordaje.Abierta, Actuacion.PrimerAyudante);
        programa.Registrar(norte, new DateTime(2026, 12, 1), "CG-001", ViaAbordaje.Laparoscopica);
        return programa;
    }

    [Fact]
    public void Estadisticas_TotalesPorResidenteYPorInstitucion()
    {
        using var programa = ConPracticas();
        var estadisticas = programa.Get<IEstadisticasService>();

        var todas = estadisticas.Calcular();
        Assert.Equal(3, todas.Total);
        // Two codes are level 2 and one is level 4, so only those two levels appear. The same
        // three rows split two to one by specialty.
        Assert.Equal(new[] { ("Nivel 2", 2), ("Nivel 4", 1) }, todas.PorNivel.Select(c => (c.Categoria, c.Cantidad)));
        Assert.Equal(new[] { ("Cirugía General", 2), ("Traumatología", 1) }, todas.PorEspecialidad.Select(c => (c.Categoria, c.Cantidad)));
        Assert.Equal(2, todas.PorViaAbordaje.Single(c => c.Categoria == "Laparoscópica").Cantidad);
        Assert.Equal(1, todas.PorActuacion.Single(c => c.Categoria == "Primer ayudante").Cantidad);

        // Scoped to one institution: Hospital Norte holds all three practices and Sanatorio Este
        // holds none.
        Assert.Equal(3, estadisticas.CalcularPara(programa.Institucion("Hospital Norte").Id).Total);
        var vacia = estadisticas.CalcularPara(programa.Institucion("Sanatorio Este").Id);
        Assert.Equal(0, vacia.Total);
        // An empty set yields no level rows, yet PorViaAbordaje still lists one zero row per enum
        // member, four in all, and PorActuacion does the same.
        Assert.Empty(vacia.PorNivel);
        Assert.Equal(4, vacia.PorViaAbordaje.Count);
        Assert.All(vacia.PorViaAbordaje.Concat(vacia.PorActuacion), c => Assert.Equal(0, c.Cantidad));
    }

    [Fact]
    public void ExportarReporte_EscribeElResumenYUnaHojaPorInstitucion()
    {
        using var programa = ConPracticas();
        var reportes = programa.Get<IReporteService>();
        // The suggested name turns the space in the resident's name into an underscore and appends
        // today's date in yyyyMMdd form.
        Assert.Equal($"RPQ_Ana_Pérez_{DateTime.Now:yyyyMMdd}.xlsx", reportes.NombreArchivoSugerido());
        var ruta = Path.Combine(programa.Carpeta, reportes.NombreArchivoSugerido());

        reportes.ExportarExcel(ruta);

        using var libro = new XLWorkbook(ruta);
        // The summary sheet comes first, followed by one sheet per institution in the resident's
        // order.
        Assert.Equal(new[] { "Resumen", "Hospital Norte", "Sanatorio Este" }, libro.Worksheets.Select(h => h.Name));
        var resumen = libro.Worksheet("Resumen");
        Assert.Equal("Ana Pérez", resumen.Cell(5, 2).GetString());
        // Rows 13 and 14 hold each institution's count and row 15 holds their total: 3 + 0 = 3.
        Assert.Equal(("Hospital Norte", 3), (resumen.Cell(13, 1).GetString(), resumen.Cell(13, 2).GetValue<int>()));
        Assert.Equal(("Sanatorio Este", 0), (resumen.Cell(14, 1).GetString(), resumen.Cell(14, 2).GetValue<int>()));
        Assert.Equal(("Total", 3), (resumen.Cell(15, 1).GetString(), resumen.Cell(15, 2).GetValue<int>()));
        // For this resident with practices, the summary sheet carries exactly one picture.
        Assert.Single(resumen.Pictures);

        var norte = libro.Worksheet("Hospital Norte");
        // Practices are listed from row 6, newest first. TR-002, the latest, opens the list with
        // its complexity level 4 in column 4, followed by CG-001 and then CG-002.
        Assert.Equal(new DateTime(2026, 12, 5), norte.Cell(6, 1).GetDateTime());
        Assert.Equal(("TR-002", 4.0), (norte.Cell(6, 2).GetString(), norte.Cell(6, 4).GetDouble()));
        Assert.Equal(new[] { "TR-002", "CG-001", "CG-002" }, Enumerable.Range(6, 3).Select(f => norte.Cell(f, 2).GetString()));
        // The breakdown by actuación is written into column 1 of the institution's sheet.
        Assert.Contains(norte.Column(1).CellsUsed(), c => c.GetString() == "Por actuación");
    }

    [Fact]
    public void CalcularDe_OrdenaNivelesYEspecialidadesYMuestraTodasLasCategorias()
    {
        NomencladorItem Cirugia(int nivel, string especialidad) => new() { NivelComplejidad = nivel, Especialidad = especialidad };
        // Only level and specialty are set on each entry. The last practice has no Cirugia and
        // leaves Actuacion at its default.
        var practicas = new List<Practica>
        {
            new() { Cirugia = Cirugia(10, "Urología") },
            new() { Cirugia = Cirugia(2, "Cirugía General") },
            new() { Cirugia = Cirugia(2, "Urología") },
            new() { Cirugia = Cirugia(3, "Cirugía Vascular") },
            new() { Cirugia = Cirugia(3, "Cirugía General") },
            new() { Cirugia = null!, ViaAbordaje = ViaAbordaje.Percutanea },
        };

        var e = EstadisticasService.CalcularDe(practicas);

        // The total counts all six practices, including the one without a surgery.
        Assert.Equal(6, e.Total);
        // Levels sort by number, so Nivel 10 follows Nivel 3 instead of coming before Nivel 2 as
        // it would in text order. The counts add up to 5 because the practice without a surgery is
        // left out of the level breakdown.
        Assert.Equal(new[] { ("Nivel 2", 2), ("Nivel 3", 2), ("Nivel 10", 1) }, e.PorNivel.Select(c => (c.Categoria, c.Cantidad)));
        // The order matches count descending with ties broken by name. Cirugía General and
        // Urología have two each, in that order, and Cirugía Vascular, with one, comes last even
        // though it sorts before Urología by name.
        Assert.Equal(new[] { "Cirugía General", "Urología", "Cirugía Vascular" }, e.PorEspecialidad.Select(c => c.Categoria));
        // Every enum member gets a row, even when its count is zero.
        Assert.Equal(Enum.GetValues(typeof(ViaAbordaje)).Length, e.PorViaAbordaje.Count);
        Assert.Equal(Enum.GetValues(typeof(Actuacion)).Length, e.PorActuacion.Count);
        // The practice without a surgery still counts under its approach.
        Assert.Equal(1, e.PorViaAbordaje.Single(c => c.Categoria == "Percutánea").Cantidad);
        Assert.Equal(0, e.PorActuacion.Single(c => c.Categoria == "Segundo ayudante").Cantidad);
    }

    [Fact]
    public void NombreArchivoSugerido_LimpiaElNombreYPideUnResidente()
    {
        using var programa = new Programa();
        var reportes = programa.Get<IReporteService>();
        var sesion = programa.Get<SesionActual>();
        var fecha = DateTime.Now.ToString("yyyyMMdd");

        // With no resident in the session, both the suggested name and the export throw.
        Assert.Throws<InvalidOperationException>(() => reportes.NombreArchivoSugerido());
        Assert.Throws<InvalidOperationException>(() => reportes.ExportarExcel(Path.Combine(programa.Carpeta, "x.xlsx")));

        sesion.Residente = new Residente { Nombre = " Ana / Pérez " };
        // The outer spaces are trimmed and the slash is dropped, while each inner space still
        // becomes an underscore, which gives the two underscores.
        Assert.Equal($"RPQ_Ana__Pérez_{fecha}.xlsx", reportes.NombreArchivoSugerido());
        sesion.Residente = new Residente { Nombre = "/ /" };
        // When nothing is left after cleaning, the name falls back to "residente".
        Assert.Equal($"RPQ_residente_{fecha}.xlsx", reportes.NombreArchivoSugerido());
    }

    [Fact]
    public void HojasDelExcel_NombresLimpiosCortosYUnicos()
    {
        var largo = "Hospital de Clínicas José de San Martín";
        // Each name tests one rule: a clash with the summary sheet, characters Excel forbids in
        // sheet names, a name over the length limit, the same long name twice, and a name that
        // cleans down to nothing.
        var nombres = new[] { "Resumen", "Sala [A]: *?/\\B", largo, largo, "[]" };
        var reporte = new ReporteResidente
        {
            Residente = new Residente { Nombre = "Ana" },
            GeneradoEn = new DateTime(2026, 12, 13),
            Instituciones = nombres.Select(n => new ReporteInstitucion
            {
                Institucion = new Institucion { Nombre = n },
                Practicas = new List<Practica>(),
                Estadisticas = EstadisticasService.CalcularDe(new List<Practica>()),
            }).ToList(),
        };
        var ruta = Path.Combine(Path.GetTempPath(), $"rpq-hojas-{Guid.NewGuid():N}.xlsx");

        try
        {
            new ExcelExporter().Generar(ruta, reporte);
            using var libro = new XLWorkbook(ruta);
            // The clash gets " 2" and the forbidden characters are removed. Long names are cut to
            // 28 characters, so the duplicate with its " 2" suffix is 30 characters, within
            // Excel's 31-character limit. The name that cleans down to nothing becomes
            // "Institución".
            Assert.Equal(new[] { "Resumen", "Resumen 2", "Sala A B", largo[..28], largo[..28] + " 2", "Institución" },
                         libro.Worksheets.Select(h => h.Name));
            // With no practices at all, the summary sheet has no picture.
            Assert.Empty(libro.Worksheet("Resumen").Pictures);
        }
        finally
        {
            // The file sits in the system temp folder rather than in a Programa folder, so the
            // test deletes it itself.
            File.Delete(ruta);
        }
    }
}
