/*
 * Checks start-up as Programa performs it: the database file is created under the temporary data
 * folder, the database is migrated, and the catalogue is imported only once. The second test
 * builds the context the way EF Core's design-time tools do and migrates it on the program's
 * database path.
 */
using Microsoft.EntityFrameworkCore;
using RPQ.Repository;
using RPQ.Repository.Interfaces;
using RPQ.Services.Interfaces;
using Xunit;

namespace RPQ.Tests;

public class InicioTests
{
    [Fact]
    public void ElInicioMigraLaBaseEImportaElNomencladorUnaSolaVez()
    {
        using var programa = new Programa();

        // The database path is derived from XDG_DATA_HOME, which Programa points at its own
        // Carpeta.
        Assert.StartsWith(programa.Carpeta, RutasApp.RutaBaseDatos);
        Assert.True(File.Exists(RutasApp.RutaBaseDatos));
        var nomenclador = programa.Get<INomencladorService>();
        Assert.True(programa.Importados > 0);
        Assert.Equal(programa.Importados, nomenclador.ObtenerTodos().Count);
        Assert.NotNull(programa.Get<IConfigRepository>().Obtener("NomencladorImportado"));

        // Once the first import has run, a second call returns 0 and the catalogue keeps the same
        // number of entries.
        Assert.Equal(0, nomenclador.ImportarSiEsNecesario());
        Assert.Equal(programa.Importados, nomenclador.ObtenerTodos().Count);
    }

    [Fact]
    public void LasHerramientasDeEfCreanElContextoSobreLaBaseDelPrograma()
    {
        var carpeta = Path.Combine(Path.GetTempPath(), "rpq-tests", Guid.NewGuid().ToString("N"));
        // This is set before the factory runs, because RutasApp derives the database path from the
        // data folder.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", carpeta);
        try
        {
            // As EF Core's tools call it: the design-time factory, with no arguments.
            using var contexto = new RpqDbContextFactory().CreateDbContext(Array.Empty<string>());

            Assert.StartsWith(carpeta, RutasApp.RutaBaseDatos);
            Assert.Equal(RutasApp.RutaBaseDatos, contexto.Database.GetDbConnection().DataSource);
            contexto.Database.Migrate();
            Assert.Equal(new[] { "20260801000000_Inicial" }, contexto.Database.GetAppliedMigrations());
        }
        finally
        {
            // An IOException during cleanup is swallowed so that it cannot fail the test.
            try { Directory.Delete(carpeta, true); } catch (IOException) { }
        }
    }
}
